/*
 * Editor panel for the parameters that choose a peak group by name, by group name or by number. A
 * mode combo box switches a card layout between two cards: the name combo box serves both name
 * modes, and the numeric box serves number mode. FillControls copies the parameters into the
 * controls, and GetValues copies the UI back into a SelectPeakGroupParameters. The event handlers
 * report user edits through OnParameterChanged. They stay silent while FillControls is writing.
 */
using Mivotor.Chromeleon.Data;
using Mivotor.Common.Controls;
using Mivotor.Common.ReportFormula.Categories;
using Mivotor.Common.ReportFormula.Editor;
using System;
using System.Linq;
using Syncfusion.Windows.Forms.Tools;
using Mivotor.Chromeleon.Evaluation.ReportCategories.Utilities;

namespace Mivotor.Chromeleon.Evaluation.ReportCategories.ProcessingMethod
{
	////////////////////////////////////////////////////////////////////////
	class SelectPeakGroupParameterEditorControl : BaseParameterEditorControl
	{
		/// <summary>
		/// Card names that tie the name combo box and the number box to the card layout;
		/// FillControls switches cards by these values.
		/// </summary>
		private const string ByNameCardName = "ByNameCardName";
		private const string ByNumberCardName = "ByNumberCardName";

		/// <summary>
		/// Cleared while FillControls writes into the controls, so the handlers don't treat those
		/// writes as user edits.
		/// </summary>
		private bool m_HandleControlEvents = true;

		////////////////////////////////////////////////////////////////////////
		public SelectPeakGroupParameterEditorControl()
		{
			InitializeComponent();

			// The combo box lists ModeEnum values, and GetModeSelectedInUI casts the selected
			// value back to this same enum.
			this.enumComboBoxSelectionMode.EnumType = typeof(SelectPeakGroupParameters.ModeEnum);

			// Set after InitializeComponent, so these constants replace the card names the
			// designer read from resources.
			this.cardLayout.SetCardName(this.comboBoxAdvName, ByNameCardName);
			this.cardLayout.SetCardName(this.numericUpDownByNumber, ByNumberCardName);
		}

		////////////////////////////////////////////////////////////////////////
		protected override void FillControls(IParameterContainer iparameters)
		{
			m_HandleControlEvents = false;
			// A container of any other type gives null here, and the next line throws.
			SelectPeakGroupParameters parameters = iparameters as SelectPeakGroupParameters;

			this.enumComboBoxSelectionMode.SelectedEnumValue = parameters.Mode;

			switch (parameters.Mode)
			{
				case SelectPeakGroupParameters.ModeEnum.ByName:
					this.cardLayout.SelectedCard = ByNameCardName;
					// The candidate list is filled before Text is set; by-group mode reuses this
					// combo box with group names and stores into GroupName.
					ParameterEditorControlUtilities.FillWithPeakGroupsNames(this.Context, this.comboBoxAdvName);
					this.comboBoxAdvName.Text = parameters.Name;
					break;

				case SelectPeakGroupParameters.ModeEnum.ByGroup:
					this.cardLayout.SelectedCard = ByNameCardName;
					ParameterEditorControlUtilities.FillWithPeakGroupsGroupNames(this.Context, this.comboBoxAdvName);
					this.comboBoxAdvName.Text = parameters.GroupName;
					break;

				case SelectPeakGroupParameters.ModeEnum.ByNumber:
					this.cardLayout.SelectedCard = ByNumberCardName;
					ParameterEditorControlUtilities.SafeSetValue(this.numericUpDownByNumber, parameters.Number);
					break;
			}

			m_HandleControlEvents = true;
		}

		////////////////////////////////////////////////////////////////////////
		protected override void GetValues(IParameterContainer iparameters)
		{
			SelectPeakGroupParameters parameters = iparameters as SelectPeakGroupParameters;

			// The mode comes from the UI and only the matching field is written, so the other
			// fields keep their earlier values.
			parameters.Mode = this.GetModeSelectedInUI();

			switch (parameters.Mode)
			{
				case SelectPeakGroupParameters.ModeEnum.ByGroup:
					parameters.GroupName = this.comboBoxAdvName.Text;
					break;
				case SelectPeakGroupParameters.ModeEnum.ByName:
					parameters.Name = this.comboBoxAdvName.Text;
					break;
				case SelectPeakGroupParameters.ModeEnum.ByNumber:
					parameters.Number = (int)ParameterEditorControlUtilities.GetDisplayedValue(this.numericUpDownByNumber);
					break;
			}
		}

		////////////////////////////////////////////////////////////////////////
		private void OnSelectedIndexChanged(object sender, EventArgs e)
		{
			if (m_HandleControlEvents)
			{
				switch (GetModeSelectedInUI())
				{
					case SelectPeakGroupParameters.ModeEnum.ByName:
						// Switching mode preselects the first candidate in sorted order; number
						// mode leaves the number box unchanged.
						this.comboBoxAdvName.Text = FirstOrEmpty(pg => { return new[] { pg.Name.Value }; });
						break;

					case SelectPeakGroupParameters.ModeEnum.ByGroup:
						this.comboBoxAdvName.Text = FirstOrEmpty(pg => pg.ReferencedPeakGroups.Value.Select(g => g.Name.Value));
						break;
				}

				OnParameterChanged();
			}
		}

		////////////////////////////////////////////////////////////////////////
		private string FirstOrEmpty(Func<IPeakGroup, System.Collections.Generic.IEnumerable<string>> selector)
		{
			// Flattens the candidate strings of all peak groups, drops duplicates and sorts them;
			// for example, group names B, A, A give A. FirstOrDefault yields null when there are
			// none.
			string result = ParameterEditorControlUtilities.GetPeakGroups(Context)
				.SelectMany(selector)
				.Distinct()
				.OrderBy(s => s)
				.FirstOrDefault();
			// Null and empty both end up as the empty string, so the combo box Text is never set
			// to null.
			if (string.IsNullOrEmpty(result))
			{
				result = string.Empty;
			}

			return result;
		}

		////////////////////////////////////////////////////////////////////////
		private SelectPeakGroupParameters.ModeEnum GetModeSelectedInUI()
		{
			return (SelectPeakGroupParameters.ModeEnum)this.enumComboBoxSelectionMode.SelectedEnumValue;
		}

		////////////////////////////////////////////////////////////////////////
		private void OnValidated(object sender, EventArgs e)
		{
			// The name combo box and the number box both route Validated here, reporting a change
			// once an edit is validated.
			if (m_HandleControlEvents)
			{
				OnParameterChanged();
			}
		}

		////////////////////////////////////////////////////////////////////////
		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (disposing && (components != null))
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		////////////////////////////////////////////////////////////////////////
		#region Component Designer generated code

		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(SelectPeakGroupParameterEditorControl));
			this.separatorLine = new Mivotor.Common.Controls.SeparatorLine();
			this.enumComboBoxSelectionMode = new Mivotor.Common.Controls.EnumComboBox();
			this.panel1 = new System.Windows.Forms.Panel();
			this.comboBoxAdvName = new Syncfusion.Windows.Forms.Tools.ComboBoxAdv();
			this.numericUpDownByNumber = new Mivotor.Common.Controls.AutoSelectNumericUpDownExt();
			this.cardLayout = new Syncfusion.Windows.Forms.Tools.CardLayout(this.components);
			this.panel1.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.comboBoxAdvName)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.numericUpDownByNumber)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.cardLayout)).BeginInit();
			this.SuspendLayout();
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
			// enumComboBoxSelectionMode
			// 
			resources.ApplyResources(this.enumComboBoxSelectionMode, "enumComboBoxSelectionMode");
			this.enumComboBoxSelectionMode.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.enumComboBoxSelectionMode.FormattingEnabled = true;
			this.enumComboBoxSelectionMode.Name = "enumComboBoxSelectionMode";
			this.enumComboBoxSelectionMode.SelectedIndexChanged += new System.EventHandler(this.OnSelectedIndexChanged);
			// 
			// panel1
			// 
			resources.ApplyResources(this.panel1, "panel1");
			this.panel1.Controls.Add(this.comboBoxAdvName);
			this.panel1.Controls.Add(this.numericUpDownByNumber);
			this.panel1.Name = "panel1";
			// 
			// comboBoxAdvName
			// 
			resources.ApplyResources(this.comboBoxAdvName, "comboBoxAdvName");
			this.comboBoxAdvName.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(234)))), ((int)(((byte)(242)))), ((int)(((byte)(251)))));
			this.cardLayout.SetCardName(this.comboBoxAdvName, resources.GetString("comboBoxAdvName.CardName"));
			this.cardLayout.SetMinimumSize(this.comboBoxAdvName, ((System.Drawing.Size)(resources.GetObject("comboBoxAdvName.MinimumSize"))));
			this.comboBoxAdvName.MinimumSize = new System.Drawing.Size(100, 21);
			this.comboBoxAdvName.Name = "comboBoxAdvName";
			this.comboBoxAdvName.Office2007ColorTheme = ((Syncfusion.Windows.Forms.Office2007Theme)(-1));
			this.cardLayout.SetPreferredSize(this.comboBoxAdvName, ((System.Drawing.Size)(resources.GetObject("comboBoxAdvName.PreferredSize"))));
			this.comboBoxAdvName.Sorted = true;
			this.comboBoxAdvName.Style = Syncfusion.Windows.Forms.VisualStyle.Office2010Black;
			this.comboBoxAdvName.Validated += new System.EventHandler(this.OnValidated);
			// 
			// numericUpDownByNumber
			// 
			this.numericUpDownByNumber.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(234)))), ((int)(((byte)(242)))), ((int)(((byte)(251)))));
			this.numericUpDownByNumber.BorderColor = System.Drawing.Color.FromArgb(((int)(((byte)(177)))), ((int)(((byte)(197)))), ((int)(((byte)(218)))));
			this.cardLayout.SetCardName(this.numericUpDownByNumber, resources.GetString("numericUpDownByNumber.CardName"));
			this.numericUpDownByNumber.ColorScheme = ((Syncfusion.Windows.Forms.Office2007Theme)(-1));
			resources.ApplyResources(this.numericUpDownByNumber, "numericUpDownByNumber");
			this.numericUpDownByNumber.Maximum = new decimal(new int[] {
            999,
            0,
            0,
            0});
			this.numericUpDownByNumber.Minimum = new decimal(new int[] {
            1,
            0,
            0,
            0});
			this.numericUpDownByNumber.MinimumSize = new System.Drawing.Size(120, 0);
			this.cardLayout.SetMinimumSize(this.numericUpDownByNumber, ((System.Drawing.Size)(resources.GetObject("numericUpDownByNumber.MinimumSize"))));
			this.numericUpDownByNumber.Name = "numericUpDownByNumber";
			this.cardLayout.SetPreferredSize(this.numericUpDownByNumber, ((System.Drawing.Size)(resources.GetObject("numericUpDownByNumber.PreferredSize"))));
			this.numericUpDownByNumber.Value = new decimal(new int[] {
            1,
            0,
            0,
            0});
			this.numericUpDownByNumber.VisualStyle = Syncfusion.Windows.Forms.VisualStyle.Office2010Black;
			this.numericUpDownByNumber.Validated += new System.EventHandler(this.OnValidated);
			// 
			// cardLayout
			// 
			this.cardLayout.AutoLayout = false;
			this.cardLayout.ContainerControl = this.panel1;
			resources.ApplyResources(this.cardLayout, "cardLayout");
			// 
			// SelectPeakGroupParameterEditorControl
			// 
			resources.ApplyResources(this, "$this");
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.BackColor = System.Drawing.SystemColors.Control;
			this.Controls.Add(this.panel1);
			this.Controls.Add(this.enumComboBoxSelectionMode);
			this.Controls.Add(this.separatorLine);
			this.Name = "SelectPeakGroupParameterEditorControl";
			this.panel1.ResumeLayout(false);
			((System.ComponentModel.ISupportInitialize)(this.comboBoxAdvName)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.numericUpDownByNumber)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.cardLayout)).EndInit();
            this.ResumeLayout(false);

        }

		private System.ComponentModel.IContainer components;
		private Mivotor.Common.Controls.SeparatorLine separatorLine;
		private Mivotor.Common.Controls.EnumComboBox enumComboBoxSelectionMode;
		private System.Windows.Forms.Panel panel1;
		private Mivotor.Common.Controls.AutoSelectNumericUpDownExt numericUpDownByNumber;
		/// <summary>
		/// Lays out panel1's two children as cards, so only the control of the selected card is
		/// shown.
		/// </summary>
		private Syncfusion.Windows.Forms.Tools.CardLayout cardLayout;
		private Syncfusion.Windows.Forms.Tools.ComboBoxAdv comboBoxAdvName;
        #endregion
    }
}
