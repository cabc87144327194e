/*
 * Property panel for a query result report table. It shows the connection string, the query and
 * the show-column-names flag, read from the "Properties" status object of the change command
 * target, and sends edits back through ReportTableCommands. The controls are reloaded whenever a
 * command target is assigned and whenever the target reports a "Properties" status change.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using Mivotor.Common.LogicUtil.Commands;
using Mivotor.Common.Controls;
using Syncfusion.Windows.Forms.Tools;

namespace Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.ReportView.Tables.QueryResult
{
	public class ReportTablePropertiesControl : UserControl, IObjectWithChangeCommandTarget
	{
		#region Designer

		private ChangeCommandTargetLink m_CommandTarget = null;

		private System.ComponentModel.IContainer components;
		private Mivotor.Common.Controls.FormBackgroundPanel formBackgroundPanel1;
		private System.Windows.Forms.TextBox queryTextBox;
		private System.Windows.Forms.TextBox connectionStringTextBox;
		private Mivotor.Common.Controls.SeparatorLine separatorLine1;
		private Mivotor.Common.Controls.SeparatorLine separatorLineFilter;
		private Syncfusion.Windows.Forms.Tools.CheckBoxAdv showColumnNamesCheckBox;

		
		public ReportTablePropertiesControl()
		{
			// This call is required by the Windows Form Designer.
			InitializeComponent();
		}

		#endregion

		#region IObjectWithChangeCommandTarget Members


		public Mivotor.Common.LogicUtil.Commands.IChangeCommandTarget ChangeCommandTarget
		{
			get { return m_CommandTarget == null ? null : m_CommandTarget.CommandTarget; }
			// The first assignment creates the link and subscribes to its status events once;
			// later assignments only retarget the same link. In both cases the controls are
			// reloaded afterwards.
			set
			{
				if (m_CommandTarget == null)
				{
					m_CommandTarget = new ChangeCommandTargetLink(value);
					m_CommandTarget.StatusChanged += CommandTarget_StatusChanged;
				}
				else
					m_CommandTarget.CommandTarget = value;

				OnCommandTargetChanged();
			}
		}

		private ReportTableProperties TableProperties
		{
			// Reads through the link, so it can only be used after ChangeCommandTarget has been
			// assigned at least once.
			get { return m_CommandTarget.QueryStatusObject<ReportTableProperties>("Properties"); }
		}

		private void CommandTarget_StatusChanged(object sender, Mivotor.Common.LogicUtil.Commands.StatusChangedEventArgs e)
		{
			switch (e.StatusId)
			{
				case "Properties": UpdateAllControls(); break;
			}
		}

		protected virtual void OnCommandTargetChanged()
		{
			UpdateAllControls();
		}

		protected virtual void UpdateAllControls()
		{
			ReportTableProperties tableProperties = TableProperties;
			connectionStringTextBox.Text = tableProperties.ConnectionString;
			queryTextBox.Text = tableProperties.Query;
			showColumnNamesCheckBox.Checked = tableProperties.ShowColumnNames;
		}

		#endregion

		/// <summary>
		/// Text edits are sent when the box passes validation, typically when focus leaves it, and
		/// not on every keystroke.
		/// </summary>
		private void connectionStringTextBox_Validated(object sender, EventArgs e)
		{
			ReportTableCommands.SetConnectionString(ChangeCommandTarget, connectionStringTextBox.Text);
		}

		private void queryTextBox_Validated(object sender, EventArgs e)
		{
			ReportTableCommands.SetQuery(ChangeCommandTarget, queryTextBox.Text);
		}

		private void showColumnNamesCheckBox_CheckedChanged(object sender, CheckedChangedEventArgs e)
		{
			// The check box sends its state on every CheckedChanged, unlike the text boxes.
			ReportTableCommands.SetShowColumnNames(ChangeCommandTarget, showColumnNamesCheckBox.Checked);
		}
		
		#region Dispose
		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			// Designer-owned components are released only on an explicit dispose; the base call
			// then disposes the control and its child controls.
			if (disposing)
			{
				if (components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose(disposing);
		}
		#endregion

		#region Component Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ReportTablePropertiesControl));
			this.formBackgroundPanel1 = new Mivotor.Common.Controls.FormBackgroundPanel(this.components);
			this.separatorLine1 = new Mivotor.Common.Controls.SeparatorLine();
			this.separatorLineFilter = new Mivotor.Common.Controls.SeparatorLine();
			this.queryTextBox = new System.Windows.Forms.TextBox();
			this.connectionStringTextBox = new System.Windows.Forms.TextBox();
			this.showColumnNamesCheckBox = new Syncfusion.Windows.Forms.Tools.CheckBoxAdv();
			((System.ComponentModel.ISupportInitialize)(this.formBackgroundPanel1)).BeginInit();
			this.formBackgroundPanel1.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.showColumnNamesCheckBox)).BeginInit();
			this.SuspendLayout();
			// 
			// formBackgroundPanel1
			// 
			this.formBackgroundPanel1.BackgroundColor = new Syncfusion.Drawing.BrushInfo(Syncfusion.Drawing.GradientStyle.Vertical, System.Drawing.Color.WhiteSmoke, System.Drawing.Color.FromArgb(((int)(((byte)(231)))), ((int)(((byte)(243)))), ((int)(((byte)(255))))));
			this.formBackgroundPanel1.Border3DStyle = System.Windows.Forms.Border3DStyle.Etched;
			this.formBackgroundPanel1.Controls.Add(this.showColumnNamesCheckBox);
			this.formBackgroundPanel1.Controls.Add(this.separatorLine1);
			this.formBackgroundPanel1.Controls.Add(this.separatorLineFilter);
			this.formBackgroundPanel1.Controls.Add(this.queryTextBox);
			this.formBackgroundPanel1.Controls.Add(this.connectionStringTextBox);
			resources.ApplyResources(this.formBackgroundPanel1, "formBackgroundPanel1");
			this.formBackgroundPanel1.Name = "formBackgroundPanel1";
			this.formBackgroundPanel1.Office2007ColorSchema = ((Syncfusion.Windows.Forms.Office2007Theme)(-1));
			// 
			// separatorLine1
			// 
			resources.ApplyResources(this.separatorLine1, "separatorLine1");
			this.separatorLine1.BackColor = System.Drawing.Color.Transparent;
			this.separatorLine1.Image = null;
			this.separatorLine1.LineColor = System.Drawing.Color.LightGray;
			this.separatorLine1.Name = "separatorLine1";
			this.separatorLine1.TabStop = false;
			// 
			// separatorLineFilter
			// 
			resources.ApplyResources(this.separatorLineFilter, "separatorLineFilter");
			this.separatorLineFilter.BackColor = System.Drawing.Color.Transparent;
			this.separatorLineFilter.Image = null;
			this.separatorLineFilter.LineColor = System.Drawing.Color.LightGray;
			this.separatorLineFilter.Name = "separatorLineFilter";
			this.separatorLineFilter.TabStop = false;
			// 
			// queryTextBox
			// 
			resources.ApplyResources(this.queryTextBox, "queryTextBox");
			this.queryTextBox.Name = "queryTextBox";
			this.queryTextBox.Validated += new System.EventHandler(this.queryTextBox_Validated);
			// 
			// connectionStringTextBox
			// 
			resources.ApplyResources(this.connectionStringTextBox, "connectionStringTextBox");
			this.connectionStringTextBox.Name = "connectionStringTextBox";
			this.connectionStringTextBox.Validated += new System.EventHandler(this.connectionStringTextBox_Validated);
			// 
			// showColumnNamesCheckBox
			// 
			this.showColumnNamesCheckBox.BackColor = System.Drawing.Color.Transparent;
			resources.ApplyResources(this.showColumnNamesCheckBox, "showColumnNamesCheckBox");
			this.showColumnNamesCheckBox.Name = "showColumnNamesCheckBox";
			this.showColumnNamesCheckBox.Office2007ColorScheme = ((Syncfusion.Windows.Forms.Office2007Theme)(-1));
			this.showColumnNamesCheckBox.Style = Syncfusion.Windows.Forms.Tools.CheckBoxAdvStyle.Office;
			this.showColumnNamesCheckBox.ThemesEnabled = false;
			this.showColumnNamesCheckBox.CheckedChanged += new Syncfusion.Windows.Forms.Tools.CheckedChangedEventHandler(this.showColumnNamesCheckBox_CheckedChanged);
			// 
			// ReportTablePropertiesControl
			// 
			resources.ApplyResources(this, "$this");
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.Controls.Add(this.formBackgroundPanel1);
			this.Name = "ReportTablePropertiesControl";
			((System.ComponentModel.ISupportInitialize)(this.formBackgroundPanel1)).EndInit();
			this.formBackgroundPanel1.ResumeLayout(false);
			this.formBackgroundPanel1.PerformLayout();
			((System.ComponentModel.ISupportInitialize)(this.showColumnNamesCheckBox)).EndInit();
			this.ResumeLayout(false);
		}
		#endregion
	}
}
