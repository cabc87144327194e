namespace Mivotor.Chromeleon.Evaluation.ReportCategories.AutoDialog
{
    partial class FluorescenceFilterControl
    {
        /// <summary> 
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary> 
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Component Designer generated code

        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(FluorescenceFilterControl));
            this.m_SpectrumFilterControl = new Mivotor.Chromeleon.Evaluation.ReportCategories.AutoDialog.SpectrumFilterControl();
            this.SuspendLayout();
            // 
            // m_SpectrumFilterControl
            // 
            resources.ApplyResources(this.m_SpectrumFilterControl, "m_SpectrumFilterControl");
            this.m_SpectrumFilterControl.Name = "m_SpectrumFilterControl";
            // 
            // FluorescenceFilterControl
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.m_SpectrumFilterControl);
            this.Name = "FluorescenceFilterControl";
            this.ResumeLayout(false);
        }

        #endregion

        private SpectrumFilterControl m_SpectrumFilterControl;
    }
}
