/*
 * Shows two radio buttons for choosing whether a system suitability test report table is grouped
 * by test case or by injection. UpdateAllControls copies the current Properties.Grouping into the
 * buttons, and checking a button sends the matching Grouping value through
 * ReportTableCommands.SetGrouping to ChangeCommandTarget.
 */
using Mivotor.Common.Controls;
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.ReportView.Tables.SystemSuitabilityTest
{
	internal class GroupingOptionsPropertiesDialog : PropertiesDialog
	{
		#region Fields
		private IContainer components;
		private FormBackgroundPanel formBackgroundPanel;
		private Label labelTitle;
		private Syncfusion.Windows.Forms.Tools.RadioButtonAdv groupByInjectionRadioButton;
		private Syncfusion.Windows.Forms.Tools.RadioButtonAdv groupByTestRadioButton;
		#endregion

		#region Constructor
		public GroupingOptionsPropertiesDialog()
		{
			InitializeComponent();
		}
		#endregion

		#region Protected Methods
		protected override void UpdateAllControls()
		{
			ReportTableProperties lol = Properties;

			if (lol != null)
			{
				// A null Properties leaves both buttons unchanged, and any Grouping other than
				// ByTestCase checks the injection button.
				bool isTestCase = lol.Grouping == Grouping.ByTestCase;
				groupByTestRadioButton.Checked = isTestCase;
				groupByInjectionRadioButton.Checked = !isTestCase;
			}
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing && components != null)
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}
		#endregion

		#region private Methods
		private void groupByTestRadioButton_CheckChanged(object sender, EventArgs e)
		{
			SetGroupingIfChecked(groupByTestRadioButton, Grouping.ByTestCase);
		}

		private void groupByInjectionRadioButton_GroupCheckChanged(object sender, EventArgs e)
		{
			SetGroupingIfChecked(groupByInjectionRadioButton, Grouping.ByInjection);
		}

		/// <summary>
		/// Only the button that is now checked issues a command, so the button being unchecked at
		/// the same moment sends nothing.
		/// </summary>
		private void SetGroupingIfChecked(Syncfusion.Windows.Forms.Tools.RadioButtonAdv radioButton, Grouping grouping)
		{
			if (radioButton.Checked)
			{
				ReportTableCommands.SetGrouping(ChangeCommandTarget, grouping);
			}
		}

		private void InitializeComponent()
		{
			components = new Container();
			ComponentResourceManager resources = new ComponentResourceManager(typeof(GroupingOptionsPropertiesDialog));
			formBackgroundPanel = new FormBackgroundPanel(components);
			groupByInjectionRadioButton = new Syncfusion.Windows.Forms.Tools.RadioButtonAdv();
			groupByTestRadioButton = new Syncfusion.Windows.Forms.Tools.RadioButtonAdv();
			labelTitle = new Label();
			((ISupportInitialize)formBackgroundPanel).BeginInit();
			formBackgroundPanel.SuspendLayout();
			((ISupportInitialize)groupByInjectionRadioButton).BeginInit();
			((ISupportInitialize)groupByTestRadioButton).BeginInit();
			SuspendLayout();
			// 
			// formBackgroundPanel
			// 
			formBackgroundPanel.BackgroundColor = new Syncfusion.Drawing.BrushInfo(Syncfusion.Drawing.GradientStyle.BackwardDiagonal, Color.WhiteSmoke, Color.FromArgb(231, 243, 255));
			formBackgroundPanel.Border3DStyle = Border3DStyle.Etched;
			formBackgroundPanel.Controls.Add(groupByInjectionRadioButton);
			formBackgroundPanel.Controls.Add(groupByTestRadioButton);
			formBackgroundPanel.Controls.Add(labelTitle);
			resources.ApplyResources(formBackgroundPanel, "formBackgroundPanel");
			formBackgroundPanel.Name = "formBackgroundPanel";
			formBackgroundPanel.Office2007ColorSchema = (Syncfusion.Windows.Forms.Office2007Theme)(-1);
			// 
			// groupByInjectionRadioButton
			// 
			resources.ApplyResources(groupByInjectionRadioButton, "groupByInjectionRadioButton");
			groupByInjectionRadioButton.BackColor = Color.Transparent;
			groupByInjectionRadioButton.Name = "groupByInjectionRadioButton";
			groupByInjectionRadioButton.Office2007ColorScheme = (Syncfusion.Windows.Forms.Office2007Theme)(-1);
			groupByInjectionRadioButton.Style = Syncfusion.Windows.Forms.Tools.RadioButtonAdvStyle.Office2007;
			groupByInjectionRadioButton.ThemesEnabled = false;
			groupByInjectionRadioButton.GroupCheckChanged += new EventHandler(groupByInjectionRadioButton_GroupCheckChanged);
			// 
			// groupByTestRadioButton
			// 
			resources.ApplyResources(groupByTestRadioButton, "groupByTestRadioButton");
			groupByTestRadioButton.BackColor = Color.Transparent;
			groupByTestRadioButton.Name = "groupByTestRadioButton";
			groupByTestRadioButton.Office2007ColorScheme = (Syncfusion.Windows.Forms.Office2007Theme)(-1);
			groupByTestRadioButton.Style = Syncfusion.Windows.Forms.Tools.RadioButtonAdvStyle.Office2007;
			groupByTestRadioButton.ThemesEnabled = false;
			groupByTestRadioButton.CheckChanged += new EventHandler(groupByTestRadioButton_CheckChanged);
			// 
			// labelTitle
			// 
			resources.ApplyResources(labelTitle, "labelTitle");
			labelTitle.BackColor = Color.Transparent;
			labelTitle.Name = "labelTitle";
			// 
			// GroupingOptionsPropertiesDialog
			// 
			resources.ApplyResources(this, "$this");
			AutoScaleMode = AutoScaleMode.Font;
			Controls.Add(formBackgroundPanel);
			Name = "GroupingOptionsPropertiesDialog";
			((ISupportInitialize)formBackgroundPanel).EndInit();
			formBackgroundPanel.ResumeLayout(false);
			formBackgroundPanel.PerformLayout();
			((ISupportInitialize)groupByInjectionRadioButton).EndInit();
			((ISupportInitialize)groupByTestRadioButton).EndInit();
			ResumeLayout(false);
		}
		#endregion
	}
}
