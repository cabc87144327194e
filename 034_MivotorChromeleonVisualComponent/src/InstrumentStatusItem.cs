using System;
using System.ComponentModel;
using System.Drawing;
using System.Globalization;
using System.Linq;
using Mivotor.Chromeleon.Common;
using Mivotor.Chromeleon.Common.MaintenanceWindow;
using Mivotor.Chromeleon.Common.UserManagement.Core;
using Mivotor.Chromeleon.Data;
using Mivotor.Chromeleon.Discovery.Client;
using Mivotor.Chromeleon.Discovery.Interfaces;
using Mivotor.Chromeleon.Instruments.Client;
using Mivotor.Chromeleon.VisualComponents.Procedures.Properties;
using Mivotor.Common.Globalization;
using Mivotor.Common.Utilities;

namespace Mivotor.Chromeleon.VisualComponents.Procedures
{
  /// <summary>
  /// Wrapper for status shown in the feature views that contain <see cref="IInstrument"/> feature views
  /// </summary>
  [GlobalizedType(BaseName = "Mivotor.Chromeleon.VisualComponents.Procedures.Properties.Resources")]
  [TypeConverter(typeof(PropertiesDeluxeTypeConverter))]
  public class InstrumentStatusItem : INotifyPropertyChanged, IDisposable
  {
    #region public constants
    /// <summary>
    /// Property changed event name for instrument name changed.
    /// </summary>
    public const string InstrumentNamePropertyId = "InstrumentName";

    /// <summary>
    /// Property changed event name for instrument status changed.
    /// </summary>
    public const string InstrumentStatusPropertyId = "InstrumentStatus";

    /// <summary>
    /// Property changed event name for property sequence status changed.
    /// </summary>
    public const string SequenceStatusPropertyId = "SequenceStatus";

    /// <summary>
    /// Property changed event name for property queue status changed.
    /// </summary>
    public const string QueueStatusPropertyId = "QueueStatus";
    #endregion

    #region Private Fields
    private IInstrument m_Instrument;
    private bool? m_IsControllerLocal;
    private IInjection m_RunningInjection;
    private PropertyChangeManager m_PropertyChangeManager = new PropertyChangeManager();

    /// <summary>
    /// The no-access state is detected by matching Instrument.Error against this exception's
    /// message text, read once when the type is first used.
    /// </summary>
    static readonly string m_NoAccessExceptionText =
      new NotInAnyAccessGroupException().Message;
    #endregion

    #region Properties
    /// <summary>
    /// Computed once per instrument and cached. The setter clears the cache when the instrument is
    /// assigned.
    /// </summary>
    private bool IsControllerLocal
    {
      get
      {
        if (!m_IsControllerLocal.HasValue)
        {
          m_IsControllerLocal = UriHelper.IsHostLocal(Instrument.ApplicationUri.Host);
        }
        return m_IsControllerLocal.Value;
      }
    }

    /// <summary>
    /// Gets or sets the instrument.
    /// </summary>
    /// <value>
    /// The instrument.
    /// </value>
    public IInstrument Instrument
    {
      get { return m_Instrument; }
      // Every handler attached here is detached in Dispose(bool). Keep the two lists in step.
      private set
      {
        m_Instrument = value;
        m_IsControllerLocal = null;
        m_Instrument.PropertyChanged += OnInstrumentPropertyChanged;
        m_Instrument.QueueItems.ListChanged += OnQueueItemsListChanged;
        m_Instrument.InjectionStarted += OnInstrumentInjectionStarted;
        m_Instrument.InjectionEnded += OnInstrumentInjectionEnded;
      }
    }

    /// <summary>
    /// Gets the instrument name.
    /// </summary>
    /// <value>
    /// The instrument name.
    /// </value>
    [PropertyOrder(0)]
    [GlobalizedProperty(DisplayNameId = "InstrumentNameHeaderText")]
    [Bindable(true)]
    public string InstrumentName
    {
      get
      {
        // Instruments on a remote controller show their UniqueName, and local ones show their
        // plain Name.
        if (!IsControllerLocal)
        {
          return Instrument.UniqueName;
        }

        return Instrument.Name;
      }
    }

    /// <summary>
    /// Gets the instrument status.
    /// </summary>
    /// <value>
    /// The instrument status.
    /// </value>
    [PropertyOrder(1)]
    [GlobalizedProperty(DisplayNameId = "InstrumentStatusHeaderText")]
    [Bindable(true)]
    public string InstrumentStatus
    {
      get
      {
        // The no-access check comes before the maintenance and connection checks, so it wins over
        // every other status text.
        if (string.Equals(Instrument.Error, m_NoAccessExceptionText, StringComparison.CurrentCulture))
        {
          return Resources.InstrumentStatusNoAccess;
        }

        // The maintenance state is looked up by the host of the instrument's application URI. When
        // no service data is found, the maintenance check is skipped.
        var maintenanceWindowService = DiscoveryAccess.Instance.GetServiceData(ServiceType.InstrumentServer, Instrument.ApplicationUri.Host);
        if (maintenanceWindowService != null &&
            MaintenanceWindowService.GetState(maintenanceWindowService) == MaintenanceState.UnderMaintenance)
        {
          return Resources.InstrumentUnderMaintenance;
        }

        switch (Instrument.Connection)
        {
          case Progress.Ready:
            return EnumHelper.GetEnumDescription(Instrument.RunState);
          case Progress.Started:
            return IsControllerLocal
              ? Resources.InstrumentStatusConnecting
              : Resources.InstrumentStatusRemoteConnecting;
          case Progress.NotConnected:
            return IsControllerLocal
              ? Resources.InstrumentStatusDisconnected
              : Resources.InstrumentStatusRemoteDisconnected;
          // Not yet connected: a registered instrument reads as disconnected, an unregistered one
          // as unknown, each in its local or remote wording.
          case Progress.None:
            if (IsControllerLocal)
            {
              return Instrument.Registered
                ? Resources.InstrumentStatusDisconnected
                : Resources.InstrumentStatusUnknown;
            }

            return Instrument.Registered
              ? Resources.InstrumentStatusRemoteDisconnected
              : Resources.InstrumentStatusRemoteUnknown;
          // Any Progress value not handled above gives an empty status.
          default:
            return string.Empty;
        }
      }
    }



    /// <summary>
    /// Gets the instrument queue status: number of queue items progressing in the current queue.
    /// </summary>
    /// <value>
    /// Text with the number of executing queue items (or) Empty String if the instrument queue is not progressing
    /// </value>   
    [GlobalizedProperty(DisplayNameId = "QueueStatusHeaderText")]
    [PropertyOrder(3)]
    [Bindable(true)]
    public string QueueStatus
    {
      get
      {
        var queueStatus = string.Empty;
        // The empty check avoids taking a snapshot. The count runs over a SafeToArray copy rather
        // than the live list.
        if (Instrument.QueueItems.Count > 0)
        {
          // Paused items count as executing. For example, 2 Running plus 1 Paused gives 3.
          var itemsInQueue = Instrument.QueueItems.SafeToArray().Count(queueItem =>
            queueItem.RunState == Mivotor.InstrumentServerInterfaces.SequenceQueueItemState.Running ||
            queueItem.RunState == Mivotor.InstrumentServerInterfaces.SequenceQueueItemState.Paused);
          // With no executing item the text stays empty, even when the queue has entries.
          if (itemsInQueue > 0)
          {
            queueStatus = string.Format(CultureInfo.CurrentCulture, Resources.QueueStatusFormat,
              itemsInQueue);
          }
        }
        return queueStatus;
      }
    }

    /// <summary>
    /// Data item for the currently running injection
    /// </summary>
    private IInjection RunningInjection
    {
      get
      {
        if (Instrument.CurrentInjectionUri != null)
        {
          // ItemCache is consulted only when there is no cached injection or its Url differs from
          // CurrentInjectionUri.
          if (m_RunningInjection == null ||
            (m_RunningInjection != null &&
             m_RunningInjection.Url != Instrument.CurrentInjectionUri))
          {
            if (ItemCache.Exists(Instrument.CurrentInjectionUri))
            {
              m_RunningInjection = ItemCache.GetItem(Instrument.CurrentInjectionUri) as IInjection;
            }
          }
        }
        else
        {
          // With no current injection URI the cached item is dropped, so SequenceStatus turns
          // empty.
          m_RunningInjection = null;
        }
        return m_RunningInjection;
      }
    }

    /// <summary>
    /// Gets the Sequence status: sequence name and index/count of injection.
    /// </summary>
    /// <value>
    /// Scouting Sequence 2/5
    /// </value>    
    [PropertyOrder(2)]
    [Bindable(true)]
    [GlobalizedProperty(DisplayNameId = "SequenceStatusHeaderText")]
    public string SequenceStatus
    {
      get
      {
        IInjection runningInjection = RunningInjection;
        // The text is empty unless the injection has both a parent and a containing list.
        if (runningInjection == null || runningInjection.Parent == null ||
            runningInjection.ContainingList == null)
        {
          return string.Empty;
        }

        // The position is one-based. An injection at index 1 of a 5-item list shows as 2/5.
        return string.Format(CultureInfo.CurrentCulture, Resources.SequenceStatusFormat,
          runningInjection.Parent.Name, runningInjection.ContainingList.IndexOf(runningInjection) + 1,
          runningInjection.ContainingList.Count);
      }
    }

    /// <summary>
    /// Gets the image for instrument status.
    /// </summary>
    /// <value>
    /// The instrument image.
    /// </value>
    public Image InstrumentImage
    {
      get
      {
        var _ = InstrumentStatus;
        Image imageToDraw;

        // Only the Ok connection shows an online or running image. Connecting, failed and
        // not-started instruments all get the offline image.
        if (Instrument.Connection == Progress.Ready)
        {
          var instrumentRunState = Instrument.RunState;
          // Every run state other than Idle uses the running image.
          if (instrumentRunState == InstrumentRunState.Idle)
          {
            imageToDraw = IsControllerLocal
              ? Resources.InstrumentOnline
              : Resources.InstrumentRemoteOnline_16x16;
          }
          else
          {
            imageToDraw = IsControllerLocal
              ? Resources.InstrumentRunning_16x16
              : Resources.InstrumentRemoteRunning_16x16;
          }
        }
        else
        {
          imageToDraw = IsControllerLocal
            ? Resources.InstrumentOffline
            : Resources.InstrumentRemoteOffline_16x16;
        }

        return imageToDraw;
      }
    }

    /// <summary>
    /// Gets the color of the status.
    /// </summary>
    /// <value>
    /// The color of the status.
    /// </value>
    public Color StatusColor
    {
      get
      {
        // Red covers every connection state other than Ready and Started. The colour depends only on
        // Connection and RunState, so it does not reflect the no-access or maintenance texts.
        var color = Color.Red;
        if (Instrument.Connection == Progress.Ready)
        {
          // Black means Ok and Idle. Any other run state with an Ok connection is green.
          color = Instrument.RunState == InstrumentRunState.Idle ? Color.Black : Color.Green;
        }
        else if (Instrument.Connection == Progress.Started)
        {
          color = Color.Blue;
        }

        return color;
      }
    }
    #endregion

    #region constructor
    /// <summary>
    /// Initializes a new instance of the <see cref="InstrumentStatusItem"/> class.
    /// </summary>
    /// <param name="instrument">The instrument.</param>
    /// <exception cref="System.ArgumentNullException">instrument</exception>
    public InstrumentStatusItem(IInstrument instrument)
    {
      // The check must come before the setter, which dereferences the instrument at once.
      if (instrument == null)
      {
        throw new ArgumentNullException("instrument");
      }

      Instrument = instrument;
    }
    #endregion

    #region Event Member
    /// <summary>
    /// The start and end of an injection change the running injection, so both the sequence and
    /// queue texts are raised.
    /// </summary>
    private void OnInstrumentInjectionEnded(object sender, InjectionChangedEventArgs e)
    {
      RaiseQueueStatusChanged();
    }

    private void OnInstrumentInjectionStarted(object sender, InjectionChangedEventArgs e)
    {
      RaiseQueueStatusChanged();
    }

    /// <summary>
    /// Any instrument property other than Name is reported as a status change.
    /// </summary>
    private void OnInstrumentPropertyChanged(object sender, PropertyChangedEventArgs e)
    {
      if (e.PropertyName == "Name")
      {
        RaisePropertyChanged(InstrumentNamePropertyId);
      }
      else
      {
        RaisePropertyChanged(InstrumentStatusPropertyId);
      }
    }

    private void OnQueueItemsListChanged(object sender, ListChangedEventArgs e)
    {
      RaiseQueueStatusChanged();
    }
    #endregion

    #region PropertyChanged Notification
    /// <summary>
    /// Occurs when a property value changes.
    /// </summary>
    public event PropertyChangedEventHandler PropertyChanged
    {
      add
      {
        m_PropertyChangeManager.Add(value);
      }
      remove
      {
        m_PropertyChangeManager.Remove(value);
      }
    }

    private void RaisePropertyChanged(string propertyName)
    {
      // Null or empty names are never raised.
      if (!string.IsNullOrEmpty(propertyName))
      {
        m_PropertyChangeManager.RaiseEvent(new PropertyChangedEventArgs(propertyName), this);
      }
    }

    /// <summary>
    /// Both texts are raised together because each depends on the queue and on the running
    /// injection.
    /// </summary>
    private void RaiseQueueStatusChanged()
    {
      RaisePropertyChanged(SequenceStatusPropertyId);
      RaisePropertyChanged(QueueStatusPropertyId);
    }
    #endregion

    #region IDisposable
    /// <summary>
    /// Releases unmanaged and - optionally - managed resources.
    /// </summary>
    /// <param name="disposing"><c>true</c> to release both managed and unmanaged resources; <c>false</c> to release only unmanaged resources.</param>
    protected virtual void Dispose(bool disposing)
    {
      // Clearing m_Instrument makes a second Dispose call do nothing.
      if (disposing && m_Instrument != null)
      {
        m_Instrument.PropertyChanged -= OnInstrumentPropertyChanged;
        m_Instrument.QueueItems.ListChanged -= OnQueueItemsListChanged;
        m_Instrument.InjectionStarted -= OnInstrumentInjectionStarted;
        m_Instrument.InjectionEnded -= OnInstrumentInjectionEnded;
        m_Instrument = null;
      }
    }

    /// <summary>
    /// Releases the event subscriptions on the instrument.
    /// </summary>
    public void Dispose()
    {
      // Call dispose on derived classes
      Dispose(true);
      // Request garbage collector stops calling the Finalizer method.
      GC.SuppressFinalize(this);
    }
    #endregion
  }
}
