/*
 * Edits an optional normalization formula as a check box plus a text box. Value returns the text
 * box contents only while the box is checked, and string.Empty otherwise. Assigning a non-empty
 * string fills the text box and checks the box; assigning null, a non-string or an empty string
 * unchecks it. Toggling the check box enables or disables the text box and calls OnValueChanged.
 */
using System.Windows.Forms;
using Mivotor.Chromeleon.Evaluation.ReportCategories.AutoDialog;
using Mivotor.Common.ReportFormula.Categories;

namespace Mivotor.Chromeleon.Evaluation.ReportCategories.Peak
{
    /// <summary>
    ///     Property Editor to be used by another panel
    /// </summary>
    internal class NormalizationFormulaControl : ParameterControl
    {
        private System.ComponentModel.IContainer components;
        private Syncfusion.Windows.Forms.Tools.CheckBoxAdv checkBox;
        private Syncfusion.Windows.Forms.Tools.TextBoxExt textBox;

        public NormalizationFormulaControl()
        {
            InitializeComponent();
            // The check box starts checked in InitializeComponent; assigning null unchecks it, so
            // a new control starts with no formula.
            Value = null;
        }


        public override object Value
        {
            get
            {
                // The text is returned untrimmed and may itself be empty.
                if (checkBox.Checked)
                {
                    return textBox.Text;
                }
                return string.Empty;
            }
            set
            {
                var normalizationFormula = value as string;
                var checkedState = !string.IsNullOrEmpty(normalizationFormula);
                // The text box is written only for a non-empty formula, so unchecking keeps the
                // earlier text in the box.
                if (checkedState)
                {
                    textBox.Text = normalizationFormula;
                }
                checkBox.Checked = checkedState;
            }
        }


        private void checkBox_CheckedChanged(object sender, Syncfusion.Windows.Forms.Tools.CheckedChangedEventArgs e)
        {
            textBox.Enabled = checkBox.Checked;
            // Listeners are notified after the text box's enabled state has been updated.
            OnValueChanged();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(NormalizationFormulaControl));
            this.checkBox = new Syncfusion.Windows.Forms.Tools.CheckBoxAdv();
            this.textBox = new Syncfusion.Windows.Forms.Tools.TextBoxExt();
            ((System.ComponentModel.ISupportInitialize)(this.checkBox)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.textBox)).BeginInit();
            this.SuspendLayout();
            // 
            // checkBox
            // 
            resources.ApplyResources(this.checkBox, "checkBox");
            this.checkBox.Checked = true;
            this.checkBox.CheckState = System.Windows.Forms.CheckState.Checked;
            this.checkBox.Name = "checkBox";
            this.checkBox.Office2007ColorScheme = Syncfusion.Windows.Forms.Office2007Theme.Managed;
            this.checkBox.Style = Syncfusion.Windows.Forms.Tools.CheckBoxAdvStyle.Office2007;
            this.checkBox.ThemesEnabled = false;
            this.checkBox.CheckedChanged += new Syncfusion.Windows.Forms.Tools.CheckedChangedEventHandler(this.checkBox_CheckedChanged);
            // 
            // textBox
            // 
            resources.ApplyResources(this.textBox, "textBox");
            this.textBox.Name = "textBox";
            // 
            // NormalizationFormulaControl
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.textBox);
            this.Controls.Add(this.checkBox);
            this.Name = "NormalizationFormulaControl";
            ((System.ComponentModel.ISupportInitialize)(this.checkBox)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.textBox)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
