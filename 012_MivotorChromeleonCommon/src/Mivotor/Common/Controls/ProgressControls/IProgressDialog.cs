using System.Windows.Forms;

namespace Mivotor.Common.Controls.ProgressControls
{
    /// <summary>
    /// A progress window that long work reports to (a title, three lines of text, a progress bar) and that
    /// tells whether the user cancelled.
    /// </summary>
    public interface IProgressDialog
    {
        string Title { get; set; }

        string Line1 { get; set; }

        string Line2 { get; set; }

        string Line3 { get; set; }

        bool CanCancel { get; set; }

        /// <summary>The words shown once the user has cancelled.</summary>
        string CancelMessage { get; set; }

        bool HasUserCancelled { get; }

        int ProgressValue { get; }

        int MaximumProgressValue { get; }

        void UpdateProgress(int completed, int total);

        void Show(IWin32Window owner);
    }

    /// <summary>A progress window of an export, which also asks whether an existing file is overwritten.</summary>
    public interface IExportFileProgressDialog : IProgressDialog
    {
        OverwriteFileResult AskForOverwritingFile(string fileName);
    }

    /// <summary>The answer to whether an existing file is overwritten, and whether that answer holds for the files that follow.</summary>
    public class OverwriteFileResult
    {
        public OverwriteFileResult(bool overwrite, bool applyToAll)
        {
            Overwrite = overwrite;
            ApplyToAll = applyToAll;
        }

        public bool Overwrite { get; private set; }

        public bool ApplyToAll { get; private set; }
    }
}
