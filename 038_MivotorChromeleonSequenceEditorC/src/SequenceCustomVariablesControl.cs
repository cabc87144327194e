/*
 * Shows a sequence's custom variables in a grouping grid with three unbound columns: short name,
 * value and description. The grid's records are the sequence's CustomFields. Cell text is supplied
 * on demand by OnGridQueryValue and written back by OnGridSaveValue into
 * Sequence.CustomFieldValues. Editing is gated by CanEditVariables together with a privilege
 * check. The add, edit and remove actions, and clicks on the add-new row, end any pending record
 * edit, change CustomFields, reload the grid and raise OptimizeConsoleView. The add-new row is
 * drawn as one spanning caption cell that can never become current, and clicking it opens the add
 * wizard.
 */
using System;
using Mivotor.Chromeleon.UserInterface.CommonControls.ColumnManager;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;

using Brimerel.Chromeleon.Sdk.Addins;
using Mivotor.Chromeleon.UserInterface.CommonControls.ContainedObjects;
using Mivotor.Chromeleon.CustomVariableManager;
using Mivotor.Chromeleon.Instruments.Client;
using Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.Frame.Transactions;

using Mivotor.Chromeleon.Data;

using Mivotor.Chromeleon.Common.DataTypes;

using Mivotor.Chromeleon.SequenceEditorControl.Dialogs;
using Mivotor.Chromeleon.SequenceEditorControl.Properties;

using Mivotor.Common.Utilities;
using Mivotor.Common.GridExtensions.Syncfusion;

using Mivotor.Chromeleon.Functionality.DataItemUtilities;
using SfGrid = Syncfusion.Windows.Forms.Grid;
using SfGridGrouping = Syncfusion.Windows.Forms.Grid.Grouping;
using SfGrouping = Syncfusion.Grouping;

namespace Mivotor.Chromeleon.SequenceEditorControl
{
    /// <summary>
    /// User Control for Displaying the Custom Variables onto the Sequence Table View
    /// </summary>
    public partial  class SequenceCustomVariablesControl : UserControl
    {
        // Internal Fields
        #region Internal Fields
        const string CustomFieldValueColumnName = "CustomFieldValue";
        /// <summary>
        /// Created in OnLoad, and only outside design mode, for the grid this control hosts.
        /// </summary>
        private Mivotor.Common.GridExtensions.Syncfusion.GridLastColumnAutosizer m_LastColumnAutoSizer;
        /// <summary>
        /// Key under which the constructor registers the custom row header cell model.
        /// SetupGridColumns later assigns it as the row header cell type, so both uses must share
        /// this exact name.
        /// </summary>
        private static readonly string m_RowHeaderCellType = "GridRowHeader";
        #endregion Internal Fields

        // Private Fields
        #region Private Fields
        private ISequence m_Sequence;
        /// <summary>
        /// Backs the OptimizeConsoleView event. The constructor creates it with
        /// RaiseMostRecentEventForNewSubscribers set to false, and RaiseOptimizeConsoleView is the
        /// only place that raises through it.
        /// </summary>
        private EventManager m_OptimizeConsoleViewManager;
        #endregion Private Fields

        // Public Events
        #region Public Events
        /// <summary>
        /// To check if console view needs optimisation
        /// </summary>
        public event EventHandler OptimizeConsoleView
        {
            // Handlers are stored in the event manager rather than in a delegate field, so they
            // are raised only through RaiseOptimizeConsoleView.
            add { this.m_OptimizeConsoleViewManager.Add(value); }
            remove { this.m_OptimizeConsoleViewManager.Remove(value); }
        }
        #endregion Public Events

        // Public Properties
        #region Public Properties
        /// <summary>
        /// Gets or sets the sequence.
        /// </summary>
        /// <value>The sequence.</value>
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public ISequence Sequence
        {
            get { return this.m_Sequence; }
            set
            {
                // Assigning the sequence that is already set does nothing, so the handlers are
                // never attached twice to the same sequence.
                if (value != this.m_Sequence)
                {
                    if (this.m_Sequence != null)
                    {
                        // Detaches from the previous sequence before switching, so its disposing
                        // and property events no longer reach this control.
                        this.m_Sequence.DataDisposing -= OnSequenceDataDisposing;
                        this.m_Sequence.PropertyChanged -= OnSequencePropertyChanged;
                    }

                    this.m_Sequence = value;

                    if (this.m_Sequence != null)
                    {
                        // The grid lists the custom field definitions as records. Their displayed
                        // values are not read from these records but looked up by mapping name in
                        // OnGridQueryValue.
                        m_GridCustomVariables.DataSource = this.m_Sequence.CustomFields;
                        this.m_Sequence.DataDisposing += OnSequenceDataDisposing;
                        this.m_Sequence.PropertyChanged += OnSequencePropertyChanged;
                    }
                    else
                    {
                        // Reached from Dispose and from OnSequenceDataDisposing; after this the
                        // grid shows no records.
                        m_GridCustomVariables.DataSource = null;
                    }
                }
            }
        }

        /// <summary>
        /// The Sequence Viewer Control to access IsSequenceRunning property
        /// </summary>
        ///
        internal SequenceEditorViewControl SequenceViewControl
        {
            // Assigned from outside. While it is null, CanEditVariables skips the running-sequence
            // check.
            get;
            set;
        }

        /// <summary>
        /// True when no attached view reports a running sequence and, if a sequence is set, that
        /// sequence is unsigned, unlocked, has no modified electronic report and is not read-only.
        /// With neither a view nor a sequence it stays true. For example, a locked sequence yields
        /// false: the add menu item is disabled and the add-new row shows the read-only caption.
        /// </summary>
        private bool CanEditVariables
        {
            get
            {
                bool allowEdit = true;

                if (this.SequenceViewControl != null)
                {
                    allowEdit = !this.SequenceViewControl.IsSequenceRunning;
                }
                if (allowEdit && this.Sequence != null)
                {
                    // The checks short-circuit, so later ones are not evaluated once an earlier
                    // one fails.
                    allowEdit = (!Sequence.IsSigned()
                        && (!Sequence.Locked)
                          && (!Sequence.ContainsModifiedElectronicReport())
                        && (!Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.Frame.Transactions.SequenceExtensions.IsReadOnly(this.Sequence)));
                }

                return allowEdit;
            }
        }
        #endregion Public Properties

        // Constructors
        #region Constructors
        /// <summary>
        /// SequenceCustomVariablesControl
        /// </summary>
        public SequenceCustomVariablesControl()
        {
            // Created before anything else, so the event accessors have a manager to use as soon
            // as the control exists.
            this.m_OptimizeConsoleViewManager = new EventManager();
            this.m_OptimizeConsoleViewManager.RaiseMostRecentEventForNewSubscribers = false;

            InitializeComponent();

            // GetService returns null when the control is not hosted by a designer. Only then are
            // the row header model and the columns set up; inside the designer the grid keeps just
            // its designer settings.
            if (this.GetService( typeof( System.ComponentModel.Design.IDesignerHost ) ) == null)
            {
                // Must be registered before SetupGridColumns assigns m_RowHeaderCellType to the
                // row header cell.
                m_GridCustomVariables.TableModel.CellModels.Add(m_RowHeaderCellType, new Mivotor.Common.GridExtensions.Syncfusion.GridRowHeaderCellModel(m_GridCustomVariables.TableModel));
                SetupGridColumns();
            }
        }
        #endregion Constructors

        // Methods
        #region Methods
        /// <summary>
        /// Get the optimal Height of the control based on the minimum row count.
        /// </summary>
        /// <param name="minimumRows">Specified minimum rows </param>
        /// <returns>the optimal height of the row</returns>
        public int GetOptimalHeight(int minimumRows)
        {
            // Sums the stored row heights of the table model starting at row 0 and running to
            // minimumRows, so any per-row height changes are reflected in the result.
            return m_GridCustomVariables.TableModel.RowHeights.GetTotal(0,minimumRows);
        }

        #region Event Handler

        #region On Load

        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
            
            // These hooks and the autosizer are needed only at run time.
            if (!this.DesignMode)
            {
                // Every paste request from the grid's clipboard handling is rejected by
                // OnGridClipboardCanPaste.
                this.m_GridCustomVariables.TableModel.ClipboardCanPaste += this.OnGridClipboardCanPaste;
                // Lets OnTableControlMouseLeave clear cell tooltips that would otherwise stay
                // visible after the pointer leaves the grid.
                this.m_GridCustomVariables.TableControl.MouseLeave += this.OnTableControlMouseLeave;

                this.m_LastColumnAutoSizer = new Mivotor.Common.GridExtensions.Syncfusion.GridLastColumnAutosizer(this.m_GridCustomVariables);
            }
        }

        //Handled ClipboardCanPaste event to avoid Cut Paste the cells and records of grid using 
        //Control+X and Control+C to avoid exception raised.
        private void OnGridClipboardCanPaste(object sender, Syncfusion.Windows.Forms.Grid.GridCutPasteEventArgs e)
        {
            // Marks the request as handled with a false result, so the grid performs no paste of
            // its own.
            e.Handled = true;
            e.Result = false;
        }

        #endregion 

        #region Context Menu

        private void OnContextMenuOpening(object sender, System.ComponentModel.CancelEventArgs e)
        {
            // Add needs only edit rights. Remove also needs at least one selected record. Edit
            // needs exactly one selected record, because OnEditCustomVariablesClick reads
            // SelectedRecords[0].
            this.m_MenuItemAddCustomVariables.Enabled = this.CanEditVariables;
            this.m_MenuItemRemoveCustomVariables.Enabled = ((this.m_GridCustomVariables.Table.SelectedRecords.Count > 0)
                                         && (this.CanEditVariables));
            this.m_MenuItemEditCustomVariables.Enabled = ((this.m_GridCustomVariables.Table.SelectedRecords.Count == 1)
                                         && (this.CanEditVariables));

        }

        #endregion

        #region Grid Control

        private void OnCurrentCellErrorMessage(object sender, SfGridGrouping.GridTableControlCurrentCellErrorMessageEventArgs e)
        {
            // Cancelling suppresses the grid's own error display. The message set in
            // OnGridCurrentCellValidating remains on the cell.
            e.Inner.Cancel = true;
        }

        private void OnGridCurrentCellValidating(object sender, SfGridGrouping.GridTableControlCancelEventArgs e)
        {
            // Maps the current row index to its display element. Only record rows carry a
            // ParentRecord, so other rows, such as the add-new row, skip validation.
            var element = this.m_GridCustomVariables.Table.DisplayElements[e.TableControl.CurrentCell.RowIndex];
            if (element.ParentRecord != null)
            {
                var customField = element.ParentRecord.GetData() as ICustomField;
                if (customField != null)
                {
                    var controlText = e.TableControl.CurrentCell.Renderer.ControlText;
                    // For choice-list types, the placeholder entry added in
                    // OnGridQueryCellStyleInfo stands for no value, so it is validated as an empty
                    // string. The match ignores case.
                    if ((customField.TypeDefinition.UserInterfaceHelper.UseChoiceList) && (String.Equals(controlText, Resources.CustomListEmptyField, StringComparison.OrdinalIgnoreCase)))
                    {
                        controlText = string.Empty;
                    }
                    // On failure the message is stored on the cell and validation is cancelled, so
                    // the invalid text is not committed through OnGridSaveValue.
                    var parseResult = customField.TypeDefinition.Validate(controlText, FormatInfo.DefaultFormat, true);
                    if (!parseResult.Success)
                    {
                        e.TableControl.CurrentCell.ErrorMessage = parseResult.Message;
                        e.TableControl.CurrentCell.Exception = new Exception(parseResult.Message);
                        e.Inner.Cancel = true;
                    }
                }                
            }
        }

        private void OnGridQueryCellStyleInfo(object sender, SfGridGrouping.GridTableCellStyleInfoEventArgs e)
        {
            if ( e.TableCellIdentity != null && e.TableCellIdentity.DisplayElement != null )
            {
                // The add-new row is never editable. Its text comes from OnTableControlCellDrawn,
                // and it is tinted so it stands apart from the record rows.
                if ( e.TableCellIdentity.DisplayElement.Kind == SfGrouping.DisplayElementKind.AddNewRecord )
                {
                    e.Style.ReadOnly = true;

                    e.Style.BackColor = Color.AliceBlue;
                }
                else
                {
                    if ( e.TableCellIdentity.Column != null && e.TableCellIdentity.Column.Name == CustomFieldValueColumnName )
                    {
                        if ( e.TableCellIdentity.DisplayElement.ParentRecord != null )
                        {
                            // Only the value column of record rows is styled here. This check
                            // covers signing, electronic report and lock state, but not the
                            // running state or the read-only extension used by CanEditVariables.
                            // Sequence is not null-checked here; record rows exist only while a
                            // sequence supplies the data source.
                            e.Style.ReadOnly = this.Sequence.IsSigned() || this.Sequence.ContainsModifiedElectronicReport() || this.Sequence.Locked;
                            if ( e.Style.ReadOnly )
                            {
                                // Read-only value cells also lose their drop-down button.
                                e.Style.ShowButtons = SfGrid.GridShowButtons.Hide;
                            }
                            else
                            {
                                var customField = e.TableCellIdentity.DisplayElement.ParentRecord.GetData() as ICustomField;
                                if ( customField != null )
                                {
                                    
                                    // Choice lists are built only for numeric type definitions.
                                    // Other types keep the combo box cell without a list set here.
                                    var customNumeric = customField.TypeDefinition as ITypeNumeric;
                                    if (customNumeric != null && (customNumeric.UserInterfaceHelper.UseChoiceList) )
                                    {
                                        StringCollection items = new StringCollection();
                                        items.AddRange( customNumeric.UserInterfaceHelper.GetChoiceList( Mivotor.Chromeleon.Common.DataTypes.FormatInfo.DefaultFormat ).ToArray( ) );
                                        // When the list is non-empty and nulls are allowed, the
                                        // first empty entry is removed and the placeholder is put
                                        // at index 0. For example, the choices "", "1" and "2"
                                        // become the placeholder, "1" and "2". An empty list gets
                                        // no placeholder.
                                        if (items.Count > 0 && customNumeric.AllowNullValue )
                                        {
                                            if (items.Contains(string.Empty))
                                            {
                                                items.Remove(string.Empty);
                                            }
                                            items.Insert(0, Resources.CustomListEmptyField);
                                        }
                                        e.Style.ChoiceList = items;
                                    }
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Supplies the three unbound columns. Every field name added in SetupGridColumns needs a
        /// case here, because any other name throws NotSupportedException.
        /// </summary>
        private void OnGridQueryValue(object sender, SfGrouping.FieldValueEventArgs e)
        {
            var customField = e.Record.GetData() as ICustomField;
            if (customField != null)
            {
                switch (e.Field.Name)
                {
                    case "ShortName":
                        e.Value = customField.ShortName;
                        break;
                    case "LongName":
                        // The description is shown after being unmasked together with the field's
                        // mapping name.
                        e.Value = CustomVariableManagerHelper.UnmaskDescription(customField.LongName, customField.MappingName);
                        break;
                    case CustomFieldValueColumnName:
                        // A custom field with no stored value for its mapping name leaves e.Value
                        // unset, so the cell shows nothing.
                        if (Sequence.CustomFieldValues.ContainsMappingName(customField.MappingName))
                        {
                            var fieldValue = Sequence.CustomFieldValues.GetByMappingName(customField.MappingName);                            
                            e.Value = fieldValue.Value.BindingValue;
                        }
                        break;
                    default:
                        throw new NotSupportedException(e.Field.Name);
                }                
            }
        }

        private void OnGridSaveValue(object sender, SfGrouping.FieldValueEventArgs e)
        {

            // Only the value column writes back. Null values and fields without an existing value
            // entry are ignored, so no new value entry is ever created here.
            if (e.Field.Name == CustomFieldValueColumnName)
            {
                if (e.Value != null)
                {
                    var customField = e.Record.GetData() as ICustomField;
                    if (customField != null)
                    {
                        if (Sequence.CustomFieldValues.ContainsMappingName(customField.MappingName))
                        {
                            var fieldValue = Sequence.CustomFieldValues.GetByMappingName(customField.MappingName);
                            var newValue = e.Value.ToString();
                            
                            // Turns the placeholder back into an empty string, mirroring the
                            // validation step, so the placeholder text itself is never stored.
                            if ((customField.TypeDefinition.UserInterfaceHelper.UseChoiceList) && (String.Equals(newValue, Resources.CustomListEmptyField, StringComparison.OrdinalIgnoreCase)))
                            {
                                newValue = string.Empty;
                            }
                            // The value is stored as its string form through BindingValue.
                            fieldValue.Value.BindingValue = newValue;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Second half of the disposal handshake: it unsubscribes, then assigns the same sequence
        /// again. That rebinds the grid and reattaches the disposing and property handlers through
        /// the setter.
        /// </summary>
        private void OnSequenceDataDisposed(object sender, DisposeEventArgs e)
        {
            if (e.Reason != DisposeReason.Move)
            {
                var currentSequence = sender as ISequence;
                currentSequence.DataDisposed -= OnSequenceDataDisposed;
                this.Sequence = currentSequence;
            }
        }

        /// <summary>
        /// For every reason except a move, this detaches the control through the setter, which
        /// clears the grid, and subscribes once to the sequence's DataDisposed. A move is ignored
        /// entirely, so the control stays bound throughout it.
        /// </summary>
        private void OnSequenceDataDisposing(object sender, DisposeEventArgs e)
        {
            if (e.Reason != DisposeReason.Move)
            {
                var currentSequence = sender as ISequence;
                currentSequence.DataDisposed += OnSequenceDataDisposed;
                this.Sequence = null;
            }
        }

        private void OnSequencePropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Only a change to Locked triggers a repaint, because the lock feeds the read-only
            // style and the add-new caption. Nothing happens once the control is disposed, unbound
            // or the sequence is deleted.
            if (!this.IsDisposed && this.Sequence != null && !this.Sequence.Deleted && e.PropertyName == "Locked")
            {
                this.m_GridCustomVariables.Refresh();
            }
        }

        private void OnTableControlCellDrawn(object sender, SfGridGrouping.GridTableControlDrawCellEventArgs e)
        {
            // Only add-new field cells are custom drawn. The default rendering is drawn first,
            // then a centred blue caption over it. Cancel stops the grid from painting its own
            // content on top.
            var gridTableStyle = e.Inner.Style as SfGridGrouping.GridTableCellStyleInfo;

            if (gridTableStyle != null)
            {
                if (gridTableStyle.TableCellIdentity != null && gridTableStyle.TableCellIdentity.TableCellType == SfGridGrouping.GridTableCellType.AddNewRecordFieldCell)
                {
                    e.Inner.Renderer.Draw(e.Inner.Graphics, e.Inner.Bounds, e.Inner.RowIndex, e.Inner.ColIndex, e.Inner.Style);

                    var rect = e.Inner.Bounds;
                    using (var format = new StringFormat())
                    {
                        format.LineAlignment = StringAlignment.Center;
                        format.Alignment = StringAlignment.Center;
                        // The caption shows whether adding is possible right now, using the same
                        // CanEditVariables test the menu uses.
                        var text = CanEditVariables ? Resources.AddCustomSequenceVariable : Resources.ReadonlySequence;
                        e.Inner.Graphics.DrawString(text, e.Inner.Style.GdipFont, Brushes.Blue, rect, format);
                        e.Inner.Cancel = true;
                    }
                }
            }
        }

        private void OnTableControlCellClick(object sender, SfGridGrouping.GridTableControlCellClickEventArgs e)
        {
            // ColIndex above 0 excludes the row header column, and the RowIndex bounds keep the
            // DisplayElements lookup in range. A click anywhere else on the add-new row opens the
            // add wizard, and the grid's default click is cancelled.
            if ( e.Inner.ColIndex > 0 && e.Inner.RowIndex < e.TableControl.Table.DisplayElements.Count && 
                 e.Inner.RowIndex >= 0 && e.TableControl.Table.DisplayElements[e.Inner.RowIndex].Kind == SfGrouping.DisplayElementKind.AddNewRecord )
            {
                this.OnAddCustomVariablesClick(sender, EventArgs.Empty);                
                e.Inner.Cancel = true;
            }
        }

        private void OnQueryCoveredRange(object sender, SfGridGrouping.GridTableQueryCoveredRangeEventArgs e)
        {
            // Same row test as the click handler.
            if (e.ColIndex > 0 && e.RowIndex < e.Table.DisplayElements.Count && e.RowIndex >= 0
                && e.Table.DisplayElements[e.RowIndex].Kind == SfGrouping.DisplayElementKind.AddNewRecord)
            {
                // Covers the row from column 1 across all visible columns, so the caption is drawn
                // in one wide cell. With three visible columns on row 5, cells (5,1) through (5,3)
                // are merged.
                e.Range = SfGrid.GridRangeInfo.FromTlhw(e.RowIndex, 1,
                        1, m_GridCustomVariables.TableDescriptor.VisibleColumns.Count);
                e.Handled = true;
            }
        }

        private void OnTableControlCurrentCellActivating(object sender, SfGridGrouping.GridTableControlCurrentCellActivatingEventArgs e)
        {
            var gridTableStyle = e.TableControl.GetTableViewStyleInfo(e.Inner.RowIndex, e.Inner.ColIndex);

            // Add-new cells can never become current, so they never enter editing; clicks on them
            // are handled by OnTableControlCellClick instead.
            if (gridTableStyle != null && gridTableStyle.TableCellIdentity.TableCellType == SfGridGrouping.GridTableCellType.AddNewRecordFieldCell)
            {
                e.Inner.Cancel = true;
            }
        }

        private void OnTableControlMouseLeave(object sender, EventArgs e)
        {
            // The mouse position is converted from screen to grid coordinates. Tooltips are
            // cleared only when the pointer is really outside the grid bounds.
            if (this.m_GridCustomVariables.TableControl.CellToolTip.Active)
            {
                Point posMouse = this.m_GridCustomVariables.TableControl.PointToClient(Control.MousePosition);
                if (!this.m_GridCustomVariables.TableControl.GridBounds.Contains(posMouse))
                {
                    this.m_GridCustomVariables.TableControl.CellToolTip.RemoveAll();
                }
            }
        }

        #endregion

        #region MenuItem

        //Opens up the SequenceVariableEditorDialog
        private void OnEditCustomVariablesClick(object sender, EventArgs e)
        {
            // Two gates apply: the item privilege, then CanEditVariables. Failing either one does
            // nothing and shows no message.
            if (ContainedObjectsHelper.HasItemPrivilege(this.Sequence, "ManageSequenceVariables"))
            {
                if (CanEditVariables)
                {
                    // Commits any pending cell edit before the dialog opens. SelectedRecords[0]
                    // relies on the menu being enabled only when exactly one record is selected.
                    this.EndEdit();
                    var selectedRecord = m_GridCustomVariables.Table.SelectedRecords[0];
                    var candidatCustomField = selectedRecord.Record.GetData() as ICustomField;
                    if (candidatCustomField == null)
                    {
                        return;
                    }
                    EditCustomVariables(candidatCustomField);
                }
            }
        }

        private void RefreshGrid()
        { 
            // Reload rebuilds the records after CustomFields has changed, and Refresh repaints the
            // grid.
            this.m_GridCustomVariables.Table.Reload();
            this.m_GridCustomVariables.Refresh();
        }

        #endregion 

        #endregion

        #region Private Methods

        /// <summary>
        /// To setup Grid Columns to display Custom Variables Info.
        /// </summary>
        private void SetupGridColumns()
        {
            #region Setup Colummns
            //************Setup Columns****************
            //To avoid empty columns from added.
            m_GridCustomVariables.TableDescriptor.ForceEmptyColumns = true;

            // Uses the cell model the constructor registered under this name.
            this.m_GridCustomVariables.TableDescriptor.Appearance.RowHeaderCell.CellType = m_RowHeaderCellType;

            //Setup Short Name Column
            m_GridCustomVariables.TableDescriptor.Fields.Add("ShortName");
            // The order of the Columns.Add calls below fixes the model column numbers: ShortName
            // at 1 and the value column at 2. EditCustomVariables and GetColumnsManagementInfo
            // read those numbers directly, so reordering the columns changes what they read.
            m_GridCustomVariables.TableDescriptor.Fields.Add(CustomFieldValueColumnName);
            m_GridCustomVariables.TableDescriptor.Fields.Add("LongName");

            SfGridGrouping.GridColumnDescriptor grdShortNameCol = new SfGridGrouping.GridColumnDescriptor("ShortName", "ShortName", Resources.CustomVariableNameHeaderText);
            // Static cells cannot be edited, so names change only through the edit dialog.
            grdShortNameCol.Appearance.AnyRecordFieldCell.CellType = SfGrid.GridCellTypeName.Static;
            grdShortNameCol.Width = 100;
            m_GridCustomVariables.TableDescriptor.Columns.Add(grdShortNameCol);
            // Unbound fields take their values from OnGridQueryValue and write them through
            // OnGridSaveValue.
            this.m_GridCustomVariables.TableDescriptor.UnboundFields.Add(grdShortNameCol.Name);

            SfGridGrouping.GridColumnDescriptor grdValueCol = new SfGridGrouping.GridColumnDescriptor(CustomFieldValueColumnName, CustomFieldValueColumnName, Resources.CustomVariableValueHeaderText);
            // A combo box cell lets the choice list set in OnGridQueryCellStyleInfo appear as a
            // drop-down.
            grdValueCol.Appearance.AnyRecordFieldCell.CellType = SfGrid.GridCellTypeName.ComboBox;
            grdValueCol.Width = 100;
            m_GridCustomVariables.TableDescriptor.Columns.Add(grdValueCol);
            this.m_GridCustomVariables.TableDescriptor.UnboundFields.Add(grdValueCol.Name);

            SfGridGrouping.GridColumnDescriptor grdLongNameCol = new SfGridGrouping.GridColumnDescriptor("LongName", "LongName", Resources.CustomVariableDescriptionHeaderText);
            grdLongNameCol.Appearance.AnyRecordFieldCell.CellType = SfGrid.GridCellTypeName.Static;
            m_GridCustomVariables.TableDescriptor.Columns.Add(grdLongNameCol);
            this.m_GridCustomVariables.TableDescriptor.UnboundFields.Add(grdLongNameCol.Name);

            #endregion
        }

        private void RaiseOptimizeConsoleView()
        {
            // If the control is disposed or has no handle, the raise is skipped, not deferred.
            if ( !this.IsDisposed && this.IsHandleCreated )
            {
                this.m_OptimizeConsoleViewManager.RaiseEvent( EventArgs.Empty, this );
            }
        }
      
        /// <summary>
        /// Ends Edit of the Grid Record if it is in EditMode
        /// </summary>
        private void EndEdit()
        {
            // Commits a pending record edit, so its value passes through OnGridSaveValue before
            // any dialog or structural change.
            if (m_GridCustomVariables.Table.CurrentRecord != null && m_GridCustomVariables.Table.CurrentRecord.IsEditing)
            {
                m_GridCustomVariables.Table.CurrentRecord.EndEdit();
            }
        }

        /// <summary>
        /// Gets the Column Management Info.
        /// </summary>
        /// <param name="customField">The CustomField</param>
        /// <returns>The SequenceEditor ViewInfo</returns>
        private SequenceEditorViewLayout GetColumnsManagementInfo( ICustomField customField)
        {
            // Lists the given field first, then every other record whose ShortName differs. All
            // are marked visible, each with the MaxLength and CellType of its model column 2 cell.
            // The given field's style is read from the current record's row.
            var viewLayout = new SequenceEditorViewLayout();

            var style = m_GridCustomVariables.TableModel[this.m_GridCustomVariables.Table.CurrentRecord.GetRowIndex(), 2];
            viewLayout.ColumnVisibilityManagement.Add( new ColumnInfo( customField, true, style.MaxLength, style.CellType, string.Empty ) );

            //Find out  all the others Custom Variables (except the one that will be removed).
            //These will be the CustomVariables columns that always be visible.
            foreach (var record in this.m_GridCustomVariables.Table.Records)
            {
                var currentCustomField = record.GetData() as ICustomField;
                if (currentCustomField != null )
                {
                    // Comparing by ShortName keeps the given field from being listed twice.
                    if (currentCustomField.ShortName != customField.ShortName )
                    {
                        style = m_GridCustomVariables.TableModel[record.GetRowIndex(), 2];
                        viewLayout.ColumnVisibilityManagement.Add( new ColumnInfo( currentCustomField, true, style.MaxLength, style.CellType, string.Empty ) );
                    }
                }
            }
            return viewLayout;
        }

        /// <summary>
        /// Edits the CustomField properties
        /// </summary>
        private void EditCustomVariables(ICustomField customField)
        {
            //Assign the ValueItemType as ISequence as the custom variable will 
            //have a decoration value and not a data type value.
            customField.ValueItemType = typeof(ISequence);
            // The dialog receives the style of model column 1 in the first selected record's row.
            // Because the privilege check follows inside the using block, an early return still
            // disposes the dialog.
            using (var dialog = new SequenceVariableEditorDialog(this.Sequence,
                   customField,
                   this.m_GridCustomVariables.TableModel[this.m_GridCustomVariables.Table.SelectedRecords[0].Record.GetRowIndex(), 1]))
            {
                // Unlike the menu handlers, a missing privilege here is reported in a message box.
                if (!AccessCheck.HasPrivilege(Sequence, "ManageSequenceVariables"))
                {
                    var message = Resources.MissingManageSequenceVariablesPrivilege;
                    MessageBox.Show(message, Application.ProductName, MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                    return;
                }
                var modalResult = dialog.ShowDialog();
                if (modalResult == DialogResult.OK)
                {
                    FieldCollection newFields = new FieldCollection();
                    newFields.Add(dialog.EditedCustomField);
                    // Renames using the original field, then updates the type information from a
                    // collection holding only the edited field. After that the columns are resized
                    // to fit and the grid is reloaded.
                    this.Sequence.CustomFields.Rename(customField, dialog.EditedCustomField.ShortName, dialog.EditedCustomField.LongName);
                    this.Sequence.CustomFields.UpdateTypeInformation(newFields);
                    this.m_GridCustomVariables.TableControl.Model.ColWidths.ResizeToFit(SfGrid.GridRangeInfo.Table(), SfGrid.GridResizeToFitOptions.None);
                    this.RefreshGrid();

                    // the sequence header changed --> update console
                    RaiseOptimizeConsoleView();
                }
            }
        }

        /// <summary>
        /// Creates the CustomVariables Wizard to allow a new CustomVariable to be added.
        /// </summary>
        /// <param name="customFieldContext">The CustomField Context</param>
        /// <param name="containerType">The Container Context.</param>
        /// <returns>A new CustomVariables Wizard allowing a new CustomVariable to be added.</returns>
        private CustomVariablesWizard CreateCustomVariablesWizard(CustomFieldContext customFieldContext, CustomFieldContext containerType)
        {
            // The wizard gets the sequence's data source, the two contexts, and the sequence's
            // current CustomFields as its FilteredFields.
            CustomVariablesWizard wizard = new CustomVariablesWizard(new CustomVariablesContext
            {
                DataSource = this.Sequence.DataSource,
                CustomFieldType = customFieldContext,
                ContainerType = containerType,
                FilteredFields = this.Sequence.CustomFields
            });

            return wizard;
        }
        
        //Opens up the Custom Variables Wizard
        private void OnAddCustomVariablesClick(object sender, EventArgs e)
        {
            if (ContainedObjectsHelper.HasItemPrivilege(this.Sequence, "ManageSequenceVariables"))
            {
                if (CanEditVariables)
                {
                    this.EndEdit();
                    // Sequence is used as both the custom field context and the container context.
                    using (var Wizard = this.CreateCustomVariablesWizard(CustomFieldContext.Sequence, CustomFieldContext.Sequence))
                    {
                        if (Wizard.ShowDialog() == DialogResult.OK)
                        {
                            // Additions are batched between BeginUpdate and EndUpdate(false).
                            // RefreshGrid then reloads and repaints once.
                            m_GridCustomVariables.BeginUpdate();
                            foreach (ICustomField newCustomField in Wizard.SelectedCustomFields)
                            {
                                // The sequence receives the result of Clone, not the wizard's own
                                // object.
                                var clonedCustomField = newCustomField.Clone() as ICustomField;
                                this.Sequence.CustomFields.Add(clonedCustomField);
                            }
                            m_GridCustomVariables.EndUpdate(false);
                            this.RefreshGrid();
                            RaiseOptimizeConsoleView();
                        }
                    }
                }
            }
        }

        //Removes the selected custom variables.
        private void OnRemoveCustomVariablesClick(object sender, EventArgs e)
        {
            // Only the privilege is checked here. CanEditVariables is applied through the menu
            // item's Enabled state in OnContextMenuOpening.
            if (ContainedObjectsHelper.HasItemPrivilege(this.Sequence, "ManageSequenceVariables"))
            {
                this.EndEdit();
                m_GridCustomVariables.BeginUpdate();
                foreach (var selectedRecord in m_GridCustomVariables.Table.SelectedRecords)
                {
                    var candidatCustomField = selectedRecord.Record.GetData() as ICustomField;
                    if (candidatCustomField != null)
                    {
                        // Fields are removed by mapping name. Records whose data is not an
                        // ICustomField are skipped.
                        this.Sequence.CustomFields.Remove(candidatCustomField.MappingName);
                    }
                }
                m_GridCustomVariables.EndUpdate(false);
                this.RefreshGrid();
                RaiseOptimizeConsoleView();
            }
        }

        //Before starting editing in a cell of grouping grid, cell type must be validated, if can't 
        //start editing then Cancel message should be sent to the Current Cell Start Editing event
        private void OnCurrentCellStartEditing(object sender, SfGridGrouping.GridTableControlCancelEventArgs e)
        {
            // Relies on the ReadOnly flag set in OnGridQueryCellStyleInfo. A missing style or a
            // read-only style cancels the edit, so add-new cells and locked values never start
            // editing.
            SfGridGrouping.GridTableCellStyleInfo gridTableStyle = e.TableControl.GetTableViewStyleInfo(e.TableControl.CurrentCell.RowIndex, e.TableControl.CurrentCell.ColIndex);

            e.Inner.Cancel = (gridTableStyle == null) || gridTableStyle.ReadOnly;
        }

        #endregion

        #endregion

    }
}
