/*
 * Sets up the visual shell of the properties control. The constructor runs InitializeComponent,
 * which applies the stored resources, font-based scaling and the control name while layout is
 * suspended.
 */
using System.ComponentModel;
using System.Windows.Forms;

namespace Mivotor.Chromeleon.UserInterface.VisualComponents.ReportView.Tables.DataAuditTrail
{
	/// <summary>
	/// Instances of this class represent the control of a DataAuditTrail-Table-Properties.
	/// </summary>
	public partial class PropertiesControl : UserControl
	{
		private System.ComponentModel.IContainer components;

		#region [Constructors/Destructors]

		public PropertiesControl()
		{
			InitializeComponent();
		}

		#endregion
		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(PropertiesControl));
			this.SuspendLayout();
			// 
			// PropertiesControl
			// 
			resources.ApplyResources(this, "$this");
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.Name = "DataAuditTrailReportTablePropertiesControl";
			this.ResumeLayout(false);
		}
	}
}
