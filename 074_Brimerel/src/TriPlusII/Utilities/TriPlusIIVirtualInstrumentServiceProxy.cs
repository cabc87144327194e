/*
 * Offers the instrument service's operations through one class that sends each call either to an
 * ITriPlusIIVirtualInstrument assigned to VirInstService or, when that field is null, to a
 * VirtualInstrumentServiceProxy helper that is handed the named-pipe channel factory. Every method
 * checks VirInstService at call time, so setting or clearing it switches all later calls between
 * the two paths. The factory is built when the object is constructed, whichever path is later
 * used. Nothing catches exceptions, so a failing target is never retried on the other path.
 * IsCommunicationException is the one method that answers without calling the in-process service.
 */
using System;
using System.Collections.Generic;
using System.ServiceModel;
using System.Net;
using Brimerel.GCMS.Xcalibur;
using Brimerel.TriPlusII.DataObjects;
using Brimerel.TriPlusII.Services;

namespace Brimerel.TriPlusII.Utilities
{
    public class TriPlusIIVirtualInstrumentServiceProxy
    {
        /// <summary>
        /// Public and settable; when it is non-null, it takes every call directly and the factory
        /// is not used.
        /// </summary>
        public ITriPlusIIVirtualInstrument VirInstService;

        /// <summary>
        /// Built for each proxy instance in a field initializer, for a localhost named-pipe address
        /// with a 300-second timeout; the two true flags are passed as they stand.
        /// </summary>
        public ChannelFactory<ITriPlusIIVirtualInstrument> m_ChannelFactory
            = ServiceUtility.CreateChannelFactory<ITriPlusIIVirtualInstrument>("net.pipe://localhost/Brimerel.Services.TriPlusII/ITriPlusIIVirtualInstrument", null, TimeSpan.FromSeconds(300), true, true);

        /// <summary>
        /// Receives the factory as its first argument on each call, followed by the caller's
        /// arguments in the same order.
        /// </summary>
        private VirtualInstrumentServiceProxy VirtualInstrumentServiceProxy = new VirtualInstrumentServiceProxy();

        /// <summary>
        /// Returns the in-process service's VirInstStatus2 when one is set, otherwise the helper's
        /// result.
        /// </summary>
        public VirInstStatus2 GetStatus2()
        {
            if( VirInstService != null )
            {
                return VirInstService.GetStatus2();
            }
            else
            {
                return this.VirtualInstrumentServiceProxy.GetStatus2( m_ChannelFactory );
            }
        }

        /// <summary>
        /// Routed the same way as GetStatus2 but yields a VirInstStatus.
        /// </summary>
        public VirInstStatus GetStatus()
        {
            if (VirInstService != null)
            {
                return VirInstService.GetStatus();
            }
            else
            {
                return this.VirtualInstrumentServiceProxy.GetStatus(m_ChannelFactory);
            }
        }

        /// <summary>
        /// The bool comes straight from the chosen target; this class keeps no connection state, so
        /// IsConnected asks the target again.
        /// </summary>
        public bool Connect()
        {
            if (VirInstService != null)
            {
                return VirInstService.Connect();
            }
            else
            {
                return this.VirtualInstrumentServiceProxy.Connect(m_ChannelFactory);
            }
        }

        /// <summary>
        /// Does not clear VirInstService or dispose the factory; only the target's bool is
        /// returned.
        /// </summary>
        public bool Disconnect()
        {
            if (VirInstService != null)
            {
                return VirInstService.Disconnect();
            }
            else
            {
                return this.VirtualInstrumentServiceProxy.Disconnect(m_ChannelFactory);
            }
        }

        /// <summary>
        /// No arguments are forwarded; the helper path receives only the factory.
        /// </summary>
        public bool Initialize()
        {
            if (VirInstService != null)
            {
                return VirInstService.Initialize();
            }
            else
            {
                return this.VirtualInstrumentServiceProxy.Initialize(m_ChannelFactory);
            }
        }

        /// <summary>
        /// newMode passes through unchanged on both paths, after the factory on the helper path.
        /// </summary>
        public bool ChangeOperatingMode(OperatingMode newMode)
        {
            if( VirInstService != null )
            {
                return VirInstService.ChangeOperatingMode( newMode );
            }
            else
            {
                return this.VirtualInstrumentServiceProxy.ChangeOperatingMode( m_ChannelFactory, newMode );
            }
        }

        /// <summary>
        /// Lock and Unlock forward independently; nothing here pairs them or tracks a locked state.
        /// </summary>
        public bool Lock()
        {
            if (VirInstService != null)
            {
                return VirInstService.Lock();
            }
            else
            {
                return this.VirtualInstrumentServiceProxy.Lock(m_ChannelFactory);
            }
        }

        /// <summary>
        /// Routed the same way as Lock.
        /// </summary>
        public bool Unlock()
        {
            if (VirInstService != null)
            {
                return VirInstService.Unlock();
            }
            else
            {
                return this.VirtualInstrumentServiceProxy.Unlock(m_ChannelFactory);
            }
        }

        /// <summary>
        /// The three arguments keep their order on both paths; the string result, null included, is
        /// returned as the target gives it.
        /// </summary>
        public string ValidateMethod(string methodFileName,
                                     string sequenceFileName,
                                     int sequenceRow)
        {
            if( VirInstService != null )
            {
                return VirInstService.ValidateMethod( methodFileName, sequenceFileName, sequenceRow );
            }
            else
            {
                return this.VirtualInstrumentServiceProxy.ValidateMethod( m_ChannelFactory, methodFileName, sequenceFileName, sequenceRow );
            }
        }

        /// <summary>
        /// All eight arguments are forwarded by value in declaration order; on the helper path they
        /// follow the factory.
        /// </summary>
        public bool PrepareForRun(string rawFileName,
                                  string methodFileName,
                                  string sequenceFileName,
                                  Int32 sampleRow,
                                  StartMode startMode,
                                  string vial,
                                  double injectionVolume,
                                  RunFlags flags)
        {
            if( VirInstService != null )
            {
                return VirInstService.PrepareForRun( rawFileName, methodFileName, sequenceFileName, sampleRow, startMode, vial, injectionVolume, flags );
            }
            else
            {
                return this.VirtualInstrumentServiceProxy.PrepareForRun( m_ChannelFactory, rawFileName, methodFileName, sequenceFileName, sampleRow, startMode, vial, injectionVolume, flags );
            }
        }

        /// <summary>
        /// sequenceInfo is declared ref but forwarded by value on both paths, so this method never
        /// reassigns the caller's variable.
        /// </summary>
        public bool PrepareForRun2( string rawFileName,
                                    string methodFileName,
                                    ref SequenceInfo sequenceInfo,
                                    Int32 sampleRow,
                                    StartMode startMode,
                                    string vial,
                                    double injectionVolume,
                                    RunFlags flags )
        {
            if( VirInstService != null )
            {
                return VirInstService.PrepareForRun2( rawFileName, methodFileName, sequenceInfo, sampleRow, startMode, vial, injectionVolume, flags );
            }
            else
            {
                return this.VirtualInstrumentServiceProxy.PrepareForRun2( m_ChannelFactory, rawFileName, methodFileName, sequenceInfo, sampleRow, startMode, vial, injectionVolume, flags );
            }
        }

        /// <summary>
        /// Only overlappedSamples goes by ref, so its updated value reaches the caller;
        /// sequenceInfo is forwarded by value, as in PrepareForRun2.
        /// </summary>
        public string PrepareForRun3( byte[] methodDatInfo,
                                      ref SequenceInfo sequenceInfo,
                                      Int32 sampleRow,
                                      string vial,
                                      double injectionVolume,
                                      bool resetSequence,
                                      ref Int32 overlappedSamples,
                                      bool doInject )
        {
            if( VirInstService != null )
            {
                return VirInstService.PrepareForRun3( methodDatInfo, sequenceInfo, sampleRow, vial, injectionVolume, resetSequence, ref overlappedSamples, doInject );
            }
            else
            {
                return this.VirtualInstrumentServiceProxy.PrepareForRun3( m_ChannelFactory, methodDatInfo, sequenceInfo, sampleRow, vial, injectionVolume, resetSequence, ref overlappedSamples, doInject );
            }
        }

        /// <summary>
        /// Takes no arguments, unlike StartRunWithVials and StartOfflineRun, which carry vial
        /// ranges or method data.
        /// </summary>
        public bool StartRun()
        {
            if (VirInstService != null)
            {
                return VirInstService.StartRun();
            }
            else
            {
                return this.VirtualInstrumentServiceProxy.StartRun(m_ChannelFactory);
            }
        }

        /// <summary>
        /// Returns the target's bool; there is no retry and no state change here.
        /// </summary>
        public bool StopRun()
        {
            if (VirInstService != null)
            {
                return VirInstService.StopRun();
            }
            else
            {
                return this.VirtualInstrumentServiceProxy.StopRun(m_ChannelFactory);
            }
        }

        /// <summary>
        /// instType is forwarded as given, and the answer is returned as is.
        /// </summary>
        public bool InstrumentHasStopped( InstrumentType instType )
        {
            if( VirInstService != null )
            {
                return VirInstService.InstrumentHasStopped( instType );
            }
            else
            {
                return this.VirtualInstrumentServiceProxy.InstrumentHasStopped( m_ChannelFactory, instType );
            }
        }

        /// <summary>
        /// The address, port and name are forwarded without any format check, so an empty or
        /// malformed address reaches the target.
        /// </summary>
        public bool CheckAvailability( string strAddress, Int32 port, string gcName )
        {
            if( VirInstService != null )
            {
                return VirInstService.CheckAvailability( strAddress, port, gcName );
            }
            else
            {
                return this.VirtualInstrumentServiceProxy.CheckAvailability( m_ChannelFactory, strAddress, port, gcName );
            }
        }

        /// <summary>
        /// Takes the same three arguments as CheckAvailability and routes them the same way.
        /// </summary>
        public bool IsSameModelConnected( string strAddress, Int32 port, string gcName )
        {
            if( VirInstService != null )
            {
                return VirInstService.IsSameModelConnected( strAddress, port, gcName );
            }
            else
            {
                return this.VirtualInstrumentServiceProxy.IsSameModelConnected( m_ChannelFactory, strAddress, port, gcName );
            }
        }

        /// <summary>
        /// Queried afresh on each call; no value is cached here.
        /// </summary>
        public bool IsConnected()
        {
            if (VirInstService != null)
            {
                return VirInstService.IsConnected();
            }
            else
            {
                return this.VirtualInstrumentServiceProxy.IsConnected(m_ChannelFactory);
            }
        }

        /// <summary>
        /// The in-process path has no channel, so this branch reports false without calling
        /// VirInstService; only the helper path is given the factory to answer with.
        /// </summary>
        public bool IsCommunicationException()
        {
            if (VirInstService != null)
            {
               return false;
            }
            else
            {
                return this.VirtualInstrumentServiceProxy.IsCommunicationException(m_ChannelFactory);
            }
        }

        /// <summary>
        /// Forwarded independently of IsConnected, with the same routing.
        /// </summary>
        public bool IsLogicalConnected()
        {
            if (VirInstService != null)
            {
                return VirInstService.IsLogicalConnected();
            }
            else
            {
                return this.VirtualInstrumentServiceProxy.IsLogicalConnected(m_ChannelFactory);
            }
        }

        /// <summary>
        /// lockError goes by ref on both paths, so the target's value reaches the caller along with
        /// the bool.
        /// </summary>
        public bool Inject( ref bool lockError )
        {
            if( VirInstService != null )
            {
                return VirInstService.Inject( ref lockError );
            }
            else
            {
                return this.VirtualInstrumentServiceProxy.Inject( m_ChannelFactory, ref lockError );
            }
        }

        /// <summary>
        /// The flag lives with the target, not in this class.
        /// </summary>
        public bool IsStatusMonitorConnected()
        {
            if (VirInstService != null)
            {
                return VirInstService.IsStatusMonitorConnected();
            }
            else
            {
                return this.VirtualInstrumentServiceProxy.IsStatusMonitorConnected(m_ChannelFactory);
            }
        }

        /// <summary>
        /// Void, so the caller gets no confirmation; IsStatusMonitorConnected can read the value
        /// back.
        /// </summary>
        public void SetStatusMonitorConnected(bool value)
        {
            if (VirInstService != null)
            {
                VirInstService.SetStatusMonitorConnected(value);
            }
            else
            {
                this.VirtualInstrumentServiceProxy.SetStatusMonitorConnected(m_ChannelFactory, value);
            }
        }

        /// <summary>
        /// Reads from whichever target is current at call time, so changing VirInstService between
        /// a set and a read queries different targets.
        /// </summary>
        public bool IsVirtualTerminalConnected()
        {
            if (VirInstService != null)
            {
                return VirInstService.IsVirtualTerminalConnected();
            }
            else
            {
                return this.VirtualInstrumentServiceProxy.IsVirtualTerminalConnected(m_ChannelFactory);
            }
        }

        /// <summary>
        /// Unlike SetStatusMonitorConnected, this setter returns the target's bool.
        /// </summary>
        public bool SetVirtualTerminalConnected(bool value)
        {
            if (VirInstService != null)
            {
                return VirInstService.SetVirtualTerminalConnected(value);
            }
            else
            {
                return this.VirtualInstrumentServiceProxy.SetVirtualTerminalConnected(m_ChannelFactory, value);
            }
        }

        /// <summary>
        /// LockOperation, UnlockOperation and CheckLockOperation route identically and keep no
        /// state in this class.
        /// </summary>
        public bool LockOperation()
        {
            if (VirInstService != null)
            {
                return VirInstService.LockOperation();
            }
            else
            {
                return this.VirtualInstrumentServiceProxy.LockOperation(m_ChannelFactory);
            }
        }

        /// <summary>
        /// Routed the same way as LockOperation.
        /// </summary>
        public bool UnlockOperation()
        {
            if (VirInstService != null)
            {
                return VirInstService.UnlockOperation();
            }
            else
            {
                return this.VirtualInstrumentServiceProxy.UnlockOperation(m_ChannelFactory);
            }
        }

        /// <summary>
        /// Returns the target's bool as is.
        /// </summary>
        public bool CheckLockOperation()
        {
            if (VirInstService != null)
            {
                return VirInstService.CheckLockOperation();
            }
            else
            {
                return this.VirtualInstrumentServiceProxy.CheckLockOperation(m_ChannelFactory);
            }
        }

        /// <summary>
        /// value and type are forwarded as given; duplicate adds are not filtered here.
        /// </summary>
        public void AddClientMonitor(string value, eMonitorType type)
        {
            if (VirInstService != null)
            {
                VirInstService.AddClientMonitor(value, type);
            }
            else
            {
                this.VirtualInstrumentServiceProxy.AddClientMonitor(m_ChannelFactory, value, type);
            }
        }

        /// <summary>
        /// Counterpart of AddClientMonitor, with the same argument order.
        /// </summary>
        public void RemoveClientMonitor(string value, eMonitorType type)
        {
            if (VirInstService != null)
            {
                VirInstService.RemoveClientMonitor(value, type);
            }
            else
            {
                this.VirtualInstrumentServiceProxy.RemoveClientMonitor(m_ChannelFactory, value, type);
            }
        }

        /// <summary>
        /// Void; a failure reaches the caller only as an exception from the target.
        /// </summary>
        public void SetClientAlive(string value)
        {
            if (VirInstService != null)
            {
                VirInstService.SetClientAlive(value);
            }
            else
            {
                this.VirtualInstrumentServiceProxy.SetClientAlive(m_ChannelFactory, value);
            }
        }

        /// <summary>
        /// On the in-process path the dictionary is passed as the same reference; null parameters
        /// or a null script are not checked here.
        /// </summary>
        public bool DownloadMethod(string methodName, IDictionary<string, DataValue> methodParameters, string methodScript)
        {
            if (VirInstService != null)
            {
                return VirInstService.DownloadMethod(methodName, methodParameters, methodScript);
            }
            else
            {
                return this.VirtualInstrumentServiceProxy.DownloadMethod(m_ChannelFactory, methodName, methodParameters, methodScript);
            }
        }

        /// <summary>
        /// Void; forwards the name and the script in that order.
        /// </summary>
        public void AddMethodScript(string methodName, string methodScript )
        {
            if( VirInstService != null )
            {
                VirInstService.AddMethodScript( methodName, methodScript );
            }
            else
            {
                this.VirtualInstrumentServiceProxy.AddMethodScript( m_ChannelFactory, methodName, methodScript );
            }
        }

        /// <summary>
        /// Takes the same three arguments as DownloadMethod; the string result is returned
        /// unchanged.
        /// </summary>
        public string ValidateMethod2(string methodName, IDictionary<string, DataValue> methodParameters, string methodScript)
        {
            if( VirInstService != null )
            {
                return VirInstService.ValidateMethod2( methodName, methodParameters, methodScript );
            }
            else
            {
                return this.VirtualInstrumentServiceProxy.ValidateMethod2( m_ChannelFactory, methodName, methodParameters, methodScript );
            }
        }

        /// <summary>
        /// Routed the same way as ValidateMethod2, to a separate target operation.
        /// </summary>
        public string ValidateMethodForRun(string methodName, IDictionary<string, DataValue> methodParameters, string methodScript)
        {
            if (VirInstService != null)
            {
                return VirInstService.ValidateMethodForRun(methodName, methodParameters, methodScript);
            }
            else
            {
                return this.VirtualInstrumentServiceProxy.ValidateMethodForRun(m_ChannelFactory, methodName, methodParameters, methodScript);
            }
        }

        /// <summary>
        /// Returns the target's string as is.
        /// </summary>
        public string GetModules()
        {
            if (VirInstService != null)
            {
                return VirInstService.GetModules();
            }
            else
            {
                return this.VirtualInstrumentServiceProxy.GetModules(m_ChannelFactory);
            }
        }

        /// <summary>
        /// The four ints are forwarded unchecked in the order OnOff, agitator, syringe, actuator,
        /// with no range check here.
        /// </summary>
        public bool SendOnOffCommand(int OnOff, int agitatorStatus, int syringStatus, int ActuatorStatus)
        {
            if (VirInstService != null)
            {
                return VirInstService.SendOnOffCommand(OnOff, agitatorStatus, syringStatus, ActuatorStatus);
            }
            else
            {
                return this.VirtualInstrumentServiceProxy.SendOnOffCommand(m_ChannelFactory, OnOff, agitatorStatus, syringStatus, ActuatorStatus);
            }
        }

        /// <summary>
        /// The byte-array form; the string form is GetModuleConfiguration2, and each calls its own
        /// target operation.
        /// </summary>
        public byte[] GetModuleConfiguration()
        {
            if (VirInstService != null)
            {
                return VirInstService.GetModuleConfiguration();
            }
            else
            {
                return this.VirtualInstrumentServiceProxy.GetModuleConfiguration(m_ChannelFactory);
            }
        }

        /// <summary>
        /// The array reference is forwarded as is; void.
        /// </summary>
        public void SetModuleConfiguration(byte[] value)
        {
            if (VirInstService != null)
            {
                VirInstService.SetModuleConfiguration(value);
            }
            else
            {
                this.VirtualInstrumentServiceProxy.SetModuleConfiguration(m_ChannelFactory, value);
            }
        }


        /// <summary>
        /// The string form of the module configuration.
        /// </summary>
        public string GetModuleConfiguration2()
        {
            if (VirInstService != null)
            {
                return VirInstService.GetModuleConfiguration2();
            }
            else
            {
                return this.VirtualInstrumentServiceProxy.GetModuleConfiguration2(m_ChannelFactory);
            }
        }

        /// <summary>
        /// Forwards the string to the string form of the setter.
        /// </summary>
        public void SetModuleConfiguration2(string value)
        {
            if (VirInstService != null)
            {
                VirInstService.SetModuleConfiguration2(value);
            }
            else
            {
                this.VirtualInstrumentServiceProxy.SetModuleConfiguration2(m_ChannelFactory, value);
            }
        }

        /// <summary>
        /// Has no matching setter in this class.
        /// </summary>
        public byte[] GetClientConfiguration()
        {
            if (VirInstService != null)
            {
                return VirInstService.GetClientConfiguration();
            }
            else
            {
                return this.VirtualInstrumentServiceProxy.GetClientConfiguration(m_ChannelFactory);
            }
        }

        /// <summary>
        /// Returns the target's byte array as is.
        /// </summary>
        public byte[] GetSyringeConfiguration()
        {
            if (VirInstService != null)
            {
                return VirInstService.GetSyringeConfiguration();
            }
            else
            {
                return this.VirtualInstrumentServiceProxy.GetSyringeConfiguration(m_ChannelFactory);
            }
        }

        /// <summary>
        /// userName follows value on both paths.
        /// </summary>
        public void SetSyringeConfiguration(byte[] value,string userName)
        {
            if (VirInstService != null)
            {
                VirInstService.SetSyringeConfiguration(value,userName);
            }
            else
            {
                this.VirtualInstrumentServiceProxy.SetSyringeConfiguration(m_ChannelFactory, value, userName);
            }
        }

        /// <summary>
        /// The enumerable is returned as received; this class does not enumerate it.
        /// </summary>
        public IEnumerable<string> GetMethodNames()
        {
            if (VirInstService != null)
            {
                return VirInstService.GetMethodNames();
            }
            else
            {
                return this.VirtualInstrumentServiceProxy.GetMethodNames(m_ChannelFactory);
            }
        }

        /// <summary>
        /// firstVial, lastVial and repetition are not range-checked here; firstVial 5 with lastVial
        /// 2 is still forwarded as given.
        /// </summary>
        public bool StartRunWithVials(int firstVial, int lastVial, int repetition)
        {
            if (VirInstService != null)
            {
                return VirInstService.StartRunWithVials(firstVial, lastVial, repetition);
            }
            else
            {
                return this.VirtualInstrumentServiceProxy.StartRunWithVials(m_ChannelFactory, firstVial, lastVial, repetition);
            }
        }

        /// <summary>
        /// Seven arguments are forwarded in order; the vials array and both dictionaries pass as
        /// references.
        /// </summary>
        public bool StartOfflineRun(string methodName, IDictionary<string, DataValue> methodParameters, IDictionary<string, DataValue> sampleParameters, string methodScript, string[] vials, bool isGetResult, int repetition)
        {
            if (VirInstService != null)
            {
                return VirInstService.StartOfflineRun(methodName, methodParameters, sampleParameters, methodScript, vials, isGetResult, repetition);
            }
            else
            {
                return this.VirtualInstrumentServiceProxy.StartOfflineRun(m_ChannelFactory, methodName, methodParameters, sampleParameters, methodScript, vials, isGetResult, repetition);
            }
        }

        /// <summary>
        /// errMsg and retrieveResults are both ref, so the target can replace either, and the
        /// caller reads them after the bool returns.
        /// </summary>
        public bool RunFinish(ref string errMsg, ref SampleResultInfo[] retrieveResults)
        {
            if (VirInstService != null)
            {
                return VirInstService.RunFinish(ref errMsg, ref retrieveResults);
            }
            else
            {
                return this.VirtualInstrumentServiceProxy.RunFinish(m_ChannelFactory, ref errMsg, ref retrieveResults);
            }
        }

        /// <summary>
        /// Returns the target's bool for the given vial.
        /// </summary>
        public bool StartReadBarcode(string vial)
        {
            if (VirInstService != null)
            {
                return VirInstService.StartReadBarcode(vial);
            }
            else
            {
                return this.VirtualInstrumentServiceProxy.StartReadBarcode(m_ChannelFactory, vial);
            }
        }

        /// <summary>
        /// barcode is ref and gets whatever the target assigns; GetBarcode2 does the same for an
        /// Int32 vial.
        /// </summary>
        public bool GetBarcode(string vial, ref SampleResultInfo barcode)
        {
            if (VirInstService != null)
            {
                return VirInstService.GetBarcode(vial, ref barcode);
            }
            else
            {
                return this.VirtualInstrumentServiceProxy.GetBarcode(m_ChannelFactory, vial, ref barcode);
            }
        }

        /// <summary>
        /// Takes an Int32 vial instead of a string; otherwise matches GetBarcode.
        /// </summary>
        public bool GetBarcode2(Int32 vial, ref SampleResultInfo barcode)
        {
            if (VirInstService != null)
            {
                return VirInstService.GetBarcode2(vial, ref barcode);
            }
            else
            {
                return this.VirtualInstrumentServiceProxy.GetBarcode2(m_ChannelFactory, vial, ref barcode);
            }
        }

        /// <summary>
        /// Returns the target's bool as is.
        /// </summary>
        public bool IsBarcodeAvailable()
        {
            if (VirInstService != null)
            {
                return VirInstService.IsBarcodeAvailable();
            }
            else
            {
                return this.VirtualInstrumentServiceProxy.IsBarcodeAvailable(m_ChannelFactory);
            }
        }

        /// <summary>
        /// Routed like IsBarcodeAvailable, to a separate target operation.
        /// </summary>
        public bool IsBarcodeDisable()
        {
            if (VirInstService != null)
            {
                return VirInstService.IsBarcodeDisable();
            }
            else
            {
                return this.VirtualInstrumentServiceProxy.IsBarcodeDisable(m_ChannelFactory);
            }
        }

        /// <summary>
        /// Returns the target's double without conversion.
        /// </summary>
        public double GetInjectionVolume()
        {
            if (VirInstService != null)
            {
                return VirInstService.GetInjectionVolume();
            }
            else
            {
                return this.VirtualInstrumentServiceProxy.GetInjectionVolume(m_ChannelFactory);
            }
        }

        /// <summary>
        /// The method name is forwarded as given.
        /// </summary>
        public bool IsOverlappedMethod(string methodName)
        {
            if (VirInstService != null)
            {
                return VirInstService.IsOverlappedMethod(methodName);
            }
            else
            {
                return this.VirtualInstrumentServiceProxy.IsOverlappedMethod(m_ChannelFactory, methodName);
            }
        }

        /// <summary>
        /// The method name and script are forwarded in that order.
        /// </summary>
        public bool IsHasSampleIndexParameter(string methodName, string methodScript)
        {
            if (VirInstService != null)
            {
                return VirInstService.IsHasSampleIndexParameter(methodName, methodScript);
            }
            else
            {
                return this.VirtualInstrumentServiceProxy.IsHasSampleIndexParameter(m_ChannelFactory, methodName, methodScript);
            }
        }

        /// <summary>
        /// Returns the target's bool as is.
        /// </summary>
        public bool IsRunningXcaliburSequence()
        {
            if (VirInstService != null)
            {
                return VirInstService.IsRunningXcaliburSequence();
            }
            else
            {
                return this.VirtualInstrumentServiceProxy.IsRunningXcaliburSequence(m_ChannelFactory);
            }
        }

        /// <summary>
        /// The configuration object is forwarded as given; void.
        /// </summary>
        public void SetConfiguration(TriPlusIIConfigurationData value)
        {
            if (VirInstService != null)
            {
                VirInstService.SetConfiguration(value);
            }
            else
            {
                this.VirtualInstrumentServiceProxy.SetConfiguration(m_ChannelFactory, value);
            }
        }
        
        /// <summary>
        /// Void; the flag is passed through unchanged.
        /// </summary>
        public void SetIsAutoConnect(bool value)
        {
            if (VirInstService != null)
            {
                VirInstService.SetIsAutoConnect(value);
            }
            else
            {
                this.VirtualInstrumentServiceProxy.SetIsAutoConnect(m_ChannelFactory, value);
            }
        }

        /// <summary>
        /// Returns the target's uint unchanged; this class gives its values no meaning.
        /// </summary>
        public uint ValidateVial(string strVial, string strTrayName, bool bAcquisition)
        {
            if (VirInstService != null)
            {
                return VirInstService.ValidateVial(strVial, strTrayName, bAcquisition);
            }
            else
            {
                return this.VirtualInstrumentServiceProxy.ValidateVial(m_ChannelFactory, strVial, strTrayName, bAcquisition);
            }
        }

        /// <summary>
        /// strNextVial is ref and receives the target's answer; the current vial and the tray name
        /// follow it.
        /// </summary>
        public uint GetNextVial(ref string strNextVial, string strCurrentVial, string strTrayName)
        {
            if (VirInstService != null)
            {
                return VirInstService.GetNextVial(ref strNextVial, strCurrentVial, strTrayName);
            }
            else
            {
                return this.VirtualInstrumentServiceProxy.GetNextVial(m_ChannelFactory, ref strNextVial, strCurrentVial, strTrayName);
            }
        }

        /// <summary>
        /// cycleName and methodDescription are ref outputs that come back beside the returned
        /// dictionary.
        /// </summary>
        public IDictionary<string, TriPlusIIParameterDefinition> ReadMethodScript(string methodName, string fileName, ref string cycleName, ref string methodDescription)
        {
            if (VirInstService != null)
            {
                return VirInstService.ReadMethodScript(methodName, fileName, ref cycleName, ref methodDescription);
            }
            else
            {
                return this.VirtualInstrumentServiceProxy.ReadMethodScript(m_ChannelFactory, methodName, fileName, ref cycleName, ref methodDescription);
            }
        }

        /// <summary>
        /// Has the same ref outputs as ReadMethodScript but returns a byte array.
        /// </summary>
        public byte[] ReadMethodEditorData(string methodName, string fileName, ref string cycleName, ref string methodDescription)
        {
            if (VirInstService != null)
            {
                return VirInstService.ReadMethodEditorData(methodName, fileName, ref cycleName, ref methodDescription);
            }
            else
            {
                return this.VirtualInstrumentServiceProxy.ReadMethodEditorData(m_ChannelFactory, methodName, fileName, ref cycleName, ref methodDescription);
            }
        }

        /// <summary>
        /// On the in-process path the list reference is forwarded without a copy.
        /// </summary>
        public string GetRouterServiceAddress(List<IPAddress> ipAddressList)
        {
            if (VirInstService != null)
            {
                return VirInstService.GetRouterServiceAddress(ipAddressList);
            }
            else
            {
                return this.VirtualInstrumentServiceProxy.GetRouterServiceAddress(m_ChannelFactory, ipAddressList);
            }
        }

        /// <summary>
        /// Returns the target's status object as is.
        /// </summary>
        public TriPlusIIStatusData GetInstStatus()
        {
            if (VirInstService != null)
            {
                return VirInstService.GetInstStatus();
            }
            else
            {
                return this.VirtualInstrumentServiceProxy.GetInstStatus(m_ChannelFactory);
            }
        }
        
        /// <summary>
        /// min and max are ref, so the caller's values change only if the target assigns them.
        /// </summary>
        public void GetMinMaxVial(ref int min, ref int max)
        {
            if( VirInstService != null )
            {
                VirInstService.GetMinMaxVial(ref min, ref max );
            }
            else
            {
                this.VirtualInstrumentServiceProxy.GetMinMaxVial( m_ChannelFactory, ref min, ref max );
            }
        }

        /// <summary>
        /// vialList is ref, so the target can either fill the caller's list or assign a new one.
        /// </summary>
        public void GetVialStrings( int firstVial, int lastVial, ref List<string> vialList )
        {
            if( VirInstService != null )
            {
                VirInstService.GetVialStrings( firstVial, lastVial, ref vialList );
            }
            else
            {
                this.VirtualInstrumentServiceProxy.GetVialStrings( m_ChannelFactory, firstVial, lastVial, ref vialList );
            }
        }
    }
}
