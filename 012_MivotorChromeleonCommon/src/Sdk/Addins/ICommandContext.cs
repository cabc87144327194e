namespace Brimerel.Chromeleon.Sdk.Addins
{
    /// <summary>
    /// The context a command of an add-in or a view runs in: what it can ask of the view that started it.
    /// </summary>
    public interface ICommandContext
    {
        /// <summary>Refreshes the view (and its navigation) after the command changed data.</summary>
        void Refresh();
    }
}
