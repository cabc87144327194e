namespace Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.Frame.Ribbon
{
    /// <summary>
    /// Determines the type of the ribbon item.
    /// </summary>
    public enum RibbonItemType
    {
        /// <summary>
        /// Implies that the ribbon item is a standard ribbon item.
        /// </summary>
        Home,

        /// <summary>
        /// Implies that the ribbon item is a context-sensitive ribbon item.
        /// </summary>
        Context
    }
}
