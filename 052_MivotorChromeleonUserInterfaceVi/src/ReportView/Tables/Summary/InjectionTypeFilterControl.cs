using System;
using System.Windows.Forms;

using Mivotor.Chromeleon.Data;
using Mivotor.Common.Controls;

namespace Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.ReportView.Tables.Summary
{
    /// <summary>
    /// Use one class for question column and summary table to reduce redundancy
    /// </summary>
    public partial class InjectionTypeFilterControl : UserControl
    {
        /// <summary>
        /// Type of injection checkbox changed event args for InjectionTypeCheckBoxChanged EventHandler
        /// </summary>
        public class InjectionTypeChangedEventArgs : EventArgs
        {
            /// <summary>
            /// Type of injection
            /// </summary>
            public SampleType InjectionType { get; private set; }

            /// <summary>
            /// true if to include the injection type, otherwise false
            /// </summary>
            public bool Value { get; private set; }

            /// <summary>
            /// Values are fixed at construction, so listeners get a read-only snapshot of which
            /// type changed and its new state.
            /// </summary>
            public InjectionTypeChangedEventArgs(SampleType injType, bool value)
            {
                this.InjectionType = injType;
                this.Value = value;
            }
        }

        /// <summary>
        /// Event that tells which injection type checkbox has been changed
        /// </summary>
        public event EventHandler<InjectionTypeChangedEventArgs> InjectionTypeCheckBoxChanged;

        /// <summary>
        /// InitializeComponent must run first, because the checkbox fields are null until it
        /// creates them.
        /// </summary>
        public InjectionTypeFilterControl()
        {
            InitializeComponent();
            // Lets this control accept Color.Transparent as BackColor, matching its children,
            // which the designer sets transparent; without this style that assignment throws.
            this.SetStyle(ControlStyles.SupportsTransparentBackColor, true);
            //Hide QC Sample
            this.checkBoxInjectionTypeValidationQCSample.Visible = false;
            // The QC Sample checkbox is never shown and has no handler; it only supplies localized
            // text. When the policy asks for QC naming, the Validation checkbox takes that text
            // but still reports SampleType.Validation.
            if (Mivotor.Chromeleon.Common.UserManagement.Logon.LogonData.GlobalPolicies.DisplayQCSample)
            {
                this.checkBoxInjectionTypeValidation.Text = this.checkBoxInjectionTypeValidationQCSample.Text;
            }
        }

        /// <summary>
        /// Whether Type Unknown is checked or not
        /// </summary>
        public bool TypeUnknownChecked
        {
            get { return this.checkBoxInjectionTypeUnknown.Checked; }
            // Each setter writes straight to its checkbox. Assigning a different value raises
            // CheckedChanged, so InjectionTypeCheckBoxChanged fires for programmatic changes too;
            // assigning the current value raises nothing.
            set { this.checkBoxInjectionTypeUnknown.Checked = value; }
        }

        /// <summary>
        /// Whether Type Standard is checked or not
        /// </summary>
        public bool TypeStandardChecked
        {
            get { return this.checkBoxInjectionTypeStandard.Checked; }
            set { this.checkBoxInjectionTypeStandard.Checked = value; }
        }

        /// <summary>
        /// Whether Type Validation is checked or not
        /// </summary>
        public bool TypeValidationChecked
        {
            get { return this.checkBoxInjectionTypeValidation.Checked; }
            set { this.checkBoxInjectionTypeValidation.Checked = value; }
        }

        /// <summary>
        /// Whether Type MatrixBlank is checked or not
        /// </summary>
        public bool TypeMatrixBlankChecked
        {
            get { return this.checkBoxInjectionTypeMatrixBlank.Checked; }
            set { this.checkBoxInjectionTypeMatrixBlank.Checked = value; }
        }

        /// <summary>
        /// Whether Type BlankRun is checked or not
        /// </summary>
        public bool TypeBlankRunChecked
        {
            get { return this.checkBoxInjectionTypeBlankRun.Checked; }
            set { this.checkBoxInjectionTypeBlankRun.Checked = value; }
        }

        /// <summary>
        /// Whether Type Spiked is checked or not
        /// </summary>
        public bool TypeSpikedChecked
        {
            get { return this.checkBoxInjectionTypeSpiked.Checked; }
            set { this.checkBoxInjectionTypeSpiked.Checked = value; }
        }

        /// <summary>
        /// Whether Type Unspiked is checked or not
        /// </summary>
        public bool TypeUnspikedChecked
        {
            get { return this.checkBoxInjectionTypeUnspiked.Checked; }
            set { this.checkBoxInjectionTypeUnspiked.Checked = value; }
        }

        #region Events

        /// <summary>
        /// Unknown checkbox changed event handler
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        #region checkBoxInjectionTypeUnknown_CheckedChanged
        private void checkBoxInjectionTypeUnknown_CheckedChanged(object sender, EventArgs e)
        {
            // Each checkbox is bound to one fixed SampleType, and the event carries the box's
            // state after the change.
            NotifyInjectionTypeCheckBoxChanged(SampleType.Unknown, checkBoxInjectionTypeUnknown.Checked);
        }
        #endregion
        /// <summary>
        /// Standard checkbox changed event handler
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        #region checkBoxInjectionTypeStandard_CheckedChanged
        private void checkBoxInjectionTypeStandard_CheckedChanged(object sender, EventArgs e)
        {
            NotifyInjectionTypeCheckBoxChanged(SampleType.Standard, checkBoxInjectionTypeStandard.Checked);
        }
        #endregion
        /// <summary>
        /// Validation checkbox changed event handler
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        #region checkBoxInjectionTypeValidation_CheckedChanged
        private void checkBoxInjectionTypeValidation_CheckedChanged(object sender, EventArgs e)
        {
            // Reports Validation whether or not the box is labelled with the QC Sample text.
            NotifyInjectionTypeCheckBoxChanged(SampleType.Validation, checkBoxInjectionTypeValidation.Checked);
        }
        #endregion
        /// <summary>
        /// MatrixBlank checkbox changed event handler
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        #region checkBoxInjectionTypeMatrixBlank_CheckedChanged

        private void checkBoxInjectionTypeMatrixBlank_CheckedChanged(object sender, EventArgs e)
        {
            NotifyInjectionTypeCheckBoxChanged(SampleType.MatrixBlank, checkBoxInjectionTypeMatrixBlank.Checked);
        }
        #endregion
        /// <summary>
        /// BlankRun checkbox changed event handler
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        #region checkBoxInjectionTypeBlankRun_CheckedChanged

        private void checkBoxInjectionTypeBlankRun_CheckedChanged(object sender, EventArgs e)
        {
            NotifyInjectionTypeCheckBoxChanged(SampleType.Blank, checkBoxInjectionTypeBlankRun.Checked);
        }
        #endregion
        /// <summary>
        /// Spiked checkbox changed event handler
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        #region checkBoxInjectionTypeSpiked_CheckedChanged

        private void checkBoxInjectionTypeSpiked_CheckedChanged(object sender, EventArgs e)
        {
            NotifyInjectionTypeCheckBoxChanged(SampleType.Spiked, checkBoxInjectionTypeSpiked.Checked);
        }
        #endregion
        /// <summary>
        /// Unspiked checkbox changed event handler
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        #region checkBoxInjectionTypeUnspiked_CheckedChanged

        private void checkBoxInjectionTypeUnspiked_CheckedChanged(object sender, EventArgs e)
        {
            NotifyInjectionTypeCheckBoxChanged(SampleType.Unspiked, checkBoxInjectionTypeUnspiked.Checked);
        }
        #endregion

        /// <summary>
        /// Raises the event with this control as sender; with no subscribers the change is dropped
        /// and nothing is kept for later.
        /// </summary>
        private void NotifyInjectionTypeCheckBoxChanged(SampleType injType, bool value)
        {
            // Checked first because invoking a null delegate throws NullReferenceException.
            if (this.InjectionTypeCheckBoxChanged != null)
            {
                this.InjectionTypeCheckBoxChanged(this, new InjectionTypeChangedEventArgs(injType, value));
            }
        }

        /// <summary>
        /// Unknown picture clicked event handler
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        #region pictureBoxInjectionUnknown_Click

        private void pictureBoxInjectionUnknown_Click(object sender, EventArgs e)
        {
            // Clicking the icon toggles its checkbox instead of raising the event itself, so the
            // notification goes through the same CheckedChanged path as a direct tick and fires
            // exactly once.
            this.checkBoxInjectionTypeUnknown.Checked = !this.checkBoxInjectionTypeUnknown.Checked;
        }
        #endregion
        /// <summary>
        /// Standard picture clicked event handler
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        #region pictureBoxInjectionStandard_Click
        private void pictureBoxInjectionStandard_Click(object sender, EventArgs e)
        {
            this.checkBoxInjectionTypeStandard.Checked = !this.checkBoxInjectionTypeStandard.Checked;
        }
        #endregion
        /// <summary>
        /// Validation picture clicked event handler
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        #region pictureBoxInjectionValidation_Click

        private void pictureBoxInjectionValidation_Click(object sender, EventArgs e)
        {
            this.checkBoxInjectionTypeValidation.Checked = !this.checkBoxInjectionTypeValidation.Checked;
        }
        #endregion
        /// <summary>
        /// MatrixBlank picture clicked event handler
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        #region pictureBoxInjectionMatrixBlank_Click

        private void pictureBoxInjectionMatrixBlank_Click(object sender, EventArgs e)
        {
            this.checkBoxInjectionTypeMatrixBlank.Checked = !this.checkBoxInjectionTypeMatrixBlank.Checked;
        }
        #endregion
        /// <summary>
        /// Blank picture clicked event handler
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        #region pictureBoxInjectionBlankRun_Click
        private void pictureBoxInjectionBlankRun_Click(object sender, EventArgs e)
        {
            this.checkBoxInjectionTypeBlankRun.Checked = !this.checkBoxInjectionTypeBlankRun.Checked;
        }
        #endregion
        /// <summary>
        /// Spiked picture clicked event handler
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        #region pictureBoxInjectionSpiked_Click
        private void pictureBoxInjectionSpiked_Click(object sender, EventArgs e)
        {
            this.checkBoxInjectionTypeSpiked.Checked = !this.checkBoxInjectionTypeSpiked.Checked;
        }
        #endregion
        /// <summary>
        /// Unspiked picture clicked event handler
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        #region pictureBoxInjectionUnspiked_Click
        private void pictureBoxInjectionUnspiked_Click(object sender, EventArgs e)
        {
            this.checkBoxInjectionTypeUnspiked.Checked = !this.checkBoxInjectionTypeUnspiked.Checked;
        }
        #endregion
        #endregion
    }
}
