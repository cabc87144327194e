using System;
using System.Collections.Generic;
using Mivotor.Chromeleon.Data;
using System.Windows.Forms;
using Mivotor.Common.Utilities;
using Mivotor.Chromeleon.UserInterface.CommonControls.ClipboardManager;
using System.Drawing;
using System.Linq;
using Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.Frame.ContextData;

namespace Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.Frame
{
  /// <summary>
  /// Provides common functionalities for Studio drag/drop and undo/redo/copy/paste scenarios
  /// </summary>
  internal class StudioDragDropHelper
  {
    #region Drag/Drop related methods

    /// <summary>
    /// Initiates drag drop procedure with a single Chromeleon data item.
    /// </summary>
    /// <param name="dataItem"></param>
    /// <param name="allowedEffects"></param>
    public static void InitiateDragDrop(IDataItem dataItem, DragDropEffects allowedEffects, Font font)
    {
      IDataItem[] items = new IDataItem[] { dataItem };
      InitiateDragDrop(items, allowedEffects, font);
    }

    /// <summary>
    /// Initiates drag drop procedure with Chromeleon data items.
    /// </summary>
    /// <param name="dataItems"></param>
    /// <param name="allowedEffects"></param>
    public static void InitiateDragDrop(IEnumerable<IDataItem> dataItems, DragDropEffects allowedEffects, Font font)
    {
      // The drag image is disposed when DoDragDrop returns, so it must not be kept by the drop
      // target.
      using (Bitmap image = DragDropHelper.CreatePictorialDragImage(dataItems, font))
      {
        VirtualFileDataObject ddObject = new VirtualFileDataObject();

        // Only the item URIs travel in the data object; drop targets resolve them again through
        // the item cache.
        IEnumerable<Uri> uris = dataItems.Select(item => item.Url);
        DragDropHelper.SetUriData(ddObject, uris);
        DragDropHelper.InitiateDragDrop(ddObject, allowedEffects, image);
      }
    }

    /// <summary>
    /// Tries to get the Chromeleon data items from a drag drop procedure, e.g. from a Clipboard.
    /// Returns null, if no Chromeleon data items are found.
    /// </summary>
    /// <param name="data"></param>
    /// <returns></returns>
    public static IList<IDataItem> TryGetDataItems(IDataObject data)
    {
      // Returns null, never an empty list, when nothing resolvable is present; callers must test
      // for null.
      if (DragDropHelper.GetUriDataPresent(data) == false) { return null; }

      IEnumerable<Uri> uris = DragDropHelper.GetUriData(data);
      if (uris != null)
      {
        List<IDataItem> result = new List<IDataItem>();
        foreach (Uri uri in uris)
        {
          IDataItem dataItem = TryGetDataItem(uri);
          // URIs that cannot be resolved are skipped silently, so a partly valid drop still yields
          // the valid items.
          if (dataItem != null) { result.Add(dataItem); }
        }

        if (result.Count > 0) { return result; }
      }

      // We have found no URIs or no Data items
      return null;
    }

    /// <summary>
    /// Finds dropable IInjection items in the input list
    /// </summary>
    /// <param name="dataItems">Input list of Chromeleon data items.</param>
    /// <param name="contextHelper">Context helper of the current frame.</param>
    /// <returns></returns>
    public static IList<IInjection> FilterDragDropInjections(IList<IDataItem> dataItems, DataPresentationContextHelper contextHelper)
    {
      // No data items
      if (dataItems == null) { return null; }

      // Not Injections
      if (!dataItems.Any(dataItem => dataItem is IInjection)) { return null; }

      // Non-injection items in a mixed selection are dropped without notice.
      IEnumerable<IInjection> items = dataItems.OfType<IInjection>();

      ChromatogramOverlayData overlayData = contextHelper.CurrentChromatogramOverlays;

      // No Overlays yet
      if (overlayData == null) { return items.ToList(); }

      String currentChannel = contextHelper.CurrentChannelName;

      List<IInjection> result = new List<IInjection>();
      foreach (IInjection inj in items)
      {
        // An injection already shown for the current channel, or already fixed, is rejected so a
        // drop adds no duplicate overlay.
        if (!overlayData.ContainsInjectionOfCurrentChannel(inj, currentChannel, true) &&
            !overlayData.ContainsFixedOverlay(inj, currentChannel))
        { result.Add(inj); }
      }

      // As above, an all-duplicate drop yields null rather than an empty list.
      if (result.Count < 1) { return null; }
      return result;
    }

    /// <summary>
    /// Finds dropable IChromatogram items in the input list
    /// </summary>
    /// <param name="dataItems">Input list of Chromeleon data items.</param>
    /// <param name="contextHelper">Context helper of the current frame.</param>
    /// <returns></returns>
    public static IList<IChromatogram> FilterDragDropChromatograms(IList<IDataItem> dataItems, DataPresentationContextHelper contextHelper)
    {
      // No data items
      if (dataItems == null) { return null; }

      // Not Chromatograms
      if (!dataItems.Any(dataItem => dataItem is IChromatogram)) { return null; }

      // Chromatograms of injections already in the current sample list are left to
      // FilterDragDropChannels; only foreign injections become fixed chromatogram overlays.
      IList<IInjection> currentInjectionList = contextHelper.CurrentSampleList;

      IEnumerable<IChromatogram> items =
        from chro
          in dataItems.OfType<IChromatogram>()
        where !currentInjectionList.Contains(chro.Injection)
        select chro;

      ChromatogramOverlayData overlayData = contextHelper.CurrentChromatogramOverlays;

      // No overlay and no chromatograms with not current injections
      if (overlayData == null && items.Any()) { return items.ToList(); }

      List<IChromatogram> result = new List<IChromatogram>();
      foreach (IChromatogram item in items)
      {
        // Duplicates are judged by injection and channel together.
        if (!overlayData.ContainsOverlay(new ChromatogramOverlayItem(ChromatogramOverlayItemType.FixedChromatogram, item.Injection, item.Channel), true))
        { result.Add(item); }
      }

      if (result.Count < 1) { return null; }
      return result;
    }

    /// <summary>
    /// Finds dropable Channels in the input list of IChromatogram objects
    /// </summary>
    /// <param name="dataItems"></param>
    /// <param name="contextHelper"></param>
    /// <returns></returns>
    public static IList<string> FilterDragDropChannels(IList<IDataItem> dataItems, DataPresentationContextHelper contextHelper)
    {
      // No data items
      if (dataItems == null) { return null; }

      // Not Chromatograms
      if (!dataItems.Any(dataItem => dataItem is IChromatogram)) { return null; }

      IList<IInjection> currentInjectionList = contextHelper.CurrentSampleList;

      // The reverse split of FilterDragDropChromatograms: only chromatograms of current injections
      // count, and they contribute their name as a channel.
      IEnumerable<string> items =
        from chro
          in dataItems.OfType<IChromatogram>()
        where currentInjectionList.Contains(chro.Injection)
        select chro.Name;

      ChromatogramOverlayData overlayData = contextHelper.CurrentChromatogramOverlays;

      // No overlay and no channels with current injections
      if (overlayData == null && items.Any()) { return items.ToList(); }

      IInjection currentInjection = contextHelper.CurrentSample;

      List<string> result = new List<string>();
      foreach (string item in items)
      {
        // A channel is rejected if already overlaid for the current sample or already fixed for
        // it.
        if (!overlayData.ContainsChannelOfCurrentInjection(item, currentInjection, true)
            && !overlayData.ContainsFixedOverlay(currentInjection, item))
        { result.Add(item); }
      }

      if (result.Count < 1) { return null; }
      return result;
    }

    /// <summary>
    /// Sets Fixed Injection overlays in the dropdown chromatogram box.
    /// Adds Chromatogram Overlay known array of injections
    /// </summary>
    /// <param name="injections">Known array of injections that can be converted to Chromatogram Overlays.</param>
    /// <param name="contextHelper">Context helper of the current frame.</param>
    public static void SetChromatogramOverlays(IList<IInjection> injections, DataPresentationContextHelper contextHelper)
    {
      ChromatogramOverlayData overlayData = contextHelper.CurrentChromatogramOverlays;
      List<OverlayHint<ChromatogramOverlayItem>> fixedOverlaysHint;
      if (overlayData == null)
      {
        fixedOverlaysHint = new List<OverlayHint<ChromatogramOverlayItem>>();
      }
      else
      {
        // Existing overlays are copied first so a drop appends to them; the new data object
        // replaces the old one as a whole.
        fixedOverlaysHint = new List<OverlayHint<ChromatogramOverlayItem>>(overlayData.Items);
      }

      foreach (IInjection injection in injections)
      {
        // The injection is fixed but the channel follows the current one, so switching channels
        // keeps this overlay.
        OverlayHint<ChromatogramOverlayItem> overlayHint = new OverlayHint<ChromatogramOverlayItem>(new ChromatogramOverlayItem(ChromatogramOverlayItemType.CurrentChannelFixedInjection, injection, null), true);
        fixedOverlaysHint.Add(overlayHint);
      }

      // Update the Chromatogram Overlays
      contextHelper.CurrentChromatogramOverlays = new ChromatogramOverlayData(fixedOverlaysHint);
    }

    /// <summary>
    /// Sets Fixed Chromatogram overlays in the dropdown chromatogram box.
    /// Adds Chromatogram Overlay for know array of IChromatogram objects
    /// </summary>
    /// <param name="chromatograms">Array of IChromatogram that can be added as Chromatogram Overlays.</param>
    /// <param name="contextHelper">Context helper of the current frame.</param>
    public static void SetChromatogramOverlays(IList<IChromatogram> chromatograms, DataPresentationContextHelper contextHelper)
    {
      ChromatogramOverlayData overlayData = contextHelper.CurrentChromatogramOverlays;
      List<OverlayHint<ChromatogramOverlayItem>> fixedOverlaysHint;
      if (overlayData == null)
      {
        fixedOverlaysHint = new List<OverlayHint<ChromatogramOverlayItem>>();
      }
      else
      {
        fixedOverlaysHint = new List<OverlayHint<ChromatogramOverlayItem>>(overlayData.Items);
      }

      foreach (IChromatogram chromatogram in chromatograms)
      {
        // Both injection and channel are fixed, so this overlay does not follow the current
        // selection.
        OverlayHint<ChromatogramOverlayItem> overlayHint = new OverlayHint<ChromatogramOverlayItem>(new ChromatogramOverlayItem(ChromatogramOverlayItemType.FixedChromatogram,
                                                                                                                                 chromatogram.Injection,
                                                                                                                                 chromatogram.Channel), true);
        fixedOverlaysHint.Add(overlayHint);
      }


      // Update the Chromatogram Overlays
      contextHelper.CurrentChromatogramOverlays = new ChromatogramOverlayData(fixedOverlaysHint);
    }

    /// <summary>
    /// Sets the fixed Channel overlays in the dropdown chromatogram box.
    /// Adds Chromatogram Overlay for know array of channel names as strings
    /// </summary>
    /// <param name="channels">Channel names as known array of strings</param>
    /// <param name="contextHelper">Context helper of the current frame.</param>
    public static void SetChromatogramOverlays(IList<String> channels, DataPresentationContextHelper contextHelper)
    {
      ChromatogramOverlayData overlayData = contextHelper.CurrentChromatogramOverlays;
      List<OverlayHint<ChromatogramOverlayItem>> fixedOverlaysHint;
      if (overlayData == null)
      {
        fixedOverlaysHint = new List<OverlayHint<ChromatogramOverlayItem>>();
      }
      else
      {
        fixedOverlaysHint = new List<OverlayHint<ChromatogramOverlayItem>>(overlayData.Items);
      }
      foreach (String channel in channels)
      {
        // No injection is stored; the channel is fixed and the injection follows the current
        // sample.
        ChromatogramOverlayItem item = new ChromatogramOverlayItem(ChromatogramOverlayItemType.FixedChannelCurrentInjection, null, new Channel(channel));
        OverlayHint<ChromatogramOverlayItem> overlayHint = new OverlayHint<ChromatogramOverlayItem>(item, true);
        fixedOverlaysHint.Add(overlayHint);
      }

      // Update the Chromatogram Overlays
      contextHelper.CurrentChromatogramOverlays = new ChromatogramOverlayData(fixedOverlaysHint);
    }
    /// <summary>
    /// Tries to get an IDataItem from the given Uri, e.g. when a file is dragged from Shell.
    /// </summary>
    /// <param name="uri"></param>
    /// <returns></returns>
    private static IDataItem TryGetDataItem(Uri uri)
    {
      try
      {
        // Exists is checked first so a URI that is not a cached item, such as a file dragged from
        // the shell, returns null instead of failing.
        if (ItemCache.Exists(uri))
        {
          IDataItem result = ItemCache.GetItem(uri);
          return result;
        }
      }
      catch (Exception)
      {
        // Accessing the item may fail, e.g. because IDataItem is an invalidated COM interface.
        // Ignore this and return a null value.
      }
      return null;
    }
    #endregion
  }
}
