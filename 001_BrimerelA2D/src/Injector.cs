/*
 * Sets up inject handling for one of two acquisition channels and ties it to the A2D hardware's
 * start buttons and ready relays. Create reads the channel configuration to decide whether this
 * injector needs an inject handler and which channel contexts it answers. The handler sits on the
 * owner device, or for channel 2 on a separate device. During an automatic ready check the inject
 * command records an inject time in the per-injector preflight data, and TransferPreflightToRun
 * hands that data to the run. Button presses notify the handler, and run broadcasts drive the
 * relay, only when that data is marked in use and, for the hardware paths, after Connect.
 */
using System;
using Mivotor.Chromeleon.DDK;
using Mivotor.Chromeleon.Symbols;
using CmHelpers;
using Brimerel.A2D.Properties;

namespace Brimerel.A2D
{
    class Injector
    {
        /// <summary>
        /// The number is 1-based. Create and InjectorPfData index per-channel arrays with it minus
        /// one, and only 1 and 2 ever get a handler or a relay.
        /// </summary>
        public Injector(uint injectorNumber)
        {
            m_InjectorNumber = injectorNumber;
        }

        public void Create(IDDK ddk, IDevice owner, Configuration configuration, Screens screens)
        {
            m_Screens = screens;

            UnitConversion uc = new UnitConversion(); 
            bool ownInjectDevice = false;
            bool externalComponentInjectDevice = false;
            // Bit 1 stands for the channel 1 context and bit 2 for channel 2. The mask is rebuilt
            // on each Create and stays 0 when this injector needs no handler.
            m_AcceptStartSignalMask = 0;

            Configuration.ChannelConfiguration channel = configuration.Channels[m_InjectorNumber - 1];

            if (channel.AcquisitionMode == SharingModes.Instrument)
            {
                if (configuration.Channel1.RequiresInjectCommand)
                {
                    ownInjectDevice = true;
                    if (m_InjectorNumber == 1)
                        m_AcceptStartSignalMask |= 1;
                }

                // When both channels are on the same instrument, injector 1 holds one shared
                // handler that answers either channel context. For example, if only channel 2
                // needs an inject command, injector 1 gets mask 3 and injector 2 keeps 0.
                if (configuration.Channel2.AcquisitionMode == SharingModes.Instrument &&
                    configuration.Channel1.InstrumentId == configuration.Channel2.InstrumentId)
                {
                    if (configuration.Channel1.RequiresInjectCommand || configuration.Channel2.RequiresInjectCommand)
                    {
                        ownInjectDevice = true;
                        if (m_InjectorNumber == 1)
                            m_AcceptStartSignalMask |= 3;
                    }
                }

                // Channel 2 needs its own inject device when it requires an inject command but
                // channel 1 is not on the same instrument. Only injector 2 acts on this, with mask
                // 2.
                if (configuration.Channel2.RequiresInjectCommand && 
                    (configuration.Channel1.AcquisitionMode != SharingModes.Instrument ||
                    (configuration.Channel1.AcquisitionMode == SharingModes.Instrument && 
                    configuration.Channel1.InstrumentId != configuration.Channel2.InstrumentId)))
                {
                    externalComponentInjectDevice = true;
                    if (m_InjectorNumber == 2)
                        m_AcceptStartSignalMask |= 2;
                }

                // Position ranges over 1..9999 and volume starts at MinimumInjectionVolume in
                // microlitres. Nothing is created unless this injector answers at least one
                // channel.
                if (m_AcceptStartSignalMask != 0)
                {
                    ITypeInt posType = ddk.CreateInt(1, 9999);
                    ITypeDouble volumeType = ddk.CreateDouble(MinimumInjectionVolume, Single.MaxValue, 1);
                    volumeType.Unit = uc.PhysUnitName(UnitConversion.PhysUnitEnum.physUnitUlitres);

                    if (m_InjectorNumber == 1 && ownInjectDevice)
                    {
                        // Only the owner's broadcasts are subscribed here, so injector 1's ready
                        // relay follows the owner's run.
                        m_InjectHandler = CreateInjectHandler(owner, volumeType, posType);
                        owner.OnBroadcast += new BroadcastEventHandler(Device_OnBroadcast);
                    }
                    else
                    {
                        if (m_InjectorNumber == 2 && externalComponentInjectDevice)
                        {
                            // For an owner named A2D the separate device becomes A2D_Injector2. An
                            // instrument id of 0 creates it without an instrument; any other id
                            // places it on that instrument.
                            string instName = 
                                String.Format("{0}_Injector{1}", owner.Name, m_InjectorNumber);
                            IDevice device = channel.InstrumentId == 0 ?
                                ddk.CreateDevice(instName, String.Format(Resources.DescFormat_InjectDevice, m_InjectorNumber)) :
                                ddk.CreateDeviceOnInstrument(instName, String.Format(Resources.DescFormat_InjectDevice, m_InjectorNumber), channel.InstrumentId);
                            device.SetOwner(owner);
                            device.OnBroadcast += new BroadcastEventHandler(Device_OnBroadcast);
                            m_InjectHandler = CreateInjectHandler(device, volumeType, posType);
                        }
                    }
                }
            }
        }

        public void Connect(IA2DDevice a2D)
        {
            m_A2D = a2D;
        }

        public void Disconnect()
        {
            m_A2D = null;
        }

        /// <summary>
        /// A response is sent only when a handler exists and the transferred preflight data is in
        /// use, meaning a ready check recorded an inject time. The startChannelButtonPressed flag
        /// alone is enough. startButtonPressed counts only when the channel context shares a bit
        /// with the mask: context 2 matches mask 3 but not mask 1.
        /// </summary>
        public void CheckForInjectResponse(int channelNumberContext, bool startButtonPressed, bool startChannelButtonPressed)
        {
            if (m_InjectHandler != null)
            {
                if (m_TransferredPreflightData != null)
                {
                    if (m_TransferredPreflightData.IsInUse)
                    {
                        bool channelMatches =
                            (channelNumberContext & m_AcceptStartSignalMask) != 0;

                        if (startChannelButtonPressed || (channelMatches && startButtonPressed))
                        {
                            m_InjectHandler.NotifyInjectResponse();
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Seeds position with its minimum of 1 and volume with the minimum volume; later sets are
        /// echoed back by the handlers below. One OnCommandInject serves both preflight and
        /// execution and tells them apart by run context.
        /// </summary>
        private IInjectHandler CreateInjectHandler(IDevice device, ITypeDouble volumeType, ITypeInt positionType)
        {
            IInjectHandler injectHandler = device.CreateInjectHandler(volumeType, positionType);
            injectHandler.PositionProperty.Update(positionType.Minimum);
            injectHandler.PositionProperty.OnSetProperty += new SetPropertyEventHandler(PositionProperty_OnSetProperty);
            injectHandler.VolumeProperty.Update(volumeType.Minimum);
            injectHandler.VolumeProperty.OnSetProperty += new SetPropertyEventHandler(VolumeProperty_OnSetProperty);
            injectHandler.InjectCommand.OnCommand += new CommandEventHandler(OnCommandInject);
            injectHandler.InjectCommand.OnPreflightCommand += new CommandEventHandler(OnCommandInject);
            injectHandler.InjectCommand.AuditLevel = ~AuditLevel.Off;
            injectHandler.InjectCommand.ImmediateNotReady = true;

            return injectHandler;
        }

        /// <summary>
        /// Opens the ready relay (false) when run control starts or an inject is awaited, and
        /// closes it again at the end of run control. StartStatusMethod leaves it unchanged, and
        /// nothing happens before Connect.
        /// </summary>
        private void Device_OnBroadcast(BroadcastEventArgs args)
        {
            if (m_A2D != null)
            {
                switch (args.Broadcast)
                {
                    case Broadcast.StartStatusMethod:
                        break;

                    case Broadcast.StartRunControl:
                        SetReadyRelayState(false);
                        break;

                    case Broadcast.EndRunControl:
                        SetReadyRelayState(true);
                        break;

                    case Broadcast.WaitingForInject:
                        SetReadyRelayState(false);
                        break;
                }
            }
        }

        /// <summary>
        /// Only automatic ready checks validate; manual runs skip validation, and a null from
        /// InjectorPfData is ignored.
        /// </summary>
        public void OnPreflightEnd(PreflightEventArgs args)
        {
            if (args.RunContext.IsReadyCheck && !args.RunContext.IsManual)
            {
                InjectorPreflightCheckData ifPfData =
                    InjectorPfData(args.RunContext.CustomData);

                if (ifPfData != null)
                    ifPfData.ValidateMethod();    
            }
        }

        /// <summary>
        /// Takes this injector's entry from the run's custom data. It becomes null when the data is
        /// not a Device.PreflightCheckData, which turns off relay and button handling for that run.
        /// </summary>
        public void TransferPreflightToRun(PreflightEventArgs args)
        {
            m_TransferredPreflightData = InjectorPfData(args.RunContext.CustomData);
        }

        /// <summary>
        /// In execution the A2D buttons are checked at once. In an automatic ready check the
        /// retention time in minutes is stored, and that is what later makes the data IsInUse.
        /// </summary>
        private void OnCommandInject(CommandEventArgs args)
        {
            if (args.RunContext.IsExecution && m_A2D != null)
            {
                CheckForInjectResponse(m_Screens.CurrentChannelContext, m_A2D.StartChannel1ButtonPressed, m_A2D.StartChannel2ButtonPressed);
            }
            else if (args.RunContext.IsReadyCheck && !args.RunContext.IsManual)
            {
                InjectorPreflightCheckData ifPfData =
                    InjectorPfData(args.RunContext.CustomData);

                if (ifPfData != null)
                    ifPfData.InjectTime = args.RetentionTime.Minutes;
            }
        }

        /// <summary>
        /// Accepts only int events that carry a value, and writes the value back so the property
        /// shows the request. Other event types and null values are dropped.
        /// </summary>
        private void PositionProperty_OnSetProperty(SetPropertyEventArgs args)
        {
            SetIntPropertyEventArgs evintArgs = args as SetIntPropertyEventArgs;

            if (evintArgs != null)
            {
                if (evintArgs.NewValue.HasValue)
                {
                    m_InjectHandler.PositionProperty.Update(evintArgs.NewValue.Value);
                }
            }
        }

        /// <summary>
        /// Same echo as for position, for double volume events.
        /// </summary>
        private void VolumeProperty_OnSetProperty(SetPropertyEventArgs args)
        {
            SetDoublePropertyEventArgs evdblArgs = args as SetDoublePropertyEventArgs;

            if (evdblArgs != null)
            {
                if (evdblArgs.NewValue.HasValue)
                {
                    m_InjectHandler.VolumeProperty.Update(evdblArgs.NewValue.Value);
                }
            }
        }

        /// <summary>
        /// Relay 1 serves injector 1 and relay 2 serves injector 2; these are the same A2D relays
        /// that Relay objects 1 and 2 switch. Nothing changes unless the run's preflight data is in
        /// use.
        /// </summary>
        private void SetReadyRelayState(bool output)
        {
            if (m_InjectHandler != null && m_A2D != null)
            {
                if (m_TransferredPreflightData != null)
                {
                    if (m_TransferredPreflightData.IsInUse)
                    {
                        if (m_InjectorNumber == 1)
                            m_A2D.Relay1 = output;
                        else
                        {
                            if (m_InjectorNumber == 2)
                                m_A2D.Relay2 = output;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Returns null rather than throwing when customData is of another type.
        /// </summary>
        private InjectorPreflightCheckData InjectorPfData(Object customData)
        {
            InjectorPreflightCheckData retVal = null;
            Device.PreflightCheckData pfData = customData as Device.PreflightCheckData;

            if (pfData != null)
                retVal = pfData.InjectorData[m_InjectorNumber - 1];

            return retVal;
        }

        int m_AcceptStartSignalMask;
        IA2DDevice m_A2D;
        IInjectHandler m_InjectHandler;
        private const Double MinimumInjectionVolume = 1.0e-4;
        private readonly UInt32 m_InjectorNumber;
        private Screens m_Screens;
        private InjectorPreflightCheckData m_TransferredPreflightData;

        /// <summary>
        /// Per-injector state carried from a ready check into the run. IsInUse turns true once
        /// InjectTime is set, and the setter only stores values, so it never turns false again.
        /// </summary>
        internal class InjectorPreflightCheckData
        {
            internal InjectorPreflightCheckData(IDevice iDevice)
            {
                m_IDevice = iDevice;
            }

            internal void ValidateMethod()
            {
            }

            internal Double InjectTime
            {
                set
                {
                    m_TimeInject = value;
                }
            }

            internal Boolean IsInUse
            {
                get
                {
                    return (m_TimeInject != null);
                }
            }

            private readonly IDevice m_IDevice;
            private Double? m_TimeInject;
        }
    }
}
