/*
 * Edits the settings that choose a peak. A mode drop-down decides which one input card the card
 * layout shows: peak name, group name, number, retention-time window, condition text, or an empty
 * card. FillControls copies a SelectPeakParameters object into the inputs and then shows the card
 * for the loaded mode. GetValues reads all of them back, so values left under modes that are not
 * visible are kept as well. Peak and group names share the single Name property, and ByName
 * decides which combo box supplies it. Edits in any input raise OnParameterChanged, and
 * GetPreferredHeight sizes the editor to the visible card.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Windows.Forms;
using Mivotor.Chromeleon.Data;
using Mivotor.Chromeleon.Evaluation.ReportCategories.Utilities;
using Mivotor.Common.Controls;
using Mivotor.Common.ReportFormula.Categories;
using Mivotor.Common.ReportFormula.Editor;
using Syncfusion.Windows.Forms.Tools;

namespace Mivotor.Chromeleon.Evaluation.ReportCategories.Chromatogram
{
	public class SelectPeakParameterEditorControl : BaseParameterEditorControl
	{
		/// <summary>
		/// The constructor, SelectSubControl and GetPreferredHeight repeat these card names as
		/// literal strings, so changing one here means changing those as well.
		/// </summary>
		private const string ByPeakNameCardName = "ByPeakNameCardName";
		private const string ByGroupNameCardName = "ByGroupNameCardName";
		private const string ByNumberCardName = "ByNumberCardName";
		private const string ByRetentionTimeCardName = "ByRetentionTimeCardName";
		private const string ByConditionCardName = "ByConditionCardName";
		private const string EmptyCardName = "EmptyCardName";

		public SelectPeakParameterEditorControl()
		{
			this.InitializeComponent();
			this.modeComboBox.EnumType = typeof (SelectPeakParameters.SelectPeakMode);
			// Index 0 gives GetModeSelectedInUI a valid mode before FillControls has run.
			this.modeComboBox.SelectedIndex = 0;
			// These calls run after InitializeComponent, so they replace the card names that it
			// read from resources; SelectedCard is compared against these strings.
			this.cardLayout.SetCardName(this.m_ConditionTextBox, "ByConditionCardName");
			this.cardLayout.SetCardName(this.m_PeakComboBox, "ByPeakNameCardName");
			this.cardLayout.SetCardName(this.m_GroupComboBox, "ByGroupNameCardName");
			this.cardLayout.SetCardName(this.m_NumericUpDown, "ByNumberCardName");
			this.cardLayout.SetCardName(this.m_EmptyPanel, "EmptyCardName");
			this.cardLayout.SetCardName(this.m_SelectPeakByRetentionTimeControl, "ByRetentionTimeCardName");
		}

		/// <summary>
		/// Adds the panel's top to the visible control's height and the bottom margins. For
		/// example, a panel top of 30, a combo height of 21 and two margins of 3 give 57. The
		/// retention-time card leaves out its control's own margin. A null card, or the number,
		/// condition or empty card, falls back to the numeric box's height.
		/// </summary>
		public int GetPreferredHeight()
		{
			string selectedCard = this.cardLayout.SelectedCard;
			if (selectedCard != null)
			{
				switch (selectedCard)
				{
				case "ByRetentionTimeCardName":
					return this.panel.Top + this.m_SelectPeakByRetentionTimeControl.Height + this.panel.Margin.Bottom;
				case "ByPeakNameCardName":
					return this.panel.Top + this.m_PeakComboBox.Height + this.m_PeakComboBox.Margin.Bottom + this.panel.Margin.Bottom;
				case "ByGroupNameCardName":
					return this.panel.Top + this.m_GroupComboBox.Height + this.m_GroupComboBox.Margin.Bottom + this.panel.Margin.Bottom;
				}
			}

			return this.panel.Top + this.m_NumericUpDown.Height + this.m_NumericUpDown.Margin.Bottom + this.panel.Margin.Bottom;
		}

		protected override void FillControls(IParameterContainer iparameters)
		{
			SelectPeakParameters parameters = (SelectPeakParameters) iparameters;
			this.modeComboBox.SelectedEnumValue = parameters.Mode;
			this.m_ConditionTextBox.Text = parameters.Condition;
			// The designer limits this box to the range 1 to 999.
			this.m_NumericUpDown.Value = parameters.Number;
			// Only one combo box gets the name; the other keeps whatever text it held before.
			if (parameters.Mode == SelectPeakParameters.SelectPeakMode.ByName)
				this.m_PeakComboBox.Text = parameters.Name;
			else
				this.m_GroupComboBox.Text = parameters.Name;
			this.m_SelectPeakByRetentionTimeControl.Window = parameters.Window;
			this.m_SelectPeakByRetentionTimeControl.RetentionTime = parameters.RetentionTime;
			this.m_SelectPeakByRetentionTimeControl.WindowInterpretation = parameters.WindowInterpretation;
			this.m_SelectPeakByRetentionTimeControl.ComponentMatch = parameters.ComponentMatch;

			// Runs last because it reads the mode back from the combo box set above.
			this.SelectSubControl();
		}

		protected override void GetValues(IParameterContainer iparameters)
		{
			SelectPeakParameters parameters = (SelectPeakParameters) iparameters;

			parameters.Condition = this.m_ConditionTextBox.Text;
			// Mode is read before Name because it decides which combo box supplies the name.
			parameters.Mode = this.GetModeSelectedInUI();
			if (parameters.Mode == SelectPeakParameters.SelectPeakMode.ByName)
				parameters.Name = this.m_PeakComboBox.Text;
			else
				parameters.Name = this.m_GroupComboBox.Text;
			// Takes the value the box displays, and the cast to int drops any fraction.
			parameters.Number = (int) ParameterEditorControlUtilities.GetDisplayedValue(this.m_NumericUpDown);

			parameters.Window = this.m_SelectPeakByRetentionTimeControl.Window;
			parameters.RetentionTime = this.m_SelectPeakByRetentionTimeControl.RetentionTime;
			parameters.WindowInterpretation = this.m_SelectPeakByRetentionTimeControl.WindowInterpretation;
			parameters.ComponentMatch = this.m_SelectPeakByRetentionTimeControl.ComponentMatch;
		}

		/// <summary>
		/// Maps the chosen mode to a card. Six modes share the number card, and ReferencePeak shows
		/// the empty one. Any mode not listed throws NotSupportedException, so a new enum member
		/// must be added here.
		/// </summary>
		private void SelectSubControl()
		{
			SelectPeakParameters.SelectPeakMode mode = this.GetModeSelectedInUI();
			switch (mode)
			{
			case SelectPeakParameters.SelectPeakMode.ByName:
				this.cardLayout.SelectedCard = "ByPeakNameCardName";
				return;
			case SelectPeakParameters.SelectPeakMode.ByGroup:
				this.cardLayout.SelectedCard = "ByGroupNameCardName";
				return;
			case SelectPeakParameters.SelectPeakMode.ReferencePeak:
				this.cardLayout.SelectedCard = "EmptyCardName";
				return;
			case SelectPeakParameters.SelectPeakMode.ByCondition:
				this.cardLayout.SelectedCard = "ByConditionCardName";
				return;
			case SelectPeakParameters.SelectPeakMode.ByRetentionTime:
				this.cardLayout.SelectedCard = "ByRetentionTimeCardName";
				return;
			case SelectPeakParameters.SelectPeakMode.ByNumber:
			case SelectPeakParameters.SelectPeakMode.ByPeakTableNumber:
			case SelectPeakParameters.SelectPeakMode.ISTD:
			case SelectPeakParameters.SelectPeakMode.BySLSHit:
			case SelectPeakParameters.SelectPeakMode.ByGreatestArea:
			case SelectPeakParameters.SelectPeakMode.ByGreatestHeight:
				this.cardLayout.SelectedCard = "ByNumberCardName";
				return;
			default:
				throw new NotSupportedException();
			}
		}

		/// <summary>
		/// Refills both lists from the current context, so the choices always match it.
		/// </summary>
		protected override void OnContextChanged()
		{
			ParameterEditorControlUtilities.FillWithComponentNames(this.Context, this.m_PeakComboBox);
			ParameterEditorControlUtilities.FillWithComponentGroups(this.Context, this.m_GroupComboBox);
		}

		/// <summary>
		/// Handles a mode the user picked: it swaps the card and, for the name and group modes,
		/// replaces the box text with the first list item when one exists. Only then does it report
		/// the change.
		/// </summary>
		private void modeComboBox_SelectionChangeCommitted(object sender, EventArgs e)
		{
			this.SelectSubControl();
			var mode = this.GetModeSelectedInUI();
			if (mode == SelectPeakParameters.SelectPeakMode.ByName)
				this.SelectFirstItemIfExisting(this.m_PeakComboBox);
			else if (mode == SelectPeakParameters.SelectPeakMode.ByGroup)
				this.SelectFirstItemIfExisting(this.m_GroupComboBox);

			this.OnParameterChanged();
		}

		/// <summary>
		/// Leaves the box untouched when the list is empty.
		/// </summary>
		private void SelectFirstItemIfExisting(ComboBoxAdv box)
		{
			if (box.Items.Count > 0)
				box.SelectedIndex = 0;
		}

		/// <summary>
		/// Shared handler that InitializeComponent wires to the numeric box, the retention-time
		/// control, both combo boxes and the condition text box.
		/// </summary>
		private void OnValueOfAnyControlChanged(object sender, EventArgs e)
		{
			this.OnParameterChanged();
		}

		/// <summary>
		/// Relies on EnumType having been set to SelectPeakMode in the constructor.
		/// </summary>
		private SelectPeakParameters.SelectPeakMode GetModeSelectedInUI()
		{
			return (SelectPeakParameters.SelectPeakMode) this.modeComboBox.SelectedEnumValue;
		}

		#region System.Windows.Forms.UserControl overrides

		protected override void Dispose(bool disposing)
		{
			if (disposing && (components != null))
				components.Dispose();
			base.Dispose(disposing);
		}

		#endregion

		#region Designer generated code

		/// <summary> 
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		[System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Maintainability", "CA1502:AvoidExcessiveComplexity", Justification = "The call of InitializeComponent is too complex because this part of the code is auto generated.")]
		[System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Maintainability", "CA1506:AvoidExcessiveClassCoupling", Justification = "The call of InitializeComponent is too complex because this part of the code is auto generated.")]
		[System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Maintainability", "CA1505:AvoidUnmaintainableCode", Justification = "The call of InitializeComponent is too complex because this part of the code is auto generated.")]
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(SelectPeakParameterEditorControl));
			this.panel = new System.Windows.Forms.Panel();
			this.m_NumericUpDown = new Syncfusion.Windows.Forms.Tools.NumericUpDownExt();
			this.m_SelectPeakByRetentionTimeControl = new SelectPeakByRetentionTimeControl();
			this.m_GroupComboBox = new Syncfusion.Windows.Forms.Tools.ComboBoxAdv();
			this.m_PeakComboBox = new Syncfusion.Windows.Forms.Tools.ComboBoxAdv();
			this.m_ConditionTextBox = new System.Windows.Forms.TextBox();
			this.label1 = new System.Windows.Forms.Label();
			this.m_EmptyPanel = new System.Windows.Forms.Panel();
			this.modeComboBox = new Mivotor.Common.Controls.EnumComboBox();
			this.cardLayout = new Syncfusion.Windows.Forms.Tools.CardLayout(this.components);
			this.separatorLine = new SeparatorLine();
			this.panel.SuspendLayout();
			((System.ComponentModel.ISupportInitialize) (this.m_NumericUpDown)).BeginInit();
			((System.ComponentModel.ISupportInitialize) (this.m_GroupComboBox)).BeginInit();
			((System.ComponentModel.ISupportInitialize) (this.m_PeakComboBox)).BeginInit();
			((System.ComponentModel.ISupportInitialize) (this.cardLayout)).BeginInit();
			this.SuspendLayout();
			// 
			// panel
			// 
			resources.ApplyResources(this.panel, "panel");
			this.panel.Controls.Add(this.m_NumericUpDown);
			this.panel.Controls.Add(this.m_PeakComboBox);
			this.panel.Controls.Add(this.m_SelectPeakByRetentionTimeControl);
			this.panel.Controls.Add(this.m_GroupComboBox);
			this.panel.Controls.Add(this.m_ConditionTextBox);
			this.panel.Controls.Add(this.label1);
			this.panel.Controls.Add(this.m_EmptyPanel);
			this.panel.Name = "panel";
			// 
			// m_NumericUpDown
			// 
			this.m_NumericUpDown.BackColor = System.Drawing.Color.FromArgb(((int) (((byte) (234)))), ((int) (((byte) (242)))), ((int) (((byte) (251)))));
			this.m_NumericUpDown.BorderColor = System.Drawing.Color.FromArgb(((int) (((byte) (177)))), ((int) (((byte) (197)))), ((int) (((byte) (218)))));
			this.cardLayout.SetCardName(this.m_NumericUpDown, resources.GetString("m_NumericUpDown.CardName"));
			this.m_NumericUpDown.ColorScheme = Syncfusion.Windows.Forms.Office2007Theme.VS2003;
			resources.ApplyResources(this.m_NumericUpDown, "m_NumericUpDown");
			this.m_NumericUpDown.Maximum = new decimal(new int[] {
            999,
            0,
            0,
            0});
			this.m_NumericUpDown.Minimum = new decimal(new int[] {
            1,
            0,
            0,
            0});
			this.m_NumericUpDown.MinimumSize = new System.Drawing.Size(120, 0);
			this.cardLayout.SetMinimumSize(this.m_NumericUpDown, ((System.Drawing.Size) (resources.GetObject("m_NumericUpDown.MinimumSize"))));
			this.m_NumericUpDown.Name = "m_NumericUpDown";
			this.cardLayout.SetPreferredSize(this.m_NumericUpDown, ((System.Drawing.Size) (resources.GetObject("m_NumericUpDown.PreferredSize"))));
			this.m_NumericUpDown.Value = new decimal(new int[] {
            1,
            0,
            0,
            0});
			this.m_NumericUpDown.VisualStyle = Syncfusion.Windows.Forms.VisualStyle.MetroLike;
			this.m_NumericUpDown.ValueChanged += this.OnValueOfAnyControlChanged;
			// 
			// m_SelectPeakByRetentionTimeControl
			// 
			resources.ApplyResources(this.m_SelectPeakByRetentionTimeControl, "m_SelectPeakByRetentionTimeControl");
			this.cardLayout.SetCardName(this.m_SelectPeakByRetentionTimeControl, resources.GetString("m_SelectPeakByRetentionTimeControl.CardName"));
			this.m_SelectPeakByRetentionTimeControl.ComponentMatch = ComponentMatch.First;
			this.m_SelectPeakByRetentionTimeControl.MinimumSize = new System.Drawing.Size(263, 36);
			this.cardLayout.SetMinimumSize(this.m_SelectPeakByRetentionTimeControl, ((System.Drawing.Size) (resources.GetObject("m_SelectPeakByRetentionTimeControl.MinimumSize"))));
			this.m_SelectPeakByRetentionTimeControl.Name = "m_SelectPeakByRetentionTimeControl";
			this.cardLayout.SetPreferredSize(this.m_SelectPeakByRetentionTimeControl, ((System.Drawing.Size) (resources.GetObject("m_SelectPeakByRetentionTimeControl.PreferredSize"))));
			this.m_SelectPeakByRetentionTimeControl.RetentionTime = 0D;
			this.m_SelectPeakByRetentionTimeControl.Window = 0D;
			this.m_SelectPeakByRetentionTimeControl.WindowInterpretation = WindowInterpretation.Absolute;
			this.m_SelectPeakByRetentionTimeControl.ValueChanged += this.OnValueOfAnyControlChanged;
			// 
			// m_GroupComboBox
			// 
			resources.ApplyResources(this.m_GroupComboBox, "m_GroupComboBox");
			this.m_GroupComboBox.BackColor = System.Drawing.Color.FromArgb(((int) (((byte) (234)))), ((int) (((byte) (242)))), ((int) (((byte) (251)))));
			this.cardLayout.SetCardName(this.m_GroupComboBox, resources.GetString("m_GroupComboBox.CardName"));
			this.m_GroupComboBox.MinimumSize = new System.Drawing.Size(121, 21);
			this.cardLayout.SetMinimumSize(this.m_GroupComboBox, ((System.Drawing.Size) (resources.GetObject("m_GroupComboBox.MinimumSize"))));
			this.m_GroupComboBox.Name = "m_GroupComboBox";
			this.m_GroupComboBox.Office2007ColorTheme = Syncfusion.Windows.Forms.Office2007Theme.VS2003;
			this.cardLayout.SetPreferredSize(this.m_GroupComboBox, ((System.Drawing.Size) (resources.GetObject("m_GroupComboBox.PreferredSize"))));
			this.m_GroupComboBox.Sorted = true;
			this.m_GroupComboBox.Style = Syncfusion.Windows.Forms.VisualStyle.MetroLike;
			this.m_GroupComboBox.TextChanged += this.OnValueOfAnyControlChanged;
			// 
			// m_PeakComboBox
			// 
			resources.ApplyResources(this.m_PeakComboBox, "m_PeakComboBox");
			this.m_PeakComboBox.BackColor = System.Drawing.Color.FromArgb(((int) (((byte) (234)))), ((int) (((byte) (242)))), ((int) (((byte) (251)))));
			this.cardLayout.SetCardName(this.m_PeakComboBox, resources.GetString("m_PeakComboBox.CardName"));
			this.m_PeakComboBox.MinimumSize = new System.Drawing.Size(121, 21);
			this.cardLayout.SetMinimumSize(this.m_PeakComboBox, ((System.Drawing.Size) (resources.GetObject("m_PeakComboBox.MinimumSize"))));
			this.m_PeakComboBox.Name = "m_PeakComboBox";
			this.m_PeakComboBox.Office2007ColorTheme = Syncfusion.Windows.Forms.Office2007Theme.VS2003;
			this.cardLayout.SetPreferredSize(this.m_PeakComboBox, ((System.Drawing.Size) (resources.GetObject("m_PeakComboBox.PreferredSize"))));
			this.m_PeakComboBox.Sorted = true;
			this.m_PeakComboBox.Style = Syncfusion.Windows.Forms.VisualStyle.MetroLike;
			this.m_PeakComboBox.TextChanged += this.OnValueOfAnyControlChanged;
			// 
			// m_ConditionTextBox
			// 
			resources.ApplyResources(this.m_ConditionTextBox, "m_ConditionTextBox");
			this.cardLayout.SetCardName(this.m_ConditionTextBox, resources.GetString("m_ConditionTextBox.CardName"));
			this.m_ConditionTextBox.MinimumSize = new System.Drawing.Size(100, 20);
			this.cardLayout.SetMinimumSize(this.m_ConditionTextBox, ((System.Drawing.Size) (resources.GetObject("m_ConditionTextBox.MinimumSize"))));
			this.m_ConditionTextBox.Name = "m_ConditionTextBox";
			this.cardLayout.SetPreferredSize(this.m_ConditionTextBox, ((System.Drawing.Size) (resources.GetObject("m_ConditionTextBox.PreferredSize"))));
			this.m_ConditionTextBox.TextChanged += this.OnValueOfAnyControlChanged;
			// 
			// label1
			// 
			resources.ApplyResources(this.label1, "label1");
			this.cardLayout.SetCardName(this.label1, resources.GetString("label1.CardName"));
			this.cardLayout.SetMinimumSize(this.label1, ((System.Drawing.Size) (resources.GetObject("label1.MinimumSize"))));
			this.label1.MinimumSize = new System.Drawing.Size(65, 13);
			this.label1.Name = "label1";
			this.cardLayout.SetPreferredSize(this.label1, ((System.Drawing.Size) (resources.GetObject("label1.PreferredSize"))));
			// 
			// m_EmptyPanel
			// 
			this.cardLayout.SetCardName(this.m_EmptyPanel, resources.GetString("m_EmptyPanel.CardName"));
			resources.ApplyResources(this.m_EmptyPanel, "m_EmptyPanel");
			this.cardLayout.SetMinimumSize(this.m_EmptyPanel, ((System.Drawing.Size) (resources.GetObject("m_EmptyPanel.MinimumSize"))));
			this.m_EmptyPanel.MinimumSize = new System.Drawing.Size(200, 100);
			this.m_EmptyPanel.Name = "m_EmptyPanel";
			this.cardLayout.SetPreferredSize(this.m_EmptyPanel, ((System.Drawing.Size) (resources.GetObject("m_EmptyPanel.PreferredSize"))));
			// 
			// modeComboBox
			// 
			resources.ApplyResources(this.modeComboBox, "modeComboBox");
			this.modeComboBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.modeComboBox.FormattingEnabled = true;
			this.modeComboBox.Name = "modeComboBox";
			this.modeComboBox.SelectionChangeCommitted += this.modeComboBox_SelectionChangeCommitted;
			// 
			// cardLayout
			// 
			this.cardLayout.AutoLayout = false;
			this.cardLayout.ContainerControl = this.panel;
			resources.ApplyResources(this.cardLayout, "cardLayout");
			// 
			// separatorLine
			// 
			resources.ApplyResources(this.separatorLine, "separatorLine");
			this.separatorLine.BackColor = System.Drawing.Color.Transparent;
			this.separatorLine.Image = null;
			this.separatorLine.LineColor = System.Drawing.Color.LightGray;
			this.separatorLine.Name = "separatorLine";
			this.separatorLine.TabStop = false;
			// 
			// SelectPeakParameterEditorControl
			// 
			resources.ApplyResources(this, "$this");
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.Controls.Add(this.separatorLine);
			this.Controls.Add(this.modeComboBox);
			this.Controls.Add(this.panel);
			this.Name = "SelectPeakParameterEditorControl";
			this.panel.ResumeLayout(false);
			this.panel.PerformLayout();
			((System.ComponentModel.ISupportInitialize) (this.m_NumericUpDown)).EndInit();
			((System.ComponentModel.ISupportInitialize) (this.m_GroupComboBox)).EndInit();
			((System.ComponentModel.ISupportInitialize) (this.m_PeakComboBox)).EndInit();
			((System.ComponentModel.ISupportInitialize) (this.cardLayout)).EndInit();
			this.ResumeLayout(false);
		}

		#endregion

		#region Member Fields
		private System.ComponentModel.IContainer components;
		private System.Windows.Forms.Panel panel;
		private EnumComboBox modeComboBox;
		private System.Windows.Forms.Label label1;
		/// <summary>
		/// With AutoLayout off, this shows only the selected card inside panel.
		/// </summary>
		private CardLayout cardLayout;
		private NumericUpDownExt m_NumericUpDown;
		private ComboBoxAdv m_GroupComboBox;
		private ComboBoxAdv m_PeakComboBox;
		private System.Windows.Forms.TextBox m_ConditionTextBox;
		private System.Windows.Forms.Panel m_EmptyPanel;
		private SelectPeakByRetentionTimeControl m_SelectPeakByRetentionTimeControl;
		private SeparatorLine separatorLine;
		#endregion
	}
}
