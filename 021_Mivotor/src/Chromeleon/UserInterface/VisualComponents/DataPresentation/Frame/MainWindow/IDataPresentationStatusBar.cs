namespace Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.Frame.MainWindow
{
    /// <summary>
    /// Defines the status bar of the chromeleon data presentation frame.
    /// </summary>
    public interface IDataPresentationStatusBar
    {
        /// <summary>
        /// True if the data presentation main window has a visible status bar.
        /// </summary>
        bool HasStatusBar { get; }
        
        /// <summary>
        /// Gets or sets the text of the status bar control.
        /// </summary>
        string Text { get; set; }
    }
}
