using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using Mivotor.Chromeleon.ConsoleFramework;
using Mivotor.Chromeleon.Data;
using Mivotor.Chromeleon.Instruments.Client;
using Mivotor.Chromeleon.UserInterface.CommonControls.ContainedObjects;
using Mivotor.Common.Plotting;
using Syncfusion.Windows.Forms.Grid;
using Syncfusion.Windows.Forms.Grid.Grouping;

namespace Mivotor.Chromeleon.SequenceEditorControl
{

  [Serializable]
  internal class ChromatogramPlotCellModel : GridStaticCellModel
  {
    private string m_SelectedChannel;
    private ChromatogramPlotCellRenderer m_CellRenderer;
    private InjectionTaskSubscriber m_TaskSubscriber;
    private Func<IInjection, InjectionTask, InjectionTaskResult> m_CreatePlotImageAction;
    // cached plot styles for current layout XML; reset whenever the active grid changes
    private IDictionary<string, object> m_PlotStyleCache;
    private readonly IDataContext m_DataContext;

    public string SelectedChannel
    {
      get
      {
        return m_SelectedChannel;
      }
      set
      {
        // The match ignores case, so a change in case alone does not redraw the grid.
        if (!string.Equals(value, m_SelectedChannel, StringComparison.CurrentCultureIgnoreCase))
        {
          m_SelectedChannel = value;
          Grid.Refresh();
        }
      }
    }

    
    public bool PrintMode
    {
      get { return m_CellRenderer != null && m_CellRenderer.PrintMode; }
      set { if (m_CellRenderer != null) m_CellRenderer.PrintMode = value; }
    }

    private Func<IInjection, InjectionTask, InjectionTaskResult> CreatePlotImageAction
    {
      get
      {
        // One delegate is kept, so each add and remove call passes the same delegate instance.
        if (m_CreatePlotImageAction == null)
          m_CreatePlotImageAction = CreatePlotImage;
        return m_CreatePlotImageAction;

      }
    }

    public InjectionTaskSubscriber TaskSubscriber
    {
      get
      {
        // Created on first use and bound to the grid view active at that time.
        if (m_TaskSubscriber == null)
          m_TaskSubscriber = new InjectionTaskSubscriber(Grid.ActiveGridView, (Action<SequenceTask>)null, ReportTaskCompletion);

        return m_TaskSubscriber;
      }
    }

    public IInstrument Instrument => m_DataContext.Instrument;
    public IInjectionList InjectionList => m_DataContext.InjectionList;

    private readonly object m_PlotStyleCacheLock = new object();

    public ChromatogramPlotCellModel(GridModel grid, IDataContext dataContext)
      : base(grid)
    {
      AllowFloating = false;
      AllowMerging = false;
      m_DataContext = dataContext;
    }

    public override GridCellRendererBase CreateRenderer(GridControlBase control)
    {
      m_CellRenderer = new ChromatogramPlotCellRenderer(control, this);
      return m_CellRenderer;
    }

    /// <summary>
    /// Returns null when the sequence is null, has no layouts, or throws while its layouts are
    /// read.
    /// </summary>
    public static Uri GetLayoutUri(ISequence sequence)
    {
      IDataPresentationLayout dataPresentationLayout = null;

      if (sequence != null)
      {
        try
        {
          // The preferred layout is read only when a name is set; if that lookup gives null, the
          // first layout is used.
          if (!string.IsNullOrEmpty(sequence.PreferredDataPresentationLayoutName))
            dataPresentationLayout = sequence.PreferredDataPresentationLayout;

          // If the sequence does not have a preferred layout then use the first layout
          if (dataPresentationLayout == null)
          {
            dataPresentationLayout = sequence.DataPresentationLayouts.FirstOrDefault();
          }
        }
        catch
        {
        }
      }

      if (dataPresentationLayout == null) 
        return null;

      return dataPresentationLayout.Url;
    }

    public IDictionary<string, object> GetPlotStyles(ISequence sequence)
    {
      // The lock is needed because background drawing tasks and the UI thread both read and reset
      // the cache.
      lock (m_PlotStyleCacheLock)
      {
        if (m_PlotStyleCache == null)
        {
          var layoutUri = GetLayoutUri(sequence);
          // With no layout found the cache stays null, so the next call tries again; a layout that
          // has no readable XML is cached as an empty dictionary.
          if (layoutUri != null)
          {
            var layoutXml = GetLayoutXml(layoutUri);
            // The result is cached until ResetPlotStyles runs.
            m_PlotStyleCache = layoutXml != null ? ChromatogramPlotCache.ExtractPlotStyles(layoutXml) : new Dictionary<string, object>();
          }
        }
        return m_PlotStyleCache;
      }
    }

    // In order to get up to date layout file values, the m_PlotStyleCache is reset so that it is
    // read again from the layout on the next request.
    public void ResetPlotStyles()
    {
      lock (m_PlotStyleCacheLock)
        m_PlotStyleCache = null;
    }

    public void ResetChromatogramPlots(ISequence sequence)
    {
      ResetPlotStyles();
      ChromatogramPlotCache.RemovePlotImages(sequence);
    }

    public void ResetChromatogramPlot(IInjection injection)
    {
      ChromatogramPlotCache.RemovePlotImages(injection);
      //BUG FIX: 10144106
      //In order to get the values from current or refreshed layout, the m_PlotStyleCache is set to null.
      ResetPlotStyles();
      // The image is dropped even with no channel selected; it is only redrawn when a channel is
      // set.
      if (!string.IsNullOrEmpty(SelectedChannel))
        InjectionTaskMaster.Instance.AddInjectionTask(injection.Url, SelectedChannel, null, CreatePlotImageAction, TaskSubscriber);
    }

    public void AddChromatogramPlotTasks(ISequence sequence, string selectedChannel)
    {
      // The MS_Quantitation channel never gets chromatogram tasks; an empty channel has nothing to
      // draw.
      if (string.IsNullOrEmpty(selectedChannel) || string.Equals(selectedChannel, "MS_Quantitation", StringComparison.OrdinalIgnoreCase))
        return;

      InjectionTaskMaster.Instance.AddSequenceTask(sequence.Url, selectedChannel, null, CreateChromatogramPlotTask, TaskSubscriber);
    }

    public void RemoveChromatogramPlotTasks(ISequence sequence, string selectedChannel)
    {
      // The guard matches AddChromatogramPlotTasks, so tasks that could never be added are not
      // looked up for removal.
      if (string.Equals(selectedChannel, "MS_Quantitation", StringComparison.OrdinalIgnoreCase))
        return;

      InjectionTaskMaster.Instance.RemoveInjectionTasks(sequence.Injections.Cast<IInjection>().Select(item => item.Url), selectedChannel, CreatePlotImageAction,
        new List<InjectionTaskSubscriber> { TaskSubscriber });
    }

    public void CreatePlotImage(IInjection injection)
    {
      // With no renderer yet, no cell can show the result, so nothing is drawn.
      if (m_CellRenderer == null)
        return;
      
      // Draws every evaluated signal; one signal that throws is skipped, so the others are still
      // drawn.
      foreach (var signal in injection.Signals)
      {
        try
        {
          if (signal.Metadata != null && signal.Metadata.IsEvaluated)
            CreatePlotImage(injection, signal.Name);
        }
        catch
        { }
      }
      // for MS in Quan case. BatchFile does not have any chrom traces.
      // The only chrom trace we have is TIC.
      // Without this fix, TIC won't show up. BZ#10144313. CHROM-20818
      if (injection.MSRawItems.Count > 0)
      {
        CreatePlotImage(injection, "TIC");
      }
    }

    public void HandleLayoutChanges(ISequence sequence, XmlDocument newLayoutXml)
    {
      var oldSettings = GetPlotStyles(sequence);
      var PlotSettod = newLayoutXml != null ? ChromatogramPlotCache.ExtractPlotStyles(newLayoutXml) : new Dictionary<string, object>();
      
      // Condition : If there is a difference in time signal range settings, then BatchScanGrid needs to be re-rendered.
      var differentTimeSignalRange = PlotViewSettingsHelper.IsDifferentTimeSignalRange(oldSettings, PlotSettod);

      // If the previous time range settings and current settings are the same, check if there is a change in the time signal range
      // value from the already rendered chromatograms
      // In order to do this, iterate over all the injections, compare the chromatogram's time signal range
      // to the new layout's time signal range. If there is a difference then set this flag to true, to re-render.
      // BUG FIX: DE22747. Changing layout was not refreshing chromatograms causing the layout to lost focus.
      if (!differentTimeSignalRange)
      {
        var injections = sequence != null ? sequence.Injections : null;
        if (injections != null)
        {
          var channel = SelectedChannel;
          if (!string.IsNullOrEmpty(channel))
          {
            // Only the first injection with a cached plot view is compared, on the assumption that
            // every plot on the channel shares the same ranges.
            foreach (var injection in injections)
            {
              Range timeRange, signalRange;
              if (ChromatogramPlotCache.TryGetCachedPlotView(injection, channel, out timeRange, out signalRange))
              {
                differentTimeSignalRange = PlotViewSettingsHelper.IsDifferentTimeSignalRange(timeRange, signalRange, PlotSettod);
                break;
              }
            }
          }
        }
      }

      // Stale images are dropped before the tasks are queued again, so the new tasks draw them
      // afresh instead of finding cached ones.
      if (differentTimeSignalRange)
      {
        ResetPlotStyles();
        if (sequence != null)
        {
          ChromatogramPlotCache.RemovePlotImages(sequence);
          AddChromatogramPlotTasks(sequence, SelectedChannel);
        }
      }
    }

    public bool TryGetPlotImageData(IInjection injection, string channel, out byte[] imageData, out string errorMessage)
    {
      imageData = null;
      errorMessage = null;
      if (!ChromatogramPlotCache.TryGetCachedImageData(injection, channel, out imageData, out errorMessage))
        return InjectionStatusHelper.IsIdle(injection) && (injection.InjectTime.Value == null) || InjectionStatusHelper.IsPreparing(injection, Instrument);

      return true;
    }

    private void ReportTaskCompletion(InjectionTask task, InjectionTaskResult result)
    {
      if (m_CellRenderer != null)
        m_CellRenderer.ReportTaskCompletion(task, result);
    }

    private InjectionTaskResult CreatePlotImage(IInjection injection, InjectionTask task)
    {
      byte[] imageData;
      string errorMessage;
      if (!ChromatogramPlotCache.TryGetCachedImageData(injection, task.Channel, out imageData, out errorMessage))
      {
        CreatePlotImage(injection, task.Channel);
        // refresh the cell directly when no subscriber is waiting for the result
        if (task.SubscriberCount == 0 && m_CellRenderer != null)
          m_CellRenderer.RefreshChromatogramCell(injection.Url);
      }
      // This reports success even when drawing failed, because the failure is already cached per
      // injection and channel.
      return InjectionTaskResult.Succeeded;
    }

    private void CreatePlotImage(IInjection injection, string channel)
    {
      var sequence = injection.Parent as ISequence;
      // A sequence changed on disk is reloaded and the style cache dropped, so the styles match
      // the reloaded layout.
      if (sequence.HasChangedExternally())
      {
        sequence.Reload(ItemReloadOptions.None);
        ResetPlotStyles();
      }

      try
      { 
        var plotStyles = GetPlotStyles(sequence);
        var styles = ChromatogramPlotCache.GetDisplayPlotStyles(plotStyles, injection, channel);
        ChromatogramPlotCache.CreatePlotImage(injection, channel, styles);
      }
      catch (Exception ex)
      {
        // A failure is cached as the channel's error message rather than thrown, so one bad
        // injection does not stop the task.
        ChromatogramPlotCache.CacheError(injection, channel, ex.Message);
      }
    }

    private static XmlDocument GetLayoutXml(Uri layoutUri)
    {
      XmlDocument xmlDoc = null;
      if (layoutUri == null)
        return xmlDoc;
      try
      {
        IDataItem foundItem;
        // Only a layout already in the item cache is read; otherwise null is returned, and so is
        // the result of any exception.
        if (Mivotor.Chromeleon.Data.ItemCache.TryGetItem(layoutUri, out foundItem))
        {
          var dataPresentationLayout = foundItem as DataPresentationLayout;
          if (dataPresentationLayout != null)
          {
            // Reloads the layout if it changed on disk, so the XML returned is current.
            if (dataPresentationLayout.HasChangedExternally())
              dataPresentationLayout.Reload();

            xmlDoc = dataPresentationLayout.XmlData;
          }
          
        }
      }
      catch 
      {
      }

      return xmlDoc;
    }

    private Uri GetSequenceUri()
    {
      var gridTableModel = Grid as GridTableModel;
      var dataSource = ((GridEngineBase)gridTableModel.Table.Engine).DataSource as IInjectionList;
      if (dataSource != null)
      {
        var injection = dataSource.FirstOrDefault();
        if (injection != null && injection.Sequence != null)
          return injection.Sequence.Url;
      }
      return null;
    }

    private void CreateChromatogramPlotTask(IInjection injection, string channel, object workData, InjectionTaskSubscriber subscriber)
    {
      byte[] imageData;
      string errorMessage;
      if (!TryGetPlotImageData(injection, channel, out imageData, out errorMessage))
        InjectionTaskMaster.Instance.AddInjectionTask(injection.Url, channel, null, CreatePlotImageAction, subscriber);
    }
  }
}
