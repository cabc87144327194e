using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using Mivotor.Common.Controls;
using Brimerel.DataImport.Utilities;
using Brimerel.DataImporter.Properties;

namespace Brimerel.DataImporter.ImportUI
{
    internal sealed partial class FileSearchForm : Form
    {
        // this is the background worker that is working
        private readonly FileSearcherBackgroundWorker m_BackgroundWorker;

        // the directory we are searching
        private readonly DirectoryInfo m_Directory;

        // the dictionary of extensions to import plugins
        private readonly IDictionary<string, IImportPluginInfo> m_Extensions;

        // all the plugins that we are using to search
        private readonly IImportPluginInfo[] m_Plugins;

        /// <summary>
        /// Initializes a new instance of the <see cref="FileSearchForm"/> class.
        /// All fields will be null
        /// </summary>
        private FileSearchForm() 
        {
            InitializeComponent();
            ChromeleonColors.Apply(this);
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="FileSearchForm"/> class.
        /// This will search for files
        /// </summary>
        public FileSearchForm(DirectoryInfo directory, IEnumerable<IImportPluginInfo> plugins, int currentStage, int totalStages, bool searchSubfolders)
            : this()
        {
            m_Directory = directory;
            m_Plugins = plugins.ToArray();
            m_Extensions = new Dictionary<string, IImportPluginInfo>();

            foreach (var plugin in m_Plugins)
            {
                foreach (var extension in plugin.Extensions)
                {
                    // Each extension may belong to only one plugin. Dictionary.Add throws
                    // ArgumentException if two plugins list the same extension.
                    m_Extensions.Add(extension, plugin);
                }
            }
            
            // The stage number is shown exactly as passed in. The arrangement constructor adds 1
            // instead.
            labelStage.Text = string.Format(Resources.FileSearchForm_CurrentStageFormat, currentStage, totalStages);
            CenterControl(labelStage);

            m_BackgroundWorker = new FileSearcherBackgroundWorker(m_Extensions, m_Directory, searchSubfolders);
            m_BackgroundWorker.ProgressChanged += BackgroundWorkerOnProgressChanged;
            m_BackgroundWorker.RunWorkerCompleted += BackgroundWorkerOnRunWorkerCompleted;

            // need to recenter controls when their text changes
            labelPleaseWait.TextChanged += (o, e) => CenterControl(labelPleaseWait);
            labelItemsFound.TextChanged += (o, e) => CenterControl(labelItemsFound);

            CenterControl(pictureBox);
            CenterControl(labelPleaseWait);
            CenterControl(labelItemsFound);
            CenterControl(buttonCancel);

            Shown += OnShown;
            // This needs m_Directory, which only this constructor sets.
            SetCurrentCount(0);
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="FileSearchForm"/> class.
        /// This will arrange sequences.
        /// </summary>
        public FileSearchForm(int currentStage, int totalStages, IEnumerable<KeyValuePair<string, IEnumerable<FileInfo>>> groups, IImportPluginInfo plugin) 
            : this()
        {
            // currentStage is zero-based here, e.g. 0 of 3 is shown as stage 1 of 3.
            labelStage.Text = string.Format(Resources.FileSearchForm_CurrentStageFormat, currentStage + 1, totalStages);
            CenterControl(labelStage);

            CenterControl(pictureBox);
            CenterControl(labelPleaseWait);
            CenterControl(buttonCancel);

            labelItemsFound.Visible = false;
            labelOrganizingSequences.Visible = true;

            // No ProgressChanged handler is attached, and m_Directory stays null, so
            // SetCurrentCount must not run for this form.
            m_BackgroundWorker = new FileSearcherBackgroundWorker(groups, plugin);
            m_BackgroundWorker.RunWorkerCompleted += BackgroundWorkerOnRunWorkerCompleted;

            // need to recenter controls when their text changes
            labelPleaseWait.TextChanged += (o, e) => CenterControl(labelPleaseWait);
            labelOrganizingSequences.TextChanged += (o, e) => CenterControl(labelOrganizingSequences);

            Shown += OnShown;
            // The plugin must list at least one extension, because First() throws on an empty
            // sequence.
            SetCurrentPlugin(plugin.Extensions.First());
        }

        /// <summary>
        /// The resulting group of files found Plugin -> File path[]
        /// </summary>
        public IDictionary<IImportPluginInfo, List<string>> Files { get; private set; }

        /// <summary>
        /// Gets or sets the dialog that is used to arrange sequences
        /// </summary>
        public SequenceArrangementDialog SequenceArrangementDialog { get; set; }

        private void OnShown(object sender, EventArgs e)
        {
            // The work starts only once the form is visible. RunWorkerAsync throws
            // InvalidOperationException while the worker is busy, so a repeated Shown does not
            // start it twice.
            if (!m_BackgroundWorker.IsBusy)
            {
                m_BackgroundWorker.RunWorkerAsync();
            }
        }

        /// <summary>
        /// Handle the background worker completing.
        /// </summary>
        private void BackgroundWorkerOnRunWorkerCompleted(object sender, RunWorkerCompletedEventArgs runWorkerCompletedEventArgs)
        {
            // The results are copied even when the work was cancelled. Callers should check
            // DialogResult before using Files or SequenceArrangementDialog.
            Files = m_BackgroundWorker.Files;
            SequenceArrangementDialog = m_BackgroundWorker.SequenceArrangementDialog;
            if (runWorkerCompletedEventArgs.Error != null)
            {
                MessageBox.Show(this, runWorkerCompletedEventArgs.Error.Message, Resources.ErrorCaption, MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
            DialogResult = runWorkerCompletedEventArgs.Cancelled || runWorkerCompletedEventArgs.Error != null ? DialogResult.Cancel : DialogResult.OK;
            Close();
        }

        /// <summary>
        /// Handle the background worker updating.
        /// </summary>
        private void BackgroundWorkerOnProgressChanged(object sender, ProgressChangedEventArgs progressChangedEventArgs)
        {
            // UserState must be a boxed int, otherwise this cast throws.
            var count = (int)progressChangedEventArgs.UserState;
            SetCurrentCount(count);
        }

        /// <summary>
        /// centers the given control horizontally with the form
        /// </summary>
        private void CenterControl(Control control)
        {
            var width = control.Width;
            // Integer division, e.g. a form 400 wide and a control 101 wide give Left = 200 - 50 =
            // 150.
            var centerHorizontalPos = (Width / 2) - (width / 2);
            control.Left = centerHorizontalPos;
        }

        /// <summary>
        /// Update the current count in the label
        /// </summary>
        private void SetCurrentCount(int count)
        {
            labelItemsFound.Text = string.Format(Resources.FileSearchForm_FoundFilesFormat, count, m_Directory.Name);
            Refresh();
            // For counts below 50, each update blocks the UI thread for 100 ms. From 50 on,
            // updates are not delayed.
            if (count < 50)
            {
                Thread.Sleep(100);
            }
        }
        private void SetCurrentPlugin(string extension)
        {
            labelOrganizingSequences.Text = $"Organizing {extension} files";
            CenterControl(labelOrganizingSequences);
            Refresh();
        }

        #region Event Handlers..

        /// <summary>
        /// The cancel button has been clicked
        /// </summary>
        private void ButtonCancelClick(object sender, EventArgs e)
        {
            if (m_BackgroundWorker != null)
            {
                // CancelAsync only requests cancellation. The form closes below without waiting
                // for the worker to stop.
                m_BackgroundWorker.CancelAsync();
            }
            DialogResult = DialogResult.Cancel;
            Close();
        }
        #endregion // Event Handlers
    }
}
