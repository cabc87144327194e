/*
 * Shows a borderless wait form whose panel runs a progress animation, labelled with a localized
 * text containing the given file name, from load until the form starts closing.
 */
using System;
using System.ComponentModel;
using System.Resources;
using System.Windows.Forms;

using Mivotor.Common.Controls.ProgressControls;

namespace Mivotor.BackupRestore.UI {
    /// <summary>
    /// Stripped down Form for Loading/Restoring a Workflow via Drag & Drop to Chromeleon
    /// </summary>
    internal partial class BusyForm : Form {
        private readonly ProgressAnimator pa;

        public string BackupFileName { get; private set; }

	    public BusyForm(string fileName) {
            InitializeComponent();
            // The animator is created only after InitializeComponent, because panelWait exists
            // only from then on.
            pa = new ProgressAnimator(panelWait);
		    BackupFileName = fileName;
	    }

        protected override void OnLoad(EventArgs e) {
            base.OnLoad(e);

            ResourceManager localizationResources = new ResourceManager(typeof(BusyForm));
            // The file name is the format argument of the localized "LoadingText" string.
            pa.StartProgress(String.Format(localizationResources.GetString("LoadingText"), BackupFileName));
        }

        protected override void OnClosing(CancelEventArgs e) {
            base.OnClosing(e);

            // Ends the animation begun in OnLoad.
            pa.StopProgress();
        }
    }
}
