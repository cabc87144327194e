/*
 * Edits the password character-set policy: a spinner holds how many of four character classes
 * (lower case, upper case, numbers, other characters) a password must contain, and one checkbox
 * stands for each class. LoadSettingsToControls copies the values from a UserDatabasePolicies
 * wrapper over CurrentPoliciesSet into the controls, and StoreInputTo writes them back through a
 * wrapper over the context's policies set. The change handlers keep the required count no higher
 * than the number of checked classes and raise the settings-changed event. They return early while
 * Initializing is true, which the count setter uses to update the spinner without raising that
 * event. MakeInputCorrections warns the user and lowers the count when too few classes are
 * checked.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;

using Mivotor.AdminConsole.UserManager.Policies.Common;
using Mivotor.Chromeleon.Common.UserManagement.Data;
using Mivotor.Chromeleon.Common.UserManagement.Logon;
using Mivotor.AdminConsole.UserManager.Properties;

namespace Mivotor.AdminConsole.UserManager.Policies.UserDB.Password
{
    internal class CharacterSetPolicyControl : SinglePolicyEditControl
    {
        public CharacterSetPolicyControl()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Reads the spinner as an int. The setter first clamps the value to the spinner's Minimum
        /// and Maximum, so a loaded 7 against a Maximum of 4 becomes 4 instead of throwing from
        /// NumericUpDown.Value.
        /// </summary>
        private int MinimumRequiredPasswordSets
        {
            get    
            {
                return (int) numericUpDownNumCharSets.Value;
            }
            set
            {
                decimal prefVal = value;
                if (prefVal < numericUpDownNumCharSets.Minimum)
                {
                    prefVal = numericUpDownNumCharSets.Minimum;
                }
                if (prefVal > numericUpDownNumCharSets.Maximum)
                {
                    prefVal = numericUpDownNumCharSets.Maximum;
                }

                // The previous Initializing value is saved and restored in finally, so the flag
                // comes back even if the assignment throws. A call made while the flag is already
                // true leaves it true.
                bool oldInitializing = Initializing;
                Initializing = true;
                try
                {                
                    numericUpDownNumCharSets.Value = prefVal;
                }
                finally
                {
                    Initializing = oldInitializing;
                }
            }
        }

        /// <summary>
        /// Returns 0 to 4, one for each ticked class checkbox.
        /// </summary>
        private int CountCheckedCharacterSets()
        {
            int checkedCount = 0;
            if (checkBoxLowerCase.Checked)
            {
                checkedCount ++;
            }
            if (checkBoxUpperCase.Checked)
            {
                checkedCount ++;
            }
            if (checkBoxNumbers.Checked)
            {
                checkedCount ++;
            }
            if (checkBoxOtherChars.Checked)
            {
                checkedCount ++;
            }

            return checkedCount;
        }

        /// <summary>
        /// Only lowers the required count, never raises it: required 3 with 2 checked becomes 2,
        /// while required 1 with 2 checked stays 1.
        /// </summary>
        private void RestrictSetCountValue()
        {
            int checkedCount = CountCheckedCharacterSets();
            if (MinimumRequiredPasswordSets > checkedCount)
            {
                MinimumRequiredPasswordSets = checkedCount;
            }
        }

        /// <summary>
        /// The spinner depends only on ReadOnly. The checkboxes are also disabled when the required
        /// count is 0, so classes can only be picked once at least one is required.
        /// </summary>
        private void EnableDisableControls()
        {
            bool readWrite = !ReadOnly;
            bool enableIndividual = readWrite && (MinimumRequiredPasswordSets > 0);

            numericUpDownNumCharSets.Enabled = readWrite;

            checkBoxLowerCase.Enabled = enableIndividual;
            checkBoxUpperCase.Enabled = enableIndividual;
            checkBoxNumbers.Enabled = enableIndividual;
            checkBoxOtherChars.Enabled = enableIndividual;
        }

        protected override void OnReadOnlyChanged(EventArgs e)
        {
            base.OnReadOnlyChanged(e);

            EnableDisableControls();
        }

        protected override void LoadSettingsToControls()
        {
            var subPolicies = new UserDatabasePolicies(CurrentPoliciesSet);

            MinimumRequiredPasswordSets = subPolicies.PasswordCharacterSetCount;

            checkBoxLowerCase.Checked = subPolicies.UseCharSetLowerCase;
            checkBoxUpperCase.Checked = subPolicies.UseCharSetUpperCase;
            checkBoxNumbers.Checked = subPolicies.UseCharSetNumbers;
            checkBoxOtherChars.Checked = subPolicies.UseCharSetOtherCharacters;

            base.LoadSettingsToControls();
            // Runs after the values are set, so checkbox enablement matches the loaded count
            // rather than the previous one.
            EnableDisableControls();
        }

        public override bool StoreInputTo(IEditPoliciesContext context)
        {
            if (context == null)
            {
                throw new ArgumentNullException("context");
            }

            PoliciesSet policies = context.CurrentPoliciesSet;
            var subPolicies = new UserDatabasePolicies(policies);

            // Saves the smaller of the spinner value and the checked count: spinner 3 with two
            // boxes checked stores 2, even when MakeInputCorrections was not called first.
            int setCount = Math.Min((int) numericUpDownNumCharSets.Value, 
                                        CountCheckedCharacterSets());
            subPolicies.PasswordCharacterSetCount = setCount;

            subPolicies.UseCharSetLowerCase = (checkBoxLowerCase.Checked);
            subPolicies.UseCharSetUpperCase = (checkBoxUpperCase.Checked);
            subPolicies.UseCharSetNumbers = (checkBoxNumbers.Checked);
            subPolicies.UseCharSetOtherCharacters = (checkBoxOtherChars.Checked);

            return base.StoreInputTo(context);
        }

        public override void MakeInputCorrections()
        {
            int setCount = MinimumRequiredPasswordSets;
            // A count of 0 requires no classes, so no check or message follows.
            if (setCount > 0)
            {
                int setChecked = CountCheckedCharacterSets();
                if (setChecked < setCount)
                {
                    string text = string.Format(System.Globalization.CultureInfo.CurrentCulture,
                                                                        Resources.ERR_TOO_MANY_PASSWORD_CHAR_SETS,
                                                                        setChecked, setCount);
                    // The message gets the checked count and then the required count, for example
                    // 1 and 3. The setter then lowers the spinner to 1 with Initializing set, so
                    // this correction raises no change event.
                    MessageBox.Show(ParentForm, text, LogonData.ApplicationName);
                    MinimumRequiredPasswordSets = setChecked;
                }
            }

            base.MakeInputCorrections();
        }

        private void numericUpDownNumCharSets_ValueChanged(object sender, EventArgs e)
        {
            if (Initializing)
            {
                return;
            }
            EnableDisableControls();
            RaisePolicySettingsChangedEvent();
        }

        private void checkBox_CheckedChanged(object sender, EventArgs e)
        {
            if (Initializing)
            {
                return;
            }
            EnableDisableControls();
            CheckBox checkBox = sender as CheckBox;
            // Only unchecking can leave too few classes for the count, so checking a box never
            // raises the spinner.
            if (checkBox != null && !checkBox.Checked)
            {
                RestrictSetCountValue();
            }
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
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(CharacterSetPolicyControl));
            this.label6 = new System.Windows.Forms.Label();
            this.checkBoxOtherChars = new System.Windows.Forms.CheckBox();
            this.checkBoxNumbers = new System.Windows.Forms.CheckBox();
            this.checkBoxUpperCase = new System.Windows.Forms.CheckBox();
            this.checkBoxLowerCase = new System.Windows.Forms.CheckBox();
            this.label5 = new System.Windows.Forms.Label();
            this.numericUpDownNumCharSets = new System.Windows.Forms.NumericUpDown();
            this.label4 = new System.Windows.Forms.Label();
            ((System.ComponentModel.ISupportInitialize)(this.numericUpDownNumCharSets)).BeginInit();
            this.SuspendLayout();
            // 
            // label6
            // 
            resources.ApplyResources(this.label6, "label6");
            this.label6.BackColor = System.Drawing.SystemColors.Info;
            this.label6.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            this.label6.Name = "label6";
            // 
            // checkBoxOtherChars
            // 
            resources.ApplyResources(this.checkBoxOtherChars, "checkBoxOtherChars");
            this.checkBoxOtherChars.Name = "checkBoxOtherChars";
            this.checkBoxOtherChars.UseVisualStyleBackColor = true;
            this.checkBoxOtherChars.CheckedChanged += new System.EventHandler(this.checkBox_CheckedChanged);
            // 
            // checkBoxNumbers
            // 
            resources.ApplyResources(this.checkBoxNumbers, "checkBoxNumbers");
            this.checkBoxNumbers.Name = "checkBoxNumbers";
            this.checkBoxNumbers.UseVisualStyleBackColor = true;
            this.checkBoxNumbers.CheckedChanged += new System.EventHandler(this.checkBox_CheckedChanged);
            // 
            // checkBoxUpperCase
            // 
            resources.ApplyResources(this.checkBoxUpperCase, "checkBoxUpperCase");
            this.checkBoxUpperCase.Name = "checkBoxUpperCase";
            this.checkBoxUpperCase.UseVisualStyleBackColor = true;
            this.checkBoxUpperCase.CheckedChanged += new System.EventHandler(this.checkBox_CheckedChanged);
            // 
            // checkBoxLowerCase
            // 
            resources.ApplyResources(this.checkBoxLowerCase, "checkBoxLowerCase");
            this.checkBoxLowerCase.Name = "checkBoxLowerCase";
            this.checkBoxLowerCase.UseVisualStyleBackColor = true;
            this.checkBoxLowerCase.CheckedChanged += new System.EventHandler(this.checkBox_CheckedChanged);
            // 
            // label5
            // 
            resources.ApplyResources(this.label5, "label5");
            this.label5.Name = "label5";
            // 
            // numericUpDownNumCharSets
            // 
            resources.ApplyResources(this.numericUpDownNumCharSets, "numericUpDownNumCharSets");
            this.numericUpDownNumCharSets.Maximum = new decimal(new int[] {
            4,
            0,
            0,
            0});
            this.numericUpDownNumCharSets.Name = "numericUpDownNumCharSets";
            this.numericUpDownNumCharSets.ValueChanged += new System.EventHandler(this.numericUpDownNumCharSets_ValueChanged);
            // 
            // label4
            // 
            resources.ApplyResources(this.label4, "label4");
            this.label4.Name = "label4";
            // 
            // CharacterSetPolicyControl
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.label6);
            this.Controls.Add(this.checkBoxOtherChars);
            this.Controls.Add(this.checkBoxNumbers);
            this.Controls.Add(this.checkBoxUpperCase);
            this.Controls.Add(this.checkBoxLowerCase);
            this.Controls.Add(this.label5);
            this.Controls.Add(this.numericUpDownNumCharSets);
            this.Controls.Add(this.label4);
            this.Name = "CharacterSetPolicyControl";
            ((System.ComponentModel.ISupportInitialize)(this.numericUpDownNumCharSets)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        // ------ The mivotor designer helper code is above this line  ------
        // -----------------------------------------------------------------------

        private IContainer components = null;
        private Label label6;
        private CheckBox checkBoxOtherChars;
        private CheckBox checkBoxNumbers;
        private CheckBox checkBoxUpperCase;
        private CheckBox checkBoxLowerCase;
        private Label label5;
        /// <summary>
        /// Its Maximum is set to 4 in InitializeComponent, matching the four checkboxes that
        /// CountCheckedCharacterSets counts.
        /// </summary>
        private NumericUpDown numericUpDownNumCharSets;
        private Label label4;
        #endregion
    }
}
