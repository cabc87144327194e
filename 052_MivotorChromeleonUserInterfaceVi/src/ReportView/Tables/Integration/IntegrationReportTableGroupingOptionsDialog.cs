/*
 * An options panel for grouping and sorting an integration report table. UpdateAllControls copies
 * values from the table properties into the controls. It runs when the command target changes, or
 * when a TableProperties or CommandTargetListChanged status arrives. User edits go the other way:
 * each control handler builds a change command from the current properties and passes it to
 * TryExecuteCommand. The m_UpdatingControls flag keeps the two directions apart, so that values
 * set during a refresh do not send commands back.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;

using Mivotor.Chromeleon.Data;
using Mivotor.Chromeleon.UserInterface.CommonControls.ReportFormulaEditor.EditLine;
using Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.Frame;
using Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.ReportView.Properties;
using Mivotor.Common.Controls;
using Mivotor.Common.LogicUtil.Commands;
using Mivotor.Common.ReportFormula;

using RadioButtonAdv = Syncfusion.Windows.Forms.Tools.RadioButtonAdv;

using SC = Mivotor.Common.Controls.SpecialCaseComboBox;

namespace Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.ReportView.Tables.Integration
{
	internal class IntegrationReportTableGroupingOptionsDialog : IntegrationReportTablePropertiesDialog
	{
		/// <summary>
		/// True only while UpdateAllControls is writing values into the controls; handlers read it
		/// through IsUserInteraction.
		/// </summary>
		private bool m_UpdatingControls;

		private IContainer components;
		private CheckBox checkBoxIgnoreCaseComparingTextResults;
		private CheckBox checkBoxReportOnlyLastRowOfGroup;
		private RadioButton radioButtonSortByFormula;
		private RadioButton radioButtonSortByPeakNumber;
		private FormBackgroundPanel formBackgroundPanel1;
		private CheckBox checkBoxCm6SortOrder;
		private FormulaTextBox formulaTextBoxSortFormula;
		private RadioButtonAdv groupColumnByChannelRadioButton;
		private RadioButtonAdv groupColumnByReportVariableRadioButton;
		private SpecialCaseComboBox sortChannelComboBox;

		public IntegrationReportTableGroupingOptionsDialog()
		{
			InitializeComponent();

			// Formulas are parsed with the current thread's localization, while the stored value
			// is the culture-invariant text.
			formulaTextBoxSortFormula.Model.ParserLocalization = ReportFormula.CreateCurrentThreadParserLocalization();

			formulaTextBoxSortFormula.Model.FormulaCommitted += Model_FormulaCommitted;

			BindingContext = new BindingContext();
		}

		private bool IsUserInteraction
		{
			get { return !m_UpdatingControls; }
		}

		public string DataItemName
		{
			get { return groupColumnByChannelRadioButton.Text; }
			set { groupColumnByChannelRadioButton.Text = value; }
		}

		public IDataPresentationEnvironment Environment
		{
			get;
			set;
		}

		private ICustomFormulaSource GetCustomFormulaSource()
		{
			// Without an environment there is no context in which to look up a formula source.
			if (Environment == null) 
				return null;
			DataPresentationContextHelper helper = new DataPresentationContextHelper(Environment.Context);
			// In the DataProcessing category the current layout supplies custom formulas, and
			// elsewhere the current report definition does. The as cast gives null when the chosen
			// object does not implement ICustomFormulaSource.
			return Environment.ActiveCategory.ObjectTypeID == "DataProcessing" ? helper.CurrentDataPresentationLayout as ICustomFormulaSource : helper.CurrentReportDefinition as ICustomFormulaSource;
		}

		private void UpdateAllControls()
		{
			// A nested call during a refresh returns at once, and the finally block clears the
			// flag even if a setter throws.
			if (!m_UpdatingControls)
			{
				m_UpdatingControls = true;
				try
				{
					IntegrationReportTableProperties properties = TableProperties;
					if (properties != null)
					{
						bool sortByPeakNumber = properties.SortByPeakNumber;
						// Enablement follows the stored SortByPeakNumber value, not the radio
						// button state.
						EnableDisableGroupingControls(sortByPeakNumber);

						radioButtonSortByPeakNumber.Checked = sortByPeakNumber;
						radioButtonSortByFormula.Checked = !sortByPeakNumber;
						formulaTextBoxSortFormula.Model.CultureInvariantText = properties.SortFormula;
						formulaTextBoxSortFormula.Model.Context = Context;
						checkBoxReportOnlyLastRowOfGroup.Checked = properties.ReportOnlyLastRowOfGroup;
						checkBoxIgnoreCaseComparingTextResults.Checked = properties.IgnoreCaseComparingTextResults;
						checkBoxCm6SortOrder.Checked = properties.Cm6SortOrder;
						// Both grouping buttons are set from the one stored value, so if it
						// matches neither enum member, both end up unchecked.
						groupColumnByReportVariableRadioButton.Checked = properties.ColumnGrouping == ColumnGrouping.ByReportVariable;
						groupColumnByChannelRadioButton.Checked = properties.ColumnGrouping == ColumnGrouping.ByDataItem;
						sortChannelComboBox.TextValue = properties.SortChannel;
						PopulateSortChannelComboBox();
					}
					
					// The formula source is wired up even when there are no table properties.
					if (Environment != null)
					{
						var helper = new DataPresentationContextHelper(Environment.Context);
						formulaTextBoxSortFormula.CustomFormulaSource = GetCustomFormulaSource();
						formulaTextBoxSortFormula.CustomFormulaSourceManager = helper.CurrentCustomFormulaSourceManager;
					}
				}
				finally
				{
					m_UpdatingControls = false;
				}
			}
		}

		private void EnableDisableGroupingControls(bool sortByPeakNumber)
		{
			// The formula box and the three options below it are disabled when sorting by peak
			// number. This method is called only from UpdateAllControls, so a click changes
			// enablement only when the next refresh runs.
			formulaTextBoxSortFormula.Enabled = !sortByPeakNumber;
			checkBoxReportOnlyLastRowOfGroup.Enabled = !sortByPeakNumber;
			checkBoxIgnoreCaseComparingTextResults.Enabled = !sortByPeakNumber;
			checkBoxCm6SortOrder.Enabled = !sortByPeakNumber;
		}

		private void PopulateSortChannelComboBox()
		{
			// Nothing is populated unless the command target implements IChangeCommandTarget.
			if (ChangeCommandTarget is IChangeCommandTarget target)
			{
				// A null query result falls back to NullChannelProvider.
				var channelProvider = target.QueryStatusObject<IChannelProvider>("ChannelProvider") ?? new NullChannelProvider();
				// The three special entries come first and map to an empty string, {consolidated}
				// and {quantification}. They are followed by the names of evaluation channels
				// only.
				sortChannelComboBox.PopulateWithChannels(
					new[] {
						new SC.SpecialCase(Resources.CHANNEL_SELECTION_DISPLAY_NAME_SELECTED_CHANNEL, string.Empty),
						new SC.SpecialCase(Resources.CHANNEL_SELECTION_DISPLAY_NAME_HIGHEST_RESPONSE, "{consolidated}"),
						new SC.SpecialCase(Resources.CHANNEL_SELECTION_DISPLAY_NAME_QUANTIFICATION_CHANNEL, "{quantification}")
					},
					from c in channelProvider.GetAvailableChannels() where c.IsEvaluationChannel select c.Name);
			}
		}

		protected override void OnCommandTargetChanged()
		{
			UpdateAllControls();
		}

		protected override void CommandTarget_StatusChanged(object sender, StatusChangedEventArgs e)
		{
			base.CommandTarget_StatusChanged(sender, e);

			// Any other status change is handled by the base class alone.
			if (e.StatusId == "TableProperties" || e.StatusId == "CommandTargetListChanged")
				UpdateAllControls();
		}

		private void radioButtonSortByPeakNumber_CheckedChanged(object sender, EventArgs e)
		{
			// The formula radio button has no handler of its own. Choosing it unchecks this button
			// in the shared panel, which fires this handler with false.
			ExecuteCommandIsUserInteraction(p => IntegrationReportTableCommands.BuildSortByPeakNumberCommand(radioButtonSortByPeakNumber.Checked, p));
		}

		private void Model_FormulaCommitted(object sender, EventArgs e)
		{
			// Sent when the formula editor commits its text, using the culture-invariant form.
			ExecuteCommandIsUserInteraction(p => IntegrationReportTableCommands.BuildSortFormulaCommand(formulaTextBoxSortFormula.Model.CultureInvariantText, p));
		}

		private void checkBoxReportOnlyLastRowOfGroup_CheckedChanged(object sender, EventArgs e)
		{
			ExecuteCommandIsUserInteraction(p => IntegrationReportTableCommands.BuildReportOnlyLastRowOfGroupCommand(checkBoxReportOnlyLastRowOfGroup.Checked, p));
		}

		private void checkBoxIgnoreCaseComparingTextResults_CheckedChanged(object sender, EventArgs e)
		{
			ExecuteCommandIsUserInteraction(p => IntegrationReportTableCommands.BuildIgnoreCaseComparingTextResultsCommand(checkBoxIgnoreCaseComparingTextResults.Checked, p));
		}

		private void checkBoxCm6SortOrder_CheckedChanged(object sender, EventArgs e)
		{
			ExecuteCommandIsUserInteraction(p => IntegrationReportTableCommands.BuildCm6SortOrderCommand(checkBoxCm6SortOrder.Checked, p));
		}

		private void groupColumnByChannelRadioButton_CheckChanged(object sender, EventArgs e)
		{
			OnColumnGroupingChanged();
		}

		private void groupColumnByReportVariableRadioButton_CheckChanged(object sender, EventArgs e)
		{
			OnColumnGroupingChanged();
		}

		private void OnColumnGroupingChanged()
		{
			// Both grouping buttons route here, and the command always comes from the channel
			// button: checked gives ByDataItem, otherwise ByReportVariable.
			ExecuteCommandIsUserInteraction(p => IntegrationReportTableCommands.BuildColumnGroupingCommand(groupColumnByChannelRadioButton.Checked ? ColumnGrouping.ByDataItem : ColumnGrouping.ByReportVariable, p));
		}

		private void sortChannelComboBox_ValueChangeCommitted(object sender, EventArgs e)
		{
			ExecuteCommandIsUserInteraction(p => IntegrationReportTableCommands.BuildSortChannelCommand(sortChannelComboBox.TextValue, p));
		}

		private void ExecuteCommandIsUserInteraction(Func<IntegrationReportTableProperties, IChangeCommand> createCommand)
		{
			// Ignored during a refresh, and when there are no table properties.
			if (IsUserInteraction)
			{
				IntegrationReportTableProperties properties = TableProperties;
				if (properties != null)
					TryExecuteCommand(createCommand(properties));
			}
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing && components != null)
				components.Dispose();
			base.Dispose(disposing);
		}

		/// <summary>
		/// Designer-generated layout. The CheckedChanged and CheckChanged handlers attached here
		/// also fire when UpdateAllControls sets values, which is what the update flag guards
		/// against.
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			System.Windows.Forms.Label rowSortingLabel;
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(IntegrationReportTableGroupingOptionsDialog));
			this.checkBoxIgnoreCaseComparingTextResults = new System.Windows.Forms.CheckBox();
			this.checkBoxReportOnlyLastRowOfGroup = new System.Windows.Forms.CheckBox();
			this.radioButtonSortByFormula = new System.Windows.Forms.RadioButton();
			this.radioButtonSortByPeakNumber = new System.Windows.Forms.RadioButton();
			this.formBackgroundPanel1 = new Mivotor.Common.Controls.FormBackgroundPanel(this.components);
			this.sortChannelComboBox = new Mivotor.Common.Controls.SpecialCaseComboBox();
			this.groupColumnByChannelRadioButton = new Syncfusion.Windows.Forms.Tools.RadioButtonAdv();
			this.groupColumnByReportVariableRadioButton = new Syncfusion.Windows.Forms.Tools.RadioButtonAdv();
			this.formulaTextBoxSortFormula = new Mivotor.Chromeleon.UserInterface.CommonControls.ReportFormulaEditor.EditLine.FormulaTextBox();
			this.checkBoxCm6SortOrder = new System.Windows.Forms.CheckBox();
			rowSortingLabel = new System.Windows.Forms.Label();
			System.Windows.Forms.Label columnSortingLabel = new System.Windows.Forms.Label();
			Mivotor.Common.Controls.SeparatorLine rowsSeparatorLine = new Mivotor.Common.Controls.SeparatorLine();
			Mivotor.Common.Controls.SeparatorLine columnsSeparatorLine = new Mivotor.Common.Controls.SeparatorLine();
			System.Windows.Forms.Label labelTitle = new System.Windows.Forms.Label();
			System.Windows.Forms.Label sortChannelLabel = new System.Windows.Forms.Label();
			((System.ComponentModel.ISupportInitialize)(this.formBackgroundPanel1)).BeginInit();
			this.formBackgroundPanel1.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.sortChannelComboBox)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.groupColumnByChannelRadioButton)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.groupColumnByReportVariableRadioButton)).BeginInit();
			this.SuspendLayout();
			// 
			// rowSortingLabel
			// 
			resources.ApplyResources(rowSortingLabel, "rowSortingLabel");
			rowSortingLabel.BackColor = System.Drawing.Color.Transparent;
			rowSortingLabel.Name = "rowSortingLabel";
			// 
			// columnSortingLabel
			// 
			resources.ApplyResources(columnSortingLabel, "columnSortingLabel");
			columnSortingLabel.BackColor = System.Drawing.Color.Transparent;
			columnSortingLabel.Name = "columnSortingLabel";
			// 
			// rowsSeparatorLine
			// 
			resources.ApplyResources(rowsSeparatorLine, "rowsSeparatorLine");
			rowsSeparatorLine.BackColor = System.Drawing.Color.Transparent;
			rowsSeparatorLine.Image = null;
			rowsSeparatorLine.LineColor = System.Drawing.Color.LightGray;
			rowsSeparatorLine.Name = "rowsSeparatorLine";
			rowsSeparatorLine.TabStop = false;
			// 
			// columnsSeparatorLine
			// 
			resources.ApplyResources(columnsSeparatorLine, "columnsSeparatorLine");
			columnsSeparatorLine.BackColor = System.Drawing.Color.Transparent;
			columnsSeparatorLine.Image = null;
			columnsSeparatorLine.LineColor = System.Drawing.Color.LightGray;
			columnsSeparatorLine.Name = "columnsSeparatorLine";
			columnsSeparatorLine.TabStop = false;
			// 
			// labelTitle
			// 
			resources.ApplyResources(labelTitle, "labelTitle");
			labelTitle.BackColor = System.Drawing.Color.Transparent;
			labelTitle.Name = "labelTitle";
			// 
			// sortChannelLabel
			// 
			resources.ApplyResources(sortChannelLabel, "sortChannelLabel");
			sortChannelLabel.BackColor = System.Drawing.Color.Transparent;
			sortChannelLabel.Name = "sortChannelLabel";
			// 
			// checkBoxIgnoreCaseComparingTextResults
			// 
			resources.ApplyResources(this.checkBoxIgnoreCaseComparingTextResults, "checkBoxIgnoreCaseComparingTextResults");
			this.checkBoxIgnoreCaseComparingTextResults.BackColor = System.Drawing.Color.Transparent;
			this.checkBoxIgnoreCaseComparingTextResults.Name = "checkBoxIgnoreCaseComparingTextResults";
			this.checkBoxIgnoreCaseComparingTextResults.UseVisualStyleBackColor = false;
			this.checkBoxIgnoreCaseComparingTextResults.CheckedChanged += new System.EventHandler(this.checkBoxIgnoreCaseComparingTextResults_CheckedChanged);
			// 
			// checkBoxReportOnlyLastRowOfGroup
			// 
			resources.ApplyResources(this.checkBoxReportOnlyLastRowOfGroup, "checkBoxReportOnlyLastRowOfGroup");
			this.checkBoxReportOnlyLastRowOfGroup.BackColor = System.Drawing.Color.Transparent;
			this.checkBoxReportOnlyLastRowOfGroup.Name = "checkBoxReportOnlyLastRowOfGroup";
			this.checkBoxReportOnlyLastRowOfGroup.UseVisualStyleBackColor = false;
			this.checkBoxReportOnlyLastRowOfGroup.CheckedChanged += new System.EventHandler(this.checkBoxReportOnlyLastRowOfGroup_CheckedChanged);
			// 
			// radioButtonSortByFormula
			// 
			resources.ApplyResources(this.radioButtonSortByFormula, "radioButtonSortByFormula");
			this.radioButtonSortByFormula.BackColor = System.Drawing.Color.Transparent;
			this.radioButtonSortByFormula.Name = "radioButtonSortByFormula";
			this.radioButtonSortByFormula.UseVisualStyleBackColor = false;
			// 
			// radioButtonSortByPeakNumber
			// 
			resources.ApplyResources(this.radioButtonSortByPeakNumber, "radioButtonSortByPeakNumber");
			this.radioButtonSortByPeakNumber.BackColor = System.Drawing.Color.Transparent;
			this.radioButtonSortByPeakNumber.Checked = true;
			this.radioButtonSortByPeakNumber.Name = "radioButtonSortByPeakNumber";
			this.radioButtonSortByPeakNumber.TabStop = true;
			this.radioButtonSortByPeakNumber.UseVisualStyleBackColor = false;
			this.radioButtonSortByPeakNumber.CheckedChanged += new System.EventHandler(this.radioButtonSortByPeakNumber_CheckedChanged);
			// 
			// formBackgroundPanel1
			// 
			this.formBackgroundPanel1.BackgroundColor = new Syncfusion.Drawing.BrushInfo(Syncfusion.Drawing.GradientStyle.BackwardDiagonal, System.Drawing.Color.WhiteSmoke, System.Drawing.Color.FromArgb(231, 243, 255));
			this.formBackgroundPanel1.Border3DStyle = System.Windows.Forms.Border3DStyle.Etched;
			this.formBackgroundPanel1.Controls.Add(this.sortChannelComboBox);
			this.formBackgroundPanel1.Controls.Add(sortChannelLabel);
			this.formBackgroundPanel1.Controls.Add(this.groupColumnByChannelRadioButton);
			this.formBackgroundPanel1.Controls.Add(this.groupColumnByReportVariableRadioButton);
			this.formBackgroundPanel1.Controls.Add(columnSortingLabel);
			this.formBackgroundPanel1.Controls.Add(rowsSeparatorLine);
			this.formBackgroundPanel1.Controls.Add(columnsSeparatorLine);
			this.formBackgroundPanel1.Controls.Add(this.formulaTextBoxSortFormula);
			this.formBackgroundPanel1.Controls.Add(this.checkBoxCm6SortOrder);
			this.formBackgroundPanel1.Controls.Add(labelTitle);
			this.formBackgroundPanel1.Controls.Add(this.checkBoxIgnoreCaseComparingTextResults);
			this.formBackgroundPanel1.Controls.Add(this.checkBoxReportOnlyLastRowOfGroup);
			this.formBackgroundPanel1.Controls.Add(this.radioButtonSortByFormula);
			this.formBackgroundPanel1.Controls.Add(this.radioButtonSortByPeakNumber);
			this.formBackgroundPanel1.Controls.Add(rowSortingLabel);
			resources.ApplyResources(this.formBackgroundPanel1, "formBackgroundPanel1");
			this.formBackgroundPanel1.Name = "formBackgroundPanel1";
			this.formBackgroundPanel1.Office2007ColorSchema = ((Syncfusion.Windows.Forms.Office2007Theme)(-1));
			// 
			// sortChannelComboBox
			// 
			this.sortChannelComboBox.BackColor = System.Drawing.Color.FromArgb(234, 242, 251);
			resources.ApplyResources(this.sortChannelComboBox, "sortChannelComboBox");
			this.sortChannelComboBox.Name = "sortChannelComboBox";
			this.sortChannelComboBox.Office2007ColorTheme = ((Syncfusion.Windows.Forms.Office2007Theme)(-1));
			this.sortChannelComboBox.Style = Syncfusion.Windows.Forms.VisualStyle.Office2007;
			this.sortChannelComboBox.TextValue = "";
			this.sortChannelComboBox.TrimLeadingWhitespace = true;
			this.sortChannelComboBox.TrimTrailingWhitespace = true;
			this.sortChannelComboBox.ValueChangeCommitted += new System.EventHandler(this.sortChannelComboBox_ValueChangeCommitted);
			// 
			// groupColumnByChannelRadioButton
			// 
			this.groupColumnByChannelRadioButton.BackColor = System.Drawing.Color.Transparent;
			resources.ApplyResources(this.groupColumnByChannelRadioButton, "groupColumnByChannelRadioButton");
			this.groupColumnByChannelRadioButton.MetroColor = System.Drawing.Color.Empty;
			this.groupColumnByChannelRadioButton.Name = "groupColumnByChannelRadioButton";
			this.groupColumnByChannelRadioButton.Office2007ColorScheme = ((Syncfusion.Windows.Forms.Office2007Theme)(-1));
			this.groupColumnByChannelRadioButton.Style = Syncfusion.Windows.Forms.Tools.RadioButtonAdvStyle.Office2007;
			this.groupColumnByChannelRadioButton.ThemesEnabled = false;
			this.groupColumnByChannelRadioButton.CheckChanged += new System.EventHandler(this.groupColumnByChannelRadioButton_CheckChanged);
			// 
			// groupColumnByReportVariableRadioButton
			// 
			this.groupColumnByReportVariableRadioButton.BackColor = System.Drawing.Color.Transparent;
			resources.ApplyResources(this.groupColumnByReportVariableRadioButton, "groupColumnByReportVariableRadioButton");
			this.groupColumnByReportVariableRadioButton.MetroColor = System.Drawing.Color.Empty;
			this.groupColumnByReportVariableRadioButton.Name = "groupColumnByReportVariableRadioButton";
			this.groupColumnByReportVariableRadioButton.Office2007ColorScheme = ((Syncfusion.Windows.Forms.Office2007Theme)(-1));
			this.groupColumnByReportVariableRadioButton.Style = Syncfusion.Windows.Forms.Tools.RadioButtonAdvStyle.Office2007;
			this.groupColumnByReportVariableRadioButton.ThemesEnabled = false;
			this.groupColumnByReportVariableRadioButton.CheckChanged += new System.EventHandler(this.groupColumnByReportVariableRadioButton_CheckChanged);
			// 
			// formulaTextBoxSortFormula
			// 
			resources.ApplyResources(this.formulaTextBoxSortFormula, "formulaTextBoxSortFormula");
			this.formulaTextBoxSortFormula.BackColor = System.Drawing.Color.FromArgb(255, 255, 255);
			this.formulaTextBoxSortFormula.Name = "formulaTextBoxSortFormula";
			this.formulaTextBoxSortFormula.OpenDialogButtonVisible = true;
			// 
			// checkBoxCm6SortOrder
			// 
			resources.ApplyResources(this.checkBoxCm6SortOrder, "checkBoxCm6SortOrder");
			this.checkBoxCm6SortOrder.BackColor = System.Drawing.Color.Transparent;
			this.checkBoxCm6SortOrder.Name = "checkBoxCm6SortOrder";
			this.checkBoxCm6SortOrder.UseVisualStyleBackColor = false;
			this.checkBoxCm6SortOrder.CheckedChanged += new System.EventHandler(this.checkBoxCm6SortOrder_CheckedChanged);
			// 
			// IntegrationReportTableGroupingOptionsDialog
			// 
			resources.ApplyResources(this, "$this");
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.Controls.Add(this.formBackgroundPanel1);
			this.Name = "IntegrationReportTableGroupingOptionsDialog";
			((System.ComponentModel.ISupportInitialize)(this.formBackgroundPanel1)).EndInit();
			this.formBackgroundPanel1.ResumeLayout(false);
			this.formBackgroundPanel1.PerformLayout();
			((System.ComponentModel.ISupportInitialize)(this.sortChannelComboBox)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.groupColumnByChannelRadioButton)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.groupColumnByReportVariableRadioButton)).EndInit();
			this.ResumeLayout(false);
		}

	}
}
