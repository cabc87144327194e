namespace Mivotor.Chromeleon.UserInterface.CommonControls.ClipboardManager
{
    /// <summary>
    /// The progress dialog of a clipboard operation. It is hidden while the user is asked about
    /// the operation and shown again afterwards.
    /// </summary>
    public class ShellProgressDialog
    {
        public bool IsVisible { get; set; }
    }
}
