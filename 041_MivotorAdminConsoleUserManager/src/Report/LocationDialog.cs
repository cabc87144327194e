using System;
using System.IO;
using System.Windows.Forms;
using Mivotor.Chromeleon.Common.Report;
using Mivotor.DiffModule.UI.Report;

namespace Mivotor.AdminConsole.UserManager.Report
{
    /// <summary>
    /// Browse dialog for the location of generated files
    /// </summary>
    internal class LocationDialog
    {
        private readonly ReportGenerator m_ReportGenerator;

        public LocationDialog(ReportGenerator gen)
        {
            m_ReportGenerator = gen;
        }

        /// <summary>
        /// Browse for the location of the audit report
        /// </summary>
        /// <returns>True for success, false otherwise</returns>
        public bool BrowseForLocation()
        {
            // try to create directory if we have a target path
            if (!string.IsNullOrEmpty(TargetPath) && !Directory.Exists(TargetPath))
            {
                // don't check for successful creation, the following dialog will still open
                try
                {
                    // A failed creation is ignored; the dialog still opens and the user can pick
                    // another folder.
                    Directory.CreateDirectory(TargetPath);
                }
                // ReSharper disable EmptyGeneralCatchClause
                catch
                {
                }
                // ReSharper restore EmptyGeneralCatchClause
            }

            using (var dlg = new SaveReportDialog())
            {
                var saveFileDialog = dlg.Dialog;
                // The proposed name always ends in ".xml", combining the last folder with the
                // stored base name.
                saveFileDialog.FileName = Path.Combine(TargetPath, FileNameBase + ".xml");
                if (saveFileDialog.ShowDialog() != DialogResult.OK)
                {
                    // A cancelled dialog leaves the generator's folder and base name unchanged.
                    return false;
                }
                // The chosen folder and name are written back to the report generator, so it
                // writes to exactly what the user picked.
                TargetPath = Path.GetDirectoryName(saveFileDialog.FileName);
                FileNameBase = Path.GetFileName(saveFileDialog.FileName);
                // The extension check ignores case, so "Report.XML" is also reduced to "Report";
                // any other extension is kept in the base name.
                if (FileNameBase != null && FileNameBase.EndsWith(".xml", true, System.Globalization.CultureInfo.InvariantCulture))
                {
                    FileNameBase = Path.GetFileNameWithoutExtension(FileNameBase);
                }

                return true;
            }
        }

        private string FileNameBase
        {
            get { return m_ReportGenerator.FileNameBase; }
            set { m_ReportGenerator.FileNameBase = value; }
        }

        private string TargetPath
        {
            get { return m_ReportGenerator.TargetPath; }
            set { m_ReportGenerator.TargetPath = value; }
        }
    }
}
