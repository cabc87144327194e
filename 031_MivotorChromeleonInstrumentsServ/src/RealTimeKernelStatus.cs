using System;
using System.Collections.Generic;

namespace Mivotor.Chromeleon.Instruments.Server
{
  using Mivotor.Chromeleon.Instruments.Server.Bridge;
  using Mivotor.Chromeleon.Data.Common;

  using log4net;

  /// <summary>
  /// Provides read-only status data derived from a shared memory segment maintained
  /// by the Chromeleon Real-Time Kernel ("The Store").
  /// </summary>
  /// <remarks>
  /// <para>
  /// You first create an instance of this class and then interrogate that instance
  /// for status data. While an instance of this class is alive, you can rest assured
  /// that the associated shared memory is valid, as the real-time kernel, if not already
  /// running, will be started. However, you should dispose the instance of this class
  /// as soon after you no longer need it, as the shared memory interface may require
  /// system-wide mutual exclusion during certain operations.
  /// </para>
  /// </remarks>
  internal class RealTimeKernelStatus : IDisposable
  {
    static ILog
      sm_Log = LogManager.GetLogger(LogNames.ShortName(typeof(RealTimeKernelStatus)));

    /// <summary>
    /// Obtains the singleton instance of <see cref="RealTimeKernelStatus" />.
    /// </summary>
    /// <value>
    /// The singleton instance, or <c>null</c> if the <see cref="Initialize" /> method
    /// has not been called yet.
    /// </value>
    public static RealTimeKernelStatus Instance { get; private set; }

    /// <summary>
    /// A singleton instance of the InstrumentController bridge.
    /// </summary>
    /// <remarks>
    /// The bridge allows us to access the shared memory that the real-time kernel
    /// ("The Store") maintains. This memory contains, among other things,
    /// system status and the current configuration.
    /// </remarks>
    InstrumentServer
      m_Bridge;

    /// <summary>
    /// A timer that will fire every now and then.
    /// </summary>
    /// <remarks>
    /// Each tick checks whether the configuration has changed.
    /// </remarks>
    System.Threading.Timer
      m_Timer;

    /// <summary>
    /// A flag that is set when <see cref="Dispose()" /> has been called.
    /// </summary>
    /// <remarks>
    /// Used to avoid doing actual work in <see cref="Dispose()" /> more than one time.
    /// </remarks>
    bool
      m_Disposed;

    /// <summary>
    /// The configuration change count seen at the last poll.
    /// </summary>
    int
      m_ConfigurationChangeCount;

    /// <summary>
    /// The symbol table update count seen at the last poll.
    /// </summary>
    int
      m_SymbolTableUpdateCount;

    /// <summary>
    /// Initializes the singleton instance of <see cref="RealTimeKernelStatus" />.
    /// </summary>
    /// <remarks>
    /// Generally called only by Client and Server, upon program startup.
    /// </remarks>
    /// <exception cref="InvalidOperationException">
    /// The singleton instance has already been initialized.
    /// </exception>
    public static void Initialize()
    {
      // A second call fails here, before shared memory is touched again.
      if ( Instance != null )
        throw new InvalidOperationException( "InstrumentController already initialized" );

      // Shared memory is attached before the mutex is opened and the instance is built, because
      // the constructor's bridge reads from it. On any failure it is detached again and Instance
      // stays null, so Initialize can be retried.
      InstrumentServer.InitializeSharedMemory();
      try
      {
        ConfigurationMutex.OpenMutex();
        Instance = new RealTimeKernelStatus();
      }
      catch
      {
        InstrumentServer.DetachSharedMemory();
        throw;
      }
    }

    /// <summary>
    /// Shuts down this process' singleton <see cref="RealTimeKernelStatus" /> singleton instance.
    /// </summary>
    public static void Shutdown()
    {
      // The order matters. Disposing first stops further timer ticks before the shared memory they
      // read is detached. The kernel is told to exit only after this process has let go of the
      // mutex and the memory.
      if ( Instance != null )
        {
        Instance.Dispose();
        Instance = null;

        ConfigurationMutex.CloseMutex();

        InstrumentServer.DetachSharedMemory();

        StopRealTimeKernel();
        }
    }

    private RealTimeKernelStatus()
    {
      m_Bridge = new InstrumentServer();
      // The first poll runs after 5000 ms and then every 1000 ms. Both stored counts start at 0,
      // so the first poll that has a subscriber raises the event whenever either store count is
      // nonzero.
      m_Timer = new System.Threading.Timer( PollForConfigurationChanges,
        null, 5000, 1000 );
    }

    /// <summary>
    /// Obtain a list of names of all instruments currently in the configuration.
    /// </summary>
    /// <returns>
    /// A list of instrument names, possibly empty.
    /// </returns>
    /// <remarks>
    /// The returned list does therefore depend on the configuration state, It is likely
    /// not to return any entries <see cref="GetInstrumentNames" /> shortly after starting
    /// an instance of the real-time kernel.
    /// </remarks>
    public IList<string> GetInstrumentNames()
    {
      var instruments = new List<string>();
      ConfigurationMutex.Perform( () =>
        {
        // The count is read on each pass and under the configuration mutex, so the indices stay
        // consistent with the configuration being read.
        for ( var index = 0; index < m_Bridge.InstrumentCount; ++index )
        {
          var instrument = m_Bridge.GetInstrument( index );
          string name = instrument.Name;

          // Slots with a null or empty name are left out, so the list may be shorter than
          // InstrumentCount.
          if ( !string.IsNullOrEmpty( name ) )
            instruments.Add( name );
        }
      } );
      return instruments;
    }

    /// <summary>
    /// Obtains a <see cref="InstrumentStatus" /> instance that reflects the current state
    /// of an instrument.
    /// </summary>
    /// <param name="name">
    /// The name of the instrument.
    /// </param>
    /// <returns>
    /// An instance of <see cref="InstrumentStatus" />, or <c>null</c> if no instrument
    /// with that name exists.
    /// </returns>
    public InstrumentStatus GetInstrument( string name )
    {
      InstrumentStatus instrument = null;
      ConfigurationMutex.Perform( () =>
      {
        for ( var index = 0; index < m_Bridge.InstrumentCount; ++index )
        {
          var instrumentBridge = m_Bridge.GetInstrument( index );
          // name must not be null, since Equals is called on it. The match is ordinal and
          // case-insensitive, and the lowest index wins.
          if ( instrumentBridge != null && name.Equals( instrumentBridge.Name, StringComparison.OrdinalIgnoreCase ) )
          {
            instrument = new InstrumentStatus( m_Bridge, index );
            break;
          }
        }
      } );
      return instrument;
    }

    /// <summary>
    /// Event that signals a change in configuration settings.
    /// </summary>
    /// <remarks>
    /// The event will be fired every time a configuration change is detected at the store.
    /// </remarks>
    /// <seealso cref="PollForConfigurationChanges" />
    public event EventHandler ConfigurationChanged;

    /// <summary>
    /// Checks periodically if any configuration changes occurred.
    /// </summary>
    /// <param name="state">
    /// Unused.
    /// </param>
    /// <remarks>
    /// Those changes could have occurred since the last time, or could have occurred a long
    /// time ago, really. There is no way for real-time kernel to notify clients directly about
    /// any change; this is really a poll.
    /// </remarks>
    void PollForConfigurationChanges( object state )
    {
      try
      {
        EventHandler changeEvent = ConfigurationChanged;

        // The stored counts advance only while someone is subscribed. Changes made with no
        // subscriber are therefore reported on the first poll after one subscribes. The local copy
        // keeps an unsubscribe between the null check and the call from causing a null call.
        if ( changeEvent != null )
          if ( m_ConfigurationChangeCount != m_Bridge.ConfigurationChangeCount || m_SymbolTableUpdateCount != m_Bridge.SymbolTableUpdateCount )
          {
            m_ConfigurationChangeCount = m_Bridge.ConfigurationChangeCount;
            m_SymbolTableUpdateCount = m_Bridge.SymbolTableUpdateCount;
            changeEvent( this, new EventArgs() );
          }
      }
      catch ( TimeoutException e )
      {
        // This isn't really serious. We'll just try again the next time.

        sm_Log.Warn( e.Message, e );
      }
      catch ( Exception exception )
      {
        // Totally unexpected.

        sm_Log.Fatal( "Unhandled exception in PollForConfigurationChanges!", exception );

        // Rethrowing on the timer's thread leaves the exception unhandled, which ends the process.
        throw;
      }
    }

    static void StopRealTimeKernel()
    {
      // Whether the event was newly created is irrelevant; setting it is harmless either way.
      bool doNotCare;
      // The below call will connect to the same event as the real-time kernel does.
      // No exception will be thrown, no matter if the real-time kernel is running or not.
      // We do not need to check ourselves.
      using ( var exitEvent = new System.Threading.EventWaitHandle( false,
        System.Threading.EventResetMode.AutoReset, InstrumentServer.ShutdownEventName,
        out doNotCare ) )
      {
        // Signal to the real-time kernel it should exit if running. If not running, this
        // will be ignored.

        exitEvent.Set();
      }
    }

    #region IDisposable Members

    /// <summary>
    /// Disposes this instance.
    /// </summary>
    public void Dispose()
    {
      Dispose( true );
      GC.SuppressFinalize( this );
    }

    /// <summary>
    /// Disposes this instance.
    /// </summary>
    /// <param name="disposing">
    /// Indicates whether the garbage collector is disposing of this object. See .NET
    /// Framework documentation for more information about the exact semantics.
    /// </param>
    protected virtual void Dispose( bool disposing )
    {
      // Repeated calls do nothing.
      if ( !m_Disposed )
      {
        if ( disposing )
        {
          if ( m_Timer != null )
            m_Timer.Dispose();
        }

        // The references are cleared even when not disposing, so a later poll on a disposed
        // instance fails rather than using the bridge.
        m_Timer = null;
        m_Bridge = null;
        m_Disposed = true;
      }
    }

    #endregion
  }
}
