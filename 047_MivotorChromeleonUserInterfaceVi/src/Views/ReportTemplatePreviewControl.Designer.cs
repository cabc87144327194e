namespace Mivotor.Chromeleon.UserInterface.VisualComponents.PrinterLayout.Views
{
	partial class ReportTemplatePreviewControl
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
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ReportTemplatePreviewControl));
			this.panelProgress = new System.Windows.Forms.Panel();
			this.labelNoReportTemplateFound = new System.Windows.Forms.Label();
			this.SuspendLayout();
			// 
			// panelProgress
			// 
			this.panelProgress.BackColor = System.Drawing.Color.White;
			resources.ApplyResources(this.panelProgress, "panelProgress");
			this.panelProgress.Name = "panelProgress";
			// 
			// labelNoReportTemplateFound
			// 
			resources.ApplyResources(this.labelNoReportTemplateFound, "labelNoReportTemplateFound");
			this.labelNoReportTemplateFound.Name = "labelNoReportTemplateFound";
			// 
			// ReportTemplatePreviewControl
			// 
			resources.ApplyResources(this, "$this");
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.Controls.Add(this.labelNoReportTemplateFound);
			this.Controls.Add(this.panelProgress);
			this.Name = "ReportTemplatePreviewControl";
			this.ResumeLayout(false);
		}

		#endregion

		private System.Windows.Forms.Panel panelProgress;
		private System.Windows.Forms.Label labelNoReportTemplateFound;
	}
}
