/*
 * Shows the custom fields of a data source in a read-only, multi-select grid and lets the user
 * pick some of them to copy. Initialize sets up the data-vault picker or the container text box
 * and Browse button, rebuilds the grid columns and calls RunWorker. RunWorker reads the fields on
 * a BackgroundWorker, and OnWorkerRunCompleted either fills the bound list or switches to the
 * error card. If a load is requested while the worker is busy, the current run is cancelled and
 * restarted when it completes. Fields listed in the context's filter are greyed out and cannot be
 * selected. The last chosen data source and the last browse location are kept in static fields, so
 * every instance of the control shares them.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Globalization;
using System.Linq;
using System.Windows.Forms;
using Syncfusion.Drawing;
using Syncfusion.Grouping;
using Syncfusion.Windows.Forms.Grid;
using Syncfusion.Windows.Forms.Grid.Grouping;
using Syncfusion.Windows.Forms.Tools;
using Mivotor.Chromeleon.CustomVariableManager.Properties;
using Mivotor.Chromeleon.Data;
using Mivotor.Chromeleon.Data.Common;
using Mivotor.Chromeleon.UserInterface.CommonControls.ContainedObjects;
using Mivotor.Chromeleon.UserInterface.CommonControls.ObjectPicker;
using Mivotor.Chromeleon.UserInterface.CommonControls.ObjectPicker.DataVaultPicker;
using Mivotor.Common.GridExtensions.Syncfusion;
using Mivotor.Common.Utilities;

namespace Mivotor.Chromeleon.CustomVariableManager
{
    /// <summary>
    /// UI control for browsing custom fields.
    /// </summary>
    public partial class CustomVariablesBrowser : UserControl
    {
        /// <summary>
        /// Holds copies of the selected grid rows, each with a new unique ID.
        /// AddSelectedCustomVariables fills it, ClearSelectedCustomFields empties it, and
        /// SelectedCustomFields hands out this same list instance.
        /// </summary>
        private readonly IList<ICustomField> m_SelectedCustomFields = new List<ICustomField>();
        /// <summary>
        /// Each filter field is stored under both its ShortName and its MappingName. A grid row
        /// that matches either key is greyed out and cannot be selected. When two filter fields
        /// share a key, the first one stays.
        /// </summary>
        private readonly Dictionary<string, ICustomField> m_FilteredCustomFields = new Dictionary<string, ICustomField>();
        /// <summary>
        /// Runs OnWorkerDoWork away from the UI thread and only one run at a time. RunWorker checks
        /// IsBusy before starting a run.
        /// </summary>
        private readonly BackgroundWorker m_Worker = new BackgroundWorker();
        /// <summary>
        /// Bound to the grid as its DataSource in the constructor. ApplyDataSource clears and
        /// refills it, and RunWorker clears it when there is no data source.
        /// </summary>
        private readonly BindingList<CustomVariablesDataSource> m_CustomFieldDataSource = new BindingList<CustomVariablesDataSource>();
        /// <summary>
        /// Created again on every SetTableColumns call, once the new columns are in place.
        /// </summary>
        private GridLastColumnAutosizer m_AutoSizer;
        /// <summary>
        /// Set when a load is requested while the worker is busy. OnWorkerRunCompleted then drops
        /// that run's result and starts a fresh run.
        /// </summary>
        private bool m_PendingRequest;
        private readonly CustomVariablesContext m_CustomVariablesContext;
        /// <summary>
        /// False while Initialize is running, so that setting the picker's data source or the
        /// container text does not start a load halfway through setup. Initialize and OnLoad both
        /// set it back to true.
        /// </summary>
        private bool m_HandleControlEvents;
        /// <summary>
        /// Name under which the multi-select filter cell model is registered and then used as the
        /// filter bar's cell type.
        /// </summary>
        private static readonly string s_FilterCellType = "GridMultiSelectFilter";
        /// <summary>
        /// Property name of the value-type column, used as both the field name and the mapping
        /// name.
        /// </summary>
        private static readonly string s_ValueType = "ValueType";
        /// <summary>
        /// Delay in milliseconds for grid cell tooltips, which carry the in-use reasons set in
        /// OnCustomFieldsQueryCellStyleInfo.
        /// </summary>
        private static readonly int s_TooltipDelay = 2000;
        /// <summary>
        /// Static, so every instance shares it. It holds the parent URL of the last object-picker
        /// selection, and the next dialog opens there.
        /// </summary>
        private static Uri s_InitialUrl;
        /// <summary>
        /// Static, so every instance shares it. It holds the data source last chosen in the picker,
        /// and Initialize restores it in later browsers.
        /// </summary>
        private static IDataSource s_SelectedDataSource;

        /// <summary>
        /// Returns the shared static map itself, not a copy.
        /// </summary>
        public static Dictionary<CustomFieldContext, Type> CustomFieldContextToType
        {
            get
            {
                return s_CustomFieldContextToType;
            }
        }

        /// <summary>
        /// Maps each context to the interface type of the items it applies to. DoWork looks up the
        /// type for a given context, and ApplyDataSource looks up the context for a given type, for
        /// example typeof(ISequence) gives Sequence. If a field's ValueItemType matches no entry,
        /// FirstOrDefault returns a default pair, so Context becomes the enum's default value.
        /// </summary>
        private static readonly Dictionary<CustomFieldContext, Type> s_CustomFieldContextToType = new Dictionary<CustomFieldContext, Type>
        {
            {CustomFieldContext.Global, typeof (IDataSource)},
            {CustomFieldContext.Injection, typeof (IInjection)},
            {CustomFieldContext.Sequence, typeof (ISequence)},
            {CustomFieldContext.Component, typeof (Data.IComponent)},
            {CustomFieldContext.ReportDefinition, typeof (IReportDefinition)},
            {CustomFieldContext.ProcessingMethod, typeof (IProcessingMethod)}
        };

        /// <summary>
        /// Public constructor
        /// </summary>
        public CustomVariablesBrowser(CustomVariablesContext context)
        {
            // Checked before InitializeComponent, so a null context fails before any control is
            // built.
            if (context == null)
            {
                throw new ArgumentNullException("context");
            }

            // Must run first, because every grid, layout and picker line below uses the controls
            // it creates.
            InitializeComponent();

            #region Customization of the grid control

            //Disable some grid features (tab, enter &}
            m_CustomFields.WantTabKey = false;
            // The grid ignores Enter and Escape, so those keys are left to the rest of the form.
            m_CustomFields.TableControl.WantEnterKey = false;
            m_CustomFields.TableControl.WantEscapeKey = false;

            // Registers the multi-select filter cell model only once under its name before the
            // filter bar refers to it.
            if (!m_CustomFields.TableModel.CellModels.ContainsKey(s_FilterCellType))
            {
                m_CustomFields.TableModel.CellModels.Add(s_FilterCellType, new GridMultiSelectFilterCellModel(m_CustomFields.TableModel));
            }

            m_CustomFields.TableDescriptor.Appearance.FilterBarCell.CellType = s_FilterCellType;

            // MultiExtended allows Shift and Ctrl selection of several rows, which
            // AddSelectedCustomVariables later copies.
            m_CustomFields.TableOptions.ListBoxSelectionMode = SelectionMode.MultiExtended;
            m_CustomFields.TableOptions.ListBoxSelectionCurrentCellOptions = GridListBoxSelectionCurrentCellOptions.None;

            //Set the TableDescriptor to read only
            m_CustomFields.TableDescriptor.AllowEdit = false;
            // Together with AllowEdit, these settings make the grid display only: no editing,
            // adding or removing of rows, and no relations or nested properties.
            m_CustomFields.TableDescriptor.AllowNew = false;
            m_CustomFields.TableDescriptor.AllowRemove = false;
            m_CustomFields.AutoPopulateRelations = false;
            m_CustomFields.ShowNestedPropertiesFields = false;
            m_CustomFields.TableDescriptor.ForceEmptyColumns = true;
            // Tooltips appear after the delay, which gives time to read the in-use reason set in
            // the style handler.
            m_CustomFields.TableControl.CellToolTip.AutomaticDelay = s_TooltipDelay;

            // Row headers use the Header cell type, and the style handler draws the info icon on
            // them for rows that are in use.
            m_CustomFields.TableDescriptor.Appearance.RowHeaderCell.CellType = "Header";

            #endregion Customization of the grid control

            // The style handler greys out fields in use, Changing can cancel the selection of
            // those fields, and Changed keeps the wizard's Finish button in step with the
            // selection.
            m_CustomFields.QueryCellStyleInfo += this.OnCustomFieldsQueryCellStyleInfo;
            m_CustomFields.Table.SelectedRecordsChanging += this.OnSelectedRecordsChanging;
            m_CustomFields.Table.SelectedRecordsChanged += this.OnSelectedRecordsChanged;
            ((ISupportInitialize)m_LayoutManager).BeginInit();
            // Card names come from the helper's constants, which ReportError, ApplyDataSource and
            // RunWorker use to switch cards. They replace the names loaded from resources.
            m_LayoutManager.SetCardName(m_WaitingPanel, CustomVariableManagerHelper.WaitingCard);
            m_LayoutManager.SetCardName(m_ErrorLabel, CustomVariableManagerHelper.ErrorCard);
            m_LayoutManager.SetCardName(m_CustomFields, CustomVariableManagerHelper.DataCard);
            ((ISupportInitialize)m_LayoutManager).EndInit();

            // Must be true, or the CancelAsync call in RunWorker would throw.
            m_Worker.WorkerSupportsCancellation = true;
            m_Worker.DoWork += this.OnWorkerDoWork;
            m_Worker.RunWorkerCompleted += this.OnWorkerRunCompleted;

            // The grid is bound to the list once. Later loads change only the list's contents.
            m_CustomFields.DataSource = m_CustomFieldDataSource;
            m_CustomVariablesContext = context;
            // ContainerType is copied once from the context. Setting the property afterwards does
            // not change the context.
            ContainerType = m_CustomVariablesContext.ContainerType;
            // Replaces the designer's limit of 8 items in the drop-down.
            m_DataVaultPicker.MaximumDropDownItems = 20;
            // The filter is built once from the context, at construction time.
            this.ApplyFieldFilter(context.FilteredFields);
        }

        /// <summary>
        /// Preprocesses keyboard or input messages within the message loop before they are dispatched.
        /// </summary>
        [System.Security.Permissions.SecurityPermission(System.Security.Permissions.SecurityAction.LinkDemand, Flags = System.Security.Permissions.SecurityPermissionFlag.UnmanagedCode)]
        protected override bool ProcessCmdKey(ref Message msg, Keys keyData)
        {
            // Splits the Shift modifier from the key code, so Shift+Tab and Tab both count as Tab.
            bool shiftPressed = (keyData & Keys.Shift) != Keys.None;
            Keys commandKey = keyData & Keys.KeyCode;

            // The base handler always runs first, so its effects happen even when Shift+Tab inside
            // the grid then overrides the return value.
            var baseReturnValue = base.ProcessCmdKey(ref msg, keyData);

            if (commandKey == Keys.Tab)
            {
                // Shift+Tab while focus is inside the grid moves focus backwards to the previous
                // tab stop before the grid, wrapping if needed.
                if (shiftPressed && m_CustomFields.ContainsFocus)
                {
                    // ParentControl is not specified because the child controls are nested -- this will ensure they are all filtered out
                    SelectNextControl(m_CustomFields, false, true, true, true);
                    // Returning true marks the key as handled, so no further processing moves
                    // focus again.
                    return true;
                }
            }

            return baseReturnValue;
        }

        /// <summary>
        /// Gets the Variables selected list
        /// </summary>
        public IList<ICustomField> SelectedCustomFields
        {
            // Returns the live list, so it shows later calls to AddSelectedCustomVariables or
            // ClearSelectedCustomFields.
            get { return m_SelectedCustomFields; }
        }

        /// <summary>
        /// Gets or sets the container type
        /// </summary>
        public CustomFieldContext ContainerType { get; set; }

        /// <summary>
        /// Gets the type of custom field
        /// </summary>
        public CustomFieldContext CustomFieldType
        {
            // Reads and writes the shared context, so a change here is also seen by DoWork and
            // SetTableColumns.
            get { return m_CustomVariablesContext.CustomFieldType; }
            set { m_CustomVariablesContext.CustomFieldType = value; }
        }

        /// <summary>
        /// Gets the context
        /// </summary>
        private CustomVariablesContext Context
        {
            get { return m_CustomVariablesContext; }
        }

        /// <summary>
        /// Gets the wisard form this control is inside
        /// </summary>
        private CustomVariablesWizard WizardForm
        {
            // Null when the control is not hosted in a CustomVariablesWizard.
            // UpdateFinishButtonState checks for that.
            get { return ParentForm as CustomVariablesWizard; }
        }

        /// <summary>
        /// Copy the selected custom variables (records) to the list of selected items
        /// </summary>
        public void AddSelectedCustomVariables()
        {
            // Cleared first, so each call replaces the previous selection instead of adding to it.
            m_SelectedCustomFields.Clear();

            foreach (SelectedRecord record in m_CustomFields.Table.SelectedRecords)
            {
                var selectedData = record.Record.GetData() as CustomVariablesDataSource;

                // Rows without data or without a Field are skipped.
                if (selectedData != null && (selectedData.Field != null))
                {
                    // Adds a copy with a new unique ID, not the field shown in the grid.
                    var selectedItem = CustomVariableManagerHelper.DuplicateWithNewUniqueID(selectedData.Field);

                    m_SelectedCustomFields.Add(selectedItem);
                }
            }
        }

        /// <summary>
        /// Clear the internal list of selected items.
        /// </summary>
        public void ClearSelectedCustomFields()
        {
            m_SelectedCustomFields.Clear();
        }

        /// <summary>
        /// Initialize the browser.
        /// </summary>
        public void Initialize(BrowseType browseType)
        {
            // Turns off event handling, so picker and text changes made during setup do not start
            // loads.
            m_HandleControlEvents = false;
            // ProcessingMethod takes its label from a resource string. Every other container uses
            // the enum's description.
            m_LabelContainerType.Text = ContainerType == CustomFieldContext.ProcessingMethod
                ? Resources.ProcessingMethodLabel
                : ContainerType.GetEnumDescription();

            // Master shows the data-vault picker. Container shows the read-only text box and the
            // Browse button. Any other value keeps the designer's visibility.
            switch (browseType)
            {
                case BrowseType.Master:
                    m_DataVaultPicker.Visible = true;
                    m_TextBoxContainerType.Visible = false;
                    m_Browse.Visible = false;
                    // Puts the label just before the picker in tab order.
                    m_LabelContainerType.TabIndex = m_DataVaultPicker.TabIndex - 1;
                    break;
                case BrowseType.Container:
                    m_DataVaultPicker.Visible = false;
                    m_TextBoxContainerType.Visible = true;
                    m_Browse.Visible = true;
                    break;
            }

            // When neither the context nor the static store has a data source, the context takes
            // the picker's current selection. Otherwise a visible picker is set to the stored
            // selection, which is seeded from the context the first time. For example, if the
            // first browser gets context source X, the static store becomes X and the picker shows
            // X. A later browser's picker then shows the stored source whatever its own context
            // holds.
            if (Context.DataSource == null && s_SelectedDataSource == null)
            {
                Context.DataSource = m_DataVaultPicker.SelectedDataSource;
            }
            else
            {
                if (m_DataVaultPicker.Visible)
                {
                    if (s_SelectedDataSource == null)
                    {
                        s_SelectedDataSource = Context.DataSource;
                    }
                    m_DataVaultPicker.SelectedDataSource = s_SelectedDataSource;
                }
            }

            // Columns depend on ContainerType and CustomFieldType, so they are rebuilt on every
            // Initialize.
            this.SetTableColumns();

            // The flag must be true before RunWorker, or it would return without loading.
            m_HandleControlEvents = true;
            RunWorker();
        }

        /// <summary>
        /// Apply field filter by building a dictionary to make searching easier. We need to check
        /// for the two support naming convention (short name & mapping name).
        /// </summary>
        private void ApplyFieldFilter(ICustomFieldCollection filteredFields)
        {
            //Replace the currently stored filter with the new field list
            m_FilteredCustomFields.Clear();
            // A null filter leaves the dictionary empty, so nothing is greyed out or blocked.
            if (filteredFields != null)
            {
                foreach (ICustomField filterField in filteredFields)
                {
                    // Example: a field with ShortName "a" and MappingName "b" adds keys "a" and
                    // "b". If both names are equal, only one entry is added.
                    if (!m_FilteredCustomFields.ContainsKey(filterField.ShortName))
                    {
                        m_FilteredCustomFields.Add(filterField.ShortName, filterField);
                    }

                    if (!m_FilteredCustomFields.ContainsKey(filterField.MappingName))
                    {
                        m_FilteredCustomFields.Add(filterField.MappingName, filterField);
                    }
                }
            }
        }

        /// <summary>
        /// Set the Grid Table Descriptor columns
        /// Used to set them programmatically instead of doing them with the smart tags so as to be able to use the resource strings
        /// </summary>
        private void SetTableColumns()
        {
            //First clear the previous fields, if any;
            m_CustomFields.TableDescriptor.Fields.Clear();
            // Both Fields and Columns are cleared, so calling Initialize again does not duplicate
            // columns.
            m_CustomFields.TableDescriptor.Columns.Clear();

            // These field names match properties of CustomVariablesDataSource, in display order.
            m_CustomFields.TableDescriptor.Fields.Add("ShortName");

            //Only relevant for custom field at global level.
            if ((ContainerType == CustomFieldContext.Global) && (CustomFieldType == CustomFieldContext.Global))
            {
                // The Context column is added only when both the container and the field type are
                // Global. Its resource text is used as the field name, the mapping name and the
                // header.
                m_CustomFields.TableDescriptor.Fields.Add(Resources.ContextHeaderText);
            }
            m_CustomFields.TableDescriptor.Fields.Add(s_ValueType);

            m_CustomFields.TableDescriptor.Fields.Add("LongName");

            // Each column maps a data property to a localized header, allows filtering and uses
            // StaticCell for display-only cells.
            var currentColumn = new GridColumnDescriptor("ShortName",
                "ShortName", Resources.NameHeaderText)
            {
                AllowFilter = true
            };
            currentColumn.Appearance.AnyRecordFieldCell.CellType = "StaticCell";
            m_CustomFields.TableDescriptor.Columns.Add(currentColumn);

            //Only relevant for custom field at global level.
            if ((ContainerType == CustomFieldContext.Global) && (CustomFieldType == CustomFieldContext.Global))
            {
                currentColumn = new GridColumnDescriptor(Resources.ContextHeaderText,
                Resources.ContextHeaderText, Resources.ContextHeaderText)
                {
                    AllowFilter = true
                };
                currentColumn.Appearance.AnyRecordFieldCell.CellType = "StaticCell";
                m_CustomFields.TableDescriptor.Columns.Add(currentColumn);
            }

            currentColumn = new GridColumnDescriptor(s_ValueType, s_ValueType, Resources.TypeHeaderText)
            {
                AllowFilter = true
            };
            currentColumn.Appearance.AnyRecordFieldCell.CellType = "StaticCell";
            m_CustomFields.TableDescriptor.Columns.Add(currentColumn);

            currentColumn = new GridColumnDescriptor("LongName",
               "LongName", Resources.DescriptionHeaderText)
            {
                AllowFilter = true
            };
            currentColumn.Appearance.AnyRecordFieldCell.CellType = "StaticCell";
            m_CustomFields.TableDescriptor.Columns.Add(currentColumn);

            // Created after the columns exist, so it works on the new column set.
            m_AutoSizer = new GridLastColumnAutosizer(m_CustomFields);
        }

        /// <summary>
        /// Report an error to the user by switching to the error card and setting the text.
        /// </summary>
        private void ReportError(string message)
        {
            // Shows the error card, which hides the grid and the waiting panel, then sets the
            // message.
            m_LayoutManager.SelectedCard = CustomVariableManagerHelper.ErrorCard;
            m_ErrorLabel.Text = message;
        }

        /// <summary>
        /// Apply the data source to the table.
        /// </summary>
        private void ApplyDataSource(IEnumerable<ICustomField> customFields)
        {
            // Switches from the waiting card to the grid before filling it.
            m_LayoutManager.SelectedCard = CustomVariableManagerHelper.DataCard;

            // BeginUpdate and EndUpdate batch the clear and all adds into one grid refresh.
            m_CustomFields.BeginUpdate();
            m_CustomFieldDataSource.Clear();

            // The loop casts every element to CustomField, so the sequence must contain only that
            // concrete type.
            foreach (CustomField customField in customFields)
            {
                // Context is found by looking up the field's ValueItemType in the context-to-type
                // map.
                var currentField = new CustomVariablesDataSource
                {
                    ShortName = customField.ShortName,
                    LongName = customField.LongName.UnmaskDescription(customField.MappingName),
                    ValueType = CustomVariableManagerHelper.GetTypeDefinitionName(customField),
                    Context = CustomFieldContextToType.FirstOrDefault(item => item.Value == customField.ValueItemType).Key,
                    Field = customField
                };
                m_CustomFieldDataSource.Add(currentField);
            }

            // Fits column widths to the new content before the update batch ends.
            m_CustomFields.TableControl.Model.ColWidths.ResizeToFit(GridRangeInfo.Table(), GridResizeToFitOptions.None);
            m_CustomFields.EndUpdate(true);
        }

        /// <summary>
        /// Launch the field retrieval if the data source has changed
        /// </summary>
        private void RunWorker()
        {
            //Do not run the worker process if changing the data source and the handling of control event is not set to true which occurs while loading the data.
            if (!m_HandleControlEvents)
            {
                // Suppressed during Initialize and before OnLoad.
                return;
            }

            if (!m_Worker.IsBusy)
            {
                // Uses the context's data source, unless the picker is visible (Master mode), in
                // which case its selection wins.
                IDataSource dataSource = Context.DataSource;

                if (m_DataVaultPicker.Visible)
                {
                    dataSource = m_DataVaultPicker.SelectedDataSource;
                }

                if (dataSource != null)
                {
                    var arguments = new WorkerArguments(dataSource);

                    // In Container mode the text box holds the picked container's URL. It is
                    // parsed into a Uri and sent to the worker.
                    if (m_TextBoxContainerType.Visible && (!string.IsNullOrEmpty(m_TextBoxContainerType.Text)))
                    {
                        arguments.SelectedUri = new Uri(m_TextBoxContainerType.Text);
                    }

                    // The waiting card stays until OnWorkerRunCompleted switches to the data card
                    // or the error card.
                    m_LayoutManager.SelectedCard = CustomVariableManagerHelper.WaitingCard;
                    m_Worker.RunWorkerAsync(arguments);
                }
                else
                {
                    // With no data source the grid is emptied, and the visible card does not
                    // change.
                    m_CustomFieldDataSource.Clear();
                }
            }
            else
            {
                // Example: the user picks vault A and then quickly vault B. The second call
                // cancels A's run and sets the flag. A's completion drops its result and calls
                // RunWorker again, which loads B.
                m_Worker.CancelAsync();

                m_PendingRequest = true;
            }
        }

        /// <summary>
        /// Update finish button state according to grid selected records
        /// </summary>
        private void UpdateFinishButtonState()
        {
            // Finish is enabled exactly when at least one row is selected.
            bool selected = m_CustomFields.Table.SelectedRecords.Count > 0;
            if (WizardForm != null)
            {
                WizardForm.FinishButtonEnabled = selected;
            }
        }

        /// <summary>
        /// Called when the worker has been completed.
        /// </summary>
        private void OnWorkerRunCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            // A result is used only if the run was not cancelled, no newer request is waiting and
            // the control still exists.
            if (!e.Cancelled && !m_PendingRequest && !IsDisposed)
            {
                if (e.Error != null)
                {
                    this.ReportError(Resources.UnknownDataSourceAccessError);
                }
                else
                {
                    // A result of another type changes no card, but the Finish button is still
                    // updated.
                    var result = e.Result as HostWorkerResult<List<ICustomField>>;

                    if (result != null)
                    {
                        if (result.Success)
                        {
                            this.ApplyDataSource(result.CustomFields);
                        }
                        else
                        {
                            this.ReportError(result.ErrorMessage);
                        }
                    }

                    this.UpdateFinishButtonState();
                }
            }
            else
            {
                // This branch replays a request that came in while the earlier run was still
                // going. The restart can only happen after the old run has completed, because the
                // worker cannot start again while busy.
                if (m_PendingRequest)
                {
                    // The flag is cleared first, so the restarted run's result is not dropped as
                    // well.
                    m_PendingRequest = false;

                    RunWorker();
                }
            }
        }

        /// <summary>
        /// Launch the search for remote items.
        /// </summary>
        private void OnWorkerDoWork(object sender, DoWorkEventArgs e)
        {
            // Runs on the worker thread. Its only output is e.Result, and it changes no controls.
            var worker = sender as BackgroundWorker;
            var result = new HostWorkerResult<List<ICustomField>>();
            var arguments = e.Argument as WorkerArguments;

            try
            {
                if (arguments != null)
                {
                    var dataSource = arguments.DataSource;
                    if (dataSource != null)
                    {
                        // The cache is set as current for the whole read and is disposed when the
                        // block ends.
                        using (var cache = new ItemCache())
                        {
                            ItemCache.Current = cache;

                            try
                            {
                                // Fields are read when the data source has not been accessed yet
                                // or is accessible. Otherwise an error naming the data source and
                                // its host is returned.
                                if (!dataSource.IsAccessed() || dataSource.IsAccessible())
                                {
                                    IEnumerable<IField> fields = null;
                                    // For a Global container with a non-Global field type, only
                                    // fields whose ValueItemType is the mapped type or null are
                                    // kept. For example, Sequence keeps fields typed ISequence or
                                    // untyped.
                                    if (ContainerType == CustomFieldContext.Global)
                                    {
                                        if (Context.CustomFieldType == CustomFieldContext.Global)
                                        {
                                            fields = dataSource.GlobalCustomFields.Where(item => item as CustomField != null);
                                        }
                                        else
                                        {
                                            fields = dataSource.GlobalCustomFields.Where(@field => (@field is CustomField) &&
                                                (((CustomField)@field).ValueItemType == s_CustomFieldContextToType[Context.CustomFieldType] ||
                                                (((CustomField)@field).ValueItemType == null)));
                                        }
                                    }
                                    else
                                    {
                                        // Without a selected URL, fields stays null and the result
                                        // is a successful empty list.
                                        Uri tableUri = arguments.SelectedUri;


                                        if (tableUri != null)
                                        {
                                            switch (Context.CustomFieldType)
                                            {
                                                // Injection fields come from the injections
                                                // collection of the sequence at the URL.
                                                case CustomFieldContext.Injection:
                                                    {
                                                        var seq = ItemCache.GetItem(tableUri) as ISequence;
                                                        if ((seq != null) && (seq.Injections != null))
                                                        {
                                                            fields = seq.Injections.CustomFields;
                                                        }
                                                    }
                                                    break;
                                                case CustomFieldContext.Sequence:
                                                    {
                                                        var seq = ItemCache.GetItem(tableUri) as ISequence;
                                                        if (seq != null)
                                                        {
                                                            fields = seq.CustomFields;
                                                        }
                                                    }
                                                    break;
                                                // Component and ProcessingMethod both load a
                                                // processing method and read its components' custom
                                                // fields.
                                                case CustomFieldContext.Component:
                                                case CustomFieldContext.ProcessingMethod:
                                                    {
                                                        var method = ItemCache.GetItem(tableUri) as IProcessingMethod;
                                                        if ((method != null) && (method.Components != null))
                                                        {
                                                            fields = method.Components.CustomFieldCollection;
                                                        }
                                                    }
                                                    break;
                                                // Any other field type falls back to the context's
                                                // filter fields.
                                                default:
                                                    {
                                                        fields = Context.FilteredFields;
                                                    }
                                                    break;
                                            }
                                        }
                                    }

                                    if (fields != null)
                                    {
                                        // OfType keeps only the elements that implement
                                        // ICustomField.
                                        result.CustomFields.AddRange(fields.OfType<ICustomField>());
                                    }
                                }
                                else
                                {
                                    // Reached when the data source was accessed before and is not
                                    // accessible now.
                                    result.SetError(String.Format(CultureInfo.CurrentCulture,
                                        Resources.UnableToAccessDataSource, dataSource.Name, dataSource.Host.Name));
                                }
                            }
                            catch (Data.Common.Exceptions.DataVaultServiceException)
                            {
                                // A data-vault service failure is reported with the same message
                                // as an inaccessible data source.
                                result.SetError(String.Format(CultureInfo.CurrentCulture,
                                    Resources.UnableToAccessDataSource, dataSource.Name, dataSource.Host.Name));
                            }
                        }
                    }
                }
            }
            catch (Exception)
            {
                // Any other exception becomes the generic error. This includes a context missing
                // from the type map.
                result.SetError(Resources.UnknownDataSourceAccessError);
            }
            finally
            {
                //If the caller of DoWork() has invoked CancelAsync() to cancel the operation, then Cancel is set to true for the client in the DoWorkEventArgs status.
                if (worker != null)
                {
                    // Runs in finally, so a cancelled run always reports Cancelled. The completion
                    // handler reads Result only when the run was not cancelled.
                    e.Cancel = worker.CancellationPending;
                }
            }

            // Always set. The result is successful unless SetError was called.
            e.Result = result;
        }

        /// <summary>
        /// Grey out the custom fields that are already in use and show the reason as tooltip.
        /// </summary>
        private void OnCustomFieldsQueryCellStyleInfo(object sender, GridTableCellStyleInfoEventArgs e)
        {
            // Skips all per-cell work when there is no filter.
            if (m_FilteredCustomFields.Count > 0)
            {
                Record record = e.TableCellIdentity.DisplayElement.GetRecord();

                if (record != null)
                {
                    var data = record.GetData() as CustomVariablesDataSource;

                    if ((data != null) && (data.Field != null))
                    {
                        // A match on the mapping name takes precedence for the tooltip, showing
                        // FieldInUse. A match on the short name alone shows NameInUse.
                        bool found = m_FilteredCustomFields.ContainsKey(data.Field.ShortName);
                        bool refFound = m_FilteredCustomFields.ContainsKey(data.Field.MappingName);

                        if (found || refFound)
                        {
                            e.Style.Font.Italic = true;
                            e.Style.TextColor = Color.LightGray;
                            e.Style.CellTipText = refFound ? Resources.FieldInUse : Resources.NameInUse;

                            // Header cells of in-use rows get the info icon, and the 20-pixel left
                            // margin keeps the text clear of it.
                            if (e.TableCellIdentity.TableCellType == GridTableCellType.HeaderCell ||
                                e.TableCellIdentity.TableCellType == GridTableCellType.TableDescriptorRowHeaderCell)
                            {
                                e.Style.BackgroundImage = Resources.Info_16x16;
                                e.Style.BorderMargins = new GridMarginsInfo(20, 0, 0, 0);
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Browse to select a new container to work on.
        /// </summary>
        private void OnBrowse(object sender, EventArgs e)
        {
            //Make a proper object picker to select the object

            using (var dialog = new ObjectPickerDialog())
            {
                // The title contains the ContainerType enum value and also labels the pick button.
                string title = string.Format(CultureInfo.CurrentCulture, Resources.ObjectPickerTitle, ContainerType);
                dialog.Title = title;
                dialog.PickButtonText = title;
                dialog.InitialUrl = s_InitialUrl;

                // Global and any other unlisted container fall back to Sequence. Component picks
                // instrument methods.
                var type = ItemTypeId.Sequence; //Defaults to sequence table
                switch (ContainerType)
                {
                    case CustomFieldContext.Component:
                        type = ItemTypeId.InstrumentMethod;
                        break;
                    case CustomFieldContext.Injection:
                        type = ItemTypeId.Injection;
                        break;
                    case CustomFieldContext.ReportDefinition:
                        type = ItemTypeId.ReportDefinition;
                        break;
                    case CustomFieldContext.Sequence:
                        type = ItemTypeId.Sequence;
                        break;
                    case CustomFieldContext.ProcessingMethod:
                        type = ItemTypeId.ProcessingMethod;
                        break;
                }

                dialog.AddFilter(type);
                dialog.DefaultView = ObjectPickerView.List;

                dialog.StartPosition = FormStartPosition.CenterParent;

                // Only the first selected URL is used. Setting the text fires
                // OnContainerTextChanged, which reloads the grid, and the parent URL is kept for
                // the next dialog.
                if ((DialogResult.OK == dialog.ShowDialog(this)) && (dialog.SelectedUrls.Count > 0))
                {
                    m_TextBoxContainerType.Text = dialog.SelectedUrls[0].ToString();
                    s_InitialUrl = dialog.SelectedParentUrl;
                }
            }
        }

        /// <summary>
        /// Refresh the grid if the container changed.
        /// </summary>
        private void OnContainerTextChanged(object sender, EventArgs e)
        {
            // Also fires when the text is set from code. RunWorker checks the event flag itself.
            RunWorker();
        }

        /// <summary>
        /// Refresh the grid if the data source changed.
        /// </summary>
        private void OnSelectedDataSourceChanged(object sender, DataSourceChangedEventArgs e)
        {
            // Ignored during Initialize, so restoring the stored source does not overwrite it or
            // start a load.
            if (!m_HandleControlEvents)
            {
                return;
            }
            // Stored statically, so browsers opened later start with this data source.
            s_SelectedDataSource = e.SelectedDataSource;
            RunWorker();
        }

        /// <summary>
        /// Show tooltip for container type text box since it can be too big to fit in the control
        /// </summary>
        private void OnMouseHoverContainerType(object sender, EventArgs e)
        {
            // Shows the full container URL, which may be wider than the box.
            m_ToolTip.SetToolTip(m_TextBoxContainerType, m_TextBoxContainerType.Text);
        }

        /// <summary>
        /// Enable the handling of control events once the control is loaded
        /// </summary>
        private void OnLoad(object sender, EventArgs e)
        {
            // Enables event-driven loads once the control is loaded. Initialize also switches this
            // flag around its own setup.
            m_HandleControlEvents = true;
        }

        /// <summary>
        /// Disable selection change of non static custom fields
        /// </summary>
        private void OnSelectedRecordsChanging(object sender, SelectedRecordsChangedEventArgs selectedRecordsChangedEventArgs)
        {
            // When the event carries no single record, the change is not blocked.
            if (selectedRecordsChangedEventArgs.SelectedRecord != null)
            {
                var data = selectedRecordsChangedEventArgs.SelectedRecord.Record.GetData() as CustomVariablesDataSource;

                if ((data != null) && (data.Field != null))
                {
                    // Cancels the selection of a field whose short or mapping name is in the
                    // filter, so fields in use can never be copied.
                    if ((m_FilteredCustomFields.ContainsKey(data.Field.ShortName) || (m_FilteredCustomFields.ContainsKey(data.Field.MappingName))))
                    {
                        selectedRecordsChangedEventArgs.Cancel = true;
                    }
                }
            }
        }

        /// <summary>
        /// Update finish button state if an item is added or removed from the grid selection
        /// </summary>
        private void OnSelectedRecordsChanged(object sender, SelectedRecordsChangedEventArgs selectedRecordsChangedEventArgs)
        {
            // Keeps the wizard's Finish button in step with every selection change that was not
            // cancelled.
            UpdateFinishButtonState();
        }
    }
}
