namespace Mivotor.Chromeleon.Data
{
    /// <summary>
    /// A formula (of the report formula language) kept as culture-invariant text and shown localized,
    /// e.g. the test value of a system suitability test.
    /// </summary>
    public interface IFormulaString : IFormulaStringBase
    {
    }

    /// <summary>
    /// A formula that is interpreted as a condition or value of its own, e.g. the custom condition an
    /// injection has to meet.
    /// </summary>
    public interface IInterpretedFormulaString : IFormulaString
    {
    }
}
