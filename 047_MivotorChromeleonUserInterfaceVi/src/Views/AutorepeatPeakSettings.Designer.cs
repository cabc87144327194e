namespace Mivotor.Chromeleon.UserInterface.VisualComponents.PrinterLayout.Views
{
	partial class AutorepeatPeakSettings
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
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(AutorepeatPeakSettings));
			this.customConditionsControl = new Mivotor.Chromeleon.UserInterface.DataTypeControls.InjectionQueryControl();
			this.labelTitle = new System.Windows.Forms.Label();
			this.checkBoxIdentifiedPeaks = new Syncfusion.Windows.Forms.Tools.CheckBoxAdv();
			this.checkBoxUnidentifiedPeaks = new Syncfusion.Windows.Forms.Tools.CheckBoxAdv();
			this.separatorLine2 = new Mivotor.Common.Controls.SeparatorLine();
			this.checkBoxRejectPeaksByCustomConditions = new Syncfusion.Windows.Forms.Tools.CheckBoxAdv();
			this.autorepeatInfoBox = new AutorepeatInfoBox();
			this.textBoxCM6CustomConditions = new System.Windows.Forms.TextBox();
			this.checkBoxRejectPeaksByCustomCM6Conditions = new Syncfusion.Windows.Forms.Tools.CheckBoxAdv();
			((System.ComponentModel.ISupportInitialize)(this.checkBoxIdentifiedPeaks)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.checkBoxUnidentifiedPeaks)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.checkBoxRejectPeaksByCustomConditions)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.checkBoxRejectPeaksByCustomCM6Conditions)).BeginInit();
			this.SuspendLayout();
			// 
			// customConditionsControl
			// 
			resources.ApplyResources(this.customConditionsControl, "customConditionsControl");
			this.customConditionsControl.BackColor = System.Drawing.Color.Transparent;
			this.customConditionsControl.HideRuleType = true;
			this.customConditionsControl.Name = "customConditionsControl";
			this.customConditionsControl.Office2007Theme = Syncfusion.Windows.Forms.Office2007Theme.Managed;
			this.customConditionsControl.QueryChanged += new System.EventHandler(this.OnCustomConditionChanged);
			// 
			// labelTitle
			// 
			resources.ApplyResources(this.labelTitle, "labelTitle");
			this.labelTitle.Name = "labelTitle";
			// 
			// checkBoxIdentifiedPeaks
			// 
			resources.ApplyResources(this.checkBoxIdentifiedPeaks, "checkBoxIdentifiedPeaks");
			this.checkBoxIdentifiedPeaks.Name = "checkBoxIdentifiedPeaks";
			this.checkBoxIdentifiedPeaks.Office2007ColorScheme = Syncfusion.Windows.Forms.Office2007Theme.Managed;
			this.checkBoxIdentifiedPeaks.Style = Syncfusion.Windows.Forms.Tools.CheckBoxAdvStyle.Office2007;
			this.checkBoxIdentifiedPeaks.ThemesEnabled = false;
			this.checkBoxIdentifiedPeaks.CheckedChanged += new Syncfusion.Windows.Forms.Tools.CheckedChangedEventHandler(this.OnCheckedChanged);
			// 
			// checkBoxUnidentifiedPeaks
			// 
			resources.ApplyResources(this.checkBoxUnidentifiedPeaks, "checkBoxUnidentifiedPeaks");
			this.checkBoxUnidentifiedPeaks.Name = "checkBoxUnidentifiedPeaks";
			this.checkBoxUnidentifiedPeaks.Office2007ColorScheme = Syncfusion.Windows.Forms.Office2007Theme.Managed;
			this.checkBoxUnidentifiedPeaks.Style = Syncfusion.Windows.Forms.Tools.CheckBoxAdvStyle.Office2007;
			this.checkBoxUnidentifiedPeaks.ThemesEnabled = false;
			this.checkBoxUnidentifiedPeaks.CheckedChanged += new Syncfusion.Windows.Forms.Tools.CheckedChangedEventHandler(this.OnCheckedChanged);
			// 
			// separatorLine2
			// 
			resources.ApplyResources(this.separatorLine2, "separatorLine2");
			this.separatorLine2.BackColor = System.Drawing.Color.Transparent;
			this.separatorLine2.Image = null;
			this.separatorLine2.LineColor = System.Drawing.Color.LightGray;
			this.separatorLine2.Name = "separatorLine2";
			this.separatorLine2.TabStop = false;
			// 
			// checkBoxRejectPeaksByCustomConditions
			// 
			resources.ApplyResources(this.checkBoxRejectPeaksByCustomConditions, "checkBoxRejectPeaksByCustomConditions");
			this.checkBoxRejectPeaksByCustomConditions.Name = "checkBoxRejectPeaksByCustomConditions";
			this.checkBoxRejectPeaksByCustomConditions.Office2007ColorScheme = Syncfusion.Windows.Forms.Office2007Theme.Managed;
			this.checkBoxRejectPeaksByCustomConditions.Style = Syncfusion.Windows.Forms.Tools.CheckBoxAdvStyle.Office2007;
			this.checkBoxRejectPeaksByCustomConditions.ThemesEnabled = false;
			this.checkBoxRejectPeaksByCustomConditions.CheckedChanged += new Syncfusion.Windows.Forms.Tools.CheckedChangedEventHandler(this.OnCheckedChanged);
			// 
			// autorepeatInfoBox
			// 
			resources.ApplyResources(this.autorepeatInfoBox, "autorepeatInfoBox");
			this.autorepeatInfoBox.Name = "autorepeatInfoBox";
			// 
			// textBoxCM6CustomConditions
			// 
			resources.ApplyResources(this.textBoxCM6CustomConditions, "textBoxCM6CustomConditions");
			this.textBoxCM6CustomConditions.Name = "textBoxCM6CustomConditions";
			this.textBoxCM6CustomConditions.Validated += new System.EventHandler(this.OnCustomLegacyConditionValidated);
			// 
			// checkBoxRejectPeaksByCustomCM6Conditions
			// 
			resources.ApplyResources(this.checkBoxRejectPeaksByCustomCM6Conditions, "checkBoxRejectPeaksByCustomCM6Conditions");
			this.checkBoxRejectPeaksByCustomCM6Conditions.Name = "checkBoxRejectPeaksByCustomCM6Conditions";
			this.checkBoxRejectPeaksByCustomCM6Conditions.Office2007ColorScheme = Syncfusion.Windows.Forms.Office2007Theme.Managed;
			this.checkBoxRejectPeaksByCustomCM6Conditions.Style = Syncfusion.Windows.Forms.Tools.CheckBoxAdvStyle.Office2007;
			this.checkBoxRejectPeaksByCustomCM6Conditions.ThemesEnabled = false;
			this.checkBoxRejectPeaksByCustomCM6Conditions.CheckedChanged += new Syncfusion.Windows.Forms.Tools.CheckedChangedEventHandler(this.OnCheckedChanged);
			// 
			// AutorepeatPeakSettings
			// 
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Inherit;
			this.Controls.Add(this.checkBoxRejectPeaksByCustomCM6Conditions);
			this.Controls.Add(this.textBoxCM6CustomConditions);
			this.Controls.Add(this.autorepeatInfoBox);
			this.Controls.Add(this.checkBoxRejectPeaksByCustomConditions);
			this.Controls.Add(this.separatorLine2);
			this.Controls.Add(this.checkBoxUnidentifiedPeaks);
			this.Controls.Add(this.checkBoxIdentifiedPeaks);
			this.Controls.Add(this.labelTitle);
			this.Controls.Add(this.customConditionsControl);
			this.MinimumSize = new System.Drawing.Size(306, 257);
			this.Name = "AutorepeatPeakSettings";
			resources.ApplyResources(this, "$this");
			((System.ComponentModel.ISupportInitialize)(this.checkBoxIdentifiedPeaks)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.checkBoxUnidentifiedPeaks)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.checkBoxRejectPeaksByCustomConditions)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.checkBoxRejectPeaksByCustomCM6Conditions)).EndInit();
			this.ResumeLayout(false);
			this.PerformLayout();
		}

		#endregion

		private Mivotor.Chromeleon.UserInterface.DataTypeControls.InjectionQueryControl customConditionsControl;
		private System.Windows.Forms.Label labelTitle;
		private Syncfusion.Windows.Forms.Tools.CheckBoxAdv checkBoxUnidentifiedPeaks;
		private Syncfusion.Windows.Forms.Tools.CheckBoxAdv checkBoxIdentifiedPeaks;
		private Mivotor.Common.Controls.SeparatorLine separatorLine2;
		private Syncfusion.Windows.Forms.Tools.CheckBoxAdv checkBoxRejectPeaksByCustomConditions;
		private AutorepeatInfoBox autorepeatInfoBox;
		private System.Windows.Forms.TextBox textBoxCM6CustomConditions;
		private Syncfusion.Windows.Forms.Tools.CheckBoxAdv checkBoxRejectPeaksByCustomCM6Conditions;
	}
}
