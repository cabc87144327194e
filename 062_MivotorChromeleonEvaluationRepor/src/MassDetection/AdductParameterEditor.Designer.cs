namespace Mivotor.Chromeleon.Evaluation.ReportCategories.MassDetection
{
    partial class AdductParameterEditor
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
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(AdductParameterEditor));
            this.m_AdductControl = new Mivotor.Chromeleon.Evaluation.ReportCategories.MassDetection.AdductControl();
            this.SuspendLayout();
            // 
            // m_AdductControl
            // 
            this.m_AdductControl.AdductValue = "InjectionAdducts";
            resources.ApplyResources(this.m_AdductControl, "m_AdductControl");
            this.m_AdductControl.Name = "m_AdductControl";
            // 
            // AdductParameterEditor
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = global::System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.m_AdductControl);
            this.Name = "AdductParameterEditor";
            this.ResumeLayout(false);

        }

        #endregion

        private AdductControl m_AdductControl;
    }
}
