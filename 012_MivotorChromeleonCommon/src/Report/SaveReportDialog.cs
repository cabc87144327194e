using System;
using System.Windows.Forms;

namespace Mivotor.Chromeleon.Common.Report
{
    /// <summary>
    /// The dialog that asks where a report is saved: a save file dialog for XML reports that asks
    /// before it overwrites a file. The caller sets the proposed file name and shows
    /// <see cref="Dialog"/>.
    /// </summary>
    public sealed class SaveReportDialog : IDisposable
    {
        private readonly SaveFileDialog m_Dialog;

        public SaveReportDialog()
        {
            m_Dialog = new SaveFileDialog
            {
                DefaultExt = "xml",
                AddExtension = true,
                Filter = "XML files (*.xml)|*.xml|All files (*.*)|*.*",
                FilterIndex = 1,
                OverwritePrompt = true,
                RestoreDirectory = true,
            };
        }

        /// <summary>The save file dialog shown.</summary>
        public SaveFileDialog Dialog
        {
            get { return m_Dialog; }
        }

        public void Dispose()
        {
            m_Dialog.Dispose();
        }
    }
}
