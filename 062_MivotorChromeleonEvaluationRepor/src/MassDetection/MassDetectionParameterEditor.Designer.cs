namespace Mivotor.Chromeleon.Evaluation.ReportCategories.MassDetection
{
	partial class MassDetectionParameterEditor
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
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(MassDetectionParameterEditor));
			this.m_AdductControl = new Mivotor.Chromeleon.Evaluation.ReportCategories.MassDetection.AdductControl();
			this.m_OutputOptionControl = new Mivotor.Chromeleon.Evaluation.ReportCategories.MassDetection.OutputOptionControl();
			this.SuspendLayout();
			// 
			// m_AdductControl
			// 
			this.m_AdductControl.AdductValue = "InjectionAdducts";
			resources.ApplyResources(this.m_AdductControl, "m_AdductControl");
			this.m_AdductControl.Name = "m_AdductControl";
			// 
			// m_OutputOptionControl
			// 
			resources.ApplyResources(this.m_OutputOptionControl, "m_OutputOptionControl");
			this.m_OutputOptionControl.Name = "m_OutputOptionControl";
			this.m_OutputOptionControl.OutputFormatOption = OutputFormatOption.SingleLine;
			// 
			// MassDetectionParameterEditor
			// 
			resources.ApplyResources(this, "$this");
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.Controls.Add(this.m_OutputOptionControl);
			this.Controls.Add(this.m_AdductControl);
			this.Name = "MassDetectionParameterEditor";
			this.ResumeLayout(false);

		}
		#endregion

		private AdductControl m_AdductControl;
		private OutputOptionControl m_OutputOptionControl;
	}
}
