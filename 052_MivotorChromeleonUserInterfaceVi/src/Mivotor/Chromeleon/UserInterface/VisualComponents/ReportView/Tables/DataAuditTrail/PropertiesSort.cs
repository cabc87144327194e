/*
 * Edits whether the audit trail table is sorted first by DateTime ascending or descending.
 * DoLoadDataToControls checks the radio button matching the stored first sort column. Both buttons
 * share one handler, which sends the checked order through Commands.ChangeFirstSortOrder.
 */
using Mivotor.Common.LogicUtil.Commands;


namespace Mivotor.Chromeleon.UserInterface.VisualComponents.ReportView.Tables.DataAuditTrail
{
    /// <summary>
    /// Summary description for PropertiesSort.
    /// </summary>
    internal class PropertiesSort : PropertiesControl
    {
        /// <summary>
        /// Constructor
        /// </summary>
        public PropertiesSort()
            : base()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Loads the first main settings.
        /// </summary>
        internal override void DoLoadDataToControls(DataAuditTrailReportTableProperties props)
        {
            base.DoLoadDataToControls(props);

            // Only the two exact DateTime strings are recognised; any other first sort column
            // leaves both buttons unchecked.
            radioButtonAscending.Checked = (props.FirstSortColumn == "DateTime_ASC");
            radioButtonDescending.Checked = (props.FirstSortColumn == "DateTime_DESC");
        }

        #region Control Event Handling

        private void radioButtonAsDescending_CheckedChanged(object sender, System.EventArgs e)
        {
            // Loading sets Checked programmatically, and this guard keeps that from sending a sort
            // command.
            if (Initializing || null == ChangeCommandTarget)
            {
                return;
            }

            // Both buttons, on both check and uncheck, run this handler. It reads the current
            // state instead of the sender, and sends nothing if neither button is checked.
            if (radioButtonAscending.Checked)
            {
                Commands.ChangeFirstSortOrder("DateTime_ASC");
            }
            else if (radioButtonDescending.Checked)
            {
                Commands.ChangeFirstSortOrder("DateTime_DESC");
            }
        }

        #endregion Control Event Handling

        #region Windows Form Designer generated code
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
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(PropertiesSort));
            this.label4 = new System.Windows.Forms.Label();
            this.panel1 = new System.Windows.Forms.Panel();
            this.radioButtonDescending = new System.Windows.Forms.RadioButton();
            this.radioButtonAscending = new System.Windows.Forms.RadioButton();
            this.label1 = new System.Windows.Forms.Label();
            this.panel1.SuspendLayout();
            this.SuspendLayout();
            // 
            // label4
            // 
            resources.ApplyResources(this.label4, "label4");
            this.label4.Name = "label4";
            // 
            // panel1
            // 
            resources.ApplyResources(this.panel1, "panel1");
            this.panel1.Controls.Add(this.radioButtonDescending);
            this.panel1.Controls.Add(this.radioButtonAscending);
            this.panel1.Controls.Add(this.label1);
            this.panel1.Name = "panel1";
            // 
            // radioButtonDescending
            // 
            resources.ApplyResources(this.radioButtonDescending, "radioButtonDescending");
            this.radioButtonDescending.Name = "radioButtonDescending";
            this.radioButtonDescending.TabStop = true;
            this.radioButtonDescending.UseVisualStyleBackColor = true;
            this.radioButtonDescending.CheckedChanged += new System.EventHandler(this.radioButtonAsDescending_CheckedChanged);
            // 
            // radioButtonAscending
            // 
            resources.ApplyResources(this.radioButtonAscending, "radioButtonAscending");
            this.radioButtonAscending.Name = "radioButtonAscending";
            this.radioButtonAscending.TabStop = true;
            this.radioButtonAscending.UseVisualStyleBackColor = true;
            this.radioButtonAscending.CheckedChanged += new System.EventHandler(this.radioButtonAsDescending_CheckedChanged);
            // 
            // label1
            // 
            resources.ApplyResources(this.label1, "label1");
            this.label1.Name = "label1";
            // 
            // PropertiesSort
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.label4);
            this.Controls.Add(this.panel1);
            this.Name = "PropertiesSort";
            this.panel1.ResumeLayout(false);
            this.panel1.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();

        }
        #endregion
        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.Label label4;
        private System.Windows.Forms.Panel panel1;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.RadioButton radioButtonDescending;
        private System.Windows.Forms.RadioButton radioButtonAscending;
    }
}
