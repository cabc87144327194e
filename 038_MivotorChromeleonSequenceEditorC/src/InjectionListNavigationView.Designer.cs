namespace Mivotor.Chromeleon.SequenceEditorControl
{
    partial class InjectionListNavigationView
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        #region Component Designer generated code

        /// <summary>
        /// Required method for Designer support.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(InjectionListNavigationView));
            this.SuspendLayout();
            // 
            // InjectionListNavigationView
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Name = "InjectionListNavigationView";
            this.ResumeLayout(false);
        }

        #endregion
    }
}
