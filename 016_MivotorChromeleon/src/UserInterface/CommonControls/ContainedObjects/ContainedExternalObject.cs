using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using Mivotor.Chromeleon.Common;
using Mivotor.Chromeleon.Common.DataTypes;
using Mivotor.Chromeleon.Data;
using Mivotor.Chromeleon.Data.Common;
using Mivotor.Chromeleon.UserInterface.CommonControls.ContainedObjects.Properties;

namespace Mivotor.Chromeleon.UserInterface.CommonControls.ContainedObjects
{
  /// <summary>
  /// This item addresses a external item, that is an item which has its definition outside the boundaries
  /// of the instrument system. A typical example is a layout ... 
  /// ... which has stored inside the sequence exclusively its absolute Url.
  /// </summary>
  public class ContainedExternalObject : ContainedObject, IContainedExternalObject
  {
    #region Constants

    public const string LoadingStatePropertyId = "LoadingState";

    #endregion


    #region Private Fields

    private Uri                    m_ExternalObjectUrl;
    private string                 m_Name;
    private ContainedObjectType    m_ContainedObjectType;
    private BackgroundWorker       m_DataItemBackgroundChecker;
    private ExternalObjectLoadingState m_LoadingState;

    #endregion
   

    #region Constructors -> core

    /// <summary>
    /// The url must be non-null and absolute, since AbsoluteUri is read at once. No data item is
    /// loaded here; the first read of DataItem starts the background check.
    /// </summary>
    public ContainedExternalObject(Uri externalObjectUrl)
    {
      m_ExternalObjectUrl   = externalObjectUrl;
      m_Name                = m_ExternalObjectUrl.AbsoluteUri;
      // The type is derived from the url alone so it can be shown before the item is loaded.
      m_ContainedObjectType = new ContainedObjectType(ItemCache.GetItemTypeFromUri(m_ExternalObjectUrl));
      m_DataItemBackgroundChecker = new BackgroundWorker();
      m_DataItemBackgroundChecker.DoWork += DataItemBackgroundCheckerOnDoWork;
      m_DataItemBackgroundChecker.RunWorkerCompleted += DataItemBackgroundCheckerOnRunWorkerCompleted;
    }

    #endregion


    #region Interface IContainedObject -> properties

    /// <summary>
    /// Get / set the name. If set, name is used for display instead of capting.
    /// </summary>
    public override string Name
    {
      get { return m_Name; }
      set { throw new InvalidOperationException("An external object cannot be renamed."); }
    }


    /// <summary>
    /// Get data item type.
    /// </summary>
    public override ContainedObjectType Type
    {
      // Until a data item is attached, every property falls back to a value derived from the url
      // or from the loading state, so grids can bind to the row before the check completes.
      get { return base.DataItem == null ? m_ContainedObjectType : base.Type; }
    }


    /// <summary>
    /// Get value, indicating the date modified.
    /// </summary>
    public override DateTimeOffsetValue DateModified
    {
      get { return base.DataItem == null ? null : base.DateModified; }
    }


    /// <summary>
    /// Get / set an informational comment associated to the data item.
    /// </summary>
    public override string Comment
    {
      // Text columns show the loading state while no data item is present, so the row reads
      // "loading" or "not available" instead of being blank.
      get { return base.DataItem == null ? ConvertLoadingStateToString(LoadingState) : base.Comment; }
    }


    /// <summary>
    /// Get name of user which had modified the item last.
    /// </summary>
    public override string ModifiedBy
    {
      get { return base.DataItem == null ? ConvertLoadingStateToString(LoadingState) : base.ModifiedBy; }
    }


    /// <summary>
    /// Get value, indicating the date created.
    /// </summary>
    public override DateTimeOffsetValue DateCreated
    {
      get { return base.DataItem == null ? null : base.DateCreated; }
    }
    
    
    /// <summary>
    /// Get name of user which had created the item.
    /// </summary>
    public override string CreatedBy
    {
      get { return base.DataItem == null ? ConvertLoadingStateToString(LoadingState) : base.CreatedBy; }
    }
    
    
    /// <summary>
    /// Get name of the user which has deleted the item.
    /// </summary>
    public override string DeletedBy
    {
      get { return base.DataItem == null ? ConvertLoadingStateToString(LoadingState) : base.DeletedBy; }
    }
    
    
    /// <summary>
    /// Get value, indicating the date deleted.
    /// </summary>
    public override DateTime DateDeleted
    {
      // DateTime.MinValue stands for "no date", because DateTime cannot be null.
      get { return base.DataItem == null ? DateTime.MinValue : base.DateDeleted; }
    }
    
    
    /// <summary>
    /// Get uri of original item from where this item has been copied.
    /// </summary>
    public override string OriginalUrl
    {
      get { return base.DataItem == null ? ConvertLoadingStateToString(LoadingState) : base.OriginalUrl; }
    }
    
    
    /// <summary>
    /// Get instrument which was contained in context when the item was been created. 
    /// </summary>
    public override string Instrument
    {
      get { return base.DataItem == null ? ConvertLoadingStateToString(LoadingState) : base.Instrument; }
    }
    
    
    /// <summary>
    /// Get data source of this item.
    /// </summary>
    public override string DataSource
    {
      get { return base.DataItem == null ? ConvertLoadingStateToString(LoadingState) : base.DataSource; }
    }
    
    
    /// <summary>
    /// Get the uri of item.
    /// </summary>
    public override Uri Url
    {
      get
      {
        IDataItem dataItem = base.DataItem;
        return dataItem == null ? m_ExternalObjectUrl : base.Url;
      }
    }
    
    
    /// <summary>
    /// Get globally unique identifier of this item.
    /// </summary>
    public override Guid Id
    {
      // Guid.Empty is returned while unloaded, so two unloaded external entries share the same Id.
      get { return base.DataItem == null ? Guid.Empty : base.Id; }
    }


    /// <summary>
    /// Get value, indicating if this item is a parent item or not.
    /// </summary>
    public override bool IsParent
    {
      get { return base.DataItem != null && base.IsParent; }
    }


    /// <summary>
    /// Get list of channel names.
    /// </summary>
    public override IList<string> ChannelList
    {
      get { return base.DataItem != null ? base.ChannelList : new List<string>(); }
    }
    
    
    /// <summary>
    /// Get underlying data item.
    /// </summary>
    public override IDataItem DataItem
    {
      get
      {
        // Reading DataItem has a side effect: the first read starts the background check. IsBusy
        // guards against RunWorkerAsync throwing if it is started a second time while running.
        if (LoadingState == ExternalObjectLoadingState.Unknown && !m_DataItemBackgroundChecker.IsBusy)
        {
          // The state is set to Loading before the worker starts, so a repeated read in the same
          // pass does not start it again.
          LoadingState = ExternalObjectLoadingState.Loading;
          m_DataItemBackgroundChecker.RunWorkerAsync(m_ExternalObjectUrl);
        }

        // The base value is returned, which stays null until RunWorkerCompleted has attached the
        // item.
        return base.DataItem;
      }
    }
    
    
    /// <summary>
    /// Get value, indicating if data item is readonly.
    /// </summary>
    public override bool IsReadOnly
    {
      // An unloaded item counts as read-only and locked, so no edit can reach a missing item.
      get { return base.DataItem == null || base.IsReadOnly; }
    }


    /// <summary>
    /// Get / set value, indicating if item is locked or not.
    /// </summary>
    public override bool Locked
    {
      get { return base.DataItem == null || base.Locked; }
      // Setting the value is silently ignored while no data item is attached.
      set { if (base.DataItem != null) base.Locked = value; }
    }
    
    
    /// <summary>
    /// Get value, indicating if this item can be renamed.
    /// </summary>
    public override bool CanRename
    {
      get { return false; }
    }
    
    
    /// <summary>
    /// Get value, indicating if item can be moved.
    /// </summary>
    public override bool CanMove
    {
      get { return false; }
    }


    /// <summary>
    /// Get the position within a its parent child item list.
    /// </summary>
    public override int ListPosition
    {
      get { return base.DataItem == null ? -1 : base.ListPosition; }
    }


    /// <summary>
    /// Get the external flag of this item. If true the item is considered to be 
    /// external to the instrument controller. External items are available only
    /// in explorer views and cannot be selected in any other browser in 
    /// the user interface.
    /// Such an item should display a tool tip with a text like: 
    /// 'The layout was saved in the project folder "drive:\DefaultInstrument\Projects\MyProject\Queries\Methods" and is not accessible in Chromeleon.\nIn explorer you can move or rename this item.'
    /// </summary>
    public override bool IsExternal
    {
      get { return true; }
    }

    #endregion


    #region Public properties

    public ExternalObjectLoadingState LoadingState
    {
      get
      {
        return m_LoadingState;
      }
      private set
      {
        // PropertyChanged is raised only on a real change, so repeated equal assignments do not
        // trigger rebinding.
        if (value != m_LoadingState)
        {
          m_LoadingState = value;
          RaisePropertyChanged(LoadingStatePropertyId);
        }
      }
    }

    #endregion


    #region Private methods

    /// <summary>
    /// This runs on a thread-pool thread. It uses its own ItemCache set as Current, so it does not
    /// touch the cache belonging to the UI thread; Current is reset before the cache is disposed.
    /// </summary>
    private void DataItemBackgroundCheckerOnDoWork(object sender, DoWorkEventArgs e)
    {
      if (base.DataItem != null)
        return;
        
      // Result is false by default, so any exception thrown by TryExists leads to NotAvailable
      // rather than an error.
      e.Result = false;
      using (ItemCache itemCache = new ItemCache())
      {
        ItemCache.Current = itemCache;
        try
        {
          if (ItemCache.TryExists(e.Argument as Uri))
            e.Result = true;
        }
        catch
        {
        }
        ItemCache.Current = null;
      }
    }


    /// <summary>
    /// This runs on the thread that started the worker, which is the UI thread when DataItem was
    /// read by binding. The item is fetched again here from that thread's cache, because the worker
    /// only reported that it exists.
    /// </summary>
    private void DataItemBackgroundCheckerOnRunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
    {
      // The cast is safe only if DoWork always set Result; the early return in DoWork leaves
      // Result null when an item is already attached.
      bool available = (bool) e.Result;
      if (available)
      {
        try
        {
          IDataItem dataItem;
          if (ItemCache.TryGetItem(m_ExternalObjectUrl, out dataItem))
          {
            Initialize(dataItem);
          }
        }
        catch
        {
        }
      }

      // The state comes from whether an item is now attached, so a failed fetch after a positive
      // check still ends as NotAvailable.
      if (base.DataItem != null)
      {
        LoadingState = ExternalObjectLoadingState.Available;
      }
      else
      {
        LoadingState = ExternalObjectLoadingState.NotAvailable;
      }
    }


    #endregion


    #region Public methods

    /// <summary>
    /// Truncates the specified uri for a maximum display width.
    /// </summary>
    /// <param name="uri">Uri to truncate.</param>
    /// <param name="maxWidth">Maximum width in pixel.</param>
    /// <param name="font">Font to apply for width measuring.</param>
    /// <param name="g">Graphic instance needed for width measuring.</param>
    /// <returns>Truncated uri.</returns>
    public static string TruncateUri(Uri uri, int maxWidth, Font font, Graphics g)
    {
      // Used unchanged when the loop stops after one pass, for example when font is null; in every
      // case the loop overwrites it at least once.
      string result = Uri.UnescapeDataString(uri.AbsoluteUri);
      List<string> segments = new List<string>();
      // List layout: index 0 is the host, index 1 is the root segment "/", the middle indices are
      // folder segments ending in "/", and the last index is the file name.
      segments.Add(uri.Host);
      foreach (string item in uri.Segments)
      {
        segments.Add(Uri.UnescapeDataString(item));
      }

      StringBuilder sb = new StringBuilder();
      // Only the folder segments between the root and the file name are joined into the part that
      // may be shortened.
      for (int iter = 2; iter < segments.Count - 1; iter++)
      {
        sb.Append(segments[iter]);
      }
      string remainder = sb.ToString();
      int startPos     = remainder.Length;
      int endPos       = remainder.Length;
      
      do
      {
        sb = new StringBuilder();
        // Keeps the last endPos characters of the folder part. Example: with "a/bb/" (5
        // characters) and endPos 3, the result is "bb/".
        for (int iter = startPos - 1; iter >= startPos - endPos; iter--)
        {
          sb.Insert(0, remainder[iter]);
        }
        
        // After the first pass some characters have been cut, so "..." marks where the text was
        // shortened.
        if (endPos < startPos)
        {
          sb.Insert(0, "...");
        }
        
        sb.Insert(0, segments[1]);
        sb.Insert(0, segments[0]);
        // The file name is always kept whole, without its extension.
        sb.Append(Path.GetFileNameWithoutExtension(segments.Last()));
      
        result = sb.ToString();
        
        endPos--;
      }
      while (font != null && maxWidth < g.MeasureString(result, font).Width && endPos > 1);
      
      return result;
    }


    public static string ConvertLoadingStateToString(ExternalObjectLoadingState loadingState)
    {
      switch (loadingState)
      {
      case ExternalObjectLoadingState.Loading:
        return Resources.ExternalObjectLoadingState_Loading;
      case ExternalObjectLoadingState.Available:
        return Resources.ExternalObjectLoadingState_Available;
      case ExternalObjectLoadingState.NotAvailable:
        return Resources.ExternalObjectLoadingState_NotAvailable;
      default:
        return Resources.ExternalObjectLoadingState_Unknown;
      }
    }

    #endregion
  }
}
