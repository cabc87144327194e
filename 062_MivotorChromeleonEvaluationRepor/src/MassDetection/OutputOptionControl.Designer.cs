namespace Mivotor.Chromeleon.Evaluation.ReportCategories.MassDetection
{
    partial class OutputOptionControl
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
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(OutputOptionControl));
            this.m_SeparatorLine = new Mivotor.Common.Controls.SeparatorLine();
            this.m_RadioButtonSingleLineList = new Syncfusion.Windows.Forms.Tools.RadioButtonAdv();
            this.m_RadioButtonMultiLine = new Syncfusion.Windows.Forms.Tools.RadioButtonAdv();
            ((System.ComponentModel.ISupportInitialize)(this.m_RadioButtonSingleLineList)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.m_RadioButtonMultiLine)).BeginInit();
            this.SuspendLayout();
            // 
            // m_SeparatorLine
            // 
            this.m_SeparatorLine.BackColor = global::System.Drawing.Color.Transparent;
            this.m_SeparatorLine.Image = null;
            this.m_SeparatorLine.LineColor = global::System.Drawing.Color.LightGray;
            resources.ApplyResources(this.m_SeparatorLine, "m_SeparatorLine");
            this.m_SeparatorLine.Name = "m_SeparatorLine";
            this.m_SeparatorLine.TabStop = false;
            // 
            // m_RadioButtonSingleLineList
            // 
            resources.ApplyResources(this.m_RadioButtonSingleLineList, "m_RadioButtonSingleLineList");
            this.m_RadioButtonSingleLineList.MetroColor = global::System.Drawing.Color.Empty;
            this.m_RadioButtonSingleLineList.Name = "m_RadioButtonSingleLineList";
            this.m_RadioButtonSingleLineList.Office2007ColorScheme = ((Syncfusion.Windows.Forms.Office2007Theme)(((Syncfusion.Windows.Forms.Office2007Theme.Default | Syncfusion.Windows.Forms.Office2007Theme.Office2007Black) 
            | Syncfusion.Windows.Forms.Office2007Theme.Office2007White)));
            this.m_RadioButtonSingleLineList.Style = Syncfusion.Windows.Forms.Tools.RadioButtonAdvStyle.Red;
            this.m_RadioButtonSingleLineList.ThemesEnabled = false;
            // 
            // m_RadioButtonMultiLine
            // 
            resources.ApplyResources(this.m_RadioButtonMultiLine, "m_RadioButtonMultiLine");
            this.m_RadioButtonMultiLine.MetroColor = global::System.Drawing.Color.Empty;
            this.m_RadioButtonMultiLine.Name = "m_RadioButtonMultiLine";
            this.m_RadioButtonMultiLine.Office2007ColorScheme = ((Syncfusion.Windows.Forms.Office2007Theme)(((Syncfusion.Windows.Forms.Office2007Theme.Default | Syncfusion.Windows.Forms.Office2007Theme.Office2007Black) 
            | Syncfusion.Windows.Forms.Office2007Theme.Office2007White)));
            this.m_RadioButtonMultiLine.Style = Syncfusion.Windows.Forms.Tools.RadioButtonAdvStyle.Red;
            this.m_RadioButtonMultiLine.ThemesEnabled = false;
            // 
            // OutputOptionControl
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = global::System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.m_RadioButtonMultiLine);
            this.Controls.Add(this.m_RadioButtonSingleLineList);
            this.Controls.Add(this.m_SeparatorLine);
            this.Name = "OutputOptionControl";
            ((System.ComponentModel.ISupportInitialize)(this.m_RadioButtonSingleLineList)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.m_RadioButtonMultiLine)).EndInit();
            this.ResumeLayout(false);

        }

        #endregion

        private Mivotor.Common.Controls.SeparatorLine m_SeparatorLine;
        private Syncfusion.Windows.Forms.Tools.RadioButtonAdv m_RadioButtonSingleLineList;
        private Syncfusion.Windows.Forms.Tools.RadioButtonAdv m_RadioButtonMultiLine;
    }
}
