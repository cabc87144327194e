/*
 * Wraps one instrument's connection to a TriPlus II virtual instrument service. Initialize builds
 * the proxy that every later call uses: it reuses an injected VirInstService, or opens a
 * named-pipe or TCP channel whose address is derived from AppEnvironment.InstID. When
 * IsDirectAccessServer is true, the status and instrument-data getters query that proxy live;
 * otherwise they return values assigned from outside. An offline run needs
 * SetOfflineCommandParameters, then StartRunOfflineCommandMethod, then
 * ProcessInProgressCommandMethod, which polls until the run ends and raises
 * RunOfflineCommandCompletedEvent. Initialize and the three run methods all lock on the instance,
 * so they never overlap.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Reflection;
using System.Xml.Serialization;
using System.ServiceModel;

using Brimerel.GCMS.Xcalibur;

using Brimerel.TriPlusII.Services;
using Brimerel.TriPlusII.Utilities;
using Brimerel.TriPlusII.DataObjects;

//----------------------------------------------------------
namespace Brimerel.TriPlusII.Managers
{
	//----------------------------------------------------------
	//
	//----------------------------------------------------------
	public class VirtualInstrumentManager
	{
        /// <summary>
        /// Last status snapshot. The TriPlusIIStatusData getter refreshes it in direct-access mode;
        /// GetTriPlusIIStatusData returns it without querying the service.
        /// </summary>
        public TriPlusIIStatusData m_TriPlusIIStatusData = new TriPlusIIStatusData();
        /// <summary>
        /// Cached module data. In direct-access mode the TriPlusIIInstrumentData getter overwrites
        /// it on each read, or resets it when the instrument is not alive.
        /// </summary>
        private TriPlusIIInstrumentData m_TriPlusIIInstrumentData = new TriPlusIIInstrumentData();
        private CustomMethodParameters m_MethodParameterData = new CustomMethodParameters();
        /// <summary>
        /// Parameters for the next offline run. SetOfflineCommandParameters stores them;
        /// StartRunOfflineCommandMethod and ProcessInProgressCommandMethod read them later, so they
        /// must be stored first.
        /// </summary>
        private CommandParameters m_OfflineCommandParameters = new CommandParameters();

        /// <summary>
        /// Assigned only by Initialize, and only when IsDirectAccessServer is true. Most methods
        /// call it directly, so Initialize must have completed successfully before they are used.
        /// </summary>
        public TriPlusIIVirtualInstrumentServiceProxy TriPlusIIVirtualInstrumentServiceProxy = null;
        /// <summary>
        /// If this is set before Initialize, it is handed to the proxy and no channel factory is
        /// created.
        /// </summary>
        public ITriPlusIIVirtualInstrument VirInstService = null;
        /// <summary>
        /// Selects whether the status, module and parameter-definition reads go to the service or
        /// come from locally assigned data.
        /// </summary>
        public bool IsDirectAccessServer = true;
        /// <summary>
        /// Used only when VirInstService is null: true selects a local named pipe, false selects
        /// TCP to ServerName.
        /// </summary>
        public bool IsUseNetService = true;
        /// <summary>
        /// Host for the TCP address and for RouterAddress; the named-pipe address always uses
        /// localhost.
        /// </summary>
        public string ServerName = "localhost";
        public AppEnvironment AppEnvironment = new AppEnvironment();
        public delegate void RunOfflineCommandCompleted(string msg, object result);
        /// <summary>
        /// Raised once at the end of ProcessInProgressCommandMethod with the error text (empty when
        /// nothing failed) and the first sample result, or null.
        /// </summary>
        public event RunOfflineCommandCompleted RunOfflineCommandCompletedEvent;
        /// <summary>
        /// When non-empty, ProcessInProgressCommandMethod registers a client monitor under this ID
        /// and keeps it alive while polling.
        /// </summary>
        private string m_parentID = "";
		//----------------------------------------------------------
		//
		//----------------------------------------------------------
		public VirtualInstrumentManager()
		{
		}
		//----------------------------------------------------------
		//
		//----------------------------------------------------------
		public void Initialize()
		{
            // Takes the same instance lock as the run methods, so a proxy is never rebuilt while a
            // run command is in progress.
            lock (this)
            {
                try
                {
                    if (IsDirectAccessServer)
                    {
                        LogUtility.LogMessage("VirtualInstrumentManager::Initialize - IsDirectAccessServer = true");

                        TriPlusIIVirtualInstrumentServiceProxy proxy;
                        proxy = new TriPlusIIVirtualInstrumentServiceProxy();
                        // A non-null injected service takes priority, and the channel branches
                        // below are skipped.
                        proxy.VirInstService = VirInstService;

                        if (proxy.VirInstService != null)
                        {
                            LogUtility.LogMessage("VirtualInstrumentManager::Initialize - Access using VirInstService");
                        }
                        else
                        {
                            string serviceAddress = "";
                            // Each instrument ID gets its own port; for example InstID 3 gives
                            // 62003. Only the TCP branch uses it.
                            int port = 62000 + AppEnvironment.InstID;

                            if(IsUseNetService)
                            {
                                serviceAddress = "net.pipe://localhost/Brimerel.Services.TriPlusII" + AppEnvironment.InstID + "/ITriPlusIIVirtualInstrument";
                                LogUtility.LogMessage("VirtualInstrumentManager::Initialize - Access using NetService serviceAddress = " + serviceAddress);
                                // The channel is created with a 300-second timeout, the same value
                                // used for both TCP attempts.
                                proxy.m_ChannelFactory = ServiceUtility.CreateChannelFactory<ITriPlusIIVirtualInstrument>(serviceAddress, null, new TimeSpan(0, 0, 300), this.IsUseNetService, true);
                            }
                            else
                            {
                                serviceAddress = "net.tcp://" + this.ServerName + ":" + port + "/Brimerel.Services.TriPlusII/ITriPlusIIVirtualInstrument";
                                LogUtility.LogMessage("VirtualInstrumentManager::Initialize - Access using TcpService serviceAddress = " + serviceAddress);
                                proxy.m_ChannelFactory = ServiceUtility.CreateChannelFactory<ITriPlusIIVirtualInstrument>(serviceAddress, null, new TimeSpan(0, 0, 300), this.IsUseNetService, true);

                                // If the first TCP endpoint gives a communication error, a second
                                // factory is built against the SecurityNone endpoint on the same
                                // port, with the final flag false.
                                if (proxy.IsCommunicationException())
                                {
                                    serviceAddress = "net.tcp://" + this.ServerName + ":" + port + "/Brimerel.Services.TriPlusII.SecurityNone/ITriPlusIIVirtualInstrument";
                                    LogUtility.LogMessage("VirtualInstrumentManager::Initialize - Access using TcpService serviceAddress = " + serviceAddress);
                                    proxy.m_ChannelFactory = ServiceUtility.CreateChannelFactory<ITriPlusIIVirtualInstrument>(serviceAddress, null, new TimeSpan(0, 0, 300), this.IsUseNetService, false);
                                }
                            }
                        }
                        // Published only after the channel setup finishes. If an exception is
                        // thrown earlier, the field keeps its previous value, which is null on the
                        // first call.
                        this.TriPlusIIVirtualInstrumentServiceProxy = proxy;
                    }
                    else
                    {
                        LogUtility.LogMessage("VirtualInstrumentManager::Initialize - IsDirectAccessServer = false");
                    }
                }
                catch (Exception ex)
                {
                    // Failures are only logged, so a caller sees them only as a null or
                    // unreachable proxy.
                    LogUtility.LogError(ex);
                }
            }
		}
        //--------------------------------------------------------------------------------
        //
        //--------------------------------------------------------------------------------
        public string RouterAddress()
        {
            // Uses offset 63000 rather than the service's 62000; for example InstID 3 on localhost
            // gives "localhost:63003".
            int port = 63000 + AppEnvironment.InstID;
            return ServerName + ":" + port;
        }
        //--------------------------------------------------------------------------------
        //
        //--------------------------------------------------------------------------------
        public TriPlusIIStatusData TriPlusIIStatusData
        {
            get
            {
                if (IsDirectAccessServer)
                {
                    // update status object
                    if (TriPlusIIVirtualInstrumentServiceProxy != null)
                    {
                        // Every read in direct-access mode is a service round trip; with no proxy,
                        // the last cached snapshot is returned.
                        m_TriPlusIIStatusData = TriPlusIIVirtualInstrumentServiceProxy.GetInstStatus();
                    }
                }
                return m_TriPlusIIStatusData;
            }
            set
            {
                // Assigning null stores a fresh empty status object instead.
                if(value != null)
                {
                    m_TriPlusIIStatusData = value;
                }
                else
                {
                    m_TriPlusIIStatusData = new TriPlusIIStatusData();
                }
            }
        }
        /// <summary>
        /// Returns the cached snapshot without contacting the service, unlike the property.
        /// </summary>
        public TriPlusIIStatusData GetTriPlusIIStatusData()
        {
            return m_TriPlusIIStatusData;
        }
        //--------------------------------------------------------------------------------
        //
        //--------------------------------------------------------------------------------
        public TriPlusIIInstrumentData TriPlusIIInstrumentData
        {
            get
            {
                if(IsDirectAccessServer)
                {
                    // IsInstrumentAlive reads the status property itself, so each read of this
                    // getter costs a status call plus GetModules.
                    if(IsInstrumentAlive())
                    {
                        string modules = TriPlusIIVirtualInstrumentServiceProxy.GetModules();
                        // An empty module string keeps the previously cached data rather than
                        // clearing it.
                        if (!string.IsNullOrEmpty(modules))
                        {
                            m_TriPlusIIInstrumentData = ValueObjectBase.Deserialize(typeof(TriPlusIIInstrumentData), modules) as TriPlusIIInstrumentData;
                        }
                    }
                    else
                    {
                        // A dead or disconnected instrument resets the cache to an empty object
                        // instead of keeping stale modules.
                        m_TriPlusIIInstrumentData = new TriPlusIIInstrumentData();
                    }
                }
                return m_TriPlusIIInstrumentData;
            }
            set
            {
                m_TriPlusIIInstrumentData = value;
            }
        }
        /// <summary>
        /// Returns an empty dictionary when the instrument is not alive or either argument is
        /// empty. In non-direct mode the definitions come from MethodParameterData instead.
        /// </summary>
        public IDictionary<string, TriPlusIIParameterDefinition> GetParameterDefinitions(string scriptName, string methodScript)
        {
            IDictionary<string, TriPlusIIParameterDefinition> dicParaDefinitions = new Dictionary<string, TriPlusIIParameterDefinition>();
            if (IsDirectAccessServer)
            {
                if (IsInstrumentAlive())
                {
                    if (string.IsNullOrEmpty(scriptName) || string.IsNullOrEmpty(methodScript))
                    {
                        return dicParaDefinitions;
                    }

                    // The script is registered under scriptName before ReadMethodScript looks it
                    // up by that name.
                    TriPlusIIVirtualInstrumentServiceProxy.AddMethodScript(scriptName, methodScript);
                    string xOfflineParameters = "";
                    string err = "";
                    if (TriPlusIIVirtualInstrumentServiceProxy != null)
                    {
                        // The offline-parameter and error outputs are filled by the call but not
                        // used here.
                        dicParaDefinitions = TriPlusIIVirtualInstrumentServiceProxy.ReadMethodScript(scriptName, "", ref xOfflineParameters, ref err);
                    }
                }
            }
            else
            {
                dicParaDefinitions = MethodParameterData.GetMethodParameters();
            }
            return dicParaDefinitions;
        }
        //--------------------------------------------------------------------------------
        public CustomMethodParameters MethodParameterData
        {
            get
            {
                return m_MethodParameterData;
            }
            set
            {
                m_MethodParameterData = value;
            }
        }
        /// <summary>
        /// Alive requires both a status other than NotConnected and IsAlive. Any exception while
        /// reading status yields false.
        /// </summary>
        public bool IsInstrumentAlive()
        {
            bool bIsAlive = false;
            try
            {
                // This property read queries the service in direct-access mode, so a communication
                // failure ends up in the catch and returns false.
                TriPlusIIStatusData status = TriPlusIIStatusData;
                if (status.VirInstStatus != VirInstStatus.NotConnected)
                {
                    if (status.IsAlive)
                    {
                        bIsAlive = true;
                    }
                }
            }
            catch (Exception e)
            {
                LogUtility.LogError(e);
            }
            return bIsAlive;
        }
        /// <summary>
        /// Checks only that the status is not NotConnected; IsAlive is not consulted.
        /// </summary>
        public bool IsServerAlive()
        {
            bool bIsAlive = false;
            try
            {
                TriPlusIIStatusData status = TriPlusIIStatusData;
                if (status.VirInstStatus != VirInstStatus.NotConnected)
                {
                    bIsAlive = true;
                }
            }
            catch (Exception e)
            {
                LogUtility.LogError(e);
            }
            return bIsAlive;
        }
        /// <summary>
        /// Returns the service's code when the instrument is alive, 1 when a call throws, and 0
        /// when it is not alive.
        /// </summary>
        public uint ValidateVial(string strVial, string strTrayName, bool bAcquisition)
        {
            try
            {
                if (IsInstrumentAlive())
                {
                    return TriPlusIIVirtualInstrumentServiceProxy.ValidateVial(strVial, strTrayName, bAcquisition);
                }
            }
            catch (Exception ex)
            {
                LogUtility.LogError(ex);
                return 1;
            }
            return 0;
        }
        /// <summary>
        /// Same return scheme as ValidateVial; strNextVial is changed only when the service call is
        /// made.
        /// </summary>
        public uint GetNextVial(ref string strNextVial, string strCurrentVial, string strTrayName)
        {
            try
            {
                if (IsInstrumentAlive())
                {
                    return TriPlusIIVirtualInstrumentServiceProxy.GetNextVial(ref strNextVial, strCurrentVial, strTrayName);
                }
            }
            catch (Exception ex)
            {
                LogUtility.LogError(ex);
                return 1;
            }
            return 0;
        }
        public void GetInstrumentData(ref TriPlusIIMethodData method)
        {
            try
            {
                // The module data is assigned before IsConnected, so the two reads can each query
                // status separately.
                method.InstrumentObjects = TriPlusIIInstrumentData;
                if (IsInstrumentAlive())
                {
                    method.IsConnected = true;
                }
                else
                {
                    method.IsConnected = false;
                }
            }
            catch (Exception ex)
            {
                LogUtility.LogError(ex);
            }
        }
        /// <summary>
        /// Stores references only; the parameters are read again when the run starts and when it
        /// completes.
        /// </summary>
        public void SetOfflineCommandParameters(string parentID, CommandParameters parameters)
        {
            m_parentID = parentID;
            m_OfflineCommandParameters = parameters;
        }
        /// <summary>
        /// An empty return means the run was started; any other return is the validation,
        /// start-failure or exception message.
        /// </summary>
        public string StartRunOfflineCommandMethod(bool isValidate)
        {
            lock (this)
            {
                string msg = "";
                try
                {
                    LogUtility.LogMessage("InstID:" + AppEnvironment.InstID + " ViewID:" + AppEnvironment.ViewID + " VirtualInstrumentManager:StartRunOfflineCommandMethod");

                    if (isValidate)
                    {
                        try
                        {
                            // A non-empty validation message, or the message of a thrown
                            // exception, skips StartOfflineRun below.
                            msg = TriPlusIIVirtualInstrumentServiceProxy.ValidateMethod2(m_OfflineCommandParameters.MethodName, m_OfflineCommandParameters.GetMethodParameters(), m_OfflineCommandParameters.MethodScript);
                        }
                        catch (Exception e)
                        {
                            msg = e.Message;
                            LogUtility.LogError(e);
                        }
                    }

                    if(string.IsNullOrEmpty(msg))
                    {
                        if (!TriPlusIIVirtualInstrumentServiceProxy.StartOfflineRun(m_OfflineCommandParameters.MethodName, 
                                                                                    m_OfflineCommandParameters.GetMethodParameters(), 
                                                                                    m_OfflineCommandParameters.GetSampleParameters(), 
                                                                                    m_OfflineCommandParameters.MethodScript, 
                                                                                    m_OfflineCommandParameters.Vials, 
                                                                                    m_OfflineCommandParameters.IsGetResult, m_OfflineCommandParameters.Repetition))
                        {
                            // RunMethod unsuccessful
                            msg = ResourceUtility.GetString("Manager_CannotRunOfflineCommand");
                            LogUtility.LogMessage(msg);
                        }
                    }
                }
                catch (Exception e)
                {
                    msg = e.Message;
                    LogUtility.LogError(e);
                }
                return msg;
            }
        }
        public string StartRunCommandMethod(int firstVial, int lastVial, int repetition)
        {
            lock (this)
            {
                string sMessage = "";
                try
                {
                    LogUtility.LogMessage("InstID:" + AppEnvironment.InstID + " ViewID:" + AppEnvironment.ViewID + " VirtualInstrumentManager:StartRunCommandMethod");

                    // Returns an empty string on success, otherwise a resource message or the
                    // exception text.
                    if (!TriPlusIIVirtualInstrumentServiceProxy.StartRunWithVials(firstVial, lastVial, repetition))
                    {
                        // RunMethod unsuccessful
                        sMessage = ResourceUtility.GetString("Manager_CannotRunSamples");
                    }
                }
                catch (Exception ex)
                {
                    sMessage = ex.Message;
                    LogUtility.LogError(ex);
                }
                return sMessage;
            }
        }
        /// <summary>
        /// Blocks the calling thread while holding the instance lock, so Initialize and the start
        /// methods wait until it returns. The loop ends only when RunFinish returns true or a call
        /// throws.
        /// </summary>
        public void ProcessInProgressCommandMethod()
        {
            lock (this)
            {
                SampleResultInfo sampleResult = null;
                string errMess = "";
                try
                {
                    LogUtility.LogMessage("InstID:" + AppEnvironment.InstID + " ViewID:" + AppEnvironment.ViewID + " VirtualInstrumentManager:ProcessInProgressCommandMethod - Begin");

                    SampleResultInfo[] results = new SampleResultInfo[0];

                    bool runFinish = false;

                    if (!string.IsNullOrEmpty(m_parentID))
                    {
                        TriPlusIIVirtualInstrumentServiceProxy.AddClientMonitor(m_parentID, eMonitorType.Offline_Command);
                    }

                    do
                    {
                        if (!string.IsNullOrEmpty(m_parentID))
                        {
                            // Renews the monitor registration on each poll, about every five
                            // seconds.
                            TriPlusIIVirtualInstrumentServiceProxy.SetClientAlive(m_parentID);
                        }

                        // Each poll overwrites errMess and results; the values from the last poll
                        // are the ones reported.
                        runFinish = TriPlusIIVirtualInstrumentServiceProxy.RunFinish(ref errMess, ref results);

                        // The sleep also follows the final poll, so completion is reported up to
                        // five seconds after RunFinish turns true.
                        Thread.Sleep(5000);

                    } while (!runFinish);

                    if (!string.IsNullOrEmpty(m_parentID))
                    {
                        TriPlusIIVirtualInstrumentServiceProxy.RemoveClientMonitor(m_parentID, eMonitorType.Offline_Command);
                    }

                    // We should have one result, it is in Results[0]
                    if (m_OfflineCommandParameters.IsGetResult && results.GetLength(0) > 0)
                    {
                        // Only the first result is passed on, and only when the stored parameters
                        // asked for one; otherwise the event gets null.
                        sampleResult = results[0];
                    }
                }
                catch (Exception e)
                {
                    errMess = e.Message;
                    LogUtility.LogError(e);
                }
                finally
                {
                    // Runs from finally, so subscribers are notified even when polling throws;
                    // errMess then holds the exception text.
                    if (RunOfflineCommandCompletedEvent != null)
                    {
                        RunOfflineCommandCompletedEvent(errMess, sampleResult);
                    }
                    LogUtility.LogMessage("InstID:" + AppEnvironment.InstID + " ViewID:" + AppEnvironment.ViewID + " VirtualInstrumentManager:ProcessInProgressCommandMethod - End");
                }
            }
        }
        public bool StopASOperation()
        {
            try
            {
                if (IsServerAlive())
                {
                    // validation - abort selected when ready status
                    if ((TriPlusIIStatusData.IsNotInSequenceRun) && (TriPlusIIStatusData.IsRunningBatch == false))
                    {
                        // Each TriPlusIIStatusData read above is a separate status query. A stop
                        // is sent only when the server is connected, not in a sequence run and not
                        // running a batch; otherwise false is returned.
                        return TriPlusIIVirtualInstrumentServiceProxy.StopRun();
                    }
                }
            }
            catch (Exception ex)
            {
                LogUtility.LogError(ex);
            }
            return false;
        }
        /// <summary>
        /// Copies Modules from the service's definitions onto reference-type parameters with a
        /// matching Name. A null method or an empty definition set leaves the method unchanged.
        /// </summary>
        public void GetParameterDefinitions(ref TriPlusIIMethodData method)
        {
            try
            {
                if (method == null)
                {
                    return;
                }
                IDictionary<string, TriPlusIIParameterDefinition> dicParaDefinitions = GetParameterDefinitions(method.GetScripName(), method.MethodScript);
                if (dicParaDefinitions == null || dicParaDefinitions.Count == 0)
                {
                    return;
                }
                foreach (TriPlusIIParameterDefinition TriPlusIIParameterDefinition in method.MethodParameterValues)
                {
                    if ((TriPlusIIParameterDefinition.IsReferenceType) && (dicParaDefinitions.Keys.Contains(TriPlusIIParameterDefinition.Name)))
                    {
                        TriPlusIIParameterDefinition.Modules = dicParaDefinitions[TriPlusIIParameterDefinition.Name].Modules;
                    }
                }
            }
            catch(Exception ex)
            {
                LogUtility.LogError(ex);
            }
        }
    }
}
