using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.ServiceModel;
using System.Text;
using System.Threading.Tasks;
using System.Transactions;
using System.Xml;

using AuditLevel = Mivotor.Chromeleon.Common.Symbols.Interfaces.AuditLevel;

using Mivotor.Chromeleon.Common.UserManagement.AccessControl;
using Mivotor.Chromeleon.Common.UserManagement.Logon;
using Mivotor.Chromeleon.Data.Common;
using Mivotor.Chromeleon.Instruments.Server.Bridge;
using Mivotor.Chromeleon.Instruments.Server.Properties;
using Mivotor.Chromeleon.InstrumentMethod.Implementation;
using Mivotor.Chromeleon.InstrumentMethod.Interfaces;
using Mivotor.Chromeleon.RawData;
using Mivotor.Common.Serialization;
using Mivotor.Common.Utilities;
using Mivotor.InstrumentServerInterfaces;

using log4net;

using Wintellect.PowerCollections;

namespace Mivotor.Chromeleon.Instruments.Server
{
    /// <summary>
    ///   Represents one instance of an instrument as seen from the WCF server.
    ///   This class handles all method invocations for a particular instrument.
    /// </summary>
    [ServiceBehavior(UseSynchronizationContext = false)]
    internal class WcfInstrument : IWcfInstrument
    {
        #region Delegate Definitions

        /// <summary>
        /// This is the signature for reading a control command's reply from its temporary response
        /// pipe.
        /// </summary>
        private delegate object ControlCommandResponseMethod(InstrumentServerPipe responsePipe);

        /// <summary>
        /// Queue replies also get the message type that marks the final reply.
        /// </summary>
        private delegate object ProcessQueueCommandResponse(InstrumentServerPipe responsePipe,
                                                            string expectedResponseMessageType);

        #endregion

        #region Private Attributes

        /// <summary>
        ///   Timeout in milliseconds for connecting the pipe used for method commands.
        /// </summary>
        private const int MethodCommandPipeConnectTimeout = 60000;

        /// <summary>
        ///   Timeout in milliseconds for connecting the request pipe.
        /// </summary>
        private const int DataAccessThreadPipeConnectTimeout = 300000;

        /// <summary>
        ///   Timeout in milliseconds for connecting the online data pipe.
        /// </summary>
        private const int OnlineDataPipeConnectTimeout = 60000;

        /// <summary>
        ///   Default pipe response timeout in milliseconds.
        /// </summary>
        private const int RealPipeResponseTimeout = 600000;

        /// <summary>
        ///   Proposed buffer size for the response of an access check of a method command.
        /// </summary>
        private const int AccessCommandResponseBufferSizeProposal = 131072;

        /// <summary>
        ///   Name of the pipe used by the WCF Instrument Service for general request messages.
        /// </summary>
        private static string sm_WcfRequestPipeId = "WcfRequest";

        /// <summary>
        ///   Name of the pipe used by the WCF Instrument Service for online extracts and other raw data queries.
        /// </summary>
        private static string sm_RawDataRequestPipeId = "OnlineData";
        /// <summary>
        /// This is the identity of this controller instance. It is compared against the
        /// instrument's printing owner and passed to the instrument to tell several connections
        /// apart.
        /// </summary>
        private readonly Guid m_Id;

        /// <summary>
        ///   Reference to the instrument to which this object is connected.
        ///   Null, if the user is not yet logged on to an instrument.
        /// </summary>
        private IInstrumentStatus m_Instrument;

        private LogonUserDataTransferObject m_UserLogonData;

        /// <summary>
        ///   The user name as retrieved from the logon result.
        /// </summary>
        private string m_UserName;

        /// <summary>
        ///   All property values as retrieved by the last GetAllPropertyValues.
        /// </summary>
        /// <seealso cref="IWcfInstrument.GetAllPropertyValues" />
        private Dictionary<string, string> m_RetrievedPropertyValues;

        /// <summary>
        ///   Object used for synchronizing access to m_RetrievedPropertyValues.
        /// </summary>
        private readonly object m_PropertyValueLock;

        /// <summary>
        ///   A collection to share data between threads, so no pipe messages need to be used.
        /// </summary>
        private static readonly SharedDataContainer sm_SharedData = new SharedDataContainer();

        /// <summary>
        ///   Maximum pipe response timeout in milliseconds.
        ///   Note: The UI of the add-on has its own timeout.
        ///         Changing this value has no effect onto the UI's timeout.
        /// </summary>
        private static int sm_PipeResponseTimeout = 10 * 60 * 1000;

        /// <summary>
        /// The logger is named after the short type name.
        /// </summary>
        private static readonly ILog sm_Log = LogManager.GetLogger(LogNames.ShortName(typeof(WcfInstrument)));

        #endregion

        #region Constructor

        /// <summary>
        ///   Create a WcfInstrument without being logged in. Must only be used by the unit tests.
        /// </summary>
        internal WcfInstrument()
        {
            m_Id = Guid.NewGuid();
            m_PropertyValueLock = new object();
        }

        /// <summary>
        ///   Construct a WCF instrument during unit tests.
        /// </summary>
        /// <param name="instrument">
        ///   The instrument to connect.
        /// </param>
        /// <param name="userTransferData">
        ///   The user data to log in.
        /// </param>
        internal WcfInstrument(IInstrumentStatus instrument, LogonUserDataTransferObject userTransferData)
            : this()
        {
            // Direct injection of an instrument and user is allowed only while the unit tests run.
            if (!InstrumentData.ExecutingUnitTests)
            {
                throw new InvalidOperationException(
                    "This constructor must only be called during unit tests!");
            }

            m_Instrument = instrument;
            m_UserLogonData = userTransferData;
        }

        /// <summary>
        ///   This constructor is used to pre-logon the instrument.
        ///   The parameters are checked before an instance of this class is returned.
        /// </summary>
        /// <param name="instrument">
        ///   The instrument.
        /// </param>
        /// <param name="userData">
        ///   The user data.
        /// </param>
        internal WcfInstrument(IInstrumentStatus instrument, LogonUserData userData)
            : this(instrument, new LogonUserDataTransferObject(userData))
        {
        }

        /// <summary>
        ///   Initializes a new instance of the <b>WcfInstrument</b> class.
        /// </summary>
        /// <param name="instrumentName">
        ///   Name of the instrument.
        /// </param>
        /// <param name="userData">
        ///   The user data.
        /// </param>
        /// <exception cref="ArgumentNullException">
        ///   Either <paramref name="instrumentName" /> or <paramref name="userData" />
        ///   is a null reference.
        /// </exception>
        internal WcfInstrument(string instrumentName, LogonUserData userData)
            : this(new InstrumentStatus(instrumentName), new LogonUserDataTransferObject(userData))
        {
        }

        /// <summary>
        ///   Finalizes an instance of the <see cref="WcfInstrument" /> class.
        /// </summary>
        ~WcfInstrument()
        {
            // The finalizer also disconnects, so an instance that is collected without Disconnect
            // still gives up printing ownership and posts its audit entry.
            PerformDisconnect();
        }

        #endregion

        #region Public Static Attributes

        /// <summary>
        ///   Maximum pipe response timeout in milliseconds.
        /// </summary>
        /// <remarks>
        /// <para>
        ///   Note: The added UI has its own timeout.
        ///         Changing this value has no effect on the UI's timeout.
        /// </para>
        /// </remarks>
        internal static int PipeResponseTimeout
        {
            get { return sm_PipeResponseTimeout; }
            // This is static and shared by all instances. A change applies to every later Receive,
            // and the UI keeps its own timeout.
            set { sm_PipeResponseTimeout = value; }
        }

        /// <summary>
        ///   Name of the pipe used by the WCF Instrument Service for general request messages.
        /// </summary>
        internal static string WcfRequestPipeId
        {
            get { return sm_WcfRequestPipeId; }
            // This is static. Changing it redirects the request pipes of all instances.
            set { sm_WcfRequestPipeId = value; }
        }

        /// <summary>
        ///   Name of the pipe used by the WCF Instrument Service for online extracts and other raw data queries.
        /// </summary>
        internal static string RawDataRequestPipeId
        {
            get { return sm_RawDataRequestPipeId; }
            set { sm_RawDataRequestPipeId = value; }
        }

        /// <summary>
        ///   A collection to share data between threads, so no pipe messages need to be used.
        /// </summary>
        internal static SharedDataContainer SharedData
        {
            get { return sm_SharedData; }
        }

        #endregion

        #region Public Attributes

        /// <summary>
        ///   The transferable user data (defined by the client)
        /// </summary>
        internal LogonUserDataTransferObject UserData
        {
            get { return m_UserLogonData; }
        }

        /// <summary>
        ///  Gets the name of the instrument to which this object is connected.
        /// </summary>
        internal string InstrumentName
        {
            get { return m_Instrument.Name; }
        }

        /// <summary>
        ///  Gets the internal ID of this WCF Instrument.
        ///  This is passed to the instrument, so it can identify multiple connections.
        /// </summary>
        internal Guid Id
        {
            get { return m_Id; }
        }

        #endregion

        #region IWcfInstrument Implementation — Session

        /// <summary>
        ///   Connect to a given instrument with logon information.
        /// </summary>
        /// <param name="instrumentName">
        ///   Name of the instrument.
        /// </param>
        /// <param name="logOnUserData">
        ///   XML data contaning the logon information.
        ///   This data is defined by the client.
        /// </param>
        public void Connect(string instrumentName, string logOnUserData)
        {
            if (instrumentName == null)
            {
                ThrowFaultException(new ArgumentNullException("instrumentName"));
            }

            if (logOnUserData == null)
            {
                ThrowFaultException(new ArgumentNullException("logOnUserData"));
            }

            // log on under which ever 'user' was passed back at logon time
            try
            {
                // The XML is parsed first, so malformed logon data fails before any instrument
                // lookup.
                CreateLogonUserData(logOnUserData);

                AssignInstrument(instrumentName);
                LogOn();
            }
            catch
            {
                m_UserLogonData = null;
                m_Instrument = null;

                throw;
            }
        }

        /// <summary>
        ///   Create LogonUserData from XML.
        /// </summary>
        /// <param name="logOnUserData">
        ///   The log on user data.
        /// </param>
        /// <exception cref="FaultException{ArgumentFault}">
        ///   Invalid <paramref name="logOnUserData" /> value.
        /// </exception>
        [SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes",
            Justification = "Only a FaultException can be thrown via WCF.")]
        private void CreateLogonUserData(string logOnUserData)
        {
            try
            {
                LogonUserData userData = new LogonUserData(
                    logOnUserData);

                m_UserLogonData = new LogonUserDataTransferObject(userData);
            }
            catch (Exception exception)
            {
                string message = Properties.Resources.ErrorInvalidLogOnUserData;
                ThrowFaultException(new ArgumentException(message, exception));
            }
        }

        /// <summary>
        ///   Connect the WCF Instrument to an real instrument.
        /// </summary>
        /// <remarks>
        ///   *Note: Implements IWcfInstrument.Connect.
        /// </remarks>
        public ConnectResults Connect2(ConnectParameters parameters)
        {
            // log on under which ever 'user' was passed back at logon time
            if (parameters == null)
            {
                ThrowFaultException(new ArgumentNullException("parameters"));
            }

            // Missing user data is reported as access denied rather than as an argument error.
            if (parameters.UserData == null)
            {
                ThrowAccessDeniedFault(Properties.Resources.ErrorInvalidLogOnUserData);
            }

            m_UserLogonData = parameters.UserData;

            try
            {
                AssignInstrument(parameters.InstrumentName);
                LogOn();
            }
            catch
            {
                m_UserLogonData = null;
                m_Instrument = null;

                throw;
            }

            return new ConnectResults();
        }

        /// <summary>
        ///   Assign an instrument to <see cref="m_Instrument" />.
        /// </summary>
        /// <param name="instrumentName">
        ///   Name of the instrument to assign.
        /// </param>
        /// <exception cref="FaultException{InstrumentServerFault}">
        ///   Any problem connecting with the RTK pipe.
        /// </exception>
        [SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes",
            Justification = "The exception is rethrown in a FaultException.")]
        private void AssignInstrument(string instrumentName)
        {
            try
            {
                // The empty-name check sits inside the try, so it reaches the client as an
                // InstrumentServerFault.
                if (string.IsNullOrEmpty(instrumentName))
                {
                    throw new ArgumentException(Properties.Resources.ErrorEmptyInstrumentName, "instrumentName");
                }

                m_Instrument = RealTimeKernelStatus.Instance.GetInstrument(
                    instrumentName);
            }
            catch (TimeoutException exception)
            {
                ThrowFaultException(exception);
            }
            catch (Exception exception)
            {
                ThrowFaultException(exception);
            }

            // An unknown name gives a null instrument, and that is turned into a fault naming the
            // instrument.
            if (m_Instrument == null)
            {
                string message = string.Format(System.Globalization.CultureInfo.CurrentCulture,
                                               Properties.Resources.ErrorInstrumentNotPresentFormat, instrumentName);

                InstrumentServerFault fault = new InstrumentServerFault(message);
                throw new FaultException<InstrumentServerFault>(fault, message);
            }
        }

        /// <summary>
        ///   Performs a log on with the instrument.
        /// </summary>
        private void LogOn()
        {
            // send log on command to instrument
            InstrumentServerMessage cmd = new InstrumentServerMessage("LogOn");

            PerformControlCommand(cmd, ProcessLogOnResponse);
        }

        /// <summary>
        ///   Process the instrument response for a log on request.
        /// </summary>
        /// <param name="responsePipe">
        ///   Pipe to use for receiving the response.
        /// </param>
        /// <returns>
        ///   No return value. Should be ignored.
        /// </returns>
        private object ProcessLogOnResponse(InstrumentServerPipe responsePipe)
        {
            using (InstrumentServerMessage response = ProcessSimpleControlCommandResponse(responsePipe,
                                                                                           "LogOnResult"))
            {
                // Retrieve the user name
                m_UserName = response.ParameterValue("UserName");
            }

            return null;
        }

        /// <summary>
        /// Disconnects from the instrument.
        /// </summary>
        public void Disconnect()
        {
            PerformDisconnect();
        }

        /// <summary>
        /// Release the printing ownership and take it off our instrument reference.
        /// </summary>
        private void PerformDisconnect()
        {
            if (m_Instrument != null)
            {
                // No audit entry is posted while the service is terminating or during unit tests.
                if (!InstrumentServerServiceWorker.IsTerminating && !InstrumentData.ExecutingUnitTests)
                {
                    // Post an audit trail message that the user has disconnected.
                    const AuditLevel level = AuditLevel.Information;
                    const AuditTrailMessageCategory category = AuditTrailMessageCategory.Information;

                    // The name and the user are copied into locals before m_Instrument is cleared
                    // below, so the background task does not read fields that are about to be
                    // reset.
                    string instrumentName = InstrumentName;
                    // The fallback order is the logged-on name, then the client's user id, then an
                    // empty string.
                    string userName = m_UserName ?? (UserData != null ? UserData.UserId.ToString() : string.Empty);

                    string messageText = string.Format(System.Globalization.CultureInfo.CurrentCulture,
                                                       "WCF: {0} is disconnecting instrument.", userName);

                    // The audit message is posted on a background task, so Disconnect and the
                    // finalizer do not wait on the pipe.
                    Task.Run(() => PipeMessageDispatcher.LogAuditTrailMessageAsync(
                                                              instrumentName, messageText, level, category));
                }

                // This controller's printing ownership is released before the instrument reference
                // is dropped. Without this, another controller could stay blocked from printing.
                m_Instrument.Data.ReleasePrintingOwnership(m_Id);
                m_Instrument = null;
            }

            // These are cleared even when no instrument was assigned, so Disconnect can be called
            // more than once.
            m_UserLogonData = null;
            m_RetrievedPropertyValues = null;
        }

        /// <summary>
        /// Version number of the Instrument Server.
        /// </summary>
        public int InterfaceVersion()
        {
            // This is the interface version reported to clients. Change it when the contract
            // changes.
            return 8;
        }

        #endregion

        #region IWcfInstrument Implementation — Reading

        /// <summary>
        /// Get the instrument symbols.
        /// </summary>
        /// <param name="id">
        /// The id of the last symbol update.
        /// </param>
        /// <returns>
        /// An empty string if the ids are the same, the symbol tree as XML otherwise.
        /// </returns>
        /// <remarks>
        /// <para>
        ///   To avoid deadlocks at this place, no commands are sent to the instrument,
        ///   but the information is directly retrieved from teh instrument object.
        /// </para>
        /// </remarks>
        string IWcfInstrument.GetSymbols(Guid id)
        {
            if (UserData == null)
            {
                ThrowAccessDeniedFault(Properties.Resources.ErrorNoUser);
            }

            try
            {
                string symbols = m_Instrument.ClientSymbols().CreateNavigator().OuterXml;

                // If the symbol IDs are the same, return an empty string,
                // because this indicates that no change occured.
                Guid resultId = symbols.ToComparableGuid();
                // The symbol XML is reduced to a Guid and compared with the client's id. An equal
                // id means nothing changed, and an empty string is returned.
                return resultId == id ? string.Empty : symbols;
            }
            catch (FaultException<ConfigurationChangedFault>)
            {
                // Configuration changes reach the client as their own fault type and are not
                // wrapped.
                throw;
            }
            catch (Exception exception)
            {
                ThrowFaultException(exception);
                // ThrowFaultException always throws. This throw exists only so the compiler sees
                // that every path ends.
                throw;
            }
        }

        /// <summary>
        /// Gets all instrument property values.
        /// This method is required for compatibility with the former interface.
        /// </summary>
        /// <returns>
        /// The dictionary containing all instrument property values.
        /// </returns>
        Dictionary<string, string> IWcfInstrument.GetAllPropertyValues()
        {
            if (UserData == null)
            {
                ThrowAccessDeniedFault(Properties.Resources.ErrorNoUser);
            }

            try
            {
                Dictionary<string, string> propertyValues = m_Instrument.GetPropertyValues();

                // Remember for future calls to separate changes.
                lock (m_PropertyValueLock)
                {
                    // The snapshot is replaced only if one already exists.
                    if (m_RetrievedPropertyValues != null) // Avoid creation in unit tests.
                    {
                        m_RetrievedPropertyValues = propertyValues;
                    }
                }

                return propertyValues;
            }
            catch (FaultException<ConfigurationChangedFault>)
            {
                throw;
            }
            catch (Exception exception)
            {
                ThrowFaultException(exception);
                throw;
            }
        }

        /// <summary>
        /// Gets instrument property values.
        /// </summary>
        /// <param name="parameters">
        /// Some parameters for this operation.
        /// </param>
        /// <returns>
        /// The dictionary containing all instrument property values.
        /// </returns>
        public Dictionary<string, string> GetPropertyValues(PropertyValuesRequestParameters parameters)
        {
            if (UserData == null)
            {
                ThrowAccessDeniedFault(Properties.Resources.ErrorNoUser);
            }

            try
            {
                Dictionary<string, string> properties = m_Instrument.GetPropertyValues();
                Dictionary<string, string> changedPropertyValues;

                // The diff and the stored snapshot are updated under one lock, so two concurrent
                // calls cannot mix snapshots.
                lock (m_PropertyValueLock)
                {
                    // Changed values are only those that are new or differ from the last snapshot.
                    // Removed keys are not reported. For example, with a snapshot {A=1,B=2} and
                    // current values {A=1,B=3,C=4}, the call returns {B=3,C=4}.
                    if (parameters.GetOnlyChangedValues && m_RetrievedPropertyValues != null)
                    {
                        // Calculate changed properties as difference
                        changedPropertyValues = new Dictionary<string, string>();
                        foreach (KeyValuePair<string, string> pair in properties)
                        {
                            string value;
                            if (!m_RetrievedPropertyValues.TryGetValue(pair.Key, out value) ||
                                value != pair.Value)
                            {
                                changedPropertyValues.Add(pair.Key, pair.Value);
                            }
                        }
                    }
                    else
                    {
                        // Return all, and remember them for future calls to separate changes.
                        changedPropertyValues = properties;
                    }

                    // Remember for future calls to separate changes.
                    if (parameters.GetOnlyChangedValues || m_RetrievedPropertyValues != null)
                    {
                        m_RetrievedPropertyValues = properties;
                    }
                }

                // Custom variable definitions are added after the diff, so they are never compared
                // against the snapshot.
                if (parameters.AddCustomVariableDefinitions)
                {
                    m_Instrument.AddCustomVariableProperties(changedPropertyValues);
                }

                return changedPropertyValues;
            }
            catch (FaultException<ConfigurationChangedFault>)
            {
                throw;
            }
            catch (Exception exception)
            {
                ThrowFaultException(exception);
                throw;
            }
        }

        #endregion

        #region IWcfInstrument Implementation — Writing

        /// <summary>
        ///   Enables (exclusive) DataExchange operation mode of an instrument.
        /// </summary>
        /// <param name="newDxControlOperationMode">
        ///   True if DX control mode shall be enabled; false if disabled.
        /// </param>
        public void SetDxControlOperationMode(bool newDxControlOperationMode)
        {
            InstrumentServerMessage cmd = new InstrumentServerMessage("SetDxControlOperationMode");
            cmd.SetParameter("NewDxControlOperationMode", newDxControlOperationMode);

            PerformQueueCommand(cmd, ProcessSimpleQueueCommandResponse, "SetDxControlOperationModeResult");
        }

        /// <summary>
        ///   Activate or deactivate the pausing the run after each injection for the current SmartStart sequence queue.
        /// </summary>
        /// <param name="pauseAfterEachInjection">
        ///   True to enable pause-after-each-Injection; false to disable it.
        /// </param>
        public void PauseQueueRunAfterEachInjection(bool pauseAfterEachInjection)
        {
            InstrumentServerMessage cmd = new InstrumentServerMessage("PauseQueueRunAfterEachInjection");
            cmd.SetParameter("Pause", pauseAfterEachInjection);

            PerformQueueCommand(cmd, ProcessSimpleQueueCommandResponse, "PauseQueueRunAfterEachInjectionResult");
        }

        /// <summary>
        ///   Skips the current stage.
        /// </summary>
        public void ContinueToNextStage()
        {
            InstrumentServerMessage cmd = new InstrumentServerMessage("ContinueToNextStage");

            PerformQueueCommand(cmd, ProcessSimpleQueueCommandResponse, "ContinueToNextStageResult");
        }

        /// <summary>
        ///   Skip the time remaining in the current injection's program. If the current injection is in pause mode,
        ///   this command will cause the options that apply to the injection (eg. the pause) to be wasted.
        /// </summary>
        public void ContinueToNextInjection()
        {
            InstrumentServerMessage cmd = new InstrumentServerMessage("ContinueToNextInjection");

            PerformQueueCommand(cmd, ProcessSimpleQueueCommandResponse, "ContinueToNextInjectionResult");
        }

        /// <summary>
        /// Sets the transient sequence.
        /// </summary>
        /// <param name="sequence">
        /// The sequence.
        /// </param>
        /// <returns>
        /// The <see cref="SetTransientSequenceResult"/>.
        /// </returns>
        public SetTransientSequenceResult SetTransientSequence(SerializedSequence sequence)
        {
            InstrumentServerMessage cmd = new InstrumentServerMessage("SetTransientSequence");

            if (sequence == null)
            {
                ThrowFaultException(new ArgumentNullException("sequence"));
            }

            // A null or empty sequence is sent without a payload.
            if (sequence.Data() != null && sequence.Data().Length > 0)
            {
                cmd.SetPayload(sequence.Data());
            }

            PerformQueueCommand(cmd, ProcessSimpleQueueCommandResponse, "SetTransientSequenceResult");

            return new SetTransientSequenceResult();
        }

        /// <summary>
        /// Sets a transient instrument method.
        /// </summary>
        /// <param name="method">
        /// The method to set up.
        /// </param>
        /// <returns>
        /// The <see cref="SetTransientInstrumentMethodResult"/>.
        /// </returns>
        public SetTransientInstrumentMethodResult SetTransientInstrumentMethod(SerializedInstrumentMethod method)
        {
            if (method == null)
            {
                ThrowFaultException(new ArgumentNullException("method"));
            }

            InstrumentServerMessage cmd = new InstrumentServerMessage("SetTransientInstrumentMethod");

            // The kind is sent as its integer value. Renumbering the enum would change what the
            // kernel receives.
            cmd.SetParameter("Kind", (int) method.Kind);
            if (method.Data() != null && method.Data().Length > 0)
            {
                cmd.SetPayload(method.Data());
            }

            SetTransientInstrumentMethodResult result;

            // Only an emergency method gets ready check results. It waits for
            // SetEmergencyMethodResult instead of a simple reply.
            if (method.Kind == InstrumentMethodKind.Emergency)
            {
                object readyCheckResult = PerformQueueCommand(cmd, ProcessReadyCheckResponse,
                                                              "SetEmergencyMethodResult");

                ReadyCheckResults resultCollection = readyCheckResult as ReadyCheckResults;

                result = new SetTransientInstrumentMethodResult(resultCollection);
            }
            else
            {
                PerformQueueCommand(cmd, ProcessSimpleQueueCommandResponse, "SetTransientInstrumentMethodResult");
                result = new SetTransientInstrumentMethodResult();
            }

            return result;
        }

        /// <summary>
        /// The set transient injections.
        /// </summary>
        /// <param name="injections">
        /// The injections.
        /// </param>
        /// <returns>
        /// The <see cref="SetTransientInjectionsResult"/>.
        /// </returns>
        public SetTransientInjectionsResult SetTransientInjections(SerializedInjections injections)
        {
            InstrumentServerMessage cmd = new InstrumentServerMessage("SetTransientInjections");

            if (injections == null)
            {
                ThrowFaultException(new ArgumentNullException("injections"));
            }

            if (injections.Data != null && injections.Data.Count > 0)
            {
                // Transfer as shared data.
                Guid dataId = Guid.NewGuid();
                cmd.SetParameter("DataId", dataId.ToString());
                // The injections go to the kernel through the static SharedData container rather
                // than as pipe payload. Only the DataId travels in the message, and nothing here
                // removes the entry.
                SharedData.Add(dataId, injections);
            }
            else
            {
                // With no injection data, only the range is sent: StartIndex and Count.
                cmd.SetParameter("Index", injections.StartIndex);
                cmd.SetParameter("Count", injections.Count);
            }

            PerformQueueCommand(cmd, ProcessSimpleQueueCommandResponse, "SetTransientInjectionsResult");

            return new SetTransientInjectionsResult();
        }

        #endregion

        #region IWcfInstrument Implementation — Locking (Control)

        /// <summary>
        ///   Acquires control of the instrument.
        /// </summary>
        /// <returns>
        ///   Information about the desired task.
        /// </returns>
        public TakeControlResult TakeControl()
        {
            InstrumentServerMessage command = new InstrumentServerMessage("TakeControl");

            object result = PerformControlCommand(command, ProcessTakeControlResponse);

            return result as TakeControlResult;
        }

        /// <summary>
        ///   Process the instrument response of the <c>TakeControl</c> method.
        /// </summary>
        /// <param name="responsePipe">
        ///   Pipe to use for receiving the response.
        /// </param>
        /// <returns>
        ///   The <c>TakeControlResult</c> value.
        /// </returns>
        private static object ProcessTakeControlResponse(InstrumentServerPipe responsePipe)
        {
            InstrumentServerMessage response = responsePipe.Receive(PipeResponseTimeout);
            CheckResponseType(response, "TakeControlResult");

            // Success wins over DifferentUserHasControl. Any other failure throws, and an access
            // denial throws as the access variant.
            bool success = response.ParameterValue("Success", false);
            TakeControlResultFlags takeControlResult;
            if (success)
            {
                takeControlResult = TakeControlResultFlags.Success;
            }
            else if (response.ParameterValue("DifferentUserHasControl", false))
            {
                // When another user holds control, this is a normal result and not a fault.
                takeControlResult = TakeControlResultFlags.DifferentUserHasControl;
            }
            else
            {
                string errorMessage = response.ParameterValue("ErrorMessage");
                if (string.IsNullOrEmpty(errorMessage))
                {
                    errorMessage = Properties.Resources.ErrorUnknown;
                }

                if (response.ParameterValue("AccessDeniedError", false))
                {
                    throw new InstrumentServerAccessDeniedException(errorMessage);
                }

                throw new InstrumentServerException(errorMessage);
            }
            return new TakeControlResult(takeControlResult);
        }

        /// <summary>
        ///   Acquires control of the instrument and take it from another user if required or possible.
        /// </summary>
        /// <returns>
        ///   Information about the desired task.
        /// </returns>
        public TakeControlResult TakeOverControl()
        {
            InstrumentServerMessage cmd = new InstrumentServerMessage("TakeOverControl");

            PerformControlCommand(cmd, ProcessTakeOverControlResponse);

            // Any failure has already thrown inside PerformControlCommand, so reaching this line
            // means success.
            return new TakeControlResult(TakeControlResultFlags.Success);
        }

        /// <summary>
        ///   Process the instrument response for a take over control request.
        /// </summary>
        /// <param name="responsePipe">
        ///   Pipe to use for receiving the response.
        /// </param>
        /// <returns>
        ///   No return value. Should be ignored.
        /// </returns>
        private object ProcessTakeOverControlResponse(InstrumentServerPipe responsePipe)
        {
            ProcessSimpleControlCommandResponse(responsePipe, "TakeOverControlResult");

            return null;
        }

        /// <summary>
        ///   Releases the control of the instrument.
        /// </summary>
        public void ReleaseControl()
        {
            InstrumentServerMessage cmd = new InstrumentServerMessage("ReleaseControl");

            PerformControlCommand(cmd, ProcessReleaseControlResponse);
        }

        /// <summary>
        ///   Process the instrument response for a release of control.
        /// </summary>
        /// <param name="responsePipe">
        ///   Pipe to use for receiving the response.
        /// </param>
        /// <returns>
        ///   No return value. Should be ignored.
        /// </returns>
        private object ProcessReleaseControlResponse(InstrumentServerPipe responsePipe)
        {
            ProcessSimpleControlCommandResponse(responsePipe, "ReleaseControlResult");

            return null;
        }

        /// <summary>
        ///   Sends a control command to the instrument and processes its response.
        /// </summary>
        /// <param name="message">
        ///   The message to send.
        /// </param>
        /// <param name="responseProcessingMethod">
        ///   Method to use for response processing.
        /// </param>
        /// <returns>
        ///   Object returned by the responseProcessingMethod.
        /// </returns>
        [SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes",
            Justification = "Only a FaultException can be thrown via WCF.")]
        private object PerformControlCommand(InstrumentServerMessage message,
                                             ControlCommandResponseMethod responseProcessingMethod)
        {
            object responseResult = null;

            // Without a logged-on user, control commands are rejected before any pipe is opened.
            if (UserData == null)
            {
                ThrowAccessDeniedFault(Properties.Resources.ErrorNoUser);
            }

            try
            {
                // The serialized user travels with every control command so the kernel can check
                // it.
                message.SetParameter("User", Utilities.SerializeToString(UserData));

                // The request pipe and the response pipe are opened together for one command. The
                // response pipe's Id goes into the message before Send, so the kernel knows where
                // to reply; if the order were reversed, the reply would have nowhere to go.
                using (InstrumentServerPipe cmdSender = ConnectedRequestPipe())
                {
                    using (InstrumentServerPipe responsePipe = CreateTemporaryResponsePipe())
                    {
                        message.ResponsePipeId = responsePipe.Id;
                        message.Instrument = InstrumentName;

                        // Send command message to real time kernel pipe
                        cmdSender.Send(message);

                        // Get response.
                        responseResult = responseProcessingMethod(responsePipe);
                    }
                }
            }
            catch (InstrumentServerAccessDeniedException exception)
            {
                ThrowAccessDeniedFault(exception);
            }
            catch (Exception exception)
            {
                ThrowFaultException(exception);
            }

            return responseResult;
        }

        /// <summary>
        ///   Receives the response of a control command and checks it for success.
        /// </summary>
        /// <param name="responsePipe">
        ///   The pipe to receive the response.
        /// </param>
        /// <param name="expectedResponseMessageType">
        ///   The expected message type of the response.
        /// </param>
        /// <returns>
        ///   The received response message.
        /// </returns>
        private static InstrumentServerMessage ProcessSimpleControlCommandResponse(InstrumentServerPipe responsePipe, string expectedResponseMessageType)
        {
            InstrumentServerMessage response = responsePipe.Receive(PipeResponseTimeout);
            CheckResponseType(response, expectedResponseMessageType);
            VerifyControlResultIsSuccess(response);

            return response;
        }

        /// <summary>
        /// This is the same as VerifyResultIsSuccess except that ControlMissing is ignored. A
        /// failed control command is therefore never reported as missing control.
        /// </summary>
        private static void VerifyControlResultIsSuccess(InstrumentServerMessage message)
        {
            bool success = message.ParameterValue("Success", false);
            if (!success)
            {
                string errorMessage = message.ParameterValue("ErrorMessage");
                if (string.IsNullOrEmpty(errorMessage))
                {
                    errorMessage = Properties.Resources.ErrorUnknown;
                }

                if (message.ParameterValue("AccessDeniedError", false))
                {
                    throw new InstrumentServerAccessDeniedException(errorMessage);
                }

                throw new InstrumentServerException(errorMessage);
            }
        }

        #endregion

        #region IWcfInstrument Implementation — Instrument Method Requests

        /// <summary>
        /// Checks the method semantics only.
        /// Can be called by anyone.
        /// </summary>
        /// <param name="methodXml">
        /// Instrument Method as XML document.
        /// </param>
        /// <returns>
        /// Collection of check results.
        /// </returns>
        ReadyCheckResults IWcfInstrument.CheckMethodSemantics(string methodXml)
        {
            return PerformMethodCommand(methodXml, null, "CheckMethodSemantics", PreflightType.Compile);
        }

        /// <summary>
        /// Checks the method semantics only.
        /// Can be called by anyone.
        /// </summary>
        /// <param name="parameters">
        /// The parameters.
        /// </param>
        /// <returns>
        /// Collection of check results.
        /// </returns>
        public ReadyCheckResults CheckMethodSemanticsExtended(SemanticCheckParameters parameters)
        {
            return PerformMethodCommand(
                parameters.InstrumentMethodXml, parameters.CustomVariablesXml, "CheckMethodSemantics", PreflightType.Compile);
        }

        /// <summary>
        /// Returns the errors and warnings after the instrument method has been checked for errors and delivers information about what the instrument is planning to do
        /// </summary>
        /// <param name="methodXml">
        /// Instrument method as XML document
        /// </param>
        /// <returns>
        /// Collection of check results
        /// </returns>
        ReadyCheckResults IWcfInstrument.ReadyCheckMethod(string methodXml)
        {
            return PerformMethodCommand(methodXml, null, "ReadyCheckMethod", PreflightType.Dynamic);
        }

        /// <summary>
        /// Compiles and sets the method for a run and checks for errors.
        /// Can only be called by the owner of the control.
        /// </summary>
        /// <param name="methodXml">
        /// Instrument method.
        /// </param>
        /// <returns>
        /// Collection of check results
        /// </returns>
        ReadyCheckResults IWcfInstrument.CheckAndStartMethod(string methodXml)
        {
            return PerformMethodCommand(methodXml, null, "CheckAndStartMethod", PreflightType.DynamicAndStart);
        }

        /// <summary>
        /// Compiles and sets the method for a run and <b>does not</b> check for errors.
        /// Can only be called by the owner of the control.
        /// </summary>
        /// <param name="methodXml">Instrument Method as XML document</param>
        /// <returns>Collection of check results.</returns>
        ReadyCheckResults IWcfInstrument.ForceStartMethod(string methodXml)
        {
            return PerformMethodCommand(methodXml, null, "ForceStartMethod", PreflightType.DynamicAndStart);
        }

        /// <summary>
        /// Performs the method command and collects return parameters.
        /// </summary>
        /// <param name="methodXml">
        /// Instrument Method as XML document
        /// </param>
        /// <param name="customVariablesXml">
        /// An optional part of the method as XML document.
        /// </param>
        /// <param name="pipeCommand">
        /// The name of the function to test
        /// </param>
        /// <param name="preflightType">
        /// The extent to which tests should be performed
        /// </param>
        /// <returns>
        /// Collection of check results.
        /// </returns>
        [SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes",
            Justification = "Only a FaultException can be thrown via WCF.")]
        private ReadyCheckResults PerformMethodCommand(string methodXml, string customVariablesXml, string pipeCommand, PreflightType preflightType)
        {
            XmlDocument methodDocument = new XmlDocument();
            // With no resolver, external entities and DTDs in the client's method XML are not
            // fetched.
            methodDocument.XmlResolver = null;
            List<ReadyCheckResultItem> resultItemList = new List<ReadyCheckResultItem>();

            try
            {
                if (UserData == null)
                {
                    throw new InvalidOperationException(Properties.Resources.ErrorNoUser);
                }

                methodDocument.LoadXml(methodXml);

                string accessControlList;

                CmDataReader reader = new CmDataReader(methodDocument);
                IMethod method = null;
                // Unknown subclasses in the method XML are skipped rather than rejected.
                method = MethodFactory.Deserialize(reader, SerializationOptions.IgnoreMissingSubclass);
                InstrumentMethodCompiler compiler = new InstrumentMethodCompiler(m_Instrument, method);

                if (!string.IsNullOrEmpty(customVariablesXml))
                {
                    compiler.CustomVariablesXml = customVariablesXml;
                }

                compiler.Compile(preflightType);

                resultItemList.AddRange(from m in compiler.CumulativeErrorsAndWarnings()
                                        select ReadyCheckResultConverter.ToResultItem(m));

                // The access check runs after compiling, so compile errors are already in the
                // list. For ReadyCheckMethod, access problems are added as items; for the other
                // commands they throw.
                accessControlList = CheckAccessForMethodCommand(pipeCommand, resultItemList);

                // If compilation found errors, the instrument is not contacted, and only the
                // compiler and access results are returned.
                if (!compiler.HasErrors)
                {
                    // Call instrument's tests.
                    IEnumerable<IAccessControlEntry> accessControlEntries = null;
                    if (!string.IsNullOrEmpty(accessControlList))
                    {
                        accessControlEntries = AccessControlHelper.StringToAcl(accessControlList);
                    }

                    // A separate DynamicPreflight pipe carries the compiled method and its stream
                    // of ReadyCheckResult messages.
                    using (InstrumentServerPipe tempPipe = new InstrumentServerPipe("DynamicPreflight"))
                    {
                        bool connected = tempPipe.ConnectClientSide(PipeDirection.In, PipeMode.Byte, MethodCommandPipeConnectTimeout);
                        if (!connected)
                        {
                            string message = Properties.Resources.ErrorConnectWcfRequestPipeFailed;
                            throw new InstrumentServerException(message);
                        }

                        InstrumentServerMessage outgoingMessage = compiler.CompiledMethod;
                        outgoingMessage.Type = pipeCommand;

                        // The user and the ACL returned by the access check travel with the
                        // compiled method.
                        PreflightDataMessageCollection.SetUserAndAccess(
                            outgoingMessage, new LogonUserData(UserData), accessControlEntries);

                        // Send initial method to the instrument
                        tempPipe.Send(outgoingMessage);

                        // Get result from initial method execution on the instrument
                        InstrumentServerMessage endMessage;
                        resultItemList.AddRange(CollectReadyCheckResultItems(out endMessage, tempPipe));
                        // The message that ends the ReadyCheckResult stream has to be
                        // CommandResponse.
                        CheckResponseType(endMessage, "CommandResponse");
                    }
                }
            }
            catch (CmSerializationException exception)
            {
                ThrowFaultException(exception);
            }
            catch (ControlMissingException)
            {
                ControlMissingFault fault = new ControlMissingFault();
                sm_Log.Debug(Properties.Resources.ErrorNoInstrumentControl);
                throw new FaultException<ControlMissingFault>(
                    fault, Properties.Resources.ErrorNoInstrumentControl);
            }
            catch (InstrumentServerAccessDeniedException exception)
            {
                ThrowAccessDeniedFault(exception);
            }
            catch (TimeoutException exception)
            {
                // A timeout is reported as a warning item, so the caller still receives the
                // results collected so far.
                const AuditLevel level = AuditLevel.Warning;
                resultItemList.Add(ReadyCheckResultConverter.ToResultItem(exception, level));
            }
            catch (Exception exception)
            {
                // Any other failure is logged and returned as an exception-level item instead of a
                // fault.
                const AuditLevel level = AuditLevel.Error;

                sm_Log.Error(exception.Message, exception);
                resultItemList.Add(ReadyCheckResultConverter.ToResultItem(exception, level));
            }

            return new ReadyCheckResults(resultItemList);
        }

        private string CheckAccessForMethodCommand(string pipeCommand, IList<ReadyCheckResultItem> resultItemList)
        {
            string accessControlList = null;
            // CheckMethodSemantics skips the access check, which is what lets anyone call it. It
            // returns null, so no ACL is attached.
            if (pipeCommand != "CheckMethodSemantics")
            {
                const string collectCommand = "CheckAccessForMethodCommand";

                InstrumentServerMessage commandMessage = new InstrumentServerMessage(collectCommand);
                if (UserData == null)
                {
                    throw new InvalidOperationException(Properties.Resources.ErrorNoUser);
                }

                commandMessage.Instrument = InstrumentName;
                commandMessage.SetParameter("User", Utilities.SerializeToString(UserData));

                using (InstrumentServerPipe cmdSender = ConnectedRequestPipe())
                {
                    // 131072 bytes is 128 KB, twice the 65536-byte default, which leaves room for
                    // a long access control list in the reply.
                    const int responseBufferSizeProposal = AccessCommandResponseBufferSizeProposal; // Proposal 128 KB
                    using (InstrumentServerPipe responsePipe = CreateTemporaryResponsePipe(responseBufferSizeProposal))
                    {
                        // Note: This pipe will be disposed when the instrument has closed the client.
                        commandMessage.ResponsePipeId = responsePipe.Id;

                        // Send command message to real time kernel pipe
                        cmdSender.Send(commandMessage);

                        // Get response.
                        commandMessage = responsePipe.Receive(PipeResponseTimeout);
                        // Only ReadyCheckMethod reports missing control and denial as result
                        // items. Every other command throws instead.
                        bool pipeCommandIsReadyCheckMethod = (pipeCommand == "ReadyCheckMethod");
                        ProcessMethodCommandAccessCheckResult(commandMessage, pipeCommandIsReadyCheckMethod, resultItemList);

                        // The instrument returns its listed access plus our one.
                        accessControlList = commandMessage.ParameterValue("AccessControlList");
                    }
                }
            }
            return accessControlList;
        }

        private static void ProcessMethodCommandAccessCheckResult(
            InstrumentServerMessage message, bool addErrorToResults, IList<ReadyCheckResultItem> resultItemList)
        {
            CheckResponseType(message, "MethodCommandAccessCheckResult");

            VerifyResultIsSuccess(message);

            // Both flags are required in the reply. If either one is missing, an
            // InstrumentServerException is thrown rather than a default being assumed.
            bool? controlMissing = message.ParameterValueAsBool("ControlMissing");
            if (!controlMissing.HasValue)
            {
                ThrowMissingParameter("ControlMissing");
            }

            if (controlMissing.Value)
            {
                if (addErrorToResults)
                {
                    const AuditLevel level = AuditLevel.Warning;
                    string message1 = Properties.Resources.ErrorNoInstrumentControl;
                    resultItemList.Add(new ReadyCheckResultItem(message1, level));
                }
                else
                {
                    throw new ControlMissingException();
                }
            }

            bool? accessDeniedError = message.ParameterValueAsBool("AccessDeniedError");
            if (!accessDeniedError.HasValue)
            {
                ThrowMissingParameter("AccessDeniedError");
            }

            if (accessDeniedError.Value)
            {
                string errorMessage = message.ParameterValue("ErrorMessage");

                if (addErrorToResults)
                {
                    const AuditLevel level = AuditLevel.Error;
                    resultItemList.Add(new ReadyCheckResultItem(errorMessage, level));
                }
                else
                {
                    throw new InstrumentServerAccessDeniedException(errorMessage);
                }
            }
        }

        #endregion

        #region IWcfInstrument Implementation — Instrument Method Commands

        /// <summary>
        /// Checks and starts a SmartX method for a run.
        /// </summary>
        /// <param name="parameters">
        /// What to do with the SmartX methods.
        /// </param>
        /// <returns>
        /// Collection of check results.
        /// </returns>
        public ReadyCheckResults CheckAndStartSmartXMethod(StartSmartXParameters parameters)
        {
            ReadyCheckResults result = PerformSmartXStart("CheckAndStartSmartXMethod", parameters);

            return result;
        }

        /// <summary>
        /// Starts a SmartX method for a run without check.
        /// </summary>
        /// <param name="parameters">
        /// What to do with the SmartX methods.
        /// </param>
        /// <returns>
        /// Collection of check results.
        /// </returns>
        public ReadyCheckResults ForceSmartXMethodStart(StartSmartXParameters parameters)
        {
            ReadyCheckResults result = PerformSmartXStart("ForceSmartXMethodStart", parameters);

            return result;
        }

        /// <summary>
        /// Start the SmartX method as requested.
        /// </summary>
        [SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes",
            Justification = "The error is rethrown as a FaultException.")]
        private ReadyCheckResults PerformSmartXStart(string command, StartSmartXParameters parameters)
        {
            ReadyCheckResults results;
            InstrumentServerMessage cmd = null;

            try
            {
                cmd = new InstrumentServerMessage(command);

                cmd.SetParameter("Operation", (int)parameters.Operation);

                // The URL and the WAN flag are sent only together. Without a URL, only the
                // operation is sent.
                if (parameters.Url != null)
                {
                    cmd.SetParameter("Url", parameters.Url);
                    cmd.SetParameter("IsWanImprovedClient", parameters.IsWanImprovedClient);
                }
            }
            catch (Exception exception)
            {
                ThrowFaultException(exception);
            }

            results = PerformQueueCommand(cmd, ProcessReadyCheckResponse, "StartSmartXResult") as ReadyCheckResults;

            return results;
        }

        #endregion

        #region IWcfInstrument Implementation — Queue Requests

        /// <summary>
        /// Process a request about the state of the Smart Start queue.
        /// </summary>
        /// <param name="message">
        ///   The message to send.
        /// </param>
        /// <param name="responseProcessingMethod">
        ///   Method to use for response processing.
        /// </param>
        /// <param name="responseMessageType">
        /// The response message type that identifies a successful response for this message.
        /// </param>
        /// <returns>
        /// Object returned by the responseProcessingMethod.
        /// </returns>
        [SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes",
            Justification = "Only a FaultException can be thrown via WCF.")]
        private object PerformQueueCommand(InstrumentServerMessage message,
                                           ProcessQueueCommandResponse responseProcessingMethod,
                                           string responseMessageType)
        {
            object responseResult = null;

            try
            {
                if (UserData == null)
                {
                    // The missing-user check is inside the try, so it reaches the client as an
                    // InstrumentServerFault rather than an access denial.
                    throw new InvalidOperationException(Properties.Resources.ErrorNoUser);
                }

                // "GetSequenceQueue" is part of the Get-Command-Group which must not aquire the
                // RTK, so do not send the User data to RTK even if it the user data aprameter
                // is provided but that user does not have the right access control and will be
                // detected by the RTK in the handle method of the
                // "GetSequenceQueue" command. If the user data would be sent to the RTK in this
                // case the check would be done even before the command is really issued.
                if (message.Type != "GetSequenceQueue" &&
                    message.Type != "GetSequenceData")
                {
                    message.SetParameter("User", Utilities.SerializeToString(UserData));                    
                }

                using (InstrumentServerPipe cmdSender = ConnectedRequestPipe())
                {
                    // The response pipe exists before the message is sent, because the kernel
                    // writes to it by the Id set below.
                    using (InstrumentServerPipe responsePipe = CreateTemporaryResponsePipe())
                    {
                        // Note: This pipe will be disposed when the instrument has closed the client.
                        message.ResponsePipeId = responsePipe.Id;
                        message.Instrument = InstrumentName;

                        // Send command message to real time kernel pipe
                        cmdSender.Send(message);

                        // Get response.
                        responseResult = responseProcessingMethod(responsePipe, responseMessageType);
                    }
                }
            }
            catch (ControlMissingException)
            {
                ControlMissingFault fault = new ControlMissingFault();
                sm_Log.Debug(Properties.Resources.ErrorNoInstrumentControl);
                throw new FaultException<ControlMissingFault>(
                    fault, Properties.Resources.ErrorNoInstrumentControl);
            }
            catch (InstrumentServerAccessDeniedException exception)
            {
                ThrowAccessDeniedFault(exception);
            }
            catch (Exception exception)
            {
                ThrowFaultException(exception);
            }

            return responseResult;
        }

        /// <summary>
        /// Process a simple response on a queue request.
        /// </summary>
        /// <param name="responsePipe">
        /// The pipe to receive the response.
        /// </param>
        /// <param name="expectedResponseMessageType">
        /// The expected message type of the response.
        /// </param>
        /// <returns>
        /// No return value.
        /// </returns>
        private static object ProcessSimpleQueueCommandResponse(InstrumentServerPipe responsePipe, string expectedResponseMessageType)
        {
            InstrumentServerMessage response = responsePipe.Receive(PipeResponseTimeout);
            CheckResponseType(response, expectedResponseMessageType);
            VerifyResultIsSuccess(response);

            return null;
        }

        /// <summary>
        /// Add the instrument method or the sequence at the given URI to the Smart Start Queue.
        /// </summary>
        /// <param name="url">
        /// The URI for the method or sequence.
        /// </param>
        [SuppressMessage("Microsoft.Design", "CA1062:ValidateArgumentsOfPublicMethods",
            Justification = "The url is checked.")]
        [SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes",
            Justification = "Only a FaultException can be thrown via WCF.")]
        public void AddSequenceQueueItem(Uri url)
        {
            // The queue can be modified in all states.

            if (url == null)
            {
                ThrowFaultException(new ArgumentNullException("url"));
            }

            // Delegate to other interface operation.
            AddSequenceQueueItemExtended(new AddSequenceQueueItemParameters(url, false));
        }

        /// <summary>
        /// Add the instrument method or the sequence at the given URI to the Smart Start Queue.
        /// </summary>
        /// <param name="parameters">
        /// The parameters for this operation.
        /// </param>
        /// <returns>
        /// The return values of this operation.
        /// </returns>
        [SuppressMessage("Microsoft.Design", "CA1062:ValidateArgumentsOfPublicMethods",
            Justification = "The url is checked.")]
        [SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes",
            Justification = "Only a FaultException can be thrown via WCF.")]
        public AddSequenceQueueItemResults AddSequenceQueueItemExtended(AddSequenceQueueItemParameters parameters)
        {
            InstrumentServerMessage cmd = null;

            if (parameters == null)
            {
                ThrowFaultException(new ArgumentNullException("parameters"));
            }

            // Send a AddSequenceQueueItem command.
            try
            {
                cmd = new InstrumentServerMessage("AddSequenceQueueItem");
                cmd.SetParameter("Url", parameters.Url);
                cmd.SetParameter("IsWanImprovedClient", parameters.IsWanImprovedClient);
            }
            catch (Exception exception)
            {
                ThrowFaultException(exception);
            }

            AddSequenceQueueItemResults resultCollection =
                PerformQueueCommand(cmd, ProcessSimpleQueueCommandResponse, "AddSequenceQueueItemResult") as AddSequenceQueueItemResults;

            return resultCollection;
        }

        /// <summary>
        /// Remove an item from Smart Start Queue.
        /// </summary>
        /// <param name="index">
        /// The index of the item to be removed.
        /// </param>
        /// <param name="eTag">
        /// The unique identifier of the last known version of the queue.
        /// </param>
        public void RemoveSequenceQueueItemAt(int index, string eTag)
        {
            // The queue can be modified in all states.
            InstrumentServerMessage cmd = new InstrumentServerMessage("RemoveSequenceQueueItem");

            // Specify place from which the sequence will be removed.
            cmd.SetParameter("Index", index);
            cmd.SetParameter("ETag", eTag);

            PerformQueueCommand(cmd, ProcessSimpleQueueCommandResponse, "RemoveSequenceQueueItemResult");
        }

        /// <summary>
        /// Move an item within the Smart Start Queue.
        /// </summary>
        /// <param name="currentIndex">The index of the item to be moved.</param>
        /// <param name="newIndex">The new index of the item that will be moved.</param>
        /// <param name="eTag">
        /// The unique identifier of the last known version of the queue.
        /// </param>
        public void MoveSequenceQueueItem(int currentIndex, int newIndex, string eTag)
        {
            // The queue can be modified in all states.
            InstrumentServerMessage cmd = new InstrumentServerMessage("MoveSequenceQueueItem");
            cmd.SetParameter("CurrentIndex", currentIndex);
            cmd.SetParameter("NewIndex", newIndex);
            cmd.SetParameter("ETag", eTag);

            PerformQueueCommand(cmd, ProcessSimpleQueueCommandResponse, "MoveSequenceQueueItemResult");
        }

        /// <summary>
        ///   Updates a specified queue item according to specified parameters.
        /// </summary>
        /// <param name="parameters">
        ///   Parameters for this operation.
        /// </param>
        public void UpdateSequenceQueueItem(QueueItemUpdateParameters parameters)
        {
            if (parameters == null)
            {
                ThrowFaultException(new ArgumentNullException("parameters"));
            }

            InstrumentServerMessage cmd = new InstrumentServerMessage("UpdateSequenceQueueItem");

            cmd.SetParameter("Index", parameters.Index);
            cmd.SetParameter("ETag", parameters.ETag);
            cmd.SetParameter("Equilibrate", parameters.Equilibrate);

            if (parameters.StartTime != null)
            {
                cmd.SetParameter("StartTime", parameters.StartTime.Value);
            }
            if (null != parameters.Destination)
            {
                cmd.SetParameter("Destination", parameters.Destination);
            }

            PerformQueueCommand(cmd, ProcessSimpleQueueCommandResponse, "UpdateSequenceQueueItemResult");
        }

        /// <summary>
        /// Resets the state of a historical queue item so it can be re-executed.
        /// </summary>
        /// <param name="index">
        /// The index of the item to be reset.
        /// </param>
        /// <param name="eTag">
        /// The unique identifier of the last known version of the queue.
        /// </param>
        public void ResetSequenceQueueItemState(int index, string eTag)
        {
            InstrumentServerMessage cmd = new InstrumentServerMessage("ResetSequenceQueueItemState");

            cmd.SetParameter("Index", index);
            cmd.SetParameter("ETag", eTag);

            PerformQueueCommand(cmd, ProcessSimpleQueueCommandResponse, "ResetSequenceQueueItemStateResult");
        }

        /// <summary>
        /// Sets the operation to perform when the queue run completes.
        /// </summary>
        /// <param name="operation">The operation.</param>
        public void SetQueueCompletionOperation(QueueCompletionOperation operation)
        {
            InstrumentServerMessage cmd = new InstrumentServerMessage("SetQueueCompletionOperation");
            // The enum goes over the pipe as an int, so its numeric values are part of the
            // protocol.
            cmd.SetParameter("CompletionOperation", (int)operation);

            PerformQueueCommand(cmd, ProcessSimpleQueueCommandResponse, "SetCompletionOperationResult");
        }

        /// <summary>
        ///   Gets the sequence queue.
        /// </summary>
        /// <returns>
        ///   The sequence queue.
        /// </returns>
        public SequenceQueue GetSequenceQueue()
        {
            InstrumentServerMessage cmd = new InstrumentServerMessage("GetSequenceQueue");

            object resultObject = PerformQueueCommand(cmd, ProcessGetQueueResponse, "GetSequenceQueueResult");

            // Get the queue from GetSequencQueue.
            SequenceQueue queue = resultObject as SequenceQueue;
            queue.PrintingOwner = GetPrintingOwner();

            return queue;
        }

        /// <summary>
        /// Process the instrument response for a get Seqeunce queue Request.
        /// </summary>
        /// <param name="responsePipe">
        /// Pipe to use for receiving the response.
        /// </param>
        /// <param name="finalResponseMessageType">
        /// The last message type that was received for this command and has caused this method to be called.
        /// </param>
        /// <returns>
        /// The resulting sequence queue.
        /// </returns>
        private object ProcessGetQueueResponse(InstrumentServerPipe responsePipe, string finalResponseMessageType)
        {
            InstrumentServerMessage response = null;

            // The queue items and then the recent history arrive as consecutive runs of messages.
            // The first message that does not match the item run is handed on through ref, and it
            // becomes the start of the history run.
            List<SequenceQueueItem> queueItems = CreateQueueItems(responsePipe, ref response, "SequenceQueueItem");
            // After the history run, response holds the final message, which is checked below.
            List<SequenceQueueItem> recentHistory = CreateQueueItems(responsePipe, ref response, "SequenceQueueRecentItem");

            // Only now is response the final reply. If a type arrives out of order, for example a
            // history message before any queue item, the type check fails here.
            CheckResponseType(response, finalResponseMessageType);
            VerifyResultIsSuccess(response);

            string eTag = response.ParameterValue("ETag");
            int state = response.ParameterValue("State", 0);
            int completionOperation = response.ParameterValue("CompletionOperation", 0);
            SequenceQueue queue = new SequenceQueue(queueItems, eTag, (QueueState)state, (QueueCompletionOperation)completionOperation, recentHistory);

            AssignEmergencyMethod(queue, response);

            // The final message is disposed here, because CreateQueueItems leaves it open.
            response.Dispose();
            return queue;
        }

        /// <summary>
        /// Create a list of <see cref="SequenceQueueItem"/>s out of a sequence of messages read from a pipe.
        /// The function calls the pipe's receive method for each message.
        /// If we already have a message, e.g. to determine if we have queue items, we can also use the <paramref name="message"/> parameter.
        /// </summary>
        /// <param name="responsePipe">
        /// The pipe that should be used to receive messages from.
        /// </param>
        /// <param name="message">
        /// The message that was alredy received.
        /// <para>
        /// <b>Note</b> that this parameter may be null. In that case the method shall call the receive method to get the first message.
        /// </para>
        /// </param>
        /// <param name="messageType">
        /// The message type of the messages that should be received.
        /// </param>
        /// <returns>
        /// The list of <see cref="SequenceQueueItem"/>s.
        /// </returns>
        private static List<SequenceQueueItem> CreateQueueItems(InstrumentServerPipe responsePipe, ref InstrumentServerMessage message, string messageType)
        {
            List<SequenceQueueItem> items = new List<SequenceQueueItem>();

            // Only the first run needs its own Receive. The second run starts from the message the
            // first run stopped on.
            if (message == null)
            {
                message = responsePipe.Receive(PipeResponseTimeout);
                VerifyResponseIsNotNull(message);
            }

            // Each item message is disposed as soon as it is converted. The loop exits holding the
            // first message of a different type, which is left undisposed for the caller.
            while (message.Type == messageType)
            {
                SequenceQueueItem queueItem = CreateQueueItem(message);

                message.Dispose();

                items.Add(queueItem);

                message = responsePipe.Receive(PipeResponseTimeout);
                VerifyResponseIsNotNull(message);
            }
            return items;
        }

        /// <summary>
        /// Create a queue item from a message payload.
        /// </summary>
        /// <param name="message">
        /// The message.
        /// </param>
        /// <returns>
        /// The <see cref="SequenceQueueItem"/>.
        /// </returns>
        internal static SequenceQueueItem CreateQueueItem(InstrumentServerMessage message)
        {
            SequenceQueueItem queueItem;
            using (System.IO.MemoryStream stream = new System.IO.MemoryStream(message.Payload()))
            {
                // This flag is passed to ReadKnownObject as its version argument.
                const bool version = true;

                XmlDocument doc = new XmlDocument();

                doc.Load(stream);

                CmDataReader reader = new CmDataReader(doc);

                queueItem = reader.Source.ReadKnownObject<SequenceQueueItem>("SequenceQueueItem", version);
            }
            return queueItem;
        }

        private static void AssignEmergencyMethod(SequenceQueue queue, InstrumentServerMessage message)
        {
            Uri emergencyMethod = message.ParameterValueAsUri("EmergencyMethod");
            queue.EmergencyMethod.OriginalUrl = emergencyMethod;
            // The local URL is read only when an original emergency URL exists. Otherwise it is
            // left as the queue created it.
            if (emergencyMethod != null)
            {
                queue.EmergencyMethod.LocalUrl = message.ParameterValueAsUri("EmergencyMethodLocalUrl");
            }
        }

        /// <summary>
        /// Check the sequence queue for problems.
        /// </summary>
        /// <returns>
        /// A collection of problems in the queue.
        /// </returns>
        public ReadyCheckResults CheckSequenceQueue()
        {
            ReadyCheckResults results = PerformReadyCheckCommand("CheckSequenceQueue");

            return results;
        }

        /// <summary>
        /// Checks and starts processing of the queue.
        /// For this the caller must have control over the instrument.
        /// </summary>
        /// <returns>
        /// A collection of problems in the queue.
        /// </returns>
        /// <remarks>
        /// <para>
        /// This wevice method was called CheckAndStartQueue in the CMS API.
        /// </para>
        /// </remarks>
        public ReadyCheckResults CheckAndStartSequenceQueue()
        {
            ReadyCheckResults results = PerformReadyCheckCommand("CheckAndStartSequenceQueue");

            return results;
        }

        /// <summary>
        /// Checks and starts processing of the queue.
        /// For this the caller must have control over the instrument.
        /// </summary>
        /// <returns>
        /// A collection of problems in the queue.
        /// </returns>
        /// <remarks>
        /// <para>
        /// This wevice method was called ForceStartQueue in the CMS API.
        /// </para>
        /// </remarks>
        public ReadyCheckResults ForceSequenceQueueStart()
        {
            ReadyCheckResults results = PerformReadyCheckCommand("ForceSequenceQueueStart");

            return results;
        }

        /// <summary>
        /// Perform the command at the given message pipe.
        /// </summary>
        /// <param name="command">
        /// The command to execute.
        /// </param>
        /// <returns>
        /// Empty list of ReadyCheckResults in case of successful run or list of errors and warnings in case of error.
        /// </returns>
        private ReadyCheckResults PerformReadyCheckCommand(string command)
        {
            ReadyCheckResults results;

            InstrumentServerMessage cmd = new InstrumentServerMessage(command);

            results = PerformQueueCommand(cmd, ProcessReadyCheckResponse, "ReadyCheckResponse") as ReadyCheckResults;

            return results;
        }

        /// <summary>
        /// Process the response to a ready check command.
        /// </summary>
        /// <param name="responsePipe">
        /// The pipe to use for response messages.
        /// </param>
        /// <param name="finalResponseMessageType">
        /// The final message type, i.e. the one that indicates a successful termination.
        /// </param>
        /// <returns>
        /// A collection containing <see cref="ReadyCheckResultItem"/>s.
        /// </returns>
        private object ProcessReadyCheckResponse(InstrumentServerPipe responsePipe, string finalResponseMessageType)
        {
            bool startedQueue = false;
            List<ReadyCheckResultItem> resultItems = null;

            try
            {
                InstrumentServerMessage response;
                resultItems = CollectReadyCheckResultItems(out response, responsePipe);

                CheckResponseType(response, finalResponseMessageType);

                // ControlMissing is checked before AccessDeniedError here as well, so the caller's
                // ControlMissingFault takes precedence.
                if (response.ParameterValue("ControlMissing", false))
                {
                    throw new ControlMissingException();
                }

                if (response.ParameterValue("AccessDeniedError", false))
                {
                    string message = response.ParameterValue("ErrorMessage");
                    throw new InstrumentServerAccessDeniedException(message);
                }

                // StartedQueue is read only after both denial checks have passed, so a denied
                // command never reports a started queue.
                startedQueue = response.ParameterValue("StartedQueue", false);
            }
            catch (TimeoutException exception)
            {
                const AuditLevel level = AuditLevel.Warning;

                if (resultItems == null)
                {
                    resultItems = new List<ReadyCheckResultItem>();
                }
                resultItems.Add(ReadyCheckResultConverter.ToResultItem(exception, level));
            }

            return new ReadyCheckResults(resultItems) { StartedSequenceQueue = startedQueue };
        }

        /// <summary>
        /// Stops the Smart Start queue immediately.
        /// </summary>
        public void StopSequenceQueueImmediately()
        {
            PerformStopQueueCommand("StopQueueImmediately");
        }

        /// <summary>
        /// Stops the Smart Start queue after the current injection has finished.
        /// </summary>
        public void StopSequenceQueueAfterCurrentInjection()
        {
            PerformStopQueueCommand("StopQueueAfterCurrentInjection");
        }

        /// <summary>
        /// Stops the Smart Start queue after the current sequence has finished.
        /// </summary>
        public void StopSequenceQueueAfterCurrentSequence()
        {
            PerformStopQueueCommand("StopQueueAfterCurrentSequence");
        }

        /// <summary>
        /// Pause the Smart Start queue immediately after the current injection has finished.
        /// </summary>
        /// <remarks>
        /// The queue can then be continued with the ResumeQueue.
        /// </remarks>
        public void PauseSequenceQueueAfterCurrentInjection()
        {
            PerformStopQueueCommand("PauseQueueAfterCurrentInjection");
        }

        /// <summary>
        /// Resume the Smart Start queue after it has been paused due to a pause trigger.
        /// </summary>
        public void ResumeSequenceQueue()
        {
            InstrumentServerMessage outgoingMessage = new InstrumentServerMessage("ResumeQueue");

            PerformQueueCommand(outgoingMessage, ProcessSimpleQueueCommandResponse, "ResumeQueueResult");
        }

        /// <summary>
        /// Perform the command at the given message pipe.
        /// </summary>
        /// <param name="command">
        /// The command to execute.
        /// </param>
        private void PerformStopQueueCommand(string command)
        {
            InstrumentServerMessage outgoingMessage = new InstrumentServerMessage(command);

            PerformQueueCommand(outgoingMessage, ProcessSimpleQueueCommandResponse, "StopQueueResult");
        }

        /// <summary>
        /// Gets the injection sequence data.
        /// </summary>
        /// <param name="parameters">
        /// The parameters.
        /// </param>
        /// <returns>
        /// The <see cref="SequenceData"/>.
        /// </returns>
        public SequenceData GetSequenceData(SequenceDataRequestParameters parameters)
        {
            InstrumentServerMessage outgoingMessage = new InstrumentServerMessage("GetSequenceData");

            outgoingMessage.SetParameter("Url", parameters.SequenceUri);

            object resultobject = PerformQueueCommand(outgoingMessage, ProcessGetSequenceDataResponse, "GetSequenceDataResult");

            SequenceData seqDataResult = resultobject as SequenceData;

            return seqDataResult;
        }

        /// <summary>
        /// Process a get Sequence data response with RealTime.
        /// </summary>
        /// <param name="responsePipe">
        /// The pipe to receive the response.
        /// </param>
        /// <param name="finalResponseMessageType">
        /// The last message type that was received for this command and has caused this method to be called.
        /// </param>
        /// <returns>
        /// The <see cref="SequenceData"/>.
        /// </returns>
        private object ProcessGetSequenceDataResponse(InstrumentServerPipe responsePipe, string finalResponseMessageType)
        {
            using (InstrumentServerMessage message = responsePipe.Receive(PipeResponseTimeout))
            {
                CheckResponseType(message, finalResponseMessageType);

                VerifyResultIsSuccess(message);

                string idString = message.ParameterValue("SequenceDataId");
                Guid sequenceDataId;
                // A missing or unparsable id gives a null SequenceData without an error.
                if (!string.IsNullOrEmpty(idString) && Guid.TryParse(idString, out sequenceDataId))
                {
                    // The sequence data is taken out of SharedData, so it can be fetched only
                    // once.
                    object result = SharedData.GetAndRemoveData(sequenceDataId);

                    return result;
                }
            }

            return null;
        }

        /// <summary>
        /// Cancel the upload of a file to the queue.
        /// </summary>
        /// <param name="index">
        /// Index of the item to cancel the upload from.
        /// </param>
        /// <param name="eTag">
        /// The unique identifier of the last known version of the queue.
        /// </param>
        /// <exception cref="FaultException{InstrumentServerFault}">
        /// There was a problem with communicating with the pipe.
        /// </exception>
        /// <exception cref="FaultException{ControlMissingFault}">
        /// Caller does not have control of the instrument.
        /// </exception>
        /// <exception cref="FaultException{AccessDeniedFault}">
        /// <para>
        /// The index of the element to remove is either non-existent or the element
        /// already completed and cannot be removed anymore.
        /// </para>
        /// <para>
        /// - or -
        /// </para>
        /// <para>
        /// The queue is not in the correct state to allow queue modification.
        /// </para>
        /// </exception>
        public void CancelSequenceQueueItemUpload(int index, string eTag)
        {
            InstrumentServerMessage outgoingMessage = new InstrumentServerMessage("CancelUploadCommand");

            // Specify place from which the sequence will be removed.
            outgoingMessage.SetParameter("Index", index);
            outgoingMessage.SetParameter("ETag", eTag);

            PerformQueueCommand(outgoingMessage, ProcessSimpleQueueCommandResponse, "CancelUploadCommandResult");
        }

        /// <summary>
        ///   Set or clear the Emergency Method of the SmartStart Queue.
        /// </summary>
        /// <param name="emergencyMethod">
        ///   An emergency method or null.
        /// </param>
        /// <returns>
        ///   Results from possible method check.
        /// </returns>
        /// <remarks>
        ///   The XML that reports the Ready Check results can be the later reported the response to a SmartX run.
        /// </remarks>
        public ReadyCheckResults SetEmergencyMethod(EmergencyMethod emergencyMethod)
        {
            // The method cannot be sent by value to the instrument, but is checked at the proxy side since the URL might be a client side URL.
            // The instrument checks if the method is available and sets its URL when it is not already present.
            if (emergencyMethod == null)
            {
                ThrowFaultException(new ArgumentNullException("emergencyMethod"));
            }

            InstrumentServerMessage cmd = new InstrumentServerMessage("CheckAndSetEmergencyMethod");

            // Without an URL the command is still sent, with no Url parameter.
            if (emergencyMethod.OriginalUrl != null)
            {
                cmd.SetParameter("Url", emergencyMethod.OriginalUrl);
                cmd.SetParameter("IsWanImprovedClient", emergencyMethod.IsWanImprovedClient);
            }

            object readyCheckResult = PerformQueueCommand(cmd, ProcessReadyCheckResponse, "SetEmergencyMethodResult");

            ReadyCheckResults resultCollection = readyCheckResult as ReadyCheckResults;

            return resultCollection;
        }

        #endregion

        #region Online/Recording data handling

        /// <summary>
        ///   Gets the data for the given channels, starting from the given position in the chromatograms.
        /// </summary>
        /// <param name="signalRequests">
        ///   A list of target channels and data retrieval information for each channel.
        /// </param>
        /// <returns>
        ///   A list of <b>SignalData</b> with one entry for each requested channel.
        /// </returns>
        /// <remarks>
        ///  <para>If we are not allowed to contact this channel's data provider
        ///        the returned data contains an error information.</para>
        ///  <para>If we do not yet have a raw data service for this channel
        ///        we will provide no data.
        ///        A raw data service connects to the data service during the instrument connection.
        ///        During this connection it takes its time to do the init and a raw data service
        ///        could be connected even after this interface operation ends.
        ///        This should be available after a timeout, but until then always the
        ///        same new raw data service must be used to avoid blocking of the pipe.</para>
        ///  <para>If we do not contain the channel we will provide no data.
        ///        The channel is not in our provider's list.
        ///        It might be possible that another provider has this one.
        ///        We only call our first (best) provider.</para>
        ///  <para>If we contain the channel, but have no data or wait for connection with the data service the
        ///        channel's state is <see cref="SignalState.Invalid"/>.</para>
        ///  <para>If we contain the channel and have data the channel's state is <see cref="SignalState.Connected"/>.</para>
        /// </remarks>
        [SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes",
            Justification = "Only a FaultException can be thrown via WCF.")]
        public SignalsData GetSignalData(SignalRequests signalRequests)
        {
            int i;
            List<SingleSignalData> signalDataList = null;

            try
            {
                using (InstrumentServerPipe onlineDataPipe = ConnectedOnlineDataPipe())
                {
                    // A null or empty request list switches to fetching every signal of the
                    // current recording.
                    if (signalRequests != null && signalRequests.Count > 0)
                    {
                        signalDataList = new List<SingleSignalData>(signalRequests.Count);

                        for (i = 0; i < signalRequests.Count; i++)
                        {
                            SingleSignalRequest request = signalRequests[i];

                            // Compose instrument message from the interface message.
                            onlineDataPipe.Send(SignalRequestMessage(request, i));

                            // The placeholder keeps SignalValues null, so the first SignalData
                            // message for this index runs Init.
                            signalDataList.Add(new SingleSignalData(request.ChannelName, request.InjectionUrl));
                        }
                    }
                    else
                    {
                        // With no requests, the kernel first reports how many signals the
                        // recording has. One empty placeholder is made per signal, and the
                        // SignalData messages then fill them.
                        string command = "GetRecordingSignals";

                        // Send instrument message to RTK.
                        onlineDataPipe.Send(new InstrumentServerMessage(command, InstrumentName));

                        // Get response.
                        InstrumentServerMessage response = onlineDataPipe.Receive(PipeResponseTimeout);
                        CheckResponseType(response, "GetRecordingSignalsResponse");
                        int recordingSignalCount = response.ParameterValue("SignalCount", 0);

                        signalDataList = new List<SingleSignalData>(recordingSignalCount);
                        for (i = 0; i < recordingSignalCount; i++)
                        {
                            // An empty placeholder has SignalValues null, which makes
                            // ReceiveSignalDataMessages call Init on it.
                            signalDataList.Add(new SingleSignalData());
                        }
                    }

                    ReceiveSignalDataMessages(onlineDataPipe, signalDataList);
                }
            }
            catch (Exception exception)
            {
                ThrowFaultException(exception);
            }

            return new SignalsData(signalDataList);
        }

        /// <summary>
        ///   Gets all available filters as known by the given provider for the at the given URI.
        /// </summary>
        /// <param name="request">
        ///   The request parameters.
        /// </param>
        /// <returns>
        ///   A list of <b>FilterData</b> with one entry for each known filter.
        /// </returns>
        /// <remarks>
        ///  <para>
        ///     The fast way is to go with "GetRecordingFilters"
        ///     since available ScanFilters which contain no data
        ///     are also contained in the recording's data file.
        ///     No peak discovery necessary.
        ///  </para>
        ///  <para>
        ///     Independent of "GetAvailableFilters" we should publish the
        ///     AvailableChannelNames so that clients can process "GetRecordingSignals"
        ///     with the correct number of signal requests right from the start.
        ///     Currently we depend from this call.
        ///  </para>
        ///  <para>
        ///     I would (mainly because the time frames may differ) expect
        ///     a strong coherence between the ScanFilters of a filter set and the ChannelNames.
        ///     That is, if there are many ScanFilters then also many ChannelNames,
        ///     and if one ScanFilter has 1 MRM transition pair then there is only ONE ChannelName.
        ///     We should never publish more ChannelNames then filters, because this would
        ///     result in signal data that does not belong to a ScanFilter.
        ///  </para>
        /// </remarks>
        [SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes",
            Justification = "Only a FaultException can be thrown via WCF.")]
        public FiltersData GetAvailableFilters(SingleFilterRequest request)
        {
            List<SingleFilterData> filtersData = new List<SingleFilterData>();
            sm_Log.Debug("GetAvailableFilters");

            try
            {
                using (InstrumentServerPipe onlineDataPipe = ConnectedOnlineDataPipe())
                {
                    filtersData = new List<SingleFilterData>();

                    // Send instrument message to RTK.
                    onlineDataPipe.Send(FilterRequestMessage(request));

                    ReceiveFilterDataMessages(onlineDataPipe, filtersData);
                }
            }
            catch (Exception exception)
            {
                ThrowFaultException(exception);
            }

            return new FiltersData(filtersData);
        }

        /// <summary>
        ///   Gets the data for the given spectra.
        /// </summary>
        /// <param name="spectraRequests">
        ///   A list of requests.
        /// </param>
        /// <returns>
        ///   The requested data as <b>SpectraData</b>.
        /// </returns>
        /// <remarks>
        ///  <para>If we are not allowed to contact this spectra's data provider
        ///        the returned data contains an error information.</para>
        ///  <para>If we do not yet have a raw data service for this spectra
        ///        we will provide no data.
        ///        A raw data service connects to the data service during the instrument connection.
        ///        During this connection it takes its time to do the init and a raw data service
        ///        could be connected even after this interface operation ends.
        ///        This should be available after a timeout, but until then always the
        ///        same new raw data service must be used to avoid blocking of the pipe.</para>
        ///  <para>If we do not contain the spectra we will provide no data.
        ///        The spectra is not in our provider's list.
        ///        It might be possible that another provider has this one.
        ///        We only call our first (best) provider.</para>
        ///  <para>If we contain the spectra, but have no data or wait for connection with the data service the
        ///        spectra's state is <see cref="SignalState.Invalid"/>.</para>
        ///  <para>If we contain the spectra and have data the spectra's state is <see cref="SignalState.Connected"/>.</para>
        /// </remarks>
        [SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes",
            Justification = "Only a FaultException can be thrown via WCF.")]
        public SpectraData GetSpectraData(SpectraRequests spectraRequests)
        {
            SpectraData spectraData = null;
            try
            {
                using (InstrumentServerPipe onlineDataPipe = ConnectedOnlineDataPipe())
                {
                    // Send instrument message to RTK.
                    if (spectraRequests != null && spectraRequests.Count > 0)
                    {
                        Guid sharedObjectId = Guid.NewGuid();

                        using (InstrumentServerMessage cmdMessage = new InstrumentServerMessage("GetMassSpectra", InstrumentName))
                        {
                            cmdMessage.SetParameter("RequestId", sharedObjectId);

                            // The requests are stored in SharedData under the new id before the
                            // command is sent, so the kernel can look them up in-process by
                            // RequestId instead of receiving them over the pipe.
                            SharedData.Add(sharedObjectId, spectraRequests);

                            onlineDataPipe.Send(cmdMessage);
                        }
                        spectraData = ReceiveMassSpectraData(onlineDataPipe);
                        // The stored requests are removed once the reply has been read, so the
                        // entry does not stay in the static container after this call.
                        SharedData.GetAndRemoveData(sharedObjectId);
                    }
                    else
                    {
                        spectraData = new SpectraData(new List<SingleSpectrumData>());
                    }
                }
            }
            catch (Exception exception)
            {
                ThrowFaultException(exception);
            }

            return spectraData;
        }

        /// <summary>
        ///   Starts online extracts.
        /// </summary>
        /// <param name="onlineExtractRequests">
        ///   Parameters for this opertation.
        /// </param>
        /// <returns>
        ///   Always an empty list of <see cref="ReadyCheckResults" />,
        ///   because this request only sends the commands and will then return,
        ///   leaving the real check to a following data request.
        ///   We cannot wait for the data and we do not want data loss
        ///   on the instrument, because no one calls extracts while data is incoming.
        ///   We cannot definitely know those extracts because at the server,
        ///   they are evaluated later during data reading.
        /// </returns>
        [SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes",
            Justification = "Only a FaultException can be thrown via WCF.")]
        public ReadyCheckResults StartOnlineExtracts(OnlineExtractRequests onlineExtractRequests)
        {
            List<ReadyCheckResultItem> results = new List<ReadyCheckResultItem>();
            // The returned collection is always empty. Only a fault signals failure here.
            ReadyCheckResults collection = new ReadyCheckResults(results);

            try
            {
                // A null request set fails here and is returned as an InstrumentServerFault.
                sm_Log.DebugFormat("WCF call StartOnlineExtracts - {0} requests coming in", onlineExtractRequests.Requests.Count);

                // We need a pipe connection for each extract.
                foreach (SingleOnlineExtractRequest request in onlineExtractRequests.Requests)
                {
                    // Each extract gets its own request and response pipe pair, because a response
                    // pipe has to be closed before the next request goes out.
                    using (InstrumentServerPipe requestPipe = ConnectedRequestPipe())
                    {
                        using (InstrumentServerPipe responsePipe = CreateTemporaryResponsePipe())
                        {
                            InstrumentServerMessage outgoingMessage = StartOnlineExtractRequestMessage(request);
                            outgoingMessage.ResponsePipeId = responsePipe.Id;

                            sm_Log.DebugFormat("WCF call StartOnlineExtracts - sending {0} - {1} to pipe", request.Name, request.FilterPattern);
                            requestPipe.Send(outgoingMessage);

                            // Get response.
                            InstrumentServerMessage response = responsePipe.Receive(PipeResponseTimeout);
                            VerifyResponseIsNotNull(response);
                            VerifyResultIsSuccess(response);
                        }
                    }
                }
            }
            catch (Exception exception)
            {
                ThrowFaultException(exception);
            }

            return collection;
        }

        private InstrumentServerMessage StartOnlineExtractRequestMessage(SingleOnlineExtractRequest request)
        {
            InstrumentServerMessage outgoingMessage = new InstrumentServerMessage("StartOnlineExtract");

            outgoingMessage.Instrument = InstrumentName;
            if (request.InjectionUrl != null)
            {
                outgoingMessage.SetParameter("Url", request.InjectionUrl);
            }

            outgoingMessage.SetParameter("OnlineExtract", request.Name);
            outgoingMessage.SetParameter("TraceType", request.TraceType);
            outgoingMessage.SetParameter("ScanFilter", request.FilterPattern);
            outgoingMessage.SetParameter("SmoothingType", request.SmoothingType);
            outgoingMessage.SetParameter("SmoothingRange", request.SmoothingRange);
            outgoingMessage.SetParameter("Unit", request.Unit);
            outgoingMessage.SetParameter("Evaluate", request.Evaluate);
            outgoingMessage.SetParameter("Persist", request.Persist);

            return outgoingMessage;
        }

        /// <summary>
        /// Create a new pipe connection to connect to the RTK online data pipe.
        /// The pipe is in an undefined state and must not be used for normal communication yet.
        /// </summary>
        /// <exception cref="InstrumentServerException">
        /// The pipe could not be connected.
        /// </exception>
        /// <returns>
        /// The <see cref="InstrumentServerPipe"/>.
        /// </returns>
        private static InstrumentServerPipe ConnectedOnlineDataPipe()
        {
            // Setup the pipe to the Real Time Kernel.
            InstrumentServerPipe requestPipe = new InstrumentServerPipe(RawDataRequestPipeId);

            // Not that the connect sets PipeTransmissionMode.Message in .NET 3.5sp1,
            // which is OK for the instrument server since the InstrumentServerPipe only
            // uses PipeTransmissionMode.Byte explicitly.
            bool isConnected = requestPipe.ConnectClientSide(
                                                             PipeDirection.In, PipeMode.Message, OnlineDataPipeConnectTimeout);

            // The online data pipe waits up to 60000 ms, which is 1 minute.
            if (!isConnected)
            {
                throw new InstrumentServerException(Properties.Resources.ErrorConnectWcfRequestPipeFailed);
            }

            return requestPipe;
        }

        /// <summary>
        ///   Creates a range request <see cref="InstrumentServerMessage" /> for a <see cref="SingleSignalRequest" />. 
        /// </summary>
        /// <param name="request">
        ///   The request.
        /// </param>
        /// <param name="signalIndex">
        ///   The signal index.
        /// </param>
        /// <returns>
        ///   The create request instrument message.
        /// </returns>
        private InstrumentServerMessage SignalRequestMessage(SingleSignalRequest request, int signalIndex)
        {
            InstrumentServerMessage outgoingMessage = new InstrumentServerMessage("GetSignalData");

            outgoingMessage.Instrument = InstrumentName;
            outgoingMessage.SetParameter("SignalIndex", signalIndex);
            outgoingMessage.SetParameter("ChannelName", request.ChannelName);

            if (request.InjectionUrl != null)
            {
                outgoingMessage.SetParameter("InjectionUrl", request.InjectionUrl);
            }

            if (request.StartTime != null)
            {
                outgoingMessage.SetParameter("StartTime", request.StartTime.Value);
            }

            if (request.MaxPointCount != null)
            {
                outgoingMessage.SetParameter("MaxPointCount", request.MaxPointCount.Value);
            }

            return outgoingMessage;
        }

        /// <summary>
        ///   Creates and sends the filter request <see cref="InstrumentServerMessage" /> for a <see cref="SingleFilterRequest" />.
        /// </summary>
        /// <param name="request">
        ///   The request.
        /// </param>
        /// <returns>
        ///   The create request instrument message.
        /// </returns>
        private InstrumentServerMessage FilterRequestMessage(SingleFilterRequest request)
        {
            InstrumentServerMessage outgoingMessage = new InstrumentServerMessage("GetFilterData");
            outgoingMessage.Instrument = InstrumentName;

            if (request.InjectionUrl != null)
            {
                outgoingMessage.SetParameter("InjectionUrl", request.InjectionUrl);
            }

            return outgoingMessage;
        }

        /// <summary>
        ///   Receive the point data.
        /// </summary>
        /// <param name="pipe">
        ///   The pipe to be used for receiving.
        /// </param>
        /// <param name="signalDataList">
        /// The result info of the requested signals.
        /// </param>
        private static void ReceiveSignalDataMessages(InstrumentServerPipe pipe, IList<SingleSignalData> signalDataList)
        {
            if (signalDataList == null || signalDataList.Count == 0)
            {
                return;
            }

            // The RTK pipe sends all signals at once and
            // sends Head, Points, Head, Points, ...
            // Must receive this head here before the next one arrives.
            int pointCount;
            int signalIndex;
            // This loop stops after it handles a message whose SignalIndex is the last list index.
            // With 3 signals it ends once index 2 arrives, so the kernel has to send the last
            // signal's data last. Any message that comes after that stays unread on this pipe.
            do
            {
                using (InstrumentServerMessage response = pipe.Receive(PipeResponseTimeout))
                {
                    CheckResponseType(response, "SignalData");

                    pointCount = response.ParameterValue("PointCount", 0);
                    int? signalIndexValue = response.ParameterValueAsInt("SignalIndex");
                    if (!signalIndexValue.HasValue)
                    {
                        ThrowMissingParameter("SignalIndex");
                    }
                    signalIndex = signalIndexValue.Value;
                    // A SignalIndex outside the list throws ArgumentOutOfRangeException, which the
                    // caller turns into a fault.
                    SingleSignalData signalData = signalDataList[signalIndex];
                    // The first message for a signal initialises its lists, because the
                    // placeholder was created with SignalValues null. Later messages for the same
                    // index only append points.
                    if (signalData.SignalValues == null)
                    {
                        Init(signalData, response, pointCount);
                    }
                    AppendPoints(signalData, response, pointCount);
                }
            } while (signalIndex < signalDataList.Count - 1);
        }

        /// <summary>
        ///   Init the point lists of the given <see cref="SingleSignalData" /> structure by its received message.
        /// </summary>
        /// <param name="signalData">
        ///   The structure to be initialized.
        /// </param>
        /// <param name="message">
        ///   The received message.
        /// </param>
        /// <param name="totalPointCount">
        ///   Total count of points.
        /// </param>
        private static void Init(SingleSignalData signalData, InstrumentServerMessage message, int totalPointCount)
        {
            int? signalState = message.ParameterValueAsInt("SignalState");
            Uri injectionUrl = message.ParameterValueAsUri("InjectionUrl");
            if (!signalState.HasValue)
            {
                ThrowMissingParameter("SignalState");
            }

            signalData.ChannelName = message.ParameterValue("ChannelName");

            if (injectionUrl != null)
            {
                signalData.InjectionUrl = injectionUrl;
            }

            signalData.State = (SignalState)signalState.Value;

            signalData.TimeUnit = message.ParameterValue("TimeUnit");
            signalData.SignalUnit = message.ParameterValue("SignalUnit");

            signalData.Times = new List<double>(totalPointCount);
            signalData.SignalValues = new List<double>(totalPointCount);

            if (signalData.State == SignalState.Error)
            {
                string errorMessage = message.ParameterValue("ErrorMessage");
                signalData.ErrorMessage = errorMessage;
            }
        }

        /// <summary>
        ///   Appends new points from a <c>InstrumentServerMessage</c> to a given <see cref="SingleSignalData" /> structure.
        /// </summary>
        /// <param name="signalData">
        ///   The structure to append the new points.
        /// </param>
        /// <param name="message">
        ///   The received message including the points.
        /// </param>
        /// <param name="pointCount">
        ///   Total count of points.
        /// </param>
        private static void AppendPoints(SingleSignalData signalData, InstrumentServerMessage message, int pointCount)
        {
            if (pointCount > 0)
            {
                string pointsIdString = message.ParameterValue("PointsId");
                // The kernel keeps the points in SharedData and sends only their id. A malformed
                // id makes new Guid throw, and GetSignalData turns that into a fault.
                Guid idValue = new Guid(pointsIdString);

                // GetAndRemoveData takes the points out of the container, so each point batch can
                // be read only once. If nothing of the expected type is stored, no points are
                // added.
                IDataPointList targetValues = SharedData.GetAndRemoveData(idValue) as IDataPointList;

                if (targetValues != null)
                {
                    foreach (DataPoint point in targetValues)
                    {
                        signalData.Times.Add(point.X);
                        signalData.SignalValues.Add(point.Y);
                    }
                }
            }
        }

        /// <summary>
        /// Receive the filters data.
        /// </summary>
        /// <param name="pipe">
        /// The pipe to be used for receiving the point data.
        /// </param>
        /// <param name="filtersData">
        /// The result data.
        /// </param>
        private static void ReceiveFilterDataMessages(InstrumentServerPipe pipe, IList<SingleFilterData> filtersData)
        {
            if (filtersData == null)
            {
                return;
            }

            using (InstrumentServerMessage response = pipe.Receive(PipeResponseTimeout))
            {
                CheckResponseType(response, "FilterData");

                int filterCount = response.ParameterValue("FilterCount", 0);

                AppendFilters(filtersData, response, filterCount);
            }
        }

        /// <summary>
        /// Appends filters from a <c>InstrumentServerMessage</c> to a given <see cref="SingleFilterData"/> list.
        /// </summary>
        /// <param name="filtersData">
        /// The list to append the filter info to.
        /// </param>
        /// <param name="message">
        /// The received message.
        /// </param>
        /// <param name="filterCount">
        /// Total count of filters.
        /// </param>
        private static void AppendFilters(IList<SingleFilterData> filtersData, InstrumentServerMessage message, int filterCount)
        {
            Uri injectionUrl = message.ParameterValueAsUri("InjectionUrl");
            if (filterCount > 0)
            {
                string pointsIdString = message.ParameterValue("FiltersId");

                Guid filtersId = new Guid(pointsIdString);

                // Filter texts are passed in-process by id, like signal points. A missing entry or
                // a wrong type adds no filters.
                IList<string> filters = SharedData.GetAndRemoveData(filtersId) as IList<string>;

                if (filters != null)
                {
                    foreach (string text in filters)
                    {
                        SingleFilterData data = new SingleFilterData(text, injectionUrl);
                        data.State = FilterState.Ready;
                        filtersData.Add(data);
                    }
                }
            }
        }

        /// <summary>
        ///   Retrieves mass spectra.
        /// </summary>
        /// <param name="pipe">
        ///   The pipe to be used for receiving data.
        /// </param>
        /// <returns>
        ///   The spectra data.
        /// </returns>
        private static SpectraData ReceiveMassSpectraData(InstrumentServerPipe pipe)
        {
            Guid sharedObjectId;
            using (InstrumentServerMessage response = pipe.Receive(PipeResponseTimeout))
            {
                CheckResponseType(response, "MassSpectra");
                sharedObjectId = response.ParameterValueAsGuid("SpectraId");
            }

            // The spectra come back through SharedData under the id in the reply. The result is
            // null if nothing of type SpectraData is stored there.
            SpectraData spectraData = SharedData.GetAndRemoveData(sharedObjectId) as SpectraData;
            return spectraData;
        }

        /// <summary>
        ///   Retrieves a native spectral field.
        /// </summary>
        /// <param name="request">
        ///   The request parameters. Fill during server init and kept for all spectra read.
        /// </param>
        /// <returns>
        ///   The requested data.
        /// </returns>
        [SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes",
            Justification = "Only a FaultException can be thrown via WCF.")]
        public NativeSpectralFieldData GetSpectralFieldData(NativeSpectraRequest request)
        {
            List<SingleSpectralFieldData> spectralFieldDataList = new List<SingleSpectralFieldData>();

            try
            {
                using (InstrumentServerPipe onlineDataPipe = ConnectedOnlineDataPipe())
                {
                    // A null request, or one with no channel name, asks for the recording's
                    // spectral fields. In that case only StartIndex is used, as 0.
                    int startIndex = request != null ? request.StartIndex : 0;

                    InstrumentServerMessage cmdMessage;
                    if (request == null || string.IsNullOrEmpty(request.ChannelName))
                    {
                        cmdMessage = new InstrumentServerMessage("GetRecordingSpectralFields", InstrumentName);
                    }
                    else
                    {
                        cmdMessage = new InstrumentServerMessage("GetSpectra", InstrumentName);
                        cmdMessage.SetParameter("ChannelName", request.ChannelName);
                        cmdMessage.SetParameter("MaxSpectraCount", request.MaxSpectraCount);

                        if (request.Injection != null)
                        {
                            cmdMessage.SetParameter("InjectionUrl", request.Injection);
                        }

                        // StartIndex 0 is the kernel's default, so the parameter is left out.
                        if (startIndex != 0)
                        {
                            cmdMessage.SetParameter("StartIndex", startIndex);
                        }
                    }

                    // Send instrument message to RTK.
                    onlineDataPipe.Send(cmdMessage);

                    ReceiveSpectralFieldDataMessages(spectralFieldDataList, onlineDataPipe, startIndex);
                }
            }
            catch (Exception exception)
            {
                ThrowFaultException(exception);
            }

            return new NativeSpectralFieldData(spectralFieldDataList);
        }

        /// <summary>
        /// Retrieves spectral field data messages until the end message arrives.
        /// </summary>
        /// <param name="spectralFieldDataList">
        /// The list that the retrieved spectral field data is appended to.
        /// </param>
        /// <param name="pipe">
        /// The pipe to read the messages from.
        /// </param>
        /// <param name="startIndex">
        /// The index of the first spectrum in the channel.
        /// </param>
        private static void ReceiveSpectralFieldDataMessages(IList<SingleSpectralFieldData> spectralFieldDataList, InstrumentServerPipe pipe, int startIndex)
        {
            bool finish = false;
            do
            {
                using (InstrumentServerMessage response = pipe.Receive(PipeResponseTimeout))
                {
                    // Any other message, a null one included, is treated as the end marker.
                    // CheckResponseType then throws on a timeout or on an unexpected type, and the
                    // loop stops there.
                    if (response != null && response.Type == "SpectralFieldData")
                    {
                        int? signalState = response.ParameterValueAsInt("SignalState");
                        string channelName = response.ParameterValue("ChannelName");
                        string spectraIdString = response.ParameterValue("SpectraId");
                        Uri injectionUrl = response.ParameterValueAsUri("InjectionUrl");
                        IList<RawSpectrum> spectra = null;

                        if (!signalState.HasValue)
                        {
                            ThrowMissingParameter("SignalState");
                        }

                        if (!string.IsNullOrEmpty(spectraIdString))
                        {
                            Guid spectraId = new Guid(spectraIdString);
                            // If no SpectraId is given, spectra stays null and FirstSpectrumIndex
                            // below is 0.
                            spectra = SharedData.GetAndRemoveData(spectraId) as IList<RawSpectrum>;
                        }

                        SingleSpectralFieldData data = new SingleSpectralFieldData(channelName, injectionUrl, spectra);
                        data.State = (SignalState)signalState.Value;
                        if (data.State == SignalState.Error)
                        {
                            data.ErrorMessage = response.ParameterValue("ErrorMessage");
                        }
                        // The requested start index is reported only when spectra were delivered.
                        // For example, StartIndex 50 with spectra gives 50, and without spectra
                        // gives 0.
                        data.FirstSpectrumIndex = spectra != null ? startIndex : 0;
                        data.TimeUnit = response.ParameterValue("TimeUnit");
                        data.ScanUnit = response.ParameterValue("ScanUnit");
                        data.SignalUnit = response.ParameterValue("SignalUnit");
                        data.TotalSpectraCount = response.ParameterValue("TotalSpectraCount", 0);

                        spectralFieldDataList.Add(data);
                    }
                    else
                    {
                        CheckResponseType(response, "SpectralFieldDataEnd");
                        finish = true;
                    }
                }
            } while (!finish);
        }

        /// <summary>
        ///   Reads online audit trail data from the instrument.
        /// </summary>
        /// <param name="request">
        ///   Selection criteria for the expected audit trail data.
        /// </param>
        /// <returns>
        ///   Requested online audit trail data.
        /// </returns>
        [SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes",
            Justification = "Only a FaultException can be thrown via WCF.")]
        public OnlineAuditTrailData GetOnlineAuditTrail(OnlineAuditTrailRequest request)
        {
            IList<AuditTrailMessage> messages = null;
            OnlineAuditTrailData data = null;

            try
            {
                if (request == null)
                {
                    throw new ArgumentNullException("request");
                }

                RawDataRecorderCollection recorders = RawDataThreadDispatcher.Recorders;
                if (recorders != null)
                {
                    AuditTrailRecorder recorder = recorders.GetAuditTrailRecorder(InstrumentName);
                    if (recorder != null)
                    {
                        messages = recorder.OnlineBuffer.GetMessages(request.StartId,
                                                                     request.StartTime,
                                                                     request.MaxMessageCount);
                    }
                }

                // An absent recorder or buffer gives an empty list rather than null.
                if (messages == null)
                {
                    messages = new List<AuditTrailMessage>();
                }

                data = new OnlineAuditTrailData(messages);
            }
            catch (Exception exception)
            {
                ThrowFaultException(exception);
            }

            return data;
        }

        #endregion

        #region Gradient Support

        /// <summary>
        ///   Read a gradient timetable from the instrument.
        /// </summary>
        /// <param name="request">
        ///   Contains the expected ETag.
        /// </param>
        [SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes",
            Justification = "Only a FaultException can be thrown via WCF.")]
        public GradientTimetable GetGradientTimetable(GradientTimetableRequest request)
        {
            // Logical constraint: There cannot be audit trail (GradientStep)
            // messages without a current sequence and injection.

            GradientTimetable result = null;

            try
            {
                if (request == null)
                {
                    throw new ArgumentNullException("request");
                }

                // Send a GetGradientTimetables command
                InstrumentServerMessage cmd = new InstrumentServerMessage("GetGradientTimetable");
                cmd.Instrument = InstrumentName;

                // The ETag is sent only when the client has one, so the kernel can compare it
                // against the current timetable.
                if (!string.IsNullOrEmpty(request.KnownETag))
                {
                    cmd.SetParameter("ETag", request.KnownETag);
                }

                using (InstrumentServerPipe requestPipe = ConnectedRequestPipe())
                {
                    using (InstrumentServerPipe responsePipe = CreateTemporaryResponsePipe())
                    {
                        cmd.ResponsePipeId = responsePipe.Id;
                        requestPipe.Send(cmd);

                        // Get response.
                        InstrumentServerMessage response;
                        // GradientStep messages are gathered until the first message of another
                        // type, which has to be the final result.
                        List<AuditTrailMessage> messages = CollectAuditTrailMessages(out response, responsePipe, "GradientStep");

                        CheckResponseType(response, "GetGradientTimetableResult");
                        VerifyResultIsSuccess(response);

                        string etag = response.ParameterValue("ETag");
                        result = new GradientTimetable(etag, messages);
                    }
                }
            }
            catch (Exception exception)
            {
                ThrowFaultException(exception);
            }

            return result;
        }

        #endregion

        #region Online 3rd-Party Support

        /// <summary>
        /// AutoSRM event data is sent in the 'Request' field and is written to the instrument's AutoSRM data file.
        /// </summary>
        /// <param name="request">
        /// The 3rd party request.
        /// </param>
        /// <returns>
        /// True when the request was an AutoSRM request and has been handled.
        /// </returns>
        /// <exception cref="InstrumentServerException">
        /// Delivery file data was missing in the request.
        /// </exception>
        private bool HandledAutoSrmRequest(Online3rdPartyRequestParameters request)
        {
            // AutoSRM requests are written straight to the instrument's AutoSRM data file, and no
            // kernel command is sent for them. An existing file is overwritten.
            if ("__AutoSRM__" == request.DeviceName)
            {
                if (string.IsNullOrEmpty(request.Request))
                {
                    throw new InstrumentServerException("AutoSRM events data is missing");
                }
                string path = RawDataStorageCommandDispatcher.GetAutoSrmDataPath(InstrumentName);

                using (System.IO.StreamWriter writer = System.IO.File.CreateText(path))
                {
                    writer.Write(request.Request.Decompress());
                }
                return true;
            }

            return false;
        }

        /// <summary>
        ///   Query the data from a method Online 3rd party.
        /// </summary>
        /// <param name="request">
        ///   The query.
        /// </param>
        /// <returns>
        ///   The result.
        /// </returns>
        [SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes",
            Justification = "Only a FaultException can be thrown via WCF.")]
        public Online3rdPartyResponse Online3rdPartyDataPoll(Online3rdPartyRequestParameters request)
        {
            return Online3rdPartyDataExchange(request, false);
        }

        /// <summary>
        ///   Send a command to a method Online 3rd party.
        /// </summary>
        /// <param name="request">
        ///   The command.
        /// </param>
        /// <returns>
        ///   The acknowledge.
        /// </returns>
        [SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes",
            Justification = "Only a FaultException can be thrown via WCF.")]
        public Online3rdPartyResponse Online3rdPartyAction(Online3rdPartyRequestParameters request)
        {
            return Online3rdPartyDataExchange(request, true);
        }

        /// <summary>
        ///   Process the query or command to a method Online 3rd party.
        /// </summary>
        /// <param name="request">
        ///   The query or command.
        /// </param>
        /// <param name="needsControl">
        ///   Whether this requires control (TRUE for action, FALSE for poll).
        /// </param>
        /// <returns>
        ///   The response (empty for action).
        /// </returns>
        private Online3rdPartyResponse Online3rdPartyDataExchange(Online3rdPartyRequestParameters request, bool needsControl)
        {
            Online3rdPartyResponse result = new Online3rdPartyResponse(string.Empty);

            try
            {
                if (request == null)
                {
                    throw new ArgumentNullException("request");
                }

                // A handled AutoSRM request returns the empty response without touching the pipes.
                if (HandledAutoSrmRequest(request))
                {
                    return result;
                }

                InstrumentServerMessage cmd = new InstrumentServerMessage("Online3rdPartyCommand");
                cmd.Instrument = InstrumentName;

                cmd.SetParameter("Online3rdPartyNeedsControl", needsControl);

                // Recipient.
                cmd.SetParameter("Online3rdPartyRecipient", request.DeviceName);

                // Add user information so that RTK can perform sync-request user check.
                cmd.SetParameter("User", Utilities.SerializeToString(UserData));

                // Payload.
                Encoding encoding = Encoding.Unicode;
                // A null Request makes GetBytes throw ArgumentNullException, which ends up as an
                // InstrumentServerFault.
                List<byte> byteList = new List<byte>(encoding.GetBytes(request.Request));
                // The reply is terminated with a UTF-16 null of two zero bytes. For example, "AB"
                // gives 4 bytes plus 2, which is 6 bytes in the payload.
                byteList.AddRange(encoding.GetBytes("\0")); // Terminate the string in managed code at the instrument server.
                cmd.SetPayload(byteList.ToArray());

                using (InstrumentServerPipe requestPipe = ConnectedRequestPipe())
                {
                    using (InstrumentServerPipe responsePipe = CreateTemporaryResponsePipe())
                    {
                        cmd.ResponsePipeId = responsePipe.Id;
                        requestPipe.Send(cmd);

                        // Get response.
                        InstrumentServerMessage response = responsePipe.Receive(PipeResponseTimeout);
                        VerifyResponseIsNotNull(response);
                        VerifyResultIsSuccess(response);

                        byte[] returnByteArray = ExtractPayloadOrDataAttachment(response);

                        if (returnByteArray != null && returnByteArray.Length > 0)
                        {
                            // The data is formatted in XML
                            // if there was a problem, the format is "<Reply><Error>problem</Error></Reply>"
                            // if it's the actual requested data, the format is "<Reply><SurroundingText>all text that was read from the serial device</SurroundingText></Reply>"

                            Encoding enc = Encoding.Unicode; // There must be an encoding specified to and from byte[] here
                            // The reply is decoded as UTF-16, the same encoding the request was
                            // sent in.
                            result.Reponse = enc.GetString(returnByteArray);

                            // A reply that starts with "<Reply><Error>" is turned into an
                            // Online3rdPartyFault carrying the Error element's text. Any other
                            // reply is returned to the client as it is.
                            if (result.Reponse.StartsWith(string.Format("<{0}><{1}>", "Reply", "Error")))
                            {
                                XmlDocument doc = new XmlDocument();
                                doc.LoadXml(result.Reponse);
                                throw new FaultException<Online3rdPartyFault>(
                                    new Online3rdPartyFault(doc.SelectSingleNode(
                                                                                 string.Format("/{0}/{1}",
                                                                                     "Reply", "Error")).InnerText));
                            }
                        }
                    }
                }
            }
            catch (ControlMissingException)
            {
                ControlMissingFault fault = new ControlMissingFault();
                throw new FaultException<ControlMissingFault>(
                    fault, Properties.Resources.ErrorNoInstrumentControl);
            }
            catch (InstrumentServerAccessDeniedException exception)
            {
                ThrowAccessDeniedFault(exception);
            }
            catch (FaultException<Online3rdPartyFault> exception)
            {
                // This rethrow keeps the Online3rdPartyFault from being wrapped as an
                // InstrumentServerFault by the general catch below.
                throw exception;
            }
            catch (Exception exception)
            {
                ThrowFaultException(exception);
            }

            return result;
        }

        internal static byte[] ExtractPayloadOrDataAttachment(InstrumentServerMessage message)
        {
            if (message == null)
            {
                throw new ArgumentNullException("message");
            }

            string attachmentIdString = message.ParameterValue("DataId");

            byte[] result;
            // With no DataId, the data travels inline as the message payload.
            if (string.IsNullOrEmpty(attachmentIdString))
            {
                // Payload
                result = message.Payload();
            }
            else
            {
                // Data attachment
                Guid dataId = new Guid(attachmentIdString);
                // When DataId is set, the bytes come from SharedData and not from the payload.
                // They are removed there, so a second read gives null.
                result = SharedData.GetAndRemoveData(dataId) as byte[];
            }

            return result;
        }

        #endregion

        #region Synchronization & Printing

        /// <summary>
        /// Request to flushing the cache for raw points to the disk.
        /// </summary>
        public void FlushRawData()
        {
            try
            {
                using (InstrumentServerPipe onlineDataPipe = ConnectedOnlineDataPipe())
                {
                    // Send instrument message to RTK.
                    onlineDataPipe.Send(new InstrumentServerMessage("FlushRawData", InstrumentName));

                    InstrumentServerMessage response = onlineDataPipe.Receive(PipeResponseTimeout);
                    CheckResponseType(response, "FlushRawDataResponse");
                    VerifyResultIsSuccess(response);
                }
            }
            catch (Exception exception)
            {
                ThrowFaultException(exception);
            }
        }

        public UpdateReportingSettingsResult UpdateReportingSettings(UpdateReportingSettingsRequest request)
        {
            UpdateReportingSettingsResult result = new UpdateReportingSettingsResult();

            if (UserData == null)
            {
                ThrowAccessDeniedFault(Properties.Resources.ErrorNoUser);
            }

            // The printing ownership is changed only on request. Otherwise the current owner is
            // just reported.
            if (request != null && (request.AcquirePrintingOwnership || request.ReleasePrintingOwnership))
            {
                InstrumentStatusData data = m_Instrument.Data;

                // Get or refresh printing ownership.
                if (request.AcquirePrintingOwnership)
                {
                    // A false return means another controller already owns printing. If this
                    // controller owns it, the call refreshes the ownership.
                    if (data.AcquirePrintingOwnership(m_Id))
                    {
                        // Acquired or refreshed ownership.
                        result.PrintingOwner = PrintingOwner.ThisController;
                    }
                    else
                    {
                        // Disable printing since another IC has ownership.
                        result.PrintingOwner = PrintingOwner.OtherController;
                    }
                }

                // Release printing ownership and return the new one.
                if (request.ReleasePrintingOwnership)
                {
                    // When both flags are set, the release runs last, and its result overwrites
                    // the acquire result.
                    result.PrintingOwner = data.ReleasePrintingOwnership(m_Id);
                }
            }
            else
            {
                // Nothing to do besides returning the printing ownership.
                result.PrintingOwner = GetPrintingOwner();
            }

            return result;
        }

        private PrintingOwner GetPrintingOwner()
        {
            // Return the current printing ownership info.
            if (m_Instrument == null)
            {
                // None means this instance has no instrument. NoOwnerDefined means the instrument
                // has no owner.
                return PrintingOwner.None;
            }

            Guid currentPrintingOwner = m_Instrument.Data.PrintingOwner;
            // An empty Guid stands for no printing owner.
            if (currentPrintingOwner == Guid.Empty)
            {
                return PrintingOwner.NoOwnerDefined;
            }

            if (currentPrintingOwner == m_Id)
            {
                return PrintingOwner.ThisController;
            }

            return PrintingOwner.OtherController;
        }

        #endregion

        #region Pipe Communication

        /// <summary>
        /// Create a new pipe connection to connect to the RTK request pipe.
        /// The pipe is in an undefined state and must not be used for normal communication yet.
        /// </summary>
        /// <exception cref="InstrumentServerException">
        /// The pipe could not be connected.
        /// </exception>
        /// <returns>
        /// The <see cref="InstrumentServerPipe"/>.
        /// </returns>
        private static InstrumentServerPipe ConnectedRequestPipe()
        {
            // Setup the pipe to the Real Time Kernel.
            InstrumentServerPipe requestPipe = new InstrumentServerPipe(WcfRequestPipeId);

            // The request pipe waits up to 300000 ms, which is 5 minutes, to connect. A failed
            // connect throws instead of returning a pipe.
            bool isConnected = requestPipe.ConnectClientSide(
                                                             PipeDirection.InOut, PipeMode.Byte, DataAccessThreadPipeConnectTimeout);

            if (!isConnected)
            {
                throw new InstrumentServerException(Properties.Resources.ErrorConnectWcfRequestPipeFailed);
            }

            return requestPipe;
        }

        internal static InstrumentServerPipe CreateTemporaryResponsePipe()
        {
            // The default reply buffer proposal is 65536 bytes, which is 64 KB.
            return CreateTemporaryResponsePipe(65536);
        }

        /// <summary>
        /// Each response pipe must be closed before the next request goes out over the request
        /// pipe, so every caller opens it in a using block nested inside the request pipe's using
        /// block.
        /// </summary>
        private static InstrumentServerPipe CreateTemporaryResponsePipe(int bufferSizeProposal)
        {
            // Note: The returned pipe needs to be closed by the receiver before the next request is sent over
            // the request pipe. This is required, because only one server instance has been created
            // for the response pipe on the instrument server, using the NamedPipeServerStreamAcl.
            // Pipes created by this method are automatically disposed when the WCF client
            // is closed.
            InstrumentServerPipe responsePipe = InstrumentServerPipe.CreateTemporaryPipe(
                PipeDirection.In, PipeMode.Message, bufferSizeProposal);
            return responsePipe;
        }

        #endregion

        #region Server Errors and Faults

        private static void VerifyResponseIsNotNull(InstrumentServerMessage message)
        {
            if (message == null)
            {
                string message1 = string.Format(System.Globalization.CultureInfo.CurrentCulture,
                                                Properties.Resources.ErrorNoResponseFormat,
                                                PipeResponseTimeout / 1000.0);

                // The timeout is shown in seconds. The default of 600000 ms appears as 600.
                throw new TimeoutException(message1);
            }
        }

        /// <summary>
        /// Check if the given message has a response message type.
        /// </summary>
        /// <param name="message">
        /// The message to check.
        /// </param>
        /// <param name="expectedType">
        /// The expected response message type.
        /// </param>
        /// <exception cref="InstrumentServerException">
        /// The message is not of the expected type.
        /// </exception>
        private static void CheckResponseType(InstrumentServerMessage message, string expectedType)
        {
            VerifyResponseIsNotNull(message);

            if (message.Type != expectedType)
            {
                string message1 = string.Format(System.Globalization.CultureInfo.CurrentCulture,
                                                Properties.Resources.ErrorUnexpectedResponseFormat, message.Type);
                throw new InstrumentServerException(message1);
            }
        }

        private static void VerifyResultIsSuccess(InstrumentServerMessage message)
        {
            bool success = message.ParameterValue("Success", false);
            if (!success)
            {
                string errorMessage = message.ParameterValue("ErrorMessage");
                if (string.IsNullOrEmpty(errorMessage))
                {
                    errorMessage = Properties.Resources.ErrorUnknown;
                }

                // ControlMissing is checked before AccessDeniedError, so a reply with both set
                // becomes a ControlMissingException.
                if (message.ParameterValue("ControlMissing", false))
                {
                    throw new ControlMissingException(errorMessage);
                }

                if (message.ParameterValue("AccessDeniedError", false))
                {
                    throw new InstrumentServerAccessDeniedException(errorMessage);
                }

                throw new InstrumentServerException(errorMessage);
            }
        }

        /// <summary>
        /// This always throws. The messages of the whole inner exception chain are joined into the
        /// fault text, and logging is skipped during unit tests.
        /// </summary>
        private static void ThrowFaultException(Exception exception)
        {
            string message = InstrumentServerException.AllErrorMessages(exception, Environment.NewLine);

            InstrumentServerFault fault = new InstrumentServerFault(message);
            if (!InstrumentData.ExecutingUnitTests)
            {
                sm_Log.Warn(message, exception);
            }

            throw new FaultException<InstrumentServerFault>(fault, message);
        }

        private static void ThrowAccessDeniedFault(string errorMessage)
        {
            AccessDeniedFault fault = new AccessDeniedFault(errorMessage);
            if (!InstrumentData.ExecutingUnitTests)
            {
                sm_Log.Debug(errorMessage);
            }

            throw new FaultException<AccessDeniedFault>(fault, errorMessage);
        }

        private static void ThrowAccessDeniedFault(Exception exception)
        {
            string message = InstrumentServerException.AllErrorMessages(exception, Environment.NewLine);
            sm_Log.Debug(message, exception);
            // The exception is logged with its stack here, and then the message-only overload
            // builds and throws the fault.
            ThrowAccessDeniedFault(message);
        }

        /// <summary>
        /// This always throws, so callers can dereference a nullable value right after the HasValue
        /// check.
        /// </summary>
        private static void ThrowMissingParameter(string parameterName)
        {
            string message = string.Format(System.Globalization.CultureInfo.CurrentCulture,
                                           Resources.ErrorMissingParameterFormat, parameterName);

            throw new InstrumentServerException(message);
        }

        #endregion

        #region Ready Check Results Helpers

        /// <summary>
        /// Collects all result items that were sent by the instrument.
        /// </summary>
        /// <param name="message">
        /// The last received message.
        /// </param>
        /// <param name="responsePipe">
        /// The response pipe where the response are send too.
        /// </param>
        /// <returns>
        /// The result items.
        /// </returns>
        private static List<ReadyCheckResultItem> CollectReadyCheckResultItems(
            out InstrumentServerMessage message, InstrumentServerPipe responsePipe)
        {
            ReadyCheckResultItem resultItem;

            List<ReadyCheckResultItem> resultItemList = new List<ReadyCheckResultItem>();

            try
            {
                do
                {
                    message = responsePipe.Receive(PipeResponseTimeout);
                    // A null message means the receive timed out, which throws TimeoutException
                    // and ends the loop.
                    VerifyResponseIsNotNull(message);

                    // Result items keep coming until another type arrives. That message is
                    // returned through out for the caller to check.
                    if (message.Type == "ReadyCheckResult")
                    {
                        resultItem = ReadyCheckResultConverter.ToResultItem(message);
                        resultItemList.Add(resultItem);
                    }
                } while (message.Type == "ReadyCheckResult");
            }
            catch (System.IO.PipeException exception)
            {
                // 109 is the Win32 broken-pipe error code. Here it is reported with its own
                // message, and every other pipe error is rethrown unchanged.
                if (exception.ErrorCode == 109)
                {
                    throw new InstrumentServerException(Properties.Resources.ErrorBrokenPipeProbablyStop, exception);
                }
                throw;
            }

            return resultItemList;
        }

        #endregion

        #region Audit Trail Helpers

        /// <summary>
        /// Collects all audit trail messages of the given type up to the final response message.
        /// </summary>
        /// <param name="finalResponseMessage">
        /// The final response message.
        /// </param>
        /// <param name="responsePipe">
        /// The response pipe to collect the responses from.
        /// </param>
        /// <param name="auditTrailMessageType">
        /// The audit trail message type to only search messages for with a specific message type.
        /// </param>
        /// <returns>
        /// The list of <see cref="AuditTrailMessage"/>s.
        /// </returns>
        private static List<AuditTrailMessage> CollectAuditTrailMessages(
            out InstrumentServerMessage finalResponseMessage,
            InstrumentServerPipe responsePipe,
            string auditTrailMessageType)
        {
            AuditTrailMessage auditTrailMessage;
            InstrumentServerMessage response;

            List<AuditTrailMessage> auditTrailMessageList = new List<AuditTrailMessage>();

            do
            {
                response = responsePipe.Receive(PipeResponseTimeout);
                // A receive timeout ends the collection with a TimeoutException and no partial
                // result.
                VerifyResponseIsNotNull(response);

                if (response.Type == auditTrailMessageType)
                {
                    auditTrailMessage = AuditTrailMessageConverter.ToAuditTrailMessage(response);
                    auditTrailMessageList.Add(auditTrailMessage);
                }
            } while (response.Type == auditTrailMessageType);

            finalResponseMessage = response;
            return auditTrailMessageList;
        }
        #endregion
    }
}
