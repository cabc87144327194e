namespace Mivotor.Chromeleon.UserInterface.VisualComponents.ReportView.Tables.Cm6History
{
    partial class PropertiesObject
    {
        /// <summary> 
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        #region Component Designer generated code

        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(PropertiesObject));
            this.label4 = new System.Windows.Forms.Label();
            this.panel1 = new System.Windows.Forms.Panel();
            this.checkBoxFixObjectRecursive = new System.Windows.Forms.CheckBox();
            this.buttonBrowseFixObject = new System.Windows.Forms.Button();
            this.textBoxFixObject = new System.Windows.Forms.TextBox();
            this.radioButtonFixObject = new System.Windows.Forms.RadioButton();
            this.radioButtonCurrentSequenceIncludingQuantification = new System.Windows.Forms.RadioButton();
            this.radioButtonCurrentInjectionIncludingQuantification = new System.Windows.Forms.RadioButton();
            this.radioButtonCurrentReport = new System.Windows.Forms.RadioButton();
            this.radioButtonCurrentSequence = new System.Windows.Forms.RadioButton();
            this.radioButtonCurrentInjection = new System.Windows.Forms.RadioButton();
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
            this.panel1.Controls.Add(this.checkBoxFixObjectRecursive);
            this.panel1.Controls.Add(this.buttonBrowseFixObject);
            this.panel1.Controls.Add(this.textBoxFixObject);
            this.panel1.Controls.Add(this.radioButtonFixObject);
            this.panel1.Controls.Add(this.radioButtonCurrentSequenceIncludingQuantification);
            this.panel1.Controls.Add(this.radioButtonCurrentInjectionIncludingQuantification);
            this.panel1.Controls.Add(this.radioButtonCurrentReport);
            this.panel1.Controls.Add(this.radioButtonCurrentSequence);
            this.panel1.Controls.Add(this.radioButtonCurrentInjection);
            this.panel1.Name = "panel1";
            // 
            // checkBoxFixObjectRecursive
            // 
            resources.ApplyResources(this.checkBoxFixObjectRecursive, "checkBoxFixObjectRecursive");
            this.checkBoxFixObjectRecursive.Name = "checkBoxFixObjectRecursive";
            this.checkBoxFixObjectRecursive.UseVisualStyleBackColor = true;
            this.checkBoxFixObjectRecursive.CheckedChanged += new System.EventHandler(this.checkBoxFixObjectRecursive_CheckedChanged);
            // 
            // buttonBrowseFixObject
            // 
            resources.ApplyResources(this.buttonBrowseFixObject, "buttonBrowseFixObject");
            this.buttonBrowseFixObject.Name = "buttonBrowseFixObject";
            this.buttonBrowseFixObject.UseVisualStyleBackColor = true;
            this.buttonBrowseFixObject.Click += new System.EventHandler(this.buttonBrowseFixObject_Click);
            // 
            // textBoxFixObject
            // 
            resources.ApplyResources(this.textBoxFixObject, "textBoxFixObject");
            this.textBoxFixObject.Name = "textBoxFixObject";
            this.textBoxFixObject.ReadOnly = true;
            this.textBoxFixObject.Leave += new System.EventHandler(this.textBoxFixObject_Leave);
            // 
            // radioButtonFixObject
            // 
            resources.ApplyResources(this.radioButtonFixObject, "radioButtonFixObject");
            this.radioButtonFixObject.Name = "radioButtonFixObject";
            this.radioButtonFixObject.TabStop = true;
            this.radioButtonFixObject.UseVisualStyleBackColor = true;
            this.radioButtonFixObject.CheckedChanged += new System.EventHandler(this.radioButtonHistorySourceType_CheckedChanged);
            // 
            // radioButtonCurrentSequenceIncludingQuantification
            // 
            resources.ApplyResources(this.radioButtonCurrentSequenceIncludingQuantification, "radioButtonCurrentSequenceIncludingQuantification");
            this.radioButtonCurrentSequenceIncludingQuantification.Name = "radioButtonCurrentSequenceIncludingQuantification";
            this.radioButtonCurrentSequenceIncludingQuantification.TabStop = true;
            this.radioButtonCurrentSequenceIncludingQuantification.UseVisualStyleBackColor = true;
            this.radioButtonCurrentSequenceIncludingQuantification.CheckedChanged += new System.EventHandler(this.radioButtonHistorySourceType_CheckedChanged);
            // 
            // radioButtonCurrentInjectionIncludingQuantification
            // 
            resources.ApplyResources(this.radioButtonCurrentInjectionIncludingQuantification, "radioButtonCurrentInjectionIncludingQuantification");
            this.radioButtonCurrentInjectionIncludingQuantification.Name = "radioButtonCurrentInjectionIncludingQuantification";
            this.radioButtonCurrentInjectionIncludingQuantification.TabStop = true;
            this.radioButtonCurrentInjectionIncludingQuantification.UseVisualStyleBackColor = true;
            this.radioButtonCurrentInjectionIncludingQuantification.CheckedChanged += new System.EventHandler(this.radioButtonHistorySourceType_CheckedChanged);
            // 
            // radioButtonCurrentReport
            // 
            resources.ApplyResources(this.radioButtonCurrentReport, "radioButtonCurrentReport");
            this.radioButtonCurrentReport.Name = "radioButtonCurrentReport";
            this.radioButtonCurrentReport.TabStop = true;
            this.radioButtonCurrentReport.UseVisualStyleBackColor = true;
            this.radioButtonCurrentReport.CheckedChanged += new System.EventHandler(this.radioButtonHistorySourceType_CheckedChanged);
            // 
            // radioButtonCurrentSequence
            // 
            resources.ApplyResources(this.radioButtonCurrentSequence, "radioButtonCurrentSequence");
            this.radioButtonCurrentSequence.Name = "radioButtonCurrentSequence";
            this.radioButtonCurrentSequence.TabStop = true;
            this.radioButtonCurrentSequence.UseVisualStyleBackColor = true;
            this.radioButtonCurrentSequence.CheckedChanged += new System.EventHandler(this.radioButtonHistorySourceType_CheckedChanged);
            // 
            // radioButtonCurrentInjection
            // 
            resources.ApplyResources(this.radioButtonCurrentInjection, "radioButtonCurrentInjection");
            this.radioButtonCurrentInjection.Name = "radioButtonCurrentInjection";
            this.radioButtonCurrentInjection.TabStop = true;
            this.radioButtonCurrentInjection.UseVisualStyleBackColor = true;
            this.radioButtonCurrentInjection.CheckedChanged += new System.EventHandler(this.radioButtonHistorySourceType_CheckedChanged);
            // 
            // PropertiesObject
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.panel1);
            this.Controls.Add(this.label4);
            this.Name = "PropertiesObject";
            this.panel1.ResumeLayout(false);
            this.panel1.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        #endregion

        private System.Windows.Forms.Label label4;
        private System.Windows.Forms.Panel panel1;
        private System.Windows.Forms.Button buttonBrowseFixObject;
        private System.Windows.Forms.TextBox textBoxFixObject;
        private System.Windows.Forms.RadioButton radioButtonFixObject;
        private System.Windows.Forms.RadioButton radioButtonCurrentSequenceIncludingQuantification;
        private System.Windows.Forms.RadioButton radioButtonCurrentInjectionIncludingQuantification;
        private System.Windows.Forms.RadioButton radioButtonCurrentReport;
        private System.Windows.Forms.RadioButton radioButtonCurrentSequence;
        private System.Windows.Forms.RadioButton radioButtonCurrentInjection;
        private System.Windows.Forms.CheckBox checkBoxFixObjectRecursive;
    }
}
