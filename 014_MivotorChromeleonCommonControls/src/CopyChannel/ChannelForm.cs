using System;
using System.ComponentModel;
using System.Windows.Forms;
using Syncfusion.Windows.Forms;
using Mivotor.Chromeleon.CommonControls.PostAcquisitionActions;

namespace Mivotor.Chromeleon.CommonControls.CopyChannel
{
    public class ChannelForm : Office2007Form
    {
        private IContainer components;

        #region Public Properties

        /// <summary>
        /// Gets or sets the channel ActionControl
        /// </summary>
        public virtual ChannelActionControl ActionControl { get; set; }

        /// <summary>
        /// Gets or sets the ApplyToInjectionsControl
        /// </summary>
        public ApplyToInjectionsControl ApplyToInjectionsControl { get; set; }

        /// <summary>
        /// Gets or sets the OK button
        /// </summary>
        public Button OkButton { get; set; }

        #endregion Public Properties

        #region Constructors

        /// <summary>
        /// Initializes a new instance of the class 
        /// </summary>
        public ChannelForm()
        {
            this.InitializeComponent();
        }

        #endregion Constructors

        #region Protected Methods

        /// <summary>
        /// Called when the state of the check box is changed
        /// </summary>
        /// <param name="sender">The sender source object</param>
        /// <param name="e">The event arguments</param>
        protected void OnOverwriteChannelCheckedChanged(object sender, EventArgs e)
        {
            // The overwrite check box also feeds ApplyAction, so both flags reach the action
            // control before the name is checked again. Revalidating after the copy makes the
            // check see the current choices.
            this.ActionControl.ApplyAction = ApplyToInjectionsControl.ApplyAction;
            this.ActionControl.OverwriteChannel = ApplyToInjectionsControl.OverwriteChannel;
            this.ActionControl.CallValidateResultChannelName();
        }

        /// <summary>
        /// Called when the state of the check box is changed
        /// </summary>
        /// <param name="sender">The sender source object</param>
        /// <param name="e">The event arguments</param>
        protected void OnApplyToInjectionCheckedChanged(object sender, EventArgs e)
        {
            // Only ApplyAction is copied here. OverwriteChannel keeps the value last set by the
            // overwrite handler.
            this.ActionControl.ApplyAction = ApplyToInjectionsControl.ApplyAction;
            this.ActionControl.CallValidateResultChannelName();
        }

        /// <summary>
        /// Called when the action control <see cref="ChannelActionControl.IsValidResultName"/> is changed
        /// </summary>
        /// <param name="sender">The sender source object</param>
        /// <param name="e">The event arguments</param>
        protected virtual void OnActionControlIsValidResultNameChanged(object sender, EventArgs e)
        {
            // The OK button follows the validity flag and never holds its own state. OkButton and
            // ActionControl must be assigned before this event fires.
            this.OkButton.Enabled = this.ActionControl.IsValidResultName;
        }

        /// <summary>
        /// Closes the form and releases resources
        /// </summary>
        /// <param name="disposing"><b>True</b> to release both managed and unmanaged resources; <b>False</b> to release only unmanaged resources</param>
        protected override void Dispose(bool disposing)
        {
            // The components field is null unless something assigned it, so it is disposed only
            // when present.
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #endregion Protected Methods

        private void InitializeComponent()
        {
            ComponentResourceManager resources = new ComponentResourceManager(typeof(ChannelForm));
            this.SuspendLayout();
            // 
            // ChannelForm
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = AutoScaleMode.Font;
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.Name = "ChannelForm";
            this.ResumeLayout(false);
        }
    }
}
