namespace Mivotor.Chromeleon.Evaluation.ReportCategories.Fraction.ParameterControls
{
	partial class TubePeakSelectionControl
	{
		private System.ComponentModel.IContainer components = null;

		protected override void Dispose(bool disposing)
		{
			if (disposing && (components != null))
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		#region Component Designer generated code

		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(TubePeakSelectionControl));
			this.SuspendLayout();
			// 
			// TubePeakSelectionControl
			// 
			resources.ApplyResources(this, "$this");
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.Name = "TubePeakSelectionControl";
			this.ResumeLayout(false);

		}

		#endregion
	}
}
