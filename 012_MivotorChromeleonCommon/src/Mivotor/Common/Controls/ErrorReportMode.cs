namespace Mivotor.Common.Controls
{
    /// <summary>
    /// How <see cref="ChromeleonExceptionHandler"/> reports an error. None and MessageOnly show the message
    /// without logging it as an error (expected failures such as a wrong password); WarningReport shows it as
    /// a warning; SuppressAndContinue only logs it; every other mode logs it as an error and shows it.
    /// </summary>
    public enum ErrorReportMode
    {
        Default,
        None,
        MessageOnly,
        ChromeleonMessageBox,
        Display,
        Message,
        MessageBox,
        Modal,
        ExceptionDlg,
        WarningReport,
        SuppressAndContinue,
        ReportOnceOldErrors,
        // The name callers give a report the user may go on from (shown as a warning).
        AllowIgnoreErrors = WarningReport
    }
}
