/*
 * Edits a data source's custom variables in a grid bound to a list of proxy objects, with a detail
 * editor beside the grid that shows and changes the selected row. AssignFieldCollections stores
 * the data source and context, opens a committable transaction registered with the item cache, and
 * loads proxies from the global custom field collection. AppendRow, Delete and the editor change
 * only the proxy list and a list of deleted names. Save pushes deletions, additions and proxy
 * values into the source collection and commits, while Cancel rolls back. A completed Save or
 * confirmed Cancel removes the transaction, so AssignFieldCollections must run again before the
 * next edit session.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using System.Collections.Specialized;
using System.Transactions;
using Mivotor.Common.GridExtensions.Syncfusion;
using Mivotor.Chromeleon.CustomVariableManager.Properties;
using Mivotor.Chromeleon.UserInterface.CommonControls.ContainedObjects;
using Mivotor.Chromeleon.UserManager.UserInterface.PrivilegedAction;
using Mivotor.Common.Utilities;
using Syncfusion.Grouping;
using Syncfusion.Windows.Forms.Grid;
using Syncfusion.Windows.Forms.Grid.Grouping;

namespace Mivotor.Chromeleon.CustomVariableManager
{
  using Data;

  public class CustomVariableManagerControl : UserControl
  {
    #region Fields

    /// <summary>
    /// Raised from OnListChanged whenever the bound proxy list adds, removes or changes an item, so
    /// a host can refresh its own state.
    /// </summary>
    public event EventHandler CustomVariableListChanged;

    /// <summary>
    /// Collection the proxies were built from. SaveToCache writes deletions, additions and proxy
    /// values back into it.
    /// </summary>
    private ICustomFieldCollection m_CustomFieldCollectionSource;
    /// <summary>
    /// Mapping names of proxies removed in PromptDelete. They are removed from the source
    /// collection only when SaveToCache runs.
    /// </summary>
    private StringCollection m_DeletedCustomNames = new StringCollection();
    private CustomFieldContext m_CustomFieldContext = CustomFieldContext.Global;
    /// <summary>
    /// Dirty flag set by list, editor and type changes and cleared when a new collection is
    /// assigned. Save only authorizes and commits when it is true.
    /// </summary>
    private bool m_ListChanged;
    private BindingList<CustomVariableProxy> m_CustomVariableProxys = new BindingList<CustomVariableProxy>();
    /// <summary>
    /// Hash codes of every field in the source collection, taken when it was assigned. Cancel
    /// treats a proxy whose field is not among them as a new, unsaved change.
    /// </summary>
    private List<int> m_OriginalCustomVariablesHashCodes = new List<int>();
    /// <summary>
    /// Keys under which OnLoad registers custom cell models. The same strings are then assigned as
    /// the filter bar and row header cell types, so both uses must match.
    /// </summary>
    private static readonly string s_FilterCellType = "GridMultiSelectFilter";
    private static readonly string s_RowHeaderCellType = "GridRowHeader";
    private GridLastColumnAutosizer m_LastColumnAutosizer;
    private DataItemTransactionContext m_TransactionContext;
    private IDataSource m_DataSource;

    /// <summary>
    /// Maps the editing context to the value item type a field must have to be listed. Global also
    /// maps to IInjection, but the setter's filter lets every field through for Global, so that
    /// entry never excludes anything.
    /// </summary>
    private static Dictionary<CustomFieldContext, Type> s_CustomFieldContextToType =
        new Dictionary<CustomFieldContext, Type>
            {
                { CustomFieldContext.Global, typeof(IInjection) },
                { CustomFieldContext.Injection, typeof(IInjection) },
                { CustomFieldContext.Sequence, typeof(Data.ISequence) },
                { CustomFieldContext.Component, typeof(IComponent) },
                { CustomFieldContext.ReportDefinition, typeof(IReportDefinition) },
                { CustomFieldContext.ProcessingMethod, typeof(IProcessingMethod) },
            };

    #endregion Fields

    #region Construction

    /// <summary>
    /// Subscribes to a static event, which keeps this control referenced until Dispose unsubscribes
    /// it.
    /// </summary>
    public CustomVariableManagerControl()
    {
      this.InitializeComponent();

      m_LastColumnAutosizer = new GridLastColumnAutosizer(m_GridGroupingControl);

      CustomVariableManagerHelper.StateChanged += OnStateChanged;
    }

    #endregion Construction

    #region Properties

    public ICustomFieldCollection CustomFieldCollection
    {
      get { return m_CustomFieldCollectionSource; }
      // Ignores null, and ignores assigning the same instance again, so the proxies are rebuilt
      // only when a different collection object arrives. For example, with context Sequence only
      // fields whose ValueItemType is ISequence become rows.
      set
      {
        if (null == value) return;

        if (m_CustomFieldCollectionSource != value)
        {
          m_ListChanged = false;
          m_CustomFieldCollectionSource = value;
          m_CustomVariableProxys.Clear();
          m_CustomVariableProxys.AddMany(
              m_CustomFieldCollectionSource.Cast<CustomField>().Where(
                  item => s_CustomFieldContextToType[m_CustomFieldContext] == item.ValueItemType || m_CustomFieldContext == CustomFieldContext.Global)
                  .Select((CustomField item) => MakeCustomVariableProxy(item)));

          // Hash codes are taken from every field in the source, not only the filtered ones that
          // became rows.
          m_OriginalCustomVariablesHashCodes.Clear();
          
          foreach (IField customField in m_CustomFieldCollectionSource)
          {
            m_OriginalCustomVariablesHashCodes.Add(customField.GetHashCode());
          }
        }
      }
    }
    public int Count
    {
      get { return m_CustomVariableProxys.Count; }
    }

    public IDataSource DataSource
    {
      get { return m_DataSource; }
    }

    #endregion Properties

    #region Methods

    /// <summary>
    /// Entry point for an edit session: it must be called before AppendRow, Save or Cancel, because
    /// those use the transaction it creates.
    /// </summary>
    public void AssignFieldCollections(IDataSource dataSource, CustomFieldContext customFieldContext)
    {
      m_DataSource = dataSource;
      m_CustomFieldContext = customFieldContext;

      // Runs before Rollback, since Rollback disposes and replaces the transaction this call
      // creates.
      CreateTransaction();

      // Rollback if editing a global custom field collection.
      if (customFieldContext == CustomFieldContext.Global)
      {
        // Check out the data source.
        m_DataSource.Locked = m_DataSource.Locked;

        Rollback();
      }

      // Goes through the property setter, so the proxies are rebuilt only if GlobalCustomFields
      // returns a different instance from the one already held.
      CustomFieldCollection = dataSource.GlobalCustomFields;
    }

    public void AppendRow()
    {
      // HasModifyPrivilege reports the missing privilege itself, so the method just returns.
      if (!HasModifyPrivilege()) return;

      // Add all custom fields in grid to custom variable context.
      CustomFieldCollection customVariableCollection = new CustomFieldCollection();
      foreach (CustomVariableProxy proxy in m_CustomVariableProxys)
      {
        customVariableCollection.Add(proxy.CustomField);
      }

      // Create custom variable wizard
      CustomVariablesContext context = new CustomVariablesContext
      {
        CustomFieldType = CustomFieldContext.Injection,
        FilteredFields = customVariableCollection,
        DataSource = m_DataSource,      // parent data source
        ContainerType = CustomFieldContext.Global
      };

      using (CustomVariablesWizard cvw = new CustomVariablesWizard(context))
      {
        cvw.EnableAllContextOptions = true;

        if (cvw.ShowDialog() == DialogResult.OK)
        {
          if (null != cvw.SelectedCustomFields && cvw.SelectedCustomFields.Count > 0)
          {
            // Selected fields are cloned, so renaming them or editing their proxies leaves the
            // wizard's originals unchanged until Save adds the clones to the source.
            CustomFieldCollection fieldCollection = new CustomFieldCollection();
            foreach (ICustomField cf in cvw.SelectedCustomFields)
            {
              fieldCollection.Add(cf.Clone() as ICustomField);
            }

            // Starts numbering at 1. Adding "Temp" while "Temp" is already a row produces
            // "Temp(1)".
            RenameCustomField(fieldCollection, 1);

            UpdateGrid(fieldCollection);
          }
        }
        else
        {
          // Fire this event so that events handler (ControlManager) could reset MenuItem's Enabled status
          // in case where we call AppendRow when EDS is not locked but the menu item Appending Item is still enabled
          // since the users may not re-click the Appending Item menu after acquiring lock. 
          CustomVariableManagerHelper.RaiseStateChangedEvent(this, true);
        }
      }
    }

    /// <summary>
    /// Appends one proxy per field inside BeginUpdate/EndUpdate, so the grid redraws once. It then
    /// selects and scrolls to a row computed from the grid's top cell row plus the list count plus
    /// one.
    /// </summary>
    private void UpdateGrid(ICustomFieldCollection fields)
    {
      m_GridGroupingControl.BeginUpdate();
      foreach (IField field in fields)
      {
        CustomVariableProxy proxy = MakeCustomVariableProxy(field as CustomField);

        m_CustomVariableProxys.Add(proxy);
      }

      // Marking the table dirty forces the grouping engine to rebuild its display elements from
      // the changed list before the refresh.
      m_GridGroupingControl.Table.TableDirty = true;
      m_GridGroupingControl.Refresh();
      m_GridGroupingControl.EndUpdate(true);

      // Scroll to the added row.
      int row = m_GridGroupingControl.TableControl.GridCellsRange.Top + (m_CustomVariableProxys.Count + 1);
      // Select custom variable name cell(s)
      GridRangeInfo range = GridRangeInfo.Rows(row, row);
      m_GridGroupingControl.TableModel.Selections.Clear();
      m_GridGroupingControl.TableModel.Selections.SelectRange(range, true);
      // Scroll selection into view.
      m_GridGroupingControl.TableControl.CurrentCell.Activate(row, 0);
      m_GridGroupingControl.TableControl.ScrollCellInView(GridRangeInfo.Row(row), GridScrollCurrentCellReason.HScrollWithForceToLeftEdge);
    }

    /// <summary>
    /// Gives each field in fieldCollection a short name not already used by a grid row. For "Temp"
    /// it appends "(count)". For "Temp(1)" it reads the single character after "(" as a number and
    /// replaces it with the next one, giving "Temp(2)". After each rename it calls itself with the
    /// advanced count, so the whole collection is checked again until no clash remains.
    /// </summary>
    private void RenameCustomField(ICustomFieldCollection fieldCollection, int count)
    {
      // Deferred query over the live proxy list, re-evaluated for every field checked.
      IEnumerable<CustomField>  customVariable = from item in m_CustomVariableProxys select item.CustomField;

      foreach (ICustomField customField in fieldCollection)
      {
        IEnumerable<CustomField> duplicates = customVariable.Where(item => item.ShortName == customField.ShortName);
        if (null != duplicates && duplicates.Count() > 0)
        {
          string string1 = customField.ShortName;
          if (string1.EndsWith(")"))
          {
            int index = string1.IndexOf("(");
            if (index > 0)
            {
              // Only one character after the parenthesis is read. A non-digit such as "(a)" raises
              // FormatException, and "(count)" is then appended instead.
              string string2 = string1.Substring(index + 1, 1);
              try
              {
                count = int.Parse(string2);
                string1 = string1.Replace(string2, (++count).ToString());
              }
              catch (FormatException)
              {
                string1 += "(" + count++ + ")";
              }
            }
          }
          else
          {
            string1 += "(" + count++ + ")";
          }

          fieldCollection.Rename(customField, string1, customField.LongName);

          RenameCustomField(fieldCollection, count);
        }
      }
    }

    /// <summary>
    /// Deletes the row of a single whole-row selection. Otherwise it deletes the row of the active
    /// current cell, so the user can delete from a cell without selecting the row.
    /// </summary>
    public void Delete()
    {
      if (!HasModifyPrivilege()) return;

      // Tells how many rows are selected.
      int selectedCount = m_GridGroupingControl.TableModel.Selections.Count;

      // It's only possible to select one row at a time.
      if (1 == selectedCount)
      {
        GridRangeInfoList selectedList = m_GridGroupingControl.TableModel.Selections.GetSelectedRows(true, true);
        int tableRow = selectedList[0].Top;

        PromptDelete(tableRow);

        // check for filter bar
        if (IsFilterBarSelected(tableRow)) ClearFilter();
      }
      // In case of select option cell(s).
      else if (m_GridGroupingControl.TableControl.CurrentCell.IsActive)
      {
        this.PromptDelete(m_GridGroupingControl.TableControl.CurrentCell.RowIndex);
      }
    }

    /// <summary>
    /// Returns false when authorization fails or the modify privilege is missing, and leaves the
    /// transaction open in that case. It returns true with no commit when nothing changed. The
    /// Exception thrown by the duplicate check is not caught here and reaches the caller.
    /// </summary>
    public bool Save()
    {
      if (m_ListChanged)
      {
        var authorizeResult = ContainedObjectsHelper.AuthorizeAndComment(m_DataSource, "ModifyDataVaultCustomVariables", null);
        if (!authorizeResult.IsAuthorized)
        {
          return false;
        }

        try
        {
          // Writes proxy changes into the source collection before the commit, so the commit
          // persists them.
          SaveToCache();
        }
        catch (Common.UserManagement.Core.MissingPrivilegeException ex)
        {
          // Need to report errors encountered during this method,
          // since the ErrorReportMode for this control is set to "None".
          Mivotor.Common.Controls.ChromeleonExceptionHandler.ReportError(ex);
          return false;
        }

        // Check out the data source.
        m_DataSource.Locked = m_DataSource.Locked;

        // Save custom fields.
        Commit(authorizeResult.Comment);
      }

      // Clean up the transaction.
      DisposeTransaction();

      return true;
    }

    /// <summary>
    /// The privilege check and duplicate check both run before any deletion, so either failure
    /// leaves the source collection untouched. Removals run before additions, so a mapping name
    /// that was deleted and then appended again is added anew rather than counted as already
    /// present.
    /// </summary>
    private void SaveToCache()
    {
      Common.UserManagement.Logon.LogonData.CheckPrivilege("ModifyDataVaultCustomVariables");

      FinalCheckForDuplicatedCustomVariables();

      // Execute deletion.
      foreach (string customName in m_DeletedCustomNames)
      {
        m_CustomFieldCollectionSource.Remove(customName);
      }

      // Execute modification.
      foreach (CustomVariableProxy proxy in m_CustomVariableProxys)
      {
        if (!m_CustomFieldCollectionSource.Contains(proxy.MappingName))
        {
          m_CustomFieldCollectionSource.Add(proxy.CustomField);
        }

        // Each proxy saves its own values, even proxies whose field was already in the source
        // collection.
        proxy.Save(CustomFieldCollection);
      }
    }

    /// <summary>
    /// Rejects duplicate short names, then duplicate mapping names. With rows A, B, A it throws
    /// naming "[A]". For a duplicated mapping name, the message lists the short names of every row
    /// sharing the first such mapping name.
    /// </summary>
    private void FinalCheckForDuplicatedCustomVariables()
    {
      var duplicatedShortNames = from s in (from s in m_CustomVariableProxys
                                            select s.ShortName)
                                 group s by s into g
                                 where g.Count() > 1
                                 select g.Key;

      if (duplicatedShortNames.Any())
      {
        throw new Exception(Resources.DuplicatedCustomVariableIdsError + " [" + string.Join(", ", duplicatedShortNames) + "]");
      }

      var duplicatedMappingNames = from s in (from s in m_CustomVariableProxys
                                              select s.MappingName)
                                   group s by s into g
                                   where g.Count() > 1
                                   select g.Key;

      if (duplicatedMappingNames.Any())
      {
        var names = from s in m_CustomVariableProxys where s.MappingName == duplicatedMappingNames.First() select s.ShortName;

        throw new Exception(Resources.DuplicatedCustomVariableIdsError + " [" + string.Join(", ", names) + "]");
      }
    }

    /// <summary>
    /// Does nothing for an index outside the proxy list, such as the -1 RowIndexToSourceIndex
    /// returns for non-record rows.
    /// </summary>
    private void UpdateCustomVariableControl(int sourceIndex)
    {
      if (sourceIndex > -1 && sourceIndex < m_CustomVariableProxys.Count)
      {
        // Detached while the editor loads the selected row, so filling its controls does not raise
        // OnTypeChanged and mark the list as changed. It is reattached once loading is done.
        m_CustomVariableControl.SelectedTypeControl.ControlModified -= OnTypeChanged;

        CustomVariablesContext context = new CustomVariablesContext
        {
          FilteredFields = CustomFieldCollection,
          DataSource = m_DataSource
        };

        // Make sure all fields shown in the grid are known to the context.
        foreach (CustomVariableProxy proxy in m_CustomVariableProxys)
        {
          // Rows appended through AppendRow are not yet in the source collection, so they are
          // added here so that the editor's context knows them.
          if (!context.FilteredFields.Contains<IField>(proxy.CustomField))
          {
            context.FilteredFields.Add(proxy.CustomField);
          }
        }

        m_CustomVariableControl.Context = context;

        CustomVariableProxy selectedProxy = m_CustomVariableProxys[sourceIndex];
        m_CustomVariableControl.UpdateControls(
            selectedProxy.CustomField, selectedProxy.CustomField.TypeDefinition,
            selectedProxy.ShortName, selectedProxy.Description, true);

        m_CustomVariableControl.SelectedTypeControl.ControlModified += OnTypeChanged;
      }
    }

    /// <summary>
    /// Returns false only when the user declines the confirmation. Otherwise it rolls back, removes
    /// the transaction and returns true.
    /// </summary>
    public bool Cancel()
    {
      // Every pending deletion counts as one change, and each proxy that is new, renamed or
      // redescribed adds one more.
      int fieldsChangedCount = m_DeletedCustomNames.Count;
      foreach (CustomVariableProxy proxy in m_CustomVariableProxys)
      {
        bool containsFieldBool = m_OriginalCustomVariablesHashCodes.Contains(proxy.CustomField.GetHashCode());
        bool shortNameChanged = ( proxy.ShortName != proxy.CustomField.ShortName );
        // A description equal to LongName, or to Description + "_" + MappingName, counts as
        // unchanged. For example, Description "Temp" with MappingName "X1" matches a LongName of
        // "Temp_X1".
        bool descriptionChanged = ( proxy.Description != proxy.CustomField.LongName &&
                                     proxy.Description + "_" + proxy.MappingName != proxy.CustomField.LongName);
        if ((!containsFieldBool) || shortNameChanged || descriptionChanged)
        {
          fieldsChangedCount++;
        }
      }

      // One change is discarded without asking. Two or more, such as one deletion plus one rename,
      // bring up the confirmation.
      if ( fieldsChangedCount > 1 ) // pop-up a confirmation message since more than one custom variable is changed.
      {
        if (MessageBox.Show(Resources.ConfirmationDialogText, Resources.ConfirmationDialogTitle,
          MessageBoxButtons.YesNo, MessageBoxIcon.Question, MessageBoxDefaultButton.Button1) == DialogResult.No)
        {
          return false;
        }
      }

      // Check out the data source.
      m_DataSource.Locked = m_DataSource.Locked;

      // Revert any changes.
      Rollback();

      // Clean up the transaction.
      DisposeTransaction();

      return true;
    }

    /// <summary>
    /// Commits the current transaction with the optional comment, then installs a fresh
    /// CommittableTransaction so the context still holds a live transaction. An abort or
    /// invalid-operation failure is shown as a warning instead of being thrown.
    /// </summary>
    private void Commit(string comment)
    {
      string message = null;
      try
      {
        CommittableTransaction crTrans = (CommittableTransaction)TransactionContext.Transaction;
        // Attach comment if it exists.
        if (!string.IsNullOrEmpty(comment))
        {
          TransactionHelper.SetTransactionComment(crTrans, comment);
        }
        crTrans.Commit();
        TransactionContext.Transaction = new CommittableTransaction(TimeSpan.MaxValue);
      }
      catch (TransactionAbortedException exc)
      {
        message = exc.Message;
      }
      catch (InvalidOperationException exc)
      {
        message = exc.Message;
      }

      if (!String.IsNullOrEmpty(message))
      {
        MessageBox.Show(message, Application.ProductName, MessageBoxButtons.OK, MessageBoxIcon.Warning);
      }
    }

    /// <summary>
    /// Disposing an uncommitted CommittableTransaction rolls it back. A new one with the maximum
    /// timeout replaces it so later edits still run inside a transaction.
    /// </summary>
    private void Rollback()
    {
      TransactionContext.Transaction.Dispose();
      TransactionContext.Transaction = new CommittableTransaction(TimeSpan.MaxValue);
    }

    /// <summary>
    /// Uses m_DataSource, so it must follow the assignment in AssignFieldCollections.
    /// DisposeTransaction undoes the registration with the item cache's multi-transaction context.
    /// </summary>
    private void CreateTransaction()
    {
      m_TransactionContext = new DataItemTransactionContext(m_DataSource, false);

      MultiTransactionContext multiTransactionContext = ( ItemCache.TransactionContext as MultiTransactionContext );

      multiTransactionContext.AddSubTransactionContext(TransactionContext);
      TransactionContext.Transaction = new CommittableTransaction(TimeSpan.MaxValue);
    }
    private DataItemTransactionContext TransactionContext
    {
      get { return m_TransactionContext; }
    }
    #endregion Methods

    #region Event Handlers

    /// <summary>
    /// Skipped in the designer. Cell models are registered before their names are assigned as cell
    /// types, and ListChanged is hooked before the list is bound, so the binding's own
    /// notifications already reach OnListChanged.
    /// </summary>
    private void OnLoad(object sender, EventArgs e)
    {
      if (!this.DesignMode)
      {
        // No cell activation on click
        m_GridGroupingControl.TableModel.Options.ActivateCurrentCellBehavior = GridCellActivateAction.DblClickOnCell;

        // Register custom cell type
        m_GridGroupingControl.TableModel.CellModels.Add(s_FilterCellType, new GridMultiSelectFilterCellModel(m_GridGroupingControl.TableModel));
        m_GridGroupingControl.TableDescriptor.Appearance.FilterBarCell.CellType = s_FilterCellType;

        m_GridGroupingControl.TableModel.CellModels.Add(s_RowHeaderCellType, new GridRowHeaderCellModel(m_GridGroupingControl.TableModel));
        m_GridGroupingControl.Table.TableDescriptor.Appearance.RowHeaderCell.HorizontalAlignment = GridHorizontalAlignment.Center;
        m_GridGroupingControl.Table.TableDescriptor.Appearance.RowHeaderCell.VerticalAlignment = GridVerticalAlignment.Middle;
        m_GridGroupingControl.TableDescriptor.Appearance.RowHeaderCell.CellType = s_RowHeaderCellType;

        // Register selection changed event.
        m_GridGroupingControl.TableModel.SelectionChanged += OnTableModelSelectionChanged;

        // Register selection changing event.
        m_GridGroupingControl.TableModel.SelectionChanging += OnTableModelSelectionChanging;

        m_CustomVariableProxys.ListChanged += OnListChanged;
        m_GridGroupingControl.DataSource = m_CustomVariableProxys;

        // Make the Context cell appear in-line rather than in a drop-down list
        var children = m_GridGroupingControl.Table.DisplayElements.OfType<Element>();
        var item = children.FirstOrDefault(x => x.Kind == DisplayElementKind.Record);
        int index = m_GridGroupingControl.Table.DisplayElements.IndexOf(item);
        // Activates column 1 of the first record row, so the Context cell shows in place. When the
        // list is empty, FirstOrDefault returns null and IndexOf gives -1.
        m_GridGroupingControl.TableControl.CurrentCell.Activate(index, 1);

        m_GridGroupingControl.DeleteKeyPressed += OnDeleteKeyPressed;
        // The editor is enabled only with the modify privilege, and is disabled again just after
        // when there are no rows to show.
        m_CustomVariableControl.Enabled = Common.UserManagement.Logon.LogonData.HasPrivilege("ModifyDataVaultCustomVariables");
        m_CustomVariableControl.DataChanged += OnDataChanged;
        if (m_CustomVariableProxys.Count <= 0)
        {
          m_CustomVariableControl.Enabled = false;
        }

        m_GridGroupingControl.TableControl.CellToolTip.AutomaticDelay = s_TooltipDelay;
      }
    }

    private static readonly int s_TooltipDelay = 2000;

    /// <summary>
    /// Any change to the proxy list, including deletions and appends, marks the session dirty and
    /// forwards the notification.
    /// </summary>
    private void OnListChanged(
        object sender, ListChangedEventArgs e)
    {
      m_ListChanged = true;
      if ( null != CustomVariableListChanged )
      {
        CustomVariableListChanged(this, EventArgs.Empty);
      }
    }

    /// <summary>
    /// Copies the editor's values back to the proxy with the same mapping name. A null description
    /// is ignored while an empty one is accepted, but an empty or null short name is never copied.
    /// The grid is refreshed only if a value actually changed.
    /// </summary>
    private void OnDataChanged(
        object sender, EventArgs e)
    {
      m_ListChanged = true;
      CustomVariableProxy proxy = m_CustomVariableProxys.Where(
          (cv) =>
              {
                return cv.MappingName == m_CustomVariableControl.MappingName;
              }).FirstOrDefault();
      if ( null != proxy )
      {
        bool needsRefresh = false;
        if ( null != m_CustomVariableControl.Description &&
            proxy.Description != m_CustomVariableControl.Description )
        {
          proxy.Description = m_CustomVariableControl.Description;
          needsRefresh = true;
        }
        if ( !string.IsNullOrEmpty(m_CustomVariableControl.ShortName) &&
            proxy.ShortName != m_CustomVariableControl.ShortName )
        {
          proxy.ShortName = m_CustomVariableControl.ShortName;
          needsRefresh = true;
        }
        if ( needsRefresh )
        {
          m_GridGroupingControl.Table.TableDirty = true;
          m_GridGroupingControl.Refresh();
        }
      }
    }

    /// <summary>
    /// A value-type change in the editor also marks the session dirty.
    /// </summary>
    private void OnTypeChanged(
        object sender, EventArgs e)
    {
      m_ListChanged = true;
    }

    /// <summary>
    /// Enables or disables the whole grid from the event's boolean. This is the path that
    /// re-enables the grid after OnTableModelSelectionChanging has disabled it.
    /// </summary>
    private void OnStateChanged(object sender, DataEventArgs<bool> e)
    {
      if (e != null)
      {
        m_GridGroupingControl.Enabled = e.Data;
      }
    }

    private void OnDeleteKeyPressed(object sender, DataEventArgs<Keys> e)
    {
      this.Delete();
    }

    /// <summary>
    /// Blocks leaving the current row while the editor's short name matches another row's short
    /// name. For example, renaming row X1 to "Temp" while another row is already "Temp" disables
    /// the grid and cancels the selection change.
    /// </summary>
    private void OnTableModelSelectionChanging(
        object sender, GridSelectionChangingEventArgs e)
    {
      // Check if the custom variable name is already used.
      int count = m_CustomVariableProxys.Where(
          c => c.MappingName != m_CustomVariableControl.MappingName).Count(
              c => c.ShortName == m_CustomVariableControl.ShortName);
      if (count > 0)
      {
        m_GridGroupingControl.Enabled = false;
        e.Cancel = true;
      }
    }

    /// <summary>
    /// Filter bar and other non-record rows map to -1 and disable the editor. Record rows load the
    /// editor, which is enabled only with the modify privilege.
    /// </summary>
    private void OnTableModelSelectionChanged(object sender, GridSelectionChangedEventArgs e)
    {
      // selection is removed if Row is about to be deleted
      int sourceIndex = this.RowIndexToSourceIndex(e.Range.Top);
      if (sourceIndex > -1)
      {
        m_CustomVariableControl.Enabled = Common.UserManagement.Logon.LogonData.HasPrivilege("ModifyDataVaultCustomVariables");
        UpdateCustomVariableControl(sourceIndex);
      }
      else
      {
        m_CustomVariableControl.Enabled = false;
      }
    }

    #endregion

    #region Clean up

    /// <summary>
    /// Detaches every handler this control attached, including the static StateChanged event that
    /// would otherwise keep the control alive.
    /// </summary>
    protected override void Dispose(bool disposing)
    {
      if (disposing)
      {
        CustomVariableManagerHelper.StateChanged -= OnStateChanged;
        if (m_GridGroupingControl != null)
        {
          m_GridGroupingControl.TableModel.SelectionChanged -= OnTableModelSelectionChanged;
          m_GridGroupingControl.TableModel.SelectionChanging -= OnTableModelSelectionChanging;
        }
        if (m_CustomVariableProxys != null)
        {
          m_CustomVariableProxys.ListChanged -= OnListChanged;
        }
        if (m_CustomVariableControl != null)
        {
          if (m_CustomVariableControl.SelectedTypeControl != null)
          {
            m_CustomVariableControl.SelectedTypeControl.ControlModified -= OnTypeChanged;
          }
          m_CustomVariableControl.DataChanged -= OnDataChanged;
        }
        if (components != null)
        {
          components.Dispose();
        }
      }
      base.Dispose(disposing);
    }

    #endregion

    #region Helpers

    /// <summary>
    /// Converts the display row to a list index, so deletion works on the right proxy even when the
    /// grid is sorted or filtered. The mapping name is kept for SaveToCache. The RemoveAt raises
    /// ListChanged, which sets the dirty flag.
    /// </summary>
    private void PromptDelete(int tableRow)
    {
      int sourceIndex = this.RowIndexToSourceIndex(tableRow);
      if (sourceIndex > -1)
      {
        string msg = string.Format(
            System.Globalization.CultureInfo.CurrentCulture, Resources.Delete,
            m_CustomVariableProxys[sourceIndex].ShortName);
        if (DialogResult.Yes == MessageBox.Show(this, msg, Application.ProductName,
            MessageBoxButtons.YesNo, MessageBoxIcon.Question, MessageBoxDefaultButton.Button1))
        {
          // Store the deleted proxy for committing when we save.
          m_DeletedCustomNames.Add(m_CustomVariableProxys[sourceIndex].MappingName);
          m_CustomVariableProxys.RemoveAt(sourceIndex);

          m_GridGroupingControl.Table.TableDirty = true;
          m_GridGroupingControl.Refresh();

          // Select the updated row.
          if (0 < tableRow)
          {
            // Moves the current cell one row up, so deleting at table row 5 leaves the cursor on
            // row 4. Deleting at row 0 leaves the cursor in place.
            tableRow--;

            m_GridGroupingControl.TableModel.Selections.Clear();
            m_GridGroupingControl.TableControl.CurrentCell.MoveTo(tableRow, 0);
          }
        }
      }
    }

    /// <summary>
    /// Turns the privilege exception into a false result after reporting it.
    /// </summary>
    private static bool HasModifyPrivilege()
    {
      try
      {
        Common.UserManagement.Logon.LogonData.CheckPrivilege(
            "ModifyDataVaultCustomVariables");
      }
      catch (Common.UserManagement.Core.MissingPrivilegeException ex)
      {
        // Need to report errors encountered during this method,
        // since the ErrorReportMode for this control is set to "None".
        Mivotor.Common.Controls.ChromeleonExceptionHandler.ReportError(ex);
        return false;
      }
      return true;
    }

    /// <summary>
    /// Pairs the field with its type definition name, which the proxy exposes for the grid's
    /// ValueType column.
    /// </summary>
    private static CustomVariableProxy MakeCustomVariableProxy(CustomField customField)
    {
      return new CustomVariableProxy(
          customField, CustomVariableManagerHelper.GetTypeDefinitionName(customField));
    }

    /// <summary>
    /// Ends the session begun by CreateTransaction. An uncommitted transaction is rolled back on
    /// disposal, and the context is removed from the item cache.
    /// </summary>
    private void DisposeTransaction()
    {
      TransactionContext.Transaction.Dispose();
      MultiTransactionContext multiTransactionContext = (ItemCache.TransactionContext as MultiTransactionContext);

      multiTransactionContext.RemoveSubTransactionContext(TransactionContext);
    }

    /// <summary>
    /// Tells if the given row index corresponds to the filter bar
    /// </summary>
    /// <param name="rowIndex">row index to test</param>
    /// <returns>true if index < element.count and index != -1 and element is st filter bar</returns>
    private bool IsFilterBarSelected(int rowIndex)
    {
      // Both bounds are checked because Delete can pass a row from the selection or the current
      // cell, and either may lie outside the display elements.
      if (rowIndex < m_GridGroupingControl.Table.DisplayElements.Count && rowIndex > -1)  // true if index out of bound or hidden behind collapsed parent.
      {
        Element element = m_GridGroupingControl.Table.DisplayElements[rowIndex];
        if (element.Kind == DisplayElementKind.TopLevelFilterBar) return true;
      }
      return false;
    }

    private void ClearFilter()
    {
      var fc = m_GridGroupingControl.TableDescriptor.RecordFilters;
      fc.Clear();
    }
    /// <summary>
    /// Maps a display row to the record's index in the bound proxy list. For a sorted grid, display
    /// row 3 may be list index 0. It returns -1 for out-of-range rows and for elements that are not
    /// records, such as the filter bar.
    /// </summary>
    private int RowIndexToSourceIndex(int rowIndex)
    {
      int sourceIndex = -1;
      if (rowIndex < m_GridGroupingControl.Table.DisplayElements.Count && rowIndex > -1)  // true if index out of bound or hidden behind collapsed parent.
      {
        Element element = m_GridGroupingControl.Table.DisplayElements[rowIndex];
        if (element.Kind == DisplayElementKind.Record)
        {
          Record record = element.ParentRecord;
          sourceIndex = record.GetSourceIndex();
        }
      }
      return sourceIndex;
    }
    #endregion

    #region Windows Form Designer generated code

    /// <summary>
    /// Required method for Designer support - do not modify
    /// the contents of this method with the code editor.
    /// </summary>
    private void InitializeComponent()
    {
        System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(CustomVariableManagerControl));
        Syncfusion.Windows.Forms.Grid.Grouping.GridColumnDescriptor gridColumnDescriptor1 = new Syncfusion.Windows.Forms.Grid.Grouping.GridColumnDescriptor();
        Syncfusion.Windows.Forms.Grid.Grouping.GridColumnDescriptor gridColumnDescriptor2 = new Syncfusion.Windows.Forms.Grid.Grouping.GridColumnDescriptor();
        Syncfusion.Windows.Forms.Grid.Grouping.GridColumnDescriptor gridColumnDescriptor3 = new Syncfusion.Windows.Forms.Grid.Grouping.GridColumnDescriptor();
        Syncfusion.Windows.Forms.Grid.Grouping.GridColumnDescriptor gridColumnDescriptor4 = new Syncfusion.Windows.Forms.Grid.Grouping.GridColumnDescriptor();
        Syncfusion.Windows.Forms.Grid.Grouping.GridColumnDescriptor gridColumnDescriptor5 = new Syncfusion.Windows.Forms.Grid.Grouping.GridColumnDescriptor();
        Syncfusion.Windows.Forms.Grid.Grouping.GridColumnDescriptor gridColumnDescriptor6 = new Syncfusion.Windows.Forms.Grid.Grouping.GridColumnDescriptor();
        this.m_GridGroupingControl = new Mivotor.Chromeleon.CustomVariableManager.CustomVariableManagerControl.CustomVariableGridGroupingControl();
        this.m_SplitContainerAdv = new Syncfusion.Windows.Forms.Tools.SplitContainerAdv();
        this.m_CustomVariableControl = new Mivotor.Chromeleon.CustomVariableManager.CustomVariableControl();
        ((System.ComponentModel.ISupportInitialize)(this.m_GridGroupingControl)).BeginInit();
        ((System.ComponentModel.ISupportInitialize)(this.m_SplitContainerAdv)).BeginInit();
        this.m_SplitContainerAdv.Panel1.SuspendLayout();
        this.m_SplitContainerAdv.Panel2.SuspendLayout();
        this.m_SplitContainerAdv.SuspendLayout();
        this.SuspendLayout();
        // 
        // m_GridGroupingControl
        // 
        this.m_GridGroupingControl.AllowSetCurrentRecordOnFocus = true;
        this.m_GridGroupingControl.Appearance.AddNewRecordFieldCell.CellType = "Static";
        this.m_GridGroupingControl.BackColor = System.Drawing.SystemColors.Window;
        this.m_GridGroupingControl.ChildGroupOptions.ShowFilterBar = false;
        resources.ApplyResources(this.m_GridGroupingControl, "m_GridGroupingControl");
        this.m_GridGroupingControl.GridOfficeScrollBars = Syncfusion.Windows.Forms.OfficeScrollBars.None;
        this.m_GridGroupingControl.GridVisualStyles = Syncfusion.Windows.Forms.GridVisualStyles.Office2007Blue;
        this.m_GridGroupingControl.IsDynamicData = false;
        this.m_GridGroupingControl.Name = "m_GridGroupingControl";
        this.m_GridGroupingControl.Office2007ScrollBars = true;
        this.m_GridGroupingControl.Office2007ScrollBarsColorScheme = ((Syncfusion.Windows.Forms.Office2007ColorScheme)(-1));
        gridColumnDescriptor1.AllowFilter = true;
        gridColumnDescriptor1.Appearance.AddNewRecordFieldCell.CellType = "Static";
        gridColumnDescriptor1.Appearance.AnyRecordFieldCell.CellType = "Static";
        resources.ApplyResources(gridColumnDescriptor1, "gridColumnDescriptor1");
        gridColumnDescriptor1.MappingName = "ShortName";
        gridColumnDescriptor1.Name = "ShortName";
        gridColumnDescriptor2.AllowFilter = true;
        gridColumnDescriptor2.Appearance.AnyRecordFieldCell.CellType = "Static";
        gridColumnDescriptor2.Appearance.AnyRecordFieldCell.DropDownStyle = Syncfusion.Windows.Forms.Grid.GridDropDownStyle.Exclusive;
        resources.ApplyResources(gridColumnDescriptor2, "gridColumnDescriptor2");
        gridColumnDescriptor2.MappingName = "Context";
        gridColumnDescriptor2.Name = "Context";
        gridColumnDescriptor3.AllowFilter = true;
        gridColumnDescriptor3.Appearance.AnyRecordFieldCell.CellType = "Static";
        gridColumnDescriptor3.Appearance.AnyRecordFieldCell.CellValueType = typeof(string);
        gridColumnDescriptor3.Appearance.AnyRecordFieldCell.DropDownStyle = Syncfusion.Windows.Forms.Grid.GridDropDownStyle.Exclusive;
        resources.ApplyResources(gridColumnDescriptor3, "gridColumnDescriptor3");
        gridColumnDescriptor3.MappingName = "ValueType";
        gridColumnDescriptor4.AllowFilter = true;
        gridColumnDescriptor4.Appearance.AddNewRecordFieldCell.CellType = "Static";
        gridColumnDescriptor4.Appearance.AnyRecordFieldCell.CellType = "Static";
        resources.ApplyResources(gridColumnDescriptor4, "gridColumnDescriptor4");
        gridColumnDescriptor4.MappingName = "Description";
        gridColumnDescriptor4.Name = "Description";
        gridColumnDescriptor5.Appearance.AddNewRecordFieldCell.CellType = "Static";
        gridColumnDescriptor5.Appearance.AnyRecordFieldCell.CellType = "Static";
        gridColumnDescriptor5.Appearance.AnyRecordFieldCell.CellValueType = typeof(bool);
        gridColumnDescriptor5.Appearance.AnyRecordFieldCell.HorizontalAlignment = Syncfusion.Windows.Forms.Grid.GridHorizontalAlignment.Center;
        gridColumnDescriptor5.Appearance.AnyRecordFieldCell.Interior = new Syncfusion.Drawing.BrushInfo(System.Drawing.SystemColors.Control);
        gridColumnDescriptor5.Appearance.AnyRecordFieldCell.ReadOnly = true;
        resources.ApplyResources(gridColumnDescriptor5, "gridColumnDescriptor5");
        gridColumnDescriptor5.MappingName = "InUse";
        gridColumnDescriptor5.Name = "InUse";
        gridColumnDescriptor5.ReadOnly = true;
        gridColumnDescriptor6.AllowFilter = true;
        gridColumnDescriptor6.Appearance.AddNewRecordFieldCell.AllowEnter = true;
        gridColumnDescriptor6.Appearance.AddNewRecordFieldCell.Interior = new Syncfusion.Drawing.BrushInfo(System.Drawing.SystemColors.Window);
        gridColumnDescriptor6.Appearance.AnyRecordFieldCell.Interior = new Syncfusion.Drawing.BrushInfo(System.Drawing.SystemColors.Control);
        resources.ApplyResources(gridColumnDescriptor6, "gridColumnDescriptor6");
        gridColumnDescriptor6.MappingName = "Name";
        gridColumnDescriptor6.ReadOnly = true;
        this.m_GridGroupingControl.TableDescriptor.Columns.AddRange(new Syncfusion.Windows.Forms.Grid.Grouping.GridColumnDescriptor[] {
            gridColumnDescriptor1,
            gridColumnDescriptor2,
            gridColumnDescriptor3,
            gridColumnDescriptor4,
            gridColumnDescriptor5,
            gridColumnDescriptor6});
        this.m_GridGroupingControl.TableDescriptor.VisibleColumns.AddRange(new Syncfusion.Windows.Forms.Grid.Grouping.GridVisibleColumnDescriptor[] {
            new Syncfusion.Windows.Forms.Grid.Grouping.GridVisibleColumnDescriptor("ShortName"),
            new Syncfusion.Windows.Forms.Grid.Grouping.GridVisibleColumnDescriptor("Context"),
            new Syncfusion.Windows.Forms.Grid.Grouping.GridVisibleColumnDescriptor("ValueType"),
            new Syncfusion.Windows.Forms.Grid.Grouping.GridVisibleColumnDescriptor("Description")});
        this.m_GridGroupingControl.TableOptions.AllowSelection = Syncfusion.Windows.Forms.Grid.GridSelectionFlags.Any;
        this.m_GridGroupingControl.TableOptions.AllowSortColumns = true;
        this.m_GridGroupingControl.TableOptions.ListBoxSelectionMode = System.Windows.Forms.SelectionMode.One;
        this.m_GridGroupingControl.TopLevelGroupOptions.ShowAddNewRecordAfterDetails = false;
        this.m_GridGroupingControl.TopLevelGroupOptions.ShowAddNewRecordBeforeDetails = false;
        this.m_GridGroupingControl.TopLevelGroupOptions.ShowCaption = false;
        this.m_GridGroupingControl.TopLevelGroupOptions.ShowFilterBar = true;
        this.m_GridGroupingControl.VersionInfo = "6.102.0.34";
        // 
        // m_SplitContainerAdv
        // 
        resources.ApplyResources(this.m_SplitContainerAdv, "m_SplitContainerAdv");
        this.m_SplitContainerAdv.HotExpandLine = System.Drawing.Color.FromArgb(((int)(((byte)(100)))), ((int)(((byte)(100)))), ((int)(((byte)(220)))));
        this.m_SplitContainerAdv.Name = "m_SplitContainerAdv";
        // 
        // m_SplitContainerAdv.Panel1
        // 
        this.m_SplitContainerAdv.Panel1.BackgroundColor = new Syncfusion.Drawing.BrushInfo(Syncfusion.Drawing.GradientStyle.ForwardDiagonal, System.Drawing.Color.FromArgb(((int)(((byte)(180)))), ((int)(((byte)(194)))), ((int)(((byte)(235))))), System.Drawing.Color.FromArgb(((int)(((byte)(198)))), ((int)(((byte)(214)))), ((int)(((byte)(233))))));
        this.m_SplitContainerAdv.Panel1.Controls.Add(this.m_GridGroupingControl);
        resources.ApplyResources(this.m_SplitContainerAdv.Panel1, "m_SplitContainerAdv.Panel1");
        this.m_SplitContainerAdv.Panel1MinSize = 200;
        // 
        // m_SplitContainerAdv.Panel2
        // 
        this.m_SplitContainerAdv.Panel2.BackgroundColor = new Syncfusion.Drawing.BrushInfo(Syncfusion.Drawing.GradientStyle.ForwardDiagonal, System.Drawing.Color.FromArgb(((int)(((byte)(180)))), ((int)(((byte)(194)))), ((int)(((byte)(235))))), System.Drawing.Color.FromArgb(((int)(((byte)(198)))), ((int)(((byte)(214)))), ((int)(((byte)(233))))));
        this.m_SplitContainerAdv.Panel2.Controls.Add(this.m_CustomVariableControl);
        resources.ApplyResources(this.m_SplitContainerAdv.Panel2, "m_SplitContainerAdv.Panel2");
        this.m_SplitContainerAdv.Panel2MinSize = 200;
        this.m_SplitContainerAdv.SplitterDistance = 500;
        this.m_SplitContainerAdv.Style = Syncfusion.Windows.Forms.Tools.Enums.Style.Metro;
        this.m_SplitContainerAdv.TabStop = false;
        // 
        // m_CustomVariableControl
        // 
        this.m_CustomVariableControl.AllowContext = false;
        this.m_CustomVariableControl.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
        this.m_CustomVariableControl.ContainerItem = null;
        this.m_CustomVariableControl.Context = null;
        resources.ApplyResources(this.m_CustomVariableControl, "m_CustomVariableControl");
        this.m_CustomVariableControl.Name = "m_CustomVariableControl";
        // 
        // CustomVariableManagerControl
        // 
        this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Inherit;
        this.Controls.Add(this.m_SplitContainerAdv);
        this.Name = "CustomVariableManagerControl";
        resources.ApplyResources(this, "$this");
        this.Load += new System.EventHandler(this.OnLoad);
        ((System.ComponentModel.ISupportInitialize)(this.m_GridGroupingControl)).EndInit();
        this.m_SplitContainerAdv.Panel1.ResumeLayout(false);
        this.m_SplitContainerAdv.Panel2.ResumeLayout(false);
        ((System.ComponentModel.ISupportInitialize)(this.m_SplitContainerAdv)).EndInit();
        this.m_SplitContainerAdv.ResumeLayout(false);
        this.ResumeLayout(false);

    }

    #endregion

    /// <summary>Class for custom table</summary>
    private class CustomVariableGridGroupingControl : GridGroupingControl
    {
        /// <summary>
        /// Stored delegate behind the custom add and remove accessors. ProcessCmdKey fires it.
        /// </summary>
        private EventHandler<DataEventArgs<Keys>> m_DeleteKeyPressed;

        public event EventHandler<DataEventArgs<Keys>> DeleteKeyPressed
        {
            add { m_DeleteKeyPressed += value; }
            remove { m_DeleteKeyPressed -= value; }
        }

        /// <summary>
        /// Intercepts Delete and its Shift, Ctrl and Alt variants while no cell is being edited.
        /// The three flag combinations equal Keys.Delete's value plus one modifier each.
        /// </summary>
        protected override bool ProcessCmdKey(
            ref System.Windows.Forms.Message msg,
            System.Windows.Forms.Keys keyData)
        {
            switch (keyData)
            {
                case Keys.Delete:
                case Keys.RButton |
                Keys.MButton |
                Keys.Back |
                Keys.Space |
                Keys.Shift:
                case Keys.RButton |
                Keys.MButton |
                Keys.Back |
                Keys.Space |
                Keys.Control:
                case Keys.RButton |
                Keys.MButton |
                Keys.Back |
                Keys.Space |
                Keys.Alt:
                    if (!this.TableControl.CurrentCell.IsEditing)
                    {
                        // On a read-only table no event fires, but the key is still consumed.
                        if( !this.TableModel.ReadOnly )
                        {
                          DataEventArgs<Keys> eventArgs = new DataEventArgs<Keys>(keyData);
                          Mivotor.EventsHelper.EventsHelper.Fire(
                              m_DeleteKeyPressed, this, eventArgs);
                        }
                        // Returning true keeps the grid from handling the key itself. While a cell
                        // is being edited, the key falls through to base so Delete edits the text.
                        return true;
                    }
                    break;
            }

            // Standard processing for other keys.
            return base.ProcessCmdKey(ref msg, keyData);
        }
    }
    #region Fields (1)

    private System.ComponentModel.IContainer components;
    /// <summary>
    /// Grid showing the proxy list. The custom subclass adds the DeleteKeyPressed event.
    /// </summary>
    private CustomVariableManagerControl.CustomVariableGridGroupingControl m_GridGroupingControl;
    private Syncfusion.Windows.Forms.Tools.SplitContainerAdv m_SplitContainerAdv;
    /// <summary>
    /// Detail editor for the selected row. Its changes return through OnDataChanged and
    /// OnTypeChanged.
    /// </summary>
    private CustomVariableControl m_CustomVariableControl;

    #endregion Fields
  }
}
