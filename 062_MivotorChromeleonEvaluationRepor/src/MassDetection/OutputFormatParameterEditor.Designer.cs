namespace Mivotor.Chromeleon.Evaluation.ReportCategories.MassDetection
{
    partial class OutputFormatParameterEditor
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
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(OutputFormatParameterEditor));
            this.m_OutputOptionControl = new Mivotor.Chromeleon.Evaluation.ReportCategories.MassDetection.OutputOptionControl();
            this.SuspendLayout();
            // 
            // m_OutputOptionControl
            // 
            resources.ApplyResources(this.m_OutputOptionControl, "m_OutputOptionControl");
            this.m_OutputOptionControl.Name = "m_OutputOptionControl";
            this.m_OutputOptionControl.OutputFormatOption = Mivotor.Chromeleon.Evaluation.ReportCategories.MassDetection.OutputFormatOption.SingleLine;
            // 
            // OutputFormatParameterEditor
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = global::System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.m_OutputOptionControl);
            this.Name = "OutputFormatParameterEditor";
            this.ResumeLayout(false);

        }

        #endregion

        private OutputOptionControl m_OutputOptionControl;
    }
}
