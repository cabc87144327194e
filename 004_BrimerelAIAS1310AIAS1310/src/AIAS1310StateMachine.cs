/*
 * Drives the sampler's device state through a single background thread that dequeues Event objects
 * from a bounded BlockingEventQueue and dispatches them, first by event kind for communication
 * errors and RunStop, then by the current StateDevice. Inject, wash, recalibrate, stop and
 * parameter operations run synchronously on that thread. They leave the connected state, send a
 * command through the device's TaskSend, poll firmware status in sleep loops until standby,
 * injected or error, and then re-enter ConnectedAndReady, which restarts the periodic firmware
 * poll. Callers post work with TriggerEvent or the interrupt methods, and the polling loops check
 * the queue's UrgentInsert flag to leave early. SetStateFirmware and
 * InterpretFirmwareStateDuringConnecting record StatusFirmware and translate a firmware status
 * into an Event.
 */
using System;
using System.Linq;
using System.Threading;
using Brimerel.AIAS1310.AIAS1310.Properties;
using Brimerel.AIAS1310.AIAS1310.Utils;
using Mivotor.Chromeleon.Symbols;

namespace Brimerel.AIAS1310.AIAS1310
{
    public class AIAS1310StateMachine
    {
        /// <summary>
        /// Value passed to StartFwPoll each time the machine re-enters ConnectedAndReady, so the
        /// firmware status is polled at this interval, named in milliseconds, while the device is
        /// idle.
        /// </summary>
        private const double TimerIntervalMs2000 = 2000;

        /// <summary>
        /// Capacity of the event queue; once it holds 500 events, TriggerEvent receives a Full
        /// status and only traces it.
        /// </summary>
        private const int MaxSizeQueueEvents = 500;
        private const int MilliSecondsWaitRetryConnect = 500;
        /// <summary>
        /// Pause before each status poll in both standby wait loops; with 500 ms a loop sends at
        /// most about two status requests per second, plus the time each TaskSend takes.
        /// </summary>
        private const int MilliSecondsWaitForStandby = 500;
        /// <summary>
        /// Shorter pause for the injected wait loop, so the injected signal is noticed within
        /// roughly 100 ms plus the send time.
        /// </summary>
        private const int MilliSecondsWaitForInjected = 100;
        private readonly TracerSingleton m_Tracer = TracerSingleton.Instance;
        /// <summary>
        /// Event-processing thread. It is null until Start creates it, and Stop resets it to null,
        /// which lets a later Start create a fresh thread and queue.
        /// </summary>
        private Thread m_ThreadProcessEvents;
        private readonly AIAS1310Device m_Device;
        /// <summary>
        /// Queue of pending events. Start replaces it whenever it creates a thread, and the running
        /// thread compares its own captured copy against this field to tell whether it has been
        /// superseded.
        /// </summary>
        private BlockingEventQueue m_StateMachineEventQueue;
        private StateDevice m_StateDevice;
        private bool m_IsStarted;
        /// <summary>
        /// Keeps the 'waiting for GC ready' error to one printing per connection cycle; Start, Stop
        /// and each ExecuteEnterConnected clear it.
        /// </summary>
        private bool m_IsErrorMessageWaitingGCReadyPrinted;

        /// <summary>
        /// Start sets it to true and Stop sets it to false; the event thread reads it only after a
        /// failed Dequeue, to decide whether the failure is a requested shutdown.
        /// </summary>
        public bool FlagRunThreadProcessEvents { get; set; }

        /// <summary>
        /// Every assignment goes through this setter, which traces and writes an audit message with
        /// the old and new state before storing the value, so the audit trail records each
        /// transition, repeated assignments of the same state included.
        /// </summary>
        private StateDevice StateDevice
        {
            get
            {
                return m_StateDevice;
            }

            set
            {
                string DeviceStateChange = "DeviceState changes from:  " + m_StateDevice.ToString() + " ---> " + value.ToString();

                m_Tracer.DumpWithTime("AIAS1310: DeviceState changes from:  " + m_StateDevice.ToString() + " ---> " + value.ToString());
                m_Device.PrintAuditMessage(AuditLevel.Undefined, DeviceStateChange);
                m_StateDevice = value;
            }
        }

        /// <summary>
        /// Last firmware status handed to SetStateFirmware or
        /// InterpretFirmwareStateDuringConnecting; the constructor, Start and Stop reset it to
        /// Undefined.
        /// </summary>
        private StatusFirmware StatusFirmware { get; set; }

        /// <summary>
        /// Creates a queue but no thread. Start installs a new queue when it creates the thread, so
        /// events queued between construction and Start stay in this first queue and are never
        /// processed.
        /// </summary>
        public AIAS1310StateMachine(AIAS1310Device device)
        {
            m_Device = device;
            m_StateMachineEventQueue = new BlockingEventQueue(MaxSizeQueueEvents);
            // m_Device must already be assigned here, because the StateDevice setter writes an
            // audit message through it.
            StateDevice = StateDevice.Disconnected;
            StatusFirmware = StatusFirmware.Undefined;
        }

        /// <summary>
        /// Resets the state to Disconnected and the firmware status to Undefined on every call, but
        /// creates the queue and thread only when no thread exists. A second Start without a Stop
        /// in between keeps the running thread and its pending events.
        /// </summary>
        public void Start()
        {
            m_Tracer.DumpWithTime("AIAS1310: AIAS1310StateMachine.Start()");
            StateDevice = StateDevice.Disconnected;
            StatusFirmware = StatusFirmware.Undefined;
            m_IsErrorMessageWaitingGCReadyPrinted = false;
            if (m_ThreadProcessEvents == null)
            {
                // A new queue for each thread: a thread that Stop has quit still holds the old
                // queue and leaves when its Dequeue fails.
                m_StateMachineEventQueue = new BlockingEventQueue(MaxSizeQueueEvents);
                FlagRunThreadProcessEvents = true;
                m_ThreadProcessEvents = new Thread(ThreadProcessEvent);
                // Background thread, so it does not keep the process alive.
                m_ThreadProcessEvents.IsBackground = true;
                m_ThreadProcessEvents.Name = "TreadProcessEvents";
                m_ThreadProcessEvents.Start();
            }
            m_IsStarted = true;
        }

        /// <summary>
        /// Quits the queue so the thread's blocked Dequeue fails and the thread returns, then drops
        /// the thread reference without joining it. The old thread may therefore still be finishing
        /// its current event when Stop returns.
        /// </summary>
        public void Stop()
        {
            m_IsStarted = false;
            m_IsErrorMessageWaitingGCReadyPrinted = false;
            StateDevice = StateDevice.Disconnected;
            StatusFirmware = StatusFirmware.Undefined;
            if (m_ThreadProcessEvents != null)
            {
                // Cleared before Quit, so the thread treats its failed Dequeue as a requested
                // shutdown and does not trace it as an unexpected failure.
                FlagRunThreadProcessEvents = false;
                m_StateMachineEventQueue.Quit();
                m_ThreadProcessEvents = null;
            }
            StateDevice = StateDevice.Disconnected;
            StatusFirmware = StatusFirmware.Undefined;
            m_Tracer.DumpWithTime("AIAS1310: AIAS1310StateMachine.Stop()");
        }

        public bool IsStarted()
        {
            return m_IsStarted;
        }

        /// <summary>
        /// Places the event at index 0, so the event thread takes it next, ahead of the events
        /// already waiting; an operation already running on the thread continues.
        /// </summary>
        public void InterruptStatemachineAndRunThisEventNext(Event evt)
        {
            m_StateMachineEventQueue.InsertAt(0, evt);
        }

        /// <summary>
        /// Stops the firmware poll and empties the device's serial command queue, then replaces
        /// every pending event with the given one through ClearEnqueueUrgent. The wait loops poll
        /// the queue's UrgentInsert flag to break off a running operation early.
        /// </summary>
        public void InterruptStatemachineAndCleanAllQueuesAndRunThisEventNext(Event evt)
        {
            m_Device.StopFwPoll(); //  has to be stopped first.
            m_Device.m_QueueRS232Commands.Clear();
            m_StateMachineEventQueue.ClearEnqueueUrgent(evt);
        }

        public StatusFirmware GetStateFirmware()
        {
            return StatusFirmware;
        }

        public StateDevice GetStateDevice()
        {
            return StateDevice;
        }

        /// <summary>
        /// Returns true for every state except Undefined, Disconnected and Disconnecting, so error
        /// and busy states such as ErrorCommunication or InjectRunning count as connected.
        /// </summary>
        public bool IsConnected()
        {
            if (StateDevice == StateDevice.Undefined || StateDevice == StateDevice.Disconnected || 
                StateDevice == StateDevice.Disconnecting)
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Appends at the tail. A Full status produces only a trace, and the caller is not told.
        /// </summary>
        public void TriggerEvent(Event eEvent)
        {
            ListQueue<object>.EnumQueueStatus status = m_StateMachineEventQueue.Enqueue(eEvent);
            if(ListQueue<object>.EnumQueueStatus.Full == status)
            {
                m_Tracer.DumpWithTime("AIAS1310: Event queue is full.");
            }
        }

        public int GetSizeEventQueue()
        {
            return m_StateMachineEventQueue.Count;
        }

        /// <summary>
        /// Replaces everything pending with this one event through ClearEnqueue, the non-urgent
        /// counterpart of the call in InterruptStatemachineAndCleanAllQueuesAndRunThisEventNext.
        /// </summary>
        public void RemoveEventsAndTriggerEvent(Event eEvent)
        {
            m_StateMachineEventQueue.ClearEnqueue(eEvent);
        }

        /// <summary>
        /// Runs until a Dequeue fails. Each event is handled to completion before the next is
        /// taken, so a running operation holds back all later events; the UrgentInsert checks
        /// inside the wait loops are the only way to cut it short.
        /// </summary>
        public void ThreadProcessEvent()
        {
            // Captured once, so that after a later Start has installed a new queue this thread can
            // recognize, on a failed Dequeue, that it still belongs to the old one.
            BlockingEventQueue queue = m_StateMachineEventQueue;
            while (true)
            {
                object obj;
                bool commandOk = queue.Dequeue(out obj);
                if (commandOk==false)
                {
                    // Both branches end the thread. The condition only separates a requested stop,
                    // or a queue replaced by a later Start, from a failure that gets traced.
                    if (FlagRunThreadProcessEvents == false || queue != m_StateMachineEventQueue)
                    {
                      return; // we want to terminate
                    }
                    m_Tracer.DumpWithTime("ERROR: UNEXPECTED DEQUEUE FAIL");
                    return;
                }
                
                // The cast relies on every queued object being an Event, as every enqueue path in
                // this class takes an Event.
                Event tPop = (Event)obj;
                
                m_Tracer.DumpWithTime("AIAS1310 : -----------------------------------------------------------------------");
                m_Tracer.DumpWithTime("AIAS1310: ThreadProcessEvent() m_EventQueue count:          " + m_StateMachineEventQueue.Count);
                m_Tracer.DumpWithTime("AIAS1310: ThreadProcessEvent() m_EventQueue dequeued event: " + tPop.enumEvent);
                m_Tracer.DumpWithTime("AIAS1310 : -----------------------------------------------------------------------");

                // internal events handled before any state change
                switch (tPop.enumEvent)
                {
                    // Communication errors are handled in any state. The state becomes
                    // ErrorCommunication and the device disconnects; after that only a Disconnect
                    // event moves it on, to Disconnecting.
                    case EnumEvent.ErrorEstablishCommunication:
                        StateDevice = StateDevice.ErrorCommunication;
                        m_Device.DisconnectAfterConnectionError();
                        continue;

                    case EnumEvent.ErrorCommunication:
                        StateDevice = StateDevice.ErrorCommunication;
                        m_Device.DisconnectAfterConnectionError();
                        continue;
                    
                    // RunStop is accepted in any state and always ends with ExecuteEnterConnected,
                    // even when RunStopping returns early. For example, if the stop command fails
                    // with ErrorCommunication, HandleFatalError requeues that event,
                    // ExecuteEnterConnected sets ConnectedAndReady but leaves ready at 0 because
                    // the queue is not empty, and the next pass moves the state to
                    // ErrorCommunication.
                    case EnumEvent.RunStop:
                        ExecuteLeaveConnected();
                        RunStopping(tPop);
                        ExecuteEnterConnected();
                        continue;
                }

                m_Tracer.DumpWithTime("AIAS1310: While current StateDevice:" + StateDevice.ToString() + "  received event: " + tPop.enumEvent.ToString());

                // Every other event is routed by the current state; each handler acts only on the
                // events it lists and traces anything else.
                switch (StateDevice)
                {
                    case StateDevice.WaitForFirmwareStandby:
                        ChangeStateWaitFirmwareStandbyBy(tPop);
                        continue;

                    case StateDevice.ErrorCommunication:
                        ChangeStateErrorCommunicationBy(tPop);
                        continue;

                    case StateDevice.Disconnected:
                        ChangeStateDisconnectedBy(tPop);
                        continue;

                    case StateDevice.Disconnecting:
                        ChangeStateDisconnectingBy(tPop);
                        continue;

                    case StateDevice.InjectRunning:
                        ChangeStateInjectingBy(tPop);
                        continue;

                    case StateDevice.Injected:
                        ChangeStateInjectedBy(tPop);
                        continue;

                    case StateDevice.Connecting:
                        ChangeStateConnectingBy(tPop);
                        continue;

                    case StateDevice.ConnectedAndReady:
                        ChangeStateConnectedBy(tPop);
                        continue;

                    case StateDevice.StopRunning:
                        ChangeStateStoppingBy(tPop);
                        continue;

                    case StateDevice.WashRunning:
                        ChangeStateWashingBy(tPop);
                        continue;

                    case StateDevice.RecalibrateRunning:
                        ChangeStateRecalibratingBy(tPop);
                        continue;

                    case StateDevice.ProcessingParameter:
                        ChangeStateProcessingParameterBy(tPop);
                        continue;
                  
                }
                // Reached only for a state with no case above, such as Undefined; the event is
                // discarded after this trace.
                m_Tracer.DumpWithTime("AIAS1310: --------- ERROR:!!!! yet undefined State Change !!!");
            }
        }

        /// <summary>
        /// Only Disconnect leaves this state. Any other event is traced and dropped.
        /// </summary>
        public void ChangeStateWaitFirmwareStandbyBy(Event eEvent)
        {
			if ((eEvent.enumEvent.HasValue) && (eEvent.enumEvent.Value==EnumEvent.Disconnect))
			{
                      // The state is set to Disconnecting before ExecuteDisconnect, so a later
                      // Disconnected event is matched by ChangeStateDisconnectingBy.
                      StateDevice = StateDevice.Disconnecting;
                      m_Device.ExecuteDisconnect();
            }
            else
            {
                m_Tracer.DumpWithTime("AIAS1310: ERROR: in ChangeStateWaitFirmwareStandbyBy() state change not expected.");
            }
        }

        /// <summary>
        /// While washing, only Disconnect is acted on; it sets Disconnecting and disconnects. Other
        /// events are traced and dropped.
        /// </summary>
        private void ChangeStateWashingBy(Event eEvent)
        {
            if ((eEvent.enumEvent.HasValue) && (eEvent.enumEvent.Value == EnumEvent.Disconnect))
			{    
                    StateDevice = StateDevice.Disconnecting;
                    m_Device.ExecuteDisconnect();
			}
            else
            {
                m_Tracer.DumpWithTime("AIAS1310: ERROR: state change not expected.");
            }
        }

        /// <summary>
        /// During a stop, only Disconnect changes anything; other events are traced.
        /// </summary>
        public void ChangeStateStoppingBy(Event eEvent)
        {
			if ((eEvent.enumEvent.HasValue) && (eEvent.enumEvent.Value == EnumEvent.Disconnect))
            {
                      StateDevice = StateDevice.Disconnecting;
                      m_Device.ExecuteDisconnect();
			}
            else
            {
                m_Tracer.DumpWithTime("AIAS1310: ERROR state change not expected.");
            }
        }

        /// <summary>
        /// The only way out of ErrorCommunication: Disconnect sets Disconnecting and then asks the
        /// device to disconnect.
        /// </summary>
        private void ChangeStateErrorCommunicationBy(Event eEvent)
        {
			if ((eEvent.enumEvent.HasValue) && (eEvent.enumEvent.Value == EnumEvent.Disconnect))
			{
                      StateDevice = StateDevice.Disconnecting;
                      m_Device.ExecuteDisconnect();
			}
            else
            {
                m_Tracer.DumpWithTime("AIAS1310: ERROR state change not expected.");
            }
        }

        /// <summary>
        /// Repeated Connect events are ignored while connecting. Connected completes the connection
        /// through ExecuteEnterConnected, which sets ConnectedAndReady and starts the poll, and
        /// Disconnect abandons it.
        /// </summary>
        private void ChangeStateConnectingBy(Event eEvent)
        {
            if ((eEvent.enumEvent.HasValue) && (eEvent.enumEvent.Value == EnumEvent.Connect))
            {
                // nothing to do
            }
            else if ((eEvent.enumEvent.HasValue) && (eEvent.enumEvent.Value == EnumEvent.Connected))
            {
                   ExecuteEnterConnected();
            }
            else if ((eEvent.enumEvent.HasValue) && (eEvent.enumEvent.Value == EnumEvent.Disconnect))
            {
                      StateDevice = StateDevice.Disconnecting;
                      m_Device.ExecuteDisconnect();
            }
            else
            {
                m_Tracer.DumpWithTime("AIAS1310: .... ERROR state change not expected.");
            }
        }

        /// <summary>
        /// Ready state. Each operation event leaves ConnectedAndReady (ready property 0, poll
        /// stopped), runs its operation synchronously and always returns through
        /// ExecuteEnterConnected, whatever the outcome. RunStop is listed here but is normally
        /// handled by the event switch in ThreadProcessEvent first.
        /// </summary>
        private void ChangeStateConnectedBy(Event eEvent)
        {
             if ((eEvent.enumEvent.HasValue) && ((eEvent.enumEvent.Value == EnumEvent.RunStop) || (eEvent.enumEvent.Value == EnumEvent.Connect) || (eEvent.enumEvent.Value == EnumEvent.Connected)))
             {
                // nothing to do
             }
                // commands specific for GC_ALS
                else if ((eEvent.enumEvent.HasValue) && (eEvent.enumEvent.Value == EnumEvent.RunRecalibrate))
                {     
                    ExecuteLeaveConnected();
                    RunRecalibrating(eEvent);
                    ExecuteEnterConnected();
                }
                else if ((eEvent.enumEvent.HasValue) && (eEvent.enumEvent.Value == EnumEvent.RunWash))
                {
                    ExecuteLeaveConnected();
                    RunWashing(eEvent);
                    ExecuteEnterConnected();
                }
                else if ((eEvent.enumEvent.HasValue) && (eEvent.enumEvent.Value == EnumEvent.RunInject))
                {
                    ExecuteLeaveConnected();
                    RunInjecting(eEvent);
                    ExecuteEnterConnected();
                }
                else if ((eEvent.enumEvent.HasValue) && (eEvent.enumEvent.Value == EnumEvent.Disconnect))
                {
                    // Disconnect leaves with the ready property at 0 and the poll stopped, and
                    // does not re-enter the connected state.
                    ExecuteLeaveConnected();
                    StateDevice = StateDevice.Disconnecting;
                    m_Device.ExecuteDisconnect();
                }
                else if ((eEvent.enumEvent.HasValue) && (eEvent.enumEvent.Value == EnumEvent.RunProcessParameter))
                {
                    ExecuteLeaveConnected();
                    RunProcessParameter(eEvent);
                    ExecuteEnterConnected();
                }
                else
                {
                    m_Tracer.DumpWithTime("AIAS1310: ERROR in ChangeStateConnectedBy()  state change not expected.");
                }
        }

        /// <summary>
        /// Disconnect is ignored because the device is already disconnected. Connect sets
        /// Connecting before ExecuteConnect, so a following Connected event is handled by
        /// ChangeStateConnectingBy.
        /// </summary>
        private void ChangeStateDisconnectedBy(Event eEvent)
        {
              if ((eEvent.enumEvent.HasValue) && (eEvent.enumEvent.Value == EnumEvent.Disconnect))
              {
                    // exit immediately.
              }
			  else if ((eEvent.enumEvent.HasValue) && (eEvent.enumEvent.Value == EnumEvent.Connect))
              {		  
                    StateDevice = StateDevice.Connecting;
                    m_Device.ExecuteConnect();
			  }			
				else 
				{
                    m_Tracer.DumpWithTime("AIAS1310: ERROR  in ChangeStateDisconnectedBy() state change not expected.");
                }
        }

        /// <summary>
        /// After the injected signal, only Disconnect is acted on.
        /// </summary>
        private void ChangeStateInjectedBy(Event eEvent)
        {
            if ((eEvent.enumEvent.HasValue) && (eEvent.enumEvent.Value == EnumEvent.Disconnect))
			{
                // user interrupt
                      StateDevice = StateDevice.Disconnecting;
                      m_Device.ExecuteDisconnect();
            }
            else
            {
                m_Tracer.DumpWithTime("AIAS1310: ERROR state change not expected.");
            }
        }

        /// <summary>
        /// During an injection, only Disconnect is acted on; it sets Disconnecting and disconnects.
        /// </summary>
        private void ChangeStateInjectingBy(Event eEvent)
        {
			if ((eEvent.enumEvent.HasValue) && (eEvent.enumEvent.Value == EnumEvent.Disconnect))
			{
                // user interrupt
                      StateDevice = StateDevice.Disconnecting;
                      m_Device.ExecuteDisconnect();
			}
            else
            {
                m_Tracer.DumpWithTime("AIAS1310: ERROR state change not expected.");
            }
        }

        /// <summary>
        /// While recalibrating, only Disconnect is acted on.
        /// </summary>
        private void ChangeStateRecalibratingBy(Event eEvent)
        {
            if ((eEvent.enumEvent.HasValue) && (eEvent.enumEvent.Value == EnumEvent.Disconnect))
			{
               StateDevice = StateDevice.Disconnecting;
               m_Device.ExecuteDisconnect();
			}
            else
			{
                m_Tracer.DumpWithTime("AIAS1310: ERROR state change not expected.");
            }
        }

        /// <summary>
        /// While a parameter command is processed, only Disconnect is acted on.
        /// </summary>
        private void ChangeStateProcessingParameterBy(Event eEvent)
        {
			if ((eEvent.enumEvent.HasValue) && (eEvent.enumEvent.Value == EnumEvent.Disconnect))
			{
               StateDevice = StateDevice.Disconnecting;
               m_Device.ExecuteDisconnect();
			}
            else
            {
                m_Tracer.DumpWithTime("AIAS1310: ERROR state change not expected.");
            }
        }

		/// <summary>
		/// While disconnecting, operation, connect and firmware events are swallowed without a
		/// trace, and only Disconnected completes the transition. Events missing from the list,
		/// such as Connected or ErrorCommunication-free others, are traced as unexpected.
		/// </summary>
		private void ChangeStateDisconnectingBy(Event eEvent)
        {
			 if ((eEvent.enumEvent.HasValue) && ((eEvent.enumEvent.Value == EnumEvent.RunWash) || (eEvent.enumEvent.Value == EnumEvent.RunInject) || (eEvent.enumEvent.Value == EnumEvent.RunStop) || (eEvent.enumEvent.Value == EnumEvent.RunRecalibrate) || (eEvent.enumEvent.Value == EnumEvent.Connect) || (eEvent.enumEvent.Value == EnumEvent.Disconnect) || (eEvent.enumEvent.Value ==  EnumEvent.ErrorFirmware) || (eEvent.enumEvent.Value==EnumEvent.FirmwareStandby) || (eEvent.enumEvent.Value== EnumEvent.RunWaitForFirmwareState) || (eEvent.enumEvent.Value== EnumEvent.RunProcessParameter)) )
			 {
                    // nothing to do
			}
            else if ((eEvent.enumEvent.HasValue) && (eEvent.enumEvent.Value == EnumEvent.Disconnected))
             {
                    StateDevice = StateDevice.Disconnected;
             }
            else
			{
                m_Tracer.DumpWithTime("AIAS1310: ERROR state change not expected.");
            }
        }

        /// <summary>
        /// Sends the stop command, then waits for firmware standby or an error. A fatal result
        /// clears both queues and requeues the error; a firmware error prints a message and
        /// re-enters connected here. The caller also calls ExecuteEnterConnected afterwards, so on
        /// the firmware-error paths it runs twice.
        /// </summary>
        private void RunStopping(Event eEvent)
        {
            m_Device.PrintAuditMessage(AuditLevel.Undefined, "Start RunStopping");
            Event status = ExecuteStop(eEvent);
            bool bUrgentInterrupt;
            // A result without an event value is treated as an argument error: it is traced and
            // audited, and the run ends without waiting for the firmware.
            if (!status.enumEvent.HasValue)
            {
                m_Tracer.DumpWithTime("AIAS1310: ERROR: RunStopping() argument error ");
                m_Device.PrintAuditMessage(AuditLevel.Undefined, "ERROR: RunStopping() argument error");
                return;
            }
            if (IsFatalError(status))
            {
                m_Device.PrintError(ErrorMessages.ERR_FAILED_COMMAND_STOP); 
                HandleFatalError(status);
                return;
            }

			if ((status.enumEvent.HasValue) && (status.enumEvent.Value==EnumEvent.ErrorFirmware))
			{
                m_Device.PrintError(ErrorMessages.ERR_FAILED_COMMAND_STOP); 
                ExecuteEnterConnected();
                return;
            }
            // Blocks this thread, polling status every 500 ms, until standby, a firmware error, a
            // fatal communication error or an urgent insert.
            status = ExecuteWaitForFirmwareStandbyOrError(out bUrgentInterrupt);
            if (IsFatalError(status))
            {
                m_Device.PrintError(ErrorMessages.ERR_FAILED_COMMAND_STOP); 
                HandleFatalError(status);
                return;
            }
			if ((status.enumEvent.HasValue) && (status.enumEvent.Value==EnumEvent.ErrorFirmware))
			{
                m_Device.PrintError(ErrorMessages.ERR_FAILED_COMMAND_STOP); 
                ExecuteEnterConnected();
            }
            else
            {
                // An urgent interrupt returns before the closing audit line, so the audit shows
                // 'Start RunStopping' without a matching 'Stop RunStopping'.
                if (bUrgentInterrupt)
                {
                    return;
                }
            }
            m_Device.PrintAuditMessage(AuditLevel.Undefined, "Stop RunStopping"); 
       }

        /// <summary>
        /// For pre- or post-inject wash parameters, takes cycles and vial from the event or, when
        /// they are null, from the symbol table's current values, and builds a Set command. Any
        /// other event must already carry a command. Unlike the other run methods, this one does
        /// not wait for the firmware afterwards.
        /// </summary>
        private void RunProcessParameter(Event eEvent)
        {
            if (eEvent.HasCommandParamsPrePostWash())
            {
                // Both stay 0 when the command id is neither PreInjectWash nor PostInjectWash, and
                // the generator then receives vial 0 and 0 cycles.
                ushort ucCycles = 0;
                byte ucVial = 0;
                CommandParamsPrePostWash commandParams = eEvent.GetCommandParamsPrePostWash();
                if (commandParams.m_commandId == CommandId.PreInjectWash)
                {
                    if (commandParams.m_cycles == null)
                    {
                        // Convert.ToUInt16 throws an OverflowException for a stored value outside
                        // 0..65535.
                        ucCycles = Convert.ToUInt16(m_Device.GetSymbolTable().PreInjectWashCycles.Property.Value);
                    }
                    else
                    {
                        ucCycles = (ushort)commandParams.m_cycles;
                    }
                    if (commandParams.m_vials == null)
                    {
                        // Convert.ToByte accepts only 0..255 and throws for anything else.
                        ucVial = Convert.ToByte(m_Device.GetSymbolTable().PreInjectWashVial.Property.Value);
                    }
                    else
                    {
                        ucVial = (byte)commandParams.m_vials;
                    }
                }
                if (commandParams.m_commandId == CommandId.PostInjectWash)
                {
                    if (commandParams.m_cycles == null)
                    {
                        ucCycles = Convert.ToUInt16(m_Device.GetSymbolTable().PostInjectWashCycles.Property.Value);
                    }
                    else
                    {
                        ucCycles = (ushort)commandParams.m_cycles;
                    }
                    if (commandParams.m_vials == null)
                    {
                        ucVial = Convert.ToByte(m_Device.GetSymbolTable().PostInjectWashVial.Property.Value);
                    }
                    else
                    {
                        ucVial = (byte)commandParams.m_vials;
                    }
                }
                // CallbackSetCommands is passed to the generated command, which is then attached
                // to the event with SetCommand.
                AIAS1310CommandGenerator generator = new AIAS1310CommandGenerator();
                object obj = generator.GenerateCommand(CommandType.Set, commandParams.m_commandId,
                                                       m_Device.CallbackSetCommands, ucVial, ucCycles);
                eEvent.SetCommand((Command)obj);
            }

            if (!eEvent.HasCommand())
            {
                m_Tracer.DumpWithTime("AIAS1310: ERROR: RunProcessParameter() argument error ");
                return;
            }

            // The state is set only after the argument check, so a rejected event leaves the state
            // unchanged.
            StateDevice = StateDevice.ProcessingParameter;
            Event status = m_Device.TaskSend(eEvent);
            if (status.enumEvent.HasValue)
            {
                if (IsFatalError(status))
                {
                    HandleFatalError(status);
                    return;
                }
                // Only ParameterProcessed gets a trace; other non-fatal results are ignored, and
                // the caller restores ConnectedAndReady.
                switch (status.enumEvent)
                {
                    case EnumEvent.ParameterProcessed:
                        m_Tracer.DumpWithTime("AIAS1310: EnumEvent.RunOnPropertyDone");
                        break;
                }
            }
        }

        /// <summary>
        /// Sends the inject command and waits for the firmware's injected signal, then records the
        /// Injected state and waits for standby again before the caller returns to
        /// ConnectedAndReady.
        /// </summary>
        private void RunInjecting(Event eEvent)
        {
            m_Device.PrintAuditMessage(AuditLevel.Undefined, "Start RunInjecting");
            StateDevice = StateDevice.InjectRunning;
            Event status = ExecuteInject(eEvent);
            bool bUrgentInterrupt;
            if (!status.enumEvent.HasValue)
            {
                m_Device.PrintAuditMessage(AuditLevel.Undefined, "ERROR: RunInjecting() argument error");
                m_Tracer.DumpWithTime("AIAS1310: ERROR: RunInjecting() argument error ");
                return;
            }
            if (IsFatalError(status))
            {
                m_Device.PrintError(ErrorMessages.ERR_FAILED_COMMAND_INJECT); 
                HandleFatalError(status);
                return;
            }
            
            m_Device.PrintAuditMessage(AuditLevel.Undefined, " RunInjecting  - ExecuteWaitForFimeareInjected"); 

            status = ExecuteWaitForFimeareInjected(out bUrgentInterrupt);
            // Injected path: ExecuteInjected notifies the device, then queued firmware status
            // events are removed, so statuses polled before the injection are not processed after
            // it.
            if ((status.enumEvent.HasValue) && (status.enumEvent.Value==EnumEvent.FirmwareSignalsInjected))
                {
                    m_Device.ExecuteInjected();
                    StateDevice = StateDevice.Injected;
                    m_StateMachineEventQueue.RemoveAllFwStatus();
                }
            else if ((status.enumEvent.HasValue) && (status.enumEvent.Value == EnumEvent.FirmwareStandby))
            {
                    // Standby arrived without an injected signal. If the device is in through-GC
                    // mode with the GC running and PGMRunning set, the injection is treated as
                    // done; otherwise an error is audited through the inject command's device, and
                    // the run ends without the standby wait.
                    if (m_Device.IsModeThroughGc() && m_Device.IsGcRunning() && m_Device.PGMRunning)
                    {
                        m_Device.ExecuteInjected();    // pretend that we have an Injected event available
                        StateDevice = StateDevice.Injected;
                        m_Device.PrintAuditMessage(AuditLevel.GroupSeparator,ErrorMessages.WARN_FIRMWARE_UNEXPECTED_FIRMWARE_STATE_STANDBY_DURING_INJECTING); 
                    }
                    else
                    {
                        m_Device.GetSymbolTable().InjectHandler.InjectCommand.Device.AuditMessage(AuditLevel.Checkpoint,ErrorMessages.ERR_FIRMWARE_UNEXPECTED_FIRMWARE_STATE_STANDBY_DURING_INJECTING); 
                        return;
                    }
            }
			else if (IsFatalError(status))
			{
               // A fatal result clears the queues and requeues the communication error, which the
               // event thread handles next.
               m_Device.PrintError(ErrorMessages.ERR_FAILED_COMMAND_INJECT);
               HandleFatalError(status);
                return;
            }
            else if ((status.enumEvent.HasValue) && (status.enumEvent.Value == EnumEvent.ErrorFirmware))
            {
                // The firmware error was reported when it was polled; the standby wait would poll
                // and report it again.
                return;
            }
            // An urgent interrupt during the injected wait returns an Event without a value. None
            // of the branches above match it, since IsFatalError is false for a missing value, so
            // it ends the run here.
            if (bUrgentInterrupt)
            {
                return;
            }
            m_Device.PrintAuditMessage(AuditLevel.Undefined, " RunInjecting  - ExecuteWaitForFirmwareStandbyOrError");
            // Second wait: the injection counts as finished only once the firmware is back in
            // standby or reports an error.
            status = ExecuteWaitForFirmwareStandbyOrError(out bUrgentInterrupt);
            // After a fatal error the closing audit line is still written; the urgent-interrupt
            // path returns without it.
            if (IsFatalError(status))
            {
                m_Device.PrintError(ErrorMessages.ERR_FAILED_COMMAND_INJECT);
                HandleFatalError(status);
            }
            else if (bUrgentInterrupt)
            {
                return;
            }
            m_Device.PrintAuditMessage(AuditLevel.Undefined, "Stop RunInjecting"); 
        }

        /// <summary>
        /// Same shape as RunStopping with the wash command: send, return on a missing or fatal
        /// result, print and re-enter connected on a firmware error, otherwise wait for standby. No
        /// closing audit line is written.
        /// </summary>
        private void RunWashing(Event eEvent)
        {
            m_Device.PrintAuditMessage(AuditLevel.Undefined, "Start RunWashing");
            Event status = ExecuteWash(eEvent);
            bool bUrgentInterrupt;
            if (!status.enumEvent.HasValue)
            {
                m_Device.PrintAuditMessage(AuditLevel.Undefined, " ERROR: RunWashing() argument error");
                m_Tracer.DumpWithTime("AIAS1310: ERROR: RunWashing() argument error ");
                return;
            }
            if (IsFatalError(status))
            {
                m_Device.PrintError(ErrorMessages.ERR_FAILED_COMMAND_WASH); 
                HandleFatalError(status);
                return;
            }
			if ((status.enumEvent.HasValue) && (status.enumEvent.Value==EnumEvent.ErrorFirmware))
			{
                m_Device.PrintError(ErrorMessages.ERR_FAILED_COMMAND_WASH); 
                ExecuteEnterConnected();
                return;
            }
            status = ExecuteWaitForFirmwareStandbyOrError(out bUrgentInterrupt);
            if (IsFatalError(status))
            {
                m_Device.PrintError(ErrorMessages.ERR_FAILED_COMMAND_WASH); 
                HandleFatalError(status);
                return;
            }
			if ((status.enumEvent.HasValue) && (status.enumEvent.Value==EnumEvent.ErrorFirmware))
			{
                m_Device.PrintError(ErrorMessages.ERR_FAILED_COMMAND_WASH); 
                ExecuteEnterConnected();
            }
            else
            {
                if (bUrgentInterrupt)
                {
                    return;
                }
            }
        }

        /// <summary>
        /// Mirrors RunWashing with the recalibrate command and its error text; the caller re-enters
        /// the connected state afterwards.
        /// </summary>
        private void RunRecalibrating(Event eEvent)
        {
            m_Device.PrintAuditMessage(AuditLevel.Undefined, "Start RunRecalibrating");
            Event status = ExecuteRecalibrate(eEvent);
            bool bUrgentInterrupt;
            if (!status.enumEvent.HasValue)
            {
                m_Device.PrintAuditMessage(AuditLevel.Undefined, "ERROR: RunRecalibrating() argument error");
                m_Tracer.DumpWithTime("AIAS1310: ERROR: RunRecalibrating() argument error ");
                return;
            }
            if (IsFatalError(status))
            {
                m_Device.PrintError(ErrorMessages.ERR_FAILED_COMMAND_RECALIBRATE); 
                HandleFatalError(status);
                return;
            }
			if ((status.enumEvent.HasValue)&& (status.enumEvent.Value==EnumEvent.ErrorFirmware))
			{
                m_Device.PrintError(ErrorMessages.ERR_FAILED_COMMAND_RECALIBRATE); 
                ExecuteEnterConnected();
                return;
            }
            status = ExecuteWaitForFirmwareStandbyOrError(out bUrgentInterrupt);
            if (IsFatalError(status))
            {
                m_Device.PrintError(ErrorMessages.ERR_FAILED_COMMAND_RECALIBRATE); 
                HandleFatalError(status);
                return;
            }
			if ((status.enumEvent.HasValue)&& (status.enumEvent.Value==EnumEvent.ErrorFirmware))
			{
                m_Device.PrintError(ErrorMessages.ERR_FAILED_COMMAND_RECALIBRATE); 
                ExecuteEnterConnected();
                return;
            }
            if (bUrgentInterrupt)
            {
                return;
            }
        }


        /// <summary>
        /// Same test as IsConnected: true for every state except Undefined, Disconnected and
        /// Disconnecting, busy states included, so a stop can be requested during a running
        /// operation.
        /// </summary>
        public bool IsSafeToStop()
        {
            if (StateDevice == StateDevice.Undefined || StateDevice == StateDevice.Disconnected || StateDevice == StateDevice.Disconnecting)
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Wash, recalibrate and inject are allowed only from ConnectedAndReady; running
        /// operations, error states and Connecting all return false.
        /// </summary>
        public bool IsSafeToWash()
        {
            if (StateDevice == StateDevice.ConnectedAndReady)
            {
                return true;
            }
            return false;
        }

        public bool IsSafeToRecalibrate()
        {
            if (StateDevice == StateDevice.ConnectedAndReady)
            {
                return true;
            }
            return false;
        }

        public bool IsSafeToInject()
        {
            if (StateDevice == StateDevice.ConnectedAndReady)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Allowed in every state except Disconnecting and Undefined, Disconnected included, where
        /// ChangeStateDisconnectedBy simply ignores the Disconnect.
        /// </summary>
        public bool IsSafeToDisconnect()
        {
            if (StateDevice == StateDevice.Disconnecting || StateDevice == StateDevice.Undefined)
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Busy statuses are those for which SetStateFirmware produces no event, plus
        /// SamplerInjected; standby, the four error statuses and any other value count as not busy.
        /// </summary>
        public bool IsFirmwareStateBusy()
        {
            switch (StatusFirmware)
            {
                case StatusFirmware.Undefined:
                case StatusFirmware.SamplerDoorOpen:
                case StatusFirmware.SamplerCalibrating:
                case StatusFirmware.SamplerWaitingGCReady:
                case StatusFirmware.SamplerPreparing:
                case StatusFirmware.SamplerInjected:
                    return true;
            }
            return false;
        }

        /// <summary>
        /// Sets the ready property to 0 and stops the periodic poll, so the timer poll does not run
        /// while an operation polls the firmware itself.
        /// </summary>
        public void ExecuteLeaveConnected()
        {
            m_Tracer.DumpWithTime("AIAS1310:  Ready.Update(0)");
            m_Device.UpdateReadyProperty(0);
            m_Device.StopFwPoll();
        }

        /// <summary>
        /// Order matters here. The poll is stopped and pending firmware status events are purged
        /// before the state becomes ConnectedAndReady, so statuses gathered during the operation
        /// are not handled in the ready state; the poll restarts only at the end.
        /// </summary>
        public void ExecuteEnterConnected()
        {
            m_Tracer.DumpWithTime("AIAS1310 : -----------------------------------------------------------------------");
            m_Tracer.DumpWithTime("AIAS1310: START: ExecuteEnterConnected ");
            m_Device.StopFwPoll();
            m_StateMachineEventQueue.RemoveAllFwStatus();
            StateDevice = StateDevice.ConnectedAndReady;
            m_IsErrorMessageWaitingGCReadyPrinted = false;
            // Ready is raised to 1 only when no event is waiting. For example, after
            // HandleFatalError has queued ErrorCommunication the count is 1 and ready stays 0,
            // since that event moves the state away at once.
            if (m_StateMachineEventQueue.Count <= 0)
            {
                m_Tracer.DumpWithTime("AIAS1310: Ready.Update(1)");
                m_Device.UpdateReadyProperty(1);
            }
            m_Device.StartFwPoll(TimerIntervalMs2000);
            m_Tracer.DumpWithTime("AIAS1310: END: ExecuteEnterConnected ");
            m_Tracer.DumpWithTime("AIAS1310 : -----------------------------------------------------------------------");
        }

        /// <summary>
        /// Stops the poll and sets the running state before sending, so the state reflects the
        /// command while TaskSend runs; the returned Event is the command's result.
        /// </summary>
        public Event ExecuteWash(Event oEvent)
        {
            m_Device.StopFwPoll();
            StateDevice = StateDevice.WashRunning;
            Event status = m_Device.TaskSend(oEvent);
            return status;
        }

        public Event ExecuteRecalibrate(Event oEvent)
        {
            m_Device.StopFwPoll();
            StateDevice = StateDevice.RecalibrateRunning;
            Event status = m_Device.TaskSend(oEvent);
            return status;
        }

        /// <summary>
        /// Like the other Execute methods, except that it also calls DelayTermination(true) before
        /// sending.
        /// </summary>
        public Event ExecuteInject(Event oEvent)
        {
            m_Tracer.DumpWithTime("AIAS1310: ExecuteInject: " + oEvent.enumEvent.ToString());

            StateDevice = StateDevice.InjectRunning;
            m_Device.StopFwPoll();
            m_Device.DelayTermination(true);
            Event status = m_Device.TaskSend(oEvent);
            return status;
        }

        public Event ExecuteStop(Event oEvent)
        {
            m_Device.StopFwPoll();
            StateDevice = StateDevice.StopRunning;
            Event status = m_Device.TaskSend(oEvent);
            return status;
        }

        /// <summary>
        /// Connection-time wait. It polls status through
        /// CallbackInterpretFirmwareStateDuringConnecting, sleeping 500 ms before each poll, and
        /// leaves on any result other than RunWaitForFirmwareState. It also gives up when the state
        /// has become Disconnected, which only another caller such as Stop can set during the loop.
        /// Standby or a firmware error sets the state back to Connecting, and the status is
        /// returned in every case.
        /// </summary>
        public Event ExecuteWaitForFirmwareStandbyOrErrorOrGCConnected(out bool bUrgentInterrupt)
        {
            Event status;
            bUrgentInterrupt = false;
            StateDevice = StateDevice.WaitForFirmwareStandby;
            while (true)
            {
                Thread.Sleep(MilliSecondsWaitForStandby);
                // bUrgentInterrupt is set only for an urgent insert; a Disconnected state also
                // returns an Event without a value but leaves the flag false.
                if (m_StateMachineEventQueue.UrgentInsert || m_StateDevice == StateDevice.Disconnected )
                {
                    if (m_StateMachineEventQueue.UrgentInsert)
                    {
                        bUrgentInterrupt = true;  // make it known that we are interrupted during wait for firmware standby.
                    }
                    m_Device.PrintAuditMessage(AuditLevel.Undefined,"ExecuteWaitForFirmwareStandbyOrErrorOrGCConnected()  --> interrupted by UrgentInsert");
                    m_Tracer.DumpWithTime("AIAS1310      ExecuteWaitForFirmwareStandbyOrErrorOrGCConnected() --> interrupted by UrgentInsert");
                    return new Event();
                }
                AIAS1310CommandGenerator generator = new AIAS1310CommandGenerator();
                object obj = generator.GenerateCommand(CommandType.Get, CommandId.Status, m_Device.CallbackInterpretFirmwareStateDuringConnecting);
                Event tEvent = new Event(EnumEvent.RunProcessParameter, (Command) obj);
                m_Tracer.DumpWithTime("AIAS1310 ExecuteWaitForFirmwareStandbyOrErrorOrGCConnected() StateDevice: " + StateDevice.ToString());
                status = m_Device.TaskSend(tEvent);
                if (status.enumEvent.HasValue)
                {
					// Polls that return no event value, such as one with an unrecognized status,
					// keep the loop going just like RunWaitForFirmwareState.
					if (status.enumEvent.Value!= EnumEvent.RunWaitForFirmwareState)
					{ 
						break;
					}
                }
            } 
            if (IsFatalError(status))
            {
                return status;
            }
            if ((status.enumEvent.HasValue) && ((status.enumEvent.Value == EnumEvent.FirmwareStandby) || (status.enumEvent.Value ==  EnumEvent.ErrorFirmware)))
            {
                StateDevice = StateDevice.Connecting;
                return status;
            }
            return status;
        }

		/// <summary>
		/// Leaves only on standby, a firmware error, a fatal communication error or an urgent
		/// insert. Any other status, FirmwareSignalsInjected included, keeps polling, so a firmware
		/// that never reaches one of these keeps the event thread in this loop.
		/// </summary>
		public Event ExecuteWaitForFirmwareStandbyOrError(out bool bUrgentInterrupt)
        {
            Event status;
            bUrgentInterrupt = false;
            StateDevice = StateDevice.WaitForFirmwareStandby;
            while (true)
            {
                Thread.Sleep(MilliSecondsWaitForStandby);
                if (m_StateMachineEventQueue.UrgentInsert)
                {
                    m_Device.PrintAuditMessage(AuditLevel.Undefined,"ExecuteWaitForFirmwareStandbyOrError()  --> interrupted by UrgentInsert");
                    m_Tracer.DumpWithTime("AIAS1310      ExecuteWaitForFirmwareStandbyOrError() --> interrupted by UrgentInsert");
                    bUrgentInterrupt = true;
                    return new Event();
                }
                AIAS1310CommandGenerator generator = new AIAS1310CommandGenerator();
                object obj = generator.GenerateCommand(CommandType.Get, CommandId.Status, m_Device.CallbackFirmwareStatus);
                Event tEvent = new Event(EnumEvent.RunProcessParameter, (Command) obj);
                m_Tracer.DumpWithTime("AIAS1310 ExecuteWaitForFirmwareStandbyOrError() StateDevice: " + StateDevice.ToString());
                status = m_Device.TaskSend(tEvent);
                if (status.enumEvent.HasValue)
                {
					if (status.enumEvent.Value!= EnumEvent.RunWaitForFirmwareState)
					{
                       if (IsFatalError(status))
                       {
                          return status;
                       }
                       if ((status.enumEvent.HasValue) && (status.enumEvent.Value == EnumEvent.FirmwareStandby))
                       {
                          break;
                       }
                       if ((status.enumEvent.HasValue) && (status.enumEvent.Value == EnumEvent.ErrorFirmware))
                       {
                          break;
                       }

					}
                }
            }
            return status;
        }

        /// <summary>
        /// Polls every 100 ms for the injected signal. It returns on FirmwareSignalsInjected, a
        /// firmware error, a fatal error, standby or an urgent insert. Standby leaves through break
        /// and is returned the same way, and RunInjecting treats it as an injection without a
        /// signal.
        /// </summary>
        public Event ExecuteWaitForFimeareInjected(out bool bUrgentInterrupt)
        {
            Event status;
            bUrgentInterrupt = false;
            StateDevice = StateDevice.InjectRunning;
            while (true)
            {
                Thread.Sleep(MilliSecondsWaitForInjected);
                if (m_StateMachineEventQueue.UrgentInsert)
                {
                    m_Tracer.DumpWithTime("AIAS1310      ExecuteWaitForFimeareInjected()  --> interrupted by UrgentInsert");
                    m_Device.PrintAuditMessage(AuditLevel.Undefined,"ExecuteWaitForFimeareInjected()  --> interrupted by UrgentInsert");
                    bUrgentInterrupt = true;
                    return new Event();
                }
                AIAS1310CommandGenerator generator = new AIAS1310CommandGenerator();
                object obj = generator.GenerateCommand(CommandType.Get, CommandId.Status, m_Device.CallbackFirmwareStatus);
                Event tEvent = new Event(EnumEvent.RunProcessParameter, (Command) obj);
                m_Tracer.DumpWithTime("AIAS1310: ExecuteWaitForFimeareInjected() StateDevice: " + StateDevice.ToString());
                status = m_Device.TaskSend(tEvent);
                if (status.enumEvent.HasValue)
                {
                    if (IsFatalError(status))
                    {
                        return status;
                    }
                    if ((status.enumEvent.HasValue) && (status.enumEvent.Value == EnumEvent.FirmwareSignalsInjected))
                    {
                        return status;
                    }
                    if ((status.enumEvent.HasValue) && (status.enumEvent.Value == EnumEvent.ErrorFirmware))
                    {
                        return status;
                    }
                    if ((status.enumEvent.HasValue) && (status.enumEvent.Value == EnumEvent.FirmwareStandby))
                    {
                        break;
                    }
                }
            }
            return status;
        }

        /// <summary>
        /// Stores the status and maps it to an event. Standby and injected become their events. The
        /// four error statuses also stop the poll, purge queued status events and let the device
        /// report the error before returning ErrorFirmware. Busy and unknown statuses return an
        /// Event without a value, which the wait loops treat as 'keep polling'.
        /// </summary>
        public Event SetStateFirmware(StatusFirmware eStateFirmware)
        {
            StatusFirmware = eStateFirmware;
            m_Tracer.DumpWithTime("AIAS1310: - Firmware status: " + Enum.GetName(typeof(StatusFirmware), eStateFirmware));

            switch (StatusFirmware)
            {
                case StatusFirmware.SamplerStandby:
                    return new Event(EnumEvent.FirmwareStandby);

                case StatusFirmware.Error_MissingSampleVial:
                case StatusFirmware.Error_MissingSolventVial:
                case StatusFirmware.Error_MissingWasteBottle:
                case StatusFirmware.Error_InitialSamplerPositionNotSet:
                    // The poll is stopped and queued statuses are purged before the error is
                    // reported, so no further status replies queue up behind it.
                    m_Device.StopFwPoll();
                    m_StateMachineEventQueue.RemoveAllFwStatus();
                    m_Device.ProcessFirmwareError(StatusFirmware);
                    
                    return new Event(EnumEvent.ErrorFirmware);

                case StatusFirmware.SamplerInjected:
                    return new Event(EnumEvent.FirmwareSignalsInjected);

                case StatusFirmware.Undefined:
                case StatusFirmware.SamplerDoorOpen:
                case StatusFirmware.SamplerCalibrating:
                case StatusFirmware.SamplerWaitingGCReady:
                case StatusFirmware.SamplerPreparing:
                    break;

                default:
                    m_Tracer.DumpWithTime("AIAS1310: ERROR state change not expected.");
                    break;
            }
            return new Event();
        }

        /// <summary>
        /// Connection-time mapping. Busy statuses, SamplerInjected and SamplerWaitingGCReady
        /// included, return RunWaitForFirmwareState so the wait loop keeps polling, while standby
        /// and the four errors end the wait. Unlike SetStateFirmware, a firmware error here neither
        /// stops the poll nor reports the error.
        /// </summary>
        public Event InterpretFirmwareStateDuringConnecting(StatusFirmware eStateFirmware)
        {
            StatusFirmware = eStateFirmware;
            m_Tracer.DumpWithTime("AIAS1310: - Firmware status: " + Enum.GetName(typeof(StatusFirmware), eStateFirmware));

            switch (StatusFirmware)
            {
                case StatusFirmware.SamplerWaitingGCReady:
                    // For example, ten polls in a row that see SamplerWaitingGCReady print the
                    // message once, until Start, Stop or ExecuteEnterConnected clears the flag.
                    if (!m_IsErrorMessageWaitingGCReadyPrinted)
                    {
                        m_IsErrorMessageWaitingGCReadyPrinted = true;
                        m_Device.PrintError("Connection established but the sampler is waiting for GC ready. You might want to leave this state by executing the sampler command 'StopInject'");
                    }
                    return new Event(EnumEvent.RunWaitForFirmwareState);

                case StatusFirmware.Undefined:
                case StatusFirmware.SamplerDoorOpen:
                case StatusFirmware.SamplerCalibrating:
                case StatusFirmware.SamplerPreparing:
                case StatusFirmware.SamplerInjected:
                    return new Event(EnumEvent.RunWaitForFirmwareState);

                case StatusFirmware.SamplerStandby:
                    return new Event(EnumEvent.FirmwareStandby);

                case StatusFirmware.Error_MissingSampleVial:
                case StatusFirmware.Error_MissingSolventVial:
                case StatusFirmware.Error_MissingWasteBottle:
                case StatusFirmware.Error_InitialSamplerPositionNotSet:
                    return new Event(EnumEvent.ErrorFirmware);

                default:
                    m_Tracer.DumpWithTime("AIAS1310: --------- ERROR state change not expected.");
                    return new Event();
            }
        }

        /// <summary>
        /// Clears the device's serial command queue and every pending event, then queues the fatal
        /// event alone, so the next event the thread takes is the communication error, which sets
        /// ErrorCommunication and disconnects.
        /// </summary>
        public void HandleFatalError(Event eEvent)
        {
            m_Device.m_QueueRS232Commands.Clear();
            m_StateMachineEventQueue.Clear();
            TriggerEvent(eEvent);
        }

        /// <summary>
        /// Only the two communication errors are fatal; a status without a value and ErrorFirmware
        /// are not.
        /// </summary>
        public bool IsFatalError(Event eEvent)
        {
            if (!eEvent.enumEvent.HasValue)
            {
                return false;
            }
            switch (eEvent.enumEvent.Value)
            {
                case EnumEvent.ErrorCommunication:
                case EnumEvent.ErrorEstablishCommunication:
                    return true;
            }
            return false;
        }
    }
}
