namespace Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.Frame.GroupingReportObjects
{
    /// <summary>
    /// Split out so that link settings can be copied into an existing instance, keeping its
    /// identity and subscribers.
    /// </summary>
    public interface IUpdatableLinkSettings
    {
        /// <summary>
        /// Updates the own object with the settings of another link settings object.
        /// </summary>
        /// <param name="other">Another link settings object. Shall not be null.</param>
        void Update(ILinkSettings other);
    }
}
