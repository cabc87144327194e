/*
 * Extends the injection print preview with a link label that shows error messages.
 * DrawErrorMessage and ClearErrorMessage first run the base behaviour, then either show the
 * message in the label or empty the label and hide it. A click on the label's link is passed on
 * unchanged as ErrorMessageLinkLabelClicked, with this control as the sender.
 */
using System;
using System.ComponentModel;

using Mivotor.Chromeleon.UserInterface.VisualComponents.BatchReporting.Previewing;
using Mivotor.Common.Controls;
using Mivotor.Common.Utilities;

namespace Mivotor.Chromeleon.UserInterface.VisualComponents.ElectronicReportView {
    /// <summary>
    /// User Control for all Electronic Report Preview display.
    /// </summary>
    internal class ElectronicReportViewControl : InjectionPrintPreviewControl {
        #region Private Members

        private IContainer components = null;
        /// <summary>
        /// Created in InitializeComponent with centered text and added to this control's Controls,
        /// so it is disposed along with the control.
        /// </summary>
        private GradientLinkLabel linkLabelErrorMessage;
        #endregion

        #region Init

        /// <summary>
        /// Constructor.
        /// </summary>
        public ElectronicReportViewControl(IInjectionPrintPreviewer previewer) {
            InitializeComponent();

            // Initialize after InitializeComponent
            base.Initialize(previewer);
            // The handler is attached only once InitializeComponent has created the label.
            linkLabelErrorMessage.LinkClicked += OnLinkLabelErrorMessage_LinkClicked;
        }
        #endregion

        #region EventHandlers

        /// <summary>
        /// Event raised when the LinkLabel is Clicked.
        /// </summary>
        public event EventHandler<DataEventArgs<string>> ErrorMessageLinkLabelClicked;

        /// <summary>
        /// Set the Error Message.
        /// </summary>
        /// <param name="errorMessage">The error message.</param>
        public override void DrawErrorMessage(string errorMessage) {
            // The base draws its own error state first; the label then shows the same text and is
            // made visible.
            base.DrawErrorMessage(errorMessage);
            linkLabelErrorMessage.Text = errorMessage;
            linkLabelErrorMessage.Visible = true;
        }

        /// <summary>
        /// Reset the Error message.
        /// </summary>
        public override void ClearErrorMessage() {
            base.ClearErrorMessage();
            linkLabelErrorMessage.Text = String.Empty;
            // The label is emptied as well as hidden, so no stale message stays on it.
            linkLabelErrorMessage.Visible = false;
        }

        /// <summary>
        /// Propagate the LinkLabel click.
        /// </summary>
        private void OnLinkLabelErrorMessage_LinkClicked(object sender, DataEventArgs<String> e) {
            // Without a subscriber the click is dropped; otherwise the label's own event args are
            // passed on as they are.
            if (ErrorMessageLinkLabelClicked != null)
                ErrorMessageLinkLabelClicked(this, e);
        }
        #endregion

        #region Dispose

        /// <summary>
        /// Clean up any resources.
        /// </summary>
        /// <param name="disposing">
        /// True if managed resources should be disposed; otherwise, false.
        /// </param>
        protected override void Dispose(bool disposing) {
            if (disposing && components != null)
                components.Dispose();

            base.Dispose(disposing);
        }
        #endregion

        #region Component Designer generated code

        /// <summary>
        /// The label is created before resources are applied to it, and it is added to Controls
        /// before layout resumes.
        /// </summary>
        private void InitializeComponent() {
            ComponentResourceManager resources = new ComponentResourceManager(typeof(ElectronicReportViewControl));
            this.linkLabelErrorMessage = new GradientLinkLabel();
            this.SuspendLayout();
            // 
            // linkLabelErrorMessage
            // 
            this.linkLabelErrorMessage.BackgroundColor = new Syncfusion.Drawing.BrushInfo();
            resources.ApplyResources(this.linkLabelErrorMessage, "linkLabelErrorMessage");
            this.linkLabelErrorMessage.Name = "linkLabelErrorMessage";
            this.linkLabelErrorMessage.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // ElectronicReportViewControl
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.linkLabelErrorMessage);
            this.Name = "ElectronicReportViewControl";
            this.ResumeLayout(false);
        }
        #endregion
    }
}
