namespace Mivotor.Chromeleon.Evaluation.ReportCategories.Peak
{
	partial class ConvertToPercentageCheckBoxControl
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
			if (disposing && ( components != null ))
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
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ConvertToPercentageCheckBoxControl));
			this.m_CheckBoxAdv = new Syncfusion.Windows.Forms.Tools.CheckBoxAdv();
			((System.ComponentModel.ISupportInitialize)(this.m_CheckBoxAdv)).BeginInit();
			this.SuspendLayout();
			// 
			// m_CheckBoxAdv
			// 
			resources.ApplyResources(this.m_CheckBoxAdv, "m_CheckBoxAdv");
			this.m_CheckBoxAdv.Name = "m_CheckBoxAdv";
			this.m_CheckBoxAdv.Office2007ColorScheme = Syncfusion.Windows.Forms.Office2007Theme.Managed;
			this.m_CheckBoxAdv.Style = Syncfusion.Windows.Forms.Tools.CheckBoxAdvStyle.Flat;
			this.m_CheckBoxAdv.ThemesEnabled = false;
			// 
			// ConvertToPercentageCheckBoxControl
			// 
			resources.ApplyResources(this, "$this");
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.Controls.Add(this.m_CheckBoxAdv);
			this.Name = "ConvertToPercentageCheckBoxControl";
			((System.ComponentModel.ISupportInitialize)(this.m_CheckBoxAdv)).EndInit();
			this.ResumeLayout(false);

		}

		#endregion

		private Syncfusion.Windows.Forms.Tools.CheckBoxAdv m_CheckBoxAdv;


	}
}
