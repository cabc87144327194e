using System;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Mivotor.Chromeleon.ConsoleFramework;

namespace Mivotor.Chromeleon.QualificationSetup
{
    /// <summary>
    /// Imports qualification setups: the data archives (.cmbx) in the folder "Qualification" beside
    /// the program are listed, and the chosen one is restored into the vault through the console's
    /// restore (DataOperator.RestoreData, which asks for the destination).
    /// Written from its callers in 005 (ShellForm's Tools menu: the entry shows only while an import
    /// is possible, and opens this dialog); which files a setup holds is given by no file, so the
    /// dialog offers the data archives of that folder.
    /// </summary>
    public class QualificationSetupDlg : Form
    {
        private const string ArchiveExtension = ".cmbx";
        private readonly ListBox m_Setups;
        private readonly Button m_ImportButton;

        public QualificationSetupDlg()
        {
            m_Setups = new ListBox { Dock = DockStyle.Fill, IntegralHeight = false };
            m_ImportButton = new Button { Text = "Import", Anchor = AnchorStyles.Right | AnchorStyles.Bottom, Enabled = false };
            var close = new Button { Text = "Close", DialogResult = DialogResult.Cancel, Anchor = AnchorStyles.Right | AnchorStyles.Bottom };
            var buttons = new Panel { Dock = DockStyle.Bottom, Height = m_ImportButton.Height + 16 };
            buttons.Controls.Add(m_ImportButton);
            buttons.Controls.Add(close);

            Text = "Qualification Setup Import";
            StartPosition = FormStartPosition.CenterParent;
            ShowInTaskbar = false;
            MinimizeBox = false;
            MaximizeBox = false;
            ClientSize = new Size(360, 260);
            close.Location = new Point(buttons.Width - close.Width - 8, 8);
            m_ImportButton.Location = new Point(close.Left - m_ImportButton.Width - 8, 8);
            Controls.Add(m_Setups);
            Controls.Add(buttons);
            CancelButton = close;

            foreach (string file in GetSetupFiles())
                m_Setups.Items.Add(Path.GetFileNameWithoutExtension(file));
            m_Setups.SelectedIndexChanged += (sender, e) => m_ImportButton.Enabled = m_Setups.SelectedItem != null;
            m_Setups.DoubleClick += (sender, e) => ImportSelected();
            m_ImportButton.Click += (sender, e) => ImportSelected();
        }

        /// <summary>The folder the qualification setups are read from: "Qualification" beside the program.</summary>
        public static string SetupFolder
        {
            get { return Path.Combine(Application.StartupPath, "Qualification"); }
        }

        /// <summary>Whether there is a qualification setup to import.</summary>
        public static bool IsImportEnabled()
        {
            return GetSetupFiles().Length > 0;
        }

        private static string[] GetSetupFiles()
        {
            if (!Directory.Exists(SetupFolder))
                return new string[0];
            return Directory.GetFiles(SetupFolder, "*" + ArchiveExtension)
                .OrderBy(file => file, StringComparer.CurrentCultureIgnoreCase)
                .ToArray();
        }

        private void ImportSelected()
        {
            if (m_Setups.SelectedItem == null)
                return;
            string file = Path.Combine(SetupFolder, m_Setups.SelectedItem + ArchiveExtension);
            string restorePath;
            DataOperator.RestoreData(null, file, out restorePath, this);
            if (restorePath != null)
                DialogResult = DialogResult.OK;
        }
    }
}
