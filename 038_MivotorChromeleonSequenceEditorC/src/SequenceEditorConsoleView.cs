/*
 * Shows one of three layouts, chosen from the data item the console environment has selected: a
 * sequence editor grid above a tab area of associated items, a browser for other data items, or a
 * message page with an optional reload link. Selection changes arrive through the environment's
 * SelectedDataItemChanged event. They pass through OnSelectedDataItemChanged and SelectDataItem,
 * which set View, give the sequence to the grid, control bar and custom-variables control, and
 * attach the item's transaction context, whose saveable state drives the Save button. The View
 * setter moves the single DataBrowser instance between the top-level panel and the
 * associated-items tab. Copy, paste, delete, rename and undo go to the grid or the browser
 * according to View and which one contains focus. Dispose releases the static and environment
 * event subscriptions.
 */
using Syncfusion.Drawing;
using Syncfusion.Windows.Forms;
using Syncfusion.Windows.Forms.Grid;
using Syncfusion.Windows.Forms.Tools;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using Mivotor.Chromeleon.Data;
using Mivotor.Chromeleon.Data.Common;
using Mivotor.Chromeleon.Common.UserManagement.Core;
using Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.Frame;
using Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.Frame.Transactions;
using Mivotor.Chromeleon.SequenceEditorControl.Properties;
using Mivotor.Common.Controls;
using Mivotor.Chromeleon.UserInterface.CommonControls;
using Mivotor.Chromeleon.UserInterface.CommonControls.ContainedObjects;
using Mivotor.Common.Utilities;
using System.Reflection;
using System.Windows.Forms;
using Mivotor.Chromeleon.ConsoleFramework;
using System.Globalization;
using Mivotor.Common.ReportFormula;
using Mivotor.Chromeleon.CommonControls.CustomFormulasList;
using Mivotor.Chromeleon.UserManager.UserInterface;
using Mivotor.Chromeleon.CustomVariableManager;
using System.Linq;
using System.Collections;

namespace Mivotor.Chromeleon.SequenceEditorControl
{
  /// <summary>
  /// Represents the console view of the sequence editor.
  /// </summary>
  public class SequenceEditorConsoleView : SequenceEditorBaseView
  {
    /// <summary>
    /// An enum of viewType.
    /// </summary>
    public enum ViewType
    {
      /// <summary>Data objects viewType.</summary>
      DataObjects = 1,

      /// <summary>Sequence viewType.</summary>
      Sequence = 2,

      /// <summary>Message viewType.</summary>
      Message = 3,

      /// <summary>None viewType</summary>
      None = 0
    }

    #region Fields

    /// <summary>
    /// Insert counts for the insert split button. Element 0 becomes the main button's Tag, and
    /// elements 1 to 3 become the Tag and text of the three designer drop-down items. For example,
    /// the second drop-down item gets Tag 5, which OnInsert passes to OnInsertRows. The array must
    /// have exactly one more entry than there are drop-down items, because a fifth entry would make
    /// OnLoad index Items[3], past the three items.
    /// </summary>
    static private readonly int[] m_InsertCounts = new[] { 1, 3, 5, 10 }; // Must have 4 and in asc

    /// <summary>
    /// Environment that supplies the selected data item and receives selection changes. It is set
    /// only through the ConsoleEnvironment property, so each assignment moves its event
    /// subscription with it.
    /// </summary>
    IConsoleEnvironment m_ConsoleEnvironment;

    /// <summary>
    /// Becomes true on the first SplitterMoved event the split container raises, and nothing in
    /// this class resets it. From then on SetOptimalSplitterDistance no longer resizes the panes.
    /// </summary>
    bool m_SplitterManuallyMoved;

    /// <summary>
    /// Backing field of SaveButtonState; it starts as Unmodified, which keeps Save disabled.
    /// </summary>
    ModificationState m_SaveButtonState;

    /// <summary>
    /// Transaction context of the loaded data item; it is null when nothing is loaded or the view
    /// is disposed.
    /// </summary>
    FrameTransactionContext m_TransactionContext;

    /// <summary>
    /// Current layout. It holds the enum default None (0) until OnLoad calls ShowMessage or a data
    /// item is selected.
    /// </summary>
    ViewType m_View;

    /// <summary>
    /// Created on first access by the MessageBarController property.
    /// </summary>
    MultiMessageBarController m_MessageBarController;
    
    /// <summary>
    /// Drop-down width taken from the designer in the constructor, so UpdateToggleInjectionLock can
    /// restore it after setting the width to 0.
    /// </summary>
    int m_ToggleInjectionLockDropDownButtonWidth;

    /// <summary>
    /// Row counts that the browser and the custom-variables control must be able to show when
    /// SetOptimalSplitterDistance computes the lower pane's height.
    /// </summary>
    private static readonly int m_MinimumCustomVariablesRows = 10;
    private static readonly int m_MinimumDataBrowserRows = 6;
    /// <summary>
    /// False forces UpdateCustomFormulasList to rebuild the list the next time the list is visible.
    /// Selection changes, refreshes and newly added formula sources reset it.
    /// </summary>
    bool m_CustomFormulasListInitialized;

    /// <summary>
    /// Id of the audit-trail message on the message bar; Guid.Empty means none is shown.
    /// </summary>
    private Guid m_ManualMovedMessageId;
    /// <summary>
    /// Created on first access through TaskSubscriber.
    /// </summary>
    InjectionTaskSubscriber m_TaskSubscriber;
    /// <summary>
    /// Description of the matching audit-trail entry, or empty when none matched.
    /// GetAuditTrailsTask writes it and AuditTrailsLoaded reads it.
    /// </summary>
    private string m_ManualMovedMessage;
    #endregion

    #region Constructors

    /// <summary>
    /// Initializes a new instance of the <see cref="SequenceEditorConsoleView"/> class.
    /// </summary>
    /// <param name="consoleEnvironment"></param>
    public SequenceEditorConsoleView(IConsoleEnvironment consoleEnvironment)
    {
      // Assigning through the property subscribes to SelectedDataItemChanged. The parameterless
      // constructor passes null, which leaves the view unsubscribed.
      ConsoleEnvironment = consoleEnvironment;

      InitializeComponent();

      // Save starts disabled until a transaction context reports a modified state.
      m_SaveButtonState = ModificationState.Unmodified;
      m_SplitButtonSave.Enabled = false;

      m_ToggleInjectionLockDropDownButtonWidth = m_SplitButtonToggleInjectionLock.DropDownButtonWidth;

      // The custom-variables control is linked to the grid created by InitializeComponent, so this
      // must follow that call.
      m_SequenceCustomVariables.SequenceViewControl = m_SequenceEditorConsoleControl;
    }

    /// <summary>
    /// Initializes a new instance of the <see cref="SequenceEditorConsoleView"/> class.
    /// </summary>
    public SequenceEditorConsoleView()
      : this(null)
    {

    }
    #endregion

    #region Overridden Properties

    /// <summary>
    /// Created once, with a callback that posts the audit-trail message when an injection task
    /// completes; every sequence loaded afterwards reuses the same subscriber.
    /// </summary>
    private InjectionTaskSubscriber TaskSubscriber
    {
      get
      {
        if (m_TaskSubscriber == null)
        {
          m_TaskSubscriber = new InjectionTaskSubscriber(this, null, (task, result) => this.AuditTrailsLoaded(task, result));
        }
        return m_TaskSubscriber;
      }
    }


    /// <summary>
    /// Wraps the designer's message bar on first use; AuditTrailsLoaded and
    /// ClearAuditTrailNotification both go through this instance.
    /// </summary>
    protected override MultiMessageBarController MessageBarController
    {
      get
      {
        if (m_MessageBarController == null)
          m_MessageBarController = new MultiMessageBarController(m_MessageBar);
        return m_MessageBarController;
      }
    }

    /// <summary>
    /// The selected sequence is kept by the console environment, not by this view. The getter
    /// yields null when the view is disposed, when no environment is set, or when the selection is
    /// not a sequence. The setter is ignored in the first two cases.
    /// </summary>
    protected override ISequence SelectedSequence
    {
      get
      {
        return IsDisposed || ConsoleEnvironment == null ? null : (ConsoleEnvironment.SelectedDataItem as ISequence);
      }
      set
      {
        if (!IsDisposed && ConsoleEnvironment != null)
          ConsoleEnvironment.SelectedDataItem = value;
      }
    }

    /// <summary>
    /// The setter moves the SelectedDataItemChanged handler from the old environment to the new
    /// one. Assigning the instance already held does nothing, so the handler is never attached
    /// twice to one environment.
    /// </summary>
    IConsoleEnvironment ConsoleEnvironment
    {
      get { return m_ConsoleEnvironment; }
      set
      {
        if (value != m_ConsoleEnvironment)
        {
          if (m_ConsoleEnvironment != null)
          {
            m_ConsoleEnvironment.SelectedDataItemChanged -= OnSelectedDataItemChanged;
          }
          m_ConsoleEnvironment = value;
          if (m_ConsoleEnvironment != null)
          {
            m_ConsoleEnvironment.SelectedDataItemChanged += OnSelectedDataItemChanged;
          }
        }
      }
    }
    #endregion

    #region Overridden Methods

    /// <summary>
    /// Parses statusId into SequenceEditorCommands.StatusId and returns the grid control or its
    /// grouping grid. An id that does not parse, or one not handled by the switch, yields null.
    /// </summary>
    public override Object QueryStatus(string statusId, Object parameter)
    {
      Object status = null;

      SequenceEditorCommands.StatusId statusIdValue;
      if (EnumHelper.TryParse(statusId, out statusIdValue))
      {
        switch (statusIdValue)
        {
          case SequenceEditorCommands.StatusId.SequenceEditorViewControl:
            status = m_SequenceEditorConsoleControl;
            break;
          case SequenceEditorCommands.StatusId.SequenceEditorGrid:
            status = m_SequenceEditorConsoleControl.GroupingGrid;
            break;
        }
      }

      return status;
    }
    #endregion

    #region IViewControl Properties

    /// <summary>
    /// In DataObjects view only the browser decides. In Sequence view the grid or the browser
    /// decides, whichever contains focus, and the result is false when neither does. The result is
    /// also false in the Message and None views.
    /// </summary>
    internal bool EnableCopy
    {
      get
      {
        bool canCopy = false;
        switch (View)
        {
          case ViewType.DataObjects:
            canCopy = m_DataBrowser.CanCopy;
            break;

          case ViewType.Sequence:
            if (m_SequenceEditorConsoleControl.ContainsFocus)
              canCopy = m_SequenceEditorConsoleControl.CanCopy;
            else if (m_DataBrowser.ContainsFocus)
              canCopy = m_DataBrowser.CanCopy;
            break;
        }

        return canCopy;
      }
    }

    /// <summary>
    /// Only the browser can cut, so the result is true only when the browser is the active pane: in
    /// DataObjects view, or in Sequence view with the browser focused.
    /// </summary>
    internal bool EnableCut
    {
      get
      {
        if (View != ViewType.DataObjects && !(View == ViewType.Sequence && m_DataBrowser.ContainsFocus))
          return false;

        return m_DataBrowser.CanCut;
      }
    }

    /// <summary>
    /// Follows the same focus routing as EnableCopy, except that the grid answers through its
    /// EnableDelete flag.
    /// </summary>
    internal bool EnableDelete
    {
      get
      {
        bool canDelete = false;
        switch (View)
        {
          case ViewType.DataObjects:
            canDelete = m_DataBrowser.CanDelete;
            break;

          case ViewType.Sequence:
            if (m_SequenceEditorConsoleControl.ContainsFocus)
              canDelete = m_SequenceEditorConsoleControl.EnableDelete;
            else if (m_DataBrowser.ContainsFocus)
              canDelete = m_DataBrowser.CanDelete;
            break;
        }

        return canDelete;
      }
    }

    internal bool EnablePaste
    {
      get
      {
        bool canPaste = false;
        switch (View)
        {
          case ViewType.DataObjects:
            canPaste = m_DataBrowser.CanPaste;
            break;

          case ViewType.Sequence:
            if (m_SequenceEditorConsoleControl.ContainsFocus)
              canPaste = m_SequenceEditorConsoleControl.EnablePaste;
            else if (m_DataBrowser.ContainsFocus)
              canPaste = m_DataBrowser.CanPaste;
            break;
        }

        return canPaste;
      }
    }

    /// <summary>
    /// Redo, like undo, belongs only to the grid. It is offered in Sequence view whichever pane has
    /// focus.
    /// </summary>
    internal bool EnableRedo
    {
      get
      {
        if (View != ViewType.Sequence)
          return false;

        return m_SequenceEditorConsoleControl.EnableRedo;
      }
    }

    internal bool EnableRename
    {
      get
      {
        if (View != ViewType.DataObjects && !(View == ViewType.Sequence && m_DataBrowser.ContainsFocus))
          return false;

        return m_DataBrowser.CanRename;
      }
    }

    internal bool EnableUndo
    {
      get
      {
        if (View != ViewType.Sequence)
          return false;

        return m_SequenceEditorConsoleControl.EnableUndo;
      }
    }

    /// <summary>
    /// The getter reads the grid's filter bar. The setter writes the grid only when the value
    /// differs but always sets the toolbar button's Checked state, so assigning the current value
    /// still brings the button back in line.
    /// </summary>
    bool IsFiltering
    {
      get
      {
        return m_SequenceEditorConsoleControl.ShowFilterBar;
      }
      set
      {
        if (value != m_SequenceEditorConsoleControl.ShowFilterBar)
        {
          m_SequenceEditorConsoleControl.ShowFilterBar = value;
        }

        m_ButtonFiltering.Checked = value;
      }
    }

    /// <summary>
    /// Works like IsFiltering, for the grid's group drop area and the grouping button.
    /// </summary>
    bool IsGrouping
    {
      get
      {
        return m_SequenceEditorConsoleControl.ShowGroupDropArea;
      }
      set
      {
        if (value != m_SequenceEditorConsoleControl.ShowGroupDropArea)
        {
          m_SequenceEditorConsoleControl.ShowGroupDropArea = value;
        }

        m_ButtonGrouping.Checked = value;
      }
    }

    /// <summary>
    /// The setter maps a ModificationState onto the Save button. It shows the warning image when
    /// HasWarning is true, enables the button when IsModified is true, and then forces the button
    /// disabled when the grid is read-only, whatever the state. Image and Enabled are written only
    /// when they change.
    /// </summary>
    ModificationState SaveButtonState
    {
      get { return m_SaveButtonState; }
      set
      {
        m_SaveButtonState = value;

        var saveImage = m_SaveButtonState.HasWarning() ? Resources.Save_Warning_16x16 : Resources.Save_16x16;
        if (saveImage != m_SplitButtonSave.Image)
        {
          m_SplitButtonSave.Image = saveImage;
        }
        var saveButtonEnabled = m_SaveButtonState.IsModified();
        if (saveButtonEnabled != m_SplitButtonSave.Enabled)
        {
          m_SplitButtonSave.Enabled = saveButtonEnabled;
        }

        // Disable button if Editor is readonly
        if (m_SequenceEditorConsoleControl.ReadOnly && m_SplitButtonSave.Enabled)
          m_SplitButtonSave.Enabled = false;
      }
    }

    /// <summary>
    /// The setter moves both handlers from the old context to the new one. Assigning null, as
    /// OnSelectedDataItemChanged and Dispose do, detaches them so a dropped context no longer
    /// updates the Save button.
    /// </summary>
    FrameTransactionContext TransactionContext
    {
      get { return m_TransactionContext; }
      set
      {
        if (value != m_TransactionContext)
        {
          if (m_TransactionContext != null)
          {
            m_TransactionContext.SaveableStateUpdated -= OnTransactionContextSaveableStateUpdated;
            m_TransactionContext.ModifiedDataItemListChanged -= OnTransactionContextModifiedDataItemListChanged;
          }
          m_TransactionContext = value;
          if (m_TransactionContext != null)
          {
            m_TransactionContext.SaveableStateUpdated += OnTransactionContextSaveableStateUpdated;
            m_TransactionContext.ModifiedDataItemListChanged += OnTransactionContextModifiedDataItemListChanged;
          }
        }
      }
    }

    /// <summary>
    /// The setter acts only on a real change. DataObjects moves the browser from the
    /// associated-items tab into m_PanelBrowser and raises that panel. Sequence moves the browser
    /// back into the tab page and raises the split container. Message raises the label and its
    /// panel. Focus moves to the new main control only when this view already contains focus.
    /// </summary>
    internal ViewType View
    {
      get { return m_View; }
      private set
      {
        if (value != m_View)
        {
          m_View = value;

          try
          {
            // WO 39302219: Avoid this handler to be fired a large number of times (possibly million times).
            if (m_View == ViewType.DataObjects || m_View == ViewType.Sequence)
            {
              // Layout is suspended only for the two views that move the browser. The finally
              // block resumes under the same test on the same m_View, so every suspend is matched
              // even if moving the browser throws.
              SuspendLayout();
              m_PanelBrowser.SuspendLayout();
              m_TabPageAssociatedItems.SuspendLayout();
              m_DataBrowser.SuspendLayout();
            }

            switch (m_View)
            {
              case ViewType.DataObjects:
                // The same browser instance serves both layouts. Here it leaves the tab page and
                // becomes the whole top-level page.
                RemoveDataBrowser(m_TabPageAssociatedItems);
                AddDataBrowser(m_PanelBrowser);

                if (ContainsFocus)
                  m_DataBrowser.Focus();

                m_DataBrowser.BringToFront();
                m_PanelBrowser.BringToFront();
                break;

              case ViewType.Sequence:
                RemoveDataBrowser(m_PanelBrowser);
                AddDataBrowser(m_TabPageAssociatedItems);

                if (ContainsFocus)
                  m_SequenceEditorConsoleControl.Focus();

                m_SequenceEditorSplitContainer.BringToFront();
                break;

              case ViewType.Message:
                m_LabelMessage.BringToFront();
                m_PanelBrowser.BringToFront();
                break;

              default:
                m_PanelBrowser.BringToFront();
                break;
            }
          }
          finally
          {
            if (m_View == ViewType.DataObjects || m_View == ViewType.Sequence)
            {
              // Each container resumes without an immediate layout and then lays out once with
              // PerformLayout, so the move causes a single layout pass per container.
              m_DataBrowser.ResumeLayout(false);
              m_PanelBrowser.ResumeLayout(false);
              m_PanelBrowser.PerformLayout();

              // resume layout on tabcontrolSequenceAssociated methods
              m_TabPageAssociatedItems.ResumeLayout(false);
              m_TabPageAssociatedItems.PerformLayout();
              ResumeLayout(false);
            }
          }
        }
      }
    }

    /// <summary>
    /// Yields null outside Sequence view or when the grid has no sequence. Otherwise it returns the
    /// URIs of the injections selected in the grid.
    /// </summary>
    internal IEnumerable<Uri> SelectedInjectionUris
    {
      get
      {
        if (View != ViewType.Sequence || m_SequenceEditorConsoleControl.Sequence == null)
          return null;

        return CopyPasteMixin.GetSelectedUriItems(m_SequenceEditorConsoleControl, false);
      }
    }

    /// <summary>
    /// Yields null while the browser is hidden, for example on the message page.
    /// </summary>
    internal IEnumerable<Uri> SelectedItemUris
    {
      get
      {
        if (!m_DataBrowser.Visible)
          return null;

        return m_DataBrowser.SelectedItemUris;
      }
    }

    /// <summary>
    /// Names the pane that commands should act on by its control's type name. It is empty when no
    /// pane in the current view contains focus, or in the Message and None views.
    /// </summary>
    internal string ActivePane
    {
      get
      {
        switch (View)
        {
          case ViewType.DataObjects:
            return m_DataBrowser.GetType().Name;

          case ViewType.Sequence:
            if (m_SequenceEditorConsoleControl.ContainsFocus)
              return m_SequenceEditorConsoleControl.GetType().Name;
            if (m_DataBrowser.ContainsFocus)
              return m_DataBrowser.GetType().Name;
            break;
        }

        return string.Empty;
      }
    }

    /// <summary>
    /// Returns the browser's parent item in DataObjects view, the grid's sequence in Sequence view,
    /// and null otherwise.
    /// </summary>
    internal IDataItem ActiveDataItem
    {
      get
      {
        switch (View)
        {
          case ViewType.DataObjects:
            return m_DataBrowser.ParentItem;

          case ViewType.Sequence:
            return m_SequenceEditorConsoleControl.Sequence;

          default:
            return null;
        }
      }
    }
    #endregion

    #region IViewControl Methods

    /// <summary>
    /// The control bar is visible only for sequences from a Standard data source (see
    /// SelectDataItem), so the call is ignored for other sequences.
    /// </summary>
    internal void StartSequence(Uri sequenceUri)
    {
      if (m_SequenceControlBar.Visible)
        m_SequenceControlBar.StartSequence(sequenceUri);
    }

    /// <summary>
    /// Clear all view controls and show empty page.
    /// </summary>
    protected override void RefreshView()
    {
      // SelectedDataItemChanged is detached while the view is cleared, so setting SelectedDataItem
      // to null does not re-enter OnSelectedDataItemChanged. Exceptions while clearing are
      // swallowed. The finally block reattaches the handler and then asks the data navigator to
      // refresh.
      if (!IsDisposed && ConsoleEnvironment != null)
      {
        try
        {
          ConsoleEnvironment.SelectedDataItemChanged -= OnSelectedDataItemChanged;

          m_DataBrowser.ParentItem = null;
          m_SequenceCustomVariables.Sequence = null;
          m_SequenceControlBar.Sequence = null;
          m_SequenceEditorConsoleControl.Sequence = null;

          ConsoleEnvironment.SelectedDataItem = null;
          
          // Makes UpdateCustomFormulasList rebuild the list for whatever sequence is loaded next.
          m_CustomFormulasListInitialized = false;
        }
        catch 
        {
          
        }
        finally
        {
          ConsoleEnvironment.SelectedDataItemChanged += OnSelectedDataItemChanged;

          ConsoleHelper.InvokeObjectFeature(ConsoleEnvironment, ConsoleObjectId.DataNavigator, ConsoleFeatures.Refresh, false);
        }
      }
    }

    /// <summary>
    /// Copy selected items.
    /// </summary>
    internal void CopySelectedItems()
    {
      // Copy follows the same routing as EnableCopy; the grid copies through its table model's
      // CutPaste object.
      switch (View)
      {
        case ViewType.DataObjects:
          m_DataBrowser.CopySelectedItems();
          break;

        case ViewType.Sequence:
          if (m_SequenceEditorConsoleControl.ContainsFocus)
            m_SequenceEditorConsoleControl.GroupingGrid.TableModel.CutPaste.Copy();
          else if (m_DataBrowser.ContainsFocus)
            m_DataBrowser.CopySelectedItems();
          break;
      }
    }

    /// <summary>
    /// Cut selected item.
    /// </summary>
    internal void CutSelectedItems()
    {
      if (View == ViewType.DataObjects)
        m_DataBrowser.CutSelectedItems();
    }

    /// <summary>
    /// Delete selected item.
    /// </summary>
    internal void DeleteSelectedItems()
    {
      // Delete follows the routing of EnableDelete; the grid deletes through OnDelete.
      switch (View)
      {
        case ViewType.DataObjects:
          m_DataBrowser.DeleteSelectedItems();
          break;

        case ViewType.Sequence:
          if (m_SequenceEditorConsoleControl.ContainsFocus)
            m_SequenceEditorConsoleControl.OnDelete();
          else if (m_DataBrowser.ContainsFocus)
            m_DataBrowser.DeleteSelectedItems();
          break;
      }
    }

    /// <summary>
    /// Paste selected items.
    /// </summary>
    internal void PasteFromClipboard()
    {
      switch (View)
      {
        case ViewType.DataObjects:
          m_DataBrowser.PasteSelectedItems();
          break;

        case ViewType.Sequence:
          if (m_SequenceEditorConsoleControl.ContainsFocus)
          {
            // The paste command runs only when CheckPasteWithErrorReport returns true, so
            // clipboard content it rejects never reaches ClipboardPaste.
            if (m_SequenceEditorConsoleControl.CheckPasteWithErrorReport())
            {
              m_SequenceEditorConsoleControl.Execute(SequenceEditorCommands.CommandId.ClipboardPaste);
            }
          }
          else if (m_DataBrowser.ContainsFocus)
            m_DataBrowser.PasteSelectedItems();
          break;
      }
    }

    /// <summary>
    /// Redo last undo operation
    /// </summary>
    internal void Redo()
    {
      if (View == ViewType.Sequence)
        m_SequenceEditorConsoleControl.Redo();
    }

    /// <summary>
    /// Triggers selected data browser query.
    /// </summary>
    internal void RenameSelectedItem()
    {
      // Rename is a browser operation, so it runs only when the browser is the active pane, with
      // the same test as EnableRename.
      if (View == ViewType.DataObjects ||
        (View == ViewType.Sequence && m_DataBrowser.ContainsFocus))
      {
        m_DataBrowser.RenameSelectedItem();
      }
    }

    /// <summary>
    /// Save active file under new name.
    /// </summary>
    internal void SaveAs()
    {
      // TrySaveAs saves a copy and returns it. After a successful save the grid's own sequence has
      // its pending changes rolled back. The navigator moves to the copy only when there is no
      // transaction context or the context has no modified items left.
      ISequence sequence;
      if (View == ViewType.Sequence && m_SequenceEditorConsoleControl.TrySaveAs(out sequence))
      {
        if (sequence != null && ConsoleEnvironment != null)
        {
          DataTransactionContext.RollbackAllItems(m_SequenceEditorConsoleControl.Sequence);

          // let DataNavigator know about the new item
          if (m_TransactionContext == null || m_TransactionContext.AllModifiedDataItems.Any() == false)
            ConsoleEnvironment.NavigateToItem(sequence.Url);
        }
      }
    }

    /// <summary>
    /// Trigger external command on data browser.
    /// </summary>
    internal void SendTo()
    {
      // When the browser is the active pane its selected items are backed up. Otherwise the data
      // navigator's SendTo feature runs.
      if (View == ViewType.DataObjects ||
        (View == ViewType.Sequence && m_DataBrowser.ContainsFocus))
        m_DataBrowser.BackupSelectedItems();
      else
        InvokeDataNavigatorFeature(ConsoleFeatures.SendTo);
    }

    /// <summary>
    /// Undo last modification.
    /// </summary>
    internal void Undo()
    {
      if (View == ViewType.Sequence)
        m_SequenceEditorConsoleControl.Undo();
    }

    /// <summary>
    /// Create spectral library. 
    /// </summary>
    internal void InvokeCreateSpectralLibrary()
    {
      // Creates the library under the selected item when that item is an IParentItem, then brings
      // the browser forward so the new item can be seen.
      ConsoleHelper.CreateSpectralLibrary(ConsoleEnvironment.SelectedDataItem as IParentItem);
      SelectDataBrowser();
    }

    /// <summary>
    /// Create view settings. 
    /// </summary>
    internal void InvokeCreateViewSettings()
    {
      ConsoleHelper.CreateViewSettings(ConsoleEnvironment.SelectedDataItem as IParentItem);
      SelectDataBrowser();
    }

    /// <summary>
    /// Moves focus back from the associated tab area to the grid. It returns false, without moving
    /// focus, when focus is elsewhere or the view is not Sequence.
    /// </summary>
    internal bool SelectPreviousPane()
    {
      if (View == ViewType.Sequence && m_TabControlSequenceAssociated.ContainsFocus)
      {
        m_SequenceEditorConsoleControl.GroupingGrid.TableControl.Focus();
        return true;
      }
      return false;
    }

    /// <summary>
    /// Moves focus forward from the grid to the control on the selected associated tab. It returns
    /// false when the grid does not contain focus.
    /// </summary>
    internal bool SelectNextPane()
    {
      if (View == ViewType.Sequence && m_SequenceEditorConsoleControl.ContainsFocus)
      {
        SelectLastPane();
        return true;
      }
      return false;
    }

    /// <summary>
    /// In Sequence view the grid's table is the first pane; in every other view the browser is.
    /// </summary>
    internal void SelectFirstPane()
    {
      // only has sequence pane
      if (View == ViewType.Sequence)
      {
        m_SequenceEditorConsoleControl.GroupingGrid.TableControl.Focus();
      }
      else
      {
        m_DataBrowser.Focus();
      }
    }

    /// <summary>
    /// Focus goes to the control on the selected tab. If the selected tab is none of the three
    /// known pages, nothing is focused.
    /// </summary>
    internal void SelectLastPane()
    {
      if (m_TabControlSequenceAssociated.SelectedTab == m_TabPageAssociatedItems)
      {
        m_DataBrowser.Focus();
      }
      else if (m_TabControlSequenceAssociated.SelectedTab == m_TabPageCustomVariables)
      {
        m_SequenceCustomVariables.Focus();
      }
      else if (m_TabControlSequenceAssociated.SelectedTab == m_TabPageCustomFormulas)
      {
        m_CustomFormulasList.Focus();
      }
    }
    #endregion

    #region Event Handlers

    /// <summary>
    /// A data item picked in the browser is turned into a console navigation to its Url; a null
    /// item is ignored.
    /// </summary>
    void OnAssociateDataItemSelected(object sender, DataEventArgs<IDataItem> e)
    {
      if (!IsDisposed && ConsoleEnvironment != null && e.Data != null)
        ConsoleEnvironment.NavigateToItem(e.Data.Url);
    }

    /// <summary>
    /// Fill column in sequence tree
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    private void OnFill(object sender, EventArgs e)
    {
      // Fill is sent only when the grid has at least one injection.
      if (m_SequenceEditorConsoleControl.InjectionList.Count > 0)
        m_SequenceEditorConsoleControl.Execute(SequenceEditorCommands.CommandId.FillColumn);
    }

    /// <summary>
    /// LRT: Filtering relation event.
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    void OnFiltering(object sender, EventArgs e)
    {
      IsFiltering = !IsFiltering;
    }

    /// <summary>
    /// Opens next grid text finder
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    void OnMenuItemFind(object sender, EventArgs e)
    {
      // The drop-down item always offers the direction opposite to the button. Choosing it swaps
      // text and image between the two, so the button now shows the chosen direction, and the
      // search then runs at once through OnFind.
      if (m_MenuItemFind.Text.Equals(Resources.FindPreviousText, StringComparison.CurrentCulture))
      {
        m_ButtonFind.Text = Resources.FindPreviousText;
        m_ButtonFind.Image = Resources.FindPrevious_16x16;

        m_MenuItemFind.Text = Resources.FindNextText;
        m_MenuItemFind.Image = Resources.FindNext_16x16;
      }
      else
      {
        m_ButtonFind.Text = Resources.FindNextText;
        m_ButtonFind.Image = Resources.FindNext_16x16;

        m_MenuItemFind.Text = Resources.FindPreviousText;
        m_MenuItemFind.Image = Resources.FindPrevious_16x16;
      }
      OnFind(m_ButtonFind, e);
    }

    /// <summary>
    /// Opens grid text finder
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    void OnFind(object sender, EventArgs e)
    {
      // The direction is read from the button's text: FindPreviousText searches backward, and any
      // other text searches forward.
      if (m_ButtonFind.Text.Equals(Resources.FindPreviousText, StringComparison.CurrentCulture))
        m_GridTextFinder.FindPrevious();
      else
        m_GridTextFinder.FindNext();
    }

    /// <summary>
    /// LRT: Grouping relation event
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    void OnGrouping(object sender, EventArgs e)
    {
      IsGrouping = !IsGrouping;
    }

    /// <summary>
    /// Insert the append rows in sequence tree
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    void OnInsert(object sender, EventArgs e)
    {
      // Inserting is refused with a warning while the sequence is queued in a maintenance window.
      if (m_SequenceEditorConsoleControl.IsSequenceQueuedInMaintenanceWindow())
      {
        MessageBox.Show(this, Resources.MWAddingInjectionsRestricted, Application.ProductName, MessageBoxButtons.OK, MessageBoxIcon.Warning);
        return;
      }

      // The sender is either the split button or one of its drop-down items, all of which are
      // ToolStripDropDownItem. OnLoad stored an int count in each Tag; for example the third
      // drop-down item carries 10 and the main button carries 1.
      ToolStripDropDownItem item = sender as ToolStripDropDownItem;

      m_SequenceEditorConsoleControl.OnInsertRows((int)item.Tag);
      // Gives focus back to the grid after the rows are added.
      m_SequenceEditorConsoleControl.GroupingGrid.Select();
    }

    void OnLoad(object sender, EventArgs e)
    {
      // The body runs only at run time, so the designer does not wire events or touch static
      // renderer state.
      if (!DesignMode)
      {
        var colors = Syncfusion.Windows.Forms.Office2007Colors.GetColorTable(Syncfusion.Windows.Forms.Office2007Theme.Default);
        m_LabelName.BackgroundColor = new BrushInfo(GradientStyle.Vertical, colors.GroupBarHeaderColorDark, colors.GroupBarHeaderColorLight);
        m_LabelHeaderBottomBorder.BackColor = colors.GroupBarBorderColor;
        m_LabelMessage.ForeColor = System.Drawing.Color.Black;
        m_LabelMessage.LinkColor = System.Drawing.Color.Blue;
        m_LabelMessage.ActiveLinkColor = System.Drawing.Color.Blue;
        m_LabelMessage.VisitedLinkColor = System.Drawing.Color.Blue;
        // The reload link shown by ShowException leads to RefreshView through
        // OnRefreshLinkClicked.
        m_LabelMessage.LinkClicked += OnRefreshLinkClicked;

        m_SequenceEditorSplitContainer.Panel1.BackgroundColor = new BrushInfo(Syncfusion.Windows.Forms.Office2007Colors.Default.GroupBarBorderColor);
        m_SequenceEditorSplitContainer.Panel2.BackgroundColor = new BrushInfo(Syncfusion.Windows.Forms.Office2007Colors.Default.GroupBarBorderColor);

        m_SequenceControlBar.BackColor = Syncfusion.Windows.Forms.Office2007Colors.Default.GroupBarBorderColor;

        //Set Associated browser header color
        m_TabControlSequenceAssociated.BackColor = Syncfusion.Windows.Forms.Office2007Colors.Default.GroupBarBorderColor;
        m_TabControlSequenceAssociated.TabPanelBackColor = Syncfusion.Windows.Forms.Office2007Colors.Default.GroupBarHeaderColorDark;

        //Syncfusion updated their library so that these set their own color according to
        //  office2007theme.  In order to use their coloring, you need to update office2007theme
        //  default colors.
        FieldInfo propInfo = typeof(TabRendererWhidbey).GetField("DEF_SELECTED_BORDER_COLOR", BindingFlags.NonPublic | BindingFlags.Static);
        if (propInfo != null)
        {
          propInfo.SetValue(null, Office2007Colors.Default.GroupBarBorderColor);
        }

        // connect transaction context to grouping grid to support pull-down of
        // ChangeColumnTarget from the column header
        m_SequenceEditorConsoleControl.ChangeCommandTarget = this;

        // Static event: it holds a reference to this view until Dispose removes the handler.
        UndoRedoHelper.UndoRedoCleared += OnUndoRedoCleared;

        // Tags and texts come from m_InsertCounts, as described at that field; the designer gives
        // no counts.
        m_SplitButtonInsert.Tag = m_InsertCounts[0];
        for (int i = 1; i < m_InsertCounts.Length; i++)
        {
          m_SplitButtonInsert.DropDown.Items[i - 1].Tag = m_InsertCounts[i];
          m_SplitButtonInsert.DropDown.Items[i - 1].Text = m_InsertCounts[i].ToString(CultureInfo.CurrentCulture);
        }

        // Only SequencePropertyChanged, among these grid events, is detached again in Dispose.
        m_SequenceEditorConsoleControl.SequencePropertyChanged += OnSequencePropertyChanged;
        m_SequenceEditorConsoleControl.UpdateControlsState += OnUpdateControlsState;
        m_SequenceEditorConsoleControl.SaveModifications += OnSave;

        m_DataBrowser.DataItemSelected += OnAssociateDataItemSelected;

        // filtering row is default hidden
        IsFiltering = false;

        IsGrouping = false;

        // initialize grid text finder
        m_GridTextFinder.Grid = m_SequenceEditorConsoleControl.GroupingGrid.TableControl;

        // show empty page until a sequence is activated.
        ShowMessage(Resources.NoDataItemText, string.Empty);
      }
    }

    void OnRefreshLinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
    {
      // RefreshView needs an environment, so clicks are ignored without one.
      if (ConsoleEnvironment != null)
        RefreshView();
    }

    void OnPrintInjectionList(object sender, EventArgs e)
    {
      PrintInjectionList();
    }

    void OnPrintReport(object sender, EventArgs e)
    {
      // The report print and the main Print button take the same path through
      // ConsoleHelper.PrintSequence, with the form as owner.
      ConsoleHelper.PrintSequence(m_SequenceEditorConsoleControl.Sequence, FindForm());
    }
    void OnOpenStudio(object sender, EventArgs e)
    {
      // With a cell available the selected injection is opened. Otherwise a frame is opened for
      // the whole sequence and activated if one was returned.
      if (m_SequenceEditorConsoleControl.EnableCell)
      {
        m_SequenceEditorConsoleControl.OpenSelectedInjection();
      }
      else
      {
        var frame = FrameManager.OpenFrame(m_SequenceEditorConsoleControl.Sequence);
        if (frame != null)
          frame.ActivateFrame();
      }
    }

    /// <summary>
    /// Raised by both the browser and the custom-variables control. It updates the tab title count,
    /// forces a rebuild of the formulas list, and re-sizes the splitter, which
    /// SetOptimalSplitterDistance skips once the splitter has moved.
    /// </summary>
    void OnOptimizeConsoleView(object sender, EventArgs e)
    {
      if (!IsDisposed)
      {
        UpdateCustomVariableTabText();
        m_CustomFormulasListInitialized = false;
        UpdateCustomFormulasList();
        // Reset the splitterposition to Optimal distance
        SetOptimalSplitterDistance();
      }
    }

    void OnPrint(object sender, EventArgs e)
    {
      ConsoleHelper.PrintSequence(m_SequenceEditorConsoleControl.Sequence, FindForm());
    }

    void OnSave(object sender, EventArgs e)
    {
      try
      {
        // Ends an active cell edit first, so the value still in the editor is part of what
        // DoSaveAll saves.
        if (m_SequenceEditorConsoleControl.GroupingGrid.TableControl.CurrentCell.HasCurrentCell &&
          m_SequenceEditorConsoleControl.GroupingGrid.TableControl.CurrentCell.IsEditing)
        {
          m_SequenceEditorConsoleControl.GroupingGrid.TableControl.CurrentCell.EndEdit();
        }
        TransactionContext.DoSaveAll(false, this);

        // Undo history is cleared only when the save left nothing modified. OnUndoRedoCleared then
        // sets the Save button back to Unmodified for this sequence.
        if (TransactionContext.AllModifiedDataItems.Count() == 0 && m_SequenceEditorConsoleControl.Sequence != null)
        {
          UndoRedoHelper.ClearUndoRedo(m_SequenceEditorConsoleControl.Sequence.Id);
        }
      }
      catch (MissingPrivilegeMultiException ex)
      {
        MissingPrivilegeExceptionHandler.ReportMissingPrivileges(ex);
      }
      catch (Exception ex)
      {
        ChromeleonExceptionHandler.ReportError(ex.GetMeaningfulDataException());
      }
    }

    /// <summary>
    /// Runs on every selection change in the environment, and first updates the header name. When
    /// the item is null or SelectDataItem fails, the context is dropped and the editors and browser
    /// are cleared. The empty-page message appears only for a null item; after a failed load, the
    /// page that SelectDataItem left in place stays.
    /// </summary>
    void OnSelectedDataItemChanged(object sender, EventArgs e)
    {
      if (IsDisposed)
        return;

      try
      {
        UpdateDataItemName(ConsoleEnvironment.SelectedDataItem);

        if (ConsoleEnvironment.SelectedDataItem == null ||
          !SelectDataItem(ConsoleEnvironment.SelectedDataItem))
        {
          TransactionContext = null;
          // The grid, bar and variables hold the sequence only in Sequence view, so they are
          // cleared only there.
          if (View == ViewType.Sequence)
          {
            m_SequenceControlBar.Sequence = null;
            m_SequenceEditorConsoleControl.Sequence = null;
            m_SequenceCustomVariables.Sequence = null;
          }
          m_DataBrowser.ParentItem = null;

          if (ConsoleEnvironment.SelectedDataItem == null)
          {
            ShowMessage(Resources.NoDataItemText, string.Empty);
          }
        }
        m_ButtonOpenPresentation.Enabled = m_SequenceEditorConsoleControl.Sequence != null;
        // Resetting the flag makes the next UpdateCustomFormulasList rebuild the list for the new
        // selection.
        m_CustomFormulasListInitialized = false;

        UpdateCustomFormulasList();
      }
      catch
      {
        
      }
    }

    void OnSequencePropertyChanged(object sender, EventArgs e)
    {
      if (IsDisposed)
        return;

      // Insert and Fill follow read-only. Custom columns are also blocked while the sequence
      // contains locked injections.
      m_SplitButtonInsert.Enabled = !m_SequenceEditorConsoleControl.ReadOnly;
      m_ButtonFill.Enabled = !m_SequenceEditorConsoleControl.ReadOnly;
      m_CustomColumnDropDownButton.Enabled = !m_SequenceEditorConsoleControl.ReadOnly && !m_SequenceEditorConsoleControl.ContainsLockedInjections;

      UpdateToggleInjectionLock();
    }

    void OnSplitterMoved(object sender, Syncfusion.Windows.Forms.Tools.Events.SplitterMoveEventArgs e)
    {
      // Only the first SplitterMoved event changes the flag; see m_SplitterManuallyMoved.
      if (!m_SplitterManuallyMoved)
        m_SplitterManuallyMoved = true;
    }

    void OnTransactionContextSaveableStateUpdated(object sender, SaveableStateUpdatedEventArgs e)
    {
      // Keeps the Save button in step with the context's saveable state as it changes.
      SaveButtonState = e.NewState.State;
    }

    void OnTransactionContextModifiedDataItemListChanged(object sender, DataItemListEventArgs e)
    {
      // Only additions matter. The first ICustomFormulaSource among the added items triggers one
      // rebuild, and the loop then stops.
      if (e.ModificationType == DataItemListModificationType.Added)
      {
        //refresh the custom math function drop down if required
        foreach (IDataItem item in e.DataItems)
        {
          if (item is ICustomFormulaSource)
          {
            // This will invalidate the currently open info dialog which needs to know the new item to indicate the selected state. 
            // Therefore the list is cleared so it will be reinitialized when the dialog is opened the next time.
            m_CustomFormulasListInitialized = false;
            UpdateCustomFormulasList();
            break;
          }
        }
      }
    }


    void OnUndoRedoCleared(object sender, DataEventArgs<Guid> e)
    {
      // Only a clear for the sequence currently in the grid resets Save; clears for other sequence
      // ids are ignored.
      if (m_SequenceEditorConsoleControl.Sequence != null && m_SequenceEditorConsoleControl.Sequence.Id == e.Data)
        SaveButtonState = ModificationState.Unmodified;
    }

    void OnUpdateControlsState(object sender, EventArgs e)
    {
      if (IsDisposed)
        return;

      ISequence sequence = SelectedSequence;
      // Insert and Fill need a selected sequence and the grid's own enable flags.
      m_SplitButtonInsert.Enabled = sequence != null && m_SequenceEditorConsoleControl.EnableInsert;
      m_ButtonFill.Enabled = sequence != null && m_SequenceEditorConsoleControl.EnableFillColumn;

      // Keeps the grouping button's check in line with the grid's drop area, which can change
      // outside IsGrouping.
      m_ButtonGrouping.Checked = m_SequenceEditorConsoleControl.GroupingGrid.ShowGroupDropArea;

      UpdateToggleInjectionLock();

      // Update SaveButtonState in case the save button state does not reflect result of OnUndo or OnRedo
      if (m_TransactionContext != null)
        SaveButtonState = m_TransactionContext.SaveableState.State;
    }

    /// <summary>
    /// Up one level (like windows explorer)
    /// </summary>
    void OnUpOneLevelClick(object sender, EventArgs e)
    {
      // Ignored when there is no environment or nothing is selected.
      if (ConsoleEnvironment == null || ConsoleEnvironment.SelectedDataItem == null)
        return;

      Uri uri = ConsoleHelper.GetOriginalUri(ConsoleEnvironment.SelectedDataItem);
      if (uri != null)
      {
        // Navigates to the parent of the item's original URI. Nothing happens when no URI or no
        // parent is returned.
        Uri parent = uri.ParentUri();
        if (parent != null)
          ConsoleEnvironment.NavigateToItem(parent);
      }
    }

    void OnApplicationIdle(object sender, EventArgs e)
    {
      try
      {
        // While the console is still loading, the handler stays attached and tries again on the
        // next idle. Once loading ends it detaches itself before loading, so the load runs once.
        // Any exception is swallowed.
        if (ConsoleEnvironment != null && !ConsoleEnvironment.IsConsoleLoading)//if console not loaded, does not load associated items yet.
        {
          Application.Idle -= OnApplicationIdle;
          ShowAssociatedItems();
        }
      }
      catch
      {
        
      }
    }

    protected override void OnVisibleChanged(EventArgs e)
    {
      base.OnVisibleChanged(e);

      // WO 13764338: Current cell is editing but the Frame is not visible
      if (!Visible && !IsDisposed && m_SequenceEditorConsoleControl.GroupingGrid.TableControl.CurrentCell.IsEditing)
      {
        m_SequenceEditorConsoleControl.GroupingGrid.TableControl.CurrentCell.CancelEdit();
      }
    }

    void OnToggleInjectionLock(object sender, System.EventArgs e)
    {
      m_CustomColumnDropDownButton.Enabled = true;
      // The button's text shows which action it currently offers: text equal to the unlock menu
      // item's text means unlock, and any other text means lock. The custom-column button is
      // enabled first and disabled again only after locking, in line with the rule in
      // OnSequencePropertyChanged that locked injections block custom columns.
      if (m_SplitButtonToggleInjectionLock.Text == m_MenuItemUnlockInjections.Text)
        OnUnlockInjections(sender, e);
      else
      {
        m_SequenceEditorConsoleControl.LockSelectedInjections();
        m_CustomColumnDropDownButton.Enabled = false;
      }
    }

    void OnUnlockInjections(object sender, System.EventArgs e)
    {
      m_SequenceEditorConsoleControl.UnlockSelectedInjections();
    }

    void OnTabPageCustomFormulasVisibleChanged(object sender, EventArgs e)
    {
      // The list is built lazily when the formulas tab page becomes visible (see
      // UpdateCustomFormulasList).
      UpdateCustomFormulasList();
    }

    void OnInsertReportColumn(object sender, System.EventArgs e)
    {
      m_SequenceEditorConsoleControl.ShowReportColumnWizard();
    }

    void OnEditCustomColumn(object sender, System.EventArgs e)
    {
      m_SequenceEditorConsoleControl.EditCustomColumn();
    }

    void OnDeleteCustomColumn(object sender, System.EventArgs e)
    {
      m_SequenceEditorConsoleControl.DeleteCustomColumn();
    }

    void OnCustomColumnDropDownClosed(object sender, System.EventArgs e)
    {
      // Closing the menu clears the column selection that opening it made.
      m_SequenceEditorConsoleControl.ReportVariableManager.UnselectAllColumn();
    }

    void OnCustomColumnDropDownOpened(object sender, System.EventArgs e)
    {
      m_SequenceEditorConsoleControl.ReportVariableManager.SelectCurrentColumn();
    }

    void OnCustomColumnDropDownOpening(object sender, System.EventArgs e)
    {
      // Edit and Delete are updated through the variable manager with a restriction flag that is
      // true when the grid is read-only, holds locked injections, or the sequence is running.
      m_SequenceEditorConsoleControl.ReportVariableManager.UpdateCustomColumnControls(
        new List<ToolStripItem>() { m_CustomColumnEditMenuItem, m_CustomColumnDeleteMenuItem }, m_SequenceEditorConsoleControl.ReadOnly ||
        m_SequenceEditorConsoleControl.ContainsLockedInjections || m_SequenceEditorConsoleControl.IsSequenceRunning);

      // A report column may still be inserted while the sequence runs; a custom column may not.
      m_ReportColumnInsertMenuItem.Enabled = !m_SequenceEditorConsoleControl.ReadOnly && !m_SequenceEditorConsoleControl.ContainsLockedInjections;
      m_CustomColumnInsertMenuItem.Enabled = !m_SequenceEditorConsoleControl.ReadOnly && !m_SequenceEditorConsoleControl.ContainsLockedInjections &&
        !m_SequenceEditorConsoleControl.IsSequenceRunning;
    }

    void OnInsertCustomInjectionColumn(object sender, System.EventArgs e)
    {
      m_SequenceEditorConsoleControl.ShowCustomVariablesWizard(Mivotor.Chromeleon.CustomVariableManager.CustomFieldContext.Injection, CustomFieldContext.Injection);
    }
    #endregion

    #region Items control

    /// <summary>
    /// Cause data navigator to start specified feature.
    /// </summary>
    /// <param name="feature">Feature to start.</param>
    void InvokeDataNavigatorFeature(ConsoleFeatures feature)
    {
      // Does nothing without an environment.
      if (ConsoleEnvironment != null)
        ConsoleHelper.InvokeObjectFeature(ConsoleEnvironment, ConsoleObjectId.DataNavigator, feature);
    }

    void PrintInjectionList()
    {
      m_SequenceEditorConsoleControl.Print(false);
    }

    void SetOptimalSplitterDistance()
    {
      // Runs only in Sequence view, while the splitter has not moved and the form is not
      // minimized.
      if (!IsDisposed && !m_SplitterManuallyMoved && View == ViewType.Sequence &&
          FindForm().WindowState != FormWindowState.Minimized)
      {
        // The lower pane must fit the taller of the browser at 6 rows and the custom variables at
        // 10 rows, plus room for two horizontal scroll bars.
        int requiredHeightForAssociatedItems = Math.Max(m_DataBrowser.GetOptimalHeight(m_MinimumDataBrowserRows), m_SequenceCustomVariables.GetOptimalHeight(m_MinimumCustomVariablesRows))
          + 2 * SystemInformation.HorizontalScrollBarHeight; // Add some space for scroll bars to avoid them

        // Example: container height 600, browser 150, variables 200, scroll bar height 17. The
        // required height is max(150, 200) + 2 × 17 = 234, so the splitter goes to 366 and the
        // lower panes get 234 pixels.
        int optimalDistance = m_SequenceEditorSplitContainer.Height - requiredHeightForAssociatedItems;

        if (m_SequenceEditorSplitContainer.SplitterDistance != optimalDistance)
          m_SequenceEditorSplitContainer.SplitterDistance = optimalDistance;

      }
    }

    void SelectDataBrowser()
    {
      // If visible normally, select the browser page; if not visible normally, set the focus
      if (m_TabControlSequenceAssociated.Visible && m_TabControlSequenceAssociated.SelectedTab != m_TabPageAssociatedItems)
        m_TabControlSequenceAssociated.SelectedTab = m_TabPageAssociatedItems;
      m_DataBrowser.Focus();
    }

    void UpdateCustomVariableTabText()
    {
      // The count is 0 when no sequence is loaded, so the title still gets a number.
      int customFieldCount = m_SequenceCustomVariables.Sequence != null ? m_SequenceCustomVariables.Sequence.CustomFields.Count : 0;
      m_TabPageCustomVariables.Text = string.Format(CultureInfo.CurrentCulture, Resources.SequenceCustomVariablesCountFormat, customFieldCount);
    }
    #endregion

    #region Private Methods

    void AddDataBrowser(Control container)
    {
      // Adding and removing are both guarded, so repeated View changes never add the browser twice
      // or remove it from the wrong container.
      if (!container.Controls.Contains(m_DataBrowser))
        container.Controls.Add(m_DataBrowser);
    }

    void RemoveDataBrowser(Control container)
    {
      if (container.Controls.Contains(m_DataBrowser))
        container.Controls.Remove(m_DataBrowser);
    }

    /// <summary>
    /// Show associated items belonging to sequence
    /// </summary>
    void ShowAssociatedItems()
    {
      // Does nothing unless the view shows a sequence.
      if (!IsDisposed && View == ViewType.Sequence && m_SequenceEditorConsoleControl.Sequence != null)
      {
        // If console environment is still loading, or not yet loaded, don't attempt to load "Associated Items" because methods underneath this call may not work properly.
        // In such a case an "Idle" event handler is hooked which will try to reload "Associated Items" when everything is back to normal.
        if (ConsoleEnvironment != null && ConsoleEnvironment.IsConsoleLoading)
        {
          // Removing before adding keeps exactly one Idle subscription however often this is
          // called while loading.
          Application.Idle -= OnApplicationIdle;//to make sure that it is hooked only once.
          Application.Idle += OnApplicationIdle;
          return;
        }

        // The browser and the custom-variables control get the grid's sequence only here, after
        // the console has finished loading.
        m_DataBrowser.ParentItem = m_SequenceEditorConsoleControl.Sequence;
        m_SequenceCustomVariables.Sequence = m_SequenceEditorConsoleControl.Sequence;
        //Make /clear up to date.
        UpdateCustomVariableTabText();

        // Index 0 is the associated-items page.
        m_TabControlSequenceAssociated.SelectedIndex = 0; // Select Associated Item Tab

        // Set splitter distance again because the chart legend can modify the size of the browser page.
        if (!m_SplitterManuallyMoved)
          SetOptimalSplitterDistance();
      }
    }

    void UpdateToggleInjectionLock()
    {
      // The state is 0 (None) when no sequence is selected, which hides the button. It is treated
      // as flags: exactly Locked offers Unlock with no drop-down. Any other non-None state offers
      // Lock, and its drop-down, which holds Unlock, keeps the width saved in the constructor only
      // when the state also has the Locked bit. Text, image and width are written only when the
      // text changes.
      SequenceEditorViewControl.InjectionLockStates state = SelectedSequence != null ? m_SequenceEditorConsoleControl.SelectedInjectionLockStates : 0;
      if (state != SequenceEditorViewControl.InjectionLockStates.None)
      {
        m_SplitButtonToggleInjectionLock.Visible = true;
        if (state == SequenceEditorViewControl.InjectionLockStates.Locked)
        {
          if (m_SplitButtonToggleInjectionLock.Text != m_MenuItemUnlockInjections.Text)
          {
            m_SplitButtonToggleInjectionLock.Text = m_MenuItemUnlockInjections.Text;
            m_SplitButtonToggleInjectionLock.Image = m_MenuItemUnlockInjections.Image;
            m_SplitButtonToggleInjectionLock.DropDownButtonWidth = 0;
          }
        }
        else
        {
          if (m_SplitButtonToggleInjectionLock.Text != Resources.LockText)
          {
            m_SplitButtonToggleInjectionLock.Text = Resources.LockText;
            m_SplitButtonToggleInjectionLock.Image = Resources.Locked_16x16;
            m_SplitButtonToggleInjectionLock.DropDownButtonWidth = (state & SequenceEditorViewControl.InjectionLockStates.Locked) == SequenceEditorViewControl.InjectionLockStates.Locked ?
              m_ToggleInjectionLockDropDownButtonWidth : 0;
          }
        }
        // In a read-only grid the button stays visible but disabled.
        m_SplitButtonToggleInjectionLock.Enabled = !m_SequenceEditorConsoleControl.ReadOnly;
      }
      else
        m_SplitButtonToggleInjectionLock.Visible = false;
    }

    /// <summary>
    /// Selects data item.
    /// </summary>
    /// <param name="dataItem">Data item.</param>
    /// <returns>
    /// True if data item successfully loaded.
    /// </returns>
    bool SelectDataItem(IDataItem dataItem)
    {
      try
      {
        if (m_LabelMessage.Visible)
        {
          // A message page left from an earlier selection is hidden and emptied before loading.
          m_LabelMessage.Hide();
          m_LabelMessage.Text = string.Empty;
        }
        // Removes the audit-trail notice of the previous sequence before a new one is loaded.
        ClearAuditTrailNotification();
        // Injection query items, items without a data source, and items whose source is not
        // accessible skip loading and fall through to return false.
        if (dataItem != null && !(dataItem is IInjectionQueryDataItem) && dataItem.DataSource != null && dataItem.DataSource.IsAccessible())
        {
          AccessCheck.CheckAccess(dataItem);

          // The context is attached before the sequence is set, so Save reflects the new item's
          // state during the load.
          TransactionContext = DataTransactionContext.GetTxContext(dataItem);

          var sequence = dataItem as ISequence;
          if (sequence != null)
          {
            // View is set before the sequence, so the browser is already in the tab page when
            // ShowAssociatedItems fills it.
            View = ViewType.Sequence;

            // Set the sequence 
            m_SequenceEditorConsoleControl.Sequence = sequence;

            // Load errors come back through SequenceException instead of being thrown. An abort
            // exception returns false without showing an error page.
            if (m_SequenceEditorConsoleControl.SequenceException != null)
            {
              if (!(m_SequenceEditorConsoleControl.SequenceException is SequenceEditorViewControl.SequenceEditorAbortException))
                ShowException(m_SequenceEditorConsoleControl.SequenceException);
              return false;
            }

            // Sequences from a Standard data source get the audit-trail task, the control bar, the
            // Insert and Fill buttons, and the context's real save state. Other sources hide these
            // and set Save to Unmodified, which disables it.
            if (sequence.DataSource.Type == Mivotor.Chromeleon.Data.Configuration.DataSourceType.Standard)
            {
              AddInjectionTask(sequence);
              m_SequenceControlBar.Visible = true;
              m_SequenceControlBar.Sequence = sequence;

              m_SplitButtonInsert.Visible = true;
              m_ButtonFill.Visible = true; // only for standard mode
              SaveButtonState = TransactionContext.SaveableState.State;
            }
            else
            {
              m_SequenceControlBar.Visible = false;
              m_SequenceControlBar.Sequence = null;
              m_SplitButtonInsert.Visible = false;
              m_ButtonFill.Visible = false;
              SaveButtonState = ModificationState.Unmodified;
            }


            m_SplitButtonInsert.Enabled = !m_SequenceEditorConsoleControl.ReadOnly;
            m_ButtonFill.Enabled = !m_SequenceEditorConsoleControl.ReadOnly;
            m_CustomColumnDropDownButton.Enabled = !m_SequenceEditorConsoleControl.ReadOnly && !m_SequenceEditorConsoleControl.ContainsLockedInjections;

            IsFiltering = false;

            // Cleared first and filled again by ShowAssociatedItems. While the console is loading
            // they stay empty until the idle retry.
            m_DataBrowser.ParentItem = null;
            m_SequenceCustomVariables.Sequence = null;

            ShowAssociatedItems();
          }
          else
          {
            // register Browsing Sequence menu only in DataObject view
            m_DataBrowser.ParentItem = dataItem as IParentItem;
            View = ViewType.DataObjects;
            m_SequenceControlBar.Sequence = null;
            m_SequenceEditorConsoleControl.Sequence = null;
            m_SequenceCustomVariables.Sequence = null;
          }
          return true;
        }
      }
      catch (Exception ex)
      {
        // On any exception every editor is cleared, the error is reported, and an error page with
        // a reload link is shown; the method returns false.
        m_SequenceControlBar.Sequence = null;
        m_SequenceEditorConsoleControl.Sequence = null;
        m_DataBrowser.ParentItem = null;
        m_SequenceCustomVariables.Sequence = null;
        ChromeleonExceptionHandler.ReportError(ex);
        ShowException(ex);
      }

      

      return false;
    }

    private void AuditTrailsLoaded(InjectionTask task, InjectionTaskResult result)
    {
      // Runs when the injection task completes. A message is added only when GetAuditTrailsTask
      // found an entry, and its id is kept so ClearAuditTrailNotification can remove it.
      if (!string.IsNullOrEmpty(m_ManualMovedMessage))
      {
        m_ManualMovedMessageId = MessageBarController.AddMessage(m_ManualMovedMessage, MessageImportance.Normal);
      }
    }

    private void ClearAuditTrailNotification()
    {
      // The message is removed only if the bar still holds it; the id is then reset to Guid.Empty.
      if (m_ManualMovedMessageId != Guid.Empty && this.MessageBarController.ContainsMessage(m_ManualMovedMessageId))
      {
        this.MessageBarController.ClearMessage(m_ManualMovedMessageId);
        m_ManualMovedMessageId = Guid.Empty;
      }
    }

    private void AddInjectionTask(ISequence sequence)
    {
      var injections = sequence.Injections;
      // The task is queued for the first injection's Url only; a sequence without injections gets
      // no audit-trail check.
      var firstInjection = injections.FirstOrDefault();
      if (firstInjection != null)
      {
        InjectionTaskMaster.Instance.AddInjectionTask(firstInjection.Url, null, null, (injection, task) => GetAuditTrailsTask(injection, task), TaskSubscriber);
      }
    }

    private InjectionTaskResult GetAuditTrailsTask(IInjection injection, InjectionTask task)
    {
      // Reverse followed by FirstOrDefault picks the last entry, in ItemAuditTrail order, whose
      // description contains the AutomaticUploadFailed text. The task reports success whether or
      // not an entry matched.
      var modificationEntry = injection.Sequence.ItemAuditTrail.Reverse().FirstOrDefault(x => x.Description.Contains(Resources.AutomaticUploadFailed));
      m_ManualMovedMessage = modificationEntry != null ? modificationEntry.Description : string.Empty;
      return InjectionTaskResult.Succeeded;
    }

    void ShowException(Exception exception)
    {
      string linkText = Resources.ReloadLinkText;
      // The reload text is placed inside the formatted message and passed on as the link text.
      string message = string.Format(CultureInfo.CurrentCulture, Resources.LoadingErrorFormatText, exception.Message, linkText);
      ShowMessage(message, linkText);
    }

    void ShowMessage(string message, string linkText)
    {
      m_LabelMessage.Text = message;
      m_LabelMessage.Links.Clear();
      if (!string.IsNullOrEmpty(linkText))
      {
        // The link covers the last occurrence of the link text. For example, in "Load failed:
        // timeout. Reload" with link text "Reload", the link starts at index 22 and spans 6
        // characters, so an earlier match inside the exception text is not linked. An empty link
        // text adds no link.
        int linkTextPosition = m_LabelMessage.Text.LastIndexOf(linkText);
        if (linkTextPosition >= 0)
          m_LabelMessage.Links.Add(m_LabelMessage.Text.LastIndexOf(linkText), linkText.Length);

      }
      m_LabelMessage.Show();
      // Every message page, including the empty-selection page, switches the view to Message.
      View = ViewType.Message;
    }

    void UpdateDataItemName(IDataItem dataItem)
    {
      if (dataItem != null)
      {
        // The recycle bin shows its fixed display name instead of the item name; a null item
        // empties the header.
        m_LabelName.Text = RecycleBin.IsRecycleBin(dataItem) ? RecycleBin.DisplayName : dataItem.Name;
      }
      else
      {
        m_LabelName.Text = string.Empty;
      }
    }

    private void UpdateCustomFormulasList()
    {
      // The list is built only while visible and only once per reset of the flag. A selection that
      // is not an ICustomFormulaSource leaves the flag false, so the list is tried again next
      // time.
      if (m_CustomFormulasList.Visible)
      {
        if (!m_CustomFormulasListInitialized)
        {
          ICustomFormulaSource source = SelectedSequence as ICustomFormulaSource;
          if (null != source)
          {
            IReportObject context = m_SequenceEditorConsoleControl.CreateReportContext();
            m_CustomFormulasList.InitializeList(new List<ICustomFormulaSource>() { source }, source, context);
            m_CustomFormulasListInitialized = true;
          }
        }
      }
    }
    #endregion

    #region Dispose

    protected override void Dispose(bool disposing)
    {
      if (disposing)
      {
        // Application.Idle and UndoRedoCleared are static events that hold this view until they
        // are removed here.
        Application.Idle -= OnApplicationIdle;

        UndoRedoHelper.UndoRedoCleared -= OnUndoRedoCleared;

        // Setting these properties to null detaches their handlers from the context and the
        // environment.
        TransactionContext = null;
        ConsoleEnvironment = null;

        if (m_SequenceEditorConsoleControl != null)
        {
          m_SequenceEditorConsoleControl.SequencePropertyChanged -= OnSequencePropertyChanged;
        }

        if (components != null)
          components.Dispose();
      }

      base.Dispose(disposing);
    }
    #endregion

    #region Designer
    SequenceEditorViewControl m_SequenceEditorConsoleControl;
    SplitContainerAdv m_SequenceEditorSplitContainer;
    /// <summary>
    /// A single browser instance that the View setter moves between m_TabPageAssociatedItems and
    /// m_PanelBrowser.
    /// </summary>
    DataBrowser m_DataBrowser;
    ToolStripEx m_SequenceEditorToolStrip;
    ToolStripButton m_ButtonFill;
    ToolStripButton m_ButtonGrouping;
    ToolStripButton m_ButtonFiltering;
    ToolStripButton m_ButtonOpenPresentation;
    SequenceControlBar m_SequenceControlBar;
    ToolStripSplitButton m_SplitButtonInsert;
    /// <summary>
    /// Drop-down items of the insert split button; OnLoad overwrites their Tag and Text from
    /// m_InsertCounts.
    /// </summary>
    ToolStripMenuItem textToolStripMenuItem;
    ToolStripMenuItem toolStripMenuItem1;
    ToolStripMenuItem toolStripMenuItem2;
    /// <summary>
    /// Its text decides the search direction in OnFind, and OnMenuItemFind swaps it with
    /// m_MenuItemFind.
    /// </summary>
    ToolStripSplitButton m_ButtonFind;
    ToolStripMenuItem m_MenuItemFind;
    ToolStripButton m_ButtonUpOneLevel;
    ToolStripSplitButton m_SplitButtonSave;
    TabControlAdv m_TabControlSequenceAssociated;
    TabPageAdv m_TabPageAssociatedItems;
    TabPageAdv m_TabPageCustomVariables;
    SequenceCustomVariablesControl m_SequenceCustomVariables;
    ToolStripSplitButton m_ButtonPrint;
    ToolStripMenuItem m_MenuItemPrintReport;
    ToolStripMenuItem m_MenuItemPrintInjectionList;
    ToolStripGridTextFinder m_GridTextFinder;
    MessageBar m_MessageBar;
    IContainer components;
    /// <summary>
    /// Its text is compared with m_MenuItemUnlockInjections.Text to decide between locking and
    /// unlocking.
    /// </summary>
    ToolStripSplitButton m_SplitButtonToggleInjectionLock;
    ToolStripMenuItem m_MenuItemUnlockInjections;
    ToolStripSeparator toolStripSeparator2;
    ToolStripSeparator toolStripSeparator5;
    ToolStripDropDownButton m_CustomColumnDropDownButton;
    ToolStripMenuItem m_ReportColumnInsertMenuItem;
    ToolStripMenuItem m_CustomColumnEditMenuItem;
    ToolStripMenuItem m_CustomColumnDeleteMenuItem;
    ToolStripMenuItem m_CustomColumnInsertMenuItem;
    ToolStripSeparator toolStripSeparator7;
    ToolStripSeparator toolStripSeparator4;
    ToolStripSeparator toolStripSeparator3;
    ToolStripSeparator toolStripSeparator1;
    /// <summary>
    /// Message page text; ShowMessage sets the text and the link range.
    /// </summary>
    LinkLabel m_LabelMessage;
    Label m_LabelHeaderBottomBorder;
    GradientLabel m_LabelName;
    Panel m_PanelBrowser;
    TabPageAdv m_TabPageCustomFormulas;
    private CustomFormulasList m_CustomFormulasList;
    
    /// <summary>
    /// Builds the control tree. The split container's upper panel holds the grid, toolbar, message
    /// bar and control bar, and its lower panel holds the associated tab control. The browser
    /// starts inside the associated-items tab page. The top-level panel holds the message label and
    /// the name header. The same OnInsert handler serves the insert split button and its three
    /// drop-down items, whose counts are assigned later in OnLoad. The initial splitter distance of
    /// 399 is replaced by SetOptimalSplitterDistance once a sequence is shown.
    /// </summary>
    void InitializeComponent()
    {
      System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(SequenceEditorConsoleView));
      this.m_SequenceEditorSplitContainer = new SplitContainerAdv();
      this.m_SequenceEditorConsoleControl = new SequenceEditorViewControl();
      this.m_SequenceEditorToolStrip = new ToolStripEx();
      this.m_SplitButtonSave = new System.Windows.Forms.ToolStripSplitButton();
      this.m_ButtonOpenPresentation = new System.Windows.Forms.ToolStripButton();
      this.m_ButtonPrint = new System.Windows.Forms.ToolStripSplitButton();
      this.m_MenuItemPrintReport = new System.Windows.Forms.ToolStripMenuItem();
      this.m_MenuItemPrintInjectionList = new System.Windows.Forms.ToolStripMenuItem();
      this.m_ButtonUpOneLevel = new System.Windows.Forms.ToolStripButton();
      this.toolStripSeparator3 = new System.Windows.Forms.ToolStripSeparator();
      this.m_SplitButtonInsert = new System.Windows.Forms.ToolStripSplitButton();
      this.textToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
      this.toolStripMenuItem1 = new System.Windows.Forms.ToolStripMenuItem();
      this.toolStripMenuItem2 = new System.Windows.Forms.ToolStripMenuItem();
      this.m_ButtonFill = new System.Windows.Forms.ToolStripButton();
      this.m_SplitButtonToggleInjectionLock = new System.Windows.Forms.ToolStripSplitButton();
      this.m_MenuItemUnlockInjections = new System.Windows.Forms.ToolStripMenuItem();
      this.toolStripSeparator4 = new System.Windows.Forms.ToolStripSeparator();
      this.m_ButtonFiltering = new System.Windows.Forms.ToolStripButton();
      this.m_ButtonGrouping = new System.Windows.Forms.ToolStripButton();
      this.toolStripSeparator2 = new System.Windows.Forms.ToolStripSeparator();
      this.m_CustomColumnDropDownButton = new System.Windows.Forms.ToolStripDropDownButton();
      this.m_ReportColumnInsertMenuItem = new System.Windows.Forms.ToolStripMenuItem();
      this.m_CustomColumnInsertMenuItem = new System.Windows.Forms.ToolStripMenuItem();
      this.toolStripSeparator7 = new System.Windows.Forms.ToolStripSeparator();
      this.m_CustomColumnEditMenuItem = new System.Windows.Forms.ToolStripMenuItem();
      this.m_CustomColumnDeleteMenuItem = new System.Windows.Forms.ToolStripMenuItem();
      this.toolStripSeparator5 = new System.Windows.Forms.ToolStripSeparator();
      this.m_GridTextFinder = new Mivotor.Common.Controls.ToolStripGridTextFinder();
      this.m_ButtonFind = new System.Windows.Forms.ToolStripSplitButton();
      this.m_MenuItemFind = new System.Windows.Forms.ToolStripMenuItem();
      this.toolStripSeparator1 = new System.Windows.Forms.ToolStripSeparator();
      this.m_MessageBar = new Mivotor.Common.Controls.MessageBar();
      this.m_SequenceControlBar = new Mivotor.Chromeleon.SequenceEditorControl.SequenceControlBar();
      this.m_TabControlSequenceAssociated = new Syncfusion.Windows.Forms.Tools.TabControlAdv();
      this.m_TabPageAssociatedItems = new Syncfusion.Windows.Forms.Tools.TabPageAdv();
      this.m_DataBrowser = new Mivotor.Chromeleon.SequenceEditorControl.DataBrowser();
      this.m_TabPageCustomVariables = new Syncfusion.Windows.Forms.Tools.TabPageAdv();
      this.m_SequenceCustomVariables = new Mivotor.Chromeleon.SequenceEditorControl.SequenceCustomVariablesControl();
      this.m_TabPageCustomFormulas = new Syncfusion.Windows.Forms.Tools.TabPageAdv();
      this.m_CustomFormulasList = new CustomFormulasList();
      this.m_LabelMessage = new System.Windows.Forms.LinkLabel();
      this.m_LabelHeaderBottomBorder = new System.Windows.Forms.Label();
      this.m_LabelName = new Syncfusion.Windows.Forms.Tools.GradientLabel();
      this.m_PanelBrowser = new System.Windows.Forms.Panel();
      ((System.ComponentModel.ISupportInitialize)(this.m_SequenceEditorSplitContainer)).BeginInit();
      this.m_SequenceEditorSplitContainer.Panel1.SuspendLayout();
      this.m_SequenceEditorSplitContainer.Panel2.SuspendLayout();
      this.m_SequenceEditorSplitContainer.SuspendLayout();
      this.m_SequenceEditorToolStrip.SuspendLayout();
      ((System.ComponentModel.ISupportInitialize)(this.m_TabControlSequenceAssociated)).BeginInit();
      this.m_TabControlSequenceAssociated.SuspendLayout();
      this.m_TabPageAssociatedItems.SuspendLayout();
      this.m_TabPageCustomVariables.SuspendLayout();
      this.m_TabPageCustomFormulas.SuspendLayout();
      this.m_PanelBrowser.SuspendLayout();
      this.SuspendLayout();
      resources.ApplyResources(this.m_SequenceEditorSplitContainer, "m_SequenceEditorSplitContainer");
      this.m_SequenceEditorSplitContainer.BackgroundColor = new Syncfusion.Drawing.BrushInfo(Syncfusion.Drawing.GradientStyle.Horizontal, System.Drawing.Color.FromArgb(((int)(((byte)(232)))), ((int)(((byte)(235)))), ((int)(((byte)(240))))), System.Drawing.Color.FromArgb(((int)(((byte)(207)))), ((int)(((byte)(211)))), ((int)(((byte)(221))))));
      this.m_SequenceEditorSplitContainer.HotBackgroundColor = new Syncfusion.Drawing.BrushInfo(Syncfusion.Drawing.GradientStyle.Horizontal, System.Drawing.Color.FromArgb(((int)(((byte)(255)))), ((int)(((byte)(240)))), ((int)(((byte)(171))))), System.Drawing.Color.FromArgb(((int)(((byte)(255)))), ((int)(((byte)(223)))), ((int)(((byte)(103))))));
      this.m_SequenceEditorSplitContainer.HotExpandLine = System.Drawing.Color.FromArgb(((int)(((byte)(101)))), ((int)(((byte)(107)))), ((int)(((byte)(207))))); // Office 2000
      this.m_SequenceEditorSplitContainer.Name = "m_SequenceEditorSplitContainer";
      this.m_SequenceEditorSplitContainer.Orientation = System.Windows.Forms.Orientation.Vertical;
      // 
      // m_SequenceEditorSplitContainer.Panel1
      // 
      this.m_SequenceEditorSplitContainer.Panel1.BackgroundColor = new Syncfusion.Drawing.BrushInfo(Syncfusion.Drawing.GradientStyle.Vertical, System.Drawing.Color.FromArgb(((int)(((byte)(190)))), ((int)(((byte)(194)))), ((int)(((byte)(203))))), System.Drawing.Color.FromArgb(((int)(((byte)(223)))), ((int)(((byte)(227)))), ((int)(((byte)(231))))));
      this.m_SequenceEditorSplitContainer.Panel1.Controls.Add(this.m_SequenceEditorConsoleControl);
      this.m_SequenceEditorSplitContainer.Panel1.Controls.Add(this.m_SequenceEditorToolStrip);
      this.m_SequenceEditorSplitContainer.Panel1.Controls.Add(this.m_MessageBar);
      this.m_SequenceEditorSplitContainer.Panel1.Controls.Add(this.m_SequenceControlBar);
      // 
      // m_SequenceEditorSplitContainer.Panel2
      // 
      this.m_SequenceEditorSplitContainer.Panel2.BackgroundColor = new Syncfusion.Drawing.BrushInfo(Syncfusion.Drawing.GradientStyle.Vertical, System.Drawing.Color.FromArgb(((int)(((byte)(190)))), ((int)(((byte)(194)))), ((int)(((byte)(203))))), System.Drawing.Color.FromArgb(((int)(((byte)(223)))), ((int)(((byte)(227)))), ((int)(((byte)(231))))));
      this.m_SequenceEditorSplitContainer.Panel2.Controls.Add(this.m_TabControlSequenceAssociated);
      this.m_SequenceEditorSplitContainer.SplitterDistance = 399;
      this.m_SequenceEditorSplitContainer.SplitterWidth = 5;
      this.m_SequenceEditorSplitContainer.Style = Syncfusion.Windows.Forms.Tools.Enums.Style.Office2000;
      this.m_SequenceEditorSplitContainer.TabStop = false;
      this.m_SequenceEditorSplitContainer.SplitterMoved += new Syncfusion.Windows.Forms.Tools.Events.SplitterMoveEventHandler(this.OnSplitterMoved);
      // 
      // m_SequenceEditorConsoleControl
      // 
      this.m_SequenceEditorConsoleControl.CausesValidation = false;
      resources.ApplyResources(this.m_SequenceEditorConsoleControl, "m_SequenceEditorConsoleControl");
      this.m_SequenceEditorConsoleControl.Name = "m_SequenceEditorConsoleControl";
      this.m_SequenceEditorConsoleControl.ReadOnlyAlways = false;
      // 
      // m_SequenceEditorToolStrip
      // 
      this.m_SequenceEditorToolStrip.ForeColor = System.Drawing.Color.MidnightBlue;
      this.m_SequenceEditorToolStrip.Image = null;
      this.m_SequenceEditorToolStrip.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.m_SplitButtonSave,
            this.m_ButtonOpenPresentation,
            this.m_ButtonPrint,
            this.m_ButtonUpOneLevel,
            this.toolStripSeparator3,
            this.m_SplitButtonInsert,
            this.m_ButtonFill,
            this.m_SplitButtonToggleInjectionLock,
            this.toolStripSeparator4,
            this.m_ButtonFiltering,
            this.m_ButtonGrouping,
            this.toolStripSeparator2,
            this.m_CustomColumnDropDownButton,
            this.toolStripSeparator5,
            this.m_GridTextFinder,
            this.m_ButtonFind,
            this.toolStripSeparator1});
      resources.ApplyResources(this.m_SequenceEditorToolStrip, "m_SequenceEditorToolStrip");
      this.m_SequenceEditorToolStrip.Name = "m_SequenceEditorToolStrip";
      this.m_SequenceEditorToolStrip.ShowCaption = false;
      this.m_SequenceEditorToolStrip.ShowItemToolTips = true;
      this.m_SequenceEditorToolStrip.ShowLauncher = true;
      // 
      // m_SplitButtonSave
      // 
      this.m_SplitButtonSave.DropDownButtonWidth = 0;
      this.m_SplitButtonSave.Image = global::Mivotor.Chromeleon.SequenceEditorControl.Properties.Resources.Save_16x16;
      resources.ApplyResources(this.m_SplitButtonSave, "m_SplitButtonSave");
      this.m_SplitButtonSave.Name = "m_SplitButtonSave";
      this.m_SplitButtonSave.ButtonClick += new System.EventHandler(this.OnSave);
      // 
      // m_ButtonOpenPresentation
      // 
      this.m_ButtonOpenPresentation.Image = global::Mivotor.Chromeleon.SequenceEditorControl.Properties.Resources.ChromatographyStudio_16x16;
      resources.ApplyResources(this.m_ButtonOpenPresentation, "m_ButtonOpenPresentation");
      this.m_ButtonOpenPresentation.Name = "m_ButtonOpenPresentation";
      this.m_ButtonOpenPresentation.Click += new System.EventHandler(this.OnOpenStudio);
      // 
      // m_ButtonPrint
      // 
      this.m_ButtonPrint.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.m_MenuItemPrintReport,
            this.m_MenuItemPrintInjectionList});
      this.m_ButtonPrint.Image = global::Mivotor.Chromeleon.SequenceEditorControl.Properties.Resources.Print_16x16;
      resources.ApplyResources(this.m_ButtonPrint, "m_ButtonPrint");
      this.m_ButtonPrint.Name = "m_ButtonPrint";
      this.m_ButtonPrint.ButtonClick += new System.EventHandler(this.OnPrint);
      // 
      // m_MenuItemPrintReport
      // 
      this.m_MenuItemPrintReport.Name = "m_MenuItemPrintReport";
      resources.ApplyResources(this.m_MenuItemPrintReport, "m_MenuItemPrintReport");
      this.m_MenuItemPrintReport.Click += new System.EventHandler(this.OnPrintReport);
      // 
      // m_MenuItemPrintInjectionList
      // 
      this.m_MenuItemPrintInjectionList.Name = "m_MenuItemPrintInjectionList";
      resources.ApplyResources(this.m_MenuItemPrintInjectionList, "m_MenuItemPrintInjectionList");
      this.m_MenuItemPrintInjectionList.Click += new System.EventHandler(this.OnPrintInjectionList);
      // 
      // m_ButtonUpOneLevel
      // 
      this.m_ButtonUpOneLevel.Image = global::Mivotor.Chromeleon.SequenceEditorControl.Properties.Resources.UpLevel_16x16;
      resources.ApplyResources(this.m_ButtonUpOneLevel, "m_ButtonUpOneLevel");
      this.m_ButtonUpOneLevel.Name = "m_ButtonUpOneLevel";
      this.m_ButtonUpOneLevel.Click += new System.EventHandler(this.OnUpOneLevelClick);
      // 
      // toolStripSeparator3
      // 
      this.toolStripSeparator3.Name = "toolStripSeparator3";
      resources.ApplyResources(this.toolStripSeparator3, "toolStripSeparator3");
      // 
      // m_SplitButtonInsert
      // 
      this.m_SplitButtonInsert.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.textToolStripMenuItem,
            this.toolStripMenuItem1,
            this.toolStripMenuItem2});
      this.m_SplitButtonInsert.Image = global::Mivotor.Chromeleon.SequenceEditorControl.Properties.Resources.InsertRow_16x16;
      resources.ApplyResources(this.m_SplitButtonInsert, "m_SplitButtonInsert");
      this.m_SplitButtonInsert.Name = "m_SplitButtonInsert";
      this.m_SplitButtonInsert.ButtonClick += new System.EventHandler(this.OnInsert);
      // 
      // textToolStripMenuItem
      // 
      this.textToolStripMenuItem.Name = "textToolStripMenuItem";
      resources.ApplyResources(this.textToolStripMenuItem, "textToolStripMenuItem");
      this.textToolStripMenuItem.Click += new System.EventHandler(this.OnInsert);
      // 
      // toolStripMenuItem1
      // 
      this.toolStripMenuItem1.Name = "toolStripMenuItem1";
      resources.ApplyResources(this.toolStripMenuItem1, "toolStripMenuItem1");
      this.toolStripMenuItem1.Click += new System.EventHandler(this.OnInsert);
      // 
      // toolStripMenuItem2
      // 
      this.toolStripMenuItem2.Name = "toolStripMenuItem2";
      resources.ApplyResources(this.toolStripMenuItem2, "toolStripMenuItem2");
      this.toolStripMenuItem2.Click += new System.EventHandler(this.OnInsert);
      // 
      // m_ButtonFill
      // 
      this.m_ButtonFill.Image = global::Mivotor.Chromeleon.SequenceEditorControl.Properties.Resources.FillCell_16x16;
      resources.ApplyResources(this.m_ButtonFill, "m_ButtonFill");
      this.m_ButtonFill.Name = "m_ButtonFill";
      this.m_ButtonFill.Click += new System.EventHandler(this.OnFill);
      // 
      // m_SplitButtonToggleInjectionLock
      // 
      this.m_SplitButtonToggleInjectionLock.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.m_MenuItemUnlockInjections});
      resources.ApplyResources(this.m_SplitButtonToggleInjectionLock, "m_SplitButtonToggleInjectionLock");
      this.m_SplitButtonToggleInjectionLock.Name = "m_SplitButtonToggleInjectionLock";
      this.m_SplitButtonToggleInjectionLock.ButtonClick += new System.EventHandler(this.OnToggleInjectionLock);
      // 
      // m_MenuItemUnlockInjections
      // 
      this.m_MenuItemUnlockInjections.Image = global::Mivotor.Chromeleon.SequenceEditorControl.Properties.Resources.NotLocked_16x16;
      this.m_MenuItemUnlockInjections.Name = "m_MenuItemUnlockInjections";
      resources.ApplyResources(this.m_MenuItemUnlockInjections, "m_MenuItemUnlockInjections");
      this.m_MenuItemUnlockInjections.Click += new System.EventHandler(this.OnUnlockInjections);
      // 
      // toolStripSeparator4
      // 
      this.toolStripSeparator4.Name = "toolStripSeparator4";
      resources.ApplyResources(this.toolStripSeparator4, "toolStripSeparator4");
      // 
      // m_ButtonFiltering
      // 
      this.m_ButtonFiltering.Image = global::Mivotor.Chromeleon.SequenceEditorControl.Properties.Resources.Filter_16x16;
      resources.ApplyResources(this.m_ButtonFiltering, "m_ButtonFiltering");
      this.m_ButtonFiltering.Name = "m_ButtonFiltering";
      this.m_ButtonFiltering.Click += new System.EventHandler(this.OnFiltering);
      // 
      // m_ButtonGrouping
      // 
      this.m_ButtonGrouping.Image = global::Mivotor.Chromeleon.SequenceEditorControl.Properties.Resources.Group_16x16;
      resources.ApplyResources(this.m_ButtonGrouping, "m_ButtonGrouping");
      this.m_ButtonGrouping.Name = "m_ButtonGrouping";
      this.m_ButtonGrouping.Click += new System.EventHandler(this.OnGrouping);
      // 
      // toolStripSeparator2
      // 
      this.toolStripSeparator2.Name = "toolStripSeparator2";
      resources.ApplyResources(this.toolStripSeparator2, "toolStripSeparator2");
      // 
      // m_CustomColumnDropDownButton
      // 
      this.m_CustomColumnDropDownButton.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.m_ReportColumnInsertMenuItem,
            this.m_CustomColumnInsertMenuItem,
            this.toolStripSeparator7,
            this.m_CustomColumnEditMenuItem,
            this.m_CustomColumnDeleteMenuItem});
      this.m_CustomColumnDropDownButton.Image = global::Mivotor.Chromeleon.SequenceEditorControl.Properties.Resources.ReportFormula_16x16;
      resources.ApplyResources(this.m_CustomColumnDropDownButton, "m_CustomColumnDropDownButton");
      this.m_CustomColumnDropDownButton.Name = "m_CustomColumnDropDownButton";
      this.m_CustomColumnDropDownButton.DropDownClosed += new System.EventHandler(this.OnCustomColumnDropDownClosed);
      this.m_CustomColumnDropDownButton.DropDownOpening += new System.EventHandler(this.OnCustomColumnDropDownOpening);
      this.m_CustomColumnDropDownButton.DropDownOpened += new System.EventHandler(this.OnCustomColumnDropDownOpened);
      // 
      // m_ReportColumnInsertMenuItem
      // 
      this.m_ReportColumnInsertMenuItem.Image = global::Mivotor.Chromeleon.SequenceEditorControl.Properties.Resources.InsertColumn_16x16;
      this.m_ReportColumnInsertMenuItem.Name = "m_ReportColumnInsertMenuItem";
      resources.ApplyResources(this.m_ReportColumnInsertMenuItem, "m_ReportColumnInsertMenuItem");
      this.m_ReportColumnInsertMenuItem.Click += new System.EventHandler(this.OnInsertReportColumn);
      // 
      // m_CustomColumnInsertMenuItem
      // 
      this.m_CustomColumnInsertMenuItem.Image = global::Mivotor.Chromeleon.SequenceEditorControl.Properties.Resources.InsertColumn_16x16;
      this.m_CustomColumnInsertMenuItem.Name = "m_CustomColumnInsertMenuItem";
      resources.ApplyResources(this.m_CustomColumnInsertMenuItem, "m_CustomColumnInsertMenuItem");
      this.m_CustomColumnInsertMenuItem.Click += new System.EventHandler(this.OnInsertCustomInjectionColumn);
      // 
      // toolStripSeparator7
      // 
      this.toolStripSeparator7.Name = "toolStripSeparator7";
      resources.ApplyResources(this.toolStripSeparator7, "toolStripSeparator7");
      // 
      // m_CustomColumnEditMenuItem
      // 
      this.m_CustomColumnEditMenuItem.Image = global::Mivotor.Chromeleon.SequenceEditorControl.Properties.Resources.EditTable_16x16;
      this.m_CustomColumnEditMenuItem.Name = "m_CustomColumnEditMenuItem";
      resources.ApplyResources(this.m_CustomColumnEditMenuItem, "m_CustomColumnEditMenuItem");
      this.m_CustomColumnEditMenuItem.Click += new System.EventHandler(this.OnEditCustomColumn);
      // 
      // m_CustomColumnDeleteMenuItem
      // 
      this.m_CustomColumnDeleteMenuItem.Image = global::Mivotor.Chromeleon.SequenceEditorControl.Properties.Resources.DeleteColumn_16x16;
      this.m_CustomColumnDeleteMenuItem.Name = "m_CustomColumnDeleteMenuItem";
      resources.ApplyResources(this.m_CustomColumnDeleteMenuItem, "m_CustomColumnDeleteMenuItem");
      this.m_CustomColumnDeleteMenuItem.Click += new System.EventHandler(this.OnDeleteCustomColumn);
      // 
      // toolStripSeparator5
      // 
      this.toolStripSeparator5.Name = "toolStripSeparator5";
      resources.ApplyResources(this.toolStripSeparator5, "toolStripSeparator5");
      // 
      // m_GridTextFinder
      // 
      this.m_GridTextFinder.Name = "m_GridTextFinder";
      resources.ApplyResources(this.m_GridTextFinder, "m_GridTextFinder");
      // 
      // m_ButtonFind
      // 
      this.m_ButtonFind.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.m_MenuItemFind});
      this.m_ButtonFind.Image = global::Mivotor.Chromeleon.SequenceEditorControl.Properties.Resources.FindNext_16x16;
      this.m_ButtonFind.Name = "m_ButtonFind";
      resources.ApplyResources(this.m_ButtonFind, "m_ButtonFind");
      this.m_ButtonFind.ButtonClick += new System.EventHandler(this.OnFind);
      // 
      // m_MenuItemFind
      // 
      this.m_MenuItemFind.Image = global::Mivotor.Chromeleon.SequenceEditorControl.Properties.Resources.FindPrevious_16x16;
      this.m_MenuItemFind.Name = "m_MenuItemFind";
      resources.ApplyResources(this.m_MenuItemFind, "m_MenuItemFind");
      this.m_MenuItemFind.Click += new System.EventHandler(this.OnMenuItemFind);
      // 
      // toolStripSeparator1
      // 
      this.toolStripSeparator1.Name = "toolStripSeparator1";
      resources.ApplyResources(this.toolStripSeparator1, "toolStripSeparator1");
      // 
      // m_MessageBar
      // 
      this.m_MessageBar.AutoHeight = true;
      this.m_MessageBar.AutoHideOnResponse = true;
      this.m_MessageBar.AutoShowOnNewMessage = true;
      this.m_MessageBar.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
      resources.ApplyResources(this.m_MessageBar, "m_MessageBar");
      this.m_MessageBar.Message = null;
      this.m_MessageBar.Name = "m_MessageBar";
      // 
      // m_SequenceControlBar
      // 
      resources.ApplyResources(this.m_SequenceControlBar, "m_SequenceControlBar");
      this.m_SequenceControlBar.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(99)))), ((int)(((byte)(146)))), ((int)(((byte)(206)))));
      this.m_SequenceControlBar.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(16)))), ((int)(((byte)(65)))), ((int)(((byte)(140)))));
      this.m_SequenceControlBar.Name = "m_SequenceControlBar";
      this.m_SequenceControlBar.Office2007Theme = Syncfusion.Windows.Forms.Office2007Theme.Default;
      this.m_SequenceControlBar.TabStop = false;
      // 
      // m_TabControlSequenceAssociated
      // 
      resources.ApplyResources(this.m_TabControlSequenceAssociated, "m_TabControlSequenceAssociated");
      this.m_TabControlSequenceAssociated.BorderStyle = System.Windows.Forms.BorderStyle.None;
      this.m_TabControlSequenceAssociated.Controls.Add(this.m_TabPageAssociatedItems);
      this.m_TabControlSequenceAssociated.Controls.Add(this.m_TabPageCustomVariables);
      this.m_TabControlSequenceAssociated.Controls.Add(this.m_TabPageCustomFormulas);
      this.m_TabControlSequenceAssociated.FocusOnTabClick = false;
      this.m_TabControlSequenceAssociated.Name = "m_TabControlSequenceAssociated";
      this.m_TabControlSequenceAssociated.TabStop = false;
      this.m_TabControlSequenceAssociated.TabStyle = typeof(Syncfusion.Windows.Forms.Tools.TabRendererWhidbey);
      // 
      // m_TabPageAssociatedItems
      // 
      this.m_TabPageAssociatedItems.Controls.Add(this.m_DataBrowser);
      this.m_TabPageAssociatedItems.Image = null;
      this.m_TabPageAssociatedItems.ImageSize = new System.Drawing.Size(16, 16);
      resources.ApplyResources(this.m_TabPageAssociatedItems, "m_TabPageAssociatedItems");
      this.m_TabPageAssociatedItems.Name = "m_TabPageAssociatedItems";
      this.m_TabPageAssociatedItems.ShowCloseButton = true;
      this.m_TabPageAssociatedItems.ThemesEnabled = false;
      // 
      // m_DataBrowser
      // 
      resources.ApplyResources(this.m_DataBrowser, "m_DataBrowser");
      this.m_DataBrowser.Name = "m_DataBrowser";
      this.m_DataBrowser.OptimizeConsoleView += new System.EventHandler(this.OnOptimizeConsoleView);
      // 
      // m_TabPageCustomVariables
      // 
      this.m_TabPageCustomVariables.Controls.Add(this.m_SequenceCustomVariables);
      this.m_TabPageCustomVariables.Image = null;
      this.m_TabPageCustomVariables.ImageSize = new System.Drawing.Size(16, 16);
      resources.ApplyResources(this.m_TabPageCustomVariables, "m_TabPageCustomVariables");
      this.m_TabPageCustomVariables.Name = "m_TabPageCustomVariables";
      this.m_TabPageCustomVariables.ShowCloseButton = true;
      this.m_TabPageCustomVariables.ThemesEnabled = false;
      // 
      // m_SequenceCustomVariables
      // 
      resources.ApplyResources(this.m_SequenceCustomVariables, "m_SequenceCustomVariables");
      this.m_SequenceCustomVariables.Name = "m_SequenceCustomVariables";
      this.m_SequenceCustomVariables.OptimizeConsoleView += new System.EventHandler(this.OnOptimizeConsoleView);
      // 
      // m_TabPageCustomFormulas
      // 
      this.m_TabPageCustomFormulas.Controls.Add(this.m_CustomFormulasList);
      this.m_TabPageCustomFormulas.Image = null;
      this.m_TabPageCustomFormulas.ImageSize = new System.Drawing.Size(16, 16);
      resources.ApplyResources(this.m_TabPageCustomFormulas, "m_TabPageCustomFormulas");
      this.m_TabPageCustomFormulas.Name = "m_TabPageCustomFormulas";
      this.m_TabPageCustomFormulas.ShowCloseButton = true;
      this.m_TabPageCustomFormulas.ThemesEnabled = false;
      this.m_TabPageCustomFormulas.VisibleChanged += new System.EventHandler(this.OnTabPageCustomFormulasVisibleChanged);
      // 
      // m_CustomFormulasList
      // 
      resources.ApplyResources(this.m_CustomFormulasList, "m_CustomFormulasList");
      this.m_CustomFormulasList.Name = "m_CustomFormulasList";
      this.m_CustomFormulasList.ShowAddNewRow = true;
      // 
      // m_LabelMessage
      // 
      resources.ApplyResources(this.m_LabelMessage, "m_LabelMessage");
      this.m_LabelMessage.Name = "m_LabelMessage";
      // 
      // m_LabelHeaderBottomBorder
      // 
      resources.ApplyResources(this.m_LabelHeaderBottomBorder, "m_LabelHeaderBottomBorder");
      this.m_LabelHeaderBottomBorder.Name = "m_LabelHeaderBottomBorder";
      // 
      // m_LabelName
      // 
      this.m_LabelName.BackgroundColor = new Syncfusion.Drawing.BrushInfo(Syncfusion.Drawing.GradientStyle.Vertical, System.Drawing.Color.FromArgb(((int)(((byte)(231)))), ((int)(((byte)(242)))), ((int)(((byte)(255))))), System.Drawing.Color.FromArgb(((int)(((byte)(179)))), ((int)(((byte)(209)))), ((int)(((byte)(252)))))); // Office Blue
      this.m_LabelName.BorderAppearance = System.Windows.Forms.BorderStyle.None;
      this.m_LabelName.BorderSides = ((System.Windows.Forms.Border3DSide)((((System.Windows.Forms.Border3DSide.Left | System.Windows.Forms.Border3DSide.Top)
            | System.Windows.Forms.Border3DSide.Right)
            | System.Windows.Forms.Border3DSide.Bottom)));
      resources.ApplyResources(this.m_LabelName, "m_LabelName");
      this.m_LabelName.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(16)))), ((int)(((byte)(65)))), ((int)(((byte)(140))))); // Office blue
      this.m_LabelName.Name = "m_LabelName";
      this.m_LabelName.UseMnemonic = false;
      // 
      // m_PanelBrowser
      // 
      this.m_PanelBrowser.Controls.Add(this.m_LabelMessage);
      this.m_PanelBrowser.Controls.Add(this.m_LabelHeaderBottomBorder);
      this.m_PanelBrowser.Controls.Add(this.m_LabelName);
      resources.ApplyResources(this.m_PanelBrowser, "m_PanelBrowser");
      this.m_PanelBrowser.Name = "m_PanelBrowser";
      // 
      // SequenceEditorConsoleView
      // 
      resources.ApplyResources(this, "$this");
      this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
      this.Controls.Add(this.m_SequenceEditorSplitContainer);
      this.Controls.Add(this.m_PanelBrowser);
      this.Name = "SequenceEditorConsoleView";
      this.Load += new System.EventHandler(this.OnLoad);
      this.m_SequenceEditorSplitContainer.Panel1.ResumeLayout(false);
      this.m_SequenceEditorSplitContainer.Panel1.PerformLayout();
      this.m_SequenceEditorSplitContainer.Panel2.ResumeLayout(false);
      ((System.ComponentModel.ISupportInitialize)(this.m_SequenceEditorSplitContainer)).EndInit();
      this.m_SequenceEditorSplitContainer.ResumeLayout(false);
      this.m_SequenceEditorToolStrip.ResumeLayout(false);
      this.m_SequenceEditorToolStrip.PerformLayout();
      ((System.ComponentModel.ISupportInitialize)(this.m_TabControlSequenceAssociated)).EndInit();
      this.m_TabControlSequenceAssociated.ResumeLayout(false);
      this.m_TabPageAssociatedItems.ResumeLayout(false);
      this.m_TabPageCustomVariables.ResumeLayout(false);
      this.m_TabPageCustomFormulas.ResumeLayout(false);
      this.m_PanelBrowser.ResumeLayout(false);
      this.ResumeLayout(false);

    }
    #endregion
  }
}
