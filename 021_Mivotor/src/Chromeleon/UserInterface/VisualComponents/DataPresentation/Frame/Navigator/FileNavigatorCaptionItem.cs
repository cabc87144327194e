using System;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using System.Linq;
using System.Windows.Forms;
using Mivotor.Chromeleon.Data;
using Mivotor.Chromeleon.Data.WeakEvents;
using Mivotor.Chromeleon.Functionality.DataItemUtilities;
using Mivotor.Chromeleon.UserInterface.CommonControls.ContainedObjects;
using Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.Frame.ContextData;
using Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.Frame.Properties;
using Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.Frame.Transactions;
using Mivotor.Common.Controls;
using Mivotor.Common.Utilities;

namespace Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.Frame.Navigator
{
  public class FileNavigatorCaptionItem : NavigatorCaptionItem
  {
    private FileNavigationMode m_NavigationMode;
    private bool m_ChildrenHaveSaveButtons;
    private readonly IDataPresentationDataItems m_DataItems;
    private DataItemObserver m_MainItemObserver;
    private readonly Timer m_SyncContextTimer;
    private static readonly Color s_ExternalFileDataTextColor = Color.Blue;

    public FileNavigatorCaptionItem(IDataPresentationEnvironment environment, FileNavigationMode navigationMode, bool childrenHaveSaveButtons, IDataPresentationDataItems dataItems)
      : base(environment)
    {
      m_NavigationMode = navigationMode;
      m_ChildrenHaveSaveButtons = childrenHaveSaveButtons;
      m_DataItems = dataItems;

      switch (m_NavigationMode)
      {
        case FileNavigationMode.ProcessingMethods:
          Text = Resources.NAME_CAPTION_PROCESSING_METHODS;
          ContextHelper.ProcessingMethodChanged += Context_ProcessingMethodChanged;
          break;
        case FileNavigationMode.DataPresentationLayouts:
          Text = Resources.NAME_CAPTION_DATA_PRESENTATION_LAYOUTS;
          ContextHelper.DataPresentationLayoutChanged += Context_DataPresentationLayoutChanged;
          AddPropertyChangedEventHandlerForContainer();
          break;
        case FileNavigationMode.ReportDefinitions:
          Text = Resources.NAME_CAPTION_REPORT_DEFINITIONS;
          ContextHelper.ReportDefinitionChanged += Context_ReportDefinitionChanged;
          AddPropertyChangedEventHandlerForContainer();
          break;
        case FileNavigationMode.ElectronicReports:
          Text = Resources.NAME_CAPTION_ELECTRONIC_REPORTS;
          ContextHelper.ElectronicReportChanged += Context_ElectronicReportChanged;
          break;
        case FileNavigationMode.InstrumentMethods:
          Text = Resources.NAME_CAPTION_INSTRUMENT_METHODS;
          ContextHelper.InstrumentMethodChanged += Context_InstrumentMethodChanged;
          break;
        case FileNavigationMode.SpectralLibraries:
          Text = Resources.NAME_CAPTION_SPECTRAL_LIBRARIES;
          ContextHelper.SpectralLibraryChanged += Context_SpectralLibraryChanged;
          break;
      }

      // The timer is created before SyncWithContext is called below, which starts it; the first
      // rebuild therefore happens on the first tick, not in the constructor.
      m_SyncContextTimer = new Timer();
      m_SyncContextTimer.Tick += OnSyncTimerTick;
      m_SyncContextTimer.Interval = 500;

      SyncWithContext();

      // We need to listen to the OnSampleChanged event to handle the case of switching instruments.
      // Until the upgrade to .NET Framework 4.0 this can't be covered by any of the other context changed events.
      // (Note: IDataSource.DataItems could change and that event does cover data instruments but the dependency
      //        property DataSource is not implemented. Only MultiDataSourceDockPage has the DataSource implemented.
      //        This pages existence is questionable and therefore we will not implement the property and maybe
      //        eliminate the whole page.)
      environment.Context.OnSampleChanged += Context_OnSampleChanged;

#pragma warning disable 618 // disable obsolete warning (Environment.DataItems is marked "Obsolete ... only for internal use in the Torrerix UI.)
      environment.DataItems.ModifiedDataItemListChanged += DataItems_ModifiedDataItemListChanged;
#pragma warning restore 618
    }

    /// <summary>
    /// Passes no data items on to the sub items.
    /// </summary>
    public FileNavigatorCaptionItem(IDataPresentationEnvironment environment, FileNavigationMode navigationMode, bool childrenHaveSaveButtons)
      : this(environment, navigationMode, childrenHaveSaveButtons, null)
    {
    }

    private IDataItem CurrentItem
    {
      get
      {
        switch (m_NavigationMode)
        {
          case FileNavigationMode.ProcessingMethods:
            return ContextHelper.FindActiveProcessingMethod();
          case FileNavigationMode.DataPresentationLayouts:
            return ContextHelper.CurrentDataPresentationLayout;
          case FileNavigationMode.ReportDefinitions:
            return ContextHelper.CurrentReportDefinition;
          case FileNavigationMode.ElectronicReports:
            return ContextHelper.CurrentElectronicReport;
          case FileNavigationMode.InstrumentMethods:
            return ContextHelper.FindActiveInstrumentMethod();
          case FileNavigationMode.SpectralLibraries:
            return ContextHelper.CurrentSpectralLibrary;
          default:
            return null;
        }
      }
    }

    /// <summary>
    /// Gives the container's preferred layout or report definition only when that name is really in
    /// its collection, the injection query first and then the sequence; any other mode yields null.
    /// </summary>
    private IDataItem PreferredItem
    {
      get
      {
        switch (m_NavigationMode)
        {
          case FileNavigationMode.DataPresentationLayouts:
            IInjectionQueryDataItem iqdi = ContextHelper.CurrentInjectionQuery;
            if (iqdi != null && iqdi.DataPresentationLayouts.ContainsKey(iqdi.PreferredDataPresentationLayoutName))
            {
              return iqdi.PreferredDataPresentationLayout;
            }
            ISequence sequence = ContextHelper.CurrentSequence;
            if (sequence != null && sequence.DataPresentationLayouts.ContainsKey(sequence.PreferredDataPresentationLayoutName))
            {
              return sequence.PreferredDataPresentationLayout;
            }
            break;
          case FileNavigationMode.ReportDefinitions:
            iqdi = ContextHelper.CurrentInjectionQuery;
            if (iqdi != null && iqdi.ReportDefinitions.ContainsKey(iqdi.PreferredReportDefinitionName))
            {
              return iqdi.PreferredReportDefinition;
            }
            sequence = ContextHelper.CurrentSequence;
            if (sequence != null && sequence.ReportDefinitions.ContainsKey(sequence.PreferredReportDefinitionName))
            {
              return sequence.PreferredReportDefinition;
            }
            break;
        }
        return null;
      }
    }

    /// <summary>
    /// Unlike PreferredItem, this returns the URL built from the preferred name even when no such
    /// item exists, so GetAllDataItems can list it as an external entry.
    /// </summary>
    private Uri PreferredItemUrl
    {
      get
      {
        switch (m_NavigationMode)
        {
          case FileNavigationMode.DataPresentationLayouts:
            IInjectionQueryDataItem iqdi = ContextHelper.CurrentInjectionQuery;
            if (iqdi != null)
            {
              return UriHelper.ConvertToUri(iqdi.PreferredDataPresentationLayoutName, UriKind.Absolute);
            }
            ISequence sequence = ContextHelper.CurrentSequence;
            if (sequence != null)
            {
              return UriHelper.ConvertToUri(sequence.PreferredDataPresentationLayoutName, UriKind.Absolute);
            }
            break;
          case FileNavigationMode.ReportDefinitions:
            iqdi = ContextHelper.CurrentInjectionQuery;
            if (iqdi != null)
            {
              return UriHelper.ConvertToUri(iqdi.PreferredReportDefinitionName, UriKind.Absolute);
            }
            sequence = ContextHelper.CurrentSequence;
            if (sequence != null)
            {
              return UriHelper.ConvertToUri(sequence.PreferredReportDefinitionName, UriKind.Absolute);
            }
            break;
        }
        return null;
      }
    }

    public Font ExternalFileDataFont
    {
      get;
      set;
    }

    private static int FindInList(List<FileData> dataList, IDataItem dataItem)
    {
      for (int i = 0; i < dataList.Count; i++)
      {
        if (dataList[i].DataItem == dataItem)
        {
          return i;
        }
      }
      return -1;
    }

    /// <summary>
    /// Detaches the loading-state handler before dropping an external entry so the dropped entry no
    /// longer reaches this caption item.
    /// </summary>
    private bool RemoveFromList(List<FileData> dataList, IDataItem dataItem)
    {
      int index = FindInList(dataList, dataItem);
      if (index < 0)
      {
        return false;
      }
      var dataListItem = dataList[index] as ExternalFileData;
      if (dataListItem != null)
      {
        dataListItem.LoadingStateChanged -= ExternalFileDataOnLoadingStateChanged;
      }
      dataList.RemoveAt(index);
      return true;
    }

    /// <summary>
    /// Marks the entry equal to the current item as selected and the preferred entry as emphasized;
    /// external entries also get the external font and colour, plus a not-available overlay and
    /// tooltip until they are loaded.
    /// </summary>
    private void UpdateItemState(FileNavigatorItem item, IDataItem currentItem, IDataItem preferredItem, Uri preferredItemUrl)
    {
      var isSelected = (item.FileData.DataItem == currentItem);
      if (item.Selected != isSelected)
      {
        item.Selected = isSelected;
        item.Invalidate();
      }
      bool isPreferred = false;
      if (preferredItem != null)
      {
        isPreferred = item.FileData.DataItem == preferredItem;
      }
      else if (item.FileData.DataItem != null)
      {
        isPreferred = item.FileData.DataItem.Url.Equals(preferredItemUrl);
      }
      Font font = isPreferred ? EmphasizedItemFont : ItemFont;
      if (item.Font != font)
      {
        item.Font = font;
        item.Invalidate();
      }

      var itemData = item.FileData as ExternalFileData;
      if (itemData != null)
      {
        // The external font overrides the emphasized or normal font set just above, and is set
        // without checking whether it changed.
        if (ExternalFileDataFont != null)
        {
          item.Font = ExternalFileDataFont;
          item.ForeColor = s_ExternalFileDataTextColor;
          item.Invalidate();
        }

        if (itemData.LoadingState == ExternalObjectLoadingState.Available)
        {
          item.Image = itemData.Image;
          item.ToolTip = itemData.ToolTip;
          item.Invalidate();
        }
        else
        {
          item.Image = ImageHelper.CreateImageOverlay(itemData.Image, Resources.NotAvailable_8x8);
          item.ToolTip = itemData.ExternalObjectUrl + " is currently not available";
          item.Invalidate();
        }
      }
    }

    private FileNavigatorItem FindNavigatorItem(FileData fileData)
    {
      foreach (FileNavigatorItem item in SubItems)
      {
        if (item.FileData == fileData)
        {
          return item;
        }
      }
      return null;
    }

    /// <summary>
    /// Context events often come in bursts, so this only starts the 500 ms timer and the rebuild
    /// runs once on the tick; further calls while the timer is running add nothing.
    /// </summary>
    private void SyncWithContext()
    {
      // If IsDisposed returns false then ListBox is guaranteed to be non-null (also if there
      // are multithreading issues)
      if (IsDisposed || (Environment != null && Environment.State != null
                         && Environment.State.EnvironmentState == EnvironmentState.StudioClosing))
      {
        return;
      }

      // Calling Start on a running Timer would restart its interval, so an already running timer
      // is left alone and a steady stream of events cannot hold off the sync forever.
      if (!m_SyncContextTimer.Enabled)
      {
        m_SyncContextTimer.Start();
      }
    }

    /// <summary>
    /// Does the actual rebuild: keeps sub items whose data item is still listed and refreshes their
    /// state, creates sub items for new entries, removes stale ones, reorders, then restores the
    /// group state and scroll position.
    /// </summary>
    private void SyncWithContextImpl()
    {
      // If IsDisposed returns false then ListBox is guaranteed to be non-null (also if there
      // are multithreading issues)
      if (IsDisposed || (Environment != null && Environment.State != null
                         && Environment.State.EnvironmentState == EnvironmentState.StudioClosing))
      {
        return;
      }

      try
      {
        if (Owner != null)
        {
          Owner.BeginUpdate();
        }

        List<FileData> dataList = GetAllDataItems();
        var dataItemList = new List<IDataItem>(dataList.Cast<FileData>().Where(data => data.DataItem != null).Select(data => data.DataItem));
        {
          var subItemsToRemove = new List<FileNavigatorItem>();
          var currentItem = CurrentItem;
          var preferredItem = PreferredItem;
          var preferredItemUrl = PreferredItemUrl;
          int oldCount = SubItems.Count;

          // Remove items which are not in the list any longer
          foreach (FileNavigatorItem item in SubItems)
          {
            var dataItem = item.FileData.DataItem;
            if (dataItem != null)
            {
              if (dataItemList.IndexOf(dataItem) < 0)
              {
                subItemsToRemove.Add(item);
              }
              else
              {
                UpdateItemState(item, currentItem, preferredItem, preferredItemUrl);
                item.SpecialDoubleClickSupport = SpecialDoubleClickSupport;
                // Taking the entry out of dataList here leaves only entries without a sub item, so
                // AddDataItemsAsSubItems further down creates no duplicates.
                RemoveFromList(dataList, item.FileData.DataItem);
              }
            }
            else
            {
              // Sub items without a data item (external files) are always dropped and built again
              // from dataList, because GetAllDataItems gives every external entry a fresh object.
              subItemsToRemove.Add(item);
            }
          }

          // The top index is read before adding and removing sub items so the scroll position can
          // be put back afterwards.
          int topIndex = Owner != null ? Owner.TopIndex : 0;

          // Create new controls for items not contained in the list
          AddDataItemsAsSubItems(dataList, currentItem);

          // Remove items which are not needed any longer
          RemoveSubItems(subItemsToRemove);

          switch (m_NavigationMode)
          {
            case FileNavigationMode.ProcessingMethods:
            case FileNavigationMode.ReportDefinitions:
            case FileNavigationMode.DataPresentationLayouts:
              SubItems = ApplyOrder(SubItems, dataItemList);
              break;
          }

          int newCount = SubItems.Count;
          if (Owner != null)
          {
            bool isGroupOpen = IsGroupOpen;
            // An empty group is closed; a group that goes from no entries to some entries is
            // opened; otherwise the open state stays as the user left it.
            if (SubItems.Count == 0)
            {
              isGroupOpen = false;
            }
            else if (oldCount == 0 && newCount > 0)
            {
              isGroupOpen = true;
            }
            // This invalidates the top index, we must set it after this.
            CloseGroup();
            IsGroupOpen = isGroupOpen;
            Owner.TopIndex = topIndex;
          }
        }
      }
      finally
      {
        if (Owner != null)
        {
          Owner.EndUpdate();
          Owner.Refresh();
        }
      }
    }

    private IList<IRichListBoxItem> ApplyOrder(IList<IRichListBoxItem> subItems, List<IDataItem> dataItems)
    {
      var resultItems = new List<IRichListBoxItem>();
      // Keys are data items, so two sub items sharing one data item would make ToDictionary throw;
      // sub items without a data item (external files) are left out here and added after the
      // ordered ones.
      var dataItemToRichListBoxItem = subItems
        .Where(item => ((FileNavigatorItem) item).FileData.DataItem != null)
        .ToDictionary(item => ((FileNavigatorItem) item).FileData.DataItem);

      // Add all IDataItems in the order as defined in dataItems.
      resultItems.AddRange(dataItems.Select(dataItem => dataItemToRichListBoxItem[dataItem]).ToList());

      // Add ExternalFileData objects at the end.
      resultItems.AddRange(subItems.Where(item => ((FileNavigatorItem)item).FileData.DataItem == null));

      return resultItems;
    }
    private void RemoveSubItems(List<FileNavigatorItem> subItemsToRemove)
    {
      foreach (FileNavigatorItem subItemToRemove in subItemsToRemove)
      {
        subItemToRemove.ButtonClicked -= SubItemButtonClicked;
        subItemToRemove.KeyAction -= SubItemKeyAction;
        subItemToRemove.Dispose();
        SubItems.Remove(subItemToRemove);

        // We should use the "public" methods of RichListBox always to access the underlying control directly because
        // RichListBox.RemoveItem must be used if RichListBox.UpdateWindowMode is set to UpdateWindowMode.FreezeUpdate.
        // But RichListBox.RemoveItem is declared as public new method (where "new" means "hides the inherited members")
        // and hides also the RichListBoxItem.Remove method that must be called in that case. Hence, to simplify
        // keep the UpdateWindowMode presently always UpdateWindowMode.AutoRepaint and avoid surprises we will call
        // Owner.Items directly.
        Owner.Items.Remove(subItemToRemove);
      }
    }

    /// <summary>
    /// The injection query comes before the sequence as the container whose children are listed.
    /// </summary>
    private IParentItem FindActiveContainerItem()
    {
      IParentItem result = ContextHelper.CurrentInjectionQuery;
      if (result == null)
      {
        result = FindActiveSequence();
      }
      return result;
    }

    /// <summary>
    /// Falls back to the first sequence among the current sample's ancestors when no sequence is
    /// current.
    /// </summary>
    private ISequence FindActiveSequence()
    {
      ISequence result = ContextHelper.CurrentSequence;
      if (result != null)
      {
        return result;
      }
      var injection = ContextHelper.CurrentSample;
      if (injection != null)
      {
        for (IDataItem ancestor = injection.Parent; ancestor != null; ancestor = ancestor.Parent)
        {
          result = ancestor as ISequence;
          if (result != null)
          {
            return result;
          }
        }
      }
      return null;
    }

    /// <summary>
    /// Only the container current at construction is observed; a later switch of container does not
    /// move the observer.
    /// </summary>
    private void AddPropertyChangedEventHandlerForContainer()
    {
      var mainItem = ContextHelper.CurrentInjectionQuery as IDataItem ?? ContextHelper.CurrentSequence;
      if (mainItem != null)
      {
        m_MainItemObserver = new DataItemObserver(mainItem);
        m_MainItemObserver.RegisterAnyPropertyChangeHandler(CurrentMainItem_PropertyChanged);
      }
    }

    #region GetAllDataItems implementation based on C# 3.0 list creation
    /// <summary>
    /// Creates list of objects stored in a Torrerix data aggregation container. Example: filters for 
    /// instrument method are not supported for sequences by the function itself.
    /// </summary>
    /// <returns>List of all objects contained in a data container which are supported by this file navigator item.</returns>
    protected virtual List<FileData> GetAllDataItems()
    {
      // Entries are keyed by data item Id so an item reached by several paths (locked, current,
      // container child, modified, preferred) is listed only once; the first path wins, which is
      // why the locked processing method is added first.
      var items = new Dictionary<Guid, FileData>();
      AddLockedItemIfResolvedViaLockedInjection(items);

      var containerItem = FindActiveContainerItem();
      if (CurrentItem != null && !CurrentItem.Deleted)
      {
        // The current item is listed as a normal entry only when it belongs to the active
        // container, or when there is no container; otherwise only report definitions and layouts
        // show up, as external entries by URL.
        if (CurrentItem.Parent == containerItem || containerItem == null)
        {
          AddFileDataIfNotKnown(items, CurrentItem, false);
        }
        else
        {
          if (CurrentItem is IReportDefinition || CurrentItem is IDataPresentationLayout)
          {
            AddExternalFileDataIfNotKnown(items, CurrentItem.Url, false);
          }
        }
      }

      if (containerItem != null)
      {
        AddFileDataIfNotKnown(items, containerItem.Children, containerItem);
      }

      AddFileDataIfNotKnown(items, Environment.DataItems.AllModifiedDataItems, containerItem);
      var preferredItem = PreferredItem;
      if (preferredItem != null)
      {
        AddFileDataIfNotKnown(items, preferredItem, false);
      }
      else
      {
        var itemUrl = PreferredItemUrl;
        if (itemUrl != null)
        {
          AddExternalFileDataIfNotKnown(items, itemUrl, false);
        }
      }

      var dataList = new List<FileData>(items.Values);
      // Sorting by name, case-insensitive and by the current culture, sets the list order for the
      // modes that ApplyOrder reorders.
      dataList.Sort(new FileDataComparer());
      return dataList;
    }

    private class FileDataComparer : IComparer<FileData>
    {
      private const int x_smaller_y = -1;
      private const int x_equals_y = 0;
      private const int x_greater_y = 1;

      /// <summary>
      /// Compares by name alone, so entries with equal names keep no defined relative order because
      /// List.Sort is not stable.
      /// </summary>
      public int Compare(FileData x, FileData y)
      {
        return string.Compare(x.Name, y.Name, true, CultureInfo.CurrentCulture);
      }
    }

    private void AddLockedItemIfResolvedViaLockedInjection(Dictionary<Guid, FileData> dict)
    {
      // Only in processing method mode: the method of a locked single injection is always listed
      // and marked locked, even if it does not belong to the active container.
      switch (m_NavigationMode) // Only needed for current processing method
      {
        case FileNavigationMode.ProcessingMethods:
          var injection = ContextHelper.CurrentSample;
          if (injection != null && injection.SingleInjectionLocked)
          {
            var processingMethod = injection.TryGetProcessingMethod();
            AddFileDataIfNotKnown(dict, processingMethod, true);
          }
          break;
      }
    }

    private void AddFileDataIfNotKnown(Dictionary<Guid, FileData> dict, IEnumerable<IDataItem> items, IParentItem containerItem)
    {
      foreach (var dataItem in items)
      {
        // Items without a parent, or with the container as parent, are listed directly; items held
        // by another container show up only as external entries, and never when they are
        // containers themselves.
        if (dataItem.Parent == containerItem || containerItem == null || dataItem.Parent == null)
        {
          AddFileDataIfNotKnown(dict, dataItem, false);
        }
        else
        {
          if (!(dataItem is IParentItem) && AcceptDataObject(dataItem))
          {
            AddExternalFileDataIfNotKnown(dict, dataItem.Url, false);
          }
        }
      }
    }

    private void AddFileDataIfNotKnown(Dictionary<Guid, FileData> dict, IDataItem item, bool isLocked)
    {
      if (item != null)
      {
        Guid guid = item.Id;
        if (!dict.ContainsKey(guid) && AcceptDataObject(item))
        {
          dict.Add(guid, new FileData(item, isLocked));
        }
      }
    }

    private void AddExternalFileDataIfNotKnown(Dictionary<Guid, FileData> dict, Uri itemUrl, bool isLocked)
    {
      if (itemUrl != null)
      {
        // A new Guid is used as key because external entries have no data item Id; duplicates are
        // kept out by comparing URLs instead of keys.
        Guid guid = Guid.NewGuid();
        // Only external entries are compared here, so a URL that an ordinary entry already holds
        // can still get an external entry.
        if (dict.Values.Any(f => f is ExternalFileData && UriHelper.IsUriMatch(((ExternalFileData)f).ExternalObjectUrl, itemUrl)) == false)
        {
          var fileData = new ExternalFileData(itemUrl);
          dict.Add(guid, fileData);
          fileData.LoadingStateChanged += ExternalFileDataOnLoadingStateChanged;
        }
      }
    }

    private bool AcceptDataObject(IDataItem dataItem)
    {
      if (dataItem == null)
      {
        return false;
      }
      if (dataItem.Deleted)
      {
        return false;
      }
      switch (m_NavigationMode)
      {
        case FileNavigationMode.ProcessingMethods:
          return dataItem is IProcessingMethod;
        case FileNavigationMode.DataPresentationLayouts:
          return dataItem is IDataPresentationLayout;
        case FileNavigationMode.ReportDefinitions:
          return dataItem is IReportDefinition;
        case FileNavigationMode.ElectronicReports:
          return dataItem is IElectronicReport;
        case FileNavigationMode.InstrumentMethods:
          return dataItem is IInstrumentMethod;
        case FileNavigationMode.SpectralLibraries:
          return dataItem is ISpectraLibrary;
        default:
          return false;
      }
    }

    private void AddDataItemsAsSubItems(IEnumerable<FileData> dataList, IDataItem currentDataItem)
    {
      foreach (FileData fileData in dataList)
      {
        FileNavigatorItem item = CreateFileNavigatorItem(Environment, fileData, m_ChildrenHaveSaveButtons, m_DataItems, this);
        item.Font = ItemFont;
        item.Selected = (fileData.DataItem == currentDataItem);
        item.ToolTip = fileData.ToolTip;

        // UpdateItemState re-reads the current and preferred items for every new sub item, though
        // the selection was already set just above from currentDataItem.
        UpdateItemState(item, CurrentItem, PreferredItem, PreferredItemUrl);
        SubItems.Add(item);

        item.ButtonClicked += SubItemButtonClicked;
        item.KeyAction += SubItemKeyAction;
      }
    }

    protected virtual FileNavigatorItem CreateFileNavigatorItem(IDataPresentationEnvironment env,
                                                                FileData fileData,
                                                                bool hasSaveButton,
                                                                IDataPresentationDataItems dataItems,
                                                                FileNavigatorCaptionItem parent)
    {
      return new FileNavigatorItem(env, fileData, hasSaveButton, dataItems, parent);
    }

    #endregion

    private void LoadDataItemOf(FileNavigatorItem item)
    {
      if (item == null)
      {
        return;
      }

      if (item.FileData == null)
      {
        return;
      }

      item.LoadDataItem();
    }

    protected override void OnFontChanged(EventArgs e)
    {
      base.OnFontChanged(e);

      // If we have collapsed the list we don't need to update the bold font.
      // This is exactly the problem mentioned with issue 610906: The font got
      // emphasized when toggling the display of the tab items because this method
      // was called as the value of ItemFont got recalculated. Which happens
      // only when the instrument method (and the corresponding data instrument)
      // is transfered to the new instrument (and the new data instrument).
      var emphasized = PreferredItem;
      // Emphasis is reapplied only while the group is open and a preferred item exists; a
      // collapsed list keeps its fonts.
      if (emphasized != null && IsGroupOpen)
      {
        foreach (FileNavigatorItem item in SubItems)
        {
          // With no emphasized font available, every entry falls back to the normal item font.
          var isEmphasized = (EmphasizedItemFont != null) && (item.FileData.DataItem == emphasized);
          var font = isEmphasized ? EmphasizedItemFont : ItemFont;
          if (item.Font != font)
          {
            item.Font = font;
            item.Invalidate();
          }
        }
      }
    }

    /// <summary>
    /// Stopping and detaching the timer keeps a pending tick from rebuilding after disposal. The
    /// context and data item event subscriptions made in the constructor are removed here.
    /// </summary>
    protected override void Dispose(bool disposing)
    {
      if (disposing)
      {
        ContextHelper.ProcessingMethodChanged -= Context_ProcessingMethodChanged;
        ContextHelper.DataPresentationLayoutChanged -= Context_DataPresentationLayoutChanged;
        ContextHelper.ReportDefinitionChanged -= Context_ReportDefinitionChanged;
        ContextHelper.ElectronicReportChanged -= Context_ElectronicReportChanged;
        ContextHelper.InstrumentMethodChanged -= Context_InstrumentMethodChanged;
        ContextHelper.SpectralLibraryChanged -= Context_SpectralLibraryChanged;
        Environment.Context.OnSampleChanged -= Context_OnSampleChanged;
        Environment.DataItems.ModifiedDataItemListChanged -= DataItems_ModifiedDataItemListChanged;

        if (m_MainItemObserver != null)
        {
          m_MainItemObserver.UnregisterAnyPropertyChangeHandler();
        }

        m_SyncContextTimer.Stop();
        m_SyncContextTimer.Tick -= OnSyncTimerTick;
        m_SyncContextTimer.Dispose();
      }

      base.Dispose(disposing);
    }

    private void Context_OnSampleChanged(object sender, ContextData.SampleContextData.EventArgs e)
    {
      // As for SequenceQueries the whole queries must be reloaded instead of just the sequence for anWorkDone
      // event, a problem occurs posing that the EventHandler that executes SetCurrentSequence within the
      // property LineUp.SelectedInjectionQueryChanged is called after the actual event QueryChanged of
      // SequenceQueries has been invoked. Therefore the Frame event environment.Context.OnSampleChanged of
      // SampleContextData gets invoked when SetCurrentSequence is called internally by LineUp. As the
      // internal functions of ContextHelper operate inconsistently at this point, we have to prevent
      // SyncWithContext() in this case. The behaviour of the workspace with the current TorrerixUI will
      // be equivalent to the behaviour chromatogram forms had in version 6.6, when the workspace had just
      // been supplied by the Chromatogram Data View.
      if (e.SampleContextData.Sample == null && ContextHelper.IsSequenceReloading)
      {
        // Skip SyncWithContext() - event chain will be called by LineUp as soon as SetCurrentSequence
        // has assigned the new sequence -> this in turn leads to OnSampleChanged being invoked with
        // e.SampleContextData.Sample != null
        return;
      }
      SyncWithContext();
    }

    private void Context_ReportDefinitionChanged(object sender, ContextData.OtherContextData.EventArgs e)
    {
      SyncWithContext();
    }

    private void Context_ElectronicReportChanged(object sender, ContextData.OtherContextData.EventArgs e)
    {
      SyncWithContext();
    }

    private void Context_DataPresentationLayoutChanged(object sender, ContextData.OtherContextData.EventArgs e)
    {
      SyncWithContext();
    }

    private void Context_InstrumentMethodChanged(object sender, ContextData.OtherContextData.EventArgs e)
    {
      SyncWithContext();
    }

    private void Context_ProcessingMethodChanged(object sender, ContextData.OtherContextData.EventArgs e)
    {
      SyncWithContext();
    }

    private void Context_SpectralLibraryChanged(object sender, ContextData.OtherContextData.EventArgs e)
    {
      SyncWithContext();
    }

    private void CurrentMainItem_PropertyChanged(IDataItem dataItem)
    {
      SyncWithContext();
    }

    private void SubItemButtonClicked(object sender, RichListBoxItemEventArgs e)
    {
      var subItem = e.Item as FileNavigatorItem;
      if (subItem == null)
      {
        return;
      }

      // Save runs on mouse down and only for the save button; load runs on mouse up anywhere on
      // the entry.
      if (e.Action == RichListBoxItemEventArgs.ActionType.MouseDown) // Save
      {
        if (e.Control == subItem.SaveButton)
        {
          subItem.SaveDataItem();
        }
      }
      else if (e.Action == RichListBoxItemEventArgs.ActionType.MouseUp) // Load
      {
        LoadDataItemOf(subItem);
      }
    }

    private void SubItemKeyAction(object sender, RichListBoxItemKeyEventArgs e)
    {
      var subItem = e.Item as FileNavigatorItem;
      // Space loads the entry just like a click, and the key is marked handled so it goes no
      // further.
      if (subItem != null && e.Key.KeyCode == Keys.Space)
      {
        LoadDataItemOf(subItem);
        e.Handled = true;
      }
    }

    private void DataItems_ModifiedDataItemListChanged(object sender, DataItemListEventArgs e)
    {
      // Profiling TorrerixUI showed that IRichListBoxItem.Equals as called by List<IRichListBoxItem>.Contains costs
      // roughly about 30% of the overall running time of TorrerixUI.
      // First, we moved half way forwards to an implementation of IRichListBoxItem.Equals
      // other than List<IRichListBoxItem>.Find. Although List<IRichListBoxItem>.Find like
      // any IndexOf method performs all items, possibly the question goes, why does this function
      // not accepts an IEqualityComparer<IRichListBoxItem>? The FindIndex function ended up being
      // a method having the same profile as IndexOf, but this method lives in the namespace of the
      // sender of this event. As it is private in our implementation and will be called only once,
      // this solution does not pollute the API of RichListBox. Still the name was seen likely to be
      // overloaded and therefore we named it FindItem.
      // In a second step we replaced our new FindItem solution with the dictionary solution below.

      // Command search only IDataItems matching our filter and replace querying the external data items
      var subItemTable = new Dictionary<IDataItem, int>();
      foreach (FileNavigatorItem subItem in SubItems)
      {
        if (subItem.FileData.DataItem != null)
        {
          // A dictionary gives constant-time lookups here instead of scanning the sub item list
          // for each modified item.
          subItemTable[subItem.FileData.DataItem] = 1;
        }
      }

      // And the same way for the modified item, search only IDataItems matching our filter
      bool needsUpdate = false;
      foreach (IDataItem modified in e.DataItems)
      {
        // A sync is needed when a modified item is already listed, or when it fits this mode and
        // could be added.
        if (subItemTable.ContainsKey(modified) || AcceptDataObject(modified))
        {
          needsUpdate = true;
          break;
        }
      }
      if (needsUpdate)
      {
        SyncWithContext();
      }
    }

    /// <summary>
    /// Refreshes just the one sub item whose external file changed loading state, without a full
    /// rebuild.
    /// </summary>
    private void ExternalFileDataOnLoadingStateChanged(object sender, EventArgs eventArgs)
    {
      var dataItem = sender as ExternalFileData;
      if (dataItem != null)
      {
        var navigatorItem = FindNavigatorItem(dataItem);
        if (navigatorItem != null)
        {
          UpdateItemState(navigatorItem, CurrentItem, PreferredItem, PreferredItemUrl);
          navigatorItem.UpdateSaveButtonState();
        }
      }
    }

    /// <summary>
    /// The timer is stopped before the rebuild so it fires only once per batch of context changes.
    /// </summary>
    private void OnSyncTimerTick(object sender, EventArgs e)
    {
      m_SyncContextTimer.Stop();
      SyncWithContextImpl();
    }
  }
}
