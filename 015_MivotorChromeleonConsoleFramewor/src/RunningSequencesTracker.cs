using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using Mivotor.Chromeleon.Common.UserManagement.Logon;
using Mivotor.Chromeleon.Data.Common;
using Mivotor.Chromeleon.Discovery.Client;
using Mivotor.Chromeleon.Discovery.Interfaces;
using Mivotor.Common.Utilities;



namespace Mivotor.Chromeleon.ConsoleFramework
{
  #region Класс 'RunningSequencesTracker'

  /// <summary>
  /// This class keeps current list of running batches
  /// </summary>
  public class RunningSequencesTracker : IDisposable
  {
    #region События

    /// <summary>
    /// Notifies listeners when list of running sequences changes.
    /// </summary>
    public event EventHandler RunningSequencesChanged

    {
      // Subscribers are held by the event manager rather than a plain delegate, so Dispose can
      // clear them all at once.
      add { m_RunningSequencesChanged.Add(value); }

      remove { m_RunningSequencesChanged.Remove(value); }
    }

    #endregion События

    #region Свойства доступа

    /// <summary>
    /// Returns the singleton instance of this class.
    /// </summary>
    public static RunningSequencesTracker Instance
    {
      // Use a lazy-initialized field so that the instance is only
      // created when it's actually needed.
      get { return s_Instance.Value; }
    }

    public static System.Drawing.Image RunningOverlay
    {
      get { return Properties.Resources.RunningOverlay; }
    }

    /// <summary>
    /// Returns the discovery access we're using to track running sequences.
    /// </summary>
    private IDiscoveryAccess DiscoveryAccess
    {
      get { return m_DiscoveryAccess; }

      set
      {
        // Detaches from the previous access first so the handler is never attached twice and a
        // replaced access stops feeding this list.
        if (m_DiscoveryAccess != null)
        {
          m_DiscoveryAccess.UnsubscribeAsync(ServiceType.Instrument, OnInstrumentChanged, m_DiscoveryAccess.SilentAsyncCallback);
        }
        
        m_DiscoveryAccess = value;
        
        if (m_DiscoveryAccess != null)
        {
          m_DiscoveryAccess.SubscribeAsync(ServiceType.Instrument, OnInstrumentChanged, m_DiscoveryAccess.SilentAsyncCallback);

          // Fills the list from the current services so it is correct before the first change
          // notification arrives.
          IEnumerable<ServiceInfo> services = m_DiscoveryAccess.GetServices(ServiceType.Instrument);

          // The result is ignored here, so no event is raised while the list is first filled.
          UpdateRunningSequences(services);
        }
      }
    }

    #endregion Свойства доступа

    #region Внутренние члены

    /// <summary>
    /// Manages the subscribers of the running sequences changed event.
    /// </summary>
    private readonly EventManager m_RunningSequencesChanged = new EventManager();

    /// <summary>
    /// Discovery access we're using to track running sequences.
    /// </summary>
    private IDiscoveryAccess m_DiscoveryAccess;

    /// <summary>
    ///  The lazily created singleton instance.
    /// </summary>
    private static Lazy<RunningSequencesTracker> s_Instance = new Lazy<RunningSequencesTracker>(() => new RunningSequencesTracker(Mivotor.Chromeleon.Discovery.Client.DiscoveryAccess.Instance));
    

    /// <summary>
    /// Dictionary keyed on instrument address and holding the data item Uris (sequences) that are running for each instrument.  
    /// </summary>
    /// <comment>
    /// We need a dictionary because we get updates about all access objects each time one changes.
    /// See <see cref="UpdateRunningSequences(System.Collections.Generic.IEnumerable&lt;Mivotor.Chromeleon.Discovery.Interfaces.ServiceInfo&gt;)"/>.
    /// So, for example, we'll get ServiceInfo for instruments 1 and 2, etc., each time one changes and we need
    /// to create our list of running sequences for across all instruments.
    /// </comment>
    private readonly Dictionary<string, List<Uri>> m_RunningSequences = new Dictionary<string, List<Uri>>(StringComparer.CurrentCultureIgnoreCase);

    #endregion Внутренние члены

    #region Инициализация и освобождающий код

    /// <summary>
    /// Initializes a new instance of the <see cref="RunningSequencesTracker"/> class (private constructor for singleton).
    /// </summary>
    /// <param name="discoveryAccess">Discovery access to track this version's instruments.</param>
    private RunningSequencesTracker(IDiscoveryAccess discoveryAccess)
    {
      // Assigning through the property subscribes to instrument changes and loads the initial
      // running sequences.
      DiscoveryAccess = discoveryAccess;
    }

    /// <summary>
    /// Release the singleton (None, Main, Shell, and Studio all use their own).
    /// </summary>
    public static void Terminate()
    {
      // Checking IsValueCreated keeps Terminate from creating the instance only to dispose it.
      if (s_Instance.IsValueCreated)
      {
        s_Instance.Value.Dispose();
      }
    }

    #endregion Инициализация и освобождающий код

    #region Public methods

    /// <summary>
    /// Returns true if item matches a running sequence or item's parent path (top parent is data system) matches any running sequence.
    /// </summary>
    /// <param name="dataItemUri">Data item to find matching running items for.</param>
    /// <returns>True if a match is found, otherwise false.</returns>
    /// <comment>
    /// Used for identifying when a sequence or sequence item is currently running.  For example we need to prevent items from being renamed when they're running.
    /// </comment>
    public bool IsRunning(Uri dataItemUri)
    {
      // The address dictionary ignores case, but the Uris are compared one by one across all
      // instruments.
      return m_RunningSequences.Values
        .SafeToList(false)
        // Get Uris for all running sequences (across all instruments)
        .SelectMany(uris => uris)
        // Check if both the item or its parent path (data system) is in the list of running sequences
        .Any(uri => IsUriOrParent(uri, dataItemUri));
    }

    #endregion Public methods

    #region Обработчики событий

    /// <summary>
    /// Handles changes to access objects.  We look at access objects in our address space so that we don't
    /// track running sequences from other versions.  Each client (version, fsmonager), has own address space which
    /// is separated via separate sockets.
    /// </summary>
    /// <param name="sender">Discovery client sending message.</param>
    /// <param name="args">Added, removed or changed access instances.</param>
    private void OnInstrumentChanged(object sender, DiscoveryEventArgs args)
    {
      // Listeners hear only about real changes to the list; an update with no effect raises
      // nothing.
      if (UpdateRunningSequences(args.Services))
      {
        // Something changed - let listeners know
        m_RunningSequencesChanged.RaiseEvent(this);
      }
    }

    /// <summary>
    /// Updates 'm_RunningSequences' with sequences (data item Uris) from the specified services' serialized information.
    /// </summary>
    /// <param name="services">Services to update running sequences for.</param>
    private bool UpdateRunningSequences(IEnumerable<ServiceInfo> services)
    {
      // Track whether we've made any change to 'm_RunningSequences'
      bool modified = false;

      // Services whose ACL the current logon cannot access are skipped entirely, so they never add
      // or remove entries for their address.
      foreach (ServiceInfo info in services.Where(item => LogonData.HasAccess(item.Acl)))
      {
        // Uses |= rather than || so that every service is still processed after the first change
        // is found.
        modified |= UpdateRunningSequences(info.Address, InstrumentAccessDiscoveryHelper.RunningSequenceCollection(info));
      }

      return modified;
    }

    /// <summary>
    /// Updates our list of running sequences for a specified instrument address.
    /// </summary>
    /// <param name="address">Address for instrument.</param>
    /// <param name="runningUris">List of Uris for sequences running on the instrument.</param>
    /// <returns>True if we changed our running sequences, otherwise false.</returns>
    /// <comment>We only use this on the main thread so it's not thread safe.</comment>
    private bool UpdateRunningSequences(string address, IEnumerable<Uri> runningUris)
    {
      bool modified = false;

      // A null and an empty collection both mean nothing is running on this instrument.
      if (runningUris != null && runningUris.Any())
      {
        // Update our list of running sequence for the instrument
        m_RunningSequences[address] = new List<Uri>(runningUris);
        modified = true;
      }

      // If instrument has no running sequences then remove it from list
      else if (m_RunningSequences.ContainsKey(address))
      {
        m_RunningSequences.Remove(address);
        modified = true;
      }

      return modified;
    }

    /// <summary>
    /// Determines if either the specified URI or its parent (the URI path without the last URI segment) matches another URI.
    /// </summary>
    /// <param name="uri">URI to match against the match URI and its parents</param>
    /// <param name="matchUri">URI to test for matches with other URI (or the URIs parents).</param>
    /// <returns>Returns true only if the match URI or one of its parents matches the URI.</returns>
    private static bool IsUriOrParent(Uri uri, Uri matchUri)
    {
      // There has to be a valid URI and it can't be null or null host (since whole thing is null host)  
      if ((matchUri != null) && (matchUri.Segments.Length > 1))
      {
        // See if anything in the whole uri structure matches the segment (work left from left to right)
        while ((uri != null) && (uri.Segments.Length > 1))
        {
          // The running Uri is walked upward, so an item matches when it is the running sequence
          // or one of its ancestors. For example, running "/ds/folder/seq" matches item
          // "/ds/folder" after one step. The loop stops before the single-segment root, which is
          // never compared.
          if (UriHelper.IsUriMatch(uri, matchUri))
          {
            // Found it, so return true
            return true;
          }
          // If no match, then move to the parent uri (get rid of last segment)
          uri = uri.ParentUri();
        }
      }

      // We didn't find one so return false
      return false;
    }

    #endregion Обработчики событий

    #region Освобождающий код

    /// <summary>
    /// Indicates whether the current instance has been disposed
    /// </summary>
    protected bool Disposed
    {
      get
      {
        lock (this)
        {
          return m_Disposed;
        }
      }
    }

    /// <summary>
    /// Performs application-defined tasks associated with freeing, releasing, or resetting unmanaged resources.
    /// </summary>
    public void Dispose()
    {
      lock (this)
      {
        if (!m_Disposed)
        {
          // Runs under the lock and before the flag is set, so a second Dispose call finds
          // m_Disposed true and does nothing.
          Dispose(true);
          m_Disposed = true;
          GC.SuppressFinalize(this);
        }
      }
    }

    /// <summary>
    /// Releases unmanaged and - optionally - managed resources
    /// </summary>
    /// <param name="disposing"><c>true</c> to release both managed and unmanaged resources; <c>false</c> to release only unmanaged resources.</param>
    protected virtual void Dispose(bool disposing)
    {
      //Namber of dispose method calls is not important because acually any object will be disposed only one time. So there is no need in call once and
      //similar mechanimsms
      if (disposing)
      {
        // Drops all subscribers before detaching, so the tracker holds no references to listeners
        // after disposal.
        m_RunningSequencesChanged.RemoveAll();
        // Setting null runs the setter, which unsubscribes from InstrumentChanged.
        DiscoveryAccess = null;
      }
    }

    /// <summary>
    /// This destructor will run only if the Dispose method
    /// does not get called.
    /// It gives your base class the opportunity to finalize.
    /// Do not provide destructors in types derived from this class.
    /// </summary>
    ~RunningSequencesTracker()
    {
      // Passes false so the finalizer does not touch the event manager or the discovery access.
      Dispose(false);
    }

    /// <summary>
    /// Protects the whole object from being used in the disposed state
    /// </summary>
    /// <exception cref="System.ObjectDisposedException">Any call to a method or property of a disposed object causes this exception</exception>
    protected void CheckDisposed()
    {
      // Reads the flag under the same lock Dispose uses.
      if (Disposed)
      {
        throw new System.ObjectDisposedException(ToString());
      }
    }

    private bool m_Disposed;

    #endregion Освобождающий код
  }

  #endregion Класс 'RunningSequencesTracker'
}
