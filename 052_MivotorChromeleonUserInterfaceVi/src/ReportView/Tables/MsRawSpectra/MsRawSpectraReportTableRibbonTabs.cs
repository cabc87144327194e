/*
 * Mirrors the properties of an MS raw spectra report table into ribbon controls and sends the
 * user's edits back as commands. UpdateControls reads the current properties through
 * MsRawSpectraReportTableCommands.GetProperties from ChangeCommandTarget and sets the controls. It
 * runs when a command target is assigned, when that target reports a status change, and when the
 * sample or channel context changes. The control event handlers compare the control's value with
 * the stored property before issuing a Set command. Because of that, the writes UpdateControls
 * makes itself end in the handlers without sending a command. The launcher and menu handlers open
 * the table properties dialog at a group.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using Mivotor.Chromeleon.Common.DataTypes;
using Mivotor.Chromeleon.Evaluation.ReportCategories.MassSpectrometry;
using Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.Frame.ContextData;
using Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.ReportView.RibbonControls;
using Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.ReportView.Tables.SharedClasses;
using Mivotor.Common.LogicUtil;
using Mivotor.Common.LogicUtil.Commands;
using Syncfusion.Windows.Forms.Tools;
using Syncfusion.Windows.Forms.Tools.XPMenus;

namespace Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.ReportView.Tables.MsRawSpectra
{
	public partial class MsRawSpectraReportTableRibbonTabs : ReportTableRibbon
	{
		/// <summary>
		/// Index 0 is the only separator used when formatting a range. When parsing, both are tried
		/// in this order, and a later separator that parses overrides an earlier result.
		/// </summary>
		private static readonly string[] s_RangeSeparators = new[] { "...", "-" };
		/// <summary>
		/// Created on the first assignment of ChangeCommandTarget and kept afterwards. Later
		/// assignments only swap the target inside it, so the StatusChanged subscription is made
		/// once.
		/// </summary>
		private ChangeCommandTargetLink m_CommandTarget;
		/// <summary>
		/// Raises the sample and channel change events that refresh the controls. It only follows
		/// an environment after the ChangeCommandTarget setter gives it one.
		/// </summary>
		private readonly EnvironmentEventRegistration m_EnvironmentEventRegistration;


		/// <summary>
		/// Finishes the designer layout, limits the numeric fields, hooks up the handlers the
		/// designer does not wire, and fills the spectrum selection combo box.
		/// </summary>
		public MsRawSpectraReportTableRibbonTabs()
		{
			// The relative field gets two decimals and a range of 1 to 999999. The fixed field
			// gets whole numbers from 1 to 99999999.
			InitializeComponent();
			((NumericUpDown)m_NumericUpDown_NoiseReduction_Relative.NumericUpDown).DecimalPlaces = 2;
			((NumericUpDown)m_NumericUpDown_NoiseReduction_Relative.NumericUpDown).Minimum = 1;
			((NumericUpDown)m_NumericUpDown_NoiseReduction_Relative.NumericUpDown).Maximum = 999999;
			((NumericUpDown)m_NumericUpDown_NoiseReduction_Relative.NumericUpDown).ValueChanged += OnNoiseReductionRelativeNumericUpDown_ValueChanged;
			((NumericUpDown)m_NumericUpDown_NoiseReduction_Fixed.NumericUpDown).DecimalPlaces = 0;
			((NumericUpDown)m_NumericUpDown_NoiseReduction_Fixed.NumericUpDown).Minimum = 1;
			((NumericUpDown)m_NumericUpDown_NoiseReduction_Fixed.NumericUpDown).Maximum = 99999999;
			// AutoSize is turned off so the fixed field keeps the relative field's width instead
			// of sizing itself.
			m_NumericUpDown_NoiseReduction_Fixed.AutoSize = false;
			m_NumericUpDown_NoiseReduction_Fixed.Width = m_NumericUpDown_NoiseReduction_Relative.Width;
			((NumericUpDown)m_NumericUpDown_NoiseReduction_Fixed.NumericUpDown).ValueChanged += OnNoiseReductionFixedNumericUpDown_ValueChanged;
			// The spacer label gets the numeric field's height once its automatic sizing is turned
			// off.
			LayoutBouncer.AutoSize = false;
			LayoutBouncer.Height = m_NumericUpDown_NoiseReduction_Relative.Height;
			// These subscriptions come after InitializeComponent, so the designer's initial check
			// states (None checked) never reach these handlers.
			m_CheckBoxNoiseReductionFromProcMeth.CheckedChanged += OnCheckBoxNoiseReductionFromProcMeth_CheckedChanged;
			m_RadioButton_NoiseReduction_Fixed.CheckedChanged += OnNoiseReductionType_CheckedChanged;
			m_RadioButton_NoiseReduction_None.CheckedChanged += OnNoiseReductionType_CheckedChanged;
			m_RadioButton_NoiseReduction_Relative.CheckedChanged += OnNoiseReductionType_CheckedChanged;
			// Each entry pairs a selection type with its display text. The key is what
			// UpdateControls and the selection handler compare against the stored SelectionType.
			var spectrumSelectionEntries = new List<KeyValuePair<MassSpectrumSelectionType, string>> { new KeyValuePair<MassSpectrumSelectionType, string>(MassSpectrumSelectionType.Interactive, Properties.Resources.MsRawSpectra_Ribbon_Spectrum_Selection_Interactive),
																							 new KeyValuePair<MassSpectrumSelectionType, string>(MassSpectrumSelectionType.Peak, Properties.Resources.MsRawSpectra_Ribbon_Spectrum_Selection_Peak),
																							 new KeyValuePair<MassSpectrumSelectionType, string>(MassSpectrumSelectionType.RetentionTime, Properties.Resources.MsRawSpectra_Ribbon_Spectrum_Selection_RetentionTime),
																							 new KeyValuePair<MassSpectrumSelectionType, string>(MassSpectrumSelectionType.ScanNumber, Properties.Resources.MsRawSpectra_Ribbon_Spectrum_Selection_ScanNo) };
			// Binding the list shows Value as the text, and SelectedItem comes back as the whole
			// KeyValuePair.
			m_ComboBoxSpectrumSelection.ComboBox.DataSource = spectrumSelectionEntries;
			m_ComboBoxSpectrumSelection.ComboBox.DisplayMember = "Value";
			m_ComboBoxSpectrumSelection.ComboBox.ValueMember = "Key";
			printerLayoutReportTablePropertiesMenuItem.Image = Properties.Resources.TableProperties_32x32;
			// Sample and channel changes both lead to UpdateControls, so the ribbon follows the
			// current context.
			m_EnvironmentEventRegistration = new EnvironmentEventRegistration();
			m_EnvironmentEventRegistration.OnSampleChanged += OnContext_OnSampleChanged;
			m_EnvironmentEventRegistration.OnChannelChanged += OnContext_OnChannelChanged;
		}

		/// <summary>
		/// Hands the designer-built merge container to the base ribbon for merging.
		/// </summary>
		public override RibbonPanelMergeContainer TableRibbonPanel => ribbonPanelMergeContainer;

		public override IChangeCommandTarget ChangeCommandTarget
		{
			// Null until a target has been assigned at least once.
			get => m_CommandTarget?.CommandTarget;
			// The order matters here: the link's target is set before UpdateControls, because
			// UpdateControls reads ChangeCommandTarget through the link.
			set
			{
				if (m_CommandTarget == null)
				{
					m_CommandTarget = new ChangeCommandTargetLink(value);
					m_CommandTarget.StatusChanged += OnCommandTarget_StatusChanged;
				}
				else if (value == m_CommandTarget)
				{
					return;
				}

				m_CommandTarget.CommandTarget = value;
				UpdateControls();
				InitAcceleratorKeys();
				// Points the sample and channel registration at the base's Environment.
				m_EnvironmentEventRegistration.Environment = Environment;
			}
		}

		/// <summary>
		/// Adds this tab's two-letter key tips on top of the ones the base class registers.
		/// </summary>
		protected override void InitAcceleratorKeys(SuperAccelerator accelerator)
		{
			base.InitAcceleratorKeys(accelerator);
			accelerator.SetAccelerator(TabItem, "TS");
			accelerator.SetAccelerator(m_ComboBoxSpectrumSelection, "SS");
			accelerator.SetAccelerator(m_TextBoxSpectrumSelection, "SV");
			accelerator.SetAccelerator(m_RadioButtonNoBaselineCorrection, "NB");
			accelerator.SetAccelerator(m_RadioButtonApplyBaselineCorrection, "BP");
			accelerator.SetAccelerator(m_CheckBoxNoiseReductionFromProcMeth, "NP");
			accelerator.SetAccelerator(m_RadioButton_NoiseReduction_None, "NN");
			accelerator.SetAccelerator(m_RadioButton_NoiseReduction_Fixed, "NF");
			accelerator.SetAccelerator(m_RadioButton_NoiseReduction_Relative, "NR");
			accelerator.SetAccelerator(m_NumericUpDown_NoiseReduction_Fixed, "FV");
			accelerator.SetAccelerator(m_NumericUpDown_NoiseReduction_Relative, "RV");
		}

		/// <summary>
		/// The printer layout context menu is built from the designer popup menu, whose only item
		/// is the table properties entry.
		/// </summary>
		public override BarItems PrinterLayoutContextMenuItems => popupMenuPrinterLayout.ParentBarItem.Items;


		/// <summary>
		/// Returns without touching any control when no properties are available.
		/// </summary>
		private void UpdateControls()
		{
			MsRawSpectraReportTableProperties properties = MsRawSpectraReportTableCommands.GetProperties(ChangeCommandTarget);

			if (properties == null)
				return;

			// The selection is only reassigned when the key differs. The resulting
			// SelectedIndexChanged finds the type equal, sends nothing and calls this method once
			// more. This time the keys match, so it does not loop.
			if (((KeyValuePair<MassSpectrumSelectionType, string>)(m_ComboBoxSpectrumSelection.ComboBox.SelectedItem)).Key != properties.SpectrumSelectionSettings.SelectionType)
			{
				foreach (KeyValuePair<MassSpectrumSelectionType, string> comboboxtem in m_ComboBoxSpectrumSelection.ComboBox.Items)
					if (comboboxtem.Key == properties.SpectrumSelectionSettings.SelectionType)
					{
						m_ComboBoxSpectrumSelection.ComboBox.SelectedItem = comboboxtem;
						break;
					}
			}
			// The text box is shown only for range-based selection. For example, retention times
			// 1.5 and 3 show as "1.5...3", and scan numbers 10 to 10 show as "10".
			switch (properties.SpectrumSelectionSettings.SelectionType)
			{
			case MassSpectrumSelectionType.Interactive:
				m_TextBoxSpectrumSelection.Visible = false;
				break;
			case MassSpectrumSelectionType.Peak:
				m_TextBoxSpectrumSelection.Visible = false;
				break;
			case MassSpectrumSelectionType.RetentionTime:
				m_TextBoxSpectrumSelection.Text = RangeToText(new Range<double>(properties.SpectrumSelectionSettings.RetentionTimeStart,
												 properties.SpectrumSelectionSettings.RetentionTimeEnd));
				m_TextBoxSpectrumSelection.Visible = true;
				break;
			case MassSpectrumSelectionType.ScanNumber:
				m_TextBoxSpectrumSelection.Text = RangeToText(new Range<int>(properties.SpectrumSelectionSettings.ScanNumberStart,
											  properties.SpectrumSelectionSettings.ScanNumberEnd));
				m_TextBoxSpectrumSelection.Visible = true;
				break;
			default:
				break;
			}

			// Setting Checked raises CheckedChanged on the apply button. Its handler finds the
			// value equal to the property and issues no command.
			if (properties.BaselineCorrection)
				m_RadioButtonApplyBaselineCorrection.Checked = true;
			else
				m_RadioButtonNoBaselineCorrection.Checked = true;

			// The checkbox is written only on a mismatch, so its handler does not have to run when
			// nothing changed.
			if (m_CheckBoxNoiseReductionFromProcMeth.Checked != properties.NoiseReductionFromProcessingMethod)
				m_CheckBoxNoiseReductionFromProcMeth.Checked = properties.NoiseReductionFromProcessingMethod;

			// Checking a radio button here raises OnNoiseReductionType_CheckedChanged. That
			// handler sees the mode already stored and sends nothing.
			switch (properties.NoiseReduction.Mode)
			{
			case Chromeleon.Data.MsNoiseReductionMode.None:
				m_RadioButton_NoiseReduction_None.Checked = true;
				break;
			case Chromeleon.Data.MsNoiseReductionMode.RelativeThreshold:
				m_RadioButton_NoiseReduction_Relative.Checked = true;
				break;
			case Chromeleon.Data.MsNoiseReductionMode.FixedThreshold:
				m_RadioButton_NoiseReduction_Fixed.Checked = true;
				break;
			default:
				break;
			}

			// Avoid overwriting input string while user editing.
			if (!String.Equals(m_NumericUpDown_NoiseReduction_Fixed.Text, properties.NoiseReduction.FixedThreshold.ToString(), StringComparison.OrdinalIgnoreCase))
				m_NumericUpDown_NoiseReduction_Fixed.Text = properties.NoiseReduction.FixedThreshold.ToString();

			// The relative field follows the same rule as the fixed field above: its text is only
			// replaced when it differs from the stored threshold.
			if (!String.Equals(m_NumericUpDown_NoiseReduction_Relative.Text, properties.NoiseReduction.RelativeThreshold.ToString(), StringComparison.OrdinalIgnoreCase))
				m_NumericUpDown_NoiseReduction_Relative.Text = properties.NoiseReduction.RelativeThreshold.Value.ToString();

			// With the processing method's noise reduction active, every control for the table's
			// own settings is locked. Otherwise a numeric field is only editable while its radio
			// button is checked. For example, with Relative checked the relative field is enabled
			// and the fixed field is not.
			if (properties.NoiseReductionFromProcessingMethod)
			{
				m_RadioButton_NoiseReduction_None.Enabled = false;
				m_RadioButton_NoiseReduction_Fixed.Enabled = false;
				m_RadioButton_NoiseReduction_Relative.Enabled = false;
				m_NumericUpDown_NoiseReduction_Fixed.Enabled = false;
				m_NumericUpDown_NoiseReduction_Relative.Enabled = false;
			}
			else
			{
				m_RadioButton_NoiseReduction_None.Enabled = true;
				m_RadioButton_NoiseReduction_Fixed.Enabled = true;
				m_RadioButton_NoiseReduction_Relative.Enabled = true;
				m_NumericUpDown_NoiseReduction_Fixed.Enabled = m_RadioButton_NoiseReduction_Fixed.Checked;
				m_NumericUpDown_NoiseReduction_Relative.Enabled = m_RadioButton_NoiseReduction_Relative.Checked;
			}
		}

		/// <summary>
		/// Opens the table properties dialog at the Spectrum group.
		/// </summary>
		private void OnTablePropertiesItemClick(object sender, EventArgs e)
		{
			ChangeCommandTarget.ShowTableProperties((int)MsRawSpectraReportTablePropertiesGroupType.Spectrum);
		}

		private void OnCommandTarget_StatusChanged(object sender, StatusChangedEventArgs e)
		{
			UpdateControls();
		}

		private void OnContext_OnChannelChanged(object sender, ChannelContextData.EventArgs e)
		{
			UpdateControls();
		}

		private void OnContext_OnSampleChanged(object sender, SampleContextData.EventArgs e)
		{
			UpdateControls();
		}

		private void OnSpectraOptions_LauncherClick(object sender, EventArgs e)
		{
			ChangeCommandTarget.ShowTableProperties((int)MsRawSpectraReportTablePropertiesGroupType.Spectrum);
		}

		/// <summary>
		/// Each ribbon group launcher opens the properties dialog at its own group.
		/// </summary>
		private void OnNoiseReductionOptions_LauncherClick(object sender, EventArgs e)
		{
			ChangeCommandTarget.ShowTableProperties((int)MsRawSpectraReportTablePropertiesGroupType.NoiseReduction);
		}

		private void OnToolStripBaselineCorrection_LauncherClick(object sender, EventArgs e)
		{
			ChangeCommandTarget.ShowTableProperties((int)MsRawSpectraReportTablePropertiesGroupType.BaselineCorrection);
		}		

		/// <summary>
		/// Acts only when the sender is the table properties menu item. Clicks from any other
		/// sender are ignored.
		/// </summary>
		private void OnPrinterLayoutReportTablePropertiesMenuItem_Click(object sender, EventArgs e)
		{
			if (sender == printerLayoutReportTablePropertiesMenuItem)
			{
				ChangeCommandTarget.ShowTableProperties((int)MsRawSpectraReportTablePropertiesGroupType.Spectrum);
			}
		}

		/// <summary>
		/// The new type is written into a fresh MassSpectrumSelectionSettings built from the stored
		/// one, not into the object GetProperties returned. UpdateControls always runs afterwards
		/// so the text box's visibility and text follow the new type.
		/// </summary>
		private void OnComboBoxSpectrumSelection_SelectedIndexChanged(object sender, EventArgs e)
		{
			MsRawSpectraReportTableProperties properties = MsRawSpectraReportTableCommands.GetProperties(ChangeCommandTarget);
			KeyValuePair<MassSpectrumSelectionType, string> selectedItem = (KeyValuePair<MassSpectrumSelectionType, string>)m_ComboBoxSpectrumSelection.ComboBox.SelectedItem;

			if ((properties != null) && (properties.SpectrumSelectionSettings.SelectionType != selectedItem.Key))
			{
				var originalSettings = new MassSpectrumSelectionSettings(properties.SpectrumSelectionSettings);
				originalSettings.SelectionType = selectedItem.Key;
				MsRawSpectraReportTableCommands.SetSpectrumSelectionValue(ChangeCommandTarget, new MassSpectrumSelectionSettings(originalSettings));
			}
			UpdateControls();
		}

		private void OnCheckBoxNoiseReductionFromProcMeth_CheckedChanged(object sender, EventArgs e)
		{
			MsRawSpectraReportTableProperties properties = MsRawSpectraReportTableCommands.GetProperties(ChangeCommandTarget);

			// The command is sent only on a real difference, so the checkbox write in
			// UpdateControls is not echoed back.
			if (properties.NoiseReductionFromProcessingMethod != m_CheckBoxNoiseReductionFromProcMeth.Checked)
				MsRawSpectraReportTableCommands.SetUseNoiseReductionFromProcessingMethod(ChangeCommandTarget, m_CheckBoxNoiseReductionFromProcMeth.Checked);
		}

		/// <summary>
		/// Handles all three noise reduction mode buttons. Events from a button being unchecked are
		/// ignored, and only the checked sender decides the mode, which starts as None.
		/// </summary>
		private void OnNoiseReductionType_CheckedChanged(object sender, EventArgs e)
		{
			ToolStripRadioButton rb = sender as ToolStripRadioButton;
			if ((rb != null) && (rb.Checked))
			{
				MsRawSpectraReportTableProperties properties = MsRawSpectraReportTableCommands.GetProperties(ChangeCommandTarget);
				Chromeleon.Data.MsNoiseReductionMode tempSetMode = Chromeleon.Data.MsNoiseReductionMode.None;
				if (rb == m_RadioButton_NoiseReduction_None)
					tempSetMode = Chromeleon.Data.MsNoiseReductionMode.None;
				else if (sender == m_RadioButton_NoiseReduction_Fixed)
					tempSetMode = Chromeleon.Data.MsNoiseReductionMode.FixedThreshold;
				else if (sender == m_RadioButton_NoiseReduction_Relative)
					tempSetMode = Chromeleon.Data.MsNoiseReductionMode.RelativeThreshold;

				// The mode change is made on a new NoiseReductionSettings built from the stored
				// one, and it is only sent when the mode differs.
				if (properties.NoiseReduction.Mode != tempSetMode)
				{
					var noiseReductionSettings = new NoiseReductionSettings(properties.NoiseReduction);
					noiseReductionSettings.NoiseReduction.Mode = tempSetMode;
					MsRawSpectraReportTableCommands.SetNoiseReduction(ChangeCommandTarget, noiseReductionSettings.NoiseReduction);
				}
			}
		}

		/// <summary>
		/// Nothing is sent while the stored relative threshold has no value. An epsilon comparison
		/// keeps a text refresh from UpdateControls from being sent back.
		/// </summary>
		private void OnNoiseReductionRelativeNumericUpDown_ValueChanged(object sender, EventArgs e)
		{
			MsRawSpectraReportTableProperties properties = MsRawSpectraReportTableCommands.GetProperties(ChangeCommandTarget);
			double selectedValue = (double)m_NumericUpDown_NoiseReduction_Relative.NumericUpDown.Value;
			if (properties.NoiseReduction.RelativeThreshold.Value != null)
			{
				if (!Accuracy.EpsilonEquals(properties.NoiseReduction.RelativeThreshold.Value.Value, selectedValue))
				{
					var noiseReductionSettings = new NoiseReductionSettings(properties.NoiseReduction);
					noiseReductionSettings.NoiseReduction.RelativeThreshold.Value = selectedValue;
					MsRawSpectraReportTableCommands.SetNoiseReduction(ChangeCommandTarget, noiseReductionSettings.NoiseReduction);
				}
			}
		}

		private void OnNoiseReductionFixedNumericUpDown_ValueChanged(object sender, EventArgs e)
		{
			MsRawSpectraReportTableProperties properties = MsRawSpectraReportTableCommands.GetProperties(ChangeCommandTarget);
			// The cast to int drops any fractional part of the decimal value. The field already
			// has zero decimal places.
			int selectedValue = (int)m_NumericUpDown_NoiseReduction_Fixed.NumericUpDown.Value;
			if (properties.NoiseReduction.FixedThreshold.Value != null)
			{
				if (!Accuracy.EpsilonEquals(properties.NoiseReduction.FixedThreshold.Value.Value, selectedValue))
				{
					var noiseReductionSettings = new NoiseReductionSettings(properties.NoiseReduction);
					noiseReductionSettings.NoiseReduction.FixedThreshold.Value = selectedValue;
					MsRawSpectraReportTableCommands.SetNoiseReduction(ChangeCommandTarget, noiseReductionSettings.NoiseReduction);
				}
			}
		}

		/// <summary>
		/// Parses the range text for the current selection type and updates the start and end
		/// separately. A bound that could not be parsed comes back as -1 and leaves its stored
		/// value alone. For example, retention time "2.5...4" sets 2.5 and 4, "3" sets both to 3,
		/// and "abc" changes nothing. e.Cancel is never set, so leaving the field is never blocked.
		/// </summary>
		private void OnTextBoxSpectrumSelection_Validating(object sender, CancelEventArgs e)
		{
			bool valueChanged = false;
			MsRawSpectraReportTableProperties properties = MsRawSpectraReportTableCommands.GetProperties(ChangeCommandTarget);
			var originalSettings = new MassSpectrumSelectionSettings(properties.SpectrumSelectionSettings);

			if (properties.SpectrumSelectionSettings.SelectionType == MassSpectrumSelectionType.RetentionTime)
			{
				Range<double> range = TextToRange(m_TextBoxSpectrumSelection.Text, -1.0, DoubleValueParser);
				if (!Accuracy.EpsilonEquals(originalSettings.RetentionTimeStart, range.Minimum) && !Accuracy.EpsilonEquals(range.Minimum, -1))
				{
					originalSettings.RetentionTimeStart = range.Minimum;
					valueChanged = true;
				}
				if (!Accuracy.EpsilonEquals(originalSettings.RetentionTimeEnd, range.Maximum) && !Accuracy.EpsilonEquals(range.Maximum, -1))
				{
					originalSettings.RetentionTimeEnd = range.Maximum;
					valueChanged = true;
				}
			}
			else if (properties.SpectrumSelectionSettings.SelectionType == MassSpectrumSelectionType.ScanNumber)
			{
				// Worked example: "10-20" fails to parse as a whole under "...". Under "-" it
				// splits into 10 and 20, giving the range 10..20.
				Range<int> range = TextToRange(m_TextBoxSpectrumSelection.Text, -1, IntValueParser);
				if (originalSettings.ScanNumberStart != range.Minimum && range.Minimum != -1)
				{
					originalSettings.ScanNumberStart = range.Minimum;
					valueChanged = true;
				}
				if (originalSettings.ScanNumberEnd != range.Maximum && range.Maximum != -1)
				{
					originalSettings.ScanNumberEnd = range.Maximum;
					valueChanged = true;
				}
			}			
			
			// At most one command is sent, and only if the start or end actually changed.
			if (valueChanged)
				MsRawSpectraReportTableCommands.SetSpectrumSelectionValue(ChangeCommandTarget, new MassSpectrumSelectionSettings(originalSettings));
		}

		private void OnRadioButtonApplyBaselineCorrection_CheckedChanged(object sender, EventArgs e)
		{
			// The command is only sent when the radio state differs from the stored flag.
			MsRawSpectraReportTableProperties properties = MsRawSpectraReportTableCommands.GetProperties(ChangeCommandTarget);

			if (properties.BaselineCorrection != m_RadioButtonApplyBaselineCorrection.Checked)
				MsRawSpectraReportTableCommands.SetBaselineCorrection(ChangeCommandTarget, m_RadioButtonApplyBaselineCorrection.Checked);
		}

		/// <summary>
		/// Gives a single value when the bounds are equal and "min...max" otherwise. Formatting
		/// uses ToString, so it follows the current culture.
		/// </summary>
		private string RangeToText<T>(Range<T> range) where T : struct, IComparable<T>
		{
			T max = range.Maximum;
			if (!max.Equals(range.Minimum))
				return range.Minimum.ToString() + s_RangeSeparators[0] + range.Maximum;

			return range.Minimum.ToString();
		}

		/// <summary>
		/// Starts from defaultValue for both bounds and returns that pair for null or empty text.
		/// The separators are split with empty parts removed, so "4..." or "...4" both give 4..4.
		/// </summary>
		private Range<T> TextToRange<T>(string text, T defaultValue, Func<string, T> valueParser) where T : struct, IComparable<T>
		{
			var result = new Range<T>(defaultValue, defaultValue);

			if (String.IsNullOrEmpty(text))
				return result;

			foreach (string separator in s_RangeSeparators)
			{
				string[] split = text.Split(new[] { separator },
											StringSplitOptions.RemoveEmptyEntries);
				try
				{
					// Parsing the first part sets both bounds. A failure here is ignored, because
					// another separator may still match.
					result.Maximum = valueParser(split[0]);
					result.Minimum = result.Maximum;
				}
				catch (ArgumentException)
				{
					// Parsing error: In case of range separators nothing to do here as one part may be missing.
					// In case of the last separator, try next separators.
				}

				// A second part that does not parse throws away everything and returns the default
				// pair.
				if (split.Length > 1)
				{
					try
					{
						result.Maximum = valueParser(split[1]);
					}
					catch (ArgumentException)
					{
						// Actual parsing error: Return default range.
						return new Range<T>(defaultValue, defaultValue);
					}
				}
			}

			return result;
		}

		/// <summary>
		/// Turns a failed TryParse into the ArgumentException that TextToRange catches. Parsing
		/// uses the current culture.
		/// </summary>
		private int IntValueParser(string text)
		{
			int result;

			if (!Int32.TryParse(text, out result))
				throw new ArgumentException();

			return result;
		}

		/// <summary>
		/// Same rule as IntValueParser, for retention times. It uses current-culture
		/// Double.TryParse, matching the ToString in RangeToText.
		/// </summary>
		private double DoubleValueParser(string text)
		{
			double result;

			if (!Double.TryParse(text, out result))
				throw new ArgumentException();

			return result;
		}
    }
}
