/*
 * Edits the minimal password length policy through a single spinner whose Maximum is set to 20 in
 * InitializeComponent. LoadSettingsToControls reads MinimalPasswordLength from a
 * UserDatabasePolicies wrapper over CurrentPoliciesSet into the spinner. StoreInputTo writes the
 * spinner value back through a wrapper over the context's policies set and then calls the base
 * implementation. The spinner is disabled while ReadOnly is true, and each value change raises the
 * settings-changed event.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;

using Mivotor.AdminConsole.UserManager.Policies.Common;
using Mivotor.Chromeleon.Common.UserManagement.Data;

namespace Mivotor.AdminConsole.UserManager.Policies.UserDB.Password
{
    internal class MinimalPasswordLengthPolicyControl : SinglePolicyEditControl
    {
        public MinimalPasswordLengthPolicyControl()
        {
            InitializeComponent();
        }

        /// <summary>
        /// The setter clamps to the spinner range before assigning, so a stored length of 25 shows
        /// as 20 instead of throwing from NumericUpDown.Value. It does not set Initializing, so a
        /// changed value reaches the value-changed handler.
        /// </summary>
        private int MinimumPasswordLength
        {
            get    
            {
                return (int) numericUpDownMinimalPasswordLength.Value;
            }
            set
            {
                decimal prefVal = value;
                if (prefVal < numericUpDownMinimalPasswordLength.Minimum)
                {
                    prefVal = numericUpDownMinimalPasswordLength.Minimum;
                }
                if (prefVal > numericUpDownMinimalPasswordLength.Maximum)
                {
                    prefVal = numericUpDownMinimalPasswordLength.Maximum;
                }
                numericUpDownMinimalPasswordLength.Value = prefVal;
            }
        }

        private void EnableDisableControls()
        {
            bool readWrite = !ReadOnly;
            numericUpDownMinimalPasswordLength.Enabled = readWrite;
        }

        protected override void OnReadOnlyChanged(EventArgs e)
        {
            base.OnReadOnlyChanged(e);

            EnableDisableControls();
        }

        protected override void LoadSettingsToControls()
        {
            var subPolicies = new UserDatabasePolicies(CurrentPoliciesSet);

            MinimumPasswordLength = subPolicies.MinimalPasswordLength;

            base.LoadSettingsToControls();
        }

        /// <summary>
        /// A null context throws ArgumentNullException before any policy is written.
        /// </summary>
        public override bool StoreInputTo(IEditPoliciesContext context)
        {
            if (context == null)
            {
                throw new ArgumentNullException("context");
            }

            PoliciesSet policies = context.CurrentPoliciesSet;
            var subPolicies = new UserDatabasePolicies(policies);
            subPolicies.MinimalPasswordLength = MinimumPasswordLength;

            return base.StoreInputTo(context);
        }

        /// <summary>
        /// There is no Initializing check, so the event is raised for any value change, including
        /// one made by LoadSettingsToControls.
        /// </summary>
        private void numericUpDownMinimalPasswordLength_ValueChanged(object sender, EventArgs e)
        {
            RaisePolicySettingsChangedEvent();
        }

        #region Mivotor Designer Helper Code
        // -----------------------------------------------------------------------
        // ------         Below this line Mivotor designer helper code   ------

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (components != null)
                {
                    components.Dispose();
                }
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Required method for the Designer support.
        /// The content of this method must not be changed!
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(MinimalPasswordLengthPolicyControl));
            this.numericUpDownMinimalPasswordLength = new System.Windows.Forms.NumericUpDown();
            this.label1 = new System.Windows.Forms.Label();
            ((System.ComponentModel.ISupportInitialize)(this.numericUpDownMinimalPasswordLength)).BeginInit();
            this.SuspendLayout();
            // 
            // numericUpDownMinimalPasswordLength
            // 
            resources.ApplyResources(this.numericUpDownMinimalPasswordLength, "numericUpDownMinimalPasswordLength");
            this.numericUpDownMinimalPasswordLength.Maximum = new decimal(new int[] {
            20,
            0,
            0,
            0});
            this.numericUpDownMinimalPasswordLength.Name = "numericUpDownMinimalPasswordLength";
            this.numericUpDownMinimalPasswordLength.ValueChanged += new System.EventHandler(this.numericUpDownMinimalPasswordLength_ValueChanged);
            // 
            // label1
            // 
            resources.ApplyResources(this.label1, "label1");
            this.label1.Name = "label1";
            // 
            // MinimalPasswordLengthPolicyControl
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.numericUpDownMinimalPasswordLength);
            this.Controls.Add(this.label1);
            this.Name = "MinimalPasswordLengthPolicyControl";
            ((System.ComponentModel.ISupportInitialize)(this.numericUpDownMinimalPasswordLength)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        // ------ The mivotor designer helper code is above this line  ------
        // -----------------------------------------------------------------------

        private IContainer components = null;
        /// <summary>
        /// Its range tops out at 20, so longer lengths can neither be entered nor shown unclamped.
        /// </summary>
        private NumericUpDown numericUpDownMinimalPasswordLength;
        private Label label1;
        #endregion
    }
}
