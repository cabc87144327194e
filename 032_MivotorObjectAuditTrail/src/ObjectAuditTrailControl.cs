/*
 * Displays the audit trail of one data item (optionally including its subfolders) in a grouping
 * grid, and lets the user filter by date range, compare versions, create a PDF report and restore
 * an older version. RefreshObjectAuditTrailView is the entry point: it loads the item from
 * ItemUri, and CreateBindingList builds a new AuditTrailBindingList, binds it to the grid, adds
 * icons, resizes, and syncs the date pickers with the list's time range. Every selection change
 * re-runs the three Update*Enabled methods, which decide whether Compare, Restore and Show Audit
 * Trail are enabled and which tooltip explains why not. The picker flags and m_IsInitializing are
 * shared state that keep the picker and checkbox handlers from reloading the list during
 * construction or while the code itself sets their values.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Diagnostics.CodeAnalysis;
using System.Drawing;
using System.Globalization;
using System.Security.Permissions;
using System.Windows.Forms;
using System.IO;
using System.Linq;
using System.Xml;
using Mivotor.Chromeleon;
using Mivotor.Chromeleon.Common.UserManagement.Core;
using Mivotor.Chromeleon.Common.UserProfiles;
using Mivotor.Chromeleon.Data;
using Mivotor.Chromeleon.UserInterface.DataTypeControls.ObjectAudittrail;
using Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.Frame;
using Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.Frame.Environment;
using Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.Frame.Transactions;
using Mivotor.Chromeleon.UserManager.UserInterface;
using Mivotor.Chromeleon.Help;
using Mivotor.Common;
using Mivotor.Common.Controls;
using Mivotor.Common.Controls.ProgressControls;
using Mivotor.Common.LogicUtil.Progress;
using Mivotor.Common.Controls.ToolStripItems;
using Mivotor.Common.GridExtensions.Syncfusion;
using Mivotor.Common.Serialization;
using Mivotor.Common.Utilities;
using Mivotor.DiffModule.Engine;
using Mivotor.DiffModule.UI;
using Mivotor.DiffModule.UI.Report;
using Mivotor.DiffModule.UI.Report.GridReporter;
using Mivotor.ObjectAuditTrail.Properties;
using Syncfusion.Grouping;
using Syncfusion.Windows.Forms.Grid;
using Syncfusion.Windows.Forms.Grid.Grouping;
using Mivotor.ObjectAuditTrail.Utilities;

namespace Mivotor.ObjectAuditTrail
{
    /// <summary>
    /// Control for displaying the Audittrail of a data item
    /// </summary>
    internal class ObjectAuditTrailControl : UserControl
    {
        /// <summary>
        /// The name of the grid cell type providing unique filters in the grid.
        /// </summary>
        private static readonly string m_FilterCellType = "GridMultiSelectFilter";

        /// <summary>
        /// Name of the grid column holding each entry's path; ShowPathColumn and HidePathColumn
        /// insert or remove it from the visible columns depending on whether subfolders are
        /// included.
        /// </summary>
        private static readonly string RelativeItemPathColumnName = "RelativeItemPath";

        /// <summary>
        /// Row-count threshold above which CreateBindingList switches the grid to
        /// UseOptimizedGridSettings; it applies only when subfolders are included and loading
        /// succeeded, so 10001 entries trigger it and 10000 do not.
        /// </summary>
        private static int NumberOfItemsToUseOptimizedGridSettings = 10000;  // <== 10K rows

        #region [Members]

        /// <summary>
        /// The location of the data item
        /// </summary>
        private Uri m_Location;

        /// <summary>
        /// The data source of the grid
        /// </summary>
        private AuditTrailBindingList m_BindingList;

        /// <summary>
        /// Determines if all the changes are shown in the compare window
        /// </summary>
        private bool m_ShowChangesEnabled = false;

        /// <summary>
        /// Determines if a versioned data item can be restored to an older version.
        /// </summary>
        private bool m_RollbackEnabled = false;

        /// <summary>
        /// A reference to the ProgessAnimator member
        /// </summary>
        private ProgressAnimator m_ProgressAnimator;

        /// <summary>
        /// Names of the columns that were grouped when the grouping area was last hidden;
        /// ToolStripButtonGrouping_Click restores them when the area is shown again.
        /// </summary>
        private List<string> m_GroupedColumns = new List<string>();

        /// <summary>
        /// Tooltip of the Compare item as set by the designer, captured in the constructor so
        /// UpdateShowAllEnabled can restore it after it has shown a hint.
        /// </summary>
        private string m_DefaultToolTipCompareButton;

        /// <summary>
        /// Designer tooltip of the Restore item, restored by UpdateRestoreEnabled before each
        /// re-evaluation.
        /// </summary>
        private string m_DefaultToolTipRestoreButton;

        /// <summary>
        /// True while the constructor runs and while OnIncludeSubfoldersCheckedChanged reverts the
        /// checkbox; the checkbox handler skips reloading while it is set, which prevents a reload
        /// during setup and a second reload when undoing a failed one.
        /// </summary>
        private bool m_IsInitializing = true;

        /// <summary>
        /// Date picker for the start of the filter range; created in code and inserted into the
        /// toolbar right after toolStripLabelFrom.
        /// </summary>
        private ToolStripDateTimePicker m_TimeRangePickerFrom;

        /// <summary>
        /// Date picker for the end of the filter range, inserted after toolStripLabelTo.
        /// </summary>
        private ToolStripDateTimePicker m_TimeRangePickerTo;

        /// <summary>
        /// Set once the user changes the From picker to a value that differs from the list's start;
        /// only then does CreateBindingList pass a start bound to the binding list and stop
        /// overwriting the picker with the list's range.
        /// </summary>
        private bool m_TimeRangePickerFromChanged = false;

        /// <summary>
        /// Set once the user changes the To picker; the counterpart of m_TimeRangePickerFromChanged
        /// for the end bound.
        /// </summary>
        private bool m_TimeRangePickerToChanged = false;

        /// <summary>
        /// True when the most recent user change was on the From picker; CreateBindingList uses it
        /// to decide which picker to pull back when From ends up later than To.
        /// </summary>
        private bool m_TimeRangePickerFromChangedLast = false;

        /// <summary>
        /// True when the most recent user change was on the To picker; only one of the two "last"
        /// flags is set at a time because the handler clears both first.
        /// </summary>
        private bool m_TimeRangePickerToChangedLast = false;

        #endregion [Members]

        #region [Constructor]

        /// <summary>
        /// Constructor
        /// </summary>
        public ObjectAuditTrailControl()
        {
            // Must run first: it creates the toolbar, grid, labels and menu items that every
            // following line uses.
            InitializeComponent();

            // Blocks OnIncludeSubfoldersCheckedChanged from reloading while the control is still
            // being set up.
            m_IsInitializing = true;

            // The From picker starts at its minimum date so the range is open at the bottom;
            // InitializeGridControl later overwrites it with the current date.
            m_TimeRangePickerFrom = new ToolStripDateTimePicker();
            m_TimeRangePickerFrom.ToolTipText = Properties.Resources.ToolTip_FromDatePicker;
            m_TimeRangePickerFrom.Format = DateTimePickerFormat.Short;
            m_TimeRangePickerFrom.Size = new System.Drawing.Size(100, 20);
            // Setting the value here also fires no reload, because the ValueChanged handler is
            // only attached on the next line and it ignores changes anyway while m_BindingList is
            // null.
            m_TimeRangePickerFrom.Value = m_TimeRangePickerFrom.MinDate;
            m_TimeRangePickerFrom.DateTimePicker.ValueChanged += OnDateTimePickerValueChanged;

            // The To picker starts at its maximum date, which CreateBindingList treats as "no end
            // bound".
            m_TimeRangePickerTo = new ToolStripDateTimePicker();
            m_TimeRangePickerTo.ToolTipText = Properties.Resources.ToolTip_ToDatePicker;
            m_TimeRangePickerTo.Format = DateTimePickerFormat.Short;
            m_TimeRangePickerTo.Size = new System.Drawing.Size(100, 20);
            m_TimeRangePickerTo.Value = m_TimeRangePickerTo.MaxDate;
            m_TimeRangePickerTo.DateTimePicker.ValueChanged += OnDateTimePickerValueChanged;

            // The pickers are placed by position relative to the designer labels, so moving or
            // removing toolStripLabelFrom or toolStripLabelTo in the designer changes where they
            // land.
            var indexTimeRangePickerFrom = m_ToolStrip.Items.IndexOf(toolStripLabelFrom);
            m_ToolStrip.Items.Insert(indexTimeRangePickerFrom + 1, m_TimeRangePickerFrom);
            var indexTimeRangePickerTo = m_ToolStrip.Items.IndexOf(toolStripLabelTo);
            m_ToolStrip.Items.Insert(indexTimeRangePickerTo + 1, m_TimeRangePickerTo);

            //Connect the find control with the grid 
            m_ToolStripTextBoxFindText.Grid = m_Grid.TableControl;

            // Set resources text.
            m_Grid.GridGroupDropArea.DragColumnHeaderText = Properties.Resources.DragColumnHeaderText;

            // Set control's context menustrip.
            m_Grid.TableControl.ContextMenuStrip = m_ContextMenu;

            // The Apps key opens the context menu, and PrepareViewStyleInfo adds item icons to the
            // DisplayName cells.
            m_Grid.TableControl.KeyDown += TableControl_KeyDown;
            m_Grid.TableControl.PrepareViewStyleInfo +=
                TableControl_PrepareViewStyleInfo;

            // QueryCellStyleInfo supplies type text and tooltips; the grid's TableControlCellClick
            // is also wired in the designer to Grid_TableControlCellClick, so both click handlers
            // run.
            m_Grid.QueryCellStyleInfo += OnQueryCellStyleInfo;
            m_Grid.TableControlCurrentCellActivating +=
                OnTableControlCurrentCellActivating;
            m_Grid.TableControlCellClick += OnTableControlCellClick;
            // The two clipboard hooks replace the grid's own copy with CopySelectedRecords, which
            // copies whole records as tab-separated text.
            m_Grid.TableModel.ClipboardCanCopy += OnTableModel_ClipboardCanCopy;
            m_Grid.TableModel.ClipboardCopy += OnTableModel_ClipboardCopy;

            // The multi-select filter cell model has to be registered under m_FilterCellType
            // before InitializeGridControl assigns that name to the filter bar cells.
            m_Grid.TableModel.CellModels.Add(m_FilterCellType, new GridMultiSelectFilterCellModel(m_Grid.TableModel));

            // Record cells are static, so they display values but cannot be edited.
            m_Grid.TableDescriptor.Appearance.AnyRecordFieldCell.CellType = GridCellTypeName.Static;

            // Sets grid appearance, filter cell type, default sort and picker start values.
            InitializeGridControl();

            // The default tooltips must be captured before the first Update*Enabled call replaces
            // them with hints.
            m_DefaultToolTipCompareButton = m_ContextMenuItemCompare.ToolTipText;
            m_DefaultToolTipRestoreButton = m_ContextMenuItemRestore.ToolTipText;

            // Makes Find Next the split button's default action.
            SetFindNextButtonAsDefault();

            // In service mode an extra context menu item lets the grid layout be written to an XML
            // file.
            if (UserProfiles.ServiceMode)
            {
                // DITS-25014 Added temporary option to save grid layout
                m_ContextMenu.Items.Add("Save Grid Layout", null, this.OnSaveGridLayoutContextMenuClick);
            }

            // Registers the fixed type icons under the keys that
            // AuditTrailBindingItem.ItemImageKey is matched against.
            InitializeImageList();

            // From here on, toggling Include Subfolders reloads the list.
            m_IsInitializing = false;
        }

        #endregion [Constructor]

        /// <summary>
        /// Applies grid appearance and sorting that the designer does not set, and resets both
        /// pickers to today.
        /// </summary>
        private void InitializeGridControl()
        {
            // Cell tooltips appear after 5000 ms.
            m_Grid.TableControl.CellToolTip.AutomaticDelay = 5000;
            m_Grid.TopLevelGroupOptions.ShowAddNewRecordBeforeDetails = true;
            m_Grid.ChildGroupOptions.ShowAddNewRecordBeforeDetails = true;

            // Only dotted horizontal lines separate rows; vertical lines are turned off.
            m_Grid.TableModel.Properties.DisplayVertLines = false;
            m_Grid.Appearance.AnyRecordFieldCell.Borders.Bottom =
                new GridBorder(GridBorderStyle.Dotted, Color.LightGray, GridBorderWeight.Thin);

            // DITS-25160 indent is relevant after upgrading syncfusion to version 15.2.0.52
            m_Grid.Appearance.GroupIndentCell.Borders.Right =
                new GridBorder(GridBorderStyle.Dotted, Color.LightGray, GridBorderWeight.Thin);

            // The filter bar uses the multi-select filter cell model registered in the
            // constructor.
            m_Grid.TableDescriptor.Appearance.FilterBarCell.CellType = m_FilterCellType;

            // Newest entries come first; Number is the secondary key, so two entries with the same
            // StartTime are ordered by descending Number.
            m_Grid.TableDescriptor.SortedColumns.Add("StartTime", ListSortDirection.Descending);
            m_Grid.TableDescriptor.SortedColumns.Add("Number", ListSortDirection.Descending);

            // Both pickers show today until CreateBindingList replaces them with the list's actual
            // range; no reload happens because m_BindingList is still null.
            m_TimeRangePickerFrom.Value = DateTime.Now;
            m_TimeRangePickerTo.Value = DateTime.Now;
        }

        /// <summary>
        /// The keys here are the image keys of the known item types; PrepareViewStyleInfo looks
        /// them up by name, and AddItemIcon adds per-extension icons for associated files at load
        /// time.
        /// </summary>
        private void InitializeImageList()
        {
            imageList.Images.Add("AuditTrail", Resources.AuditTrail_16x16);
            imageList.Images.Add("Chromatogram", Resources.Chromatogram_16x16);
            imageList.Images.Add("Cm6HistoryEntry", Resources.ObjectAudittrail_16x16);
            imageList.Images.Add("Datasource", Resources.Datasource_16x16);
            imageList.Images.Add("ElectronicReport", Resources.ElectronicReport_16x16);
            imageList.Images.Add("EWorkflow", Resources.Procedure_16x16);
            imageList.Images.Add("Folder", Resources.Folder_16x16);
            imageList.Images.Add("Injection", Resources.Injection_16x16);
            imageList.Images.Add("InjectionQuery", Resources.Query_16x16);
            imageList.Images.Add("InstrumentMethod", Resources.InstrumentMethod_16x16);
            imageList.Images.Add("ProcessingMethod", Resources.ProcessingMethod_16x16);
            imageList.Images.Add("ReportDefinition", Resources.ReportDefinition_16x16);
            imageList.Images.Add("Sequence", Resources.Sequence_16x16);
            imageList.Images.Add("Signal", Resources.Signal_16x16);
            imageList.Images.Add("SpectralField", Resources.ShowSpectralPlot16x16);
            imageList.Images.Add("SpectralLibrary", Resources.SpectralLibrary_16x16);
            imageList.Images.Add("ViewSettings", Resources.Presentation_16x16);
        }

        #region [Properties]

        /// <summary>
        /// The path of the data item
        /// </summary>
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public Uri ItemUri
        {
            // Setting the location does not reload the grid; the caller must call
            // RefreshObjectAuditTrailView afterwards.
            get
            {
                return m_Location;
            }
            set
            {
                if (value != m_Location)
                {
                    m_Location = value;
                }
            }
        }

        #endregion [Properties]

        /// <summary>
        /// Refresh the control according to the (new or changed) value of ItemUri
        /// </summary>
        public bool RefreshObjectAuditTrailView()
        {
            // Without a location nothing is loaded and the grid keeps its current content.
            if (m_Location == null)
            {
                return false;
            }
            try
            {
                // Loading the item can throw; any exception is routed to HandleItemLoadError,
                // which replaces the grid with an error message.
                IDataItem item = ItemCache.GetItem(m_Location);

                //Disable the IncludeSubfolder button if the audit trail shows the content of a data object
                //Parent item of data objects is null and they have no children.
                m_ToolStripButtonIncludeSubfolders.Enabled = ((item is IFolder) && !RecycleBin.IsRecycleBin(item));
                // Include Subfolders is available only for folders outside the recycle bin;
                // otherwise the button is disabled and explains why in its tooltip.
                if (!m_ToolStripButtonIncludeSubfolders.Enabled)
                {
                    m_ToolStripButtonIncludeSubfolders.ToolTipText = Properties.Resources.ToolTip_IncludeSubFolders_Disabled;
                }

                // The result is false when the list could not be initialized, in which case
                // CreateBindingList keeps the previous list.
                return CreateBindingList(item);
            }
            catch (Exception ex)
            {
                HandleItemLoadError(ex);
                return false;
            }
        }

        /// <summary>
        /// Creates a report for the items in the grid.
        /// </summary>
        private void CreateReport(bool includeDetails, bool excludeCellFormatComparison)
        {
            // The details must be read before creating the header fields
            IGridRecordReportDetailsWriter detailsWriter = null;
            // The details writer is built before the report starts because it needs the number of
            // records the report will cover.
            if (includeDetails)
            {
                // Use the selected items or all items if nothing is selected.
                int numberOfRecords;
                // With zero or one selected record the report covers all records; with two or more
                // it covers only the selection. For example, 1 selected out of 40 gives 40, while
                // 5 selected gives 5.
                if (m_Grid.Table.SelectedRecords.Count <= 1)
                {
                    // A table with a single record is counted as 1, the case of the placeholder
                    // row that has no details.
                    if (m_Grid.Table.Records.Count == 1)
                    {
                        // Number of records is 1 if <No Item History> is displayed - which doesn't provide any detail
                        numberOfRecords = 1;
                    }
                    else
                    {
                        numberOfRecords = m_Grid.Table.Records.Count;
                    }
                }
                else
                {
                    numberOfRecords = m_Grid.Table.SelectedRecords.Count;
                }

                detailsWriter = new ReportDetailsWriter(excludeCellFormatComparison, numberOfRecords);
            }

            // The progress dialog is disposed when the report is finished or fails.
            using (var progressDialog = new WindowsProgressDialog())
            {
                progressDialog.Title = Resources.ReportProgress_Title;
                progressDialog.Line1 = Resources.ReportProgress_Line1;

                // The dialog is owned by the form that contains this control.
                progressDialog.Show(FindForm());

                // The notifier runs the delegate synchronously and passes detailsWriter to it as
                // the state argument x.
                var progressController = new ProgressNotifier();

                progressController.RunOperationSync(
                    progressDialog,
                    x =>
                        {
                            // x is the detailsWriter passed below, which is null when details were
                            // not requested.
                            var reportDetailsWriter = x as IGridRecordReportDetailsWriter;
                            // The two extra rows per record come from the AdditionalInfo and
                            // Comment columns.
                            var objReporter = new GridReporter
                                                  {
                                                      ExtraRow1ColumnId = "AdditionalInfo",
                                                      ExtraRow2ColumnId = "Comment"
                                                  };
                            // The header starts with the reporter's default fields, then the
                            // picker range and the object type and location are appended.
                            IList<ReportHeaderField> headerFields = objReporter.CreateDefaultHeaderFields();

                            // Add time range to the header
                            headerFields.Add(ReportHeaderField.CreateTimeRangeHeaderField(
                                m_TimeRangePickerFrom.Value, m_TimeRangePickerTo.Value));

                            // Add object header fields
                            headerFields.AddMany(CreateObjectReportHeaderFields());

                            // Produces a PDF audit trail report of the grid with combined changes
                            // only; the progress controller reports to the dialog, and the final
                            // null means no column info delegate.
                            objReporter.GenerateReport(m_Grid, new GridReportSettings(
                                                            ReportType.AuditTrail,
                                                            headerFields,
                                                            ReportFormat.Pdf,
                                                            true,
                                                            DiffOption.OnlyCombinedChanges,
                                                            progressController,
                                                            reportDetailsWriter),
                                                        null); // Column info delegate
                        },
                    detailsWriter);
            }
        }

        /// <summary>
        /// Exposes the control's Grid member
        /// </summary>
        internal GridGroupingControl Grid
        {
            // Gives other code in the assembly direct access to the grouping grid.
            get { return m_Grid; }
        }

        #region [Event handling]

        /// <summary>
        /// Determines if all the changes are shown in the compare window
        /// </summary>
        private bool ShowChangesEnabled
        {
            // The setter keeps the context menu item, the toolbar button and the field in step, so
            // enabling must always go through this property.
            get { return m_ShowChangesEnabled; }
            set
            {
                m_ContextMenuItemCompare.Enabled = value;
                m_ToolStripButtonCompare.Enabled = value;
                m_ShowChangesEnabled = value;
            }
        }

        /// <summary>
        /// Determines if a versioned data item can be restored to an older version.
        /// </summary>
        private bool RestoreEnabled
        {
            // Like ShowChangesEnabled, the setter enables or disables the menu item and toolbar
            // button together with the field.
            get { return m_RollbackEnabled; }
            set
            {
                m_ContextMenuItemRestore.Enabled = value;
                m_ToolStripButtonRestore.Enabled = value;
                m_RollbackEnabled = value;
            }
        }

        /// <summary>
        /// Created on first use and bound to progressPanel, where the comparison progress animation
        /// is shown.
        /// </summary>
        private ProgressAnimator ProgressAnimator
        {
            get
            {
                if (m_ProgressAnimator == null)
                {
                    m_ProgressAnimator = new ProgressAnimator(progressPanel);
                }

                return m_ProgressAnimator;
            }
        }

        /// <summary>
        /// Reflects the Include Subfolders toggle; CreateBindingList reads it several times during
        /// one load.
        /// </summary>
        private bool IsIncludingSubfolders
        {
            get
            {
                return m_ToolStripButtonIncludeSubfolders.Checked;
            }
        }

        /// <summary>
        /// Builds the object type and location header fields; it reads m_BindingList, so it can
        /// only be used after a list has loaded.
        /// </summary>
        private IEnumerable<ReportHeaderField> CreateObjectReportHeaderFields()
        {
            return new List<ReportHeaderField>()
                       {
                           new ReportHeaderField(
                               "object_type",
                               Resources.ReportHeader_ObjectType,
                               m_BindingList.LocalizedDataItemType),
                           new ReportHeaderField(
                               "object_location",
                               Resources.ReportHeader_ObjectLocation,
                               m_BindingList.AudittrailDataItem.Url.ToString())
                       };
        }

        /// <summary>
        /// Redisplays the grid with the new list
        /// </summary>
        private void UpdateControlsNewBindingList()
        {
            // Rebinding inside BeginUpdate/EndUpdate redraws the grid once instead of once per
            // change.
            m_Grid.BeginUpdate();
            // The table descriptor name is cleared before the new list is bound.
            m_Grid.TableDescriptor.Name = string.Empty;
            m_Grid.DataSource = m_BindingList;
            m_Grid.Visible = true;
            m_Grid.EndUpdate(true);
            // Selection may change with the new data source, so all three command states are
            // recomputed.
            UpdateShowAllEnabled();
            UpdateRestoreEnabled();
            UpdateShowAudittrailEnabled();
        }

        /// <summary>
        /// Update the Controls according to the new Selection.
        /// If more or less than two DataItems are selected, the Show All Button
        /// will be disabled.
        /// </summary>
        private void UpdateShowAllEnabled()
        {
            // Comparison works on one or two records only; zero or three or more selected records
            // disable it.
            if (m_Grid.Table.SelectedRecords.Count == 0 || m_Grid.Table.SelectedRecords.Count > 2)
            {
                ShowChangesEnabled = false;

                // Set tooltips for disabled options
                var item = m_BindingList == null ? null : (from i in m_BindingList where i.CanHaveDetails select i).FirstOrDefault();
                if (item != null)
                {
                    m_ContextMenuItemCompare.ToolTipText = Resources.NoDetailsHint_WrongSelection;
                    m_ToolStripButtonCompare.ToolTipText = Resources.NoDetailsHint_WrongSelection;
                }
                else
                {
                    m_ContextMenuItemCompare.ToolTipText = Resources.NotComparableHint_WrongSelection;
                    m_ToolStripButtonCompare.ToolTipText = Resources.NotComparableHint_WrongSelection;
                }

                // Skipping the rest leaves the selection-specific tooltips below untouched.
                return;
            }

            // Reset tooltips if the selection is valid
            m_ContextMenuItemCompare.ToolTipText = m_DefaultToolTipCompareButton;
            m_ToolStripButtonCompare.ToolTipText = m_DefaultToolTipCompareButton;

            // items[0] is used for the hints below; with two items it is the first selected
            // record.
            IList<AuditTrailBindingItem> items = GetSelectedAuditTrailItems();
            AuditTrailBindingItem newAuditTrailBindingItem = items[0];

            var flag = false;
            // A single record is compared with its previous version, or shown as a details report
            // if it has details.
            if (items.Count == 1)
            {
                if (newAuditTrailBindingItem != null)
                {
                    // A single comparable record needs a previous version to compare with, so it
                    // must be version 2 or above, unless it is an MS signal, which is comparable
                    // at any version.
                    if (newAuditTrailBindingItem.IsComparable && (newAuditTrailBindingItem.Version > 1 || newAuditTrailBindingItem.IsMSSignal))
                    {
                        flag = true;
                    }
                    else if (newAuditTrailBindingItem.HasDetails)
                    {
                        flag = true;
                        m_ContextMenuItemCompare.ToolTipText = Resources.DetailsReportAvailableHint;
                        m_ToolStripButtonCompare.ToolTipText = Resources.DetailsReportAvailableHint;
                    }
                    else if (newAuditTrailBindingItem.CanHaveDetails)
                    {
                        if (!string.IsNullOrEmpty(newAuditTrailBindingItem.NoDetailsHint))
                        {
                            m_ContextMenuItemCompare.ToolTipText = newAuditTrailBindingItem.NoDetailsHint;
                            m_ToolStripButtonCompare.ToolTipText = newAuditTrailBindingItem.NoDetailsHint;
                        }
                    }
                    else if (!newAuditTrailBindingItem.IsComparable && !string.IsNullOrEmpty(newAuditTrailBindingItem.NotComparableHint))
                    {
                        m_ContextMenuItemCompare.ToolTipText = newAuditTrailBindingItem.NotComparableHint;
                        m_ToolStripButtonCompare.ToolTipText = newAuditTrailBindingItem.NotComparableHint;
                    }
                }
            }
            else if (items[0].DisplayType.Equals(items[1].DisplayType)
                 && items[0].DisplayName.Equals(items[1].DisplayName)
                 && items[0].Version != items[1].Version)
            {
                // Both versions must be comparable; otherwise the first item's NotComparableHint
                // explains why.
                if (items[0].IsComparable && items[1].IsComparable)
                {
                    flag = true;
                }
                else if (!string.IsNullOrEmpty(newAuditTrailBindingItem.NotComparableHint))
                {
                    m_ContextMenuItemCompare.ToolTipText = newAuditTrailBindingItem.NotComparableHint;
                    m_ToolStripButtonCompare.ToolTipText = newAuditTrailBindingItem.NotComparableHint;
                }
            }

            // One assignment at the end enables or disables both Compare controls.
            ShowChangesEnabled = flag;
        }

        /// <summary>
        /// Update the Restore button according to the new Selection.
        /// Only versioned data items can be restored.
        /// </summary>
        private void UpdateRestoreEnabled()
        {
            // Reset tooltips to defaults
            m_ContextMenuItemRestore.ToolTipText = m_DefaultToolTipRestoreButton;
            // Tooltips are reset on every call so a hint from a previous selection does not
            // remain.
            m_ToolStripButtonRestore.ToolTipText = m_DefaultToolTipRestoreButton;

            // Check if single, versioned data item selected
            var flag = false;
            // Restore works on exactly one selected record.
            if (m_Grid.Table.SelectedRecords.Count == 1)
            {
                var item = m_Grid.Table.SelectedRecords[0].Record.GetData() as AuditTrailBindingItem;
                // Version must be at least 1; the entry's own IsRestorable flag then decides, and
                // its NotRestorableHint is shown when it is not restorable.
                if (item != null && item.Version >= 1)
                {
                    flag = item.IsRestorable;
                    if (!item.IsRestorable && !string.IsNullOrEmpty(item.NotRestorableHint))
                    {
                        m_ContextMenuItemRestore.ToolTipText = item.NotRestorableHint;
                        m_ToolStripButtonRestore.ToolTipText = item.NotRestorableHint;
                    }
                }
            }

            // The setter enables or disables both Restore controls.
            RestoreEnabled = flag;
        }

        /// <summary>
        /// Update the ShowAudittrail button according to the new selection.
        /// </summary>
        private void UpdateShowAudittrailEnabled()
        {
            // Stays null unless exactly one record is selected.
            AuditTrailBindingItem item = null;

            if (m_Grid.Table.SelectedRecords.Count == 1)
            {
                item = m_Grid.Table.SelectedRecords[0].Record.GetData() as AuditTrailBindingItem;
            }

            // Check if an audit trail for a data object exists
            var flag = (item != null && item.CanShowObjectAudittrail);

            // Check if the cm6 history item is selected
            if (!flag)
            {
                // The special history link entry of the list also enables the command, and
                // ShowObjectAudittrail opens the history for it.
                flag = (m_BindingList != null && m_BindingList.Cm6HistoryLinkItem == item);
            }

            m_ContextMenuItemShowAuditTrail.Enabled = flag;
        }

        #endregion [Event handling]

        #region [Methods]

        /// <summary>
        /// Sets the wait cursor on both the control and the grid, because the grid shows its own
        /// cursor.
        /// </summary>
        private void SetWaitCursor()
        {
            Cursor = Cursors.WaitCursor;
            m_Grid.Cursor = Cursors.WaitCursor;
        }

        /// <summary>
        /// Restores the default cursor on both, undoing SetWaitCursor.
        /// </summary>
        private void ResetWaitCursor()
        {
            Cursor = Cursors.Default;
            m_Grid.Cursor = Cursors.Default;
        }

        /// <summary>
        /// Initializes the list of auditTrail entries that is shown in the grid control
        /// </summary>
        private bool CreateBindingList(IDataItem dataItem)
        {
            // Returned as false unless the new list initializes; the caller uses it to decide
            // whether the load worked.
            var result = false;

            IDataItem item = null;

            try
            {
                // The audit trail is read from the current version of the item; if there is none,
                // it is deleted, or looking it up throws, the item as given is used.
                item = dataItem.GetCurrentVersion();
                if (item == null || item.Deleted)
                {
                    item = dataItem;
                }
            }
            catch (Exception)
            {
                item = dataItem;
            }

            using (var progressDialog = new WindowsProgressDialog())
            {
                progressDialog.Title = Resources.ProgressDialog_Title;

                // The dialog's first line shows "Parent\Name", or only the name for an item
                // without a parent.
                if (dataItem.Parent != null)
                {
                    progressDialog.Line1 = string.Format(@"{0}\{1}", dataItem.Parent.Name, dataItem.Name);
                }
                else
                {
                    progressDialog.Line1 = dataItem.Name;
                }

                // The dialog is shown only for likely long loads: with subfolders, or with more
                // than 20 audit trail entries, so 21 entries show it and 20 do not.
                if (IsIncludingSubfolders || dataItem.ItemAuditTrail.Count > 20)
                {
                    // Showing the dialog briefly causes flickering because the dialog immediately closes again
                    // So the dialog is only shown for long updates
                    progressDialog.Show(this);
                }

                // Kept so a failed load can fall back to the list that is already displayed.
                var oldBindingList = m_BindingList;

                DateTime? timeRangeStart = null;
                // A start bound is used only after the user changed the From picker away from its
                // minimum date; it is cut to midnight, so a picked day D becomes D at 00:00:00.
                if (m_TimeRangePickerFromChanged && m_TimeRangePickerFrom.Value != m_TimeRangePickerFrom.MinDate)
                {
                    timeRangeStart = new DateTime(m_TimeRangePickerFrom.Value.Year, m_TimeRangePickerFrom.Value.Month, m_TimeRangePickerFrom.Value.Day, 0, 0, 0);
                }

                DateTime? timeRangeEnd = null;
                // An end bound is used only after the user changed the To picker away from its
                // maximum date; it covers the whole picked day, D becoming D at 23:59:59.
                if (m_TimeRangePickerToChanged && m_TimeRangePickerTo.Value != m_TimeRangePickerTo.MaxDate)
                {
                    timeRangeEnd = new DateTime(m_TimeRangePickerTo.Value.Year, m_TimeRangePickerTo.Value.Month, m_TimeRangePickerTo.Value.Day, 23, 59, 59);
                }

                m_BindingList = new AuditTrailBindingList(item);

                // Initialize loads the entries within the bounds, reporting progress to the
                // dialog; a null bound leaves that side open.
                result = m_BindingList.Initialize(IsIncludingSubfolders, progressDialog, timeRangeStart, timeRangeEnd);

                // On failure the old list is restored, and the grid is rebound to it below.
                if (!result)
                {
                    m_BindingList = oldBindingList;
                }

                // The dialog switches to an indeterminate "updating controls" state for the grid
                // rebinding.
                progressDialog.Line2 = Resources.ProgressDialog_UpdatingControls;
                progressDialog.Line3 = string.Empty;
                progressDialog.CanCancel = true;
                progressDialog.UpdateProgress(-1, -1);

                // Very large subfolder lists use the faster grid settings; every other load,
                // including a failed one, restores the default settings.
                if (result && IsIncludingSubfolders && m_BindingList.Count > NumberOfItemsToUseOptimizedGridSettings)
                {
                    UseOptimizedGridSettings();
                }
                else
                {
                    UseDefaultGridSettings();
                }

                UpdateControlsNewBindingList();

                // With subfolders the grid shows entries of many items, so the path column is
                // shown and no record is preselected.
                if (IsIncludingSubfolders)
                {
                    // SF grouping control is damageable to "removing" rows (row count zero) for content from sub folders 
                    // if columns are resized immediately after setting items in diagram
                    foreach (var i in m_BindingList)
                    {
                        AddItemIcon(i);
                    }

                    ShowPathColumn();

                    ResizeColumns();
                }
                else
                {
                    // Without subfolders, each record whose transaction number equals the item's
                    // version transaction number is selected, marking the entries of the current
                    // version.
                    foreach (Record record in m_Grid.Table.Records)
                    {
                        var auditTrailBindingItem = record.GetData() as AuditTrailBindingItem;
                        if (auditTrailBindingItem != null)
                        {
                            if (auditTrailBindingItem.TransactionNumber == dataItem.VersionTransactionNumber)
                            {
                                m_Grid.Table.SelectedRecords.Add(record);
                            }

                            AddItemIcon(auditTrailBindingItem);
                        }
                    }

                    // The path column is hidden for a single item, then columns and rows are
                    // fitted to the content.
                    HidePathColumn();
                    ResizeColumns();
                    ResizeRows();
                }
            }

            if (result)
            {
                // Update the date picker range of values to the actual range of available audit trail entries
                // This update will be overwritten if the range was already set by the user
                if (m_BindingList.TimeRangeStart.HasValue && !m_TimeRangePickerFromChanged)
                {
                    m_TimeRangePickerFrom.Value = m_BindingList.TimeRangeStart.Value.DateTime;
                }

                if (m_BindingList.TimeRangeEnd.HasValue && !m_TimeRangePickerToChanged)
                {
                    m_TimeRangePickerTo.Value = m_BindingList.TimeRangeEnd.Value.DateTime;
                }
            }

            // The pickers must not end up with From later than To; the picker the user changed
            // last is moved to match the other one.
            if (m_TimeRangePickerFrom.Value > m_TimeRangePickerTo.Value)
            {
                if (m_TimeRangePickerFromChangedLast)
                {
                    // Workaround for Syncfusion assertion failure if change order is as follows: 1. To value update, 2. From value update
                    m_TimeRangePickerFrom.Value = m_TimeRangePickerTo.Value;
                }
                else if (m_TimeRangePickerToChangedLast)
                {
                    // Workaround for Syncfusion assertion failure if change order is as follows: 1. From value update, 2. To value update
                    m_TimeRangePickerTo.Value = m_TimeRangePickerFrom.Value;
                }
            }

            return result;
        }

        /// <summary>
        /// Fits the height of every row, from 0 to RowCount - 1, to its content, including covered
        /// cells.
        /// </summary>
        private void ResizeRows()
        {
            m_Grid.TableControl.Model.Rows.Size.ResizeToFitOptimized(
                GridRangeInfo.Rows(0, m_Grid.TableControl.Model.RowCount - 1), GridResizeToFitOptions.ResizeCoveredCells);
        }

        /// <summary>
        /// Fits the width of every column, from 0 to ColCount - 1, to its content.
        /// </summary>
        private void ResizeColumns()
        {
            m_Grid.TableControl.Model.Cols.Size.ResizeToFit(
                GridRangeInfo.Cols(0, m_Grid.TableControl.Model.ColCount - 1));
        }

        /// <summary>
        /// Only associated files get per-extension icons; each image key is added once, and items
        /// of other types use the fixed icons from InitializeImageList.
        /// </summary>
        private void AddItemIcon(AuditTrailBindingItem item)
        {
            if (item.AuditTrailEntry.ItemType == typeof(IAssociatedFile)
                && !imageList.Images.ContainsKey(item.ItemImageKey))
            {
                // A null image, when no icon exists for the extension, leaves the entry without an
                // icon.
                Image image = LoadAssociatedFileImage(item.ItemName);
                if (image != null)
                {
                    imageList.Images.Add(item.ItemImageKey, image);
                }
            }
        }

        /// <summary>
        /// Drops the list and hides the grid and layout panel, then shows the location and
        /// exception message in the error label and disables the toolbar.
        /// </summary>
        private void HandleItemLoadError(Exception ex)
        {
            m_BindingList = null;

            m_Grid.Visible = false;
            m_Grid.DataSource = null;

            tableLayoutPanel1.Visible = false;
            m_ErrorMessage.Visible = true;
            m_ErrorMessage.Text = string.Format(
                "Could not open item {0}\n{1}", m_Location.ToString(), ex.Message);
            m_ToolStrip.Enabled = false;
        }

        /// <summary>
        /// Get the row index of the image in the TreeList.
        /// </summary>
        /// <param name="name">Name of the iamge.</param>
        /// <returns>The image index of the specified image (index base is 0).</returns>
        private int GetImageIndexByName(string name)
        {
            // Returns -1 when the key is not in the image list, which PrepareViewStyleInfo treats
            // as "no icon".
            if (imageList.Images.ContainsKey(name))
            {
                return imageList.Images.IndexOfKey(name);
            }

            return -1;
        }

        /// <summary>
        /// returns true if item or any sub object (e.g. spectrum) has been
        /// changed (parked or modified).
        /// </summary>
        /// <param name="dataItem"></param>
        /// <returns></returns>
        private bool HasTransaction(IDataItem dataItem)
        {
            // For a spectra library only its spectra are checked: any spectrum with a transaction
            // counts as a change, and the library's own transaction is not consulted.
            var spectraLibrary = dataItem as ISpectraLibrary;
            if (spectraLibrary != null)
            {
                foreach (var spectrum in spectraLibrary.Spectra)
                {
                    if (spectrum.Transaction != null)
                    {
                        return true;
                    }
                }
                return false;
            }

            // The containing sequence or folder is used to find the open frame, falling back to
            // the item itself when there is no container.
            IDataItem item = this.FindParentContainer(dataItem);
            if (item == null)
            {
                item = dataItem;
            }

            // If the item is open in a frame, that frame decides whether it is modified; only
            // otherwise is the item's own transaction checked.
            FrameInfo frameOfItem = FrameManager.FindFrameOfItem(item);
            if (frameOfItem != null)
            {
                return frameOfItem.IsDataItemModified(dataItem);
            }

            if (dataItem.Transaction != null)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Collects the data of the selected records, skipping any record whose data is not an
        /// audit trail entry, so the result can be shorter than the selection.
        /// </summary>
        private IList<AuditTrailBindingItem> GetSelectedAuditTrailItems()
        {
            var selectedRecords = m_Grid.Table.SelectedRecords;

            IList<AuditTrailBindingItem> items = new List<AuditTrailBindingItem>();

            foreach (SelectedRecord selectedRecord in selectedRecords)
            {
                var item = selectedRecord.Record.GetData() as AuditTrailBindingItem;
                if (item != null)
                {
                    items.Add(item);
                }
            }

            return items;
        }

        /// <summary>
        /// Does nothing for an empty selection; any exception from building the comparison is shown
        /// as a generic error box.
        /// </summary>
        private void ShowComparisonWindowOfSelectedItems()
        {
            try
            {
                IList<AuditTrailBindingItem> selectedItems = GetSelectedAuditTrailItems();
                if (selectedItems.Count > 0)
                {
                    ShowComparisonWindow(selectedItems, false);
                }
            }
            catch (Exception)
            {
                MessageBox.Show(
                    this,
                    Resources.ErrorComparingDataItems,
                    Resources.MessageBoxCaptionVersionComparison,
                    MessageBoxButtons.OK,
                    MessageBoxIcon.Error);
            }
        }

        /// <summary>
        /// Builds comparison pairs, opens the first one in a compare window and then shows any
        /// error reason, while the progress animation and wait cursor run.
        /// </summary>
        private void ShowComparisonWindow(IList<AuditTrailBindingItem> items, bool excludeCellFormatComparison)
        {
            try
            {
                ProgressAnimator.StartProgress(
                    String.Format(
                        CultureInfo.CurrentCulture,
                        Resources.CreateVersionComparisonProgressText));

                SetWaitCursor();
                ComparisonPair<IBaseNode>[] comparisonPairs;
                var errorReason = string.Empty;
                // Two items are compared with each other directly.
                if (items.Count == 2)
                {
                    // Two items were selected to be compared with each other
                    comparisonPairs = UnifiedTreeCreationHelper.CreateComparisonReport(
                                          items[0], items[1], excludeCellFormatComparison, out errorReason, false);
                }
                else if (items.Count == 1 && items[0].HasDetails)
                {
                    // A single item, that has details (ChangeProperties XML) was selected
                    comparisonPairs = UnifiedTreeCreationHelper.CreateDetailsReport(items[0], excludeCellFormatComparison);
                }
                else
                {
                    // No or a single item was selected to create a differential comparison trees
                    comparisonPairs = UnifiedTreeCreationHelper.CreateComparisonReport(
                        items, m_BindingList, excludeCellFormatComparison, out errorReason);
                }

                // Only the first comparison pair is opened; an empty or null result opens no
                // window.
                if (comparisonPairs != null && comparisonPairs.Length > 0)
                {
                    CompareBaseControl compareControl = CompareActivator.CreateComparisonControl(comparisonPairs[0]);
                    compareControl.ReportType = ReportType.AuditTrail;

                    // Pass object header fields to report
                    var headerFields = new List<ReportHeaderField>();
                    headerFields.AddMany(CreateObjectReportHeaderFields());
                    compareControl.AdditionalReportHeaderFields = headerFields;

                    ShowComparisonWindow(compareControl);
                }

                // An error reason is shown as information, even after a window has been opened.
                if (!String.IsNullOrEmpty(errorReason))
                {
                    MessageBox.Show(
                        this,
                        errorReason,
                        Resources.MessageBoxCaptionVersionComparison,
                        MessageBoxButtons.OK,
                        MessageBoxIcon.Information);
                }
            }
            finally
            {
                ProgressAnimator.StopProgress();
                ResetWaitCursor();
            }
        }

        /// <summary>
        /// Hosts the compare control in a new non-modal form owned by this control and brings it to
        /// the front.
        /// </summary>
        private void ShowComparisonWindow(Control compareControl)
        {
            var win = new CompareForm();

            win.Controls.Add(compareControl);
            win.Text = compareControl.Text;
            // The compare control fills the whole form.
            compareControl.Dock = DockStyle.Fill;

            win.Show(this);
            win.Activate();
        }

        /// <summary>
        /// Copies the selected records as text, one line per record; with no selection an empty
        /// string is placed on the clipboard.
        /// </summary>
        private void CopySelectedRecords()
        {
            string buffer = "";
            if (m_Grid.Table.SelectedRecords.Count > 0)
            {
                foreach (SelectedRecord row in m_Grid.Table.SelectedRecords)
                {
                    buffer = CopySelectedRecordsToBuffer(buffer, row.Record, m_Grid.TableDescriptor);
                }
            }

            var dataObject = new DataObject();
            dataObject.SetData(buffer);
            // The true argument keeps the data on the clipboard after the application exits.
            Clipboard.SetDataObject(dataObject, true);
        }

        /// <summary>
        /// Appends one record as tab-separated values of the visible columns in display order,
        /// followed by a newline; a null value leaves its field empty, so a record with Number 3,
        /// DisplayName A and null Version starts "3, tab, A, tab, tab".
        /// </summary>
        private string CopySelectedRecordsToBuffer(string buffer, Record rec, GridTableDescriptor tableDesc)
        {
            foreach (GridVisibleColumnDescriptor column in tableDesc.VisibleColumns)
            {
                // A tab goes before every column except the first, so there is no leading or
                // trailing tab.
                if (column != tableDesc.VisibleColumns[0])
                {
                    buffer += '\t';
                }

                object tmp = rec.GetValue(column.Name);
                if (tmp != null)
                {
                    buffer += tmp.ToString();
                }
            }

            buffer += Environment.NewLine;
            return buffer;
        }

        /// <summary>
        /// The split button's main part repeats the search direction used last; the menu hides that
        /// entry and offers the other direction.
        /// </summary>
        private void SetFindNextButtonAsDefault()
        {
            m_ToolStripSplitButtonSearch.DefaultItem = m_FindNextToolStripMenuItem;
            m_ToolStripSplitButtonSearch.Text = m_FindNextToolStripMenuItem.Text;
            m_ToolStripSplitButtonSearch.Image = m_FindNextToolStripMenuItem.Image;

            m_FindNextToolStripMenuItem.Visible = false;
            m_FindPreviousToolStripMenuItem.Visible = true;
        }

        /// <summary>
        /// Mirror of SetFindNextButtonAsDefault for backward search.
        /// </summary>
        private void SetFindPreviousButtonAsDefault()
        {
            m_ToolStripSplitButtonSearch.DefaultItem = m_FindPreviousToolStripMenuItem;
            m_ToolStripSplitButtonSearch.Text = m_FindPreviousToolStripMenuItem.Text;
            m_ToolStripSplitButtonSearch.Image = m_FindPreviousToolStripMenuItem.Image;

            m_FindNextToolStripMenuItem.Visible = true;
            m_FindPreviousToolStripMenuItem.Visible = false;
        }

        private void ShowPathColumn()
        {
            // Inserted at index 2, right after Number and DisplayName, the position the designer
            // gives it; the check avoids adding it twice.
            if (!m_Grid.TableDescriptor.VisibleColumns.Contains(RelativeItemPathColumnName))
            {
                m_Grid.TableDescriptor.VisibleColumns.Insert(2, RelativeItemPathColumnName);
            }
        }

        private void HidePathColumn()
        {
            // Removing a column that is not visible leaves the collection unchanged.
            m_Grid.TableDescriptor.VisibleColumns.Remove(RelativeItemPathColumnName);
        }

        /// <summary>
        /// The icon is looked up by the extension of the name returned by RemoveFileExtension; any
        /// failure yields null, so the entry simply gets no icon.
        /// </summary>
        private System.Drawing.Image LoadAssociatedFileImage(string itemName)
        {
            Image image = null;

            System.Drawing.Icon icon = null;
            try
            {
                icon = IconHelper.GetIconFromExtension(
                    Path.GetExtension(AuditTrailBindingItem.RemoveFileExtension(itemName)),
                    false, false);
                // ToBitmap creates a separate bitmap, so the icon can be disposed in the finally
                // block while the image stays usable.
                image = (icon == null) ? null : icon.ToBitmap();
            }
            catch (Exception)
            {
                image = null;
            }
            finally
            {
                if (icon != null)
                {
                    icon.Dispose();
                }
            }

            return image;
        }

        /// <summary>
        /// Default settings for normal lists: the grid redraws fully on list changes, uses no
        /// engine optimizations and sizes columns by their headers.
        /// </summary>
        private void UseDefaultGridSettings()
        {
            m_Grid.InvalidateAllWhenListChanged = true;
            m_Grid.AllowedOptimizations = EngineOptimizations.None;
            m_Grid.CounterLogic = EngineCounters.YAmount;
            m_Grid.UseDefaultsForFasterDrawing = false;
            m_Grid.TableOptions.ColumnsMaxLengthStrategy = GridColumnsMaxLengthStrategy.ColumnHeader;
            m_Grid.UseLazyUniformChildListRelation = false;
            m_Grid.Engine.CacheRecordValues = false;
            m_Grid.TableOptions.ColumnsMaxLengthStrategy = GridColumnsMaxLengthStrategy.ColumnHeader;
            m_Grid.TableOptions.ColumnsMaxLengthFirstNRecords = 100;
        }

        /// <summary>
        /// Settings for very large lists: no full redraw on list changes, records used as display
        /// elements, counting of filtered records only, and column widths measured from the first
        /// 50 records instead of the headers.
        /// </summary>
        private void UseOptimizedGridSettings()
        {
            m_Grid.InvalidateAllWhenListChanged = false;
            m_Grid.AllowedOptimizations = EngineOptimizations.RecordsAsDisplayElements;
            m_Grid.CounterLogic = EngineCounters.FilteredRecords;
            m_Grid.UseDefaultsForFasterDrawing = true;
            m_Grid.TableOptions.ColumnsMaxLengthStrategy = GridColumnsMaxLengthStrategy.FirstNRecords;
            m_Grid.TableOptions.ColumnsMaxLengthFirstNRecords = 100;
            m_Grid.UseLazyUniformChildListRelation = true;
            m_Grid.Engine.CacheRecordValues = false;
            m_Grid.TableOptions.ColumnsMaxLengthStrategy = GridColumnsMaxLengthStrategy.FirstNRecords;
            m_Grid.TableOptions.ColumnsMaxLengthFirstNRecords = 50;
        }

        /// <summary>
        /// Shows the audit trail of the selected folder or sequence
        /// </summary>
        private void ShowObjectAudittrail()
        {
            // Works on exactly one selected record; otherwise nothing happens.
            var selectedAuditTrailItems = m_Grid.Table.SelectedRecords;
            if ((selectedAuditTrailItems != null) && (selectedAuditTrailItems.Count == 1))
            {
                var selItem = selectedAuditTrailItems[0].Record.GetData() as AuditTrailBindingItem;
                // The history link entry opens the separate history view for its URL instead of an
                // object audit trail.
                if (m_BindingList != null && m_BindingList.Cm6HistoryLinkItem == selItem)
                {
                    // The CM6 history entry
                    ObjectAudittrail.Instance.OpenCm6History(selItem.AudittrailObjectUrl);
                    return;
                }

                // Opens the audit trail of the data item at the version the selected entry refers
                // to.
                string url = selItem.GetDataItemUrlOfVersion();
                ObjectAudittrail.Instance.OpenObjectAudittrail(new Uri(url));
            }
        }

        /// <summary>
        /// Restores old versions of the item
        /// </summary>
        private void Restore()
        {
            // If user does not have sufficient rights, AccessCheckFailedException is thrown
            AccessCheck.CheckPrivilege(m_BindingList.AudittrailDataItem, "RestoreVersions");

            // Restore works only for exactly one selected entry; the privilege check above runs
            // first and throws for users without the RestoreVersions right.
            var selectedAuditTrailItems = m_Grid.Table.SelectedRecords;
            if ((selectedAuditTrailItems != null) && (selectedAuditTrailItems.Count == 1))
            {
                var selItem = selectedAuditTrailItems[0].Record.GetData() as AuditTrailBindingItem;
                if (selItem != null)
                {
                    FrameTransactionContext context = null;
                    bool closeCtx = false;
                    // The version recorded in the entry is loaded; if it cannot be loaded, the
                    // version before it is used instead.
                    var olderItem = selItem.LoadVersion();

                    if (olderItem == null)
                    {
                        olderItem = selItem.LoadPreviousVersion();
                    }
                    else
                    {
                        // When the entry's version was loaded, the current version is checked: an
                        // item being edited, or a version not older than the current one, cannot
                        // be restored.
                        var currentItem = selItem.LoadCurrentVersion();
                        if (currentItem != null)
                        {
                            if (HasTransaction(currentItem))
                            {
                                throw new RollbackException(string.Format(
                                    CultureInfo.CurrentCulture,
                                    Resources.ERRRollback_DataItemIsInEditing,
                                    selItem.DisplayType,
                                    selItem.DisplayName));
                            }

                            // For example, restoring version 3 while the current version is 3 or 2
                            // is rejected.
                            if (olderItem.VersionNumber >= currentItem.VersionNumber)
                            {
                                throw new RollbackException(string.Format(
                                    CultureInfo.CurrentCulture,
                                    Resources.ERRRollback_RevertVersionIsGreaterOrEqual,
                                    selItem.DisplayName));
                            }
                        }
                    }

                    // Neither the recorded nor the previous version could be loaded.
                    if (olderItem == null)
                    {
                        throw new RollbackException(string.Format(
                            CultureInfo.CurrentCulture,
                            Resources.ERRRollback_UnableToRestoreDataItem,
                            selItem.Version,
                            selItem.DisplayName));
                    }

                    try
                    {
                        // The transaction context belongs to the container of the audited item's
                        // current version; closeCtx tells whether this method created it and must
                        // close it.
                        context = GetOrCreateContext(m_BindingList.AudittrailDataItem.GetCurrentVersion(), out closeCtx);

                        if (context != null)
                        {
                            // The hint about locked injections or signatures is computed from the
                            // older version before the restore runs.
                            string restoreInfoMessage = GetRestoreInfoMessage(olderItem, selItem);

                            // Restore returns null when the user cancels the confirmation dialog,
                            // and then nothing else happens.
                            IDataItem target = Restore(context, olderItem, selItem);

                            if (target != null)
                            {
                                FrameTransactionContext folderTransactionContext = null;

                                // Only a folder context is passed on to ActivateFrame; for other
                                // containers null is passed.
                                if (context.DataItem is IFolder)
                                {
                                    folderTransactionContext = context;
                                }

                                // The restored item is opened in a frame of its container, and the
                                // modification ownership moves from this control to that frame's
                                // window.
                                FrameInfo folderFrameInfo = (context.DataItem as IParentItem).ActivateFrame(target, folderTransactionContext);

                                // activate the frame - so that the audit trail is hidden
                                context.ReplaceModificationOwner(this, folderFrameInfo.Window);

                                // The window hosting this control is minimized so the restored
                                // item's frame is in front.
                                var form = Parent as Form;
                                form.WindowState = FormWindowState.Minimized;

                                // A context created here is closed again; one that already existed
                                // is left open for its owner.
                                if (closeCtx)
                                {
                                    DataTransactionContext.CloseContext(context, this);
                                }

                                if (!string.IsNullOrEmpty(restoreInfoMessage))
                                {
                                    MessageBox.Show(
                                        this,
                                        restoreInfoMessage,
                                        Resources.MessageBoxCaptionRestore,
                                        MessageBoxButtons.OK,
                                        MessageBoxIcon.Information);
                                }
                            }
                        }
                    }
                    catch (Exception exception)
                    {
                        // Errors during the restore itself are reported here; the
                        // RollbackExceptions thrown above propagate to OnRestoreButtonClick
                        // instead.
                        ChromeleonExceptionHandler.ReportError(exception);
                    }
                }
            }
        }

        /// <summary>
        /// Returns the hint to show after a restore, or an empty string when none applies; checks
        /// run in order, locked injection first, then sequence, then electronic report.
        /// </summary>
        private string GetRestoreInfoMessage(IDataItem dataItemToRestore, AuditTrailBindingItem auditTrailItem)
        {
            // If the item is a locked injection, a message box with the according hint shall be shown.
            IInjection injectionToRestore = dataItemToRestore as IInjection;
            if (injectionToRestore != null && injectionToRestore.SingleInjectionLocked)
            {
                return Resources.Rollback_LockedInjection;
            }

            // If the item is a sequence and at least one injection is locked, a message box shall be display
            ISequence sequenceToRestore = dataItemToRestore as ISequence;
            if (sequenceToRestore != null)
            {
                // A sequence counts as having locked injections if any injection is locked; a
                // version is "signed" when its entry's operation is Approved, Submitted, Reviewed
                // or SignatureRemoved.
                var hasLockedInjections = sequenceToRestore.Injections.FirstOrDefault(i => i.SingleInjectionLocked) != null;
                var signedVersion = (
                    auditTrailItem.AuditTrailEntry.Operation == ItemOperation.Approved ||
                    auditTrailItem.AuditTrailEntry.Operation == ItemOperation.Submitted ||
                    auditTrailItem.AuditTrailEntry.Operation == ItemOperation.Reviewed ||
                    auditTrailItem.AuditTrailEntry.Operation == ItemOperation.SignatureRemoved);

                // Locked injections take precedence; the signed state only chooses between the two
                // locked-injection hints.
                if (hasLockedInjections)
                {
                    if (signedVersion)
                    {
                        return Resources.Rollback_SignedSequenceWithLockedInjections;
                    }

                    return Resources.Rollback_SequenceWithLockedInjections;
                }

                if (signedVersion)
                {
                    return Resources.Rollback_SignedSequence;
                }
            }

            IElectronicReport eReportItem = dataItemToRestore as IElectronicReport;
            if (eReportItem != null)
            {
                // An electronic report gets a hint only when the restored version's entry is one
                // of the four signature operations.
                if (auditTrailItem.AuditTrailEntry.Operation == ItemOperation.Approved ||
                    auditTrailItem.AuditTrailEntry.Operation == ItemOperation.Submitted ||
                    auditTrailItem.AuditTrailEntry.Operation == ItemOperation.Reviewed ||
                    auditTrailItem.AuditTrailEntry.Operation == ItemOperation.SignatureRemoved)
                {
                    return Resources.Rollback_SignedEReport;
                }
            }

            return string.Empty;
        }

        /// <summary>
        /// Finds the container sequence or folder, or the item itself, and returns its existing
        /// transaction context; a new one is created only when none exists, and then closeContext
        /// is true so the caller closes it.
        /// </summary>
        private FrameTransactionContext GetOrCreateContext(IDataItem dataItem, out bool closeContext)
        {
            IDataItem container = this.FindParentContainer(dataItem);
            if (container == null)
            {
                container = dataItem;
            }

            closeContext = false;

            FrameTransactionContext context = DataTransactionContext.GetTxContext(container);
            if (context == null)
            {
                context = DataTransactionContext.CreateTxContext(container, this);
                closeContext = true;
            }

            return context;
        }

        /// <summary>
        /// Asks for confirmation and restores the older version through the context, returning the
        /// new item, or null if the dialog was cancelled.
        /// </summary>
        private IDataItem Restore(FrameTransactionContext context, IDataItem olderVersion, AuditTrailBindingItem item)
        {
            IDataItem newVersion = null;
            var ss = olderVersion as ISequence;
            if (ss != null)
            {
                // An entry for a restored injection within the sequence restores directly without
                // a dialog, passing false for the injections-only option.
                if (item.AuditTrailEntry.ItemType == typeof(IInjection) && item.AuditTrailEntry.Operation == ItemOperation.Restore)
                {
                    // To restore an injection need to pass injection only
                    newVersion = context.Restore(ss, false);
                }
                else
                {
                    // show confirmation message (with radio buttons)
                    using (var frmRestore = new RevertSequence(item.DisplayName, olderVersion.VersionNumber))
                    {
                        // The sequence dialog lets the user choose whether only the injections are
                        // restored.
                        if (frmRestore.ShowDialog(this) == DialogResult.OK)
                        {
                            newVersion = context.Restore(ss, frmRestore.InjectionsOnly);
                        }
                    }
                }
            }
            else
            {
                // show confirmation message
                using (var frmRestore = new RevertDataItem(item.DisplayName, olderVersion.VersionNumber, item.DisplayType))
                {
                    // Any other item type gets a plain confirmation dialog.
                    if (frmRestore.ShowDialog(this) == DialogResult.OK)
                    {
                        newVersion = context.Restore(olderVersion);
                    }
                }
            }

            return newVersion;
        }

        /// <summary>
        /// Returns a sequence or folder itself; otherwise walks up the parents until one is a
        /// sequence or folder, returning null when the top is reached. For example, an item inside
        /// a sequence returns that sequence.
        /// </summary>
        private IParentItem FindParentContainer(IDataItem dataItem)
        {
            if (dataItem is ISequence || dataItem is IFolder)
            {
                return dataItem as IParentItem;
            }

            IParentItem parent = null;

            do
            {
                parent = dataItem.Parent;
                dataItem = parent;
            }
            while (!(parent is ISequence) && !(parent is IFolder) && dataItem != null);

            return parent;
        }

        #endregion [Methods]

        #region [GUI events]

        /// <summary>
        /// Shows or hides the filter bar to match the toggle; the check skips the assignment when
        /// both already agree.
        /// </summary>
        private void ToolStripButtonEnableFilters_Click(object sender, EventArgs e)
        {
            if (m_Grid.TopLevelGroupOptions.ShowFilterBar == m_ToolStripButtonEnableFilters.Checked)
            {
                return;
            }
            m_Grid.TopLevelGroupOptions.ShowFilterBar = m_ToolStripButtonEnableFilters.Checked;
        }

        /// <summary>
        /// Handles both the split button's main part and its menu entries; the main part's sender
        /// is neither menu item, so clicking it does nothing here by itself.
        /// </summary>
        private void OnSearchButtonClick(object sender, EventArgs e)
        {
            if (sender == m_FindNextToolStripMenuItem)
            {
                m_ToolStripTextBoxFindText.FindNext();
                SetFindNextButtonAsDefault();
            }
            else if (sender == m_FindPreviousToolStripMenuItem)
            {
                m_ToolStripTextBoxFindText.FindPrevious();
                SetFindPreviousButtonAsDefault();
            }
        }

        /// <summary>
        /// Hiding the group area saves and then clears the grouped columns; showing it again
        /// restores the saved ones that still exist as fields.
        /// </summary>
        private void ToolStripButtonGrouping_Click(object sender, EventArgs e)
        {
            m_Grid.ShowGroupDropArea = m_ToolStripButtonGrouping.Checked;

            if (!m_Grid.ShowGroupDropArea)
            {
                m_GroupedColumns.Clear();

                foreach (SortColumnDescriptor column in m_Grid.TableDescriptor.GroupedColumns)
                {
                    m_GroupedColumns.Add(column.Name);
                }

                m_Grid.TableDescriptor.GroupedColumns.Clear();
            }
            else
            {
                m_Grid.TableDescriptor.GroupedColumns.Clear();

                foreach (var groupedColumnName in m_GroupedColumns)
                {
                    if (m_Grid.TableDescriptor.Fields.Contains(groupedColumnName))
                    {
                        m_Grid.TableDescriptor.GroupedColumns.Add(groupedColumnName);
                    }
                }
            }
        }

        /// <summary>
        /// Missing privileges are reported through the privilege handler with the parent form;
        /// rejected restores are reported as errors.
        /// </summary>
        private void OnRestoreButtonClick(object sender, EventArgs e)
        {
            try
            {
                Restore();
            }
            catch (MissingPrivilegeException exception)
            {
                MissingPrivilegeExceptionHandler.ReportMissingPrivilege(exception, Parent as Form);
            }
            catch (RollbackException rollbackException)
            {
                ChromeleonExceptionHandler.ReportError(rollbackException);
            }
        }

        /// <summary>
        /// Opens the help topic associated with this control.
        /// </summary>
        private void ToolStripButtonHelp_Click(object sender, EventArgs e)
        {
            m_HelpProvider.Manager.DisplayTopicId(this, m_HelpProvider.GetAssociatedHelpTopic(this));
        }

        /// <summary>
        /// Reloads with the current location, filters and subfolder setting.
        /// </summary>
        private void OnToolStripButtonRefreshClick(object sender, EventArgs e)
        {
            RefreshObjectAuditTrailView();
        }

        private void ToolStripButtonReport_Click(object sender, EventArgs e)
        {
            try
            {
                // Two or more selected records limit the check to the selection; otherwise the
                // whole list is used.
                IList<AuditTrailBindingItem> items = GetSelectedAuditTrailItems();

                // Use selected items for details-report, otherwise use all items
                if (items.Count <= 1)
                {
                    items = m_BindingList;
                }

                // Ask the user whether he wants to create a details report 
                bool showedReportOptions = false;
                bool excludeCellFormatComparison = false;
                // The options dialog is offered only if at least one item is comparable or has
                // details.
                var isComparable = !items.All(i => !i.IsComparable);
                bool hasDetails = items.Any(i => i.HasDetails);

                if (isComparable || hasDetails)
                {
                    using (var form = new AuditTrailReportOptionsForm())
                    {
                        // The dialog's choice is passed on to CreateReport; cancelling it sets
                        // showedReportOptions and no report is created.
                        if (form.ShowDialog(this) == DialogResult.OK)
                        {
                            excludeCellFormatComparison = form.IncludeDetailedChanges;
                        }
                        else
                        {
                            showedReportOptions = true;
                        }
                    }
                }

                // The dialog animation also does Application.DoEvents - creates a new form
                // PrintModel of the Syncfusion control is not thread safe
                if (!showedReportOptions)
                {
                    // Pending messages are processed before the report is generated, so the closed
                    // dialog is gone before printing starts.
                    Application.DoEvents();

                    CreateReport(excludeCellFormatComparison, false);
                }
            }
            catch (Exception exception)
            {
                ChromeleonExceptionHandler.ReportError(exception);
            }
        }

        private void OnIncludeSubfoldersCheckedChanged(object sender, EventArgs e)
        {
            // Ignored during construction and while the checkbox is reverted below.
            if (!m_IsInitializing)
            {
                // A failed reload puts the checkbox back and re-applies the path column for the
                // restored state, with m_IsInitializing set so the revert does not trigger another
                // reload.
                bool success = RefreshObjectAuditTrailView();
                if (!success)
                {
                    // RefreshObjectAuditTrailView will return false if the audit trail cannot be loaded.
                    // In this case the checkbox should be reset to its former state.
                    m_IsInitializing = true;
                    m_ToolStripButtonIncludeSubfolders.Checked = !m_ToolStripButtonIncludeSubfolders.Checked;

                    if (m_ToolStripButtonIncludeSubfolders.Checked)
                    {
                        ShowPathColumn();
                    }
                    else
                    {
                        HidePathColumn();
                    }

                    m_IsInitializing = false;
                }
            }
        }

        private void OnDateTimePickerValueChanged(object sender, EventArgs e)
        {
            // Picker changes are ignored until a list is loaded, which covers the values set
            // during construction.
            if (m_BindingList != null)
            {
                // Both "last" flags are cleared so only the picker changed now is marked as the
                // most recent.
                m_TimeRangePickerFromChangedLast = false;
                m_TimeRangePickerToChangedLast = false;

                // Update the current date time value
                if (sender == m_TimeRangePickerFrom.DateTimePicker)
                {
                    // A reload happens only when the value differs from the list's start, so the
                    // values CreateBindingList writes back do not cause another reload.
                    if (!m_BindingList.TimeRangeStart.HasValue || m_BindingList.TimeRangeStart.Value.DateTime.CompareTo(m_TimeRangePickerFrom.Value) != 0)
                    {
                        m_TimeRangePickerFromChanged = true;
                        m_TimeRangePickerFromChangedLast = true;
                        RefreshObjectAuditTrailView();
                    }
                }
                else if (sender == m_TimeRangePickerTo.DateTimePicker)
                {
                    // Same check for the end of the range against the list's end.
                    if (!m_BindingList.TimeRangeEnd.HasValue || m_BindingList.TimeRangeEnd.Value.DateTime.CompareTo(m_TimeRangePickerTo.Value) != 0)
                    {
                        m_TimeRangePickerToChanged = true;
                        m_TimeRangePickerToChangedLast = true;
                        RefreshObjectAuditTrailView();
                    }
                }
            }
        }

        /// <summary>
        /// Processes shortcut key events
        /// </summary>
        protected override bool ProcessCmdKey(ref Message msg, Keys keyData)
        {
            // F5 reloads the view, and the key is still passed on to the base handling.
            if (keyData == Keys.F5)
            {
                // refresh the view when F5 is hit
                RefreshObjectAuditTrailView();
            }
            // and continue normal handling
            return base.ProcessCmdKey(ref msg, keyData);
        }

        /// <summary>
        /// Shared by the Compare toolbar button and the Compare context menu item.
        /// </summary>
        private void OnCompareButtonClick(object sender, EventArgs e)
        {
            ShowComparisonWindowOfSelectedItems();
        }

        /// <summary>
        /// Opens the audit trail of the selected entry or the history view.
        /// </summary>
        private void ContextMenuItemShowAuditTrail_Click(object sender, EventArgs e)
        {
            ShowObjectAudittrail();
        }

        /// <summary>
        /// Saves the grid layout serialization xml to a file chosen by the user
        /// </summary>
        private void OnSaveGridLayoutContextMenuClick(object sender, EventArgs eventArgs)
        {
            // Nothing is written if the user cancels the file dialog.
            using (SaveFileDialog sfd = new SaveFileDialog())
            {
                if (sfd.ShowDialog(this) != DialogResult.OK)
                {
                    return;
                }

                // The grid layout schema is written as UTF-8 XML to the chosen file.
                using (XmlTextWriter xmlStreamWriter = new XmlTextWriter(sfd.FileName, System.Text.Encoding.UTF8))
                {
                    m_Grid.WriteXmlSchema(xmlStreamWriter);
                }
            }
        }

        #endregion [GUI events]

        #region [Syncfusion event handling]

        /// <summary>
        /// Adds the item type icon to the DisplayName cells of records; other columns, non-record
        /// cells and rows without an audit trail entry are left unchanged.
        /// </summary>
        private void TableControl_PrepareViewStyleInfo(
            object sender,
            GridPrepareViewStyleInfoEventArgs e)
        {
            var args = ((GridTableCellStyleInfo)e.Style);

            GridTableCellStyleInfoIdentity identity = args.TableCellIdentity;

            if (identity == null || args == null)
            {
                return;
            }

            if (identity.Column == null ||
                identity.Column.MappingName != "DisplayName")
            {
                return;
            }

            if (identity.TableCellType != GridTableCellType.RecordFieldCell &&
                identity.TableCellType != GridTableCellType.AlternateRecordFieldCell)
            {
                return;
            }

            Record record = identity.DisplayElement.GetRecord();
            if (record == null)
            {
                return;
            }

            var auditTrailItem = record.GetData() as AuditTrailBindingItem;
            if (auditTrailItem == null)
            {
                return;
            }

            // The icon is found by the entry's image key; -1 means no matching image, and the cell
            // keeps no icon.
            var index = GetImageIndexByName(auditTrailItem.ItemImageKey);

            if (index != -1)
            {
                args.ImageList = imageList;
                args.ImageIndex = index;
            }
        }

        /// <summary>
        /// A right click on a cell opens the context menu at the mouse position.
        /// </summary>
        private void Grid_TableControlCellClick(object sender, GridTableControlCellClickEventArgs e)
        {
            if (e.Inner.MouseEventArgs.Button == MouseButtons.Right)
            {
                m_ContextMenu.Show(e.TableControl, e.Inner.MouseEventArgs.Location);
            }
        }

        /// <summary>
        /// A left double click on rows past index 1 opens the comparison when it is enabled;
        /// otherwise, if the first selected entry is a folder, its audit trail is opened.
        /// </summary>
        private void Grid_TableControlCellDoubleClick(object sender, GridTableControlCellClickEventArgs e)
        {
            if (e.Inner.MouseEventArgs.Button == MouseButtons.Left && e.Inner.RowIndex > 1)
            {
                // If show is enabled double click shows all changes (compare)
                if (this.ShowChangesEnabled)
                {
                    this.ShowComparisonWindowOfSelectedItems();
                }
                else if (m_Grid.Table.SelectedRecords.Count > 0)
                {
                    // Otherwise if one single row is selected, the audit trail is shown
                    AuditTrailBindingItem item = m_Grid.Table.SelectedRecords[0].Record.GetData() as AuditTrailBindingItem;

                    if (item != null && item.IsFolder)
                    {
                        this.ShowObjectAudittrail();
                    }
                }
            }
        }

        /// <summary>
        /// Show the context menu.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void TableControl_KeyDown(
            object sender,
            KeyEventArgs e)
        {
            // context menu key
            if (e.KeyCode == Keys.Apps)
            {
                // Shows the context menu when the Apps key is pressed, and marks the key as
                // handled.
                m_ContextMenu.Show();
                e.Handled = true;
            }
        }

        /// <summary>
        /// Every selection change recomputes the Compare, Restore and Show Audit Trail states.
        /// </summary>
        private void Grid_SelectedRecordsChanged(object sender, SelectedRecordsChangedEventArgs e)
        {
            UpdateShowAllEnabled();
            UpdateRestoreEnabled();
            UpdateShowAudittrailEnabled();
        }

        private void OnQueryCellStyleInfo(object sender, GridTableCellStyleInfoEventArgs e)
        {
            // renders the item type and the tooltips of the record cells
            var cellType = e.TableCellIdentity.TableCellType;

            // Only record cells are styled; header, caption and filter cells are left unchanged.
            if (cellType == GridTableCellType.RecordFieldCell || cellType == GridTableCellType.AlternateRecordFieldCell)
            {
                var record = e.Style.TableCellIdentity.DisplayElement.GetRecord();
                if (record == null)
                {
                    return;
                }

                var auditTrailItem = record.GetData() as AuditTrailBindingItem;

                if (auditTrailItem != null)
                {
                    // Display the DisplayType of a versioned associated file with its extension removed etc., ("Binary data")
                    if (auditTrailItem.AuditTrailEntry.ItemType == typeof(IAssociatedFile)
                        && e.Style.TableCellIdentity.Column.MappingName == "DisplayType")
                    {
                        e.Style.Text = auditTrailItem.GetItemTypeWithoutFileExtension();
                    }

                    // Comment cells get their full text as tooltip, so long comments can be read
                    // without widening the column.
                    if (e.Style.TableCellIdentity.Column.MappingName == "Comment")
                    {
                        e.Style.CellTipText = e.Style.Text;
                    }

                    // Provide the local time in the tooltip
                    if (record[e.Style.TableCellIdentity.Column.MappingName] is DateTimeOffset)
                    {
                        var timestamp = (DateTimeOffset)record[e.Style.TableCellIdentity.Column.MappingName];
                        e.Style.CellTipText = timestamp.GetLocalTimeTooltip();
                    }
                }
            }
        }

        private void OnTableControlCurrentCellActivating(object sender, GridTableControlCurrentCellActivatingEventArgs e)
        {
        }

        /// <summary>
        /// A left click on the expander indent cell of a group caption row toggles the group
        /// between expanded and collapsed.
        /// </summary>
        private void OnTableControlCellClick(object sender, GridTableControlCellClickEventArgs e)
        {
            // Expand/collapse group row when column field cell in group row is clicked
            if (e.Inner.MouseEventArgs.Button == MouseButtons.Left &&
                e.Inner.RowIndex > 1 &&
                e.TableControl.Table.CurrentElement is GridCaptionRow)
            {
                var style = e.TableControl.GetTableViewStyleInfo(e.Inner.RowIndex, e.Inner.ColIndex);
                if (style.TableCellIdentity.TableCellType == GridTableCellType.GroupExpanderIndentCell)
                {
                    var row = e.TableControl.Table.CurrentElement as GridCaptionRow;
                    row.ParentGroup.IsExpanded = !row.ParentGroup.IsExpanded;
                }
            }
        }

        /// <summary>
        /// Copy is always allowed, because the actual copying is done by
        /// OnTableModel_ClipboardCopy.
        /// </summary>
        private void OnTableModel_ClipboardCanCopy(object sender, GridCutPasteEventArgs e)
        {
            e.Result = true;
            e.Handled = true;
        }

        /// <summary>
        /// Marking the event handled stops the grid's own copy, so only the tab-separated record
        /// text reaches the clipboard.
        /// </summary>
        private void OnTableModel_ClipboardCopy(object sender, GridCutPasteEventArgs e)
        {
            e.Handled = true;
            CopySelectedRecords();
        }

        #endregion [Syncfusion event handling]

        #region [FormMethods]

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            // components holds the context menu, help provider and image list created by the
            // designer.
            if (disposing && (components != null))
            {
                components.Dispose();
            }

            // The pickers are created in code, not in components, so their handlers are detached
            // and they are disposed here explicitly.
            if (disposing)
            {
                if (m_TimeRangePickerFrom != null)
                {
                    m_TimeRangePickerFrom.DateTimePicker.ValueChanged -= OnDateTimePickerValueChanged;
                    m_TimeRangePickerFrom.Dispose();
                }

                if (m_TimeRangePickerTo != null)
                {
                    m_TimeRangePickerTo.DateTimePicker.ValueChanged -= OnDateTimePickerValueChanged;
                    m_TimeRangePickerTo.Dispose();
                }
            }

            base.Dispose(disposing);
        }

        #endregion [FormMethods]

        #region Component Designer generated code

        /// <summary>
        /// Designer fields; their names and order are what the constructor and the rest of the
        /// control rely on.
        /// </summary>
        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.Label m_ErrorMessage;
        private Syncfusion.Windows.Forms.Tools.ToolStripEx m_ToolStrip;
        private System.Windows.Forms.ToolStripButton m_ToolStripButtonEnableFilters;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator2;
        private ToolStripGridTextFinder m_ToolStripTextBoxFindText;
        private Syncfusion.Windows.Forms.Tools.ContextMenuStripEx m_ContextMenu;
        private System.Windows.Forms.ToolStripMenuItem m_ContextMenuItemCompare;
        public SimpleHelpManagerProvider m_HelpProvider;
        private System.Windows.Forms.ImageList imageList;
        private System.Windows.Forms.ToolStripButton m_ToolStripButtonGrouping;
        private GridGroupingControl m_Grid;
        private System.Windows.Forms.ToolStripMenuItem m_ContextMenuItemShowAuditTrail;
        private System.Windows.Forms.ToolStripButton m_ToolStripButtonHelp;
        private System.Windows.Forms.Panel progressPanel;
        private System.Windows.Forms.ToolStripButton m_ToolStripButtonShowReport;
        private System.Windows.Forms.ToolStripMenuItem m_ContextMenuItemRestore;
        private System.Windows.Forms.ToolStripSplitButton m_ToolStripSplitButtonSearch;
        private System.Windows.Forms.ToolStripMenuItem m_FindNextToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem m_FindPreviousToolStripMenuItem;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator1;
        private System.Windows.Forms.ToolStripButton m_ToolStripButtonCompare;
        private System.Windows.Forms.ToolStripButton m_ToolStripButtonRestore;
        private System.Windows.Forms.ToolStripButton m_ToolStripButtonIncludeSubfolders;
        private System.Windows.Forms.Panel panelMain;
        private System.Windows.Forms.TableLayoutPanel tableLayoutPanel1;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparatorTimeRangeBegin;
        private System.Windows.Forms.ToolStripLabel toolStripLabelFrom;
        private System.Windows.Forms.ToolStripLabel toolStripLabelTo;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparatorTimeRangeEnd;
        private System.Windows.Forms.ToolStripButton toolStripButtonRefresh;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator3;

        /// <summary>
        /// Builds the designer layout: the toolbar items in order, the context menu, and ten grid
        /// columns whose mapping names are AuditTrailBindingItem properties, with RelativeItemPath
        /// visible at index 2 until HidePathColumn removes it. The grid's record rows are
        /// read-only, allow extended multiple selection, and are wired to the click, double click
        /// and selection handlers.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ObjectAuditTrailControl));
            GridColumnDescriptor gridColumnDescriptor1 = new GridColumnDescriptor();
            GridColumnDescriptor gridColumnDescriptor2 = new GridColumnDescriptor();
            GridColumnDescriptor gridColumnDescriptor3 = new GridColumnDescriptor();
            GridColumnDescriptor gridColumnDescriptor4 = new GridColumnDescriptor();
            GridColumnDescriptor gridColumnDescriptor5 = new GridColumnDescriptor();
            GridColumnDescriptor gridColumnDescriptor6 = new GridColumnDescriptor();
            GridColumnDescriptor gridColumnDescriptor7 = new GridColumnDescriptor();
            GridColumnDescriptor gridColumnDescriptor8 = new GridColumnDescriptor();
            GridColumnDescriptor gridColumnDescriptor9 = new GridColumnDescriptor();
            GridColumnDescriptor gridColumnDescriptor10 = new GridColumnDescriptor();
            this.m_ToolStripTextBoxFindText = new ToolStripGridTextFinder();
            this.m_ErrorMessage = new System.Windows.Forms.Label();
            this.m_ToolStrip = new Syncfusion.Windows.Forms.Tools.ToolStripEx();
            this.toolStripButtonRefresh = new System.Windows.Forms.ToolStripButton();
            this.toolStripSeparator3 = new System.Windows.Forms.ToolStripSeparator();
            this.m_ToolStripButtonShowReport = new System.Windows.Forms.ToolStripButton();
            this.m_ToolStripButtonCompare = new System.Windows.Forms.ToolStripButton();
            this.m_ToolStripButtonRestore = new System.Windows.Forms.ToolStripButton();
            this.toolStripSeparator1 = new System.Windows.Forms.ToolStripSeparator();
            this.m_ToolStripButtonIncludeSubfolders = new System.Windows.Forms.ToolStripButton();
            this.toolStripSeparatorTimeRangeBegin = new System.Windows.Forms.ToolStripSeparator();
            this.toolStripLabelFrom = new System.Windows.Forms.ToolStripLabel();
            this.toolStripLabelTo = new System.Windows.Forms.ToolStripLabel();
            this.toolStripSeparatorTimeRangeEnd = new System.Windows.Forms.ToolStripSeparator();
            this.m_ToolStripButtonEnableFilters = new System.Windows.Forms.ToolStripButton();
            this.m_ToolStripButtonGrouping = new System.Windows.Forms.ToolStripButton();
            this.toolStripSeparator2 = new System.Windows.Forms.ToolStripSeparator();
            this.m_ToolStripButtonHelp = new System.Windows.Forms.ToolStripButton();
            this.m_ToolStripSplitButtonSearch = new System.Windows.Forms.ToolStripSplitButton();
            this.m_FindNextToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.m_FindPreviousToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.m_ContextMenu = new Syncfusion.Windows.Forms.Tools.ContextMenuStripEx();
            this.components.Add(this.m_ContextMenu);
            this.m_ContextMenuItemCompare = new System.Windows.Forms.ToolStripMenuItem();
            this.m_ContextMenuItemRestore = new System.Windows.Forms.ToolStripMenuItem();
            this.m_ContextMenuItemShowAuditTrail = new System.Windows.Forms.ToolStripMenuItem();
            this.m_HelpProvider = new SimpleHelpManagerProvider(this.components);
            this.m_Grid = new GridGroupingControl();
            this.progressPanel = new System.Windows.Forms.Panel();
            this.panelMain = new System.Windows.Forms.Panel();
            this.tableLayoutPanel1 = new System.Windows.Forms.TableLayoutPanel();
            this.imageList = new System.Windows.Forms.ImageList(this.components);
            this.m_ToolStrip.SuspendLayout();
            this.m_ContextMenu.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.m_Grid)).BeginInit();
            this.panelMain.SuspendLayout();
            this.tableLayoutPanel1.SuspendLayout();
            this.SuspendLayout();
            // 
            // m_ToolStripTextBoxFindText
            // 
            this.m_ToolStripTextBoxFindText.Name = "m_ToolStripTextBoxFindText";
            resources.ApplyResources(this.m_ToolStripTextBoxFindText, "m_ToolStripTextBoxFindText");
            // 
            // m_ErrorMessage
            // 
            this.m_HelpProvider.SetAssociatedHelpTopic(this.m_ErrorMessage, HelpTopicId.None);
            resources.ApplyResources(this.m_ErrorMessage, "m_ErrorMessage");
            this.m_ErrorMessage.ForeColor = System.Drawing.Color.FromArgb(192, 0, 0);
            this.m_ErrorMessage.Name = "m_ErrorMessage";
            // 
            // m_ToolStrip
            // 
            this.m_HelpProvider.SetAssociatedHelpTopic(this.m_ToolStrip, HelpTopicId.None);
            this.m_ToolStrip.ForeColor = System.Drawing.Color.MidnightBlue;
            this.m_ToolStrip.Image = null;
            this.m_ToolStrip.Items.AddRange(new System.Windows.Forms.ToolStripItem[]
            {
                this.toolStripButtonRefresh,
                this.toolStripSeparator3,
                this.m_ToolStripButtonShowReport,
                this.m_ToolStripButtonCompare,
                this.m_ToolStripButtonRestore,
                this.toolStripSeparator1,
                this.m_ToolStripButtonIncludeSubfolders,
                this.toolStripSeparatorTimeRangeBegin,
                this.toolStripLabelFrom,
                this.toolStripLabelTo,
                this.toolStripSeparatorTimeRangeEnd,
                this.m_ToolStripButtonEnableFilters,
                this.m_ToolStripButtonGrouping,
                this.toolStripSeparator2,
                this.m_ToolStripTextBoxFindText,
                this.m_ToolStripButtonHelp,
                this.m_ToolStripSplitButtonSearch
            });
            this.m_ToolStrip.LauncherStyle = Syncfusion.Windows.Forms.Tools.LauncherStyle.Metro;
            resources.ApplyResources(this.m_ToolStrip, "m_ToolStrip");
            this.m_ToolStrip.Name = "m_ToolStrip";
            this.m_ToolStrip.OfficeColorScheme = Syncfusion.Windows.Forms.Tools.ToolStripEx.ColorScheme.Silver;
            this.m_ToolStrip.ShowCaption = false;
            this.m_ToolStrip.ShowItemToolTips = true;
            this.m_ToolStrip.ShowLauncher = false;
            // 
            // toolStripButtonRefresh
            // 
            this.toolStripButtonRefresh.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.toolStripButtonRefresh.Image = Resources.Update_16x16;
            resources.ApplyResources(this.toolStripButtonRefresh, "toolStripButtonRefresh");
            this.toolStripButtonRefresh.Name = "toolStripButtonRefresh";
            this.toolStripButtonRefresh.Click += new System.EventHandler(this.OnToolStripButtonRefreshClick);
            // 
            // toolStripSeparator3
            // 
            this.toolStripSeparator3.Name = "toolStripSeparator3";
            resources.ApplyResources(this.toolStripSeparator3, "toolStripSeparator3");
            // 
            // m_ToolStripButtonShowReport
            // 
            this.m_ToolStripButtonShowReport.Image = Resources.VersionComparisonReport_16x16;
            resources.ApplyResources(this.m_ToolStripButtonShowReport, "m_ToolStripButtonShowReport");
            this.m_ToolStripButtonShowReport.Name = "m_ToolStripButtonShowReport";
            this.m_ToolStripButtonShowReport.Click += new System.EventHandler(this.ToolStripButtonReport_Click);
            // 
            // m_ToolStripButtonCompare
            // 
            this.m_ToolStripButtonCompare.Image = Resources.Compare16x16;
            resources.ApplyResources(this.m_ToolStripButtonCompare, "m_ToolStripButtonCompare");
            this.m_ToolStripButtonCompare.Name = "m_ToolStripButtonCompare";
            this.m_ToolStripButtonCompare.Click += new System.EventHandler(this.OnCompareButtonClick);
            // 
            // m_ToolStripButtonRestore
            // 
            this.m_ToolStripButtonRestore.Image = Resources.Undo_16x16;
            resources.ApplyResources(this.m_ToolStripButtonRestore, "m_ToolStripButtonRestore");
            this.m_ToolStripButtonRestore.Name = "m_ToolStripButtonRestore";
            this.m_ToolStripButtonRestore.Click += new System.EventHandler(this.OnRestoreButtonClick);
            // 
            // toolStripSeparator1
            // 
            this.toolStripSeparator1.Name = "toolStripSeparator1";
            resources.ApplyResources(this.toolStripSeparator1, "toolStripSeparator1");
            // 
            // m_ToolStripButtonIncludeSubfolders
            // 
            this.m_ToolStripButtonIncludeSubfolders.CheckOnClick = true;
            this.m_ToolStripButtonIncludeSubfolders.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Text;
            resources.ApplyResources(this.m_ToolStripButtonIncludeSubfolders, "m_ToolStripButtonIncludeSubfolders");
            this.m_ToolStripButtonIncludeSubfolders.Name = "m_ToolStripButtonIncludeSubfolders";
            this.m_ToolStripButtonIncludeSubfolders.CheckedChanged += new System.EventHandler(this.OnIncludeSubfoldersCheckedChanged);
            // 
            // toolStripSeparatorTimeRangeBegin
            // 
            this.toolStripSeparatorTimeRangeBegin.Name = "toolStripSeparatorTimeRangeBegin";
            resources.ApplyResources(this.toolStripSeparatorTimeRangeBegin, "toolStripSeparatorTimeRangeBegin");
            // 
            // toolStripLabelFrom
            // 
            this.toolStripLabelFrom.Name = "toolStripLabelFrom";
            resources.ApplyResources(this.toolStripLabelFrom, "toolStripLabelFrom");
            // 
            // toolStripLabelTo
            // 
            this.toolStripLabelTo.Name = "toolStripLabelTo";
            resources.ApplyResources(this.toolStripLabelTo, "toolStripLabelTo");
            // 
            // toolStripSeparatorTimeRangeEnd
            // 
            this.toolStripSeparatorTimeRangeEnd.Name = "toolStripSeparatorTimeRangeEnd";
            resources.ApplyResources(this.toolStripSeparatorTimeRangeEnd, "toolStripSeparatorTimeRangeEnd");
            // 
            // m_ToolStripButtonEnableFilters
            // 
            this.m_ToolStripButtonEnableFilters.CheckOnClick = true;
            this.m_ToolStripButtonEnableFilters.Image = Resources.Filter_16x16;
            resources.ApplyResources(this.m_ToolStripButtonEnableFilters, "m_ToolStripButtonEnableFilters");
            this.m_ToolStripButtonEnableFilters.Name = "m_ToolStripButtonEnableFilters";
            this.m_ToolStripButtonEnableFilters.Click += new System.EventHandler(this.ToolStripButtonEnableFilters_Click);
            // 
            // m_ToolStripButtonGrouping
            // 
            this.m_ToolStripButtonGrouping.CheckOnClick = true;
            this.m_ToolStripButtonGrouping.Image = Resources.Group_16x16;
            resources.ApplyResources(this.m_ToolStripButtonGrouping, "m_ToolStripButtonGrouping");
            this.m_ToolStripButtonGrouping.Name = "m_ToolStripButtonGrouping";
            this.m_ToolStripButtonGrouping.Click += new System.EventHandler(this.ToolStripButtonGrouping_Click);
            // 
            // toolStripSeparator2
            // 
            this.toolStripSeparator2.Margin = new System.Windows.Forms.Padding(3, 0, 3, 0);
            this.toolStripSeparator2.Name = "toolStripSeparator2";
            resources.ApplyResources(this.toolStripSeparator2, "toolStripSeparator2");
            // 
            // m_ToolStripButtonHelp
            // 
            this.m_ToolStripButtonHelp.Alignment = System.Windows.Forms.ToolStripItemAlignment.Right;
            this.m_ToolStripButtonHelp.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.m_ToolStripButtonHelp.Image = Resources.Help_16x16;
            resources.ApplyResources(this.m_ToolStripButtonHelp, "m_ToolStripButtonHelp");
            this.m_ToolStripButtonHelp.Name = "m_ToolStripButtonHelp";
            this.m_ToolStripButtonHelp.Click += new System.EventHandler(this.ToolStripButtonHelp_Click);
            // 
            // m_ToolStripSplitButtonSearch
            // 
            this.m_ToolStripSplitButtonSearch.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[]
            {
                this.m_FindNextToolStripMenuItem,
                this.m_FindPreviousToolStripMenuItem
            });
            resources.ApplyResources(this.m_ToolStripSplitButtonSearch, "m_ToolStripSplitButtonSearch");
            this.m_ToolStripSplitButtonSearch.Name = "m_ToolStripSplitButtonSearch";
            this.m_ToolStripSplitButtonSearch.ButtonClick += new System.EventHandler(this.OnSearchButtonClick);
            // 
            // m_FindNextToolStripMenuItem
            // 
            this.m_FindNextToolStripMenuItem.Image = Resources.FindNext_16x16;
            this.m_FindNextToolStripMenuItem.Name = "m_FindNextToolStripMenuItem";
            resources.ApplyResources(this.m_FindNextToolStripMenuItem, "m_FindNextToolStripMenuItem");
            this.m_FindNextToolStripMenuItem.Click += new System.EventHandler(this.OnSearchButtonClick);
            // 
            // m_FindPreviousToolStripMenuItem
            // 
            this.m_FindPreviousToolStripMenuItem.Image = Resources.FindPrevious_16x16;
            this.m_FindPreviousToolStripMenuItem.Name = "m_FindPreviousToolStripMenuItem";
            resources.ApplyResources(this.m_FindPreviousToolStripMenuItem, "m_FindPreviousToolStripMenuItem");
            this.m_FindPreviousToolStripMenuItem.Click += new System.EventHandler(this.OnSearchButtonClick);
            // 
            // m_ContextMenu
            // 
            this.m_HelpProvider.SetAssociatedHelpTopic(this.m_ContextMenu, HelpTopicId.None);
            this.m_ContextMenu.Items.AddRange(new System.Windows.Forms.ToolStripItem[]
            {
                this.m_ContextMenuItemCompare,
                this.m_ContextMenuItemRestore,
                this.m_ContextMenuItemShowAuditTrail
            });
            this.m_ContextMenu.MetroColor = System.Drawing.Color.FromArgb(17, 158, 218);
            this.m_ContextMenu.Name = "m_ContextMenu";
            resources.ApplyResources(this.m_ContextMenu, "m_ContextMenu");
            this.m_ContextMenu.Style = Syncfusion.Windows.Forms.Tools.ContextMenuStripEx.ContextMenuStyle.Default;
            // 
            // m_ContextMenuItemCompare
            // 
            resources.ApplyResources(this.m_ContextMenuItemCompare, "m_ContextMenuItemCompare");
            this.m_ContextMenuItemCompare.Image = Resources.Compare16x16;
            this.m_ContextMenuItemCompare.Name = "m_ContextMenuItemCompare";
            this.m_ContextMenuItemCompare.Click += new System.EventHandler(this.OnCompareButtonClick);
            // 
            // m_ContextMenuItemRestore
            // 
            this.m_ContextMenuItemRestore.Image = Resources.Undo_16x16;
            this.m_ContextMenuItemRestore.Name = "m_ContextMenuItemRestore";
            resources.ApplyResources(this.m_ContextMenuItemRestore, "m_ContextMenuItemRestore");
            this.m_ContextMenuItemRestore.Click += new System.EventHandler(this.OnRestoreButtonClick);
            // 
            // m_ContextMenuItemShowAuditTrail
            // 
            this.m_ContextMenuItemShowAuditTrail.Image = Resources.ObjectAudittrail_16x16;
            this.m_ContextMenuItemShowAuditTrail.Name = "m_ContextMenuItemShowAuditTrail";
            resources.ApplyResources(this.m_ContextMenuItemShowAuditTrail, "m_ContextMenuItemShowAuditTrail");
            this.m_ContextMenuItemShowAuditTrail.Click += new System.EventHandler(this.ContextMenuItemShowAuditTrail_Click);
            // 
            // m_Grid
            // 
            this.m_Grid.Appearance.AnyRecordFieldCell.ImageSizeMode = GridImageSizeMode.CenterImage;
            this.m_Grid.Appearance.AnyRecordFieldCell.VerticalAlignment = GridVerticalAlignment.Middle;
            this.m_HelpProvider.SetAssociatedHelpTopic(this.m_Grid, HelpTopicId.None);
            this.m_Grid.BackColor = System.Drawing.SystemColors.Window;
            resources.ApplyResources(this.m_Grid, "m_Grid");
            this.m_Grid.GridOfficeScrollBars = Syncfusion.Windows.Forms.OfficeScrollBars.Default;
            this.m_Grid.GridVisualStyles = Syncfusion.Windows.Forms.GridVisualStyles.Office2007Silver;
            this.m_Grid.Name = "m_Grid";
            this.m_Grid.NestedTableGroupOptions.ShowCaption = true;
            this.m_Grid.Office2007ScrollBars = true;
            this.m_Grid.Office2007ScrollBarsColorScheme = Syncfusion.Windows.Forms.Office2007ColorScheme.Default;
            this.m_Grid.TableDescriptor.AllowEdit = false;
            this.m_Grid.TableDescriptor.AllowNew = false;
            this.m_Grid.TableDescriptor.AllowRemove = false;
            this.m_Grid.TableDescriptor.ChildGroupOptions.ShowCaption = true;
            this.m_Grid.TableDescriptor.ChildGroupOptions.ShowCaptionPlusMinus = true;
            gridColumnDescriptor1.AllowFilter = true;
            gridColumnDescriptor1.Appearance.AnyRecordFieldCell.TextMargins.Right = 6;
            resources.ApplyResources(gridColumnDescriptor1, "gridColumnDescriptor1");
            gridColumnDescriptor1.MappingName = "Number";
            gridColumnDescriptor1.Name = "Number";
            gridColumnDescriptor2.AllowFilter = true;
            resources.ApplyResources(gridColumnDescriptor2, "gridColumnDescriptor2");
            gridColumnDescriptor2.MappingName = "DisplayName";
            gridColumnDescriptor2.Name = "DisplayName";
            gridColumnDescriptor2.Width = 142;
            gridColumnDescriptor3.AllowFilter = true;
            resources.ApplyResources(gridColumnDescriptor3, "gridColumnDescriptor3");
            gridColumnDescriptor3.MappingName = "DisplayType";
            gridColumnDescriptor3.Name = "DisplayType";
            gridColumnDescriptor3.Width = 132;
            gridColumnDescriptor4.AllowFilter = true;
            resources.ApplyResources(gridColumnDescriptor4, "gridColumnDescriptor4");
            gridColumnDescriptor4.MappingName = "Version";
            gridColumnDescriptor4.Name = "Version";
            gridColumnDescriptor4.Width = 60;
            gridColumnDescriptor5.AllowFilter = true;
            gridColumnDescriptor5.Appearance.AnyRecordFieldCell.HorizontalAlignment = GridHorizontalAlignment.Right;
            resources.ApplyResources(gridColumnDescriptor5, "gridColumnDescriptor5");
            gridColumnDescriptor5.MappingName = "StartTime";
            gridColumnDescriptor5.Name = "StartTime";
            gridColumnDescriptor5.Width = 155;
            gridColumnDescriptor6.AllowFilter = true;
            resources.ApplyResources(gridColumnDescriptor6, "gridColumnDescriptor6");
            gridColumnDescriptor6.MappingName = "User";
            gridColumnDescriptor6.Name = "User";
            gridColumnDescriptor6.Width = 88;
            gridColumnDescriptor7.AllowFilter = true;
            resources.ApplyResources(gridColumnDescriptor7, "gridColumnDescriptor7");
            gridColumnDescriptor7.MappingName = "Operation";
            gridColumnDescriptor7.Name = "Operation";
            gridColumnDescriptor7.Width = 85;
            gridColumnDescriptor8.AllowFilter = true;
            resources.ApplyResources(gridColumnDescriptor8, "gridColumnDescriptor8");
            gridColumnDescriptor8.MappingName = "RelativeItemPath";
            gridColumnDescriptor8.Name = "RelativeItemPath";
            gridColumnDescriptor9.AllowFilter = true;
            gridColumnDescriptor9.MappingName = "Comment";
            gridColumnDescriptor9.Name = "Comment";
            gridColumnDescriptor9.Width = 150;
            gridColumnDescriptor10.AllowFilter = true;
            resources.ApplyResources(gridColumnDescriptor10, "gridColumnDescriptor10");
            gridColumnDescriptor10.MappingName = "AdditionalInfo";
            gridColumnDescriptor10.Name = "AdditionalInfo";
            gridColumnDescriptor10.Width = 150;
            this.m_Grid.TableDescriptor.Columns.AddRange(new GridColumnDescriptor[]
            {
                gridColumnDescriptor1,
                gridColumnDescriptor2,
                gridColumnDescriptor3,
                gridColumnDescriptor4,
                gridColumnDescriptor5,
                gridColumnDescriptor6,
                gridColumnDescriptor7,
                gridColumnDescriptor8,
                gridColumnDescriptor9,
                gridColumnDescriptor10
            });
            this.m_Grid.TableDescriptor.TableOptions.ListBoxSelectionColorOptions = GridListBoxSelectionColorOptions.ApplySelectionColor;
            this.m_Grid.TableDescriptor.TableOptions.ListBoxSelectionCurrentCellOptions = GridListBoxSelectionCurrentCellOptions.None;
            this.m_Grid.TableDescriptor.TableOptions.ListBoxSelectionMode = System.Windows.Forms.SelectionMode.MultiExtended;
            this.m_Grid.TableDescriptor.TableOptions.ShowRowHeader = true;
            this.m_Grid.TableDescriptor.TopLevelGroupOptions.ShowCaption = false;
            this.m_Grid.TableDescriptor.VisibleColumns.AddRange(new GridVisibleColumnDescriptor[]
            {
                new GridVisibleColumnDescriptor("Number"),
                new GridVisibleColumnDescriptor("DisplayName"),
                new GridVisibleColumnDescriptor("RelativeItemPath"),
                new GridVisibleColumnDescriptor("DisplayType"),
                new GridVisibleColumnDescriptor("Version"),
                new GridVisibleColumnDescriptor("StartTime"),
                new GridVisibleColumnDescriptor("User"),
                new GridVisibleColumnDescriptor("Operation"),
                new GridVisibleColumnDescriptor("Comment"),
                new GridVisibleColumnDescriptor("AdditionalInfo")
            });
            this.m_Grid.TableOptions.RecordRowHeight = 18;
            this.m_Grid.TableOptions.ShowRowHeader = false;
            this.m_Grid.TableOptions.ShowTableIndent = true;
            this.m_Grid.TableControlCellClick += new GridTableControlCellClickEventHandler(this.Grid_TableControlCellClick);
            this.m_Grid.TableControlCellDoubleClick += new GridTableControlCellClickEventHandler(this.Grid_TableControlCellDoubleClick);
            this.m_Grid.SelectedRecordsChanged += new SelectedRecordsChangedEventHandler(this.Grid_SelectedRecordsChanged);
            // 
            // progressPanel
            // 
            this.m_HelpProvider.SetAssociatedHelpTopic(this.progressPanel, HelpTopicId.None);
            this.progressPanel.BackColor = System.Drawing.Color.White;
            this.progressPanel.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            resources.ApplyResources(this.progressPanel, "progressPanel");
            this.progressPanel.Name = "progressPanel";
            // 
            // panelMain
            // 
            this.m_HelpProvider.SetAssociatedHelpTopic(this.panelMain, HelpTopicId.None);
            this.panelMain.Controls.Add(this.m_Grid);
            this.panelMain.Controls.Add(this.progressPanel);
            this.panelMain.Controls.Add(this.m_ToolStrip);
            resources.ApplyResources(this.panelMain, "panelMain");
            this.panelMain.Name = "panelMain";
            // 
            // tableLayoutPanel1
            // 
            this.m_HelpProvider.SetAssociatedHelpTopic(this.tableLayoutPanel1, HelpTopicId.None);
            resources.ApplyResources(this.tableLayoutPanel1, "tableLayoutPanel1");
            this.tableLayoutPanel1.Controls.Add(this.panelMain, 0, 1);
            this.tableLayoutPanel1.Name = "tableLayoutPanel1";
            // 
            // imageList
            // 
            this.imageList.ColorDepth = System.Windows.Forms.ColorDepth.Depth32Bit;
            resources.ApplyResources(this.imageList, "imageList");
            this.imageList.TransparentColor = System.Drawing.Color.Transparent;
            // 
            // ObjectAuditTrailControl
            // 
            this.m_HelpProvider.SetAssociatedHelpTopic(this, HelpTopicId.ObjectAuditTrail);
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.tableLayoutPanel1);
            this.Controls.Add(this.m_ErrorMessage);
            this.Name = "ObjectAuditTrailControl";
            this.m_ToolStrip.ResumeLayout(false);
            this.m_ToolStrip.PerformLayout();
            this.m_ContextMenu.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.m_Grid)).EndInit();
            this.panelMain.ResumeLayout(false);
            this.panelMain.PerformLayout();
            this.tableLayoutPanel1.ResumeLayout(false);
            this.ResumeLayout(false);
        }

        #endregion
    }
}
