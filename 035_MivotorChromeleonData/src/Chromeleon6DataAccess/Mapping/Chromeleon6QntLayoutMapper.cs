/*
 * Turns the binary display layout of a Chromeleon 6 QNT file into a layout template XML string,
 * and reports which peak-table columns have no direct counterpart in the target template. The
 * constructor reads and parses the layout once. MapDisplaySettings then loads the "Chromeleon
 * 6.xml" template, keeps and titles the panes that match visible source panes, and maps each
 * pane's columns in source order. CreateUnsupportedComponentDataUsage scans the same parsed layout
 * on its own. Problems go to ImportLog against the processing method; an unreadable layout leaves
 * the parsed definition null, which makes both public methods return empty results instead of
 * failing.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CM6SDKLib;
using Mivotor.Chromeleon.Data.Chromeleon6DataAccess.Logging;
using LogManager = log4net.LogManager;

namespace Mivotor.Chromeleon.Data.Chromeleon6DataAccess.Mapping
{
    /// <summary>
    /// Used by creating it with a processing method and its QNT file, then calling
    /// MapDisplaySettings and/or CreateUnsupportedComponentDataUsage; neither call depends on the
    /// other.
    /// </summary>
    internal class Chromeleon6QntLayoutMapper
    {
        /// <summary>
        /// Target of every log entry, and source of the components, custom fields and unidentified
        /// peak groups that decide which extra columns and panes appear.
        /// </summary>
        private readonly IProcessingMethod m_ProcessingMethod;
        /// <summary>
        /// Parsed source layout; stays null when the layout bytes could not be read, and both
        /// public methods test for that.
        /// </summary>
        private readonly Chromeleon6QntLayoutDefinition m_Cm6QntLayoutDefinition;

        public Chromeleon6QntLayoutMapper(IProcessingMethod method, ICmQntFile cm6QntFile)
        {
            if(method == null)
            {
                throw new ArgumentNullException("method");
            }
            if(cm6QntFile == null)
            {
                throw new ArgumentNullException("cm6QntFile");
            }
            // Assigned before any layout work so that the log entries below can name the
            // processing method as their item.
            m_ProcessingMethod = method;

            byte[] cm6QntLayoutContents;

            try
            {
                // A failure here is not fatal: it is logged as Error and the constructor returns
                // early, leaving the definition null.
                cm6QntLayoutContents = cm6QntFile.GetLayoutInBinaryFormat();
            }
            catch(Exception ex)
            {
                ImportLog.Write(new LogEntry(ImportIssue.CorruptCm6QntFile, Severity.Error)
                                {
                                    Item = m_ProcessingMethod,
                                    Message = Data.Properties.ProcessingMethodResources.CM6_ERR_CouldNotGetCm6QntLayout,
                                    Exception = ex
                                });
                // Returning here yields a usable mapper with no layout, so later calls give an
                // all-false usage and a null XML string.
                return;
            }

            try
            {
                // A parse failure, unlike a read failure, is logged as Critical and rethrown, so
                // no mapper is created from malformed layout bytes.
                m_Cm6QntLayoutDefinition = new Chromeleon6QntLayoutDefinition(cm6QntLayoutContents);
            }
            catch(Exception ex)
            {
                ImportLog.Write(new LogEntry(ImportIssue.CorruptCm6QntFile, Severity.Critical)
                                {
                                    Item = m_ProcessingMethod,
                                    Message = Data.Properties.ProcessingMethodResources.CM6_ERR_InvalidCm6LayoutTemplate,
                                    Exception = ex
                                });
                throw;
            }
        }

        /// <summary>
        /// Builds the flags by checking every column of every peak-table pane; with no parsed
        /// layout all flags keep their default values.
        /// </summary>
        public UnsupportedComponentDataUsage CreateUnsupportedComponentDataUsage()
        {
            var unsupportedComponentDataUsage = new UnsupportedComponentDataUsage();

            if(m_Cm6QntLayoutDefinition != null)
            {
                foreach(var peakTablePane in m_Cm6QntLayoutDefinition.Panes.Where(p => p.IsPeakTable))
                {
                    foreach(var column in peakTablePane.Columns)
                    {
                        // Flags are only ever OR-ed, so a flag ends up true if any matching column
                        // in any peak-table pane is visible, and a hidden column never clears it.
                        // For example, with RefMz2 hidden and RefMz3 visible, IsMassPeak2Used is
                        // true.
                        switch((CmQntPeakTableColumn) column.Id)
                        {
                            case CmQntPeakTableColumn.RefKovatsIndex:
                                unsupportedComponentDataUsage.IsKovatsIndexUsed |= column.IsVisible;
                                break;
                            case CmQntPeakTableColumn.RefMz1:
                                unsupportedComponentDataUsage.IsMassPeak1Used |= column.IsVisible;
                                break;
                            case CmQntPeakTableColumn.RefMz2:
                            // RefMz2 to RefMz4 share one flag, and RefMz5 to RefMz7 another, the
                            // same groups MapPeakTableColumn folds into one custom column each.
                            case CmQntPeakTableColumn.RefMz3:
                            case CmQntPeakTableColumn.RefMz4:
                                unsupportedComponentDataUsage.IsMassPeak2Used |= column.IsVisible;
                                break;
                            case CmQntPeakTableColumn.RefMz5:
                            case CmQntPeakTableColumn.RefMz6:
                            case CmQntPeakTableColumn.RefMz7:
                                unsupportedComponentDataUsage.IsMassPeak3Used |= column.IsVisible;
                                break;
                            case CmQntPeakTableColumn.RefMsThreshold:
                                unsupportedComponentDataUsage.IsMsThresholdUsed |= column.IsVisible;
                                break;
                            case CmQntPeakTableColumn.RefIsConditionOneExecuted:
                            case CmQntPeakTableColumn.RefIsConditionTwoExecuted:
                            case CmQntPeakTableColumn.RefIsConditionThreeExecuted:
                            case CmQntPeakTableColumn.RefIsConditionFourExecuted:
                            case CmQntPeakTableColumn.RefIsConditionFiveExecuted:
                            case CmQntPeakTableColumn.RefConditionConnection:
                                unsupportedComponentDataUsage.IsMsFilterConditionsUsed |= column.IsVisible;
                                break;
                            case CmQntPeakTableColumn.RefMsMonitorTimes:
                                unsupportedComponentDataUsage.IsMsCheckTracesUsed |= column.IsVisible;
                                break;
                        }
                    }
                }
            }

            return unsupportedComponentDataUsage;
        }

        /// <summary>
        /// Returns null when no layout was parsed; otherwise returns the XML of the adjusted
        /// template or rethrows after logging.
        /// </summary>
        public string MapDisplaySettings()
        {
            if(m_Cm6QntLayoutDefinition != null)
            {
                // The timer is disposed when the using block ends, so the elapsed time reaches the
                // performance log on both the return and the rethrow paths.
                using(new Cm6PerformanceTimer("Map QNT Layout", m_ProcessingMethod, s_PerformanceLog))
                {
                    try
                    {
                        // Options are computed from the source layout before the template is
                        // loaded, so the MS panes exist in the template only when the source shows
                        // them.
                        LayoutTemplate template = LayoutTemplate.FromTemplateFile(
                            "Chromeleon 6.xml",
                            GetLayoutTemplateCreationOptions(m_Cm6QntLayoutDefinition));
                        // Panes must be applied before ToXml, because ApplyAllCm6Panes replaces
                        // the template's pane list in place.
                        ApplyAllCm6Panes(m_Cm6QntLayoutDefinition.Panes, template);
                        return template.ToXml();
                    }
                    catch(Exception ex)
                    {
                        ImportLog.Write(new LogEntry(ImportIssue.CorruptCm6QntFile, Severity.Critical)
                                        {
                                            Item = m_ProcessingMethod,
                                            Message = Data.Properties.ProcessingMethodResources.CM6_ERR_CannotMapCm6QntLayout,
                                            Exception = ex
                                        });
                        // Rethrown after logging, so callers see the failure and no partial XML is
                        // returned.
                        throw;
                    }
                }
            }
            return null;
        }

        private static LayoutTemplateCreationOptions GetLayoutTemplateCreationOptions(
            Chromeleon6QntLayoutDefinition cm6QntLayout)
        {
            // Combines independent options: with both MSTracking and MS visible, the result is
            // CreateMSTrackingPane | CreateMSSettingsPane; with neither, it stays None.
            LayoutTemplateCreationOptions options = LayoutTemplateCreationOptions.None;
            if(cm6QntLayout.HasVisiblePane(CmQntPane.MSTracking))
            {
                // Plain assignment is equivalent to OR here because options is still None at this
                // point.
                options = LayoutTemplateCreationOptions.CreateMSTrackingPane;
            }
            
            if(cm6QntLayout.HasVisiblePane(CmQntPane.MS))
            {
                options |= LayoutTemplateCreationOptions.CreateMSSettingsPane;
            }

            return options;
        }

        /// <summary>
        /// Collects target panes in source order and then hands the whole list to ReplacePanes, so
        /// the template's pane order follows the source layout. Source panes that are hidden or
        /// have no target do not contribute a pane.
        /// </summary>
        private void ApplyAllCm6Panes(IEnumerable<Chromeleon6QntLayoutDefinition.PaneInfo> cm6Panes, LayoutTemplate cm7Template)
        {
            List<LayoutTemplate.PaneInfo> cm7ProcPanes = new List<LayoutTemplate.PaneInfo>();
            foreach(var cm6Pane in cm6Panes)
            {
                // An unknown source pane id is logged as a Warning inside TryGetCm7Pane and
                // returns null, so it is also logged below as a missing page.
                var cm7Pane = TryGetCm7Pane(cm7Template, cm6Pane.Id);
                if(cm7Pane != null)
                {
                    // Two source panes resolving to the same target pane are detected here: the
                    // later one only produces a Warning and is otherwise ignored.
                    if(!cm7ProcPanes.Contains(cm7Pane))
                    {
                        // don't create MS tracking peak page if it has no columns
                        if(cm6Pane.Id == CmQntPane.MSTracking && !cm6Pane.Columns.Any(c => c.IsVisible))
                        {
                            // Skipping happens before the visibility test, so an MS tracking pane
                            // with only hidden columns is dropped even if the pane itself is
                            // visible.
                            continue;
                        }
                        // Hidden panes and empty peak tables are skipped without a log entry;
                        // their target pane is neither titled nor listed.
                        if(cm6Pane.IsVisible && !cm6Pane.IsEmptyPeakTable)
                        {
                            // The target pane takes over the source pane's title before its
                            // columns are mapped.
                            cm7Pane.Title = cm6Pane.Title;
                            cm7ProcPanes.Add(cm7Pane);
                            ApplyAllCm6Columns(cm6Pane, cm7Pane);
                        }
                    }
                    else
                    {
                        ImportLog.Write(new LogEntry(ImportIssue.CorruptCm6QntFile, Severity.Warning)
                                        {
                                            Item = m_ProcessingMethod,
                                            Message =
                                                string.Format(Data.Properties.ProcessingMethodResources.CM6_ERR_DuplicateQntLayoutPane, cm6Pane.Id)
                                        });
                    }
                }
                else
                {
                    ImportLog.Write(new LogEntry(ImportIssue.CorruptCm6QntFile, Severity.Error)
                                    {
                                        Item = m_ProcessingMethod,
                                        Message =
                                            string.Format(
                                                Data.Properties.ProcessingMethodResources.CM6_ERR_MissingPageInProcessingMethodLayoutTemplate,
                                                cm6Pane.Id)
                                    });
                }
            }

            // Add the UI peak group page if required
            if(m_ProcessingMethod.UnidentifiedPeakGroups.Count > 0)
            {
                // Appended after all mapped panes, so this page is always last when the method has
                // unidentified peak groups.
                var uiPeakGroup = cm7Template.FindPaneInfoById("UnidentifiedPeakGroupTableTabPageText");

                if(uiPeakGroup != null)
                {
                    cm7ProcPanes.Add(uiPeakGroup);
                }
                else
                {
                    ImportLog.Write(new LogEntry(ImportIssue.CorruptCm6QntFile, Severity.Error)
                                    {
                                        Item = m_ProcessingMethod,
                                        Message =
                                            Data.Properties.ProcessingMethodResources.CM6_ERR_MissingUIPeakGroupPageInProcessingMethodLayout
                                    });
                }
            }

            // Only the panes gathered in this list are passed on; the template's own pane list is
            // what this call changes.
            cm7Template.ReplacePanes(cm7ProcPanes);
        }

        /// <summary>
        /// Maps a source pane id to the target pane with the matching fixed id, returning null when
        /// the template lacks that pane.
        /// </summary>
        private LayoutTemplate.PaneInfo TryGetCm7Pane(LayoutTemplate cm7Template, CmQntPane cm6Pane)
        {
            switch(cm6Pane)
            {
                case CmQntPane.WhichPane:
                    return cm7Template.FindPaneInfoById("GeneralTabPageText");
                case CmQntPane.DetectionSettings:
                    return cm7Template.FindPaneInfoById("DetectionTabPageText");
                case CmQntPane.PeakTable:
                    // Falls back to the component table page when the template has no peak table
                    // page, so either template variant can receive the peak table.
                    return
                        cm7Template.FindPaneInfoById("PeakTableTabPageText") ??
                        cm7Template.FindPaneInfoById("ComponentTableTabPageText");
                case CmQntPane.AmountTable:
                    return cm7Template.FindPaneInfoById("AmountTableTabPageText");
                case CmQntPane.PeakTrackingTable:
                    return cm7Template.FindPaneInfoById("PeakTrackingTabPageText");
                case CmQntPane.CalibrationTable:
                    return cm7Template.FindPaneInfoById("CalibrationTabPageText");
                case CmQntPane.NistScreening:
                    return cm7Template.FindPaneInfoById("SpectralLibraryScreeningTabPageText");
                case CmQntPane.SystemSuitabilityTestTable:
                    return cm7Template.FindPaneInfoById("SstTabPageText");
                case CmQntPane.MS:
                    return cm7Template.FindPaneInfoById("MsSettingsTabPageText");
                case CmQntPane.UV:
                    return cm7Template.FindPaneInfoById("UvTabPageText");
                case CmQntPane.MSTracking:
                    return cm7Template.FindPaneInfoById("MsTrackingTabPage");
                default:
                    // Unknown ids are logged as a Warning and give null.
                    ImportLog.Write(new LogEntry(ImportIssue.CorruptCm6QntFile, Severity.Warning)
                                    {
                                        Item = m_ProcessingMethod,
                                        Message = string.Format(Data.Properties.ProcessingMethodResources.CM6_ERR_UnknownQNTLayoutPane, cm6Pane)
                                    });
                    return null;
            }
        }

        /// <summary>
        /// Chooses the column mapper for the pane type; every pane id that TryGetCm7Pane resolves
        /// has a case here, so the throwing default is reached only if the two switches disagree.
        /// </summary>
        private void ApplyAllCm6Columns(Chromeleon6QntLayoutDefinition.PaneInfo cm6Pane, LayoutTemplate.PaneInfo cm7Pane)
        {
            switch(cm6Pane.Id)
            {
                case CmQntPane.DetectionSettings:
                    ApplyColumns(cm6Pane, cm7Pane, MapDetectionSettingColumn);
                    break;
                case CmQntPane.PeakTable:
                case CmQntPane.AmountTable:
                case CmQntPane.PeakTrackingTable:
                case CmQntPane.MSTracking:
                    ApplyColumns(cm6Pane, cm7Pane, (pi, ci) => MapPeakTableColumn(pi, ci));
                    // Run after ApplyColumns so the extra hidden columns it adds are not hidden
                    // again or reordered by the column mapping.
                    HideUnusedColumns(cm7Pane);
                    break;
                case CmQntPane.CalibrationTable:
                    // True only when no visible Level column exists; then the Name column also
                    // takes the concentration level column, and a hidden Level column maps to
                    // nothing. With Level visible, Name and Level map separately.
                    bool addLevelAfterName =
                        !cm6Pane.Columns.Any(
                            c =>
                                (int) CmQntCalibrationColumn.Level == c.Id && c.IsVisible);
                    ApplyColumns(cm6Pane, cm7Pane, (p, c) => MapCalibrationTableColumn(p, c, addLevelAfterName));
                    break;
                case CmQntPane.SystemSuitabilityTestTable:
                    ApplyColumns(cm6Pane, cm7Pane, MapSystemSuitabilityTestTableColumn);
                    break;
                case CmQntPane.WhichPane:
                case CmQntPane.NistScreening:
                case CmQntPane.MS:
                case CmQntPane.UV:
                    // These panes are not configurable
                    break;
                default:
                    throw Mivotor.Common.Utilities.EnumHelper.NotSupportedEnumerationValueException(cm6Pane.Id);
            }
        }

        /// <summary>
        /// Adds a hidden column for each custom field of the components and a hidden "Charge"
        /// column, skipping any column id already present.
        /// </summary>
        private void HideUnusedColumns(LayoutTemplate.PaneInfo cm7Pane)
        {
            HashSet<string> allColumnNames = new HashSet<string>(cm7Pane.Columns.Select(c =>c.Id));

            foreach(var field in m_ProcessingMethod.Components.CustomFieldCollection)
            {
                // HashSet.Add returns false for ids already in the pane or added earlier in this
                // loop, so each mapping name gets at most one column.
                if(allColumnNames.Add(field.MappingName))
                {
                    cm7Pane.Columns.Add(cm7Pane.CreateCustomFieldColumn(field.MappingName, false));
                }
            }

            if(!allColumnNames.Contains("Charge"))
            {
                cm7Pane.Columns.Add(cm7Pane.CreateFieldColumn("Charge", false, false));
            }
        }

        /// <summary>
        /// Steps must run in this order: hide everything, make only the mapped columns visible or
        /// hidden as in the source, move them to the front in source order, then compute frozen
        /// columns from the final order.
        /// </summary>
        private static void ApplyColumns(Chromeleon6QntLayoutDefinition.PaneInfo cm6Pane, LayoutTemplate.PaneInfo cm7Pane, Func<LayoutTemplate.PaneInfo, Chromeleon6QntLayoutDefinition.ColumnInfo, IEnumerable<LayoutTemplate.ColumnInfo>> mapColumn)
        {
            // Hiding first means any template column with no source counterpart ends up hidden.
            cm7Pane.HideAllColumns();

            var mappedColumns = MapColumns(cm6Pane.Columns, cm7Pane, mapColumn);

            cm7Pane.MoveColumnsToFront(mappedColumns);

            // Computed last so it sees the IsFrozen flags set by MapColumns and the columns' final
            // positions.
            cm7Pane.FrozenColumns = cm7Pane.ComputeFrozenColumns();
        }

        /// <summary>
        /// Maps the given CM6 columns to the columns of the given CM7 pane.
        /// </summary>
        /// <remarks>
        /// A CM6 column might correspond to a multiple CM7 columns and vice versa.
        /// <para/>
        /// The order of the CM6 columns is important for the mapping.
        /// Only the returned columns will be shown in the CM7 table, the pane's previous columns will be hidden.
        /// </remarks>
        /// <param name="cm6Columns">The CM6 columns to map.</param>
        /// <param name="cm7Pane">The target CM7 pane.</param>
        /// <param name="mapColumn">
        /// The function that converts mapped CM6 column model to corresponding CM7 columns.
        /// </param>
        /// <returns>
        /// An sorted collection of the taken CM7 columns from the template.
        /// <para/>
        /// The collection contains no duplicate elements. Each element is a clone
        /// of the corresponding element in the given CM7 pane's columns collection.
        /// <para/>
        /// Changes to the returned collection are not reflected in the columns collection of
        /// the CM7 pane. Changes to the returned collection members are reflected in the
        /// columns collection of the CM7 pane.
        /// </returns>
        private static IEnumerable<LayoutTemplate.ColumnInfo> MapColumns(
            IEnumerable<Chromeleon6QntLayoutDefinition.ColumnInfo> cm6Columns,
            LayoutTemplate.PaneInfo cm7Pane,
            Func<LayoutTemplate.PaneInfo, Chromeleon6QntLayoutDefinition.ColumnInfo, IEnumerable<LayoutTemplate.ColumnInfo>> mapColumn)
        {
            // The set detects a target column already taken by an earlier source column; the list
            // keeps the order in which columns were taken.
            HashSet<LayoutTemplate.ColumnInfo> columnsSet = new HashSet<LayoutTemplate.ColumnInfo>();
            List<LayoutTemplate.ColumnInfo> columnsList = new List<LayoutTemplate.ColumnInfo>();

            foreach(var cm6Column in cm6Columns)
            {
                // A single source column may yield none, one or several target columns.
                var mappedColumns = mapColumn(cm7Pane, cm6Column);

                foreach(var mappedColumn in mappedColumns)
                {
                    // Indicates that an element or its visibility changes.
                    // If this flag is set true, the element will be add/updated in collection columnsList.
                    bool elementOrVisibilityChange = false;

                    // The first source column to take a target column decides its visibility,
                    // freezing and position.
                    if(columnsSet.Add(mappedColumn))
                    {
                        elementOrVisibilityChange = true;
                    }
                    else if(!mappedColumn.IsVisible && cm6Column.IsVisible)
                    {
                        // a CM6 column can correspond to a multiple CM7 columns, therefore a CM7
                        // column can be taken by several CM6 columns. If a CM7 column has been
                        // taken by one CM6 column, then be taken by another CM6 column, its
                        // visibility must be changed.
                        columnsList.Remove(mappedColumn);
                        elementOrVisibilityChange = true;
                    }

                    // In every other duplicate case nothing changes, so a visible column is never
                    // hidden again by a later hidden source column.
                    if(elementOrVisibilityChange)
                    {
                        mappedColumn.IsVisible = cm6Column.IsVisible;
                        mappedColumn.IsFrozen = cm6Column.IsFrozen;

                        columnsList.Add(mappedColumn);
                    }
                }
            }

            return columnsList;
        }

        /// <summary>
        /// Maps each SST source column to one target column by fixed id; Injection_NumberingControl
        /// maps to nothing without a log entry, and unknown ids are logged as a Warning.
        /// </summary>
        private IEnumerable<LayoutTemplate.ColumnInfo> MapSystemSuitabilityTestTableColumn(LayoutTemplate.PaneInfo cm7Pane, Chromeleon6QntLayoutDefinition.ColumnInfo cm6Column)
        {
            switch((CmQntSSTColumn) cm6Column.Id)
            {
                case CmQntSSTColumn.Name:
                    return cm7Pane.TryGetColumnInfo(@"Name");
                case CmQntSSTColumn.Injection_Specification:
                    return cm7Pane.TryGetColumnInfo(@"InjectionSpecification");
                case CmQntSSTColumn.Condition_TestValue:
                    return cm7Pane.TryGetColumnInfo(@"Condition_TestValueFormula_LocalizedFormula");
                case CmQntSSTColumn.Condition_Aggregation:
                    return cm7Pane.TryGetColumnInfo(@"Condition_Aggregation");
                case CmQntSSTColumn.Condition_Operator:
                    return cm7Pane.TryGetColumnInfo(@"Condition_Operator");
                case CmQntSSTColumn.Condition_RefValue:
                    return cm7Pane.TryGetColumnInfo(@"Condition_CompareValueFormula1_LocalizedFormula");
                case CmQntSSTColumn.Channel:
                    return cm7Pane.TryGetColumnInfo(@"ChannelSpecification");
                case CmQntSSTColumn.Peak:
                    return cm7Pane.TryGetColumnInfo(@"PeakSpecification");
                case CmQntSSTColumn.IncomputableInterpretation:
                    return cm7Pane.TryGetColumnInfo(@"IncomputableInterpretation");
                case CmQntSSTColumn.FailAction:
                    return cm7Pane.TryGetColumnInfo(@"FailActions");
                case CmQntSSTColumn.Result:
                    return cm7Pane.TryGetColumnInfo(@"Result");
                case CmQntSSTColumn.Message:
                    return cm7Pane.TryGetColumnInfo(@"Message");
                case CmQntSSTColumn.Condition_Precision:
                    return cm7Pane.TryGetColumnInfo(@"Condition_NumberOfDecimalPlaces");
                case CmQntSSTColumn.Injection_NumberingControl:
                    return Enumerable.Empty<LayoutTemplate.ColumnInfo>();
                default:
                    ImportLog.Write(new LogEntry(ImportIssue.MapClassConversionIssue, Severity.Warning)
                                    {
                                        Item = m_ProcessingMethod,
                                        Message = string.Format(Data.Properties.ProcessingMethodResources.CM6_ERR_UnknownSSTTableColumn, (CmQntSSTColumn) cm6Column.Id)
                                    });
                    return Enumerable.Empty<LayoutTemplate.ColumnInfo>();
            }
        }

        /// <summary>
        /// Maps each calibration source column to its target column; addLevelAfterName decides
        /// whether the level column travels with Name or stands alone.
        /// </summary>
        private IEnumerable<LayoutTemplate.ColumnInfo> MapCalibrationTableColumn(LayoutTemplate.PaneInfo cm7Pane, Chromeleon6QntLayoutDefinition.ColumnInfo cm6Column, bool addLevelAfterName)
        {
            switch((CmQntCalibrationColumn) cm6Column.Id)
            {
                case CmQntCalibrationColumn.Condition:
                    return cm7Pane.TryGetColumnInfo(@"Condition");
                case CmQntCalibrationColumn.Name:
                    if(addLevelAfterName)
                    {
                        // Both columns come from this one source column, so in MapColumns they
                        // take the Name column's position and visibility, level right after name.
                        return cm7Pane.TryGetMultipleColumnInfo(@"Injection_Name", @"Injection_ConcentrationLevel");
                    }
                    return cm7Pane.TryGetColumnInfo(@"Injection_Name");
                case CmQntCalibrationColumn.Position:
                    return cm7Pane.TryGetColumnInfo(@"Injection_Position");
                case CmQntCalibrationColumn.Volume:
                    return cm7Pane.TryGetColumnInfo(@"Injection_InjectVolume");
                case CmQntCalibrationColumn.Weight:
                    return cm7Pane.TryGetColumnInfo(@"Injection_Weight");
                case CmQntCalibrationColumn.IstdAmount:
                    return cm7Pane.TryGetColumnInfo(@"Injection_IstdAmount");
                case CmQntCalibrationColumn.Dilution:
                    return cm7Pane.TryGetColumnInfo(@"Injection_DilutionFactor");
                case CmQntCalibrationColumn.TimeInFraction:
                    return cm7Pane.TryGetColumnInfo(@"Injection_InjectTime");
                case CmQntCalibrationColumn.InjectionComment:
                    return cm7Pane.TryGetColumnInfo(@"Injection_Comment");
                case CmQntCalibrationColumn.Comment:
                    return cm7Pane.TryGetColumnInfo(@"Comment");
                case CmQntCalibrationColumn.Identification:
                    return cm7Pane.TryGetColumnInfo(@"Injection_Identification");
                case CmQntCalibrationColumn.ReplicateId:
                    return cm7Pane.TryGetColumnInfo(@"Injection_ReplicateId");
                case CmQntCalibrationColumn.Spikegroup:
                    return cm7Pane.TryGetColumnInfo(@"Injection_SpikeGroup");
                case CmQntCalibrationColumn.Level:
                    // Already merged earlier with "Injection_Name" column
                    if(addLevelAfterName)
                    {
                        return Enumerable.Empty<LayoutTemplate.ColumnInfo>();
                    }
                    return cm7Pane.TryGetColumnInfo(@"Injection_ConcentrationLevel");
                case CmQntCalibrationColumn.IdentificationNumber:
                case CmQntCalibrationColumn.NumberingControlType:
                    // Logged once for each such column found in the pane, at Info level, and
                    // otherwise dropped.
                    ImportLog.Write(new LogEntry(ImportIssue.UnsupportedCm6Feature, Severity.Info)
                                    {
                                        Item = m_ProcessingMethod,
                                        Message = Data.Properties.ProcessingMethodResources.CM6_ERR_UnsupportedCalibrationTableColumn
                                    });
                    return Enumerable.Empty<LayoutTemplate.ColumnInfo>();
                case CmQntCalibrationColumn.UNDEFINED:
                    // No column with undefined value
                    return Enumerable.Empty<LayoutTemplate.ColumnInfo>();
                default:
                    ImportLog.Write(new LogEntry(ImportIssue.MapClassConversionIssue, Severity.Warning)
                                    {
                                        Item = m_ProcessingMethod,
                                        Message = string.Format(Data.Properties.ProcessingMethodResources.CM6_ERR_UnknownCalibrationTableColumn, (CmQntCalibrationColumn) cm6Column.Id)
                                    });
                    return Enumerable.Empty<LayoutTemplate.ColumnInfo>();
            }
        }

        /// <summary>
        /// True when any component uses a channel other than "All_Channels", compared
        /// case-insensitively; with no components it is false.
        /// </summary>
        private bool RequiresChannelColumn()
        {
            return m_ProcessingMethod.Components.Any(c => !string.Equals(c.Channel.Value, "All_Channels", StringComparison.OrdinalIgnoreCase));
        }

        /// <summary>
        /// True when any component has a concentration unit that is not null, empty or whitespace.
        /// </summary>
        private bool RequiresConcentrationUnitColumn()
        {
            return m_ProcessingMethod.Components.Any(c => !string.IsNullOrWhiteSpace(c.ConcentrationUnit.Value));
        }

        /// <summary>
        /// True when any component has previous retention enabled.
        /// </summary>
        private bool RequiresPreviousRetentionColumn()
        {
            return m_ProcessingMethod.Components.Any(c => c.PreviousRetention.Enabled);
        }

        /// <summary>
        /// Maps each peak-table source column to target columns. Several source columns fold into
        /// one target column, such as both window limits into "Window", and MapColumns keeps only
        /// the first placement. Some target columns are added only when component data needs them.
        /// </summary>
        private IEnumerable<LayoutTemplate.ColumnInfo> MapPeakTableColumn(LayoutTemplate.PaneInfo cm7Pane, Chromeleon6QntLayoutDefinition.ColumnInfo cm6Column)
        {
            switch((CmQntPeakTableColumn) cm6Column.Id)
            {
                case CmQntPeakTableColumn.PeakName:
                    if(RequiresChannelColumn())
                    {
                        // Channel is shown next to the name only when some component is tied to a
                        // specific channel.
                        return cm7Pane.TryGetMultipleColumnInfo("Name", "Channel");
                    }
                    return cm7Pane.TryGetColumnInfo("Name");

                case CmQntPeakTableColumn.RefComment:
                    return cm7Pane.TryGetColumnInfo("Comment");

                case CmQntPeakTableColumn.RefGroupNumber:
                    return cm7Pane.TryGetColumnInfo("Group");

                case CmQntPeakTableColumn.RetIndex:
                    return cm7Pane.TryGetColumnInfo("RetentionIndex");
                case CmQntPeakTableColumn.RetTime:
                    if (RequiresPreviousRetentionColumn())
                    {
                        // PreviousRetention follows Retention only when some component has it
                        // enabled.
                        return cm7Pane.TryGetMultipleColumnInfo("Retention", "PreviousRetention");
                    }
                    return cm7Pane.TryGetColumnInfo("Retention");

                case CmQntPeakTableColumn.WindowLeft:
                case CmQntPeakTableColumn.WindowRight:
                    return cm7Pane.TryGetColumnInfo("Window");

                case CmQntPeakTableColumn.RefComponentType:
                    return cm7Pane.TryGetColumnInfo("ComponentType");
                case CmQntPeakTableColumn.RefIntegerCount:
                    return cm7Pane.TryGetColumnInfo("Integration");

                case CmQntPeakTableColumn.RefAmountMethod:
                case CmQntPeakTableColumn.RefBasePeak:
                    return cm7Pane.TryGetColumnInfo("StandardMethod");

                case CmQntPeakTableColumn.RefBElutedAmount:
                case CmQntPeakTableColumn.RefFactor:
                    return cm7Pane.TryGetColumnInfo("Factor");
                case CmQntPeakTableColumn.LevelTitle:
                    if(RequiresConcentrationUnitColumn())
                    {
                        return cm7Pane.TryGetMultipleColumnInfo("ConcentrationLevelGroup", "ConcentrationUnit");
                    }
                    return cm7Pane.TryGetColumnInfo("ConcentrationLevelGroup");
                case CmQntPeakTableColumn.RefRtAbsoluteRange:
                case CmQntPeakTableColumn.RefRtRelativeRange:
                    // Retention can also be reached from RetTime; whichever source column comes
                    // first sets its position.
                    return cm7Pane.TryGetColumnInfo("Retention");

                case CmQntPeakTableColumn.LevelUnit:
                    return cm7Pane.TryGetColumnInfo("ConcentrationUnit");
                case CmQntPeakTableColumn.RefPrevRTAbsWindow:
                    return cm7Pane.TryGetColumnInfo("PreviousRetention");
                case CmQntPeakTableColumn.RefPrevRTRelWindow:
                    return cm7Pane.TryGetColumnInfo("PreviousRetention");
                case CmQntPeakTableColumn.Area:
                case CmQntPeakTableColumn.Height:
                case CmQntPeakTableColumn.PeakAmount:
                case CmQntPeakTableColumn.Statistics:
                case CmQntPeakTableColumn.CalCurvePointX:
                case CmQntPeakTableColumn.CalCurvePointY:
                case CmQntPeakTableColumn.CalCurvePointYAdjusted:
                case CmQntPeakTableColumn.CalCurveYIntercept:
                case CmQntPeakTableColumn.FinalAmount:
                    return cm7Pane.TryGetColumnInfo("CalibrationTypeGroup");
                case CmQntPeakTableColumn.RefQuantifierMzLeftCut:
                case CmQntPeakTableColumn.RefQuantifierMzRightCut:
                    return cm7Pane.TryGetColumnInfo("LeftRightLimitGroup");
                case CmQntPeakTableColumn.RefRTAlgorithm:
                case CmQntPeakTableColumn.RefNoise:
                case CmQntPeakTableColumn.RefTotalIon:
                case CmQntPeakTableColumn.RefMatchType:
                case CmQntPeakTableColumn.RefMzTol:
                case CmQntPeakTableColumn.RefMassFragToleranceUnit:
                case CmQntPeakTableColumn.RefMatchAccuracy:
                case CmQntPeakTableColumn.RefSpectrumMatchThreshold:
                    return cm7Pane.TryGetColumnInfo("ReferenceSpectrumSettingsGroup");

                case CmQntPeakTableColumn.RefKovatsIndex:
                    // Source columns with no target column become custom field columns with fixed
                    // names, and MapColumns then sets their visibility from the source column.
                    // These groups match the flags set by CreateUnsupportedComponentDataUsage.
                    return new[] { cm7Pane.CreateCustomFieldColumn(@"cm6 kovats index", true) };
                case CmQntPeakTableColumn.RefMz1:
                    return new[] { cm7Pane.CreateCustomFieldColumn(@"cm6 mass peak 1", true) };
                case CmQntPeakTableColumn.RefMz2:
                case CmQntPeakTableColumn.RefMz3:
                case CmQntPeakTableColumn.RefMz4:
                    return new[] { cm7Pane.CreateCustomFieldColumn(@"cm6 mass peak 2", true) };
                case CmQntPeakTableColumn.RefMz5:
                case CmQntPeakTableColumn.RefMz6:
                case CmQntPeakTableColumn.RefMz7:
                    return new[] { cm7Pane.CreateCustomFieldColumn(@"cm6 mass peak 3", true) };
                case CmQntPeakTableColumn.RefMsThreshold:
                    return new[] { cm7Pane.CreateCustomFieldColumn(@"cm6 ms threshold", true) };
                case CmQntPeakTableColumn.RefIsConditionFiveExecuted:
                case CmQntPeakTableColumn.RefIsConditionFourExecuted:
                case CmQntPeakTableColumn.RefIsConditionOneExecuted:
                case CmQntPeakTableColumn.RefIsConditionThreeExecuted:
                case CmQntPeakTableColumn.RefIsConditionTwoExecuted:
                case CmQntPeakTableColumn.RefConditionConnection:
                    return new[] { cm7Pane.CreateCustomFieldColumn(@"cm6 custom conditions", true) };
                case CmQntPeakTableColumn.RefMsMonitorTimes:
                    return new[] { cm7Pane.CreateCustomFieldColumn(@"cm6 check ms ret-times", true) };

                    // column added by 3rd party tools -> import as custom
                case CmQntPeakTableColumn.UserDefinedColumn:
                    // Uses the source column's own name as the custom field name.
                    return new[] { cm7Pane.CreateCustomFieldColumn(cm6Column.UserDefinedColumnName, true) };

                case CmQntPeakTableColumn.UNDEFINED:
                case CmQntPeakTableColumn.LevelAmount:
                case CmQntPeakTableColumn.RefMsFilterCondition:
                    // These ids are dropped without a log entry.
                    break;

                default:
                    ImportLog.Write(new LogEntry(ImportIssue.MapClassConversionIssue, Severity.Warning)
                                    {
                                        Item = m_ProcessingMethod,
                                        Message = string.Format(Data.Properties.ProcessingMethodResources.CM6_ERR_UnknownPeakTableColumn, (CmQntPeakTableColumn) cm6Column.Id)
                                    });
                    // Unknown ids are logged as a Warning and then fall through to the empty
                    // result below.
                    break;
            }

            // Shared empty result for the cases that break out of the switch.
            return Enumerable.Empty<LayoutTemplate.ColumnInfo>();
        }

        /// <summary>
        /// Maps the detection settings columns to their target columns; unknown ids are logged as a
        /// Warning and map to nothing.
        /// </summary>
        private IEnumerable<LayoutTemplate.ColumnInfo> MapDetectionSettingColumn(LayoutTemplate.PaneInfo cm7Pane, Chromeleon6QntLayoutDefinition.ColumnInfo cm6Column)
        {
            switch((CmQntDetectionSettingColumn) cm6Column.Id)
            {
                case CmQntDetectionSettingColumn.RetentionTime:
                    return cm7Pane.TryGetColumnInfo("RetentionTime");
                case CmQntDetectionSettingColumn.Parameter:
                    return cm7Pane.TryGetColumnInfo("ParameterName");
                case CmQntDetectionSettingColumn.Value:
                    return cm7Pane.TryGetColumnInfo("ParameterValue");
                case CmQntDetectionSettingColumn.Channel:
                    return cm7Pane.TryGetColumnInfo("Channel");
                    // Already part of the Retention column.
                case CmQntDetectionSettingColumn.RetentionTimeWindow:
                    return Enumerable.Empty<LayoutTemplate.ColumnInfo>();
                default:
                    ImportLog.Write(new LogEntry(ImportIssue.MapClassConversionIssue, Severity.Warning)
                                    {
                                        Item = m_ProcessingMethod,
                                        Message = string.Format(Data.Properties.ProcessingMethodResources.CM6_ERR_UnknownDetectionSettingColumn, (CmQntDetectionSettingColumn) cm6Column.Id)
                                    });
                    return Enumerable.Empty<LayoutTemplate.ColumnInfo>();
            }
        }

        /// <summary>
        /// Logger for the timing recorded around MapDisplaySettings, named by the performance
        /// naming helper for this type.
        /// </summary>
        private static readonly log4net.ILog s_PerformanceLog =
            LogManager.GetLogger(Common.LogNames.PerformanceName(typeof(Chromeleon6QntLayoutMapper)));
    }
}
