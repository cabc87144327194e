namespace Mivotor.Chromeleon.Data.Common
{
    /// <summary>
    /// Which injections a change made on one injection is applied to: the current one, the selected
    /// ones, all of the sequence, or all of the current one's type.
    /// </summary>
    public enum ApplyInjectionResponse
    {
        ToCurrent,
        ToSelected,
        ToAll,
        ToType,
    }
}
