/*
 * Packs every file under a folder into a new zip archive, keeping subfolder paths, together with a
 * Package.xml entry that describes the package. The form gathers a name, the source folder and the
 * target file, with browse buttons for the last two. Create hands these to the static
 * CreatePackage, stores the result in CreatedPackage and closes with OK, or shows the error and
 * stays open. CreatePackage can also be called without the form.
 */
using System;
using System.Globalization;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Windows.Forms;
using System.Xml.Linq;
using Mivotor.Chromeleon.Common.Updater;
using Mivotor.Common.Serialization;

namespace Mivotor.Chromeleon.UserInterface.UpdaterControls
{
    /// <summary>
    /// Creates a package that an updater repository imports: the files of a folder, packed in one
    /// archive with the package's description (its id, name and size) as Package.xml.
    /// </summary>
    public class PackageCreationWizard : Form
    {
        /// <summary>The name of the package description inside the archive.</summary>
        public const string DescriptionEntryName = "Package.xml";

        private readonly TextBox m_TextBoxName = new TextBox();
        private readonly TextBox m_TextBoxSource = new TextBox();
        private readonly TextBox m_TextBoxTarget = new TextBox();
        private readonly Button m_ButtonCreate = new Button();
        private readonly Button m_ButtonCancel = new Button();

        public PackageCreationWizard()
        {
            Text = "Create Import Package";
            ClientSize = new System.Drawing.Size(480, 148);
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = false;
            MinimizeBox = false;
            ShowIcon = false;
            ShowInTaskbar = false;

            // Rows are 32 pixels apart; the name row has no browse button, so its text box is
            // wider.
            AddRow("Name", m_TextBoxName, 8, null);
            AddRow("Files", m_TextBoxSource, 40, OnBrowseSource);
            AddRow("Package", m_TextBoxTarget, 72, OnBrowseTarget);

            m_ButtonCreate.Text = "Create";
            // Create has no DialogResult, so it closes the form only when OnCreate succeeds, while
            // Cancel closes it at once.
            m_ButtonCreate.SetBounds(316, 112, 75, 24);
            m_ButtonCreate.Click += OnCreate;
            m_ButtonCancel.Text = "Cancel";
            m_ButtonCancel.DialogResult = DialogResult.Cancel;
            m_ButtonCancel.SetBounds(397, 112, 75, 24);
            Controls.Add(m_ButtonCreate);
            Controls.Add(m_ButtonCancel);
            AcceptButton = m_ButtonCreate;
            CancelButton = m_ButtonCancel;
        }

        /// <summary>The package the wizard created last; null before one was created.</summary>
        public PackageInfo CreatedPackage { get; private set; }

        /// <summary>Shows the wizard as a dialog of <paramref name="owner"/>.</summary>
        public DialogResult ShowWizard(IWin32Window owner)
        {
            return ShowDialog(owner);
        }

        /// <summary>Packs the files of <paramref name="sourceFolder"/> with the package's description into <paramref name="packageFile"/>.</summary>
        public static PackageInfo CreatePackage(string name, string sourceFolder, string packageFile)
        {
            // Both checks run before anything is touched, so a blank name or a missing folder
            // leaves the target file as it was.
            if (string.IsNullOrWhiteSpace(name))
                throw new ArgumentException("The package needs a name.", nameof(name));
            if (!Directory.Exists(sourceFolder))
                throw new DirectoryNotFoundException(sourceFolder);

            // Takes the files at any depth; TotalSize is the sum of their uncompressed lengths,
            // and each call gets a new Id.
            var files = Directory.GetFiles(sourceFolder, "*", SearchOption.AllDirectories);
            var package = new PackageInfo
            {
                Id = Guid.NewGuid(),
                Name = name,
                TotalSize = files.Sum(file => new FileInfo(file).Length),
            };

            // ZipFile.Open in Create mode fails on an existing file, so an old package at that
            // path is deleted first and replaced.
            if (File.Exists(packageFile))
                File.Delete(packageFile);
            using (ZipArchive archive = ZipFile.Open(packageFile, ZipArchiveMode.Create))
            {
                foreach (string file in files)
                {
                    // Entry names are relative to the source folder with '/' separators, e.g.
                    // source "D:\Pkg" and file "D:\Pkg\sub\a.dll" give "sub/a.dll"; TrimStart also
                    // covers a source folder given with a trailing separator.
                    archive.CreateEntryFromFile(file, file.Substring(sourceFolder.Length).TrimStart(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar).Replace('\\', '/'));
                }

                // The description is serialized under the name PackageInfo and saved as the
                // Package.xml entry after the files, inside the same archive before it is closed.
                var writer = new CmDataWriter();
                writer.Target.WriteObject(typeof(PackageInfo).Name, package);
                using (var stream = archive.CreateEntry(DescriptionEntryName).Open())
                {
                    writer.XmlDocument.Save(stream);
                }
            }

            return package;
        }

        private void AddRow(string caption, TextBox textBox, int top, EventHandler browse)
        {
            var label = new Label { Text = caption, AutoSize = true };
            label.SetBounds(8, top + 3, 64, 20);
            // With a browse button the text box spans 80 to 384 and the button starts at 392;
            // without one the box runs to 472, 8 pixels short of the 480-wide client area.
            textBox.SetBounds(80, top, browse == null ? 392 : 304, 20);
            Controls.Add(label);
            Controls.Add(textBox);
            if (browse != null)
            {
                var button = new Button { Text = "..." };
                button.SetBounds(392, top - 1, 80, 24);
                button.Click += browse;
                Controls.Add(button);
            }
        }

        private void OnBrowseSource(object sender, EventArgs e)
        {
            // The dialog opens at the folder already typed; cancelling leaves the text unchanged.
            using (var dialog = new FolderBrowserDialog { SelectedPath = m_TextBoxSource.Text })
            {
                if (dialog.ShowDialog(this) == DialogResult.OK)
                    m_TextBoxSource.Text = dialog.SelectedPath;
            }
        }

        private void OnBrowseTarget(object sender, EventArgs e)
        {
            // DefaultExt adds ".zip" when the user types a name without an extension.
            using (var dialog = new SaveFileDialog { FileName = m_TextBoxTarget.Text, DefaultExt = "zip", Filter = "*.zip|*.zip" })
            {
                if (dialog.ShowDialog(this) == DialogResult.OK)
                    m_TextBoxTarget.Text = dialog.FileName;
            }
        }

        private void OnCreate(object sender, EventArgs e)
        {
            try
            {
                // Only the name is trimmed; both paths are used as typed.
                CreatedPackage = CreatePackage(m_TextBoxName.Text.Trim(), m_TextBoxSource.Text, m_TextBoxTarget.Text);
                DialogResult = DialogResult.OK;
                Close();
            }
            catch (Exception exception)
            {
                // Any failure, from the checks to file access, is shown here, and the dialog stays
                // open so the input can be corrected.
                MessageBox.Show(this, string.Format(CultureInfo.CurrentCulture, "{0}", exception.Message), Text, MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }
    }
}
