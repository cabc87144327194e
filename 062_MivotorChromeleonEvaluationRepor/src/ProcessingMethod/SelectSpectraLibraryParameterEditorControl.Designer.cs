namespace Mivotor.Chromeleon.Evaluation.ReportCategories.ProcessingMethod
{
    partial class SelectSpectraLibraryParameterEditorControl
    {
        private System.ComponentModel.IContainer components;

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            var resources = new System.ComponentModel.ComponentResourceManager(typeof(SelectSpectraLibraryParameterEditorControl));
            this.SuspendLayout();
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Name = "SelectSpectraLibraryParameterEditorControl";
            this.ResumeLayout(false);
        }
    }
}
