using Syncfusion.Windows.Forms.Grid;
using System;
using System.Linq;
using System.Globalization;
using Mivotor.Chromeleon.Data;
using Mivotor.Chromeleon.Data.Utilities;
using Mivotor.Chromeleon.Functionality.DataItemUtilities;
using Mivotor.Chromeleon.Common.DataTypes;
using Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.ReportView.Tables.SharedClasses;
using Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.Frame.PropertyWindow;
using Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.ReportView.Properties;
using Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.ReportView.RibbonControls;
using Mivotor.Common.Controls;
using Mivotor.Common.LogicUtil.Commands;
using Mivotor.Common.ReportFormula;
using Mivotor.Common.Serialization;
using Mivotor.Chromeleon.Help;
using Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.Frame.ContextData;


namespace Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.ReportView.Tables.MsDetectionSettings
{
    /// <summary>
    /// Provides export logic and context for a MS Detection Settings report
    /// </summary>
    public class MsDetectionSettingsReportTable : ReportTableBase
    {        
        /// <summary>
        /// Reference to the Ms Detection settings properties
        /// </summary>
        private readonly MsDetSettingsProperties m_Properties = new MsDetSettingsProperties();

        /// <summary>
        /// The identifier of this report table
        /// </summary>
        public const string TableId = "ms_detection_settings";

        /// <summary>
        /// The unique id of this report table's properties
        /// </summary>
        private const string PropertiesId = "Properties";

        /// <summary>
        /// The unique id of the ribbon for this table
        /// </summary>
        public const string RibbonId = "ribbon:" + TableId;

        /// <summary>        
        /// Cobra has 5 additional settings, if it is the first Cobra method version
        /// </summary>
        private const int NumberOfAdditionalCobraSettings = 5;

        /// <summary>
        /// Genesis has 13 settings (fixed count)
        /// </summary>
        private const int NumberOfGenesisSettings = 13;

        /// <summary>
        /// Icis has 12 settings (fixed count)
        /// </summary>
        private const int NumberOfIcisSettings = 12;

        #region Column indices for the body rows
        /// <summary>
        /// Index of the Retention Time column
        /// </summary>
        private const int RetentionTimeColumnIndex = 0;

        /// <summary>
        /// Index of the Parameter Name column
        /// </summary>
        private const int ParameterNameColumnIndex = 1;

        /// <summary>
        /// Index of the Parameter Value column
        /// </summary>
        private const int ParameterValueColumnIndex = 2;

        /// <summary>
        /// Index of the Injection Type column
        /// </summary>
        private const int InjectionTypeColumnIndex = 3;

        /// <summary>
        /// Index of the Channel column
        /// </summary>
        private const int ChannelColumnIndex = 4;
        #endregion

        /// <summary>
        /// The variable indicates whether the unit row is visible or not.
        /// </summary>
        private bool m_UnitRowVisible = false;

        /// <summary>
        /// Initializes a new instance of the MsDetectionSettingsReportTable.
        /// </summary>
        public MsDetectionSettingsReportTable()
        {            
            m_Properties.Changed += OnProperties_Changed;
        }

        /// <summary>
        /// Gets the Table Type as a <see cref="System.String"/>.
        /// </summary>
        protected override string TableType => TableId;

        /// <summary>
        /// Gets the number of header rows.
        /// </summary>
        protected override int NumberOfHeaderRows => 2;

        /// <summary>
        /// Gets the number of footer rows.
        /// </summary>
        protected override int NumberOfFooterRows => 0;

        /// <summary>
        /// Gets the number of columns.
        /// </summary>
        protected override int NumberOfColumns => 5;

        /// <summary>
        /// Gets the short table name
        /// </summary>
        protected override string ShortTableName => Resources.SHORT_TABLE_NAME_MS_DETECTION_SETTINGS;

        /// <summary>
        /// Gets the MS detection settings properties
        /// </summary>
        public MsDetSettingsProperties Properties => m_Properties;

        /// <summary>
        /// Set the Retention Time column header's dimension. If the value has unit,
        ///    the dimension is "time", otherwise the dimension is 1.
        /// </summary>
        private void SetRetentionTimeColumnHeaderDimension(IMsDetection detectionSettings)
        {
            // Once a unit has been written into the unit row, later calls keep it; the first
            // detection settings that yield a retention time unit decide the column's unit.
            // DoRender resets the flag before every render.
            if (m_UnitRowVisible)
            {
                return;
            }           

            bool ret = false;
            if (detectionSettings.Algorithm == DetectionAlgorithmMode.Classic)
            {
                foreach (IDetectionSetting detectionSetting in detectionSettings.ChromeleonClassic)
                {
                    ret = SetRetentionTimeColumnHeaderDimension(detectionSetting);
                    if (ret)
                    {
                        break;
                    }
                }
            }
            else if (detectionSettings.Algorithm == DetectionAlgorithmMode.Smart)
            {
                foreach (ISmartDetectionSetting detectionSetting in detectionSettings.Cobra.SmartDetectionSettings)
                {
                    ret = SetRetentionTimeColumnHeaderDimension(detectionSetting);
                    if (ret)
                    {
                        break;
                    }
                }
            }

            // The unit row is header row 1; it is shown only when a unit was found and hidden
            // otherwise, so a table of Genesis or Icis settings, which have no retention time
            // settings, shows no empty unit row.
            if (ret)
            {
                // Unhide the unit row
                Renderer.Sheet.UnhideRows((int)Renderer.RendererRowToSheetRow(1), (int)1);
                m_UnitRowVisible = true;
            }
            else
            {
                // Hide the unit row
                Renderer.Sheet.HideRows((int)Renderer.RendererRowToSheetRow(1), 1);
                m_UnitRowVisible = false;
            }
        }

        /// <summary>
        /// Set the value of retention time column header
        /// </summary>
        /// <param name="detectionSetting">The detection setting</param>
        private bool SetRetentionTimeColumnHeaderDimension(IDetectionSettingBase detectionSetting)
        {
            // Only numeric retention time types carry a default unit; any other type, or an empty
            // unit, leaves the header cell unchanged and returns false.
            ITypeNumeric numericTypeValue = (detectionSetting.RetentionTime.ChromeleonType as ITypeNumeric);
            if (numericTypeValue != null && string.IsNullOrEmpty(numericTypeValue.DefaultUnit) == false)
            {
                SetHeaderCellValue(1, RetentionTimeColumnIndex, numericTypeValue.DefaultUnit);
                return true; // Use the first available unit of retention time column as the column unit           
            }
            return false;
        }

        /// <summary>
        /// Get the detection settings report table rows count.
        /// </summary>
        /// <param name="processingMethod">The processing method.</param>
        /// <param name="detectionSettings">The detection setting.</param>
        /// <returns>The number of detection setting report table rows count.</returns>
        private static int GetDetectionSettingsReportTableRowsCount(IProcessingMethod processingMethod,
            IMsDetection detectionSettings)
        {
            int tableRowsCount = 0;
            // A null detection contributes no rows, in step with the render methods, which write
            // nothing for null settings.
            if (detectionSettings == null)
            {
                return tableRowsCount;
            }

            if (detectionSettings.Algorithm == DetectionAlgorithmMode.Classic)
            {
                tableRowsCount = detectionSettings.ChromeleonClassic.Count;
            }
            else if (detectionSettings.Algorithm == DetectionAlgorithmMode.Smart)
            {
                tableRowsCount = detectionSettings.Cobra.SmartDetectionSettings.Count;
                // If the detection algorithm is Cobra and its method version is V7.2, Mivotor.Cobra.DetectionMethod.CobraDetectionMethod exists.
                if (HasGeneralCobraDetectionSettings(processingMethod))
                {
                    // These rows come from RenderFixedCobraDetectionSettings, which runs under the
                    // same HasGeneralCobraDetectionSettings test, so count and rendering stay in
                    // step.
                    tableRowsCount += NumberOfAdditionalCobraSettings;
                    if (detectionSettings.Cobra.BaselineNoiseRange.AutoRange)
                    {
                        // The fixed Cobra block always writes auto range, smoothing width and void
                        // peak, and writes baseline start and end time only when AutoRange is off.
                        // Example: 5 becomes 3 with AutoRange, which must match what
                        // RenderFixedCobraDetectionSettings writes.
                        tableRowsCount -= 2; // baseline start/end time are excluded for AutoRange
                    }
                }
            }
            else if (detectionSettings.Algorithm == DetectionAlgorithmMode.Genesis)
            {
                // Genesis and Icis have fixed parameter sets, so these counts must match the
                // number of rows written by RenderGenesisDetectionSettings and
                // RenderIcisDetectionSettings.
                tableRowsCount = NumberOfGenesisSettings;
            }
            else if (detectionSettings.Algorithm == DetectionAlgorithmMode.ICIS)
            {
                tableRowsCount = NumberOfIcisSettings;
            }
            return tableRowsCount;
        }

        /// <summary>Appends the unit of the parameter value.</summary>
        /// <param name="value">The value to append to.</param>
        /// <param name="unit">The unit to append.</param>
        /// <returns>The new string.</returns>
        private static string AppendUnit(string value, string unit)
        {
            // The unit is passed quoted, as in "\"s\"", and is unquoted before being put into the
            // localized format.
            return value + string.Format(Resources.DetectionSetting_AppendedUnit, StringHelper.Unquote(unit));
        }   
      
        /// <summary>
        /// Checks if the Processing method has Cobra settings which are not embedded in
        /// a detection setting but are still present in the formerly known processing method.
        /// </summary>        
        /// <param name="method">The current processing method.</param>
        /// <returns>true if there are general Cobra settings, false otherwise</returns>
        private static bool HasGeneralCobraDetectionSettings(IProcessingMethod method)
        {
            /* The processing method contains general Cobra settings up to
               version 7.2. */
            return method.AlgorithmVersions[DetectionAlgorithmMode.Smart] <=
                KnownAlgorithmVersions.Smart72;
        }

        /// <summary>
        /// Render the detection settings report table.
        /// </summary>
        protected override void DoRender()
        {
            // The unit row state must start fresh on each render so that
            // SetRetentionTimeColumnHeaderDimension can show or hide it for the current settings.
            m_UnitRowVisible = false;

            // Clear item dependencies
            ItemDependencies.Clear();

            // Get the current sample of context data of this report table.
            // Check if the injection is not null or data system file.
            IInjection currentSample = ContextHelper.CurrentSample;
            if (currentSample == null)
            {
                return;
            }

            try
            {
                // Selection is restored before the table content is rebuilt.
                CurrentSelection.Restore();
                var processingMethod = currentSample.TryGetProcessingMethod();     
                // The dependency is registered even when the method is null, so a change to the
                // method triggers a new render.
                ItemDependencies.AddProcessingMethod(processingMethod);
                // Fill in the header rows.
                RenderHeader();

                if (processingMethod != null)
                {
                    // Fill in the body rows.
                    RenderBody(processingMethod);
                }
                else if (string.IsNullOrEmpty(currentSample.InstrumentMethodName))
                {
                    RenderErrorMessage(Resources.ERROR_PROCESSING_METHOD_NOT_SPECIFIED);
                }
                else
                {
                    string errorMessage = string.Format(
                        CultureInfo.CurrentCulture, Resources.ERROR_PROCESSING_METHOD_NOT_AVAILABLE,
                        currentSample.InstrumentMethodName);
                    RenderErrorMessage(errorMessage);
                }
            }
            catch (Exception exception)
            {
                // Any failure while reading or rendering is reported in the table, with the method
                // name and the exception message, in place of the body.
                string errorMessage = string.Format(
                    CultureInfo.CurrentCulture, Resources.ERROR_PROCESSING_METHOD_READING,
                    currentSample.InstrumentMethodName, exception.Message);
                RenderErrorMessage(errorMessage);
            }
        }

        /// <summary>
        /// Render the shown settings of this report
        /// </summary>                       
        /// <remarks>All sources are ordered by the order of RT</remarks>
        private void RenderBody(IProcessingMethod processingMethod)
        {
            // ShownSource is matched ignoring case; any value other than the three keywords is
            // taken as a component name, and ShownTrace then picks the trace.
            if (string.Equals(Properties.ShownSource, "AllSettings", StringComparison.InvariantCultureIgnoreCase))
            {
                RenderAllSettings(processingMethod);
            }
            else if (string.Equals(Properties.ShownSource, "GeneralSettings", StringComparison.InvariantCultureIgnoreCase))
            {
                RenderGeneralSettings(processingMethod);
            }
            else if (string.Equals(Properties.ShownSource, "Current Component", StringComparison.InvariantCultureIgnoreCase))
            {
                RenderSettingsOfCurrentComponentOrGeneral();
            }
            else
            {
                // Nothing is rendered when the named component is not found or has no mass trace
                // extraction settings.
                RenderSettingsOfComponentOrGeneral(Properties.ShownSource, Properties.ShownTrace);
            } 
        }

        /// <summary>
        /// Render the shown settings of Component or General
        /// </summary>
        /// <param name="componentName">Component name </param>                       
        /// <param name="traceName">Trace name</param>
        private void RenderSettingsOfComponentOrGeneral(string componentName, string traceName)
        {
            if (ContextHelper == null || ContextHelper.CurrentChromatogram == null ||
                ContextHelper.CurrentChromatogram.ProcessingMethod == null)
            {
                return;
            }

            IComponentList components = ContextHelper.CurrentChromatogram.ProcessingMethod.Components;
            IComponent component = null;
            foreach (IComponent currentComponent in components)
            {
                // The first component whose name matches ignoring case is used.
                if (string.Equals(currentComponent.Name, componentName, StringComparison.InvariantCultureIgnoreCase))
                {
                    component = currentComponent;
                    break;
                }
            }

            if (component != null)
            {
                if (component.MassTraceExtractionSettings != null)
                {                  
                    PrepareBodyForComponentRendering(component, traceName, true);
                    //Display the settings of component
                    int rows = RenderSettingsOfComponent(component, traceName, 0, true);
                    // When the component has no trace with non-default detection that matches the
                    // trace filter, the general settings are shown instead.
                    if (rows == 0)
                    {
                        IInjection injection = ContextHelper.CurrentSample;
                        if (injection != null)
                        {
                            RenderGeneralSettings(injection.TryGetProcessingMethod());
                        }                        
                    }
                }
            }
        }

        /// <summary>
        /// Prepare body fo component rendering
        /// </summary>
        /// <param name="component">The current ms component</param>
        /// <param name="trace">The trace name</param>
        /// <param name="filterDefaults">Hide settings with default detection. filter only</param>
        private void PrepareBodyForComponentRendering(IComponent component, string trace,
            bool filterDefaults)
        {
            int rows = 0;
            int confTraceNumber = 1;

            if (component.MassTraceExtractionSettings.QuanPeak != null)
            {
                if (!component.MassTraceExtractionSettings.QuanPeak.UseDefaultDetection || !filterDefaults)
                {
                    if (string.Equals(trace, "AllTraces", StringComparison.InvariantCultureIgnoreCase) ||
                        string.Equals(trace, "Quan", StringComparison.InvariantCultureIgnoreCase))
                    {
                        rows += NumberOfHeaderRows; // Rows for export of Quan settings

                        rows += GetDetectionSettingsReportTableRowsCount(component.GetProcessingMethod(),
                            component.MassTraceExtractionSettings.QuanPeak.Detection);
                    }
                }
            }

            foreach (IMassTraceSettings massTraceSettings in component.MassTraceExtractionSettings.MassTraceSettingsList)
            {
                // The quantification trace is skipped here because it has already been counted
                // above; confirmation traces are numbered from 1 in list order.
                if (massTraceSettings != component.MassTraceExtractionSettings.QuanPeak)
                {
                    // sometimes MassTraceExtractionSettings.MassTraceSettingsList contains null items
                    if (massTraceSettings != null)
                    {
                        if (!massTraceSettings.UseDefaultDetection || !filterDefaults)
                        {
                            if (string.Equals(trace, "AllTraces", StringComparison.InvariantCultureIgnoreCase) ||
                                string.Equals(trace,
                                    confTraceNumber.ToString(CultureInfo.InvariantCulture), StringComparison.InvariantCultureIgnoreCase))
                            {
                                rows += NumberOfHeaderRows; // Rows for export of Conf settings

                                rows += GetDetectionSettingsReportTableRowsCount(component.GetProcessingMethod(),
                                    massTraceSettings.Detection);
                            }
                        }
                    }

                    // The number advances for every non-quan entry, including null ones, so it
                    // must advance the same way as traceNumber in RenderSettingsOfComponent for
                    // the trace filter to select the same trace.
                    confTraceNumber++;
                }
            }          

            // The Prepare count sums a header-row allowance per rendered trace
            // (NumberOfHeaderRows) plus its settings, while RenderSettingsOfComponent writes one
            // headline per trace and a blank line before every trace but the first. Example: two
            // traces of 3 settings give 2+3+2+3 = 10 counted against 1+3+1+1+3 = 9 written, so the
            // body is sized rows - 1.
            ChangeNumberOfBodyRows(rows - 1);
        }

        /// <summary>
        /// Renders the given component
        /// <see cref="IComponent"/>
        /// </summary>                
        /// <param name="component"><see cref="IComponent"/></param>
        /// <param name="trace">The trace name</param>
        /// <param name="startRow">The number of rows rendered before</param>
        /// <param name="filterDefaults">Hide settings with default detection. filter only</param>
        /// <returns>The number of rows rendered</returns>
        private int RenderSettingsOfComponent(IComponent component, string trace, int startRow,
            bool filterDefaults)
        {
            int rows = startRow;
            if (component != null && component.MassTraceExtractionSettings != null)
            {             
                if (component.MassTraceExtractionSettings.QuanPeak != null)
                {
                    if (!component.MassTraceExtractionSettings.QuanPeak.UseDefaultDetection || !filterDefaults)
                    {
                        if (string.Equals(trace, "AllTraces", StringComparison.InvariantCultureIgnoreCase) ||
                            string.Equals(trace, "Quan", StringComparison.InvariantCultureIgnoreCase))
                        {
                            // A blank line separates this block from any rows already rendered;
                            // the first block in the body gets none.
                            if (rows != 0)
                            {
                                RenderBlankLine(rows);
                                rows++;
                            }

                            //Add headline
                            RenderHeaderLine(rows, string.Format(Resources.MsDetSettings_HeaderRow,
                                component.Name.Value, Resources.MsDetSettings_QuantificationTraceSettings));
                            rows++;
                            IMassTraceSettings massTraceSettings = component.MassTraceExtractionSettings.QuanPeak;
                            // Called per trace, but it takes effect only until a unit has been
                            // found.
                            SetRetentionTimeColumnHeaderDimension(massTraceSettings.Detection);

                            rows = RenderDetectionSettingsReportTableRows(component.GetProcessingMethod(),
                                CreateChromatogramReference(component, massTraceSettings), massTraceSettings.Detection, rows);
                        }
                    }
                }

                int traceNumber = 1;
                foreach (IMassTraceSettings massTraceSettings in component.MassTraceExtractionSettings.MassTraceSettingsList)
                {
                    if (massTraceSettings != component.MassTraceExtractionSettings.QuanPeak)
                    {
                        // sometimes MassTraceExtractionSettings.MassTraceSettingsList contains null items
                        if (massTraceSettings != null)
                        {
                            if (!massTraceSettings.UseDefaultDetection || !filterDefaults)
                            {
                                if (string.Equals(trace, "AllTraces", StringComparison.InvariantCultureIgnoreCase) ||
                                    string.Equals(trace,
                                        traceNumber.ToString(CultureInfo.InvariantCulture), StringComparison.InvariantCultureIgnoreCase))
                                {
                                    if (rows != 0)
                                    {
                                        // Render blank line between components
                                        RenderBlankLine(rows);
                                        rows++;
                                    }

                                    //Add headline
                                    RenderHeaderLine(rows, string.Format(Resources.MsDetSettings_HeaderRow,
                                        component.Name.Value, string.Format(Resources.MsDetSettings_ConfirmationTraceSettings, traceNumber)));
                                    rows++;
                                    SetRetentionTimeColumnHeaderDimension(massTraceSettings.Detection);
                                    rows = RenderDetectionSettingsReportTableRows(component.GetProcessingMethod(),
                                        CreateChromatogramReference(component, massTraceSettings),
                                        massTraceSettings.Detection, rows);
                                }
                            }
                        }

                        // Advanced for null entries too, keeping trace numbers equal to the ones
                        // counted in PrepareBodyForComponentRendering.
                        traceNumber++;
                    }                    
                }
            }

            return rows;
        }

        /// <summary>
        /// Creates a chromatogram reference for <paramref name="component"/> and <paramref name="settings"/>
        /// </summary>
        /// <param name="component">The component</param>
        /// <param name="settings">The trace settings</param>
        /// <returns>The chromatogram reference</returns>
        private ChromatogramReference CreateChromatogramReference(IComponent component, IMassTraceSettings settings)
        {
            var chromatogramTraces = ComponentTraces.CreateComponentMassTraces(component);
            // The channel is null when no component trace has the settings' Id.
            var channel = chromatogramTraces.Channels.FirstOrDefault(c => c.TraceId == settings.Id);

            var sample = ContextHelper.CurrentSample;
            return new ChromatogramReference(sample, channel);
        }

        /// <summary>
        /// Render the shown settings of Component or General
        /// </summary>                                    
        private void RenderSettingsOfCurrentComponentOrGeneral()
        {
            IComponent component = ContextHelper.CurrentComponent;            
            if (component != null && component.MassTraceExtractionSettings != null)
            {               
                // With "AllTraces" and filtering of defaults, only traces whose detection differs
                // from the default are listed.
                PrepareBodyForComponentRendering(component, "AllTraces", true);
                int rows = RenderSettingsOfComponent(component, "AllTraces", 0, true);
                if (rows == 0)
                {
                    IInjection injection = ContextHelper.CurrentSample;
                    if (injection != null)
                    {
                        RenderGeneralSettings(injection.TryGetProcessingMethod());
                    }                   
                }
            }
        }

        /// <summary>
        /// Render the general settings of MS. 
        /// </summary>
        private void RenderGeneralSettings(IProcessingMethod processingMethod)
        {
            // Change the row dimension.
            SetRetentionTimeColumnHeaderDimension(processingMethod.MsDetection);

            int rows = GetDetectionSettingsReportTableRowsCount(processingMethod, processingMethod.MsDetection);
            // General settings have no headline, so the body size is just the settings count.
            ChangeNumberOfBodyRows(rows);

            RenderDetectionSettingsReportTableRows(processingMethod, ChromatogramReference.CreateCurrent(ContextHelper),
                processingMethod.MsDetection, 0);
        }

        /// <summary>
        /// Render all settings of MS plus general
        /// </summary>                       
        private void RenderAllSettings(IProcessingMethod processingMethod)
        {
            if (ContextHelper == null || ContextHelper.CurrentChromatogram == null ||
                ContextHelper.CurrentChromatogram.ProcessingMethod == null)
            {
                return;
            }

            IComponentList components = ContextHelper.CurrentChromatogram.ProcessingMethod.Components;

            int rows = 0;
            int currentRow = 0;
            rows = GetDetectionSettingsReportTableRowsCount(processingMethod, processingMethod.MsDetection);

            // For the general header line.
            rows++;
            foreach (IComponent component in components)
            {
                // A null component ends the counting of all remaining components, not just this
                // one.
                if (component == null)
                {
                    break;
                }

                var massTraceSettingslist = component.MassTraceExtractionSettings.MassTraceSettingsList;
                foreach (IMassTraceSettings massTraceSettings in massTraceSettingslist)
                {
                    // sometimes MassTraceExtractionSettings.MassTraceSettingsList contains null items
                    if (massTraceSettings == null)
                    {
                        continue;
                    }

                    // Every non-null trace is counted with NumberOfHeaderRows (2) rows, covering
                    // the blank line and headline that RenderSettingsOfComponent writes, since
                    // defaults are not filtered here. The quan trace counts here as a list entry.
                    rows += NumberOfHeaderRows;
                    rows += GetDetectionSettingsReportTableRowsCount(processingMethod, massTraceSettings.Detection);
                }
            }

            // The message is written, but rendering continues below.
            if (rows > Renderer.MaximumRow - NumberOfHeaderRows)
            {
                RenderErrorMessage(Resources.MsDetectionSettings_ErrorMessage_TooManyRows);
            }

            //Reserve blank lines for text rows
            ChangeNumberOfBodyRows(rows);

            // Set the unit of the retention time column.
            SetRetentionTimeColumnHeaderDimension(processingMethod.MsDetection);

            //Add general headline
            RenderHeaderLine(currentRow, Resources.MsDetectionSettings_GeneralSettings_Caption);
            currentRow++;
            // First, render the general settings of Ms detection.
            currentRow = RenderDetectionSettingsReportTableRows(processingMethod,
                ChromatogramReference.CreateCurrent(ContextHelper), processingMethod.MsDetection, currentRow);

            foreach (IComponent component in components)
            {
                // filterDefaults is false, so every trace is listed, including those using default
                // detection.
                currentRow = RenderSettingsOfComponent(component, "AllTraces", currentRow, false);
            }
        }

        /// <summary>
        /// Renders a blank line in the body of the report table.
        /// </summary>
        /// <param name="row">The number of row to be rendered a blank line for. Takes into account the header rows.</param>
        private void RenderBlankLine(int row)
        {
            // Body row indices exclude the header rows, so NumberOfHeaderRows is added to address
            // the sheet row.
            CellRange range = new CellRange(0, row + NumberOfHeaderRows, NumberOfColumns - 1,
                    row + NumberOfHeaderRows);
            Renderer.ClearRange(range, ClearOption.Value);
        }

        /// <summary>
        /// Renders a headline in the bold font.
        /// </summary>
        /// <param name="row">The number of row to be rendered a blank line for. Takes into account the header rows.</param>
        /// <param name="header">Headline text</param>
        private void RenderHeaderLine(int row, string header)
        {
            //Clear past render
            CellRange range = new CellRange(0, row + NumberOfHeaderRows, NumberOfColumns - 1,
                    row + NumberOfHeaderRows);
            Renderer.ClearRange(range, ClearOption.Value);

            SetBodyCellValue(row, 0, header);
        }

        /// <summary>
        /// Renders the first 2 header rows, which including the names and units of the columns.
        /// </summary>
        private void RenderHeader()
        {
            // TIME
            SetHeaderCellValue(0, RetentionTimeColumnIndex, Resources.MS_DETECTION_SETTINGS_REPORT_HEADER_TIME);
            // NAME
            SetHeaderCellValue(0, ParameterNameColumnIndex, Resources.MS_DETECTION_SETTINGS_REPORT_HEADER_NAME);
            // VALUE
            SetHeaderCellValue(0, ParameterValueColumnIndex, Resources.MS_DETECTION_SETTINGS_REPORT_HEADER_VALUE);
            // INJ. TYPE
            SetHeaderCellValue(0, InjectionTypeColumnIndex, Resources.MS_DETECTION_SETTINGS_REPORT_HEADER_INJECTION_TYPE);
            // CHANNEL
            SetHeaderCellValue(0, ChannelColumnIndex, Resources.MS_DETECTION_SETTINGS_REPORT_HEADER_CHANNEL);

            // The unit row is cleared on each render; SetRetentionTimeColumnHeaderDimension may
            // fill the retention time cell afterwards.
            for (int i = 0; i < NumberOfColumns; i++)
            {
                // there is no units for these headers
                SetHeaderCellValue(1, i, string.Empty);
            }
        }


        /// <summary>
        /// Render detection settings report table
        /// </summary>        
        /// <param name="processingMethod">The processing method</param>
        /// <param name="chromatogramReference">A supplier of the current channel and sample</param>
        /// <param name="detectionSettings">The detection settings</param>
        /// <param name="startRow">The number of rows rendered before</param>
        /// <returns>The count of rendered rows</returns>
        private int RenderDetectionSettingsReportTableRows(IProcessingMethod processingMethod,
            ChromatogramReference chromatogramReference, IMsDetection detectionSettings, int startRow)
        {
            int curRow = startRow;
            if (detectionSettings.Algorithm == DetectionAlgorithmMode.Classic)
            {
                // Settings with no retention time sort as 0.0, so they come first.
                var orderedItems = detectionSettings.ChromeleonClassic.OrderBy(s => s.RetentionTime.Value ?? 0.0);
                // Render chromeleon classic settings
                foreach (IDetectionSetting setting in orderedItems)
                {
                    RenderDetectionSettingBase(setting, curRow);
                    RenderParameterValue(setting, curRow);
                    SetBodyCellValue(curRow, ParameterNameColumnIndex, setting.ParameterName.ToLocalizedString());

                    curRow = curRow + 1;
                }
            }
            else if (detectionSettings.Algorithm == DetectionAlgorithmMode.Smart)
            {
                var orderedItems = detectionSettings.Cobra.SmartDetectionSettings.OrderBy(s => s.RetentionTime.Value ?? 0.0);
                /* Render the Cobra detection settings, if it is Cobra V7.2 (V1) detection method */
                if (HasGeneralCobraDetectionSettings(processingMethod))
                {
                    // For methods at or below Smart72 the fixed Cobra rows come before the smart
                    // detection rows.
                    curRow = RenderFixedCobraDetectionSettings(chromatogramReference, detectionSettings, curRow);
                }
                // Render Smart Detection settings
                foreach (ISmartDetectionSetting setting in orderedItems)
                {
                    RenderDetectionSettingBase(setting, curRow);
                    RenderParameterValue(setting, curRow);
                    SetBodyCellValue(curRow, ParameterNameColumnIndex, setting.ParameterName.ToLocalizedString());

                    curRow = curRow + 1;
                }
            }
            else if (detectionSettings.Algorithm == DetectionAlgorithmMode.ICIS)
            {
                // Render Icis detection settings
                curRow = RenderIcisDetectionSettings(detectionSettings, startRow);
            }
            else if (detectionSettings.Algorithm == DetectionAlgorithmMode.Genesis)
            {
                // Render Genesis detection settings
                curRow = RenderGenesisDetectionSettings(detectionSettings, startRow);
            }

            return curRow;
        }

        /// <summary>
        /// Render Genesis detection parameters
        /// </summary>
        /// <param name="detectionSettings">The detection settings</param>
        /// <param name="startRow">The number of rows rendered before</param>
        /// <returns>The count of rendered rows</returns>
        private int RenderGenesisDetectionSettings(IMsDetection detectionSettings, int startRow)
        {
            if (detectionSettings == null)
            {
                return startRow;
            }

            int curRow = startRow;

            // Baseline Noise Rejection Factor
            SetBodyCellValue(curRow, 1, Resources.BaselineNoiseRejFactor_TableLabel);
            SetBodyCellValue(curRow, 2, detectionSettings.Genesis.BaselineNoiseRejectionFactor.BindingValue);
            RenderPlaceholder(curRow);
            curRow = curRow + 1;

            // Baseline Noise Tolerance            
            SetBodyCellValue(curRow, 1, Resources.BaselineNoiseTolerance_TableLabel);
            SetBodyCellValue(curRow, 2, detectionSettings.Genesis.BaselineNoiseTolerance.BindingValue);
            RenderPlaceholder(curRow);
            curRow = curRow + 1;

            // Calculate Noise As
            SetBodyCellValue(curRow, 1, Resources.CalculateNoiseAs_TableLabel);
            if (detectionSettings.Genesis.CalculateNoiseAsRms)
            {
                SetBodyCellValue(curRow, 2, Resources.CalculateNoiseAs_RmsValue);
            }
            else
            {
                SetBodyCellValue(curRow, 2, Resources.CalculateNosieAs_PeakToPeakValue);
            }
            RenderPlaceholder(curRow);
            curRow = curRow + 1;

            // Constrain Peak Width
            SetBodyCellValue(curRow, 1, Resources.ConstrainPeakWidth_TableLabel);
            if (detectionSettings.Genesis.ConstrainPeak)
            {
                SetBodyCellValue(curRow, 2, Resources.Option_Enabled);
            }
            else
            {
                SetBodyCellValue(curRow, 2, Resources.Option_Disabled);
            }
            RenderPlaceholder(curRow);
            curRow = curRow + 1;

            // Enable Valley Detection
            SetBodyCellValue(curRow, 1, Resources.EnableValleyDetection_TableLabel);
            if (detectionSettings.Genesis.ValleyDetection)
            {
                SetBodyCellValue(curRow, 2, Resources.Option_Enabled);
            }
            else
            {
                SetBodyCellValue(curRow, 2, Resources.Option_Disabled);
            }
            RenderPlaceholder(curRow);
            curRow = curRow + 1;

            // Expected Width
            SetBodyCellValue(curRow, 1, Resources.ExpectedWidth_TableLabel);
            SetBodyCellValue(curRow, 2, AppendUnit(detectionSettings.Genesis.ExpectedPeakWidth.BindingValue, "\"s\""));
            RenderPlaceholder(curRow);
            curRow = curRow + 1;

            // Minimum Scans In Baseline
            SetBodyCellValue(curRow, 1, Resources.MinimumScansInBaseline_TableLabel);
            SetBodyCellValue(curRow, 2, detectionSettings.Genesis.MinScansInBaseline.BindingValue);
            RenderPlaceholder(curRow);
            curRow = curRow + 1;

            // Peak Height (%)
            SetBodyCellValue(curRow, 1, Resources.PeakHeight_TableLabel);
            SetBodyCellValue(curRow, 2, AppendUnit(detectionSettings.Genesis.PeakHeight.BindingValue, "\"%\""));
            RenderPlaceholder(curRow);
            curRow = curRow + 1;

            // Peak S/N Cutoff
            SetBodyCellValue(curRow, 1, Resources.PeakSNCutoff_TableLabel);
            SetBodyCellValue(curRow, 2, detectionSettings.Genesis.PeakSignalToNoiseRatioCutoff.BindingValue);
            RenderPlaceholder(curRow);
            curRow = curRow + 1;

            // Rise Percentage
            SetBodyCellValue(curRow, 1, Resources.RisePercentage_TableLabel);
            SetBodyCellValue(curRow, 2, detectionSettings.Genesis.RisePercent.BindingValue);
            RenderPlaceholder(curRow);
            curRow = curRow + 1;

            // S/N Threshold            
            SetBodyCellValue(curRow, 1, Resources.SNThreshold_TableLabel);
            SetBodyCellValue(curRow, 2, detectionSettings.Genesis.SignalToNoiseThreshold.BindingValue);
            RenderPlaceholder(curRow);
            curRow = curRow + 1;

            // Tailing Factor            
            SetBodyCellValue(curRow, 1, Resources.TailingFactor_TableLabel);
            SetBodyCellValue(curRow, 2, detectionSettings.Genesis.TailingFactor.BindingValue);
            RenderPlaceholder(curRow);
            curRow = curRow + 1;

            // Valley Depth
            SetBodyCellValue(curRow, 1, Resources.ValleyDepth_TableLabel);
            SetBodyCellValue(curRow, 2, detectionSettings.Genesis.ValleyDepth.BindingValue);
            RenderPlaceholder(curRow);
            curRow = curRow + 1;

            return curRow;
        }

        /// <summary>
        /// Render Icis detection parameters
        /// </summary>
        /// <param name="detectionSettings">The detection settings</param>
        /// <param name="startRow">The number of rows rendered before</param>
        /// <returns>The count of rendered rows</returns>
        private int RenderIcisDetectionSettings(IMsDetection detectionSettings, int startRow)
        {
            if (detectionSettings == null)
            {
                return startRow;
            }

            int curRow = startRow;

            // Area Noise Factor
            SetBodyCellValue(curRow, 1, Resources.AreaNoiseFactor_TableLabel);
            SetBodyCellValue(curRow, 2, detectionSettings.Icis.AreaNoiseFactor.BindingValue);
            RenderPlaceholder(curRow);
            curRow = curRow + 1;

            // Area Scan Window            
            SetBodyCellValue(curRow, 1, Resources.AreaScanWindow_TableLabel);
            SetBodyCellValue(curRow, 2, detectionSettings.Icis.AreaScanWindow.BindingValue);
            RenderPlaceholder(curRow);
            curRow = curRow + 1;

            // Area Tail Extension            
            SetBodyCellValue(curRow, 1, Resources.AreaTailExtension_TableLabel);
            SetBodyCellValue(curRow, 2, detectionSettings.Icis.AreaTailExtension.BindingValue);
            RenderPlaceholder(curRow);
            curRow = curRow + 1;

            // Baseline Window            
            SetBodyCellValue(curRow, 1, Resources.BaselineWindow_TableLabel);
            SetBodyCellValue(curRow, 2, detectionSettings.Icis.BaselineWindow.BindingValue);
            RenderPlaceholder(curRow);
            curRow = curRow + 1;

            // Constrain Peak Width            
            SetBodyCellValue(curRow, 1, Resources.ConstrainPeakWidth_TableLabel);
            if (detectionSettings.Icis.ConstrainPeakWidth)
            {
                SetBodyCellValue(curRow, 2, Resources.Option_Enabled);
            }
            else
            {
                SetBodyCellValue(curRow, 2, Resources.Option_Disabled);
            }
            RenderPlaceholder(curRow);
            curRow = curRow + 1;

            // Minimum Peak Width            
            SetBodyCellValue(curRow, 1, Resources.MinimumPeakWidth_TableLabel);
            SetBodyCellValue(curRow, 2, detectionSettings.Icis.MinimumPeakWidth.BindingValue);
            RenderPlaceholder(curRow);
            curRow = curRow + 1;

            // Multiplet Resolution            
            SetBodyCellValue(curRow, 1, Resources.MultipletResolution_TableLabel);
            SetBodyCellValue(curRow, 2, detectionSettings.Icis.MultipletResolution.BindingValue);
            RenderPlaceholder(curRow);
            curRow = curRow + 1;

            // Noise Method            
            SetBodyCellValue(curRow, 1, Resources.NoiseMethod_TableLabel);
            SetBodyCellValue(curRow, 2, detectionSettings.Icis.NoiseMethod.ToLocalizedString());
            RenderPlaceholder(curRow);
            curRow = curRow + 1;

            // Peak Height(%)
            SetBodyCellValue(curRow, 1, Resources.PeakHeight_TableLabel);
            SetBodyCellValue(curRow, 2, AppendUnit(detectionSettings.Icis.PeakHeight.BindingValue, "\"%\""));
            RenderPlaceholder(curRow);
            curRow = curRow + 1;

            // Peak Noise Factor            
            SetBodyCellValue(curRow, 1, Resources.PeakNoiseFactor_TableLabel);
            SetBodyCellValue(curRow, 2, detectionSettings.Icis.PeakNoiseFactor.BindingValue);
            RenderPlaceholder(curRow);
            curRow = curRow + 1;

            // RMS            
            SetBodyCellValue(curRow, 1, Resources.RMS_TableLable);
            if (detectionSettings.Icis.CalculateNoiseAsRms)
            {
                SetBodyCellValue(curRow, 2, Resources.Option_Enabled);
            }
            else
            {
                SetBodyCellValue(curRow, 2, Resources.Option_Disabled);
            }
            RenderPlaceholder(curRow);
            curRow = curRow + 1;

            // Tailing Factor            
            SetBodyCellValue(curRow, 1, Resources.TailingFactor_TableLabel);
            SetBodyCellValue(curRow, 2, detectionSettings.Icis.TailingFactor.BindingValue);
            RenderPlaceholder(curRow);
            curRow = curRow + 1;

            return curRow;
        }

        /// <summary>
        /// Render the fixed Cobra detection parameters.
        /// </summary>
        /// <param name="chromatogramReference">A supplier of the current channel and sample</param>
        /// <param name="detectionSettings">The detection settings</param>
        /// <param name="startRow">The number of rows rendered before</param>
        /// <returns>The count of rendered rows</returns>
        private int RenderFixedCobraDetectionSettings(ChromatogramReference chromatogramReference,
            IMsDetection detectionSettings, int startRow)
        {
            if (detectionSettings == null)
            {
                return startRow;
            }

            int curRow = startRow;

            // Baseline Noise Auto Range
            SetBodyCellValue(curRow, ParameterNameColumnIndex, Resources.BaselineNoiseAutoRange_TableLabel);
            if (detectionSettings.Cobra.BaselineNoiseRange.AutoRange)
            {
                SetBodyCellValue(curRow, ParameterValueColumnIndex, Resources.Option_Enabled);
            }
            else
            {
                SetBodyCellValue(curRow, ParameterValueColumnIndex, Resources.Option_Disabled);
            }
            RenderPlaceholder(curRow);
            curRow++;


            if (!detectionSettings.Cobra.BaselineNoiseRange.AutoRange)
            {
                // Baseline Start Time            
                SetBodyCellValue(curRow, ParameterNameColumnIndex, Resources.BaselineNoiseStartTime_TableLabel);
                SetBodyCellValue(curRow, ParameterValueColumnIndex, AppendUnit(detectionSettings.Cobra.BaselineNoiseRange.StartTime.BindingValue, "\"min\""));
                RenderPlaceholder(curRow);
                curRow = curRow + 1;

                // Baseline End Time            
                SetBodyCellValue(curRow, ParameterNameColumnIndex, Resources.BaselineNoiseEndTime_TableLabel);
                SetBodyCellValue(curRow, ParameterValueColumnIndex, AppendUnit(detectionSettings.Cobra.BaselineNoiseRange.EndTime.BindingValue, "\"min\""));
                RenderPlaceholder(curRow);
                curRow = curRow + 1;
            }

            // Cobra Smoothing Width                      
            SetBodyCellValue(curRow, 1, Resources.CobraSmoothingWidth_TableLabel);
            // A smoothing width of -1 means auto mode and is shown as text, with no unit.
            if (detectionSettings.Cobra.CobraSmoothingWidth.Value == -1)
            {
                // auto mode
                SetBodyCellValue(curRow, 2, Resources.CobraSmoothingWidth_Auto);
            }
            else
            {
                SetBodyCellValue(curRow, 2, AppendUnit(detectionSettings.Cobra.CobraSmoothingWidth.BindingValue, "\"min\"")); 
            }
            RenderPlaceholder(curRow);
            curRow = curRow + 1;

            // Consider Void Peak                        
            SetBodyCellValue(curRow, 1, Resources.ConsiderVoidPeak_TableLabel);

            // The void peak is on only when its value is 1 within double.Epsilon, in effect
            // exactly 1; null or any other value is shown as off.
            if (detectionSettings.Cobra.ConsiderVoidPeak.Value != null &&
               AlmostEquals(detectionSettings.Cobra.ConsiderVoidPeak.Value.Value, 1, double.Epsilon))
            {
                SetBodyCellValue(curRow, ParameterValueColumnIndex, Resources.CobraConsiderVoidPeak_On);
            }
            else
            {
                SetBodyCellValue(curRow, ParameterValueColumnIndex, Resources.CobraConsiderVoidPeak_Off);
            }
            RenderPlaceholder(curRow);
            curRow = curRow + 1;

            return curRow;
        }

        private static bool AlmostEquals(double double1, double double2, double precision)
        {
            return Math.Abs(double1 - double2) <= precision;
        }

        /// <summary>
        /// Render the placeholders of a general parameter row.
        /// </summary>
        /// <param name="row">The current row</param>
        private void RenderPlaceholder(int row)
        {                                   
            // Put "any" in the retention time, injection type and channel fields
            SetBodyCellValue(row, RetentionTimeColumnIndex, Resources.NAME_ANY_RETENTION_TIME);
            SetBodyCellValue(row, InjectionTypeColumnIndex, Resources.NAME_ANY_INJ_TYPE);
            SetBodyCellValue(row, ChannelColumnIndex, Resources.NAME_ALL_CHANNELS);          
        }

        /// <summary>
        /// Render the detection setting base
        /// </summary>
        /// <param name="detectionSetting">Detection setting to be rendered</param>
        /// <param name="row">The current row</param>
        private void RenderDetectionSettingBase(IDetectionSettingBase detectionSetting, int row)
        {
            SetBodyCellValue(row, RetentionTimeColumnIndex, detectionSetting.RetentionTime.BindingValue);
            // Sample Type column
            SetBodyCellValue(row, InjectionTypeColumnIndex, detectionSetting.SampleType.BindingValue);

            // channel name
            SetBodyCellValue(row, ChannelColumnIndex, detectionSetting.Channel.BindingValue);
        }

        /// <summary>
        /// Render the parameter value
        /// </summary>
        /// <param name="detectionSetting">Detection setting to be rendered</param>
        /// <param name="row">The current row</param>
        private void RenderParameterValue(IDetectionSetting detectionSetting, int row)
        {
            // Display the units
            NumericFormatInfo format = ((ICloneable)detectionSetting.ParameterValue.DefaultFormatInfo).Clone() as NumericFormatInfo;
            // The default format is cloned before setting UseUnits.
            format.UseUnits = true;
            SetBodyCellValue(row, ParameterValueColumnIndex,
                 detectionSetting.ParameterValue.ToString(format));
        }

        /// <summary>
        /// Render the parameter value
        /// </summary>
        /// <param name="detectionSetting">Detection setting to be rendered</param>
        /// <param name="row">The current row</param>
        private void RenderParameterValue(ISmartDetectionSetting detectionSetting, int row)
        {
            IValue effectiveParameterValue = detectionSetting.EffectiveParameterValue;
            // Non-numeric effective values have no unit to show and are written as their binding
            // value.
            if (effectiveParameterValue.DefaultFormatInfo is NumericFormatInfo)
            {
                // Display the units
                NumericFormatInfo numberFormat = ((ICloneable)effectiveParameterValue.DefaultFormatInfo).Clone() as NumericFormatInfo;
                numberFormat.UseUnits = true;
                SetBodyCellValue(row, ParameterValueColumnIndex, effectiveParameterValue.ToString(numberFormat));
            }
            else
            {
                SetBodyCellValue(row, ParameterValueColumnIndex, effectiveParameterValue.BindingValue);
            }
        }

        /// <summary>
        /// Render error message to the report.
        /// </summary>
        /// <param name="errorMessage">Error message</param>
        private void RenderErrorMessage(string errorMessage)
        {
            // Only output One line of the error message
            ChangeNumberOfBodyRows(1);

            // clear
            CellRange range = new CellRange(0, NumberOfHeaderRows, NumberOfColumns - 1, NumberOfHeaderRows);
            Renderer.ClearRange(range, ClearOption.Value);

            SetBodyCellValue(0, RetentionTimeColumnIndex, errorMessage);
        }

        /// <summary>
        /// Invoked when the Properties property has changed
        /// </summary>
        /// <param name="sender">The ProcessingMethodProperties instance.</param>
        /// <param name="e">Event arguments.</param>         
        private void OnProperties_Changed(object sender, EventArgs e)
        {
            OnStatusChanged(new StatusChangedEventArgs(PropertiesId));

            // Marking a change makes Render rebuild the table even when no data item has changed.
            ItemDependencies.HasSomethingChanged = true;
            Render();

            OnReportTablePropertiesChanged();
        }

        #region Serialization

        /// <summary>
        /// Reads a serialized object from the given source.
        /// The method destroys the current state of this object.
        /// </summary>
        /// <param name="source">Source of serialized object.</param>
        public override void ReadFrom(ICmSerializationSource source)
        {
            base.ReadFrom(source);
            // Properties are read under the same PropertiesId key that WriteTo uses.
            source.ReadObject(PropertiesId, Properties);            
        }

        /// <summary>
        /// Writes this object to the given target.
        /// </summary>
        /// <param name="target">Target to receive the serialized object.</param>
        public override void WriteTo(ICmSerializationTarget target)
        {
            base.WriteTo(target);
            target.WriteObject(PropertiesId, Properties);
        }

        /// <summary>Writes the properties of this class.</summary>
        /// <param name="target">The formatted serialization target.</param>
        public override void WriteTo(ICmFormattedSerializationTarget target)
        {
            base.WriteTo(target);

            Properties.WriteTo(target);
        }

        #endregion Serialization

        /// <summary>
        /// Create ReportContext
        /// </summary>
        /// <returns>Title's ReportContext Instance</returns>
        protected override IReportObject CreateReportContext()
        {
            return null;
        }

        /// <summary>
        /// Executes the command
        /// </summary>
        /// <param name="command">Command to execute</param>
        public override void Execute(IChangeCommand command)
        {
            PrepareCommandExecution();

            switch (command.CommandId)
            {
                case "SetShownSource":
                    // Both commands carry a string value; setting the property raises Changed,
                    // which renders the table again.
                    Properties.ShownSource = ((ChangeCommand<string, string>)command).Value;
                    break;
                case "SetShownTrace":
                    Properties.ShownTrace = ((ChangeCommand<string, string>)command).Value;
                    break;
                default:
                    base.Execute(command);
                    break;
            }

            // Add this action to the undo stack
            Environment.UndoRedo.AddCommand(command, this);
        }

        /// <summary>
        /// Is the specified command allowed to be executed?
        /// </summary>
        /// <param name="command">Command</param>
        /// <returns>True, when the specified command is allowed to be executed; false, when the specified command is not allowed to be executed; unknown, when the specified command is not recognized.</returns>
        public override MayExecuteResult MayExecute(IChangeCommand command)
        {
            switch (command.CommandId)
            {
                case "SetShownSource":
                case "SetShownTrace":
                    return MayExecuteResult.Allowed;
                default:
                    return base.MayExecute(command);
            }
        }

        /// <summary>
        /// Queries the specified report element status.
        /// </summary>
        /// <param name="statusId">Id of status.</param>
        /// <param name="parameter">Additional parameter.</param>
        /// <returns>Status</returns>
        public override object QueryStatus(string statusId, object parameter)
        {
            switch (statusId)
            {
                case PropertiesId:
                    return Properties;
                case "Environment":
                    return Environment;
                default:
                    return base.QueryStatus(statusId, parameter);
            }
        }

        /// <summary>
        /// Indicates if the object has properties that the user is allowed to modify. 
        /// </summary>
        public override bool HasEditableProperties => true;

        /// <summary>Creates the framework PropertyWindowContent for this table.</summary>
        /// <param name="commandTarget">The target for ChangeCommands created from the content.</param>
        /// <returns>The PropertyWindowContent.</returns>
        protected override IPropertyWindowContent CreateTableProperties(IChangeCommandTarget commandTarget)
        {
            PropertyWindowContent content = new PropertyWindowContent { ChangeCommandTarget = commandTarget };
            content.SourceName = ShortTableName;
            content.Add(Resources.PAGE_NAME_MSDETECTIONSETTINGS_DISPLAYSETTINGS, typeof(MsDetSettingsPropertiesControl),
                HelpTopicId.RepTab_MsDetectionSettings_DisplaySettings);

            return content;
        }

        /// <summary>
        /// Creates the table-specific report ribbon tabs.
        /// </summary>
        /// <returns>The report ribbon tabs.</returns>
        protected override IReportTableRibbon CreateReportTableRibbon()
        {
            return new MsDetSettingsRibbonTabs();
        }

        /// <summary>
        /// Reacts to sample changes.
        /// </summary>
        /// <param name="sender">The sender object.</param>
        /// <param name="e">The event arguments.</param>
        protected override void OnSampleChanged(object sender, SampleContextData.EventArgs e)
        {
            base.OnSampleChanged(sender, e);
            // Reflect the change
            ItemDependencies.HasSomethingChanged = true;
            Render();
        }

        /// <summary>
        /// Reacts to channel changes.
        /// </summary>
        /// <param name="sender">The sender object.</param>
        /// <param name="e">The event arguments.</param>
        protected override void OnChannelChanged(object sender, ChannelContextData.EventArgs e)
        {
            base.OnChannelChanged(sender, e);
            // Reflect the change
            ItemDependencies.HasSomethingChanged = true;
            Render();
        }

        /// <summary>
        /// Reacts to sample list changes.
        /// </summary>
        /// <param name="sender">The sender object.</param>
        /// <param name="e">The event arguments.</param>
        protected override void OnSampleListChanged(object sender, SampleListContextData.EventArgs e)
        {
            base.OnSampleListChanged(sender, e);
            // Reflect the change
            ItemDependencies.HasSomethingChanged = true;
            Render();
        }

        /// <summary>
        /// Called when the assigned PeakContextData instance has changed
        /// </summary>
        /// <param name="sender">The data supplier</param>
        /// <param name="e">Event arguments</param>
        protected override void OnPeakChanged(object sender, PeakContextData.EventArgs e)
        {
            base.OnPeakChanged(sender, e);

            // Reflect the change
            ItemDependencies.HasSomethingChanged = true;
            Render();
        }
    }
}
