/*
 * Shows procedures as list rows, drawn from a discovery-backed procedure list plus the procedures
 * of each accessible non-controller database vault. Rows are narrowed by a view option, search
 * text and the state, type, tag and vault filter lists, and can be grouped under caption rows.
 * Every change to grouping, view option, filter text, favorites or the underlying list goes
 * through FillList, which rebuilds all rows and resolves duplicate names within each group.
 * FillList then starts a short timer whose tick restores the remembered selection or picks the
 * first procedure. InitialProcedureUri and InitialProcedureCaptionText carry the selection across
 * rebuilds. A hidden text box laid over the selected row handles in-place renaming.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Globalization;
using System.Linq;
using System.Windows.Forms;
using log4net;
using Mivotor.Chromeleon.Common;
using Mivotor.Chromeleon.Common.AdminConsole;
using Mivotor.Chromeleon.Common.UserManagement.Service;
using Mivotor.Chromeleon.Common.UserProfiles;
using Mivotor.Chromeleon.Data;
using Mivotor.Chromeleon.Data.Common;
using Mivotor.Chromeleon.Discovery.Interfaces;
using Mivotor.Chromeleon.UserInterface.CommonControls.ContainedObjects;
using Mivotor.Chromeleon.UserInterface.DiscoveryControls;
using Mivotor.Chromeleon.VisualComponents.Procedures.Properties;
using Mivotor.Common;
using Mivotor.Common.Configuration;
using Mivotor.Common.Controls;
using Mivotor.Common.Utilities;
using Mivotor.Chromeleon.Discovery.Client;

namespace Mivotor.Chromeleon.VisualComponents.Procedures.ProcedureConsole.Controls
{
  /// <summary>
  /// Items holds caption rows and procedure rows interleaved, each caption followed directly by its
  /// sub-items; row insertion, name-collision checks and Up-arrow handling all depend on that
  /// layout.
  /// </summary>
  public class ProcedureRichListBox : RichListBox
  {
    #region Fields

    /// <summary>
    /// Key under which favorite procedure URIs are stored in the console preferences section.
    /// </summary>
    private static readonly string s_FavoritesSettingName =
      "Favorites";

    private static readonly ILog s_Log =
      LogManager.GetLogger(typeof(ProcedureRichListBox));

    private readonly EventManager m_ListUpdatedManager =
      new EventManager();

    /// <summary>
    /// Raised from EndItemEdit only when editing was committed and the text differs, ignoring case,
    /// from the procedure's current name.
    /// </summary>
    private readonly DataEventManager<ProcedureRichListBoxItem> m_ItemEditCompletedManager =
      new DataEventManager<ProcedureRichListBoxItem>();

    /// <summary>
    /// Raised every time EndItemEdit runs, whether the edit was committed, cancelled or not active.
    /// </summary>
    private readonly DataEventManager<ProcedureRichListBoxItem> m_ItemEditEndedManager =
      new DataEventManager<ProcedureRichListBoxItem>();

    private readonly EventManager m_SelectedProcedureChangedManager =
      new EventManager();

    /// <summary>
    /// Used by CompareProcedure for the final ordering by item name and then by full URI.
    /// </summary>
    private readonly StringNaturalComparer m_NameComparer =
      new StringNaturalComparer();

    /// <summary>
    /// Filter lists: an empty list puts no restriction on that criterion, while a non-empty one
    /// requires a match with any entry. States and types are stored as enum names so they compare
    /// directly with the info strings.
    /// </summary>
    private readonly List<string> m_FilterStates =
      new List<string>();

    private readonly List<string> m_FilterTypes =
      new List<string>();

    private readonly List<string> m_FilterTags =
      new List<string>();

    private readonly List<Uri> m_FilterDataVault =
      new List<Uri>();

    /// <summary>
    /// Stays null until EditTextBox is first read; EditedText and IsItemEditing check for null
    /// instead of creating it.
    /// </summary>
    private TextBox m_EditTextBox;

    /// <summary>
    /// Key currently held down, reset on key up; OnSelectedIndexChanged uses Keys.Up to decide
    /// which way to step off a caption row.
    /// </summary>
    private Keys m_KeyDown = Keys.None;

    /// <summary>
    /// Null until Initialize; GetWorkingProcedures then returns no procedures, and ChangeFilter
    /// cannot be used.
    /// </summary>
    private ProcedureInfoList m_ProcedureList;

    private string m_FilterText;

    private FilterBarViewOption m_ViewOption;

    private Comparison<DiscoveryProcedureInfo> m_CustomProcedureComparer;

    private Comparison<ProcedureRichListBoxCaptionItem> m_CaptionItemComparer;

    private CmConfigurationCollection<Uri> m_FavoriteProcedures;

    private Timer m_InitialSelectionTimer;

    private ProcedureListControl.EWorkflowGroupingOption m_GroupingOption;

    /// <summary>
    /// Backing field for DataVaultMap, filled once on first read.
    /// </summary>
    private Dictionary<Uri, IDataSource> m_DataVaultMap;

    // All refresh locations will ignore updates, if set to true.
    private bool m_IsRefreshingItems;

    /// <summary>
    /// Maps procedure type strings to display text for the ByType caption rows; filled once in the
    /// constructor.
    /// </summary>
    private Dictionary<string, string> m_LocalizedProcedureTypes;

    #endregion

    #region Events

    public event EventHandler<DataEventArgs<ProcedureRichListBoxItem>>
      ItemEditCompleted
    {
      add => m_ItemEditCompletedManager.Add(value);
      remove => m_ItemEditCompletedManager.Remove(value);
    }

    public event EventHandler<DataEventArgs<ProcedureRichListBoxItem>>
      ItemEditEnded
    {
      add => m_ItemEditEndedManager.Add(value);
      remove => m_ItemEditEndedManager.Remove(value);
    }

    /// <summary>
    /// Raised from SelectProcedure and OnSelectedIndexChanged whenever the tracked procedure row
    /// changes or is cleared.
    /// </summary>
    public event EventHandler SelectedProcedureChanged
    {
      add => m_SelectedProcedureChangedManager.Add(value);
      remove => m_SelectedProcedureChangedManager.Remove(value);
    }

    /// <summary>
    /// Raised at the end of every FillList that is not skipped by IsRefreshingItems, even when the
    /// rebuild throws.
    /// </summary>
    public event EventHandler ListUpdated
    {
      add => m_ListUpdatedManager.Add(value);
      remove => m_ListUpdatedManager.Remove(value);
    }
    #endregion

    #region Filter Properties

    /// <summary>
    /// Returns the live list, so callers can change it directly; no rebuild happens until FillList
    /// runs again, e.g. through UpdateFilteredList.
    /// </summary>
    public List<Uri> FilterDataVault
    {
      get => m_FilterDataVault;
    }

    public List<string> FilterStates
    {
      get => m_FilterStates;
    }

    public List<string> FilterTypes
    {
      get => m_FilterTypes;
    }

    public List<string> FilterTags
    {
      get => m_FilterTags;
    }

    #endregion

    #region Public Properties

    [DefaultValue(FilterBarViewOption.All)]
    [Browsable(true)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
    public FilterBarViewOption ViewOption
    {
      get => m_ViewOption;
      set
      {
        if (value != m_ViewOption)
        {
          // A value with no bits set is stored as All. Any change rebuilds the list, because
          // FilterProcedure uses the option.
          m_ViewOption = (value == 0) ? FilterBarViewOption.All : value;
          FillList();
        }
      }
    }

    [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
    [Browsable(true)]
    public ProcedureListControl.EWorkflowGroupingOption Grouping
    {
      get => m_GroupingOption;
      set
      {
        if (value != m_GroupingOption)
        {
          // Rebuild needed because caption rows and the procedure sort order both depend on the
          // grouping.
          m_GroupingOption = value;
          FillList();
        }
      }
    }

    public Uri InitialProcedureUri { get; set; }

    public string InitialProcedureCaptionText { get; set; }

    public Dictionary<Uri, IDataSource> DataVaultMap
    {
      get
      {
        if (m_DataVaultMap == null)
        {
          // Built once from the vaults listed at first read, keyed by Url under
          // UriHelper.UriComparer. A vault that appears later is not in the map, so
          // FilterProcedure rejects its procedures. Two vaults with matching URLs would make
          // ToDictionary throw.
          m_DataVaultMap = new DataVaultBindingList().ToDictionary(
            dv => dv.Url, UriHelper.UriComparer);
        }

        return m_DataVaultMap;
      }
    }

    #endregion

    #region Private Properties

    private Timer InitialSelectionTimer
    {
      get
      {
        // Created on first use with a 250 ms interval. FillList starts it after each rebuild that
        // leaves rows, and the tick stops it and runs MakeInitialSelection once. While it is
        // enabled, SelectProcedure only records the request.
        if (m_InitialSelectionTimer == null)
        {
          m_InitialSelectionTimer = new Timer();
          m_InitialSelectionTimer.Interval = 250;
          m_InitialSelectionTimer.Tick += OnInitialSelectionTimerTick;
        }

        return m_InitialSelectionTimer;
      }
    }

    private CmConfigurationCollection<Uri> FavoriteProcedures
    {
      get
      {
        if (m_FavoriteProcedures == null)
        {
          // Created on first use over the favorites setting in the console preferences section,
          // with Global scope and AutoSaveEnabled set.
          m_FavoriteProcedures = new CmConfigurationCollection<Uri>(
            ProcedureConsoleView.eWorkflowConsolePreferencesSection,
            s_FavoritesSettingName, CmConfigurationType.Global)
          {
            AutoSaveEnabled = true
          };
        }

        return m_FavoriteProcedures;
      }
    }

    private Comparison<DiscoveryProcedureInfo> CustomProcedureComparer
    {
      get
      {
        // Delegate cached so every Sort call in GetWorkingProcedures reuses the same instance.
        if (m_CustomProcedureComparer == null)
        {
          m_CustomProcedureComparer = CompareProcedure;
        }

        return m_CustomProcedureComparer;
      }
    }

    private Comparison<ProcedureRichListBoxCaptionItem> CaptionItemComparer
    {
      get
      {
        // Delegate cached for the caption sort in CreateItem.
        if (m_CaptionItemComparer == null)
        {
          m_CaptionItemComparer = CompareCaptionItem;
        }

        return m_CaptionItemComparer;
      }
    }

    /// <summary>
    /// Procedure last returned by GetSelectedProcedure, kept so repeated calls do not reload it
    /// while the selection is unchanged.
    /// </summary>
    private Data.IProcedure CurrentProcedure { get; set; }

    /// <summary>
    /// Set through ChangeFilter. A culture-sensitive change triggers a full rebuild; setting the
    /// same text does nothing.
    /// </summary>
    private string FilterText
    {
      get => m_FilterText;
      set
      {
        if (!string.Equals(value, m_FilterText, StringComparison.CurrentCulture))
        {
          m_FilterText = value;
          FillList();
        }
      }
    }
    #endregion

    #region Public Properties

    [Browsable(false)]
    public bool HasLocalProcedures { get; private set; }

    [Browsable(false)]
    public bool HasFavoriteProcedures { get; private set; }

    [Browsable(false)]
    public int ProcedureCount
    {
      // Counts procedure rows only, not captions. With tag grouping, a procedure tagged A and B
      // has two rows and counts twice.
      get { return Items.OfType<ProcedureRichListBoxItem>().Count(); }
    }

    [Browsable(false)]
    public string EditedText
    {
      get
      {
        if (m_EditTextBox == null)
        {
          // No edit has started yet, so there is no text.
          return string.Empty;
        }

        return m_EditTextBox.Text;
      }
    }

    private TextBox EditTextBox
    {
      get
      {
        if (m_EditTextBox == null)
        {
          // Lazily creates a hidden 10 by 10 child text box. Losing focus ends the edit through
          // OnEditTextBoxLeave; StartItemEdit resizes it over the row.
          m_EditTextBox = new TextBox();
          m_EditTextBox.Size = new Size(10, 10);
          m_EditTextBox.Visible = false;
          m_EditTextBox.Leave += OnEditTextBoxLeave;
          Controls.Add(m_EditTextBox);
        }

        return m_EditTextBox;
      }
    }

    [Browsable(false)]
    public bool IsItemEditing
    {
      // Editing means the text box exists and is shown; reading this never creates the box.
      get { return m_EditTextBox != null && m_EditTextBox.Visible; }
    }

    [Browsable(false)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    public ProcedureRichListBoxItem SelectedProcedureItem { get; set; }

    [Browsable(false)]
    public bool IsSelectedProcedureFavorite
    {
      get
      {
        // False when no procedure row is selected; otherwise looks up the row's URI in the stored
        // favorites.
        return SelectedProcedureItem != null &&
          FavoriteProcedures.Contains(SelectedProcedureItem.ProcedureUri);
      }
    }

    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    [Browsable(false)]
    public bool IsRefreshingItems
    {
      // While true, FillList returns at once. Property setters and list-change notifications then
      // leave the rows untouched until a later FillList runs.
      get { return m_IsRefreshingItems; }
      set { m_IsRefreshingItems = value; }
    }
    #endregion

    #region Constructors

    public ProcedureRichListBox()
    {
      // Localized type names are read once here; CreateItem falls back to the raw type string for
      // any type missing from the map.
      m_LocalizedProcedureTypes = ProcedureHelper.GetLocalizedProcedureTypes();
      HorizontalScrollbar = true;
    }

    #endregion

    #region Public Methods

    public void UpdateFilteredList()
    {
      // Applies changes made through the filter lists, which do not rebuild on their own.
      FillList();
    }

    #region Filter Section
    public void ClearStateFilter()
    {
      m_FilterStates.Clear();
    }

    public void AddStateFilter(ProcedureState state)
    {
      // Duplicates are ignored; the enum name is stored so FilterProcedure can compare it with
      // DiscoveryProcedureInfo.State.
      if (!(m_FilterStates.Contains(state.ToString())))
      {
        m_FilterStates.Add(state.ToString());
      }
    }

    public void ClearTypeFilter()
    {
      m_FilterTypes.Clear();
    }

    public void AddTypeFilter(ProcedureType type)
    {
      // Stored as the enum name, matching the DiscoveryProcedureInfo.Type strings that
      // FilterProcedure compares with.
      if (!(m_FilterTypes.Contains(type.ToString())))
      {
        m_FilterTypes.Add(type.ToString());
      }
    }

    public void ClearTagFilter()
    {
      m_FilterTags.Clear();
    }

    public void AddTagFilter(string tag)
    {
      // Tags are compared with default string equality, so matching is case-sensitive.
      if (!(m_FilterTags.Contains(tag)))
      {
        m_FilterTags.Add(tag);
      }
    }

    public void ClearDataVaultFilter()
    {
      m_FilterDataVault.Clear();
    }

    public void AddDataVaultFilter(IDataSource dataSource)
    {
      // Stores the source's Url; FilterProcedure matches it against each procedure's vault URI
      // with List.Contains, which uses Uri equality.
      if (!(m_FilterDataVault.Contains(dataSource.Url)))
      {
        m_FilterDataVault.Add(dataSource.Url);
      }
    }
    #endregion //Filter

    public IRichListBoxItem GetItemAtPoint(Point clientPoint)
    {
      // IndexFromPoint yields a negative index when no row lies under the point; the range check
      // turns that into null. The result may be a caption row or a procedure row.
      int nIndex = IndexFromPoint(clientPoint);

      if (nIndex < 0 || nIndex >= Items.Count)
      {
        return null;
      }
      return Items[nIndex] as IRichListBoxItem;
    }

    public void EditSelectedItem()
    {
      // Does nothing unless the selected procedure grants the rename privilege; see StartItemEdit.
      StartItemEdit();
    }

    public void Initialize(Uri initialUri, string caption)
    {
      InitialProcedureUri = initialUri;
      InitialProcedureCaptionText = caption;

      // Detaches the previous list so it no longer triggers rebuilds of this control.
      if (m_ProcedureList != null)
      {
        m_ProcedureList.ListChanged -= OnProcedureListChanged;
      }

      m_ProcedureList = new ProcedureInfoList();
      // Starts discovery for the new list. No rows are built here; they appear on the first
      // ListChanged notification or the next explicit FillList.
      m_ProcedureList.DiscoveryAccess.Initialize(true);

      // Turned off before subscribing, then the handler is attached.
      m_ProcedureList.RaiseListChangedForNewSubscribers = false;
      m_ProcedureList.ListChanged += OnProcedureListChanged;
    }

    // captionText is currently only required to ensure the correct selection
    // when there is more than one eWorkflow with the same name in different
    // tag groups.
    public void SelectProcedure(Uri procedureUri, string captionText)
    {
      ProcedureRichListBoxItem procedureItem = null;

      if (procedureUri != null)
      {
        // A rebuild has just run and its selection is still pending. The request replaces the
        // remembered one and is applied on the timer tick instead of being overwritten by it.
        if (InitialSelectionTimer.Enabled)
        {
          // Save the selection for later.
          InitialProcedureUri = procedureUri;
          InitialProcedureCaptionText = captionText;
          return;
        }

        // Without a caption, the first row whose URI matches wins. With a caption, a row under
        // that caption (or an ungrouped row) is preferred. For example, a procedure tagged A and B
        // with captionText "B" selects its row under B.
        if (captionText == null)
        {
          procedureItem = Items.OfType<ProcedureRichListBoxItem>().FirstOrDefault(
            item => UriHelper.IsUriMatch(item.ProcedureUri, procedureUri));
        }
        else
        {
          procedureItem = Items.OfType<ProcedureRichListBoxItem>().FirstOrDefault(
            item =>
            UriHelper.IsUriMatch(item.ProcedureUri, procedureUri)
            && (item.CaptionItem == null || item.CaptionItem.Text == captionText));

          // This could potentially happen if the user renamed the procedure in another instance
          // while this was open.
          if (procedureItem == null)
          {
            procedureItem = Items.OfType<ProcedureRichListBoxItem>().FirstOrDefault(
            item => UriHelper.IsUriMatch(item.ProcedureUri, procedureUri));
          }

        }

        // A URI not present in the list changes nothing and raises no event.
        if (procedureItem != null)
        {
          SelectedItem = procedureItem;
          SelectedProcedureItem = SelectedItem as ProcedureRichListBoxItem;

          m_SelectedProcedureChangedManager.RaiseEvent(this);
        }
      }
      else
      {
        // A null URI always clears both selections and raises SelectedProcedureChanged, even when
        // nothing was selected.
        SelectedItem = null;
        SelectedProcedureItem = null;

        m_SelectedProcedureChangedManager.RaiseEvent(this);
      }
    }

    public ProcedureRichListBoxItem GetSelectedItem()
    {
      // Falls back to the list box selection and caches it when no procedure row is tracked; a
      // selected caption row yields null.
      if (SelectedProcedureItem == null)
      {
        SelectedProcedureItem = SelectedItem as ProcedureRichListBoxItem;
      }

      return SelectedProcedureItem;
    }

    public Data.IProcedure GetSelectedProcedure()
    {
      return GetSelectedProcedure(false);
    }

    public Data.IProcedure GetSelectedProcedure(bool retry)
    {
      // Same fallback as GetSelectedItem, so a row selected without an index-change notification
      // is still found.
      if (SelectedProcedureItem == null)
      {
        SelectedProcedureItem = SelectedItem as ProcedureRichListBoxItem;
      }

      if (SelectedProcedureItem != null)
      {
        // If retry is true, it means the procedure needs to reload, so
        // call GetProcedure again.
        //
        // No CurrentProcedure means the procedure needs to load.
        //
        // A different uri means the user selected a new item.
        //
        // HasChangedExternally means the procedure was changed externally,
        // and needs to reload.
        if (retry ||
          CurrentProcedure == null ||
          CurrentProcedure.Url != SelectedProcedureItem.ProcedureUri ||
          CurrentProcedure.HasChangedExternally())
        {
          CurrentProcedure = SelectedProcedureItem.GetProcedure(retry);
        }
      }
      else
      {
        // No procedure row is selected, so the cached procedure is dropped as well.
        CurrentProcedure = null;
      }

      return CurrentProcedure;
    }

    public void RemoveSelectedItem()
    {
      if (SelectedProcedureItem == null)
      {
        SelectedProcedureItem = SelectedItem as ProcedureRichListBoxItem;
      }

      if (SelectedProcedureItem != null)
      {
        // Selects the row above the removed one, or index 0 at the top, or none when the list
        // is left empty.
        var selection = Items.IndexOf(SelectedProcedureItem) - 1;
        if (selection < 0)
        {
          selection = 0;
        }

        Items.Remove(SelectedProcedureItem);

        // Examples: removing index 3 of 5 rows selects index 2; removing the only row leaves
        // selection 0 and Count 0, so Min gives -1 and nothing is selected.
        this.SelectedIndex = Math.Min(selection, Items.Count - 1);
      }
    }

    public void RefreshList()
    {
      // Unlike UpdateFilteredList, this replaces any pending remembered selection with the current
      // one before rebuilding.
      if (SelectedProcedureItem != null)
      {
        // Preserve the selected item.
        InitialProcedureUri = SelectedProcedureItem.ProcedureUri;
        InitialProcedureCaptionText =
          SelectedProcedureItem.CaptionItem == null ? null : SelectedProcedureItem.CaptionItem.Text;
      }

      FillList();
    }

    // Return true if the filter was accepted.
    public bool ChangeFilter(string filterText)
    {
      // Accepts unchanged text, or text that at least one procedure of the discovery list passes
      // under the current view option and filter lists. Vault-loaded procedures are not checked
      // here. Example: text that matches no item name returns false and keeps the old text and
      // rows.
      if (string.Equals(filterText, FilterText, StringComparison.CurrentCulture) ||
        m_ProcedureList.Any(procedure =>
        FilterProcedure(procedure, ViewOption, filterText)))
      {
        FilterText = filterText;
        return true;
      }

      return false;
    }

    public void SetSelectedProcedureFavorite(bool favorite)
    {
      // Does nothing without a selected row. The list is rebuilt because the Favorites view may
      // now show or hide the procedure.
      if (SelectedProcedureItem != null)
      {
        if (favorite)
        {
          FavoriteProcedures.Add(SelectedProcedureItem.ProcedureUri);
        }
        else
        {
          FavoriteProcedures.Remove(SelectedProcedureItem.ProcedureUri);
        }

        FillList();
      }
    }

    public string GetFilterDataVaultsString()
    {
      string filterDataVaults = string.Empty;
      foreach (Uri uri in FilterDataVault)
      {
        if (filterDataVaults != string.Empty)
        {
          filterDataVaults += "\n";
        }

        // Local vaults are listed by item name only; remote ones as upper-cased host, slash and
        // item name. Entries are separated by newlines, and an empty filter gives an empty string.
        filterDataVaults += UriHelper.IsHostLocal(uri.Host)
          ? uri.ItemName()
          : string.Format(CultureInfo.CurrentCulture,
            "{0}/{1}", uri.Host.ToUpper(), uri.ItemName());
      }
      return filterDataVaults;
    }

    public string GetFilterStatesString()
    {
      return GetListString(FilterStates);
    }

    public string GetFilterTagsString()
    {
      return GetListString(FilterTags);
    }

    public string GetFilterTypesString()
    {
      return GetListString(FilterTypes);
    }

    #endregion

    #region Protected Base Methods

    protected override void Dispose(bool disposing)
    {
      if (disposing)
      {
        if (m_ProcedureList != null)
        {
          // Detaching here stops later list changes from reaching a disposed control;
          // OnProcedureListChanged also checks IsDisposed.
          m_ProcedureList.ListChanged -= OnProcedureListChanged;
        }

        if (m_EditTextBox != null)
        {
          Controls.Remove(m_EditTextBox);
          m_EditTextBox.Leave -= OnEditTextBoxLeave;
          m_EditTextBox.Dispose();
          m_EditTextBox = null;
        }

        if (m_InitialSelectionTimer != null)
        {
          m_InitialSelectionTimer.Tick -= OnInitialSelectionTimerTick;
          m_InitialSelectionTimer.Dispose();
          m_InitialSelectionTimer = null;
        }
      }

      base.Dispose(disposing);
    }

    protected override void OnKeyDown(KeyEventArgs e)
    {
      // Recorded before the base runs, so a selection change caused by this key can see which key
      // it was.
      m_KeyDown = e.KeyCode;

      base.OnKeyDown(e);
    }

    protected override void OnKeyUp(KeyEventArgs e)
    {
      base.OnKeyUp(e);

      // Cleared after the base handles the key, so later mouse selections are not treated as
      // Up-arrow moves.
      m_KeyDown = Keys.None;
    }

    protected override void OnSelectedIndexChanged(EventArgs e)
    {
      base.OnSelectedIndexChanged(e);
      // A selection change away from the row being edited cancels the edit without raising
      // ItemEditCompleted.
      if (IsItemEditing &&
        !ReferenceEquals(SelectedItem, SelectedProcedureItem))
      {
        // This shouldn't happen since the text box is not visible unless it has
        // been selected, but lets handle it this way any way.
        EndItemEdit(true);
      }

      if (SelectedItem != null)
      {
        var captionItem = SelectedItem as ProcedureRichListBoxCaptionItem;
        if (captionItem != null)
        {
          // Up arrow onto a caption steps to the row above it: the last procedure of the previous
          // group, or back to the tracked procedure if that row is also a caption. Example: moving
          // up from group B's first row lands on caption B at index 5, so index 4 is selected.
          // Reassigning SelectedItem re-enters this method with the new row.
          if (m_KeyDown == Keys.Up)
          {
            var selectedIndex = this.SelectedIndex - 1;
            if ((selectedIndex) < 0)
            {
              selectedIndex = 0;
            }

            SelectedItem = Items[selectedIndex] is ProcedureRichListBoxCaptionItem
            ? SelectedProcedureItem
            : Items[selectedIndex]; // WorkflowItem
          }
          else
            // Select the first item in the group.
            SelectedItem = captionItem.SubItems.Count > 0 &&
              !captionItem.SubItems.Contains(SelectedProcedureItem)
            ? captionItem.SubItems[0]
            : SelectedProcedureItem;
        }
        else
        {
          // The old row is unmarked and the new one marked, and each redraws only its own
          // rectangle.
          if (SelectedProcedureItem != null)
          {
            SelectedProcedureItem.Selected = false;
            RefreshSelectedItem();
          }

          SelectedProcedureItem = SelectedItem as ProcedureRichListBoxItem;

          if (SelectedProcedureItem != null)
          {
            SelectedProcedureItem.Selected = true;
            RefreshSelectedItem();
          }

          // Raised for every change onto a non-caption row, including a reselect of the same
          // procedure.
          m_SelectedProcedureChangedManager.RaiseEvent(EventArgs.Empty, this);
        }
      }
      else
      {
        // Clearing raises the event only when a procedure had been selected.
        if (SelectedProcedureItem != null)
        {
          SelectedProcedureItem = null;
          m_SelectedProcedureChangedManager.RaiseEvent(EventArgs.Empty, this);
        }
      }
    }

    protected override bool ProcessCmdKey(ref Message msg, Keys keyData)
    {
      if (IsItemEditing)
      {
        // Don't give the base the opportunity to process Enter or Escape because it's
        // not intelligent enough to realize that we're in edit mode.  Enter will
        // get sent to the main form and close it. 
        return false;
      }
      else
      {
        return base.ProcessCmdKey(ref msg, keyData);
      }
    }

    protected override bool ProcessDialogKey(Keys keyData)
    {
      // Escape cancels the edit and Return commits it; both are consumed so the dialog never sees
      // them.
      if (IsItemEditing &&
        (keyData == Keys.Escape || keyData == Keys.Return || keyData == Keys.Return))
      {
        EndItemEdit(keyData == Keys.Escape);
        return true;
      }
      else
      {
        return base.ProcessDialogKey(keyData);
      }
    }

    protected override void OnClientSizeChanged(EventArgs e)
    {
      base.OnClientSizeChanged(e);

      // The horizontal extent and tooltips depend on the client size, so they are recomputed after
      // each resize.
      UpdateItemExtentAndToolTip();
    }
    #endregion

    #region Private Event Handlers

    private void OnEditTextBoxLeave(object sender, EventArgs e)
    {
      // Focus leaving the text box commits the edit; EndItemEdit detaches this handler while it
      // refocuses the list.
      EndItemEdit();
    }

    private void OnProcedureListChanged(object sender, ListChangedEventArgs e)
    {
      // Late notifications after disposal are ignored.
      if (IsDisposed)
      {
        return;
      }

      List<Uri> oldProcedures = null;

      // Only when debug logging is on, URIs are collected before and after the rebuild. Only newly
      // added URIs are logged; removed ones are not.
      if (s_Log.IsDebugEnabled)
      {
        // Collect the old procedures, for debug logging.
        oldProcedures = Items.OfType<ProcedureRichListBoxItem>()
          .Select(item => item.ProcedureUri)
          .ToList();
      }

      FillList();

      if (oldProcedures != null)
      {
        // Collect the new procedures, for debug logging.
        var newProcedures = Items.OfType<ProcedureRichListBoxItem>()
          .Select(item => item.ProcedureUri)
          .ToList();

        s_Log.DebugFormat("OnProcedureListChanged: {0}",
          newProcedures.Except(oldProcedures).ToDelimitedString());
      }
    }

    private void OnInitialSelectionTimerTick(object sender, EventArgs e)
    {
      // Stopped first so the timer fires once per start.
      InitialSelectionTimer.Stop();
      MakeInitialSelection();
    }

    #endregion

    #region Private Methods

    /// <summary>
    /// Returns the rows created for one procedure, one per group it belongs to. That is one group
    /// for vault, state or type, one per matching user tag (or the single no-tag group) for tag
    /// grouping, or a single ungrouped row when no grouping applies. Captions are looked up among
    /// existing rows and appended if missing.
    /// </summary>
    private IEnumerable<ProcedureRichListBoxItem> CreateItem(
      DiscoveryProcedureInfo procedure)
    {
      var newItems = new List<ProcedureRichListBoxItem>();

      var captionItems = new List<ProcedureRichListBoxCaptionItem>();

      switch (Grouping)
      {
        case ProcedureListControl.EWorkflowGroupingOption.ByDataVault:
          #region Group by Data Vault
          {
            Uri dataVaultUri = ContainedObjectsHelper.GetDataVaultUri(procedure.ProcedureUri);
            var captionItem = Items.OfType<ProcedureRichListBoxCaptionItem>().FirstOrDefault(
              item => UriHelper.IsUriMatch(item.DataVaultUri, dataVaultUri));
            if (captionItem == null)
            {
              captionItem = new ProcedureRichListBoxCaptionItem(dataVaultUri);
              Items.Add(captionItem);
            }

            captionItems.Add(captionItem);
          }
          #endregion
          break;

        case ProcedureListControl.EWorkflowGroupingOption.ByState:
          #region Group by State
          {
            // State captions are matched by the parsed state value, not by the raw state string.
            ProcedureState state = ProcedureRichListBoxItem.GetProcedureState(procedure.State);
            var captionItem = Items.OfType<ProcedureRichListBoxCaptionItem>()
              .FirstOrDefault(item => item.State.Equals(state));
            if (captionItem == null)
            {
              captionItem = new ProcedureRichListBoxCaptionItem(state);
              Items.Add(captionItem);
            }

            captionItems.Add(captionItem);
          }
          #endregion
          break;

        case ProcedureListControl.EWorkflowGroupingOption.ByTag:
          #region Group by Tag
          {
            // Find all the matching tag groups
            var tagsInProcedure = GetUserTagsInProcedure(procedure);

            foreach (var tag in tagsInProcedure)
            {
              var captionItem = Items.OfType<ProcedureRichListBoxCaptionItem>()
                .FirstOrDefault(item => item.ProcedureTag.Equals(tag));
              if (captionItem == null)
              {
                captionItem = new ProcedureRichListBoxCaptionItem(tag);
                Items.Add(captionItem);
              }

              captionItems.Add(captionItem);
            }

            // Didn't find any matching tag groups. Add to untagged group.
            if (tagsInProcedure.Count <= 0)
            {
              // Procedures carrying none of the user's tags all go under the one caption titled
              // Resources.NoTag.
              var tag = Resources.NoTag;
              var captionItem = Items.OfType<ProcedureRichListBoxCaptionItem>()
                .FirstOrDefault(item => item.ProcedureTag.Equals(tag));
              if (captionItem == null)
              {
                captionItem = new ProcedureRichListBoxCaptionItem(tag);
                Items.Add(captionItem);
              }

              captionItems.Add(captionItem);
            }
          }
          #endregion
          break;

        case ProcedureListControl.EWorkflowGroupingOption.ByType:
          #region Group by Type
          {
            string localizedType;
            // An unknown type string is logged as a warning and shown raw as the caption text.
            if (!m_LocalizedProcedureTypes.TryGetValue(procedure.Type, out localizedType))
            {
              s_Log.WarnFormat("Type string '{0}' not found.", procedure.Type);
              localizedType = procedure.Type;
            }

            var captionItem = Items.OfType<ProcedureRichListBoxCaptionItem>()
              .FirstOrDefault(item => item.ProcedureTag.Equals(localizedType));
            if (captionItem == null)
            {
              captionItem = new ProcedureRichListBoxCaptionItem(localizedType);
              Items.Add(captionItem);
            }

            captionItems.Add(captionItem);
          }
          #endregion
          break;
      }

      // Sort the caption items based on tag name.
      captionItems.Sort(CaptionItemComparer);

      foreach (var captionItem in captionItems)
      {
        // Every caption used is opened and given a margin of 2, against 10 for the rows beneath
        // it.
        captionItem.IsGroupOpen = true;
        captionItem.LeftMargin = 2;
        newItems.Add(CreateSubItem(captionItem, procedure));
      }

      // No caption item, so add the item without a group at the end of the list.
      if (captionItems.Count == 0)
      {
        // Ungrouped rows are appended in the order the procedures arrive, which is the sorted
        // order from GetWorkingProcedures.
        var item = CreateSubItem(procedure, true, null);

        newItems.Add(item);
        Items.Add(item);
      }

      return newItems;
    }

    private List<string> GetUserTagsInProcedure(DiscoveryProcedureInfo procedure)
    {
      // Returns the user's tags for this category that the procedure also carries, in the user's
      // tag order. Example: user tags [A, B, C] and procedure tags [C, A] give [A, C]. The result
      // is empty when the user has no tags.
      List<string> usersWorkflowTags = new List<string>();
      CmUserAccess cmUserAccess =
              AdminConsoleServices.GetService<CmUserAccess>();
      List<string> eWorkflowTags = cmUserAccess.GetUserTags("eWorkflow").ToList();

      if (eWorkflowTags.Count <= 0)
      {
        return usersWorkflowTags;
      }

      usersWorkflowTags.AddRange(eWorkflowTags.Where(tag => procedure.Tags.Contains(tag)));


      return usersWorkflowTags;
    }

    private ProcedureRichListBoxItem CreateSubItem(
      DiscoveryProcedureInfo procedure, bool uniqueName,
      ProcedureRichListBoxCaptionItem captionItem)
    {
      // Both callers pass true for uniqueName.
      var subItem = new ProcedureRichListBoxItem
        (procedure, ViewOption, Grouping, uniqueName, captionItem);

      subItem.LeftMargin = 10;

      return subItem;
    }

    private ProcedureRichListBoxItem CreateSubItem(
      ProcedureRichListBoxCaptionItem captionItem,
      DiscoveryProcedureInfo procedure)
    {
      var subItem = CreateSubItem(procedure, true, captionItem);

      captionItem.SubItems.Add(subItem);

      // Add the newItem after the current item.
      Items.Insert(Items.IndexOf(captionItem) + captionItem.SubItems.Count, subItem);

      return subItem;
    }

    private void EndItemEdit()
    {
      EndItemEdit(false);
    }

    private void EndItemEdit(bool cancel)
    {
      if (IsItemEditing && !cancel)
      {
        // May reload the procedure if it changed externally, so the comparison uses the current
        // name.
        var selectedProcedure = GetSelectedProcedure();
        if (selectedProcedure != null &&
          !string.Equals(selectedProcedure.Name, EditTextBox.Text, StringComparison.CurrentCultureIgnoreCase))
        {
          m_ItemEditCompletedManager.RaiseEvent(SelectedProcedureItem, this);
        }
      }

      // The Leave handler is detached while the box is hidden and focus returns to the list, so
      // Select does not re-enter this method; it is then reattached for the next edit.
      EditTextBox.Leave -= OnEditTextBoxLeave;
      EditTextBox.Visible = false;
      Select();
      EditTextBox.Leave += OnEditTextBoxLeave;
      m_ItemEditEndedManager.RaiseEvent(SelectedProcedureItem, this);
    }

    private void RefreshSelectedItem()
    {
      // Redraws only the selected row; does nothing when the row is no longer in Items.
      int index = Items.IndexOf(SelectedProcedureItem);
      if (index >= 0)
      {
        Invalidate(GetItemRectangle(index));
      }
    }

    private void StartItemEdit()
    {
      // Editing starts only for a loaded procedure that grants the rename privilege; otherwise the
      // call does nothing.
      var selectedProcedure = GetSelectedProcedure();
      if (selectedProcedure != null &&
        selectedProcedure.HasItemPrivilege("RenameEWorkflow"))
      {
        var rect = GetItemRectangle(this.SelectedIndex);
        // The text box covers the selected row at the row's position and width, keeps its own
        // height, starts with the current name and takes focus.
        EditTextBox.SetBounds(rect.X, rect.Y, rect.Width, EditTextBox.Height);
        EditTextBox.Text = selectedProcedure.Name;
        EditTextBox.Visible = true;
        EditTextBox.Select();
      }
    }

    private void FillList()
    {
      // A skipped rebuild raises no ListUpdated and leaves the timer and selection untouched.
      if (IsRefreshingItems)
      {
        return;
      }

      // Stops a pending tick from an earlier rebuild so it cannot act on rows about to be
      // replaced.
      InitialSelectionTimer.Stop();

      // No current selection?  Preserve the working procedure.
      if (InitialProcedureUri == null && SelectedProcedureItem != null)
      {
        // A URI already remembered takes precedence over the current selection.
        InitialProcedureUri = SelectedProcedureItem.ProcedureUri;
        InitialProcedureCaptionText = SelectedProcedureItem.CaptionItem == null
          ? null : SelectedProcedureItem.CaptionItem.Text;
      }

      try
      {
        BeginUpdate();

        // Store any inaccessible workflows filtered out by the tags.
        var inaccessibleProceduresUris = Items.OfType<ProcedureRichListBoxItem>()
          .Where(item => item.ProcedureInaccessible)
          .Select(item => item.ProcedureUri)
          .ToList();

        Items.Clear();

        // Create the captions first, since the tag groups will have to persist
        // even if empty.
        if (Grouping == ProcedureListControl.EWorkflowGroupingOption.ByTag)
        {
          CreateTagCaptionItems();
        }

        // Filtering is deferred; FilterProcedure runs as this loop enumerates the result.
        var procedures = GetWorkingProcedures();

        var hasResults = false;

        foreach (var procedure in procedures)
        {
          var newItems = CreateItem(procedure);

          hasResults = true;

          // Update for tag groupings that the procedure is currently inaccessible.
          foreach (var item in newItems)
          {
            // Example: a procedure flagged under tag A before the rebuild gets the flag on every
            // new row, in every group.
            if (inaccessibleProceduresUris.Any(uri =>
              UriHelper.IsUriMatch(uri, procedure.ProcedureUri)))
            {
              item.ProcedureInaccessible = true;
            }
          }
        }

        var checkList = new List<ProcedureRichListBoxItem>();

        // The collision detection has to happen on a group by group, since you
        // might have the same workflow name in different tag groups.
        foreach (IRichListBoxItem itemTemp in Items)
        {
          var captionItem = itemTemp as ProcedureRichListBoxCaptionItem;
          if (captionItem != null)
          {
            // Each caption closes the run of rows before it; ungrouped rows before the first
            // caption form their own run.
            FixItemNameCollisions(checkList);
            checkList.Clear();
          }
          else
          {
            var workflowItem = itemTemp as ProcedureRichListBoxItem;
            if (workflowItem != null)
            {
              checkList.Add(workflowItem);
            }
          }
        }

        // Handles the rows after the last caption, or the whole list when there are no captions.
        FixItemNameCollisions(checkList);

        if (Grouping == ProcedureListControl.EWorkflowGroupingOption.ByTag)
        {
          // Only tag grouping creates captions before procedures are added, so only there can
          // empty captions remain.
          RemoveUnusedTagCaptionItems();
        }

        if (!hasResults)
        {
          // When no procedure passed the filters, the selection is cleared and
          // SelectedProcedureChanged is raised.
          SelectProcedure(null, null);
        }
      }
      finally
      {
        // Done in finally so painting resumes and ListUpdated is raised even if the rebuild
        // throws.
        EndUpdate();

        if (Items.Count > 0)
        {
          // Selection is applied 250 ms later. Because each rebuild stops the timer first, two
          // rebuilds 100 ms apart give one selection 250 ms after the second.
          InitialSelectionTimer.Start();
        }
        else
        {
          SelectedItem = null;
        }

        m_ListUpdatedManager.RaiseEvent(EventArgs.Empty, this);

        UpdateItemExtentAndToolTip();
      }
    }

    //! If two procedures have the same name, use their unique names.
    //! Only compare the subitems.
    private static void FixItemNameCollisions(
      IEnumerable<ProcedureRichListBoxItem> procedureItems)
    {
      // Rows are sorted by text so equal names sit next to each other, then each pair of
      // neighbours is compared ignoring case. Example: "Assay" and "assay" in one group both
      // switch to their UniqueName, while "Blank" keeps its text.
      var orderedItems = procedureItems.OrderBy(item => item.Text).ToList();
      ProcedureRichListBoxItem previousItem = null;

      foreach (var item in orderedItems)
      {
        if (previousItem != null &&
          string.Equals(item.Text, previousItem.Text,
          StringComparison.CurrentCultureIgnoreCase))
        {
          if (previousItem != null)
          {
            previousItem.Text = previousItem.UniqueName;
          }

          item.Text = item.UniqueName;
        }

        previousItem = item;
      }
    }

    private void RemoveUnusedTagCaptionItems()
    {
      // Exclude the Procedure caption item, if it is empty. The items are walked in a copy: removing a
      // caption and opening one change the list box's items.
      foreach (IRichListBoxItem itemTemp in Items.Cast<IRichListBoxItem>().ToList())
      {
        var captionItem = itemTemp as ProcedureRichListBoxCaptionItem;
        // Empty procedure captions are dropped; the remaining captions of the outlook style are
        // set open.
        if (captionItem != null && itemTemp.SubItems.Count <= 0)
        {
          Items.Remove(itemTemp);
        }
        else if (itemTemp is OutlookStyleRichListBoxCaptionItem)
        {
          ((OutlookStyleRichListBoxCaptionItem)itemTemp).IsGroupOpen = true;
        }
      }
    }

    private void CreateTagCaptionItems()
    {
      // Adds one caption per user tag, in the service's order and skipping any already present,
      // before procedures are added; CreateItem then finds these captions instead of appending new
      // ones.
      CmUserAccess cmUserAccess =
              AdminConsoleServices.GetService<CmUserAccess>();
      IEnumerable<String> eWorkflowTags = cmUserAccess.GetUserTags("eWorkflow");

      foreach (string tag in eWorkflowTags)
      {
        var captionItem = Items.OfType<ProcedureRichListBoxCaptionItem>()
          .FirstOrDefault(item => item.ProcedureTag.Equals(tag));
        if (captionItem == null)
        {
          captionItem = new ProcedureRichListBoxCaptionItem(tag);
          Items.Add(captionItem);
        }
      }
    }

    // Called after the list is filled, to either move the prior selection to a more forgiving
    // position, or default to the first procedure.
    private void MakeInitialSelection()
    {
      // Something is in the list.
      if (Items.Count > 0)
      {
        // Was the selection found by filtering, and did we select the first item?
        // If so, see if we can move it.
        if (InitialProcedureUri != null)
        {
          // Move the selection if found.
          SelectProcedure(InitialProcedureUri, InitialProcedureCaptionText);
          // The remembered values are cleared after one attempt, found or not, so later rebuilds
          // fall back to the current selection.
          InitialProcedureUri = null;
          InitialProcedureCaptionText = null;
        }

        // Nothing moved, so just select the first item.
        if (SelectedItem == null && SelectedProcedureItem == null &&
          Items.OfType<ProcedureRichListBoxItem>().Any())
        {
          SelectedItem = Items.OfType<ProcedureRichListBoxItem>().FirstOrDefault();
        }
      }
      else
      {
        // An empty list leaves nothing to select.
        SelectedItem = null;
      }
    }

    private IEnumerable<DiscoveryProcedureInfo> GetWorkingProcedures()
    {
      if (m_ProcedureList == null)
      {
        return Enumerable.Empty<DiscoveryProcedureInfo>();
      }

      // Discovery entries are deduplicated by URI first; knownUris then keeps vault entries from
      // duplicating them.
      var workingProcedures = m_ProcedureList
        .Distinct(new DistinctProcedureComparer()).SafeToList(false);

      var knownUris = new HashSet<Uri>(workingProcedures
        .Select(item => item.ProcedureUri), UriHelper.UriComparer);

      if (InitialProcedureUri != null)
      {
        // Make sure the vault is logged in.
        Uri uri = ContainedObjectsHelper.GetDataVaultUri(InitialProcedureUri);
        if (uri != null)
        {
          var statusManager = DataVaultStatusManagerHelper.GetDataVaultStatusManager(uri);
          if (statusManager != null && !statusManager.IsVaultAccessed)
          {
            // This will popup login dialog as needed.
            statusManager.CheckStatus();
          }
        }
      }


      // Adds procedures from each accessible database vault that is not a controller vault.
      // Discovery entries win over vault entries with the same URI.
      var vaults = new DataVaultBindingList()
        .Where(item => item.IsAccessible() &&
          item.Type == Data.Configuration.DataSourceType.Chromeleon7Database &&
          !item.IsControllerVault).ToList();
      foreach (var vault in vaults)
      {
        // Each vault's procedures are read inside its own bulk-loading scope, which is disposed
        // before the next vault.
        using (var scope = new BulkLoadingParentScope(vault))
        {
          try
          {
            foreach (Data.IProcedure procedure in vault.Procedures.OfType<Data.IProcedure>())
            {
              var uri = procedure.Url;

              if (!knownUris.Contains(uri))
              {
                workingProcedures.Add(new DiscoveryProcedureInfo
                {
                  ProcedureUri = uri,
                  State = procedure.State.ToString(),
                  Type = procedure.Type.Value,
                  Tags = procedure.Tags
                });
              }
            }
          }
          catch (Exception)
          {
            // Silently ignore if something goes wrong.
          }
        }
      }

      // Sorted before filtering, so the filtered sequence keeps this order; the order depends on
      // Grouping.
      workingProcedures.Sort(CustomProcedureComparer);

      // Both flags are computed over all working procedures, whatever the current view option and
      // text.
      HasLocalProcedures = workingProcedures.Any(procedure =>
        FilterProcedure(procedure, FilterBarViewOption.Local, string.Empty));

      HasFavoriteProcedures = workingProcedures.Any(procedure =>
        FilterProcedure(procedure, FilterBarViewOption.Favorites, string.Empty));

      var filtered =
        workingProcedures.Where(procedure =>
        FilterProcedure(procedure, ViewOption, FilterText));

      return filtered;
    }

    // Return true if passes filter.
    private bool FilterProcedure(
        DiscoveryProcedureInfo procedure, FilterBarViewOption filterOption, string filterText)
    {
      // Checks run in order and all must pass: known vault, controller vault hidden outside
      // service mode, view option, vault visibility, text in item name ignoring case, then each
      // non-empty filter list. Example: FilterTags [A, B] and procedure tags [B] passes the tag
      // check.
      Uri uri = procedure.ProcedureUri;

      // Must at least be a dataVault.
      Uri dataVaultUri = ContainedObjectsHelper.GetDataVaultUri(uri);
      if (dataVaultUri == null)
      {
        return false;
      }

      IDataSource dataVault;
      // Procedures of vaults missing from the cached map are always hidden.
      if (!DataVaultMap.TryGetValue(dataVaultUri, out dataVault) || dataVault == null)
      {
        return false;
      }

      // In bridge mode, need to hide the controller vault.
      if (dataVault != null && !UserProfiles.ServiceMode)
      {
        if (dataVault.IsControllerVault)
        {
          return false;
        }
      }

      bool passes = true;

      switch (filterOption)
      {
        case FilterBarViewOption.Local:
          passes = UriHelper.IsHostLocal(uri.Host);
          break;

        case FilterBarViewOption.Favorites:
          passes = FavoriteProcedures.Contains(uri);
          break;
      }

      passes = passes &&
          DataVaultBindingList.CanShowDataVault(dataVault);

      if (passes && !string.IsNullOrEmpty(filterText))
      {
        // Only the item name is searched, so text matching just the host or vault part of the URI
        // does not match.
        passes = uri.ItemName().Contains(filterText, StringComparison.CurrentCultureIgnoreCase);
      }

      if (passes && m_FilterStates.Count > 0)
      {
        passes = m_FilterStates.Contains(procedure.State);
      }

      if (passes && m_FilterTypes.Count > 0)
      {
        passes = m_FilterTypes.Contains(procedure.Type);
      }

      if (passes && m_FilterTags.Count > 0)
      {
        passes = m_FilterTags.Any(procedure.Tags.Contains);
      }

      if (passes && m_FilterDataVault.Count > 0)
      {
        // Compares the procedure's vault URI with the stored source URLs using Uri equality.
        passes = m_FilterDataVault.Contains(ContainedObjectsHelper.GetDataVaultUri(procedure.ProcedureUri));
      }

      return passes;
    }
    #endregion

    #region Sort and Compare Methods

    /// <summary>
    /// Null entries sort first. With vault grouping, local hosts come first and the rest is ordered
    /// by full URI; state grouping orders by state value. Type grouping puts first whichever type
    /// appears earlier in the ProcedureType declaration. Ties and other groupings fall back to name
    /// and then URI.
    /// </summary>
    private int CompareProcedure(DiscoveryProcedureInfo firstProcedure,
      DiscoveryProcedureInfo secondProcedure)
    {
      if (firstProcedure == null && secondProcedure == null)
      {
        return 0;
      }

      if (firstProcedure == null)
      {
        return -1;
      }

      if (secondProcedure == null)
      {
        return 1;
      }

      switch (Grouping)
      {
        case ProcedureListControl.EWorkflowGroupingOption.ByDataVault:
          #region Group by Data Vault
          {
            var firstIsLocal = UriHelper.IsHostLocal(firstProcedure.ProcedureUri.Host);
            var secondIsLocal = UriHelper.IsHostLocal(secondProcedure.ProcedureUri.Host);

            if (firstIsLocal && !secondIsLocal)
            {
              return -1;
            }
            else if (!firstIsLocal && secondIsLocal)
            {
              return 1;
            }

            return m_NameComparer.Compare(firstProcedure.ProcedureUri.ToString(),
              secondProcedure.ProcedureUri.ToString());
          }
          #endregion

        case ProcedureListControl.EWorkflowGroupingOption.ByState:
          #region Group by State
          {
            var firstState = ProcedureRichListBoxItem.GetProcedureState(firstProcedure.State);
            var secondState = ProcedureRichListBoxItem.GetProcedureState(secondProcedure.State);
            if (firstState != secondState)
            {
              return firstState.CompareTo(secondState);
            }
          }
          #endregion
          break;

        case ProcedureListControl.EWorkflowGroupingOption.ByType:
          #region Group by Type
          // Scans the enum in declaration order and returns on the first type either procedure
          // has. Types not in the enum fall through to the name comparison.
          if (string.Compare(firstProcedure.Type, secondProcedure.Type, StringComparison.Ordinal) != 0)
          {
            foreach (ProcedureType type in Enum.GetValues(typeof(ProcedureType)))
            {
              if (string.Compare(firstProcedure.Type, type.ToString(), StringComparison.Ordinal) == 0)
              {
                return -1;
              }
              if (string.Compare(secondProcedure.Type, type.ToString(), StringComparison.Ordinal) == 0)
              {
                return 1;
              }
            }
          }
          #endregion
          break;
      }

      // Sort by name or, if equal, by uri.
      if (string.Compare(firstProcedure.ProcedureUri.ItemName(),
            secondProcedure.ProcedureUri.ItemName(), StringComparison.Ordinal) != 0)
      {
        return m_NameComparer.Compare(firstProcedure.ProcedureUri.ItemName(),
          secondProcedure.ProcedureUri.ItemName());
      }

      return m_NameComparer.Compare(firstProcedure.ProcedureUri.ToString(),
        secondProcedure.ProcedureUri.ToString());
    }

    private int CompareCaptionItem(ProcedureRichListBoxCaptionItem item1,
      ProcedureRichListBoxCaptionItem item2)
    {
      // Only tag captions are ordered, by ordinal tag text; for other groupings every pair
      // compares equal.
      switch (Grouping)
      {
        case ProcedureListControl.EWorkflowGroupingOption.ByTag:
          #region Group by Tag
          return string.Compare(item1.ProcedureTag, item2.ProcedureTag, StringComparison.Ordinal);
        #endregion

        default:
          return 0;
      }
    }

    private void UpdateItemExtentAndToolTip()
    {
      foreach (RichListBoxItem item in Items.OfType<RichListBoxItem>())
      {
        {
          Size textSize = TextRenderer.MeasureText(item.Text, Font);

          // Example: margin 10, text width 180 and scrollbar width 17 need an extent of 207.
          // HorizontalExtent only grows here and never shrinks when long names disappear.
          int itemExtent = item.LeftMargin +
            textSize.Width + SystemInformation.VerticalScrollBarWidth;

          if (HorizontalExtent < itemExtent)
          {
            HorizontalExtent = itemExtent;
          }

          item.ToolTip = item.ToolTip;
        }
      }
    }

    public string GetListString(List<string> list)
    {
      // Joins entries with newlines. Example: ["a", "b"] gives "a\nb"; an empty list gives an
      // empty string.
      string listString = string.Empty;
      foreach (string cList in list)
      {
        if (listString != string.Empty)
        {
          listString += "\n";
        }
        listString += cList;
      }
      return listString;
    }

    /// <summary>
    /// Treats two infos as the same procedure when UriHelper.IsUriMatch matches their URIs; an info
    /// without a URI equals only itself.
    /// </summary>
    private class DistinctProcedureComparer : EqualityComparer<DiscoveryProcedureInfo>
    {
      public override bool Equals(DiscoveryProcedureInfo x,
        DiscoveryProcedureInfo y)
      {
        if (object.ReferenceEquals(x, y))
        {
          return true;
        }

        return ((x != null) && (y != null)
          && x.ProcedureUri != null && y.ProcedureUri != null
          && UriHelper.IsUriMatch(x.ProcedureUri, y.ProcedureUri));
      }

      public override int GetHashCode(DiscoveryProcedureInfo obj)
      {
        if (obj != null && obj.ProcedureUri != null)
        {
          return obj.ProcedureUri.GetHashCode();
        }

        return base.GetHashCode();
      }
    }
    #endregion

  }
}
