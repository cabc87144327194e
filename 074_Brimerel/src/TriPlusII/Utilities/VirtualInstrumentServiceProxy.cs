namespace Brimerel.TriPlusII.Utilities
{
    using System;
    using System.Collections.Generic;
    using System.Net;
    using System.ServiceModel;
    using Brimerel.GCMS.Xcalibur;
    using Brimerel.TriPlusII.DataObjects;
    using Brimerel.TriPlusII.Services;

    /// <summary>
    /// VirtualInstrumentServiceProxy will manage all service communication between GcConnector to GcSite.
    /// </summary>
    public class VirtualInstrumentServiceProxy
    {
        #region Data Member

        /// <summary>
        /// Every call below passes this to ServiceProxyUtility as the limit for one remote call.
        /// The three-argument TimeSpan constructor takes hours, minutes and seconds, so 0, 0, 300
        /// is 300 seconds, or five minutes. A call to a service that has stopped can therefore
        /// block its caller for up to five minutes before the default value is returned.
        /// </summary>
        private TimeSpan m_TimeOut = new TimeSpan(0, 0, 300);
        /// <summary>
        /// This one helper instance is shared by every method of this proxy. Each method hands it a
        /// lambda that writes into a local variable. The local keeps its preset default unless the
        /// lambda actually runs and assigns it, so the preset value is what the caller gets back
        /// when the call fails.
        /// </summary>
        private ServiceProxyUtility ServiceProxyUtility = new ServiceProxyUtility();
        /// <summary>
        /// What the validation calls return when the service cannot be reached or the call fails.
        /// </summary>
        private const string ValidationNotCompleted = "Method validation could not be completed.";

        #endregion

        #region Method

        /// <summary>
        /// Get the instrument status
        /// </summary>
        /// <param name="channelFactory">Channel Factory</param>
        /// <returns>Instrument Status</returns>
        public VirInstStatus GetStatus(ChannelFactory<ITriPlusIIVirtualInstrument> channelFactory)
        {
            // ServerFailed is the value when no factory is given, and it stays the value when the
            // remote call does not complete. Callers therefore cannot tell "no channel factory"
            // apart from "server failed".
            var retValue = VirInstStatus.ServerFailed;
            // Every public method begins with this null check and returns its preset default
            // without trying the service. Callers must treat false, empty, null or the preset enum
            // value as "no answer" and not as an answer from the instrument.
            if (channelFactory == null)
            {
                return retValue;
            }

            // The lambda assigns retValue only when GetStatus returns. If the call throws or times
            // out inside the helper, the earlier default is returned unchanged.
            this.ServiceProxyUtility.UseChannelFactory(
                channelFactory,
                this.m_TimeOut,
                virInst => retValue = virInst.GetStatus());

            return retValue;
        }

        /// <summary>
        /// Get the instrument status
        /// </summary>
        /// <param name="channelFactory">Channel Factory</param>
        /// <returns>Instrument Status</returns>
        public VirInstStatus2 GetStatus2(ChannelFactory<ITriPlusIIVirtualInstrument> channelFactory)
        {
            // Unlike GetStatus, the default here is NotConnected. Both a missing factory and a
            // failed call report the instrument as not connected.
            var retValue = VirInstStatus2.NotConnected;
            if (channelFactory == null)
            {
                return retValue;
            }

            this.ServiceProxyUtility.UseChannelFactory(
                channelFactory,
                this.m_TimeOut,
                virInst => retValue = virInst.GetStatus2());

            return retValue;
        }

        /// <summary>
        /// Connect to instrument
        /// </summary>
        /// <param name="channelFactory">Channel Factory</param>
        /// <returns>True or False</returns>
        public bool Connect(ChannelFactory<ITriPlusIIVirtualInstrument> channelFactory)
        {
            // A false result here can mean the service refused, the call failed, or no factory was
            // given. This method does not tell these cases apart.
            var retValue = false;
            if (channelFactory == null)
            {
                return retValue;
            }

            this.ServiceProxyUtility.UseChannelFactory(
                channelFactory,
                this.m_TimeOut,
                virInst => retValue = virInst.Connect());

            return retValue;
        }

        /// <summary>
        /// Disconnect the instrument
        /// </summary>
        /// <param name="channelFactory">Channel Factory</param>
        /// <returns>True or False</returns>
        public bool Disconnect(ChannelFactory<ITriPlusIIVirtualInstrument> channelFactory)
        {
            var retValue = false;
            if (channelFactory == null)
            {
                return retValue;
            }

            this.ServiceProxyUtility.UseChannelFactory(
                channelFactory,
                this.m_TimeOut,
                virInst => retValue = virInst.Disconnect());

            return retValue;
        }

        /// <summary>
        /// Initialize the instrument
        /// </summary>
        /// <param name="channelFactory">Channel Factory</param>
        /// <returns>True or False</returns>
        public bool Initialize(ChannelFactory<ITriPlusIIVirtualInstrument> channelFactory)
        {
            var retValue = false;
            if (channelFactory == null)
            {
                return retValue;
            }
            this.ServiceProxyUtility.UseChannelFactory(
                channelFactory,
                this.m_TimeOut,
                virInst => retValue = virInst.Initialize());

            return retValue;
        }

        /// <summary>
        /// Change the instrument operating mode
        /// </summary>
        /// <param name="channelFactory">Channel Factory</param>
        /// <param name="newMode">New operating mode</param>
        /// <returns>True or False</returns>
        public bool ChangeOperatingMode(ChannelFactory<ITriPlusIIVirtualInstrument> channelFactory, OperatingMode newMode)
        {
            var retValue = false;
            if (channelFactory == null)
            {
                return retValue;
            }

            this.ServiceProxyUtility.UseChannelFactory(
                channelFactory,
                this.m_TimeOut,
                virInst => retValue = virInst.ChangeOperatingMode(newMode));

            return retValue;
        }

        /// <summary>
        /// Lock the instrument
        /// </summary>
        /// <param name="channelFactory">Channel Factory</param>
        /// <returns>True or False</returns>
        public bool Lock(ChannelFactory<ITriPlusIIVirtualInstrument> channelFactory)
        {
            var retValue = false;
            if (channelFactory == null)
            {
                return retValue;
            }

            this.ServiceProxyUtility.UseChannelFactory(
                channelFactory,
                this.m_TimeOut,
                virInst => retValue = virInst.Lock());

            return retValue;
        }

        /// <summary>
        /// Unlock the instrument
        /// </summary>
        /// <param name="channelFactory">Channel Factory</param>
        /// <returns>True or False</returns>
        public bool Unlock(ChannelFactory<ITriPlusIIVirtualInstrument> channelFactory)
        {
            var retValue = false;

            if (channelFactory == null)
            {
                return retValue;
            }

            this.ServiceProxyUtility.UseChannelFactory(
                channelFactory,
                this.m_TimeOut,
                virInst => retValue = virInst.Unlock());

            return retValue;
        }

        /// <summary>
        /// Validate the method
        /// </summary>
        /// <param name="channelFactory">Channel Factory</param>
        /// <param name="methodFileName">Method File Name</param>
        /// <param name="sequenceFileName">Sequence File Name</param>
        /// <param name="sequenceRow">Sequence Row</param>
        /// <returns>If succeeded, return empty string.else return the error message</returns>
        public string ValidateMethod(ChannelFactory<ITriPlusIIVirtualInstrument> channelFactory, string methodFileName, string sequenceFileName, int sequenceRow)
        {
            // An empty string is the success value of ValidateMethod. It is also returned when
            // there is no factory, so a missing channel looks like a method that passed
            // validation.
            var retValue = string.Empty;
            if (channelFactory == null)
            {
                return retValue;
            }

            retValue = ValidationNotCompleted;
            this.ServiceProxyUtility.UseChannelFactory(
                channelFactory,
                this.m_TimeOut,
                virInst => retValue = virInst.ValidateMethod(methodFileName, sequenceFileName, sequenceRow));

            return retValue;
        }

        /// <summary>
        /// Prepare for running
        /// </summary>
        /// <param name="channelFactory">Channel Factory</param>
        /// <param name="rawFileName">Raw File Name</param>
        /// <param name="methodFileName">Method File Name</param>
        /// <param name="sequenceFileName">Sequence File Name</param>
        /// <param name="sampleRow">Sample Row</param>
        /// <param name="startMode"> Start Mode </param>
        /// <param name="vial">Vial</param>
        /// <param name="injectionVolume">Injection Volume</param>
        /// <param name="flags"> Flags on how to run the sample.</param>
        /// <returns>True or False</returns>
        public bool PrepareForRun(ChannelFactory<ITriPlusIIVirtualInstrument> channelFactory, string rawFileName, string methodFileName, string sequenceFileName, int sampleRow, StartMode startMode, string vial, double injectionVolume, RunFlags flags)
        {
            var retValue = false;
            if (channelFactory == null)
            {
                return retValue;
            }

            this.ServiceProxyUtility.UseChannelFactory(
                channelFactory,
                this.m_TimeOut,
                virInst => retValue = virInst.PrepareForRun(rawFileName, methodFileName, sequenceFileName, sampleRow, startMode, vial, injectionVolume, flags));

            return retValue;
        }

        /// <summary>
        /// Prepare for running
        /// </summary>
        /// <param name="channelFactory">Channel Factory</param>
        /// <param name="rawFileName">Raw File Name</param>
        /// <param name="methodFileName">Method File Name</param>
        /// <param name="sequenceInfo">Sequence Info</param>
        /// <param name="sampleRow">Sample Row</param>
        /// <param name="startMode"> Start Mode </param>
        /// <param name="vial">Vial</param>
        /// <param name="injectionVolume">Injection Volume</param>
        /// <param name="flags"> Flags on how to run the sample.</param>
        /// <returns>True or False</returns>
        public bool PrepareForRun2(ChannelFactory<ITriPlusIIVirtualInstrument> channelFactory, string rawFileName, string methodFileName, SequenceInfo sequenceInfo, int sampleRow, StartMode startMode, string vial, double injectionVolume, RunFlags flags)
        {
            var retValue = false;
            if (channelFactory == null)
            {
                return retValue;
            }

            this.ServiceProxyUtility.UseChannelFactory(
                channelFactory,
                this.m_TimeOut,
                virInst => retValue = virInst.PrepareForRun2(rawFileName, methodFileName, sequenceInfo, sampleRow, startMode, vial, injectionVolume, flags));

            return retValue;
        }

        /// <summary>
        /// Prepare for running
        /// </summary>
        /// <param name="channelFactory">Channel Factory</param>
        /// <param name="methodDataInfo">Method Data Info</param>
        /// <param name="sequenceInfo">Sequence Info</param>
        /// <param name="sampleRow">Sample Row</param>
        /// <param name="vial">Vial</param>
        /// <param name="injectionVolume">Injection Volume</param>
        /// <param name="resetSequence">Indicates whether reset sequence</param>
        /// <param name="overlappedSamples">Overlapped Samples</param>
        /// <param name="doInject">do Inject</param>
        /// <returns>Return the New Temp File Name</returns>
        public string PrepareForRun3(ChannelFactory<ITriPlusIIVirtualInstrument> channelFactory, byte[] methodDataInfo, SequenceInfo sequenceInfo, int sampleRow, string vial, double injectionVolume, bool resetSequence, ref int overlappedSamples, bool doInject)
        {
            // An empty string is also what a failed or skipped call returns. A caller should not
            // use the result as a file name without checking it first.
            var retValue = string.Empty;
            if (channelFactory == null)
            {
                // When this early return is taken, overlappedSamples is left as the caller passed
                // it, because the copy-out further down never runs.
                return retValue;
            }

            // A lambda cannot capture a ref parameter in C#, so the value goes through this local.
            // It starts at 1, so a call that fails after the factory check reports one overlapped
            // sample, not the caller's original value.
            var samples = 1;

            this.ServiceProxyUtility.UseChannelFactory(
                channelFactory,
                this.m_TimeOut,
                virInst => retValue = virInst.PrepareForRun3(methodDataInfo, sequenceInfo, sampleRow, vial, injectionVolume, resetSequence, ref samples, doInject));

            // This line runs whether or not the remote call succeeded. After a failed call,
            // overlappedSamples is set to 1.
            overlappedSamples = samples;
            return retValue;
        }

        /// <summary>
        /// Start Run
        /// </summary>
        /// <param name="channelFactory">Channel Factory</param>
        /// <returns>True or False</returns>
        public bool StartRun(ChannelFactory<ITriPlusIIVirtualInstrument> channelFactory)
        {
            var retValue = false;
            if (channelFactory == null)
            {
                return retValue;
            }

            this.ServiceProxyUtility.UseChannelFactory(
                channelFactory,
                this.m_TimeOut,
                virInst => retValue = virInst.StartRun());

            return retValue;
        }

        /// <summary>
        /// Stop the run
        /// </summary>
        /// <param name="channelFactory">Channel Factory</param>
        /// <returns>True or False</returns>
        public bool StopRun(ChannelFactory<ITriPlusIIVirtualInstrument> channelFactory)
        {
            var retValue = false;
            if (channelFactory == null)
            {
                return retValue;
            }

            this.ServiceProxyUtility.UseChannelFactory(
                channelFactory,
                this.m_TimeOut,
                virInst => retValue = virInst.StopRun());

            return retValue;
        }

        /// <summary>
        /// Monitor if the instrument has stopped.
        /// </summary>
        /// <param name="channelFactory">Channel Factory</param>
        /// <param name="instType">Instrument Type</param>
        /// <returns>True or False</returns>
        public bool InstrumentHasStopped(ChannelFactory<ITriPlusIIVirtualInstrument> channelFactory, InstrumentType instType)
        {
            var retValue = false;
            if (channelFactory == null)
            {
                return retValue;
            }

            this.ServiceProxyUtility.UseChannelFactory(
                channelFactory,
                this.m_TimeOut,
                virInst => retValue = virInst.InstrumentHasStopped(instType));

            return retValue;
        }

        /// <summary>
        /// Check the available to connect
        /// </summary>
        /// <param name="channelFactory"> Channel Factory </param>
        /// <param name="strAddress">
        /// The str Address.
        /// </param>
        /// <param name="port">
        /// The port.
        /// </param>
        /// <param name="gcName">
        /// GC Name.
        /// </param>
        /// <returns>
        /// True or False
        /// </returns>
        public bool CheckAvailability(ChannelFactory<ITriPlusIIVirtualInstrument> channelFactory, string strAddress, int port, string gcName)
        {
            var retValue = false;
            if (channelFactory == null)
            {
                return retValue;
            }

            this.ServiceProxyUtility.UseChannelFactory(
                channelFactory,
                this.m_TimeOut,
                virInst => retValue = virInst.CheckAvailability(strAddress, port, gcName));

            return retValue;
        }

        /// <summary>
        /// Check if instrument has same model with currently connected one and same serial number
        /// </summary>
        /// <param name="channelFactory"> Channel Factory </param>
        /// <param name="strAddress">
        /// The str Address.
        /// </param>
        /// <param name="port">
        /// The port.
        /// </param>
        /// <param name="gcName">
        /// GC Name.
        /// </param>
        /// <returns>
        /// True or False
        /// </returns>
        public bool IsSameModelConnected(ChannelFactory<ITriPlusIIVirtualInstrument> channelFactory, string strAddress, int port, string gcName)
        {
            var retValue = false;
            if (channelFactory == null)
            {
                return retValue;
            }

            this.ServiceProxyUtility.UseChannelFactory(
                channelFactory,
                this.m_TimeOut,
                virInst => retValue = virInst.IsSameModelConnected(strAddress, port, gcName));

            return retValue;
        }

        /// <summary>
        /// Get if instrument is connected.
        /// </summary>
        /// <param name="channelFactory"> Channel Factory </param>
        /// <returns>
        /// Return if it is connected.
        /// </returns>
        public bool IsConnected(ChannelFactory<ITriPlusIIVirtualInstrument> channelFactory)
        {
            var retValue = false;
            if (channelFactory == null)
            {
                return retValue;
            }

            this.ServiceProxyUtility.UseChannelFactory(
                channelFactory,
                this.m_TimeOut,
                virInst => retValue = virInst.IsConnected());

            return retValue;
        }

        /// <summary>
        /// If this happens | Operation timed out. The time allotted to this operation may have been a portion of a longer interval
        /// or  | No connection could be made because the target machine actively refused it xxx.xxx.xxx.xxx:port
        /// return true, otherwise a return false
        /// </summary>
        /// <param name="channelFactory"> Channel Factory </param>
        /// <returns>
        /// True or False
        /// </returns>
        public bool IsCommunicationException(ChannelFactory<ITriPlusIIVirtualInstrument> channelFactory)
        {
            // retValue is assigned by the lambda but never returned. The result of this method
            // comes only from the out flag of UseChannelFactoryEx.
            var retValue = false;
            if (channelFactory == null)
            {
                // With no factory, this returns false, meaning "not a communication exception",
                // even though no call was made.
                return retValue;
            }

            bool isCommunicationException;

            // IsConnected is called here only to test the channel. Its answer is thrown away, and
            // only the exception flag reported by the helper matters.
            this.ServiceProxyUtility.UseChannelFactoryEx(
                channelFactory,
                this.m_TimeOut,
                virInst => retValue = virInst.IsConnected(),
                out isCommunicationException);

            return isCommunicationException;
        }

        /// <summary>
        /// Gets whether virtual instrument has connected to gc logical or not
        /// </summary>
        /// <param name="channelFactory">Channel Factory</param>
        /// <returns>Is gc connected or not</returns>
        public bool IsLogicalConnected(ChannelFactory<ITriPlusIIVirtualInstrument> channelFactory)
        {
            var retValue = false;
            if (channelFactory == null)
            {
                return retValue;
            }

            this.ServiceProxyUtility.UseChannelFactory(
                channelFactory,
                this.m_TimeOut,
                virInst => retValue = virInst.IsLogicalConnected());

            return retValue;
        }

        /// <summary>
        /// Inject sample
        /// </summary>
        /// <param name="channelFactory">Channel Factory</param>
        /// <param name="lockError">indicate if any error when lock operation</param>
        /// <returns>Inject sample success or not</returns>
        public bool Inject(ChannelFactory<ITriPlusIIVirtualInstrument> channelFactory, ref bool lockError)
        {
            var retValue = false;
            if (channelFactory == null)
            {
                return retValue;
            }

            // Like the ref parameters elsewhere, lockError cannot be captured by the lambda, so
            // this local carries it. A failed call leaves it false.
            bool error = false;
            this.ServiceProxyUtility.UseChannelFactory(
                channelFactory,
                this.m_TimeOut,
                virInst => retValue = virInst.Inject(ref error));
            // This is copied out even when the call failed. After a failure, lockError reads false
            // and the return value is false.
            lockError = error;
            return retValue;
        }

        /// <summary>
        /// Gets whether virtual instrument has connected to status monitor or not
        /// </summary>
        /// <param name="channelFactory">Channel Factory</param>
        /// <returns>Is status monitor connected</returns>
        public bool IsStatusMonitorConnected(ChannelFactory<ITriPlusIIVirtualInstrument> channelFactory)
        {
            var retValue = false;
            if (channelFactory == null)
            {
                return retValue;
            }

            this.ServiceProxyUtility.UseChannelFactory(
                channelFactory,
                this.m_TimeOut,
                virInst => retValue = virInst.IsStatusMonitorConnected());

            return retValue;
        }

        /// <summary>
        /// Set if status monitor is connected to real GC
        /// </summary>
        /// <param name="channelFactory">Channel Factory</param>
        /// <param name="value">Is status monitor connected or not</param>
        public void SetStatusMonitorConnected(ChannelFactory<ITriPlusIIVirtualInstrument> channelFactory, bool value)
        {
            if (channelFactory == null)
            {
                return;
            }

            this.ServiceProxyUtility.UseChannelFactory(
                channelFactory,
                this.m_TimeOut,
                virInst => virInst.SetStatusMonitorConnected(value));
        }

        /// <summary>
        /// Gets whether virtual instrument has connected to status monitor or not
        /// </summary>
        /// <param name="channelFactory">Channel Factory</param>
        /// <returns>Is Terminal Connected</returns>
        public bool IsVirtualTerminalConnected(ChannelFactory<ITriPlusIIVirtualInstrument> channelFactory)
        {
            var retValue = false;
            if (channelFactory == null)
            {
                return retValue;
            }

            this.ServiceProxyUtility.UseChannelFactory(
                channelFactory,
                this.m_TimeOut,
                virInst => retValue = virInst.IsVirtualTerminalConnected());

            return retValue;
        }

        /// <summary>
        /// Set if virtual terminal is connected successfully.
        /// </summary>
        /// <param name="channelFactory">Channel Factory</param>
        /// <param name="value">Is virtual terminal connected or not</param>
        /// <returns>Whether it is succ. or not.</returns>
        public bool SetVirtualTerminalConnected(ChannelFactory<ITriPlusIIVirtualInstrument> channelFactory, bool value)
        {
            var retValue = false;
            if (channelFactory == null)
            {
                return retValue;
            }

            this.ServiceProxyUtility.UseChannelFactory(
                channelFactory,
                this.m_TimeOut,
                virInst => retValue = virInst.SetVirtualTerminalConnected(value));

            return retValue;
        }

        /// <summary>
        /// This method lock the whole GC site for all methods can not run simultaneously
        /// </summary>
        /// <param name="channelFactory">Channel Factory</param>
        /// <returns>Boolean: to specify operation success</returns>
        public bool LockOperation(ChannelFactory<ITriPlusIIVirtualInstrument> channelFactory)
        {
            var retValue = false;
            if (channelFactory == null)
            {
                return retValue;
            }

            this.ServiceProxyUtility.UseChannelFactory(
                channelFactory,
                this.m_TimeOut,
                virInst => retValue = virInst.LockOperation());

            return retValue;
        }

        /// <summary>
        /// This method unlocks the whole GC site, after that, methods can run simultaneously.
        /// </summary>
        /// <param name="channelFactory">Channel Factory</param>
        /// <returns>Boolean: to specify operation success</returns>
        public bool UnlockOperation(ChannelFactory<ITriPlusIIVirtualInstrument> channelFactory)
        {
            var retValue = false;
            if (channelFactory == null)
            {
                return retValue;
            }

            this.ServiceProxyUtility.UseChannelFactory(
                channelFactory,
                this.m_TimeOut,
                virInst => retValue = virInst.UnlockOperation());

            return retValue;
        }

        /// <summary>
        /// Check to judge whether it is the lock operation or not.
        /// </summary>
        /// <param name="channelFactory">Channel Factory</param>
        /// <returns>The invoked method can be run or not</returns>
        public bool CheckLockOperation(ChannelFactory<ITriPlusIIVirtualInstrument> channelFactory)
        {
            var retValue = false;
            if (channelFactory == null)
            {
                return retValue;
            }

            this.ServiceProxyUtility.UseChannelFactory(
                channelFactory,
                this.m_TimeOut,
                virInst => retValue = virInst.CheckLockOperation());

            return retValue;
        }

        /// <summary>
        /// Add Client Information for monitor purpose
        /// </summary>
        /// <param name="channelFactory">Channel Factory</param>
        /// <param name="value">String Value</param>
        /// <param name="type">MonitorType Value</param>
        public void AddClientMonitor(ChannelFactory<ITriPlusIIVirtualInstrument> channelFactory, string value, eMonitorType type)
        {
            if (channelFactory == null)
            {
                return;
            }

            this.ServiceProxyUtility.UseChannelFactory(
                channelFactory,
                this.m_TimeOut,
                virInst => virInst.AddClientMonitor(value, type));
        }

        /// <summary>
        /// RemoveMonitor from list
        /// </summary>
        /// <param name="channelFactory">Channel Factory</param>
        /// <param name="value">string value</param>
        /// <param name="type">Monitor Type</param>
        public void RemoveClientMonitor(ChannelFactory<ITriPlusIIVirtualInstrument> channelFactory, string value, eMonitorType type)
        {
            if (channelFactory == null)
            {
                return;
            }

            this.ServiceProxyUtility.UseChannelFactory(
                channelFactory,
                this.m_TimeOut,
                virInst => virInst.RemoveClientMonitor(value, type));
        }

        /// <summary>
        /// Set Client Alive
        /// </summary>
        /// <param name="channelFactory">Channel Factory</param>
        /// <param name="value">string value</param>
        public void SetClientAlive(ChannelFactory<ITriPlusIIVirtualInstrument> channelFactory, string value)
        {
            if (channelFactory == null)
            {
                return;
            }

            this.ServiceProxyUtility.UseChannelFactory(
                channelFactory,
                this.m_TimeOut,
                virInst => virInst.SetClientAlive(value));
        }

        /// <summary>
        /// To download the Method
        /// </summary>
        /// <param name="channelFactory">VirtualChannelFactory</param>
        /// <param name="methodName">method name</param>
        /// <param name="methodParameters">method parameters</param>
        /// <param name="methodScript">method script</param>
        /// <returns>indicted the operation whether success or fail. (success -> true || fail -> false)</returns>
        public bool DownloadMethod(ChannelFactory<ITriPlusIIVirtualInstrument> channelFactory, string methodName, IDictionary<string, DataValue> methodParameters, string methodScript)
        {
            var retVal = false;
            if (channelFactory == null)
            {
                return retVal;
            }

            this.ServiceProxyUtility.UseChannelFactory(
                channelFactory,
                this.m_TimeOut,
                virInst => retVal = virInst.DownloadMethod(methodName, methodParameters, methodScript));

            return retVal;
        }

        /// <summary>
        /// To add method script info to GC Site
        /// </summary>
        /// <param name="channelFactory">Channel Factory</param>
        /// <param name="methodName">The method name</param>
        /// <param name="methodScript">The method script</param>
        public void AddMethodScript(ChannelFactory<ITriPlusIIVirtualInstrument> channelFactory, string methodName, string methodScript)
        {
            if (channelFactory == null)
            {
                return;
            }

            this.ServiceProxyUtility.UseChannelFactory(
                channelFactory,
                this.m_TimeOut,
                virInst => virInst.AddMethodScript(methodName, methodScript));
        }

        /// <summary>
        /// Validate the method
        /// </summary>
        /// <param name="channelFactory">Channel Factory</param>
        /// <param name="methodName">The method name</param>
        /// <param name="methodParameters">The method parameters</param>
        /// <param name="methodScript">The method script</param>
        /// <returns>If succeeded, return empty string.else return the error message</returns>
        public string ValidateMethod2(ChannelFactory<ITriPlusIIVirtualInstrument> channelFactory, string methodName, IDictionary<string, DataValue> methodParameters, string methodScript)
        {
            var retValue = string.Empty;
            if (channelFactory == null)
            {
                return retValue;
            }

            retValue = ValidationNotCompleted;
            this.ServiceProxyUtility.UseChannelFactory(
                channelFactory,
                this.m_TimeOut,
                virInst => retValue = virInst.ValidateMethod2(methodName, methodParameters, methodScript));

            return retValue;
        }

        /// <summary>
        /// Validate the method
        /// </summary>
        /// <param name="channelFactory">Channel Factory</param>
        /// <param name="methodName">The method name</param>
        /// <param name="methodParameters">The method parameters</param>
        /// <param name="methodScript">The method script</param>
        /// <returns>If succeeded, return empty string.else return the error message</returns>
        public string ValidateMethodForRun(ChannelFactory<ITriPlusIIVirtualInstrument> channelFactory, string methodName, IDictionary<string, DataValue> methodParameters, string methodScript)
        {
            var retValue = string.Empty;
            if (channelFactory == null)
            {
                return retValue;
            }

            retValue = ValidationNotCompleted;
            this.ServiceProxyUtility.UseChannelFactory(
                channelFactory,
                this.m_TimeOut,
                virInst => retValue = virInst.ValidateMethodForRun(methodName, methodParameters, methodScript));

            return retValue;
        }

        /// <summary>
        /// Get the connected modules
        /// </summary>
        /// <param name="channelFactory">Channel Factory</param>
        /// <returns>The connected modules</returns>
        public string GetModules(ChannelFactory<ITriPlusIIVirtualInstrument> channelFactory)
        {
            var retValue = string.Empty;
            if (channelFactory == null)
            {
                return retValue;
            }

            this.ServiceProxyUtility.UseChannelFactory(
                channelFactory,
                this.m_TimeOut,
                virInst => retValue = virInst.GetModules());

            return retValue;
        }

        /// <summary>
        /// Send on off command
        /// </summary>
        /// <param name="channelFactory"> Channel Factory </param>
        /// <param name="OnOff">On Off</param>
        /// <param name="agitatorStatus">Agitator Status</param>
        /// <param name="syringStatus">Syring Status</param>
        /// <param name="ActuatorStatus"> Actuator Status. </param>
        /// <returns>Send Success or not</returns>
        public bool SendOnOffCommand(ChannelFactory<ITriPlusIIVirtualInstrument> channelFactory, int OnOff, int agitatorStatus, int syringStatus, int ActuatorStatus)
        {
            var retValue = false;
            if (channelFactory == null)
            {
                return retValue;
            }

            this.ServiceProxyUtility.UseChannelFactory(
                channelFactory,
                this.m_TimeOut,
                virInst => retValue = virInst.SendOnOffCommand(OnOff, agitatorStatus, syringStatus, ActuatorStatus));

            return retValue;
        }

        /// <summary>
        /// Get module configuration
        /// </summary>
        /// <param name="channelFactory">Channel Factory</param>
        /// <returns>module configuration</returns>
        public string GetModuleConfiguration2(ChannelFactory<ITriPlusIIVirtualInstrument> channelFactory)
        {
            var retValue = string.Empty;
            if (channelFactory == null)
            {
                return retValue;
            }

            this.ServiceProxyUtility.UseChannelFactory(
                channelFactory,
                this.m_TimeOut,
                virInst => retValue = virInst.GetModuleConfiguration2());

            return retValue;
        }

        /// <summary>
        /// Set Module Configuration
        /// </summary>
        /// <param name="channelFactory">Channel Factory</param>
        /// <param name="value">string value</param>
        public void SetModuleConfiguration2(ChannelFactory<ITriPlusIIVirtualInstrument> channelFactory, string value)
        {
            if (channelFactory == null)
            {
                return;
            }

            this.ServiceProxyUtility.UseChannelFactory(
                channelFactory,
                this.m_TimeOut,
                virInst => virInst.SetModuleConfiguration2(value));
        }

        /// <summary>
        /// Get Module Configuration
        /// </summary>
        /// <param name="channelFactory">Channel Factory</param>
        /// <returns>byte[] value</returns>
        public byte[] GetModuleConfiguration(ChannelFactory<ITriPlusIIVirtualInstrument> channelFactory)
        {
            // null is returned when there is no factory or the call fails. Callers must check for
            // null before using the result.
            byte[] retValue = null;
            if (channelFactory == null)
            {
                return retValue;
            }

            this.ServiceProxyUtility.UseChannelFactory(
                channelFactory,
                this.m_TimeOut,
                virInst => retValue = virInst.GetModuleConfiguration());

            return retValue;
        }

        /// <summary>
        /// Set Module Configuration
        /// </summary>
        /// <param name="channelFactory">Channel Factory</param>
        /// <param name="value">string value</param>
        public void SetModuleConfiguration(ChannelFactory<ITriPlusIIVirtualInstrument> channelFactory, byte[] value)
        {
            if (channelFactory == null)
            {
                return;
            }

            this.ServiceProxyUtility.UseChannelFactory(
                channelFactory,
                this.m_TimeOut,
                virInst => virInst.SetModuleConfiguration(value));
        }

        /// <summary>
        /// Gets the client configuration.
        /// </summary>
        /// <param name="channelFactory"> Channel Factory </param>
        /// <returns>
        /// The Client Configuration
        /// </returns>
        public byte[] GetClientConfiguration(ChannelFactory<ITriPlusIIVirtualInstrument> channelFactory)
        {
            byte[] retValue = null;
            if (channelFactory == null)
            {
                return retValue;
            }

            this.ServiceProxyUtility.UseChannelFactory(
                channelFactory,
                this.m_TimeOut,
                virInst => retValue = virInst.GetClientConfiguration());

            return retValue;
        }

        /// <summary>
        /// Gets Syringe Configuration
        /// </summary>
        /// <param name="channelFactory">Channel Factory</param>
        /// <returns>byte[] value</returns>
        public byte[] GetSyringeConfiguration(ChannelFactory<ITriPlusIIVirtualInstrument> channelFactory)
        {
            byte[] retValue = null;
            if (channelFactory == null)
            {
                return retValue;
            }

            this.ServiceProxyUtility.UseChannelFactory(
                channelFactory,
                this.m_TimeOut,
                virInst => retValue = virInst.GetSyringeConfiguration());

            return retValue;
        }

        /// <summary>
        /// Sets Syringe Configuration
        /// </summary>
        /// <param name="channelFactory">Channel Factory</param>
        /// <param name="value">string value</param>
        /// <param name="userName">string userName</param>
        public void SetSyringeConfiguration(ChannelFactory<ITriPlusIIVirtualInstrument> channelFactory, byte[] value, string userName)
        {
            if (channelFactory == null)
            {
                return;
            }

            this.ServiceProxyUtility.UseChannelFactory(
                channelFactory,
                this.m_TimeOut,
                virInst => virInst.SetSyringeConfiguration(value, userName));
        }

        /// <summary>
        /// Set GetMethodList
        /// </summary>
        /// <param name="channelFactory">Channel Factory</param>
        /// <returns>List value</returns>
        public IEnumerable<string> GetMethodNames(ChannelFactory<ITriPlusIIVirtualInstrument> channelFactory)
        {
            // null here means there was no factory or the call failed. It is not an empty list of
            // method names.
            IEnumerable<string> retValue = null;
            if (channelFactory == null)
            {
                return retValue;
            }

            this.ServiceProxyUtility.UseChannelFactory(
                channelFactory,
                this.m_TimeOut,
                virInst => retValue = virInst.GetMethodNames());

            return retValue;
        }

        /// <summary>
        /// Start run with vials
        /// </summary>
        /// <param name="channelFactory">Channel Factory</param>
        /// <param name="firstVial">First vial</param>
        /// <param name="lastVial">Last vial</param>
        /// <param name="repetition">Repetition</param>
        /// <returns>Indicates whether success</returns>
        public bool StartRunWithVials(ChannelFactory<ITriPlusIIVirtualInstrument> channelFactory, int firstVial, int lastVial, int repetition)
        {
            var retValue = false;
            if (channelFactory == null)
            {
                return retValue;
            }

            this.ServiceProxyUtility.UseChannelFactory(
                channelFactory,
                this.m_TimeOut,
                virInst => retValue = virInst.StartRunWithVials(firstVial, lastVial, repetition));

            return retValue;
        }

        /// <summary>
        /// Start Offline Run
        /// </summary>
        /// <param name="channelFactory">Channel Factory</param>
        /// <param name="methodName">Method Name</param>
        /// <param name="methodParameters">Method Parameters</param>
        /// <param name="sampleParameters">Sample Parameters</param>
        /// <param name="methodScript">Method Script</param>
        /// <param name="vials">Vials</param>
        /// <param name="isGetResult">IsGetResult</param>
        /// <param name="repetition">Repetition</param>
        /// <returns>Start Offline Run or not</returns>
        public bool StartOfflineRun(ChannelFactory<ITriPlusIIVirtualInstrument> channelFactory, string methodName, IDictionary<string, DataValue> methodParameters, IDictionary<string, DataValue> sampleParameters, string methodScript, string[] vials, bool isGetResult, int repetition)
        {
            var retValue = false;
            if (channelFactory == null)
            {
                return retValue;
            }

            this.ServiceProxyUtility.UseChannelFactory(
                channelFactory,
                this.m_TimeOut,
                virInst => retValue = virInst.StartOfflineRun(methodName, methodParameters, sampleParameters, methodScript, vials, isGetResult, repetition));

            return retValue;
        }

        /// <summary>
        /// Run Finish
        /// </summary>
        /// <param name="channelFactory">Channel Factory</param>
        /// <param name="errMsg">If Success return empty string, else return failed result.</param>
        /// <param name="retrieveResults">The retrieved results</param>
        /// <returns>Success or Fail</returns>
        public bool RunFinish(ChannelFactory<ITriPlusIIVirtualInstrument> channelFactory, ref string errMsg, ref SampleResultInfo[] retrieveResults)
        {
            var retValue = false;
            if (channelFactory == null)
            {
                return retValue;
            }

            // Both locals have defaults so that the copy-out lines below always assign something.
            // After a failed call, errMsg is empty and retrieveResults is an empty array, not
            // null.
            var error = string.Empty;
            var results = new SampleResultInfo[0];
            this.ServiceProxyUtility.UseChannelFactory(
                channelFactory,
                this.m_TimeOut,
                virInst => retValue = virInst.RunFinish(ref error, ref results));
            // An empty errMsg together with a false return means the call itself did not complete.
            // Unlike the RunFinish contract, it does not mean success.
            errMsg = error;
            retrieveResults = results;
            return retValue;
        }

        /// <summary>
        /// Get min vial, max vial number
        /// </summary>
        /// <param name="channelFactory">Channel Factory</param>
        /// <param name="min">Min vial</param>
        /// <param name="max">Max vial</param>
        public void GetMinMaxVial(ChannelFactory<ITriPlusIIVirtualInstrument> channelFactory, ref int min, ref int max)
        {
            // With no factory, min and max keep the caller's values. With a factory but a failed
            // call, they are overwritten with the defaults below.
            if (channelFactory == null)
            {
                return;
            }

            // These are the values reported when the remote call fails after the factory check.
            // For example, a timeout leaves min at 1 and max at 2304.
            var min1 = 1;
            var max1 = 2304;

            this.ServiceProxyUtility.UseChannelFactory(
                channelFactory,
                this.m_TimeOut,
                virInst => virInst.GetMinMaxVial(ref min1, ref max1));
            min = min1;
            max = max1;
        }

        /// <summary>
        /// Get vial string list from the vial range.
        /// </summary>
        /// <param name="channelFactory">Channel Factory</param>
        /// <param name="firstVial">First vial</param>
        /// <param name="lastVial">Last vial</param>
        /// <param name="vialList">Vial list</param>
        /// <returns>Whether it is succ. or not</returns>
        public bool GetVialStrings(ChannelFactory<ITriPlusIIVirtualInstrument> channelFactory, int firstVial, int lastVial, ref List<string> vialList)
        {
            var retValue = false;
            if (channelFactory == null)
            {
                return retValue;
            }

            // The caller's list is never passed to the service. vialList is replaced with this new
            // list, so after a failed call it is empty, not null and not the original list.
            var vialList1 = new List<string>();
            this.ServiceProxyUtility.UseChannelFactory(
                channelFactory,
                this.m_TimeOut,
                virInst => retValue = virInst.GetVialStrings(firstVial, lastVial, ref vialList1));
            vialList = vialList1;
            return retValue;
        }

        /// <summary>
        /// Start Read Barcode
        /// </summary>
        /// <param name="channelFactory">Channel Factory</param>
        /// <param name="vial">Start read barcode vial</param>
        /// <returns>Success or Fail</returns>
        public bool StartReadBarcode(ChannelFactory<ITriPlusIIVirtualInstrument> channelFactory, string vial)
        {
            var retValue = false;
            if (channelFactory == null)
            {
                return retValue;
            }

            this.ServiceProxyUtility.UseChannelFactory(
                channelFactory,
                this.m_TimeOut,
                virInst => retValue = virInst.StartReadBarcode(vial));

            return retValue;
        }

        /// <summary>
        /// Get Barcode
        /// </summary>
        /// <param name="channelFactory">Channel Factory</param>
        /// <param name="vial">Vial</param>
        /// <param name="barcode">Barcode</param>
        /// <returns>Success or Fail</returns>
        public bool GetBarcode(ChannelFactory<ITriPlusIIVirtualInstrument> channelFactory, string vial, ref SampleResultInfo barcode)
        {
            var retValue = false;
            if (channelFactory == null)
            {
                return retValue;
            }

            // A fresh default object is handed out after a failed call, so barcode is never left
            // null once the factory check passes. Callers must rely on the return value to know
            // whether it holds data.
            var barcode1 = new SampleResultInfo();
            this.ServiceProxyUtility.UseChannelFactory(
                channelFactory,
                this.m_TimeOut,
                virInst => retValue = virInst.GetBarcode(vial, ref barcode1));
            barcode = barcode1;
            return retValue;
        }

        /// <summary>
        /// Get Barcode.
        /// </summary>
        /// <param name="channelFactory">Channel Factory</param>
        /// <param name="vial">Vial</param>
        /// <param name="barcode">Barcode</param>
        /// <returns>Success or Fail</returns>
        public bool GetBarcode2(ChannelFactory<ITriPlusIIVirtualInstrument> channelFactory, int vial, ref SampleResultInfo barcode)
        {
            var retValue = false;
            if (channelFactory == null)
            {
                return retValue;
            }

            // This works the same way as GetBarcode: a failed call still replaces barcode with an
            // empty SampleResultInfo.
            var barcode1 = new SampleResultInfo();
            this.ServiceProxyUtility.UseChannelFactory(
                channelFactory,
                this.m_TimeOut,
                virInst => retValue = virInst.GetBarcode2(vial, ref barcode1));
            barcode = barcode1;
            return retValue;
        }

        /// <summary>
        /// Whether the barcode is available
        /// </summary>
        /// <param name="channelFactory">Channel Factory</param>
        /// <returns>Whether the barcode is available or not</returns>
        public bool IsBarcodeAvailable(ChannelFactory<ITriPlusIIVirtualInstrument> channelFactory)
        {
            var retValue = false;
            if (channelFactory == null)
            {
                return retValue;
            }

            this.ServiceProxyUtility.UseChannelFactory(
                channelFactory,
                this.m_TimeOut,
                virInst => retValue = virInst.IsBarcodeAvailable());

            return retValue;
        }

        /// <summary>
        /// Whether the barcode is disable
        /// </summary>
        /// <param name="channelFactory">Channel Factory</param>
        /// <returns>Whether the barcode is disable or not</returns>
        public bool IsBarcodeDisable(ChannelFactory<ITriPlusIIVirtualInstrument> channelFactory)
        {
            var retValue = false;
            if (channelFactory == null)
            {
                return retValue;
            }

            this.ServiceProxyUtility.UseChannelFactory(
                channelFactory,
                this.m_TimeOut,
                virInst => retValue = virInst.IsBarcodeDisable());

            return retValue;
        }

        /// <summary>
        /// Get Injection Volume
        /// </summary>
        /// <param name="channelFactory">Channel Factory</param>
        /// <returns>Success or Fail</returns>
        public double GetInjectionVolume(ChannelFactory<ITriPlusIIVirtualInstrument> channelFactory)
        {
            // -1 is the value reported when there is no factory or the call fails. Callers can
            // only recognise a failure by this negative value, because the method returns no
            // separate success flag.
            var retValue = -1.0d;
            if (channelFactory == null)
            {
                return retValue;
            }

            this.ServiceProxyUtility.UseChannelFactory(
                channelFactory,
                this.m_TimeOut,
                virInst => retValue = virInst.GetInjectionVolume());

            return retValue;
        }

        /// <summary>
        /// Whether current method is an overlapped method.
        /// </summary>
        /// <param name="channelFactory">Channel Factory</param>
        /// <param name="methodName">The method name</param>
        /// <returns>Whether current method is an overlapped method.</returns>
        public bool IsOverlappedMethod(ChannelFactory<ITriPlusIIVirtualInstrument> channelFactory, string methodName)
        {
            var retValue = false;
            if (channelFactory == null)
            {
                return retValue;
            }

            this.ServiceProxyUtility.UseChannelFactory(
                channelFactory,
                this.m_TimeOut,
                virInst => retValue = virInst.IsOverlappedMethod(methodName));

            return retValue;
        }

        /// <summary>
        /// Determine whether the method has sample index parameter
        /// </summary>
        /// <param name="channelFactory">Channel Factory</param>
        /// <param name="methodName">The method name</param>
        /// <param name="methodScript">The method script</param>
        /// <returns>Yes or No</returns>
        public bool IsHasSampleIndexParameter(ChannelFactory<ITriPlusIIVirtualInstrument> channelFactory, string methodName, string methodScript)
        {
            var retValue = false;
            if (channelFactory == null)
            {
                return retValue;
            }

            this.ServiceProxyUtility.UseChannelFactory(
                channelFactory,
                this.m_TimeOut,
                virInst => retValue = virInst.IsHasSampleIndexParameter(methodName, methodScript));

            return retValue;
        }

        /// <summary>
        /// Is Running Xcalibur Sequence
        /// </summary>
        /// <param name="channelFactory">Channel Factory</param>
        /// <returns>Running Xcalibur Sequence or not</returns>
        public bool IsRunningXcaliburSequence(ChannelFactory<ITriPlusIIVirtualInstrument> channelFactory)
        {
            var retValue = false;
            if (channelFactory == null)
            {
                return retValue;
            }

            this.ServiceProxyUtility.UseChannelFactory(
                channelFactory,
                this.m_TimeOut,
                virInst => retValue = virInst.IsRunningXcaliburSequence());

            return retValue;
        }

        /// <summary>
        /// Set the service instance's configuration
        /// </summary>
        /// <param name="channelFactory">Channel Factory</param>
        /// <param name="value">Set the Configuration</param>
        public void SetConfiguration(ChannelFactory<ITriPlusIIVirtualInstrument> channelFactory, TriPlusIIConfigurationData value)
        {
            if (channelFactory == null)
            {
                return;
            }

            this.ServiceProxyUtility.UseChannelFactory(
                channelFactory,
                this.m_TimeOut,
                virInst => virInst.SetConfiguration(value));
        }

        /// <summary>
        /// Set Whether auto connect when start up the Xcalibur
        /// </summary>
        /// <param name="channelFactory">Channel Factory</param>
        /// <param name="value"> Auto connect or not</param>
        public void SetIsAutoConnect(ChannelFactory<ITriPlusIIVirtualInstrument> channelFactory, bool value)
        {
            if (channelFactory == null)
            {
                return;
            }

            this.ServiceProxyUtility.UseChannelFactory(
                channelFactory,
                this.m_TimeOut,
                virInst => virInst.SetIsAutoConnect(value));
        }

        /// <summary>
        /// Validate the vial exist or not
        /// </summary>
        /// <param name="channelFactory">Channel Factory</param>
        /// <param name="strVial">Current Vial to validate</param>
        /// <param name="strTrayName">Current Tray Name</param>
        /// <param name="bAcquisition">Whether query is for acquisition or not</param>
        /// <returns>Success or Fail</returns>
        public uint ValidateVial(ChannelFactory<ITriPlusIIVirtualInstrument> channelFactory, string strVial, string strTrayName, bool bAcquisition)
        {
            // 0 is returned when there is no factory or the call fails. Callers cannot tell this
            // apart from a service result of 0.
            var retValue = 0u;
            if (channelFactory == null)
            {
                return retValue;
            }

            this.ServiceProxyUtility.UseChannelFactory(
                channelFactory,
                this.m_TimeOut,
                virInst => retValue = virInst.ValidateVial(strVial, strTrayName, bAcquisition));

            return retValue;
        }

        /// <summary>
        /// Gets the next vial based on current vial and tray name.
        /// </summary>
        /// <param name="channelFactory">Channel Factory</param>
        /// <param name="strNextVial">
        /// Return the next vial
        /// </param>
        /// <param name="strCurrentVial">
        /// Current Vial
        /// </param>
        /// <param name="strTrayName">
        /// Current Tray Name
        /// </param>
        /// <returns>
        /// Return whether it is succeeded of failed.
        /// </returns>
        public uint GetNextVial(ChannelFactory<ITriPlusIIVirtualInstrument> channelFactory, ref string strNextVial, string strCurrentVial, string strTrayName)
        {
            var retValue = 0u;
            if (channelFactory == null)
            {
                return retValue;
            }

            // A failed call sets strNextVial to an empty string. If there is no factory, the
            // caller's value is left untouched.
            var nextVial = string.Empty;

            this.ServiceProxyUtility.UseChannelFactory(
                channelFactory,
                this.m_TimeOut,
                virInst => retValue = virInst.GetNextVial(ref nextVial, strCurrentVial, strTrayName));

            strNextVial = nextVial;
            return retValue;
        }

        /// <summary>
        /// Get ParameterInfo from method script
        /// </summary>
        /// <param name="channelFactory">Channel Factory</param>
        /// <param name="methodName">Method Name</param>
        /// <param name="fileName">File Name</param>
        /// <param name="cycleName">Cycle Name</param>
        /// <param name="methodDescription">Method Description</param>
        /// <returns>Return to the Next Cycle</returns>
        public IDictionary<string, TriPlusIIParameterDefinition> ReadMethodScript(ChannelFactory<ITriPlusIIVirtualInstrument> channelFactory, string methodName, string fileName, ref string cycleName, ref string methodDescription)
        {
            IDictionary<string, TriPlusIIParameterDefinition> retValue = null;
            if (channelFactory == null)
            {
                return retValue;
            }

            // After a failed call, both ref outputs are set to empty strings and the return value
            // is null. With no factory, the ref values are left as the caller passed them.
            var tempMethodDescription = string.Empty;
            var tempCycleName = string.Empty;

            this.ServiceProxyUtility.UseChannelFactory(
                channelFactory,
                this.m_TimeOut,
                virInst => retValue = virInst.ReadMethodScript(methodName, fileName, ref tempCycleName, ref tempMethodDescription));

            methodDescription = tempMethodDescription;
            cycleName = tempCycleName;

            return retValue;
        }

        /// <summary>
        /// Read method editor data from method file.
        /// </summary>
        /// <param name="channelFactory">Channel Factory</param>
        /// <param name="methodName">Method Name.</param>
        /// <param name="fileName">File Name</param>
        /// <param name="cycleName">Output cycleName.</param>
        /// <param name="methodDescription">Output methodDescription.</param>
        /// <returns>Read methodEditorData file byte[].</returns>
        public byte[] ReadMethodEditorData(ChannelFactory<ITriPlusIIVirtualInstrument> channelFactory, string methodName, string fileName, ref string cycleName, ref string methodDescription)
        {
            byte[] retValue = null;

            if (channelFactory == null)
            {
                return retValue;
            }

            // This behaves like ReadMethodScript: a failed call sets cycleName and
            // methodDescription to empty strings and returns null.
            var tempMethodDescription = string.Empty;
            var tempCycleName = string.Empty;

            this.ServiceProxyUtility.UseChannelFactory(
                channelFactory,
                this.m_TimeOut,
                virInst => retValue = virInst.ReadMethodEditorData(methodName, fileName, ref tempCycleName, ref tempMethodDescription));

            methodDescription = tempMethodDescription;
            cycleName = tempCycleName;

            return retValue;
        }

        /// <summary>
        /// Gets the Router Service Address
        /// </summary>
        /// <param name="channelFactory">A ChannelFactory reference.</param>
        /// <param name="ipAddressList">IP Address List</param>
        /// <returns>Router Service Address</returns>
        public string GetRouterServiceAddress(ChannelFactory<ITriPlusIIVirtualInstrument> channelFactory, List<IPAddress> ipAddressList)
        {
            var retValue = string.Empty;

            if (channelFactory == null)
            {
                return retValue;
            }

            this.ServiceProxyUtility.UseChannelFactory(
                channelFactory,
                this.m_TimeOut,
                virInst => retValue = virInst.GetRouterServiceAddress(ipAddressList));

            return retValue;
        }

        /// <summary>
        /// Gets the TriPlus II instrument real time status based on all module members.
        /// </summary>
        /// <param name="channelFactory">Channel Factory object includes all logic members.</param>
        /// <returns>Returns the status of TriPlus II instrument</returns>
        public TriPlusIIStatusData GetInstStatus(ChannelFactory<ITriPlusIIVirtualInstrument> channelFactory)
        {
            // Unlike the other getters, this returns a new default status object rather than null.
            // A missing factory or a failed call yields an empty TriPlusIIStatusData that callers
            // cannot tell apart from a real reading by the return value alone.
            var retValue = new TriPlusIIStatusData();
            if (channelFactory == null)
            {
                return retValue;
            }

            this.ServiceProxyUtility.UseChannelFactory(
                channelFactory,
                this.m_TimeOut,
                virInst => retValue = virInst.GetInstStatus());

            return retValue;
        }

        #endregion
    }
}
