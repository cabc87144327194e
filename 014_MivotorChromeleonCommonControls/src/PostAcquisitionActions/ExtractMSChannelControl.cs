/*
 * Edits the rows of an MS channel extraction action in a grouping grid, one row per entry with
 * trace type, precursor, mass range, scan filter, channel name and smoothing settings. The rows
 * live in m_localData, which is copied from the action when the control is built. The grid shows
 * them through unbound fields filled by OnGridQueryValue and written back by OnGridSaveValue, and
 * the collection is handed back to Action.FilterProperties after saves, additions and deletions.
 * Until the user types a channel name, the name is regenerated from the other columns, and
 * ChannelNameEdited records when that has happened. Setting Injection loads the auto filters used
 * for the Filter combo and for F-number naming. Validation runs per cell while editing and over
 * all rows when the grid validates.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using System.Text;
using System.Windows.Forms;

using Syncfusion.Windows.Forms.Grid.Grouping;
using Syncfusion.Windows.Forms.Grid;
using Syncfusion.Windows.Forms.Tools;
using Mivotor.Common.GridExtensions.Syncfusion;
using Mivotor.Common.Utilities;
using Mivotor.Chromeleon.RawData;
using Mivotor.Chromeleon.Data;
using Syncfusion.Grouping;
using System.Collections.Specialized;
using System.Linq;
using Mivotor.Chromeleon.CommonControls.Properties;
using Mivotor.Chromeleon.Functionality.DataItemUtilities;
using Mivotor.Chromeleon.CommonControls.ExtractChannel;
using BrimerelFisher.CommonCore.Data.Business;
using Mivotor.Chromeleon.Data.Utilities;
using BrimerelFisher.CommonCore.Data;

namespace Mivotor.Chromeleon.CommonControls.PostAcquisitionActions
{
    /// <summary>
    /// <para>
    /// Grid control for editing the MS channel extraction filters of a post-acquisition action.
    /// </para>
    /// </summary>
    public sealed partial class ExtractMSChannelControl : ActionControl, IOriginalChannelHelper
    {
        /// <summary>
        /// Key under which SetUpControl registers the row header cell model; SetupGridColumns
        /// assigns the same string as the CellType of row header cells, so the two must stay equal.
        /// </summary>
        private const string RowHeaderCellType = "GridRowHeader";
        /// <summary>
        /// Each name is used as the field name, the column name, the unbound field name and the
        /// case label in OnGridQueryValue and OnGridSaveValue, so a rename must change all of these
        /// uses together.
        /// </summary>
        private const string TraceColumnName = "Trace";
        private const string PrecursorColumnName = "Precursor";
        private const string RangeColumnName = "Range";
        private const string FilterColumnName = "Filter";
        private const string ChannelNameColumnName = "ChannelName";
        private const string SmoothingTypeColumnName = "SmoothingType";
        private const string SmoothingPointsColumnName = "SmoothingPoints";

        /// <summary>
        /// Grid model column indexes, counted from 1 because column 0 is the row header; the order
        /// must match the order in which SetupGridColumns adds the columns.
        /// </summary>
        private enum ColumnNumbers
        {
            Trace = 1,
            Precursor,
            Range,
            FilterName,
            ChannelName,
            SmoothingType,
            SmoothingPoints
        }

        /// <summary>
        /// Rows shown by the grid. SetUpControl fills it with copies of the action's entries, so
        /// edits reach the action only when this collection is reassigned to
        /// Action.FilterProperties.
        /// </summary>
        private readonly FilterPropertiesInfoCollection m_localData = new FilterPropertiesInfoCollection();
        /// <summary>
        /// Choices for the Trace combo. Elsewhere the trace type is identified by comparing entry
        /// text with these exact resource strings, not by an index.
        /// </summary>
        private readonly StringCollection m_traceList = new StringCollection
                                                        {
                                                            Resources.TraceType_TIC,
                                                            Resources.TraceType_MassRange,
                                                            Resources.TraceType_BasePeak
                                                        };

        /// <summary>
        /// Choices for the Filter combo. FillFilterList fills it with the auto filters of the MS
        /// raw items, and OnTableControlCurrentCellShowingDropDown replaces it with a new
        /// collection built for the current row.
        /// </summary>
        private StringCollection m_displayFilterList = new StringCollection();
        /// <summary>
        /// Auto filter list used by ProposedChannelName to turn a filter into an F-number and by
        /// OnAddFieldClick for the first row's filter. FillFilterList points it at the display
        /// list's collection, and it keeps that collection when the display list is later replaced.
        /// </summary>
        private StringCollection m_originalFilterList = new StringCollection();

        /// <summary>
        /// Choices for the smoothing type combo. OnQueryCellStyleInfo compares against
        /// SmoothingFilter_None to lock the points column, and UpdateRecord maps the other four
        /// strings back to algorithms.
        /// </summary>
        private readonly StringCollection m_smoothingList = new StringCollection
                                                            {
                                                                Resources.SmoothingFilter_None,
                                                                Resources.SmoothingFilter_MovingAverage,
                                                                Resources.SmoothingFilter_Olympic,
                                                                Resources.SmoothingFilter_Gaussian,
                                                                Resources.SmoothingFilter_SavitzkyGolay
                                                            };
        /// <summary>
        /// Odd point counts from 3 to 999 as invariant strings; the constructor fills it, and it is
        /// the choice list of the smoothing points combo.
        /// </summary>
        private readonly StringCollection m_smoothingPointsList = new StringCollection();
        private Mivotor.Chromeleon.Evaluation.ReportCategories.Utilities.MassRangeHelper m_massRangeHelper;

        /// <summary>
        /// Helper that parses and formats mass ranges for channel names. It is created on first
        /// access and kept, so a later change of Injection does not change its precision.
        /// </summary>
        private Mivotor.Chromeleon.Evaluation.ReportCategories.Utilities.MassRangeHelper MassRangeHelper
        {
            get
            {
                if (m_massRangeHelper == null)
                {
                    // Number of decimal places used when the processing method supplies none.
                    var massPrecision = 3;
                    // The precision is taken from MassPrecision only when the injection,
                    // processing method, MS settings and MassPrecision are all present and the
                    // tolerance has a value; otherwise the default of 3 stays.
                    if (Injection != null &&
                        Injection.ProcessingMethod != null &&
                        Injection.ProcessingMethod.MsSettings != null &&
                        Injection.ProcessingMethod.MsSettings.MassPrecision != null)
                        if (Injection.ProcessingMethod.MsSettings.MassTolerance.Tolerance.Value.HasValue)
                            massPrecision = Convert.ToInt32(Injection.ProcessingMethod.MsSettings.MassPrecision.Value);
                    m_massRangeHelper = new Mivotor.Chromeleon.Evaluation.ReportCategories.Utilities.MassRangeHelper(massPrecision);
                }
                return m_massRangeHelper;
            }
        }

        /// <summary>
        /// Channel name validator, built on first use with the Injection current at that moment and
        /// kept afterwards. Cell-level and grid-level validation both go through this one instance.
        /// </summary>
        private ChannelNameValidator m_channelNameValidator;
        private ChannelNameValidator ChannelNameValidator =>
            m_channelNameValidator ?? (m_channelNameValidator = new ChannelNameValidator(Injection)
                                                                {
                                                                    CheckForForAlreadyExistingSignal = false
                                                                }
                                      );

        #region Constructor

        /// <summary>
        /// Builds the designer components, loads the action's rows into the grid, and then fills
        /// the smoothing point choices. The points list can be filled after SetUpControl because
        /// the grid reads it only when it queries the style of a points cell.
        /// </summary>
        public ExtractMSChannelControl(IRCAction baseAction) : base(baseAction, false)
        {
            InitializeComponent();
            SetUpControl();

            // Populate the data for smoothing points.  The list contains 499 entries - from 3 to 999, step 2.
            // All of these entries are precomputed strings for quick access. 
            var smoothingPoints = Enumerable.Range(0, 499).Select(x => 3 + x * 2);
            foreach (var item in smoothingPoints)
                m_smoothingPointsList.Add(item.ToString(CultureInfo.InvariantCulture));
        }

        /// <summary>
        /// Rebuilds the auto filter list from every MS raw item of the injection, in file order,
        /// and makes m_originalFilterList refer to the same collection. It runs from the Injection
        /// setter each time a non-null injection is set.
        /// </summary>
        private void FillFilterList()
        {
            //WARNING: This assumes there is only one data file but gives no indication or error if
            //there is more than one.
            var msDataFiles = Injection.MSRawItems;
            // Clear empties the collection in place. While m_originalFilterList still refers to
            // it, both fields see the cleared and refilled list.
            m_displayFilterList.Clear();
            foreach (var item in msDataFiles)
            {
                // Filters of all files go into one list, so with several files the F-numbers from
                // ProposedChannelName continue across file boundaries.
                foreach (var filter in item.FileHeader.AutoFilters)
                    m_displayFilterList.Add(filter);
            }
            // The reference is shared, not copied. Both fields name one collection until the
            // display list is replaced in OnTableControlCurrentCellShowingDropDown.
            m_originalFilterList = m_displayFilterList; // Used for naming channels if the user does not edit the channel name
        }

        /// <summary>
        /// Prepares the grid: registers the row header renderer, creates the seven unbound columns,
        /// copies each of the action's filter entries into m_localData, binds the grid and sizes
        /// the control. All of this is skipped when a designer host service is found.
        /// </summary>
        private void SetUpControl()
        {
            // Protect against displaying a design time instance of this control.
            if (GetService(typeof(System.ComponentModel.Design.IDesignerHost)) == null)
            {
                // The key must match the CellType given to row header cells in SetupGridColumns.
                m_gridFilters.TableModel.CellModels.Add(RowHeaderCellType,
                                                        new GridRowHeaderCellModel(m_gridFilters.TableModel));
                
                SetupGridColumns();
                // Each item is wrapped in a new FilterPropertiesInfoEntry built from it. The grid
                // edits these wrappers, and the action receives them when FilterProperties is
                // reassigned.
                foreach (var item in Action.FilterProperties)
                    m_localData.Add(new FilterPropertiesInfoEntry(item));
                m_gridFilters.DataSource = m_localData;
                RefreshGrid();
                ResizeControl();
            }
        }

        /// <summary>
        /// Returns the given percentage of the grid width, with the width raised to at least 650
        /// pixels. For a grid 500 wide, max(650, 500) = 650, and 15 percent gives 650 * 15 / 100 =
        /// 97 after integer division; for a grid 1000 wide, 15 percent gives 150.
        /// </summary>
        private int GetWidthPercent(int percent)
        {
            var width = Math.Max(650, m_gridFilters.Width);
            return width*percent/100;
        }

        /// <summary>
        /// Creates the columns in the order Trace, Precursor, Range, Filter, ChannelName,
        /// SmoothingType, SmoothingPoints, which is the order ColumnNumbers assumes. Widths come
        /// from Action.ColumnSizes, so widths saved by OnTableControlResizingColumns are restored
        /// here.
        /// </summary>
        private void SetupGridColumns()
        {
            m_gridFilters.TableDescriptor.ForceEmptyColumns = true;
            m_gridFilters.TableDescriptor.Appearance.RowHeaderCell.CellType = RowHeaderCellType;

            // Defaults are added only when the list is empty, and the seven default percentages
            // add up to 100. ConfigureColumn reads positions 0 to 6, so a stored list must hold at
            // least seven widths.
            if (Action.ColumnSizes.Count == 0)
            {
                // Default sizes
                Action.ColumnSizes.Add(GetWidthPercent(15));
                Action.ColumnSizes.Add(GetWidthPercent(10));
                Action.ColumnSizes.Add(GetWidthPercent(10));
                Action.ColumnSizes.Add(GetWidthPercent(30));
                Action.ColumnSizes.Add(GetWidthPercent(20));
                Action.ColumnSizes.Add(GetWidthPercent(10));
                Action.ColumnSizes.Add(GetWidthPercent(5));
            }

            // Post-increment gives positions 0 to 5 for the first six columns; the last call
            // passes index unchanged as position 6.
            var index = 0;
            ConfigureColumn(TraceColumnName, Resources.MSE_Column_Trace, index++);
            ConfigureColumn(PrecursorColumnName, Resources.MSE_Column_Precursor, index++);
            ConfigureColumn(RangeColumnName, Resources.MSE_Column_MassRange, index++);
            ConfigureColumn(FilterColumnName, Resources.MSE_Column_Filter, index++);
            ConfigureColumn(ChannelNameColumnName, Resources.MSE_Column_ChannelName, index++);
            ConfigureColumn(SmoothingTypeColumnName, Resources.MSE_Column_SmoothingType, index++);
            ConfigureColumn(SmoothingPointsColumnName, Resources.MSE_Column_SmoothingPoints, index);
        }

        /// <summary>
        /// Adds one column whose field is also registered as unbound. Its values are therefore
        /// supplied by OnGridQueryValue and stored by OnGridSaveValue, not read from properties of
        /// the data source.
        /// </summary>
        private void ConfigureColumn(string columnName, string columnResourceName, int columnPosition)
        {
            var column = new GridColumnDescriptor(columnName, columnName, columnResourceName)
                         {
                             Width = Action.ColumnSizes[columnPosition]
                         };
            m_gridFilters.TableDescriptor.Fields.Add(columnName);
            m_gridFilters.TableDescriptor.Columns.Add(column);
            m_gridFilters.TableDescriptor.UnboundFields.Add(column.Name);
        }

        /// <summary>
        /// Reload the grid and resize the control (as is necessary)
        /// </summary>
        private void RefreshGrid()
        {
            // Reload rebuilds the records from m_localData, so added or removed entries exist
            // before ResizeControl totals the row heights.
            m_gridFilters.Table.Reload();
            m_gridFilters.Refresh();
            ResizeControl();
        }

        /// <summary>
        /// Resize our control to show all filters.
        /// </summary>
        private void ResizeControl()
        {
            // Sizes the grid so every row fits without vertical scrolling: the sum of the row
            // heights plus 30 pixels, plus the scroll bar height when a horizontal scroll bar is
            // shown. The control is another 30 pixels taller. With rows totalling 100 pixels and
            // no scroll bar, the grid becomes 130 and the control 160.
            var rowCount = m_gridFilters.TableControl.Model.RowHeights.GetTotal(
                0, m_gridFilters.TableControl.Model.RowCount);
            m_gridFilters.Height = rowCount + 30;

            if (HScroll)
                m_gridFilters.Height += SystemInformation.HorizontalScrollBarHeight;

            Height = m_gridFilters.Height + 30;

            // Called after Height has been updated, so handlers of the height change see the final
            // size.
            OnHeightChanged(new EventArgs());
            m_gridFilters.Refresh();
        }

        /// <summary>
        /// Parses masses and mass ranges separated by the current culture's list separator; each
        /// piece is either one number or low-high. Every piece must parse, or the method returns
        /// false. An empty string yields true with an empty list. With a comma separator,
        /// "100-200,300" gives the ranges 100 to 200 and 300 to 300.
        /// </summary>
        private static bool TryParseMassRange(string value, out List<IMsMassRange> ranges)
        {
            ranges = new List<IMsMassRange>();
            var splitValues = value.Split(new[] { CultureInfo.CurrentCulture.TextInfo.ListSeparator },
                                          StringSplitOptions.RemoveEmptyEntries);

            foreach (var v in splitValues)
            {
                // A piece containing a minus sign must split into exactly two numbers. A leading
                // minus, as in "-5", leaves one part once empty entries are removed, so that piece
                // fails.
                if (v.Contains("-"))
                {
                    var rangeValues = v.Split(new[] { "-" }, StringSplitOptions.RemoveEmptyEntries);
                    double low, high;
                    if (rangeValues.Length == 2 && double.TryParse(rangeValues[0], NumberStyles.Float, CultureInfo.CurrentCulture, out low) &&
                        double.TryParse(rangeValues[1], NumberStyles.Float, CultureInfo.CurrentCulture, out high))
                        ranges.Add(new MsMassRange(low, high));
                    else
                        return false;
                }
                else
                {
                    double val;
                    if (double.TryParse(v, NumberStyles.Float, CultureInfo.CurrentCulture, out val))
                    {
                        // A single mass becomes a range whose low and high are equal.
                        ranges.Add(new MsMassRange(val, val));
                    }
                    else
                        return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Returns the proposed channel name for the given entry.
        /// </summary>
        /// <remarks>We need to look up data in collection</remarks>
        /// <param name="fpiEntry">A filter properties item entry.</param>
        /// <returns>The proposed channel name for the entry.</returns>
        private string ProposedChannelName(FilterPropertiesInfoEntry fpiEntry)
        {
            // The name is built from parts: a TIC or MS prefix, the filter as an F-number or as
            // raw text, _BP for base peak, the mass ranges in brackets for mass range and base
            // peak traces, and a smoothing code with the point count. A mass range trace on the
            // second auto filter with moving average over 7 points gives MS_F2_[…]_MA7. The
            // bracket holds the text from MassRangeHelper.ToInvariantString.
            StringBuilder channelName = new StringBuilder();

            // Always add this prefix to the channel name
            channelName.Append(fpiEntry.Trace == Resources.TraceType_TIC ? "TIC" : "MS");

            // If the filter is the same as one of the original auto filters (not modified by the user)
            // then map the filter name to Fn
            
            int pos = m_originalFilterList.IndexOf(fpiEntry.FilterName);
            if (pos >= 0)
                channelName.AppendFormat("_F{0}", pos + 1);
            else
                channelName.AppendFormat("_{0}", fpiEntry.FilterName);

            if (fpiEntry.Trace == Resources.TraceType_BasePeak)
            {
                channelName.Append("_BP");
            }

            // This applies if the trace has the exact mass range specified and then, in addition,
            // just the range if the channel is base peak.
            if (fpiEntry.Trace == Resources.TraceType_MassRange || fpiEntry.Trace == Resources.TraceType_BasePeak)
            {
                // Null when the range text does not parse; then no bracket part is added, and an
                // empty parse result adds none either.
                var ranges = TryGetSilentMassRanges(fpiEntry.Range);
                if((ranges != null) && (ranges.Count > 0))
                {
                    // Single-point ranges are widened by the mass tolerance before formatting, so
                    // a single mass appears as its tolerance window.
                    var tolerantRanges = ranges.Select(GetTolerantMassRange).ToList();
                    var massRange = MassRangeHelper.ToInvariantString(tolerantRanges);
                    channelName.AppendFormat(CultureInfo.InvariantCulture, "_[{0}", massRange);
                    if ((Injection != null) && (Injection.ProcessingMethod != null))
                    {
                        // When any entered range is a single mass, the tolerance text with its
                        // unit follows the ranges inside the bracket.
                        if (ranges.Any(item => Math.Abs(item.Low - item.High) < double.Epsilon))
                            channelName.AppendFormat(CultureInfo.InvariantCulture, ", {0}", 
                                                     ChannelHelpers.GetTolerantMassWithUnitString(Injection.ProcessingMethod.MsSettings.MassTolerance));
                    }
                    channelName.Append("]");
                }
            }

            // Smoothing adds a code and then the point count, such as _SG9 for Savitzky-Golay over
            // 9 points; None adds nothing.
            if (fpiEntry.SmoothingParams.SmoothingAlgorithm != SmoothingAlgorithm.None)
            {
                switch (fpiEntry.SmoothingParams.SmoothingAlgorithm)
                {
                    case SmoothingAlgorithm.MovingAverage:
                        channelName.Append("_MA");
                        break;
                    case SmoothingAlgorithm.Olympic:
                        channelName.Append("_O");
                        break;
                    case SmoothingAlgorithm.Gaussian:
                        channelName.Append("_G");
                        break;
                    case SmoothingAlgorithm.SavitzkyGolay:
                        channelName.Append("_SG");
                        break;
                }
                channelName.AppendFormat(CultureInfo.InvariantCulture, "{0}", fpiEntry.SmoothingParams.SmoothingPoints);
            }

            return channelName.ToString();
        }

        /// <summary>
        /// Wraps MassRangeHelper.TryParse and turns a failed parse into null, so
        /// ProposedChannelName can leave out the range part without reporting an error.
        /// </summary>
        private List<MassRange> TryGetSilentMassRanges(string ranges)
        {
            List<MassRange> res;
            var parseRes = MassRangeHelper.TryParse(ranges, out res);
            return parseRes.Success ? res : null;
        }

        /// <summary>
        /// If the mass range is a single point, enlarge it anyway(!) to a range using the mass precision from the tolerance settings.
        /// </summary>
        private MassRange GetTolerantMassRange(MassRange range)
        {
            // Only a range whose low equals its high is widened. That also requires a processing
            // method with MS settings and an enabled mass tolerance that has a value; every other
            // range is returned as given.
            if ((Injection != null) &&  (Math.Abs(range.High - range.Low) < double.Epsilon))
            {
                var processingMethod = Injection.TryGetProcessingMethod();
                if ((processingMethod != null) &&
                    (processingMethod.MsSettings != null) && 
                    (processingMethod.MsSettings.MassTolerance != null) &&
                    processingMethod.MsSettings.MassTolerance.IsEnabled && 
                    (processingMethod.MsSettings.MassTolerance.Tolerance != null))
                {
                    if (processingMethod.MsSettings.MassTolerance.Tolerance.Value.HasValue)
                    {
                        // The tolerance builds the window around the single mass, and its bounds
                        // are copied into a MassRange, the type ProposedChannelName formats.
                        var tolerantRange = processingMethod.MsSettings.MassTolerance.GetTolerantMassRange(range.Low);
                        return new MassRange(tolerantRange.Low, tolerantRange.High);
                    }
                }
            }
            return range;
        }

        /// <summary>
        /// Removes the entries of the selected records from m_localData, hands the shortened
        /// collection to the action and reloads the grid. Nothing happens when the table has no
        /// records.
        /// </summary>
        private void DeleteSelectedItem()
        {
            if (m_gridFilters.Table.GetRecordCount() > 0)
            {
                m_gridFilters.BeginUpdate();
                foreach (SelectedRecord rec in m_gridFilters.Table.SelectedRecords)
                {
                    // The record's data object is the entry held in m_localData, so removing it
                    // there removes the row once the grid reloads.
                    var entry = rec.Record.GetData() as FilterPropertiesInfoEntry;
                    m_localData.Remove(entry);
                }
                Action.FilterProperties = m_localData;
                m_gridFilters.EndUpdate(false);
                RefreshGrid();
                ResizeControl();
            }
        }

        /// <summary>
        /// Copies the current cell's value into the same column of every record below the current
        /// one. The copy goes through UpdateRecord, so each changed row gets a newly proposed
        /// channel name unless its name was typed. F9 and the context menu reach this method. A
        /// read-only column is skipped entirely, and read-only cells are skipped row by row.
        /// </summary>
        private void FillDown()
        {
            GridCurrentCell gridCC = m_gridFilters.TableControl.CurrentCell;
            // ColIndexToField turns the grid column index into an index into the visible column
            // descriptors, which gives the column's name.
            var columDescriptorIndex = m_gridFilters.TableDescriptor.ColIndexToField(gridCC.ColIndex);
            var visibleColDescriptor = m_gridFilters.TableDescriptor.VisibleColumns[columDescriptorIndex];

            if (visibleColDescriptor != null && gridCC.Renderer != null)
            {
                var rowIndex = gridCC.RowIndex;

                var colDescriptor = m_gridFilters.TableDescriptor.Columns[visibleColDescriptor.Name];

                if (colDescriptor != null && !colDescriptor.ReadOnly)
                {
                    bool allEditEventsSucceeded = true;
                    var styleInfo = m_gridFilters.TableControl.GetTableViewStyleInfo(gridCC.RowIndex, gridCC.ColIndex);
                    var currentRecord = styleInfo.TableCellIdentity.DisplayElement.GetRecord();

                    if (currentRecord != null)
                    {
                        // Just copy from the current cell's value.  This is easy!
                        object value = gridCC.Renderer.GetCellValue();

                        // A cell in edit mode is committed first, so its own record holds the
                        // value being copied. If EndEdit throws, nothing is copied and the cell is
                        // only repainted.
                        if (gridCC.IsEditing)
                        {
                            try
                            {
                                gridCC.EndEdit();
                            }
                            catch
                            {
                                allEditEventsSucceeded = false;
                            }
                        }

                        if (allEditEventsSucceeded)
                        {
                            m_gridFilters.BeginUpdate();

                            // Records are walked by their index in the table, starting after the
                            // current record, so rows above it are never changed. For the record
                            // at index 1 of 4, records 2 and 3 are updated.
                            var currentRow = m_gridFilters.Table.Records.IndexOf(currentRecord);
                            for (int i = currentRow+1; i < m_gridFilters.Table.Records.Count; i++)
                            {
                                var record = m_gridFilters.Table.Records[i];
                                UpdateRecord(record, value, colDescriptor, gridCC.ColIndex);
                            }
                            // Returns the current cell to where the user started; EndUpdate(true)
                            // then repaints the grid once for all of the changes.
                            gridCC.MoveTo(rowIndex, gridCC.ColIndex);
                            m_gridFilters.EndUpdate(true);
                            Refresh();
                        }
                        else
                        {
                            gridCC.Invalidate();
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Writes a value into one record's column inside a BeginEdit/EndEdit pair and raises the
        /// table's changing and changed events around the write. If the row's channel name was not
        /// typed and the column affects the name, the entry is also updated directly and a new
        /// proposed name is written. Read-only cells, such as the Precursor of a TIC row, are left
        /// unchanged.
        /// </summary>
        private void UpdateRecord(Record r, object value, GridColumnDescriptor colDescriptor, int colIndex)
        {
            var styleInfo = m_gridFilters.TableControl.GetTableViewStyleInfo(r.GetRowIndex(), colIndex);
            if (!styleInfo.ReadOnly)
            {
                m_gridFilters.Table.RaiseRecordValueChanging(new RecordValueChangingEventArgs
                                                             (r, colDescriptor.Name, colDescriptor.FieldDescriptor, value));

                r.BeginEdit();
                r.SetValue(colDescriptor.MappingName, value);

                // The entry fields are set here as well as through SetValue, so
                // ProposedChannelName reads the new value from the entry within this edit.
                var rawData = r.GetData() as FilterPropertiesInfoEntry;
                if ((rawData != null) && (rawData.ChannelNameEdited == false))
                {
                    // Precursor and ChannelName are not in this list, so copying either of them
                    // leaves the proposed name as it is.
                    if (colDescriptor.MappingName == TraceColumnName ||
                        colDescriptor.MappingName == RangeColumnName ||
                        colDescriptor.MappingName == FilterColumnName ||
                        colDescriptor.MappingName == SmoothingTypeColumnName ||
                        colDescriptor.MappingName == SmoothingPointsColumnName)
                    {
                        if (colDescriptor.MappingName == TraceColumnName)
                        {
                            rawData.Trace = value.ToString();
                        }
                        if (colDescriptor.MappingName == RangeColumnName)
                        {
                            rawData.Range = value.ToString();
                        }
                        if (colDescriptor.MappingName == FilterColumnName)
                        {
                            rawData.FilterName = value.ToString();
                        }

                        if (colDescriptor.MappingName == SmoothingTypeColumnName)
                        {
                            // Text matching none of the four algorithm strings, including the None
                            // string, leaves SmoothingAlgorithm as it was.
                            var sVal = value.ToString();
                            if (sVal == Resources.SmoothingFilter_MovingAverage)
                            {
                                rawData.SmoothingParams.SmoothingAlgorithm = SmoothingAlgorithm.MovingAverage;
                            }
                            if (sVal == Resources.SmoothingFilter_Olympic)
                            {
                                rawData.SmoothingParams.SmoothingAlgorithm = SmoothingAlgorithm.Olympic;
                            }
                            if (sVal == Resources.SmoothingFilter_Gaussian)
                            {
                                rawData.SmoothingParams.SmoothingAlgorithm = SmoothingAlgorithm.Gaussian;
                            }
                            if (sVal == Resources.SmoothingFilter_SavitzkyGolay)
                            {
                                rawData.SmoothingParams.SmoothingAlgorithm = SmoothingAlgorithm.SavitzkyGolay;
                            }
                        }   

                        if (colDescriptor.MappingName == SmoothingPointsColumnName)
                        {
                            // A value that does not convert to an integer is ignored, and the old
                            // point count stays.
                            try
                            {
                                var points = Convert.ToInt32(value);
                                rawData.SmoothingParams.SmoothingPoints = points;

                            }
                            catch (Exception)
                            {
                            }
                        }
                        // The name is written through SetValue, so the ChannelName cell of this
                        // row changes in the same edit.
                        var suggestedName = ProposedChannelName(rawData);
                        r.SetValue(ChannelNameColumnName, suggestedName);
                    }
                }

                // The changed event is raised only when EndEdit reports success.
                if (r.EndEdit())
                {
                    m_gridFilters.Table.RaiseRecordValueChanged(new RecordValueChangedEventArgs
                                                                (r, colDescriptor.Name, colDescriptor.FieldDescriptor));
                }
            }
        }

        /// <summary>
        /// Supplies each unbound column's value from the row's entry. Smoothing type is shown as
        /// the localized algorithm name. Smoothing points are left unset when smoothing is None, so
        /// that cell shows no number.
        /// </summary>
        private void OnGridQueryValue(object sender, FieldValueEventArgs e)
        {
            var entry = e.Record.GetData() as FilterPropertiesInfoEntry;

            if (entry != null)
            {
                switch (e.Field.Name)
                {
                    case TraceColumnName:
                        e.Value = entry.Trace;
                        break;

                    case PrecursorColumnName:
                        e.Value = entry.Precursor;
                        break;

                    case RangeColumnName:
                        e.Value = entry.Range;
                        break;

                    case FilterColumnName:
                        e.Value = entry.FilterName;
                        break;

                    case ChannelNameColumnName:
                        e.Value = entry.ChannelName;
                        break;

                    case SmoothingTypeColumnName:
                        e.Value = entry.SmoothingParams.SmoothingAlgorithm.ToLocalizedString();
                        break;

                    case SmoothingPointsColumnName:
                        if (entry.SmoothingParams.SmoothingAlgorithm != SmoothingAlgorithm.None)
                            e.Value = entry.SmoothingParams.SmoothingPoints;
                        break;
                }
            }
        }

        /// <summary>
        /// Styles record cells. Trace, Filter, smoothing type and smoothing points become combos
        /// with their choice lists, and rows whose trace is TIC get a locked, grey Precursor and
        /// Range. Exclusive combos accept only listed values; the Filter combo is editable, so a
        /// filter name that is not offered can be typed.
        /// </summary>
        private void OnQueryCellStyleInfo(object sender, GridTableCellStyleInfoEventArgs e)
        {
            if (e.TableCellIdentity.TableCellType == GridTableCellType.AlternateRecordFieldCell ||
                e.TableCellIdentity.TableCellType == GridTableCellType.RecordFieldCell)
            {
                if (e.TableCellIdentity.Column != null
                    && e.TableCellIdentity.RowIndex != -1)
                {
                    var r = e.TableCellIdentity.DisplayElement.GetRecord();

                    if (e.TableCellIdentity.Column.Name == TraceColumnName)
                    {
                        e.Style.CellType = "ComboBox";
                        e.Style.DropDownStyle = GridDropDownStyle.Exclusive;
                        e.Style.ChoiceList = m_traceList;
                    }
                    else if (e.TableCellIdentity.Column.Name == PrecursorColumnName)
                    {
                        // The trace is read through the record indexer each time the style is
                        // queried, so the lock follows the current Trace value.
                        var traceName = r[TraceColumnName].ToString();
                        if (traceName == Resources.TraceType_TIC)
                        {
                            e.Style.ReadOnly = true;
                            e.Style.BackColor = Color.LightGray;
                            e.Style.Text = string.Empty;
                        }
                    }
                    else if (e.TableCellIdentity.Column.Name == RangeColumnName)
                    {
                        var traceName = r[TraceColumnName].ToString();
                        if (traceName == Resources.TraceType_TIC)
                        {
                            e.Style.ReadOnly = true;
                            e.Style.BackColor = Color.LightGray;
                            e.Style.Text = string.Empty;
                        }
                    }
                    else if (e.TableCellIdentity.Column.Name == FilterColumnName)
                    {
                        e.Style.CellType = "ComboBox";
                        e.Style.DropDownStyle = GridDropDownStyle.Editable;
                        e.Style.ChoiceList = m_displayFilterList;
                    }
                    else if (e.TableCellIdentity.Column.Name == SmoothingTypeColumnName)
                    {
                        e.Style.CellType = "ComboBox";
                        e.Style.DropDownStyle = GridDropDownStyle.Exclusive;
                        e.Style.ChoiceList = m_smoothingList;
                    }
                    else if (e.TableCellIdentity.Column.Name == SmoothingPointsColumnName)
                    {
                        var smoothingType = r[SmoothingTypeColumnName].ToString();
                        // Points are locked while smoothing is None; otherwise the odd point
                        // counts from 3 to 999 are offered.
                        if (smoothingType == Resources.SmoothingFilter_None)
                        {
                            e.Style.ReadOnly = true;
                            e.Style.BackColor = Color.LightGray;
                            e.Style.Text = string.Empty;
                        }
                        else
                        {
                            e.Style.CellType = "ComboBox";
                            e.Style.DropDownStyle = GridDropDownStyle.Exclusive;
                            e.Style.ChoiceList = m_smoothingPointsList;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Hides the tooltip as the pointer leaves a cell, so a tip does not stay over the next
        /// cell.
        /// </summary>
        private void OnTableControlCellMouseHoverLeave(object sender, GridTableControlCellMouseEventArgs e)
        {
            if (m_toolTip != null && m_toolTip.Active)
                m_toolTip.Active = false;
        }

        /// <summary>
        /// Shows the full text of a Precursor, Range, Filter or ChannelName cell as a tooltip when
        /// that text, measured in the cell's font, is wider than the column. Only rows with an
        /// index above 1 and below the model's RowCount are handled. Wide text in any other column
        /// produces an empty tip.
        /// </summary>
        private void OnTableControlCellMouseHoverEnter(object sender, GridTableControlCellMouseEventArgs e)
        {
            if (e.Inner.RowIndex > 1 && e.Inner.RowIndex < m_gridFilters.TableModel.RowCount)
            {
                // The Graphics object is only used for measuring text and is disposed at the end
                // of this branch.
                var graph = this.CreateGraphics();
                var styleInfo = m_gridFilters.TableControl.GetTableViewStyleInfo(e.Inner.RowIndex, e.Inner.ColIndex);

                if (m_gridFilters.TableModel.ColWidths[e.Inner.ColIndex] <
                    graph.MeasureString(styleInfo.Text, styleInfo.GdipFont).Width)
                {
                    var r = m_gridFilters.Table.DisplayElements[e.Inner.RowIndex] as GridRecordRow;
                    if (r != null)
                    {
                        string tip = string.Empty;
                        if (e.Inner.ColIndex == (int)ColumnNumbers.Precursor)
                            tip = r.ParentRecord.GetValue(PrecursorColumnName).ToString();
                        else if (e.Inner.ColIndex == (int) ColumnNumbers.Range)
                            tip = r.ParentRecord.GetValue(RangeColumnName).ToString();
                        else if (e.Inner.ColIndex == (int) ColumnNumbers.FilterName)
                            tip = r.ParentRecord.GetValue(FilterColumnName).ToString();
                        else if (e.Inner.ColIndex == (int) ColumnNumbers.ChannelName)
                            tip = r.ParentRecord.GetValue(ChannelNameColumnName).ToString();
                        m_toolTip.SetToolTip(m_gridFilters.TableControl, tip);
                        m_toolTip.Active = true;
                    }
                }
                graph.Dispose();
            }
        }

        /// <summary>
        /// Resets the click counter when another cell becomes current, so the two-click rule in
        /// OnTableControlCellClick counts clicks per cell.
        /// </summary>
        private void OnTableControlCurrentCellActivating(object sender, GridTableControlCurrentCellActivatingEventArgs e)
        {
            m_numberOfClicksOnCurrentCell = 0;
        }

        /// <summary>
        /// Handles three cases in order. Any click on the add-new row appends an entry. A right
        /// click on a row above index 1 opens the context menu. A left click on an editable record
        /// cell is cancelled the first time and starts editing on the next click on the same cell.
        /// </summary>
        private void OnTableControlCellClick(object sender, GridTableControlCellClickEventArgs e)
        {
            // The bounds checks keep the DisplayElements lookup inside the list before the
            // element's kind is tested.
            if (e.Inner.ColIndex > 0 && e.Inner.RowIndex < e.TableControl.Table.DisplayElements.Count
                && e.Inner.RowIndex >= 0 && e.TableControl.Table.DisplayElements[e.Inner.RowIndex].Kind == DisplayElementKind.AddNewRecord)
            {
                // First check if the user clicked on the new row label
                OnAddFieldClick(sender, EventArgs.Empty); // Add new record
                e.Inner.Cancel = true;
                return;
            }

            // Cancelling stops the grid's own handling of the click; the menu then opens at the
            // mouse position converted to grid coordinates.
            if (e.Inner.RowIndex > 1 && e.Inner.MouseEventArgs.Button == MouseButtons.Right)
            {
                e.Inner.Cancel = true;
                m_contextMenuStripEx.Show(m_gridFilters, m_gridFilters.PointToClient(MousePosition));
                return;
            }

            if (e.Inner.MouseEventArgs.Button == MouseButtons.Left)
            {
                var tableCellStyle = e.TableControl.GetTableViewStyleInfo(e.Inner.RowIndex, e.Inner.ColIndex);
                if (tableCellStyle.TableCellIdentity.TableCellType == GridTableCellType.RecordFieldCell ||
                    tableCellStyle.TableCellIdentity.TableCellType == GridTableCellType.AlternateRecordFieldCell)
                {
                    // prevent drop down button in read-only cells?
                    if(!tableCellStyle.ReadOnly)
                    {
                    // Not the most elegant answer here, but we have to check the number of clicks on this
                    // cell's renderer to determine whether or not to put it into edit mode.  This avoids
                    // us from being forced to have the drop-down button showing in the cell.
                        m_numberOfClicksOnCurrentCell++;
                        // The first click makes the count 1 and is cancelled. The second makes it
                        // 2 and calls BeginEdit, and later clicks also edit until
                        // OnTableControlCurrentCellActivating resets the count.
                        if (m_numberOfClicksOnCurrentCell > 1)
                        {
                            e.TableControl.CurrentCell.BeginEdit();
                        }
                        else
                        {
                            e.Inner.Cancel = true;
                        }
                    }
                }
            }
        }

        // Invoked when the user clicks the add-new row
        private void OnAddFieldClick(object sender, EventArgs e)
        {
            // Appends one entry. The first row gets defaults: mass range trace, empty precursor
            // and range, the first auto filter, and smoothing from the processing method or else
            // None with 3 points. Later rows copy the last row. A proposed name is then set, the
            // collection is handed to the action, and the grid is reloaded and resized.
            m_gridFilters.BeginUpdate();
            FilterPropertiesInfoEntry entry;
            if (m_localData.Count == 0)
            {
                entry = new FilterPropertiesInfoEntry
                {
                    Trace = Resources.TraceType_MassRange,
                    Precursor = string.Empty,
                    Range = string.Empty,
                    FilterName = "",
                    ChannelNameEdited = false,
                    SmoothingParams = new SmoothingParameters
                    {
                        SmoothingAlgorithm = SmoothingAlgorithm.None, 
                        SmoothingPoints = 3
                    }
                };

                // Set filter name to the first original auto filter if there is any.
                if (m_originalFilterList.Count > 0)
                {
                    entry.FilterName = m_originalFilterList[0];
                }

                // Smoothing from the processing method replaces the None and 3-point defaults;
                // NumberOfPoints is converted with Convert.ToInt32.
                if ((Injection != null) && (Injection.ProcessingMethod != null) 
                    && (Injection.ProcessingMethod.MsSettings != null) && (Injection.ProcessingMethod.MsSettings.Smoothing != null))
                {
                    entry.SmoothingParams.SmoothingAlgorithm = Injection.ProcessingMethod.MsSettings.Smoothing.UsedAlgorithm;
                    entry.SmoothingParams.SmoothingPoints =
                        Convert.ToInt32(Injection.ProcessingMethod.MsSettings.Smoothing.NumberOfPoints.Value);
                }
            }
            else
            {
                // The copy keeps the last row's trace, ranges, filter and smoothing, so each added
                // row repeats the most recent settings.
                var lastEntry = m_localData[m_localData.Count - 1];
                entry = new FilterPropertiesInfoEntry(lastEntry); // Make a copy
                // Only the copy has its flag cleared; the existing last row keeps the name the user typed.
                entry.ChannelNameEdited = false;
            }

            // The new row always starts with a proposed name, even when the copied row had a typed
            // one.
            var suggestedName = ProposedChannelName(entry);
            entry.ChannelName = suggestedName;

            m_localData.Add(entry);

            Action.FilterProperties = m_localData;
            m_gridFilters.EndUpdate(false);
            RefreshGrid();
            ResizeControl();
        }

        /// <summary>
        /// Delete removes the selected rows only when the current cell is not in edit mode, so
        /// Delete inside an edited cell still acts on its text. F9 fills down in any mode, because
        /// FillDown commits an open edit itself.
        /// </summary>
        private void OnTableControlCurrentCellKeyDown(object sender, GridTableControlKeyEventArgs e)
        {
            if (!(m_gridFilters.TableControl.CurrentCell.IsEditing == true)
                && e.Inner.KeyData == Keys.Delete)
            {
                DeleteSelectedItem();
                e.Inner.Handled = true;
            }

            if (e.Inner.KeyData == Keys.F9)
            {
                FillDown();
                e.Inner.Handled = true;
            }
        }

        /// <summary>
        /// Paints the add-new row. The cell's renderer draws first, then the AddMSExtractionFilter
        /// caption is drawn centred in blue over the cell bounds, and Cancel is set once the
        /// caption is drawn.
        /// </summary>
        private void OnTableControlCellDrawn(object sender, GridTableControlDrawCellEventArgs e)
        {
            var svc = e.Inner.Style as Syncfusion.Windows.Forms.Grid.Grouping.GridTableCellStyleInfo;
            if (svc != null && svc.TableCellIdentity != null)
            {
                if ((svc.TableCellIdentity.TableCellType == GridTableCellType.AddNewRecordFieldCell))
                {
                    e.Inner.Renderer.Draw(e.Inner.Graphics, e.Inner.Bounds,
                                          e.Inner.RowIndex, e.Inner.ColIndex, e.Inner.Style);

                    var drawRect = e.Inner.Bounds;
                    using (var formatter = new StringFormat())
                    {
                        formatter.LineAlignment = StringAlignment.Center;
                        formatter.Alignment = StringAlignment.Center;

                        // write caption on AddNew row unbound cells
                        var text = Resources.AddMSExtractionFilter;
                        e.Inner.Graphics.DrawString(text,
                                                    e.Inner.Style.GdipFont,
                                                    Brushes.Blue,
                                                    drawRect,
                                                    formatter);
                        e.Inner.Cancel = true;
                    }
                }
            }
        }

        /// <summary>
        /// Turns the add-new row into one covered cell, starting at column 1 and spanning all
        /// visible columns. OnTableControlCellDrawn therefore draws one caption across the row. For
        /// seven visible columns, the range is one row high and seven columns wide.
        /// </summary>
        private void OnQueryCoveredRange(object sender, GridTableQueryCoveredRangeEventArgs e)
        {
            if (e.ColIndex > 0 && e.RowIndex < e.Table.DisplayElements.Count && e.RowIndex >= 0 &&
                e.Table.DisplayElements[e.RowIndex].Kind == DisplayElementKind.AddNewRecord)
            {
                // The add-new cell background is set on the table appearance each time this row is
                // queried.
                e.Table.Appearance.AddNewRecordFieldCell.BackColor = Color.AliceBlue;

                e.Range = GridRangeInfo.FromTlhw(e.RowIndex, 1, 1, m_gridFilters.TableDescriptor.VisibleColumns.Count);
                e.Handled = true;
            }
        }

        /// <summary>
        /// Even with expand columns, the last column doesn't expand when the control - which resides on an extract channel tab embedded in a larger group box -
        /// gets resized (when the user drags a window divider).  However, if the user then uses a tab's splitter to reduce the width of the area in which the gear box
        /// resides and increases the space within the tab displaying other child controls, the gear box control correctly expands the last column in the gear box control's
        /// grid as appropriate.  This code fixes of that behavior even though it gets hair-y and smells a little bit inconsistent with the API.
        /// </summary>
        /// <param name="e">see base event args docs.</param>
        protected override void OnLoad(System.EventArgs e)
        {
            base.OnLoad(e);
            // The autosizer is built only outside design mode and is not kept in a field.
            if (!this.DesignMode)
                new GridLastColumnAutosizer(m_gridFilters);
        }

        /// <summary>
        /// Clears the top border of record row header cells before they are drawn.
        /// </summary>
        private void OnGridDrawCell(object sender, Syncfusion.Windows.Forms.Grid.Grouping.GridTableControlDrawCellEventArgs e)
        {
            var svc = e.Inner.Style as Syncfusion.Windows.Forms.Grid.Grouping.GridTableCellStyleInfo;
            if (svc != null && svc.TableCellIdentity != null)
            {
                if ((svc.TableCellIdentity.TableCellType == GridTableCellType.RecordRowHeaderCell))
                {
                    // Hide the grey unpainted header line
                    svc.Borders.Top = GridBorder.Empty;
                }
            }
        }

        /// <summary>
        /// Stores an edited unbound value into the row's entry, the reverse of OnGridQueryValue,
        /// and then reassigns m_localData to Action.FilterProperties, so the action holds the
        /// edited rows after every save. A null value is stored as an empty string.
        /// </summary>
        private void OnGridSaveValue(object sender, FieldValueEventArgs e)
        {
            var s = e.Value == null ? string.Empty : e.Value.ToString();
            var entry = e.Record.GetData() as FilterPropertiesInfoEntry;

            if (entry != null)
            {
                switch (e.Field.Name)
                {
                    case TraceColumnName:
                        entry.Trace = s;
                        break;

                    case PrecursorColumnName:
                        entry.Precursor = s;
                        break;

                    case RangeColumnName:
                        entry.Range = s;
                        break;

                    case FilterColumnName:
                        entry.FilterName = s;
                        break;

                    case ChannelNameColumnName:
                        entry.ChannelName = s;
                        break;

                    case SmoothingTypeColumnName:
                        // The text is matched against each algorithm's localized name, the same
                        // strings OnGridQueryValue shows; unmatched text leaves the algorithm
                        // unchanged.
                        if (s == SmoothingAlgorithm.None.ToLocalizedString())
                            entry.SmoothingParams.SmoothingAlgorithm = SmoothingAlgorithm.None;
                        else if (s == SmoothingAlgorithm.MovingAverage.ToLocalizedString())
                            entry.SmoothingParams.SmoothingAlgorithm = SmoothingAlgorithm.MovingAverage;
                        else if (s == SmoothingAlgorithm.Gaussian.ToLocalizedString())
                            entry.SmoothingParams.SmoothingAlgorithm = SmoothingAlgorithm.Gaussian;
                        else if (s == SmoothingAlgorithm.Olympic.ToLocalizedString())
                            entry.SmoothingParams.SmoothingAlgorithm = SmoothingAlgorithm.Olympic;
                        else if (s == SmoothingAlgorithm.SavitzkyGolay.ToLocalizedString())
                            entry.SmoothingParams.SmoothingAlgorithm = SmoothingAlgorithm.SavitzkyGolay;
                        break;

                    case SmoothingPointsColumnName:
                        // Convert.ToInt32 expects integer text, such as the entries of the points
                        // list.
                        entry.SmoothingParams.SmoothingPoints = Convert.ToInt32(s);
                        break;
                }

            }
            Action.FilterProperties = m_localData;
        }

        private void OnTableControlResizingColumns(object sender, GridTableControlResizingColumnsEventArgs e)
        {
            // When a column drag ends, the width of every column is stored in descriptor order,
            // the order in which SetupGridColumns reads them back by position.
            if (e.Inner.Reason == GridResizeCellsReason.MouseUp)
            {
                var sizes = new List<int>();

                foreach (GridColumnDescriptor column in m_gridFilters.TableDescriptor.Columns)
                {
                    sizes.Add(column.Width);
                }
                Action.ColumnSizes = sizes;
            }
        }

        private void OnTableControlResizingRows(object sender, GridTableControlResizingRowsEventArgs e)
        {
            //The user or the API resized the rows - we must update the control height to reflect the change.

            this.ResizeControl();
        }

        /// <summary>
        /// Rebuilds the Filter combo's choices for the current row before it opens. The Precursor
        /// and Range texts are parsed into the mass ranges and product mass ranges of a
        /// MassTraceSettings built from the processing method. These go to an MsFilterComboBox,
        /// whose items become the new display list.
        /// </summary>
        private void OnTableControlCurrentCellShowingDropDown(object sender, GridTableControlCurrentCellShowingDropDownEventArgs e)
        {
            var gridCC = e.TableControl.CurrentCell;
            var styleInfo = e.TableControl.GetTableViewStyleInfo(gridCC.RowIndex, gridCC.ColIndex);
            if (styleInfo.TableCellIdentity.Column.Name == FilterColumnName)
            {
                // Model columns follow ColumnNumbers: 2 is Precursor and 3 is Range. A null cell
                // value becomes an empty string, which parses to no ranges.
                var massRanges01 = ((GridStyleInfo) m_gridFilters.TableModel[gridCC.RowIndex, 2]).CellValue;
                var s1 = massRanges01 == null ? string.Empty : massRanges01.ToString();

                var massRanges02 = ((GridStyleInfo)m_gridFilters.TableModel[gridCC.RowIndex, 3]).CellValue;
                var s2 = massRanges02 == null ? string.Empty : massRanges02.ToString();

                // Create the combo box
                var tempFilterComboBox = new MsFilterComboBox();

                var data = new MassTraceSettings(Injection.ProcessingMethod);

                tempFilterComboBox.Injection = Injection;

                List<IMsMassRange> massRangesFromChannelName;
                // Text that fails to parse adds no ranges instead of stopping the drop-down.
                if (TryParseMassRange(s1, out massRangesFromChannelName))
                    data.SignalExtraction.MassRanges.AddMany(massRangesFromChannelName);
                List<IMsMassRange> massRangesFromProductMassChannelName;
                if (TryParseMassRange(s2, out massRangesFromProductMassChannelName))
                    data.SignalExtraction.ProductMassRanges.AddMany(massRangesFromProductMassChannelName);
                tempFilterComboBox.MassRanges = data.SignalExtraction.MassRanges;
                tempFilterComboBox.ProductMassRanges = data.SignalExtraction.ProductMassRanges;

                // A new collection replaces the field, so m_originalFilterList keeps the auto
                // filters it referred to, and F-number naming does not follow this per-row list.
                m_displayFilterList = new StringCollection();
                foreach (var item in tempFilterComboBox.Items)
                {
                    m_displayFilterList.Add(item.ToString());
                }

                // Only a combo renderer gets the rebuilt list, shown with up to 15 visible rows;
                // other renderers keep their list.
                var gccbCellRenderer = gridCC.Renderer as GridComboBoxCellRenderer;

                if (gccbCellRenderer != null)
                {
                    gccbCellRenderer.ListBoxPart.DataSource = m_displayFilterList;
                    gccbCellRenderer.ListBoxPart.DropDownRows = 15;
                }
            }
        }

        private void OnDeleteToolStripMenuItemClick(object sender, EventArgs e)
        {
            // The handler acts only when the sender is the delete menu item.
            var tsmi = sender as ToolStripMenuItem;

            if (tsmi == m_deleteToolStripMenuItem)
            {
                DeleteSelectedItem();
            }
        }

        private void OnFillDownToolStripMenuItemClick(object sender, EventArgs e)
        {
            // The handler acts only when the sender is the fill-down menu item.
            var tsmi = sender as ToolStripMenuItem;

            if (tsmi == m_fillDownToolStripMenuItem)
            {
                FillDown();
            }
        }

        // Propagates the valid cell value to the underlying raw data list
        private void OnTableControlCurrentCellEditingComplete(object sender,
                                                              GridTableControlEventArgs e)
        {
            // Regenerates the proposed channel name when an edit completes. A snapshot entry is
            // built from the text shown in the row's cells and is used only for naming, so the
            // name reflects the displayed values. An edit of the ChannelName cell itself marks the
            // name as typed, and later edits then leave it alone.
            var currentCell = m_gridFilters.TableControl.CurrentCell;
            var style = m_gridFilters.Table.GetTableCellStyle(currentCell.RowIndex, currentCell.ColIndex);
            var gridName = style.TableCellIdentity.Column.Name;
            var entry = style.TableCellIdentity.DisplayElement.GetRecord().GetData() as FilterPropertiesInfoEntry;

            if (entry != null)
            {
                var newEntry = new FilterPropertiesInfoEntry
                               {
                                   Trace = m_gridFilters.TableControl.Model[currentCell.RowIndex, 
                                                                            (int) ColumnNumbers.Trace].Text,
                                   Precursor = m_gridFilters.TableControl.Model[currentCell.RowIndex, 
                                                                            (int) ColumnNumbers.Precursor].Text,
                                   Range = m_gridFilters.TableControl.Model[currentCell.RowIndex, 
                                                                            (int) ColumnNumbers.Range].Text,
                                   FilterName = m_gridFilters.TableControl.Model[currentCell.RowIndex, 
                                                                            (int) ColumnNumbers.FilterName].Text
                               };

                // Smoothing text maps to an algorithm by localized name, and unmatched text keeps
                // the algorithm SmoothingParameters starts with. Points become 0 for None and for
                // text that throws FormatException.
                var smoothingControl = new SmoothingParameters();

                var smoothingString = m_gridFilters.TableControl.Model[currentCell.RowIndex, 
                                                                            (int) ColumnNumbers.SmoothingType].Text;
                if (smoothingString == SmoothingAlgorithm.None.ToLocalizedString())
                    smoothingControl.SmoothingAlgorithm = SmoothingAlgorithm.None;
                else if (smoothingString == SmoothingAlgorithm.MovingAverage.ToLocalizedString())
                    smoothingControl.SmoothingAlgorithm = SmoothingAlgorithm.MovingAverage;
                else if (smoothingString == SmoothingAlgorithm.Gaussian.ToLocalizedString())
                    smoothingControl.SmoothingAlgorithm = SmoothingAlgorithm.Gaussian;
                else if (smoothingString == SmoothingAlgorithm.Olympic.ToLocalizedString())
                    smoothingControl.SmoothingAlgorithm = SmoothingAlgorithm.Olympic;
                else if (smoothingString == SmoothingAlgorithm.SavitzkyGolay.ToLocalizedString())
                    smoothingControl.SmoothingAlgorithm = SmoothingAlgorithm.SavitzkyGolay;

                if (smoothingControl.SmoothingAlgorithm == SmoothingAlgorithm.None)
                {
                    smoothingControl.SmoothingPoints = 0;
                }
                else
                {
                    try
                    {
                        smoothingControl.SmoothingPoints =
                            Convert.ToInt32(
                                m_gridFilters.TableControl.Model[currentCell.RowIndex, (int)ColumnNumbers.SmoothingPoints].Text);
                    }
                    catch (FormatException)
                    {
                        smoothingControl.SmoothingPoints = 0;
                    }
                }
                newEntry.SmoothingParams = smoothingControl;
                
                if (gridName == ChannelNameColumnName)  // Important - don't set the user's value to the proposed; this check must come before the check for a changed value below.
                    entry.ChannelNameEdited = true;
                else if (!entry.ChannelNameEdited)
                {   // The user didn't type the channel name, re-generate it.
                    var suggestedName = ProposedChannelName(newEntry);
                    entry.ChannelName = suggestedName;
                }
            }
        }

        private void OnTableControlCurrentCellCloseDropDown(object sender, GridTableControlPopupClosedEventArgs e)
        {
            // Commits the choice as soon as a Trace, smoothing type, Filter or points combo
            // closes. Saving, renaming and dependent styles, such as the grey Precursor and Range
            // of a TIC row, then apply without leaving the cell.
            var currentCell = m_gridFilters.TableControl.CurrentCell;
            if (currentCell.ColIndex == (int)ColumnNumbers.Trace ||
                currentCell.ColIndex == (int) ColumnNumbers.SmoothingType ||
                currentCell.ColIndex == (int)ColumnNumbers.FilterName ||
                currentCell.ColIndex == (int)ColumnNumbers.SmoothingPoints)
            {
                currentCell.EndEdit();
                Refresh();
            }
        }

        private void OnCurrentCellValidating(object sender, GridTableControlCancelEventArgs e)
        {
            // Checks a cell before its value is accepted: Precursor and Range text must parse as
            // mass ranges, and ChannelName text must pass the validator. On failure, the cell's
            // error message and exception are set without a message box, and the change is
            // cancelled.
            var val = e.TableControl.CurrentCell.Renderer.ControlText;
            List<IMsMassRange> parsedMassRange;
            // Range and precursor mass range 
            if ((e.TableControl.CurrentCell.ColIndex == (int)ColumnNumbers.Range ||
                e.TableControl.CurrentCell.ColIndex == (int)ColumnNumbers.Precursor) &&
                !TryParseMassRange(val, out parsedMassRange))
            {
                e.TableControl.CurrentCell.ErrorMessage = Resources.ErrorInvalidMassRange;
                e.TableControl.CurrentCell.Exception = new System.Exception(Resources.ErrorInvalidMassRange);
                e.TableControl.CurrentCell.ShowErrorMessageBox = false;
                e.Inner.Cancel = true;
            }
            string errorMsg;

            // Validate the channel name
            if (e.TableControl.CurrentCell.ColIndex == (int)ColumnNumbers.ChannelName &&
                !ChannelNameValidator.Validate(val, out errorMsg))
            {
                e.TableControl.CurrentCell.ErrorMessage = errorMsg;
                e.TableControl.CurrentCell.Exception = new System.Exception(errorMsg);
                e.TableControl.CurrentCell.ShowErrorMessageBox = false;
                e.Inner.Cancel = true;
            }
        }

        protected override void OnValidating(System.ComponentModel.CancelEventArgs e)
        {
            base.OnValidating(e);

            // ValidateChildren runs validation on the child controls, including the grid's
            // Validating handler OnGridFiltersValidating; any failure cancels this control's
            // validation too.
            if (!ValidateChildren())
                e.Cancel = true;
        }

        /// <summary>
        /// Checks every row and collects one line per problem: a mass range trace with an empty
        /// Range, Precursor or Range text that does not parse, or a channel name the validator
        /// rejects. A mass range row with an empty Range gives only one line, because empty text
        /// still parses.
        /// </summary>
        private void OnGridFiltersValidating(object sender, System.ComponentModel.CancelEventArgs e)
        {
            // Make sure each row has a valid channel name.            
            var error = new StringBuilder();

            foreach (Record r in m_gridFilters.Table.Records)
            {
                var rawData = r.GetData() as FilterPropertiesInfoEntry;
                if ((rawData != null) && (rawData.Trace == Resources.TraceType_MassRange))
                {
                    if (rawData.Range.IsNullOrEmpty())
                        error.AppendLine(Resources.ErrorNoMassRangeSpecified);
                }
                List<IMsMassRange> parsedMassRange;
                if ((rawData != null) && 
                    !TryParseMassRange(rawData.Precursor, out parsedMassRange))
                    error.AppendLine(Resources.ErrorInvalidMassRange);

                parsedMassRange = null;
                if ((rawData != null) && !TryParseMassRange(rawData.Range, out parsedMassRange))
                    error.AppendLine(Resources.ErrorInvalidMassRange);

                string errorMsg;
                if ((rawData != null) && !ChannelNameValidator.Validate(rawData.ChannelName, out errorMsg))
                    error.AppendLine(errorMsg);
            }

            // All lines are joined into one error text on the grid and validation is cancelled;
            // without errors, the provider's text is cleared.
            if (error.Length > 0)
            {
                m_errProvider.SetError(m_gridFilters, error.ToString());
                e.Cancel = true;
            }
            else
            {
                m_errProvider.SetError(m_gridFilters, string.Empty);
            }
        }

        #endregion

        /// <summary>
        /// The base action cast to this control's action type; the result is null when the stored
        /// action is of another type.
        /// </summary>
        public ExtractMSChannelAction Action => m_Action as ExtractMSChannelAction;

        /// <summary>
        /// Setting a non-null injection refreshes the auto filter lists from its MS raw items;
        /// setting null leaves the previous lists in place.
        /// </summary>
        public override Mivotor.Chromeleon.Data.IInjection Injection {
            get {
                return base.Injection;
            }

            set {
                base.Injection = value;
                if (base.Injection!=null) {
                    FillFilterList();        
                }
            }
        }

        #region IOriginalChannelHelper Members

        /// <summary>
        /// Raised by OnGetChannelList with this control as the sender.
        /// </summary>
        public event EventHandler GetActionChannelList;
        /// <summary>
        /// Clicks on the current cell since it became current; OnTableControlCellClick uses the
        /// count to decide when editing starts.
        /// </summary>
        int m_numberOfClicksOnCurrentCell;

        public void SetChannelList(List<string> channelList)
        {
        }

        /// <summary>
        /// Forwards a request to the GetActionChannelList subscribers and does nothing when there
        /// are none.
        /// </summary>
        public void OnGetChannelList(object sender, EventArgs e)
        {
            if (GetActionChannelList != null)
            {
                GetActionChannelList(this, new EventArgs());
            }
        }

        /// <summary>
        /// Returns each row's channel name once, in order of first appearance; two rows with the
        /// same name give one entry.
        /// </summary>
        public List<string> GetControlChannelList()
        {
            var symbolsToRegister = new List<string>();
            foreach (var item in m_localData)
            {
                if(!symbolsToRegister.Contains(item.ChannelName))
                    symbolsToRegister.Add(item.ChannelName);
            }
            return symbolsToRegister;
        }

        #endregion
    }
}
