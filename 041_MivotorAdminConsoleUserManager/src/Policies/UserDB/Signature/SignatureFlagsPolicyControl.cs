/*
 * Edits four user-database signature rules with check boxes: whether submitter, reviewer and
 * approver must differ pairwise, and whether undoing a signature needs a password. On load, values
 * flow from the current policies set into the boxes; on store, they flow back into the context's
 * set, and in both cases the base class runs last. Any box change raises the settings-changed
 * event.
 */
using System;
using System.Windows.Forms;

using Mivotor.AdminConsole.UserManager.Policies.Common;
using Mivotor.Chromeleon.Common.UserManagement.Data;

namespace Mivotor.AdminConsole.UserManager.Policies.UserDB.Signature {
    internal partial class SignatureFlagsPolicyControl : SinglePolicyEditControl {
        public SignatureFlagsPolicyControl() {
            InitializeComponent();
        }

        /// <summary>
        /// All four boxes share one enabled state, the inverse of ReadOnly.
        /// </summary>
        private void EnableDisableControls() {
            bool readWrite = !ReadOnly;

            this.checkBoxSubmitterReviewer.Enabled = readWrite;
            this.checkBoxSubmitterApprover.Enabled = readWrite;
            this.checkBoxReviewerApprover.Enabled = readWrite;
            this.checkBoxUndoPassword.Enabled = readWrite;
        }

        protected override void OnReadOnlyChanged(EventArgs e) {
            base.OnReadOnlyChanged(e);
            EnableDisableControls();
        }

        protected override void LoadSettingsToControls() {
            var policies = new UserDatabasePolicies(this.CurrentPoliciesSet);

            this.checkBoxSubmitterReviewer.Checked = policies.SubmitterReviewerDifferent;
            this.checkBoxSubmitterApprover.Checked = policies.SubmitterApproverDifferent;
            this.checkBoxReviewerApprover.Checked = policies.ReviewerApproverDifferent;
            this.checkBoxUndoPassword.Checked = policies.UndoSignNeedsPassword;

            base.LoadSettingsToControls();
        }

        public override bool StoreInputTo(IEditPoliciesContext context) {
            if (context == null) {
                throw new ArgumentNullException("context");
            }

            var targetPoliciesSet = context.CurrentPoliciesSet;

            // The wrapper writes into the set taken from the context, not into this control's
            // CurrentPoliciesSet.
            var policies = new UserDatabasePolicies(targetPoliciesSet);

            policies.SubmitterReviewerDifferent = this.checkBoxSubmitterReviewer.Checked;
            policies.SubmitterApproverDifferent = this.checkBoxSubmitterApprover.Checked;
            policies.ReviewerApproverDifferent = this.checkBoxReviewerApprover.Checked;
            policies.UndoSignNeedsPassword = this.checkBoxUndoPassword.Checked;

            return base.StoreInputTo(context);
        }

        /// <summary>
        /// Shared by all four boxes; it also fires when loading changes a box's Checked value.
        /// </summary>
        private void checkBox_CheckedChanged(object sender, EventArgs e) {
            RaisePolicySettingsChangedEvent();
        }
    }
}
