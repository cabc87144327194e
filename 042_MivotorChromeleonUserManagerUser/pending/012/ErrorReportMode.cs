namespace Mivotor.Common.Controls
{
    /// <summary>
    /// How <see cref="ChromeleonExceptionHandler"/> reports an error: Default and ChromeleonMessageBox log it
    /// and show it in a message box; None and MessageOnly show the message without logging it as an error
    /// (expected failures such as a wrong password).
    /// </summary>
    public enum ErrorReportMode
    {
        Default,
        None,
        MessageOnly,
        ChromeleonMessageBox
    }
}
