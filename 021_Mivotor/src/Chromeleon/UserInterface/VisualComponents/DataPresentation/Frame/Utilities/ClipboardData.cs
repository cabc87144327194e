namespace Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.Frame.Utilities
{
    /// <summary>
    /// Settings of a plot or table as they stand on the clipboard: their XML, which an object of the same
    /// kind applies to itself on paste.
    /// </summary>
    public class ClipboardData
    {
        public ClipboardData(string data)
        {
            Data = data;
        }

        /// <summary>The settings' XML.</summary>
        public string Data { get; private set; }
    }
}
