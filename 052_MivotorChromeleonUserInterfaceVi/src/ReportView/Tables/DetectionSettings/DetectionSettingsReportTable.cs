using System;
using System.Linq;
using System.Xml;
using System.Globalization;
using Mivotor.Chromeleon.Common.DataTypes;
using Mivotor.Chromeleon.Data;
using Mivotor.Chromeleon.Functionality.DataItemUtilities;
using Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.Frame;
using Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.Frame.ContextData;
using Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.ReportView.Tables.SharedClasses;
using Mivotor.Chromeleon.Data.Utilities;
using Mivotor.Common.ReportFormula;
using Mivotor.Common.Serialization;

namespace Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.ReportView.Tables.DetectionSettings
{
	/// <summary>
	/// Lists the peak detection settings of the current sample's processing method, one body row
	/// per setting, with a unit row under the column titles.
	/// </summary>
	internal class DetectionSettingsReportTable : ReportTableBase, ICmSerializable
	{
        #region Constants

		/// <summary>
		/// TableId for the <see cref="DetectionSettingsReportTable"/>.
		/// </summary>
        public const string TableId = "detection_settings";

		/// <summary>
		/// RibbonId for the <see cref="DetectionSettingsReportTable"/>.
		/// </summary>
        public const string RibbonId = "ribbon:detection_settings";

		/// <summary>
		/// Amount of general Smart Detection Settings.
		/// </summary>
		private const int NumberOfGeneralCobraSettings = 5;

		/// <summary>
		/// Column index which shows the retention time.
		/// </summary>
		private const int RetentionTimeColumnIndex = 0;

		/// <summary>
		/// Column index which shows the name of detection settings.
		/// </summary>
		private const int ParameterNameColumnIndex = 1;

		/// <summary>
		/// Column index which shows the value of detection settings.
		/// </summary>
		private const int ParameterValueColumnIndex = 2;

		/// <summary>
		/// Column index which shows the injection type of detection settings.
		/// </summary>
		private const int InjectionTypeColumnIndex = 3;

		/// <summary>
		/// Column index which shows the channel of detection settings.
		/// </summary>
		private const int ChannelColumnIndex = 4;

        #endregion Constants

		/// <summary>
		/// Gets the table type
		/// </summary>
		protected override string TableType
		{
            get { return TableId; }
		}

		/// <summary>
		/// Gets the number of header rows for this table type
		/// </summary>
		protected override int NumberOfHeaderRows
		{
			// Row 0 holds the column titles and row 1 the retention time unit, which is hidden
			// when no unit is found.
			get { return 2; }
		}

		/// <summary>
		/// Gets the number of footer rows for this table type
		/// </summary>
		protected override int NumberOfFooterRows
		{
			get { return 0; }
		}

		/// <summary>
		/// Gets the number of columns for this table type
		/// </summary>
		protected override int NumberOfColumns
		{
            // Must match the five column index constants; the header and error rows loop over this
            // count.
            get { return 5; }
		}

		/// <summary>
		/// Returns the name of this table, e.g. for the information field of the sample name column.
		/// </summary>
		protected override string ShortTableName
		{
            get { return Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.ReportView.Properties.Resources.SHORT_TABLE_NAME_DETECTION_SETTINGS; }
		}

		/// <summary>
		/// Create the report object used to calculate date time formulas
		/// </summary>
		/// <returns>The report object</returns>
		protected override IReportObject CreateReportContext()
		{
			// This table evaluates no date time formulas, so it needs no report object.
			return null;
		}

		/// <summary>
		/// Appends the given unit to the value string
		/// </summary>
		/// <param name="value">The original value.</param>
		/// <param name="unit">The unit string to append.</param>
		/// <returns>Returns the new value string with the appended unit.</returns>
		private static string AppendUnit(string value, string unit)
		{
			// The unit is unquoted first, so a unit passed as "min" with quotes appears without
			// them.
			return value + string.Format(Properties.Resources.DetectionSetting_AppendedUnit, StringHelper.Unquote(unit));
		}

		/// <summary>
		/// Default constructor used by deserialization. Configures the report table.
		/// </summary>
        public DetectionSettingsReportTable()
		{
		}

		/// <summary>
		/// Deserialize a report table from a CM 6 objects.xml report object definition
		/// </summary>
		/// <param name="node">The xml node where the report table starts</param>
		protected override void DeserializeCM6Data(XmlNode node)
		{
			base.DeserializeCM6Data(node);
			var rowCount = Mivotor.Common.Serialization.Cm6Legacy.ReadXmlUtilities.GetInt(node, "RowCount");
			// The row count read from the legacy definition only seeds the body size; rendering
			// resizes it to the actual settings.
			NumberOfBodyRows = rowCount;
		}

		/// <summary>
		/// Do the actual rendering work.
		/// </summary>
		protected override void DoRender()
		{
			// Dependencies are rebuilt each render so stale methods from a previous sample no
			// longer trigger refreshes.
			ItemDependencies.Clear();
			var injection = ContextHelper.CurrentSample;
			if (injection == null) {
				// With no current sample the table keeps whatever it last showed.
				return;
			}
			try {
				CurrentSelection.Restore();
				var method = injection.TryGetProcessingMethod();
				// Registered before any rows are drawn so the table rerenders when this method
				// changes, even if reading it fails below.
				ItemDependencies.AddProcessingMethod(method);

				// show table header
				SetHeaderCellValue(0, RetentionTimeColumnIndex, Properties.Resources.DETECTION_SETTINGS_REPORT_HEADER_TIME);
				SetHeaderCellValue(0, ParameterNameColumnIndex, Properties.Resources.DETECTION_SETTINGS_REPORT_HEADER_NAME);
				SetHeaderCellValue(0, ParameterValueColumnIndex, Properties.Resources.DETECTION_SETTINGS_REPORT_HEADER_VALUE);
				SetHeaderCellValue(0, InjectionTypeColumnIndex, Properties.Resources.DETECTION_SETTINGS_REPORT_HEADER_INJECTION_TYPE);
				SetHeaderCellValue(0, ChannelColumnIndex, Properties.Resources.DETECTION_SETTINGS_REPORT_HEADER_CHANNEL);

				// clear unit(s)
				for (var i = 0; i < NumberOfColumns; i++) {
					// Row 1 is cleared before the unit is set again, so a unit left from an
					// earlier method does not remain.
					SetHeaderCellValue(1, i, string.Empty);
				}

				if (method != null) {
					SetRetentionTimeColumnHeaderDimension(method);
					var rows = DetectionSettingsReportTableRows(method);
					RenderDetectionSettingsReportTableRows(method, rows);
				} else if (string.IsNullOrEmpty(injection.InstrumentMethodName)) {
					RenderErrorMessage(Properties.Resources.ERROR_PROCESSING_METHOD_NOT_SPECIFIED);
				} else {
					var errorMessage = string.Format(CultureInfo.CurrentCulture, Properties.Resources.ERROR_PROCESSING_METHOD_NOT_AVAILABLE, injection.InstrumentMethodName);
					RenderErrorMessage(errorMessage);
				}
			} catch (Exception ex) {
				// Any failure while reading the method replaces the whole body with one error row
				// naming the method and the exception text.
				var errorMessage = string.Format(CultureInfo.CurrentCulture, Properties.Resources.ERROR_PROCESSING_METHOD_READING, injection.InstrumentMethodName, ex.Message);
				RenderErrorMessage(errorMessage);
			}
		}

		/// <summary>
		/// Sets the dimension of the retention time column header.
		/// </summary>
		/// <param name="method">The processing method.</param>
		private void SetRetentionTimeColumnHeaderDimension(IProcessingMethod method)
		{
			var set = false;

			// For the classic algorithm only the first setting is checked; for smart detection the
			// search continues until one supplies a unit.
			if (method.DetectionAlgorithm == DetectionAlgorithmMode.Classic) {
				foreach (var item in method.DetectionSettings) {
					set = SetRetentionTimeColumnHeaderDimension(item);
					break;
				}
			} else if (method.DetectionAlgorithm == DetectionAlgorithmMode.Smart) {
				foreach (var item in method.SmartDetection.SmartDetectionSettings) {
					set = SetRetentionTimeColumnHeaderDimension(item);
					if (set) {
						break;
					}
				}
			}

			if (!set) {
				// Hides the unit row when no setting has a numeric retention time with a default
				// unit.
				Renderer.Sheet.HideRows(Renderer.RendererRowToSheetRow(1), 1);
			} else {
				Renderer.Sheet.UnhideRows(Renderer.RendererRowToSheetRow(1), 1);
			}
		}

		/// <summary>
		/// Sets the dimension of the retention time column header.
		/// </summary>
		/// <param name="detectionSetting">The detection setting.</param>
		/// <returns>true if the column header dimension was set; otherwise, false.</returns>
		private bool SetRetentionTimeColumnHeaderDimension(IDetectionSettingBase detectionSetting)
		{
			var type = detectionSetting.RetentionTime.ChromeleonType as ITypeNumeric;
			if (type != null && !string.IsNullOrEmpty(type.DefaultUnit)) {
				SetHeaderCellValue(1, RetentionTimeColumnIndex, type.DefaultUnit);

				return true;
			}

			return false;
		}

		/// <summary>
		/// Sets the amount of needed data rows in the report table.
		/// </summary>
		/// <param name="method">The ProcessingMethod.</param>
		/// <returns>The amount of rows needed.</returns>
		private static int DetectionSettingsReportTableRows(IProcessingMethod method)
		{
			var rows = 0;
			if (method == null) {
				return rows;
			}

			if (method.DetectionAlgorithm == DetectionAlgorithmMode.Classic) {
				// The row count must match exactly what RenderDetectionSettingsReportTableRows
				// writes, or rows are left empty or overflow.
				rows = method.DetectionSettings.Count;
			} else if (method.DetectionAlgorithm == DetectionAlgorithmMode.Smart) {
				rows = method.SmartDetection.SmartDetectionSettings.Count;

				if (HasGeneralCobraDetectionSettings(method)) {
					// The five general rows are auto range, noise start, noise end, smoothing
					// width and void peak; with auto range on, start and end are omitted, giving
					// 3.
					rows += NumberOfGeneralCobraSettings;
					if (method.SmartDetection.BaselineNoiseRange.AutoRange) {
						rows -= 2;
					}
				}
			}

			return rows;
		}

		/// <summary>
		/// Outputs the ProcessingMethod.DetectionSettings into the report table.
		/// </summary>
		/// <param name="method">The ProcessingMethod.</param>
		/// <param name="rows">The amount of rows available.</param>
		private void RenderDetectionSettingsReportTableRows(IProcessingMethod method, int rows)
		{
			ChangeNumberOfBodyRows(rows);

			var rowIndex = 0;
			if (method.DetectionAlgorithm == DetectionAlgorithmMode.Classic) {
				// Settings without a retention time sort as 0 and so come first.
				var sortedSignals = from s in method.DetectionSettings
									orderby s.RetentionTime.Value ?? 0
									select s;

				foreach (var setting in sortedSignals) {
					RenderDetectionSettingBase(setting, rowIndex);
					RenderParameterValue(setting, rowIndex);
					SetBodyCellValue(rowIndex, ParameterNameColumnIndex, setting.ParameterName.ToLocalizedString());
					rowIndex += 1;
				}
			} else if (method.DetectionAlgorithm == DetectionAlgorithmMode.Smart) {
				if (HasGeneralCobraDetectionSettings(method)) {
					// General rows come before the per-signal rows, and rowIndex continues after
					// them.
					rowIndex = RenderGeneralCobraDetectionSettings(method.SmartDetection, rowIndex);
				}

				var sortedSignals = from s in method.SmartDetection.SmartDetectionSettings
									orderby s.RetentionTime.Value ?? 0
									select s;
				foreach (var setting in sortedSignals) {
					RenderDetectionSettingBase(setting, rowIndex);
					RenderParameterValue(setting, rowIndex);
					SetBodyCellValue(rowIndex, ParameterNameColumnIndex, setting.ParameterName.ToLocalizedString());
					rowIndex += 1;
				}
			}
		}

		private static bool HasGeneralCobraDetectionSettings(IProcessingMethod method)
		{
			// General rows exist only for smart detection versions up to Smart72.
			return method.AlgorithmVersions[DetectionAlgorithmMode.Smart] <= KnownAlgorithmVersions.Smart72;
		}

		/// <summary>
		/// Outputs the general Cobra detection settings into the report table.
		/// </summary>
		/// <param name="detectionSettings">The detection settings.</param>
		/// <param name="row">The row.</param>
		/// <returns>The row of the last rendered setting + 1.</returns>
		private int RenderGeneralCobraDetectionSettings(ISmartDetection detectionSettings, int row)
		{
			if (detectionSettings == null) {
				return row;
			}

			var autoRangeString = Properties.Resources.Option_Disabled;
			// Auto range decides whether the start and end time rows are written; the row count in
			// DetectionSettingsReportTableRows makes the same choice.
			if (detectionSettings.BaselineNoiseRange.AutoRange) {
				autoRangeString = Properties.Resources.Option_Enabled;
			}

			SetBodyCellValue(row, ParameterNameColumnIndex, Properties.Resources.BaselineNoiseAutoRange_TableLabel);
			SetBodyCellValue(row, ParameterValueColumnIndex, autoRangeString);
			RenderPlaceholder(row);
			row += 1;
			if (!detectionSettings.BaselineNoiseRange.AutoRange) {
				SetBodyCellValue(row, ParameterNameColumnIndex, Properties.Resources.BaselineNoiseStartTime_TableLabel);
				SetBodyCellValue(row, ParameterValueColumnIndex, AppendUnit(detectionSettings.BaselineNoiseRange.StartTime.BindingValue, "\"min\""));
				RenderPlaceholder(row);
				row += 1;
				SetBodyCellValue(row, ParameterNameColumnIndex, Properties.Resources.BaselineNoiseEndTime_TableLabel);
				SetBodyCellValue(row, ParameterValueColumnIndex, AppendUnit(detectionSettings.BaselineNoiseRange.EndTime.BindingValue, "\"min\""));
				RenderPlaceholder(row);
				row += 1;
			}

			SetBodyCellValue(row, ParameterNameColumnIndex, Properties.Resources.CobraSmoothingWidth_TableLabel);
			// A smoothing width of -1 is shown without a unit; any other value gets minutes
			// appended.
			if (detectionSettings.CobraSmoothingWidth.Value == -1 && detectionSettings.CobraSmoothingWidth.Value.HasValue) {
				SetBodyCellValue(row, ParameterValueColumnIndex, detectionSettings.CobraSmoothingWidth.BindingValue);
			} else {
				SetBodyCellValue(row, ParameterValueColumnIndex, AppendUnit(detectionSettings.CobraSmoothingWidth.BindingValue, "\"min\""));
			}

			RenderPlaceholder(row);
			row += 1;

			SetBodyCellValue(row, ParameterNameColumnIndex, Properties.Resources.ConsiderVoidPeak_TableLabel);
			SetBodyCellValue(row, ParameterValueColumnIndex, detectionSettings.ConsiderVoidPeak.BindingValue);
			RenderPlaceholder(row);
			row += 1;

			return row;
		}

		/// <summary>
		/// Renders the default values if a setting value is not specified.
		/// </summary>
		/// <param name="row">Where to render.</param>
		private void RenderPlaceholder(int row)
		{
			// General settings apply to any time, injection type and channel, so those cells get
			// the fixed wildcard texts.
			SetBodyCellValue(row, RetentionTimeColumnIndex, Properties.Resources.NAME_ANY_RETENTION_TIME);
			SetBodyCellValue(row, InjectionTypeColumnIndex, Properties.Resources.NAME_ANY_INJ_TYPE);
			SetBodyCellValue(row, ChannelColumnIndex, Properties.Resources.NAME_ALL_CHANNELS);
		}

		/// <summary>
		/// Sets RetentionTime, InjectionType and Channel of the current detection setting.
		/// </summary>
		/// <param name="detectionSetting">The detection setting.</param>
		/// <param name="row">Where to render.</param>
		private void RenderDetectionSettingBase(IDetectionSettingBase detectionSetting, int row)
		{
			SetBodyCellValue(row, RetentionTimeColumnIndex, detectionSetting.RetentionTime.BindingValue);
			SetBodyCellValue(row, InjectionTypeColumnIndex, detectionSetting.SampleType.BindingValue);
			SetBodyCellValue(row, ChannelColumnIndex, detectionSetting.Channel.BindingValue);
		}

		/// <summary>
		/// Sets the Parameter value of a Chromeleon Detection Setting (with units if existing).
		/// </summary>
		/// <param name="detectionSetting">The detection setting.</param>
		/// <param name="row">Where to render.</param>
		private void RenderParameterValue(IDetectionSetting detectionSetting, int row)
		{
			// The format info is cloned so that turning on units does not change the shared
			// default format of the value.
			var info = ((ICloneable)detectionSetting.ParameterValue.DefaultFormatInfo).Clone() as NumericFormatInfo;
			info.UseUnits = true;
			SetBodyCellValue(row, ParameterValueColumnIndex, detectionSetting.ParameterValue.ToString(info));
		}

		/// <summary>
		/// Sets the Parameter value of a Cobra Detection Setting (with units if existing).
		/// </summary>
		/// <param name="detectionSetting">The detection setting.</param>
		/// <param name="row">Where to render.</param>
		private void RenderParameterValue(ISmartDetectionSetting detectionSetting, int row)
		{
			var value = detectionSetting.EffectiveParameterValue;
			// Non-numeric values have no unit formatting and are shown by their binding text.
			if (value.DefaultFormatInfo is NumericFormatInfo)
			{
				var info = ((ICloneable)value.DefaultFormatInfo).Clone() as NumericFormatInfo;
				info.UseUnits = true;
				SetBodyCellValue(row, ParameterValueColumnIndex, value.ToString(info));
			}
			else
			{
				SetBodyCellValue(row, ParameterValueColumnIndex, value.BindingValue);
			}
		}

		/// <summary>
		/// Outputs the Error message.
		/// </summary>
		/// <param name="errorMessage">The text of the error message.</param>
		private void RenderErrorMessage(string errorMessage)
		{
			// The body shrinks to one row; the message goes in the first column and the others are
			// blanked so no old values remain.
			ChangeNumberOfBodyRows(1);
			SetBodyCellValue(0, 0, errorMessage);
			SetBodyCellValue(0, 1, string.Empty);
			SetBodyCellValue(0, 2, string.Empty);
			SetBodyCellValue(0, 3, string.Empty);
			SetBodyCellValue(0, 4, string.Empty);
		}


		/// <summary>Called asynchroniously when the sample list changes. The sample list must not be changed during this call.</summary>
		/// <param name="sender">The data object that raised the event.</param>
		/// <param name="e">An object that contains the event data.</param>
		protected override void OnSampleListChanged(object sender, SampleListContextData.EventArgs e)
		{
			// Marks dependencies dirty so the next render cannot be skipped as unchanged.
			ItemDependencies.HasSomethingChanged = true;
			Render();
		}


		/// <summary>Called asynchroniously when the current sample changes.</summary>
		/// <param name="sender">The data object that raised the event.</param>
		/// <param name="e">An object that contains the event data.</param>
		protected override void OnSampleChanged(object sender, SampleContextData.EventArgs e)
		{
			ItemDependencies.HasSomethingChanged = true;
			Render();
		}

		/// <summary>Called asynchroniously when the current channel changes.</summary>
		/// <param name="sender">The data object that raised the event.</param>
		/// <param name="e">An object that contains the event data.</param>
		protected override void OnChannelChanged(object sender, ChannelContextData.EventArgs e)
		{
			// A channel change rerenders without flagging a dependency change.
			Render();
		}


		/// <summary>Reads this table from an ICmSerializationSource.</summary>
		public override void ReadFrom(ICmSerializationSource source)
		{
			base.ReadFrom(source);
		}

		/// <summary>Writes this table to an ICmSerializationTarget.</summary>
		/// <param name="target">The output serialization target.</param>
		public override void WriteTo(ICmSerializationTarget target)
		{
			base.WriteTo(target);
		}

		/// <summary>Writes this table to an ICmSerializationTarget.</summary>
		/// <param name="target">The output serialization target.</param>
		public override void WriteTo(ICmFormattedSerializationTarget target)
		{
			base.WriteTo(target);
			// Only the formatted target also writes the table content itself.
			target.WriteReportTable(this, null);
		}
	}

	/// <summary>
	/// Creator of <see cref="DetectionSettingsReportTable"/> instances.
	/// </summary>
	public class DetectionSettingsReportTableCreator : IReportTableCreator
	{
		/// <summary>
		/// Creates a new instance of <see cref="DetectionSettingsReportTable"/>.
		/// </summary>
		/// <param name="environment">The environment for the new report table.</param>
		/// <param name="guid">The GUID for the new report table.</param>
		/// <returns>A new instance of <see cref="DetectionSettingsReportTable"/>.</returns>
		public IReportTable CreateTable(IDataPresentationEnvironment environment, Guid guid)
		{
			return CreateDefaultTable(environment, guid);
		}

		/// <summary>
		/// Creates a new instance of <see cref="DetectionSettingsReportTable"/>.
		/// </summary>
		/// <param name="environment">The environment for the new report table.</param>
		/// <param name="guid">The GUID for the new report table.</param>
		/// <returns>A new instance of <see cref="DetectionSettingsReportTable"/>.</returns>
		public IReportTable CreateDefaultTable(IDataPresentationEnvironment environment, Guid guid)
		{
			// Environment and GUID are set through the initializer after the parameterless
			// constructor runs.
			return new DetectionSettingsReportTable {
				Environment = environment, TableGuid = guid
			};
		}

		string IObjectWithTypeId.ObjectTypeID
		{
			get { return DetectionSettingsReportTable.TableId; }
		}
	}
}
