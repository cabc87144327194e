/*
 * Wraps one A2D acquisition unit as a Chromeleon device, building its symbols for two channels,
 * two injectors, eight inputs and four or eight relays, and then binding them to a live or
 * simulated hardware object on connect. CreatePorts builds the relay array, so it has to run
 * before Create, which walks that array. Connect picks a hardware source from the demo mode, hands
 * it to every part and subscribes to its data, status and disconnection events. Status events fan
 * out to the screens, injectors, channels, inputs and relays. An unexpected disconnection is
 * deferred by a one-shot timer, and then the device and the DDK both disconnect.
 */
using System;
using Brimerel.A2D.Properties;
using Mivotor.Chromeleon.DDK;
using Mivotor.Chromeleon.Symbols;
using System.Timers;

namespace Brimerel.A2D
{
  internal class Device: IDisposable
  {
    #region Types
    /// <summary>
    /// Per-run preflight state, one entry per channel and one per injector, indexed the same way as
    /// m_DevChannels and m_DevInjectors.
    /// </summary>
    internal class PreflightCheckData
    {
      #region Fields
      internal readonly Channel.ChannelPreflightCheckData[] ChannelData;
      internal readonly Injector.InjectorPreflightCheckData[] InjectorData;
      #endregion

      /// <summary>
      /// Constructor
      /// </summary>
      internal PreflightCheckData(IDevice device)
      {
        ChannelData = new[]
          {
            new Channel.ChannelPreflightCheckData(device),
            new Channel.ChannelPreflightCheckData(device),
          };
        InjectorData = new[]
          {
            new Injector.InjectorPreflightCheckData(device),
            new Injector.InjectorPreflightCheckData(device),
          };
      }

      /// <summary>
      /// Lets all four entries check the method, channel 1 then channel 2, then injector 1 then
      /// injector 2.
      /// </summary>
      internal void ValidateMethod()
      {
        ChannelData[0].ValidateMethod();
        ChannelData[1].ValidateMethod();
        InjectorData[0].ValidateMethod();
        InjectorData[1].ValidateMethod();
      }
    }
    #endregion

    #region Fields
    /// <summary>
    /// Always eight inputs, numbered 1 to 8. Index 0 is input 1, which CreatePorts leaves without a
    /// port when channel 1 awaits a start input, and likewise index 1 for channel 2.
    /// </summary>
    private readonly Input[] m_DevInputs = {
                                             new Input(1),
                                             new Input(2),
                                             new Input(3),
                                             new Input(4),
                                             new Input(5),
                                             new Input(6),
                                             new Input(7),
                                             new Input(8) };
    private IDDK m_Ddk;
    private IDevice m_IDevice;
    /// <summary>
    /// Stays null until CreatePorts fills it with 4 or 8 relays, depending on Has8Relays. The
    /// update methods check for null, but Create, Connect and Disconnect do not.
    /// </summary>
    private Relay[] m_DevRelays;
    private readonly Screens m_Screens = new Screens();
    /// <summary>
    /// Holds the same two objects as m_DevChannel1 and m_DevChannel2, so index 0 is channel 1 and
    /// index 1 is channel 2.
    /// </summary>
    private readonly Channel[] m_DevChannels;
    private readonly Channel m_DevChannel1 = new Channel(1);
    private readonly Channel m_DevChannel2 = new Channel(2);
    /// <summary>
    /// Injector at index i belongs to the channel at index i. The preflight handlers and
    /// CheckForInjectResponse rely on this pairing.
    /// </summary>
    private readonly Injector[] m_DevInjectors = {
                                              new Injector(1),
                                              new Injector(2)
                                            };
    /// <summary>
    /// Non-null only between the private Connect and Disconnect, and used as the "connected" flag.
    /// </summary>
    private IA2DDevice m_A2D;
    private Configuration m_Configuration;
    private bool m_Disposed;
    private IStringProperty m_SymSerialNumber;
    private IIntProperty m_SymHwVersion;
    private IStringProperty m_SymFwVersion;
    /// <summary>
    /// One-shot timer, 1 ms, set up in the constructor. It delays the teardown that follows a
    /// hardware disconnection event.
    /// </summary>
    private Timer m_DisconnectionTimer = new Timer(1);
    /// <summary>
    /// Set when a disconnection event starts the timer and cleared when the timer handler finishes,
    /// so repeated events during that window do not restart it.
    /// </summary>
    private bool m_Disconnecting;
    #endregion

    #region Constructor / Destructor / Dispose
    public Device()
    {
      // With AutoReset off, each Start yields exactly one Elapsed call.
      m_DisconnectionTimer.AutoReset = false;
      m_DisconnectionTimer.Elapsed += DisconnectionTimerElapsed;
      m_DevChannels = new[]
                        {
                          m_DevChannel1,
                          m_DevChannel2,
                        };
    }

    public void Dispose()
    {
      Dispose(true);
    }

    /// <summary>
    /// The m_Disposed flag makes repeated calls harmless. Disconnect runs first so the hardware
    /// events are unhooked before the timer they start is disposed.
    /// </summary>
    protected virtual void Dispose(bool disposing)
    {
      if(!m_Disposed)
      {
        if (disposing)
        {
          Disconnect();
          if (m_DisconnectionTimer != null)
          {
            m_DisconnectionTimer.Dispose();
            m_DisconnectionTimer = null;
          }
          if (m_DevChannel1 != null) m_DevChannel1.Dispose();
          if (m_DevChannel2 != null) m_DevChannel2.Dispose();
        }
        m_Disposed = true;
      }
    }
    #endregion

    #region Internal methods
    /// <summary>
    /// Registers the device and its symbols with the DDK and returns the DDK device. The serial
    /// number is filled in now, but the hardware and firmware versions stay empty until
    /// UpdateA2DSymbols runs on connect.
    /// </summary>
    internal IDevice Create(IDDK ddk, Configuration configuration)
    {
      m_Ddk = ddk;
      m_Configuration = configuration;
      m_IDevice = ddk.CreateDevice(configuration.DeviceName, Resources.BrimerelA2DDevice);

      m_IDevice.OnPreflightBegin += Device_OnPreflightBegin;
      m_IDevice.OnPreflightEnd += Device_OnPreflightEnd;
      m_IDevice.OnTransferPreflightToRun += Device_OnTransferPreflightToRun;

      // Read-only serial number symbol, a string of length 6, taken from the configuration rather
      // than read from the hardware.
      m_SymSerialNumber = m_IDevice.CreateStandardProperty(StandardPropertyID.SerialNumber, ddk.CreateString(6));
      m_SymSerialNumber.Writeable = false;
      m_SymSerialNumber.Update(configuration.SerialNumber);

      // Read-only hardware version, an integer limited to 0 to 5.
      m_SymHwVersion = m_IDevice.CreateProperty("HardwareVersion", Resources.Desc_HardwareVersion, ddk.CreateInt(0, 5));
      m_SymHwVersion.Writeable = false;

      m_SymFwVersion = m_IDevice.CreateProperty("FirmwareVersion", Resources.Desc_FirmwareVersion, ddk.CreateString(10));
      m_SymFwVersion.Writeable = false;

      // Channels are given the shared Screens object before Screens.Create receives the two
      // channels.
      foreach (Channel channel in m_DevChannels)
      {
        channel.Create(ddk, m_IDevice, configuration, m_Screens);
      }

      m_Screens.Create(ddk, m_IDevice, m_DevChannel1, m_DevChannel2, configuration);

      Boolean signalingChannel1 = configuration.Channels[0].SendReadySignal;
      // The channel 2 ready signal counts only on a two-channel device, just as in CreatePorts.
      // The two methods must agree so that each relay gets symbols exactly when it gets a port.
      Boolean signalingChannel2 = configuration.Channels[1].SendReadySignal && configuration.Is2ChannelDevice;

      for (var index = 0; index < m_DevRelays.Length; index++)
      {
        // Index 0 is relay 1 and index 1 is relay 2. A relay used for a channel ready signal gets
        // no symbol. For example, when both channels signal on a two-channel, 4-relay unit, only
        // relays 3 and 4 are created.
        if (!((index == 0 && signalingChannel1) || (index == 1 && signalingChannel2)))
        {
          m_DevRelays[index].Create(ddk, m_IDevice, configuration);
        }
      }

      // Every input gets symbols here, even the ones CreatePorts skips for a channel's start
      // input.
      for (var index = 0; index < m_DevInputs.Length; index++)
      {
        m_DevInputs[index].Create(ddk, m_IDevice, configuration);
      }

      foreach (Injector injector in m_DevInjectors)
      {
        injector.Create(ddk, m_IDevice, configuration, m_Screens);
      }

      return m_IDevice;
    }

    public void CreatePorts(IDDK ddk, IPortProvidingDriver provider, Configuration configuration)
    {
      // creates ports in Device
      foreach (Channel channel in m_DevChannels)
      {
        channel.CreatePort(ddk, provider, configuration, m_Screens);
      }

      Boolean signalingChannel1 = configuration.Channels[0].SendReadySignal;
      // Relay 2 is reserved for the channel 2 ready signal only on a two-channel device
      Boolean signalingChannel2 = configuration.Channels[1].SendReadySignal && configuration.Is2ChannelDevice;

      // A fresh relay array replaces any earlier one each time this runs.
      m_DevRelays = configuration.Has8Relays ? new[]
                                                  {
                                                    new Relay(1),
                                                    new Relay(2),
                                                    new Relay(3),
                                                    new Relay(4),
                                                    new Relay(5),
                                                    new Relay(6),
                                                    new Relay(7),
                                                    new Relay(8),
                                                  } : new[]
                                                        {
                                                          new Relay(1),
                                                          new Relay(2),
                                                          new Relay(3),
                                                          new Relay(4),
                                                        };

      for (int index = 0; index < m_DevRelays.Length; index++)
      {
        if (!((index == 0 && signalingChannel1) || (index == 1 && signalingChannel2)))
        {
          m_DevRelays[index].CreatePort(ddk, provider, configuration);
        }
      }

      Boolean awaitStartInputChannel1 = configuration.Channels[0].AwaitStartInput;
      Boolean awaitStartInputChannel2 = configuration.Channels[1].AwaitStartInput;

      for (int index = 0; index < m_DevInputs.Length; index++)
      {
        // Inputs 1 and 2 get no port while their channel awaits a start input. All other inputs
        // always get one.
        if (!((index == 0 && awaitStartInputChannel1) || (index == 1 && awaitStartInputChannel2)))
        {
          m_DevInputs[index].CreatePort(ddk, provider, configuration);
        }
      }
    }

    /// <summary>
    /// Does nothing until Create has stored a configuration. If the hardware object cannot be
    /// obtained, it raises an audit warning and throws.
    /// </summary>
    public void Connect()
    {
      if (m_Configuration != null)
      {
        IA2DDevice a2DDevice;
        {
          // Record and every unlisted mode open the real unit by serial number. SineWave opens a
          // demo source with no streams. Replay opens a demo source fed by each channel's replay
          // stream.
          switch (m_Configuration.DemoMode)
          {
            case SimulationModes.None:
              a2DDevice = A2DDevice.GetDevice(m_Configuration.SerialNumber);
              break;
            case SimulationModes.SineWave:
              a2DDevice = A2DDevice.GetDemoDevice(null, null);
              break;
            case SimulationModes.Record:
              a2DDevice = A2DDevice.GetDevice(m_Configuration.SerialNumber);
              break;
            case SimulationModes.Replay:
              a2DDevice = A2DDevice.GetDemoDevice(m_DevChannel1.ReplayStream, m_DevChannel2.ReplayStream);
              break;
            default:
              a2DDevice = A2DDevice.GetDevice(m_Configuration.SerialNumber);
              break;
          }
        }

        if (a2DDevice != null)
        {
          String channel1DetectorName = m_Ddk.GetInstrumentName((InstrumentID)m_Configuration.Channels[0].InstrumentId);
          String channel2DetectorName = m_Ddk.GetInstrumentName((InstrumentID)m_Configuration.Channels[1].InstrumentId);
          // use the instrument map instead
          // test for the null or empty string instead of the Driver::Init being called prior to Driver::ChromeleonConnect
          if (string.IsNullOrEmpty(channel1DetectorName) || string.IsNullOrEmpty(channel2DetectorName))
          {
            String driverInstrumentName = m_Ddk.InstrumentMap != null ? m_Ddk.GetInstrumentName((InstrumentID)m_Ddk.InstrumentMap.Value) : "Unknown";
            channel2DetectorName = channel1DetectorName = driverInstrumentName;
          }
          m_Screens.Connect(a2DDevice, channel1DetectorName, channel2DetectorName);

          // Binds the hardware object before the relays, inputs, injectors and channels receive
          // it. This is also where the hardware events are subscribed.
          Connect(a2DDevice);

          foreach (Relay relay in m_DevRelays)
          {
            relay.Connect(a2DDevice);
          }

          foreach (Input input in m_DevInputs)
          {
            input.Connect(a2DDevice);
          }

          foreach (Injector injector in m_DevInjectors)
          {
            injector.Connect(a2DDevice);
          }

          foreach (Channel channel in m_DevChannels)
          {
            channel.Connect(a2DDevice);
          }
        }
        else
        {
          String message = String.Format(Resources.ErrorFormat_ConnectionFailed, m_Configuration.SerialNumber);
          m_IDevice.AuditMessage(AuditLevel.Warning, message);
          throw new Exception(message);
        }
      }
    }

    /// <summary>
    /// Does nothing when not connected. Otherwise it unhooks the three hardware events first so no
    /// callback reaches parts that are being torn down, then disposes the hardware object.
    /// </summary>
    public void Disconnect()
    {
      if (m_A2D != null)
      {
        m_A2D.OnDataAvailable -= A2D_OnDataAvailable;
        m_A2D.OnStatusChange -= A2D_OnStatusChange;
        m_A2D.OnDisconnection -= A2D_OnDisconnection;

        foreach (Channel channel in m_DevChannels)
        {
          channel.Disconnect();
        }

        m_Screens.Disconnect();

        foreach (Relay relay in m_DevRelays)
        {
          relay.Disconnect();
        }

        foreach (Input input in m_DevInputs)
        {
          input.Disconnect();
        }

        foreach (Injector injector in m_DevInjectors)
        {
          injector.Disconnect();
        }

        ((IDisposable)m_A2D).Dispose();
        m_A2D = null;
      }
    }
    #endregion

    #region Private event handlers
    /// <summary>
    /// Button changes are handled before the screens see the new status. Inputs and relays are
    /// refreshed only when their change flags are set.
    /// </summary>
    private void A2D_OnStatusChange(object sender, StatusMonitorBlock e)
    {
      if (e.ButtonsChanged)
      {
        CheckForInjectResponse(e.StartButtonPressed, e.StartChannel1ButtonPressed, e.StartChannel2ButtonPressed);
        CheckForAbortResponse(e.StopButtonPressed, e.StopChannel1ButtonPressed, e.StopChannel2ButtonPressed);
      }
      m_Screens.UpdateStatus(e);
      if (e.InputsChanged)
      {
        UpdateInputPorts(e.Input1, e.Input2, e.Input3, e.Input4, e.Input5, e.Input6, e.Input7, e.Input8);
      }
      if (e.RelaysChanged)
      {
        UpdateRelayPorts(e.Relay1, e.Relay2, e.Relay3, e.Relay4, e.Relay5, e.Relay6, e.Relay7, e.Relay8);
      }
    }

    /// <summary>
    /// Each channel pulls its own new data. Then any hardware error-log entries are audited as
    /// plain messages.
    /// </summary>
    private void A2D_OnDataAvailable(object sender)
    {
      foreach (Channel channel in m_DevChannels)
      {
        channel.OnDataAvailable();
      }

      foreach (String s in m_A2D.ErrorLog)
      {
        m_IDevice.AuditMessage(AuditLevel.Message, s);
      }
    }

    /// <summary>
    /// Runs on the hardware's event, so the teardown happens later on the timer's thread instead of
    /// inside this callback.
    /// </summary>
    private void A2D_OnDisconnection(object sender)
    {
      if (!m_Disconnecting)
      {
        m_Disconnecting = true;
        // The disconnection event comes before the packets are flushed
        // Need to wait a millisecond to allow packets time to be flushed 
        m_DisconnectionTimer.Start();
      }
    }

    /// <summary>
    /// Audits what is left in the error log before Disconnect clears m_A2D, which the loop here
    /// needs. Then it reports the communication error and disconnects the DDK.
    /// </summary>
    private void DisconnectionTimerElapsed(object sender, ElapsedEventArgs e)
    {
      // stop the timer so that it only fires once
      m_DisconnectionTimer.Stop();
      foreach (String errorLogEntry in m_A2D.ErrorLog)
      {
        m_IDevice.AuditMessage(AuditLevel.Message, errorLogEntry);
      }
      Disconnect();
      m_IDevice.AuditMessage(AuditLevel.Warning, Resources.Error_USBComms);
      // force a disconnect on the DDK level too
      m_Ddk.Disconnect();
      // Disconnected properly
      m_Disconnecting = false;
    }
    #endregion

    #region Private methods

    /// <summary>
    /// Attaches fresh preflight data for both channels and both injectors to the run context.
    /// Channel.OnPreflightEnd and TransferPreflightToRun presumably read it back from CustomData.
    /// </summary>
    private void Device_OnPreflightBegin(PreflightEventArgs args)
    {
      args.RunContext.CustomData = new PreflightCheckData(m_IDevice);
    }

    /// <summary>
    /// Check the channel and injector readiness
    /// </summary>
    private void Device_OnPreflightEnd(PreflightEventArgs args)
    {
      // Only the channel whose InstrumentId matches the run's instrument, and the injector at the
      // same index, take part. If both channels carry the same id, both pairs handle the run.
      for (Int32 chanIndex = 0; chanIndex < m_DevChannels.Length; chanIndex++)
      {
        Channel myChannel = m_DevChannels[chanIndex];
        Injector myInjector = m_DevInjectors[chanIndex];
        if ((Int32)args.RunContext.InstrumentID == myChannel.InstrumentId)
        {
          myChannel.OnPreflightEnd(args);
          myInjector.OnPreflightEnd(args);
        }
      }
    }

    private void Device_OnTransferPreflightToRun(PreflightEventArgs args)
    {
      for (Int32 chanIndex = 0; chanIndex < m_DevChannels.Length; chanIndex++)
      {
        Channel myChannel = m_DevChannels[chanIndex];
        Injector myInjector = m_DevInjectors[chanIndex];
        if ((Int32)args.RunContext.InstrumentID == myChannel.InstrumentId)
        {
          myChannel.TransferPreflightToRun(args);
          myInjector.TransferPreflightToRun(args);
        }
      }
    }
    /// <summary>
    /// Disconnect releases any earlier hardware object first. Initialise runs before the events are
    /// hooked, and the symbols are then filled from the initial status and version values.
    /// </summary>
    private void Connect(IA2DDevice a2D)
    {
      Disconnect();
      m_A2D = a2D;

      m_A2D.Initialise();
      m_A2D.OnDataAvailable += A2D_OnDataAvailable;
      m_A2D.OnStatusChange += A2D_OnStatusChange;
      m_A2D.OnDisconnection += A2D_OnDisconnection;
      UpdateA2DSymbols();

    }

    private void UpdateA2DSymbols()
    {
      var sm = m_A2D.Status;
      UpdateRelayPorts(sm.Relay1, sm.Relay2, sm.Relay3, sm.Relay4, sm.Relay5, sm.Relay6, sm.Relay7, sm.Relay8);
      UpdateInputPorts(sm.Input1, sm.Input2, sm.Input3, sm.Input4, sm.Input5, sm.Input6, sm.Input7, sm.Input8);
      m_SymHwVersion.Update(m_A2D.A2DVersion);
      m_SymFwVersion.Update(m_A2D.FirmwareVersion);
    }

    /// <summary>
    /// Each injector receives the general start button and its own channel's start button, together
    /// with the channel context currently selected on the screens.
    /// </summary>
    private void CheckForInjectResponse(Boolean startButtonPressed, Boolean startChannel1ButtonPressed, Boolean startChannel2ButtonPressed)
    {
      m_DevInjectors[0].CheckForInjectResponse(m_Screens.CurrentChannelContext, startButtonPressed, startChannel1ButtonPressed);
      m_DevInjectors[1].CheckForInjectResponse(m_Screens.CurrentChannelContext, startButtonPressed, startChannel2ButtonPressed);
    }

    private void CheckForAbortResponse(Boolean stopButtonPressed, Boolean stopChannel1ButtonPressed, Boolean stopChannel2ButtonPressed)
    {
      m_DevChannel1.CheckForAbortResponse(m_Screens.CurrentChannelContext, stopButtonPressed, stopChannel1ButtonPressed);
      m_DevChannel2.CheckForAbortResponse(m_Screens.CurrentChannelContext, stopButtonPressed, stopChannel2ButtonPressed);
    }

    /// <summary>
    /// Every input receives all eight states. The null check here never fires, because m_DevInputs
    /// is always set.
    /// </summary>
    private void UpdateInputPorts(Boolean input1, Boolean input2, Boolean input3, Boolean input4, Boolean input5, Boolean input6, Boolean input7, Boolean input8)
    {
      if (m_DevInputs != null)
        foreach (Input input in m_DevInputs)
        {
          input.Update(input1, input2, input3, input4, input5, input6, input7, input8);
        }
    }

    /// <summary>
    /// Every relay receives all eight states. The null check covers status arriving before
    /// CreatePorts has built the array.
    /// </summary>
    private void UpdateRelayPorts(Boolean relay1, Boolean relay2, Boolean relay3, Boolean relay4, Boolean relay5, Boolean relay6, Boolean relay7, Boolean relay8)
    {
      if (m_DevRelays != null)
        foreach (Relay relay in m_DevRelays)
        {
          relay.Update(relay1, relay2, relay3, relay4, relay5, relay6, relay7, relay8);
        }
    }
    #endregion
  }
}
