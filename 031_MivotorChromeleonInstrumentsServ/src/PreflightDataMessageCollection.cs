using Mivotor.Chromeleon.Data.Exceptions;
using Mivotor.InstrumentServerInterfaces;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.Linq;
using System.Runtime.InteropServices;
using Mivotor.Chromeleon.Common;
using Mivotor.Chromeleon.Common.DataTypes;
using Mivotor.Chromeleon.Common.DataVaultUnavailability;
using Mivotor.Chromeleon.Common.Symbols.Interfaces;
using Mivotor.Chromeleon.Common.UserManagement;
using Mivotor.Chromeleon.Common.UserManagement.AccessControl;
using Mivotor.Chromeleon.Common.UserManagement.Logon;
using Mivotor.Chromeleon.Data;
using Mivotor.Chromeleon.Data.Common;
using Mivotor.Chromeleon.Data.Configuration;
using Mivotor.Chromeleon.Data.DataItems;
using Mivotor.Chromeleon.InstrumentMethod.Interfaces;
using Mivotor.Chromeleon.InstrumentMethod.Interfaces.SmartX;
using Mivotor.Chromeleon.Instruments.Server.Bridge;
using Mivotor.Chromeleon.Instruments.Server.Properties;
using log4net;

namespace Mivotor.Chromeleon.Instruments.Server
{
    /// <summary>
    /// A enumerable class for sending a sequence including its instrument methods
    /// to an instrument.
    /// </summary>
    internal class PreflightDataMessageCollection :
        IEnumerable<InstrumentServerMessage>
    {
        private static readonly ILog sm_Log =
            LogManager.GetLogger(LogNames.ShortName(typeof (PreflightDataMessageCollection)));

        private readonly InstrumentStatus m_Instrument;
        private readonly ISymbolTable m_SymbolTable;
        private string m_Command;
        private readonly ISequence m_Sequence;
        private bool m_AddEquilibrationMethods;
        private EmergencyMethod m_EmergencyMethod;
        private bool m_IsSequenceUpdate;
        private bool m_SequenceIsFirstInQueue = true;

        private readonly PreflightType m_PreflightType;

        private readonly LogonUserData m_UserData;
        private readonly IEnumerable<IAccessControlEntry> m_AccessControlList;
        private bool m_AttachRawDataDriveFreeSpace;

        /// <summary ><para>Creates a new message collection data source to collect all needed
        /// data to send a demand like add sequence to a pipe server.</para></summary>
        /// <param name="instrument">The instrument on which to perform the demand.</param>
        /// <param name="symbolTable">The symbol table that should be used.</param>
        /// <param name="command">The command code like AddSequence or BeginSequenceUpdate</param>
        /// <param name="sequence">The sequence to be sent.</param>
        /// <param name="preflightType">Kind of check or preflight message ready check should fail in.</param>
        /// <param name="userData">Information about user logon on the client.</param>
        /// <param name="accessControlList">Access control entries for access control checking.</param>
        /// <exception cref="ArgumentNullException">instrument or symbolTable
        /// or command or sequence is null.</exception>
        public PreflightDataMessageCollection(InstrumentStatus instrument,
                                              ISymbolTable symbolTable,
                                              string command,
                                              ISequence sequence,
                                              PreflightType preflightType,
                                              LogonUserData userData,
                                              IEnumerable<IAccessControlEntry> accessControlList)
        {
            if (instrument == null)
                throw new ArgumentNullException("instrument");

            // A null symbol table is tolerated only while unit tests run; CreateMessages then
            // falls back to the method's own symbol table when no bridge is set.
            if (symbolTable == null && !InstrumentData.ExecutingUnitTests)
                throw new ArgumentNullException("symbolTable");

            if (command == null)
                throw new ArgumentNullException("command");

            if (sequence == null)
                throw new ArgumentNullException("sequence");

            if (userData == null)
                throw new ArgumentNullException("userData");

            m_Instrument = instrument;
            m_SymbolTable = symbolTable;
            Command = command;
            // Command goes through its property setter so m_IsSequenceUpdate is derived from it;
            // assigning m_Command directly would leave that flag false.
            m_Sequence = sequence;
            m_PreflightType = preflightType;
            m_UserData = userData;
            m_AccessControlList = accessControlList;
            m_AttachRawDataDriveFreeSpace = true;
        }

        /// <summary>
        /// Unique string identifying the instrument.
        /// </summary>
        public string InstrumentName
        {
            get { return m_Instrument.Name; }
        }

        internal InstrumentStatus Instrument
        {
            get { return m_Instrument; }
        }

        /// <summary>
        /// The symbol table to use for symbolic instrument method parameter access.
        /// </summary>
        public ISymbolTable SymbolTable
        {
            get { return m_SymbolTable; }
        }

        private string Command
        {
            get { return m_Command; }

            set
            {
                m_Command = value;
                // Only the exact, case-sensitive text "BeginSequenceUpdate" marks an update, and
                // only then are finished injections sent during enumeration.
                m_IsSequenceUpdate = (value == "BeginSequenceUpdate");
            }
        }

        /// <summary>
        /// The sequence to be sent.
        /// </summary>
        public ISequence Sequence
        {
            get { return m_Sequence; }
        }

        /// <summary>
        /// True if equilibration pre- and post-run methods (if any referenced by SmartX base methods)
        /// are to be passed to the server with the last sequence instrument method.
        /// They are supposed to be sent with the first sequence of a queue.
        /// </summary>
        public bool AddEquilibrationMethods
        {
            get { return m_AddEquilibrationMethods; }
            set { m_AddEquilibrationMethods = value; }
        }

        /// <summary>
        /// <c>true</c> if this sequence is the first one in a multi-sequence queue that is started
        /// because of an instrument server startup command.
        /// Otherwise, it is <c>false</c>.
        /// </summary>
        public bool SequenceIsFirstInQueue
        {
            get { return m_SequenceIsFirstInQueue; }
            internal set { m_SequenceIsFirstInQueue = value; }
        }

        /// <summary>
        /// Instrument method that is to be set asynchronously at instrument.
        /// If it is null it means that no asynchronous instrument method should
        /// be set and the related sequence instrument method should be set
        /// synchronously instead.
        /// </summary>
        public EmergencyMethod EmergencyMethod
        {
            get { return m_EmergencyMethod; }
            set { m_EmergencyMethod = value; }
        }

        /// <summary>
        /// Information about user logon on the client.
        /// Used to perform preflight check with full right checking.
        /// </summary>
        public LogonUserData UserData
        {
            get { return m_UserData; }
        }

        /// <summary>
        /// The access control entries of the user.
        /// Null if a mechanism (e.g. SmartStartup) calls a method so that we don't want to fail
        /// because of insufficient rights.
        /// </summary>
        public IEnumerable<IAccessControlEntry> AccessControlList
        {
            get { return m_AccessControlList; }
        }

        /// <summary>
        /// Attach free space of transient raw data directory of sequence if sequence opens
        /// only running injection do not attach raw data directory free space as we need
        /// no transient raw data directory then.
        /// </summary>
        public bool AttachRawDataDriveFreeSpace
        {
            get { return m_AttachRawDataDriveFreeSpace; }
            set { m_AttachRawDataDriveFreeSpace = value; }
        }

        /// <summary>
        /// Set user and access control information as computed from user rights in
        /// <paramref name="userData"/> and <paramref name="accessControlList"/>.
        /// </summary>
        /// <param name="message">Message in which the user and access information will be set.</param>
        /// <param name="userData">User logon information.</param>
        /// <param name="accessControlList">Access control entries (implicit or explicit declarations of the user's access rights).</param>
        public static void SetUserAndAccess(InstrumentServerMessage message,
                                                   LogonUserData userData,
                                                   IEnumerable<IAccessControlEntry> accessControlList)
        {
            if (message == null)
                throw new ArgumentNullException("message");

            if (userData == null)
                throw new ArgumentNullException("userData");

            // The user name is always sent; each privilege flag below is set only when granted, so
            // an absent parameter means the right is missing.
            message.SetParameter("UserLogOn", userData.User.Name);

            // The thread's current logon is swapped for the message's user so HasPrivilege judges
            // that user, and the finally block puts the previous logon back even if a check
            // throws.
            var oldUserData = LogonData.ThreadLocalLogonUserData;
            try
            {
                // Use message's user logon information for evaluation of user's privileges.
                LogonData.ThreadLocalLogonUserData = userData;

                // calculate values to send
                if (LogonData.HasPrivilege(accessControlList, "ControlInstrument"))
                    message.SetParameter("ControlInstrument", true);

                if (LogonData.HasPrivilege(accessControlList, "QueueControl"))
                    message.SetParameter("QueueControl", true);

                if (LogonData.HasPrivilege(accessControlList, "ControlInstrumentWhileQueueIsRunning"))
                    message.SetParameter("ControlDuringQueueRun", true);

                if (LogonData.HasPrivilege(accessControlList, "ChangePerformanceLimit"))
                    message.SetParameter("ChangePerformanceLimit", true);

                if (LogonData.HasPrivilege(accessControlList, "ChangeQualificationInterval"))
                    message.SetParameter("ChangeQualificationInterval", true);

                if (LogonData.HasPrivilege(accessControlList, "OverrideQualification"))
                    message.SetParameter("OverrideQualification", true);

                if (LogonData.HasPrivilege(accessControlList, "ApproveQualification"))
                    message.SetParameter("ApproveQualification", true);

                if (LogonData.HasPrivilege(accessControlList, "ManualInjection"))
                    message.SetParameter("ManualInjection", true);
            }
            finally
            {
                // Restore user logon information.
                LogonData.ThreadLocalLogonUserData = oldUserData;
            }
        }

        /// <summary>
        /// Create a new <see cref="AddInjection"/> message for transmission to instrument server.
        /// </summary>
        /// <param name="command">Add injection command (e.g. AddInjection).</param>
        /// <param name="instrument">Instrument where injection should be placed.</param>
        /// <param name="injection">Injection to be transformed into a message.</param>
        /// <param name="listIndex">Index of sequence's injection list. If negative, it is computed as index of <paramref name="injection"/> in containing list.</param>
        public static InstrumentServerMessage CreateMessage(
            string command,
            string instrument,
            IInjection injection,
            int listIndex)
        {
            if (command == null)
                throw new ArgumentNullException("command");
            if (string.IsNullOrEmpty(instrument))
                throw new ArgumentException(Resources.ErrorEmptyInstrumentName);
            if (injection == null)
                throw new ArgumentNullException("injection");

            // parameters and calculate parameters are synchronized with Chromeleon
            // in early versions of Chromeleon 6.8
            // (backward compatibility was introduced into unmanaged parts of instrument server
            // but not in this place where they are created anymore
            // in Chromeleon 6.8X versions of communication librarian.
            var msg = new InstrumentServerMessage(command);

            msg.Instrument = instrument;
            msg.SetParameter("LocalUrl", injection.Url);
            if (injection.RedirectInfo.OriginalUrl != null)
                msg.SetParameter("OriginalUrl", injection.RedirectInfo.OriginalUrl);
            msg.SetParameter("Id", injection.Id.ToString()); // ChromID
            if (!string.IsNullOrEmpty(injection.Guid.Value))
                msg.SetParameter("RunId", injection.Guid.Value);
            // A negative index asks for the injection's position in its own list; for example, -1
            // for the third injection gives 2.
            if (listIndex < 0)
                listIndex = injection.ContainingList.IndexOf(injection);
            msg.SetParameter("Number", listIndex);
            msg.SetParameter("Name", injection.Name);
            msg.SetParameter("Position", injection.Position);
            // Optional numeric fields are sent only when both the wrapper and its value exist, so
            // an unset value leaves the parameter out rather than sending zero.
            if ((injection.InjectVolume != null) && (injection.InjectVolume.Value != null))
                msg.SetParameter("InjectVolume", injection.InjectVolume.Value.Value);
            if ((injection.Type != null) && (injection.Type.Value != null))
                msg.SetParameter("Type", ConvertEnum.ToChromeleon6((SampleType)(int)injection.Type));
            if ((injection.Status != null) && (injection.Status.Value != null))
                msg.SetParameter("Status", ConvertEnum.ToChromeleon6((InjectionStatus)(int)injection.Status));
            msg.SetParameter("InstrumentMethod", injection.InstrumentMethodName);
            if (!string.IsNullOrEmpty(injection.ProcessingMethodName.Value))
                msg.SetParameter("ProcessingMethod", injection.ProcessingMethodName);
            if (!string.IsNullOrEmpty(injection.Comment.Value))
                msg.SetParameter("Comment", injection.Comment);
            if (!string.IsNullOrEmpty(injection.ConcentrationLevel.Value))
                msg.SetParameter("CalibrationLevel", injection.ConcentrationLevel);
            if (!string.IsNullOrEmpty(injection.SpikeGroup.Value))
                msg.SetParameter("SpikeGroup", injection.SpikeGroup);
            if ((injection.Weight != null) && (injection.Weight.Value != null))
                msg.SetParameter("Weight", injection.Weight.Value.Value);
            if ((injection.DilutionFactor != null) && (injection.DilutionFactor.Value != null))
                msg.SetParameter("DilutionFactor", injection.DilutionFactor.Value.Value);
            if ((injection.IstdAmount != null) && (injection.IstdAmount.Value != null))
                msg.SetParameter("IstdAmount", injection.IstdAmount.Value.Value);
            if (!string.IsNullOrEmpty(injection.ReplicateId.Value))
                msg.SetParameter("ReplicateId", injection.ReplicateId);
            // Post-acquisition operations are requested only when the processing method has at
            // least one system suitability test.
            if ((injection.ProcessingMethod != null) && (injection.ProcessingMethod.SystemSuitabilityTests != null) &&
                (injection.ProcessingMethod.SystemSuitabilityTests.Count > 0))
                msg.SetParameter("RunPostAcquisitionOperations", true);

            // Signals, spectral fields, MS raw items or audit trail can be added using IInjection.ReadRaw
            if ((injection.Signals.Count > 0) || (injection.SpectralFields.Count > 0) ||
                (injection.MSRawItems.Count > 0) ||
                (injection.AuditTrail != null))
                msg.SetParameter("HasRawData", true);

            // Additional parameters
            if ((injection.NumberOfReinjections != null) && (injection.NumberOfReinjections.Value != null))
                msg.SetParameter("NumberOfReinjections", injection.NumberOfReinjections.Value.Value);
            if ((injection.AutoDilutionRatio != null) && (injection.AutoDilutionRatio.Value != null))
                msg.SetParameter("AutoDilutionRatio", injection.AutoDilutionRatio.Value.Value);
            // Only custom field values are added here; their definitions travel in the separate
            // custom injection variables message.
            AddCustomFieldValues(msg, injection.CustomFieldValues);

            return msg;
        }

        /// <summary>
        /// Create ready-check result messages for an instrument method.
        /// </summary>
        /// <param name="parameters">Contains all method check parameters to be used
        /// consolidated together into one object.</param>
        /// <returns>Errors and warnings as <see cref="InstrumentServerMessage"/>s.</returns>
        [SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes",
            Justification = "An instrument method compilation error should be returned as a ready-check result message.")]
        internal static IList<InstrumentServerMessage> CreateMessages(InstrumentMethodCheckParameters parameters)
        {
            // See also the overload's method ready check messages.
            List<InstrumentServerMessage> result = new List<InstrumentServerMessage>();
            IInstrumentMethod instrumentMethod = parameters.InstrumentMethod;
            InstrumentStatus instrument = parameters.Instrument;

            // Any failure while checking or compiling becomes one compilation-error result instead
            // of an exception, so one bad method does not stop the whole preflight.
            try
            {
                if (parameters.Method == null)
                {
                    parameters.Method = instrumentMethod.Method;
                }
                // The method's own symbol table is used only in unit tests, and only when there is
                // neither a table nor an instrument bridge.
                if (parameters.SymbolTable == null && InstrumentData.ExecutingUnitTests)
                {
                    // Use test symbols in unit tests only if the symbol table is not set and
                    // the InstrumentData.InstrumentBridge is not, i.e. the IInstrumentMethod is not being passed to an Instrument's method checker.
                    if (instrument == null || instrument.InstrumentBridge == null)
                    {
                        // Use the IInstrumentMethod's symbol table only when it is used to create the messages for a unit test without an InstrumentStatus.
                        parameters.SymbolTable = parameters.Method.SymbolTable;
                    }
                }
                AddMessages(result, parameters);
            }
            catch (Exception exception)
            {
                sm_Log.Error(exception.Message, exception);

                // Note that InstrumentMethodCompilationErrorMessage() contains also
                // all exception messages of inner exceptions for detailed diagnosis.
                result.Add(InstrumentMethodCompilationErrorMessage(instrumentMethod, exception));
            }

            // Postprocessing of all result messages
            foreach (InstrumentServerMessage resultMessage in result)
            {
                // Hmm... (details see also PreflightMessageCollection.CreateMessages)
                resultMessage.Instrument = instrument.Name;
            }
            return result;
        }

        /// <summary>
        /// Adds ready-check result messages for the provided instrument method to the given message collection.
        /// </summary>
        /// <param name="messages">Message collection to which the ready-check result messages are appended.  The
        /// collection does not need to be empty.</param>
        /// <param name="parameters">Contains all method check parameters to be used
        /// consolidated together into one object.</param>
        internal static void AddMessages(IList<InstrumentServerMessage> messages,
                                                InstrumentMethodCheckParameters parameters)
        {
            // The GetContents permission is checked before compiling; the exception is thrown so
            // callers turn it into a ready-check error.
            IInstrumentMethod instrumentMethod = parameters.InstrumentMethod;
            {
                // check access control
                InstrumentMethodDataException exception = instrumentMethod.CanPerform(
                    InstrumentMethodAction.CheckOrRun);
                if (exception != null)
                {
                    throw exception;
                }
            }

            var compiler = new InstrumentMethodCompiler(parameters.Instrument, parameters.Method, parameters.SymbolTable);
            compiler.Compile(parameters.PreflightType);

            // With compile errors no compiled method is sent; only the extra instrument-name check
            // and the compiler's own messages are added.
            if (compiler.HasErrors)
            {
                // Complete instrument method (i.e. pump, flow,...) checks that are needed in ready checks
                // but which IM compiler does not support. 
                CheckInstrument(instrumentMethod, parameters.Instrument, messages);
            }
            else
            {
                // No errors - give pipe server the compiled instrument method.
                long timestamp = 0;
                string commandCode = parameters.PreflightCommand;
                Uri originalUrl = parameters.OriginalUrl;

                InstrumentServerMessage compiledInstrumentMethod = compiler.CompiledMethod;
                // An empty or null preflight command falls back to AddInstrumentMethod.
                if (string.IsNullOrEmpty(commandCode))
                {
                    commandCode = "AddInstrumentMethod";
                }
                compiledInstrumentMethod.Type = commandCode;

                if (instrumentMethod.LastUpdateLogEntry != null)
                {
                    // The last-change time is a Windows file time; a method with no update log
                    // entry sends 0.
                    timestamp = instrumentMethod.LastUpdateLogEntry.StartTime.ToFileTime();
                }
                compiledInstrumentMethod.SetParameter("LastChangeTime", timestamp);
                compiledInstrumentMethod.SetParameter("Kind", ConvertEnum.ToUnmanagedValue(parameters.MethodKind));
                compiledInstrumentMethod.SetParameter("Name", instrumentMethod.Name);
                compiledInstrumentMethod.SetParameter("LocalUrl", instrumentMethod.Url);
                if ((originalUrl == null))
                {
                    // method parameter did not override the original URL, use the ones from the IM
                    originalUrl = instrumentMethod.RedirectInfo.OriginalUrl;
                }

                // An original URL is sent only when it differs from the local URL, so a method
                // that was never redirected carries just LocalUrl.
                if ((originalUrl != null) && (originalUrl != instrumentMethod.Url))
                {
                    compiledInstrumentMethod.SetParameter("OriginalUrl", originalUrl);
                }
                if (!string.IsNullOrEmpty(instrumentMethod.Instrument))
                {
                    compiledInstrumentMethod.SetParameter("MethodInstrument", instrumentMethod.Instrument);
                }
                SetUserAndAccess(compiledInstrumentMethod, parameters.UserData,
                                        parameters.AccessControlList);
                messages.Add(compiledInstrumentMethod);
            }

            // Get additional warnings and errors created by the compiler including timed event errors.
            foreach (InstrumentServerMessage warningOrErrorMessage in compiler.CumulativeErrorsAndWarnings())
            {
                warningOrErrorMessage.Type = "AddInstrumentMethodCheckResult";
                warningOrErrorMessage.SetParameter("SourceUri", instrumentMethod.Url);
                messages.Add(warningOrErrorMessage);
            }
        }

        #region IEnumerable/GetEnumerator

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }

        IEnumerator<InstrumentServerMessage> IEnumerable<InstrumentServerMessage>.GetEnumerator()
        {
            return GetEnumerator();
        }

        /// <summary>
        /// Generates the <c>AddSequence</c> pipe messages.
        /// </summary>
        public virtual IEnumerator<InstrumentServerMessage> GetEnumerator()
        {
            // Each instrument method name is compiled and sent once, at the first pending
            // injection that uses it, so it always comes before the injections that need it.
            List<string> methodNames = new List<string>(Sequence.InstrumentMethods.Count);
            IInjectionList injections = Sequence.Injections;
            // The order is equilibration methods, then the sequence header, then custom variable
            // definitions, then methods and injections, then emergency methods, and last
            // FinishSequence.
            foreach (InstrumentServerMessage equilibrationMethodMessage in EquilibrationMessages())
            {
                yield return equilibrationMethodMessage;
            }

            yield return SequenceMessage();

            yield return CustomInjectionVariablesMessage();

            // add instrument methods to pipe data collection
            for (int i = 0; i < injections.Count; i++)
            {
                IInjection injection = injections[i];
                InjectionStatus status = (InjectionStatus)(int)injection.Status;
                // Only idle or waiting injections are sent for running; others are reported as
                // finished, and only on a sequence update.
                if ((status == InjectionStatus.Idle) ||
                    (status == InjectionStatus.Waiting))
                {
                    string instrumentMethodName = injection.InstrumentMethodName;
                    if (!string.IsNullOrEmpty(instrumentMethodName))
                    {
                        if (!methodNames.Contains(instrumentMethodName))
                        {
                            methodNames.Add(instrumentMethodName);
                            // A name that is not in the sequence's method table is still recorded
                            // in methodNames, so it is not looked up again, and its injection is
                            // still sent.
                            if (Sequence.InstrumentMethods.ContainsKey(instrumentMethodName))
                            {
                                IInstrumentMethod instrumentMethod = injection.InstrumentMethod;
                                // no need to wait here - there is a queue in from the pipe manager
                                // that waits for the instrument method response
                                foreach (InstrumentServerMessage instrumentMethodMessage in
                                    CreateMessages(instrumentMethod))
                                {
                                    yield return instrumentMethodMessage;
                                }
                            }
                        }
                    }

                    // The loop index i is passed as the injection number, so numbering follows the
                    // sequence's injection list.
                    yield return AddInjectionMessage(injection, i);
                }
                else
                {
                    if (m_IsSequenceUpdate)
                    {
                        yield return AddFinishedInjectionMessage(injection, i);
                    }
                }
            }

            foreach (InstrumentServerMessage emergencyMethodMessage in EmergencyMethodMessages())
            {
                yield return emergencyMethodMessage;
            }

            // FinishSequence is sent only for AddSequence, never for BeginSequenceUpdate or other
            // commands.
            if (Command == "AddSequence")
            {
                yield return FinishSequenceMessage();
            }
        }

        #endregion

        [SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes",
            Justification = "All possible deserialization and compilation errors should be caught in this function and logged.")]
        private IEnumerable<InstrumentServerMessage> CreateMessages(IInstrumentMethod instrumentMethod)
        {
            if (instrumentMethod == null)
                throw new ArgumentNullException("instrumentMethod");

            List<InstrumentServerMessage> messages = new List<InstrumentServerMessage>();
            try
            {
                InstrumentMethodCheckParameters parameters =
                    new InstrumentMethodCheckParameters(instrumentMethod, m_PreflightType, ProgramKind.InstrumentMethod,
                                                        m_Instrument, UserData, AccessControlList);


                // A null symbol table with no bridge during unit tests means the method's own
                // symbols are used; otherwise the sequence's per-instrument table is always used,
                // even if null.
                if ((SymbolTable == null) && (Instrument.InstrumentBridge == null) && InstrumentData.ExecutingUnitTests)
                {
                    // Use the IInstrumentMethod's symbol table (else no symbols are available) when this method is invoked (SendMessageCollection()) for a unit test
                    // without an InstrumentStatus (at this time, when this method is being invoked, the InstrumentBridge is not set yet, thus this 
                    // property can be used as a difference between normal operation and unit tests).
                    parameters.SymbolTable = parameters.Method.SymbolTable;
                }
                else
                {
                    // Use the sequence's symbol table, which has specific symbols for each instrument and was created in InstrumentBridge.AddSequence,
                    // when executing the unit tests for BridgeTest.SendMessageCollection or in normal operation.
                    parameters.SymbolTable = this.SymbolTable;
                }

                AddMessages(messages, parameters);
            }
            catch (Exception exception)
            {
                sm_Log.Error(exception.Message, exception);

                // Note that InstrumentMethodCompilationErrorMessage() contains also
                // all exception messages of inner exceptions for detailed diagnosis.
                messages.Add(InstrumentMethodCompilationErrorMessage(instrumentMethod, exception));
            }

            // Postprocessing of all result messages
            foreach (InstrumentServerMessage resultMessage in messages)
            {
                // Hmm... (details see also PreflightMessageCollection.CreateMessages)
                resultMessage.Instrument = InstrumentName;
                // Set the IM's name for better traceability.
                resultMessage.SetParameter("Name", instrumentMethod.Name);
            }
            return messages;
        }

        /// <summary>
        /// Check all equilibration methods tied to the sequence's last instrument method
        /// depending on the <see cref="AddEquilibrationMethods"/> property value
        /// and whether <see cref="SequenceIsFirstInQueue"/>.
        /// </summary>
        /// <returns>A collection of messages for an instrument with
        /// zero to n equilibration methods.</returns>
        [SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes",
            Justification =
                "An error (e.g. if the 1st idle injection cannot provide a base method for SmartStartup) should be converted to a ready check error."
            )]
        private IEnumerable<InstrumentServerMessage> EquilibrationMessages()
        {
            List<InstrumentServerMessage> messages = new List<InstrumentServerMessage>();

            // Equilibration methods are added only when requested; an error finding the base
            // method becomes a ready-check message tied to the sequence URL.
            if (AddEquilibrationMethods)
            {
                try
                {
                    IInstrumentMethod baseMethod = SmartXServerUtilities.EquilibrationBaseMethod(Sequence);
                    if (baseMethod != null)
                    {
                        InstrumentMethodCheckParameters parameters =
                            new InstrumentMethodCheckParameters(baseMethod, m_PreflightType, m_Instrument, m_UserData,
                                                                m_AccessControlList);
                        parameters.SymbolTable = this.SymbolTable;

                        // Add messages for post-run method of first base method.
                        SmartXMethodMessages.Add(messages, SmartXMethodType.PostRunAtOriginalState, parameters);

                        // Add messages for pre-run method of first base method.
                        SmartXMethodType smartXMethod = SequenceIsFirstInQueue
                                                            ? SmartXMethodType.PreRunSystemDependent
                                                            : SmartXMethodType.PreRunSystemIndependent;

                        SmartXMethodMessages.Add(messages, smartXMethod, parameters);
                    }
                }
                catch (Exception exception)
                {
                    messages.Add(ReadyCheckResultConverter.ToPipeMessage(exception, InstrumentName, Sequence.Url));
                }
            }

            return messages;
        }

        /// <summary>
        /// Creates a ready-check error message for an instrument method that could not be compiled.
        /// </summary>
        private static InstrumentServerMessage InstrumentMethodCompilationErrorMessage(IInstrumentMethod instrumentMethod,
                                                                                       Exception exception)
        {
            var compilationErrorMessage = new InstrumentServerMessage();
            // Inner exception messages are joined into one line so the user sees the full cause.
            string errors = InstrumentServerException.AllErrorMessagesInOneLine(exception);
            string description = string.Format(CultureInfo.CurrentCulture,
                                               Resources.ErrorInvalidInstrumentMethodFormat, instrumentMethod.Name,
                                               errors);

            compilationErrorMessage.Type = "AddInstrumentMethodCheckResult";
            compilationErrorMessage.SetParameter("Level", ConvertEnum.ToChromeleon6(AuditLevel.Error));
            compilationErrorMessage.SetParameter("Message", description);
            compilationErrorMessage.SetParameter("SourceUri", instrumentMethod.Url);
            return compilationErrorMessage;
        }

        /// <summary>
        /// Check instrument on the instrument to be set in the message.
        /// </summary>
        private static void CheckInstrument(IInstrumentMethod instrumentMethod,
                                                   InstrumentStatus instrument,
                                                   IList<InstrumentServerMessage> messages)
        {
            string instrumentName = instrumentMethod.Instrument;
            string slaveInstrumentName = instrument.Name;

            // Check if the instrument in the message is also the instrument specified in the Instrument field in the method
            if (!string.IsNullOrEmpty(instrumentName) &&
                !instrumentName.Equals(slaveInstrumentName, StringComparison.CurrentCultureIgnoreCase))
            {
                string description = string.Format(CultureInfo.CurrentCulture,
                                                   Resources.ErrorWrongMethodInstrumentFormat, instrumentName);
                // The mismatch is sent as a warning even though the variable is named
                // errorMessage.
                InstrumentServerMessage errorMessage = ReadyCheckResultConverter.ToPipeMessage(slaveInstrumentName,
                                                                                               AuditLevel.Warning,
                                                                                               description,
                                                                                               instrumentMethod.Url);
                errorMessage.Type = "AddInstrumentMethodCheckResult";
                messages.Add(errorMessage);
            }
        }

        /// <summary>
        /// Create a pipe message for a given sequence.
        /// </summary>
        private InstrumentServerMessage SequenceMessage()
        {
            InstrumentServerMessage message = new InstrumentServerMessage(Command, InstrumentName);

            IDataSource dataSource = Sequence.DataSource;

            message.SetParameter("Name", Sequence.Name);
            message.SetParameter("LocalUrl", Sequence.Url);

            if (Sequence.RedirectInfo.OriginalUrl != null)
                message.SetParameter("OriginalUrl", Sequence.RedirectInfo.OriginalUrl);

            if (Sequence.Locked)
                message.SetParameter("Locked", true);

            if (Sequence.ElectronicSignature.Status != SignatureStatus.None)
                message.SetParameter("IsSigned", true);

            if (dataSource != null)
            {
                // The Host property could be null in some unit tests
                if (Sequence.Host != null && Sequence.Host.CurrentTypeVersion >= DataSourceHost.TypeVersionWithUnavailability
                    && !dataSource.IsControllerVault)
                {
                    // Detect vault downtime - but skip it for controller vaults
                    var unavailability = dataSource.GetUnavailability();
                    if (unavailability != null && !unavailability.IsEmpty)
                        message.SetParameter("VaultHasDowntime", true);
                }

                // Report a load-balanced vault (at least two file servers).
                var w7connectionParams = dataSource.ConnectionParameters as Chromeleon7DataVaultConnectionParameters;
                // A vault counts as load-balanced when it has at least two file servers.
                if (w7connectionParams != null && w7connectionParams.FileServers.Count >= 2)
                    message.SetParameter("LocalVaultIsLoadBalanced", true);

            }

            message.SetParameter("InjectionCount", Sequence.Injections.Count);
            message.SetParameter("SequenceInstrument", Sequence.Instrument);
            int i = 0;
            bool isRunning = false;
            // The loop stops at the first waiting or processing injection; idle injections do not
            // mark the sequence as running.
            while (!isRunning && i < Sequence.Injections.Count)
            {
                InjectionStatus status = (InjectionStatus)(int)Sequence.Injections[i].Status;
                isRunning = (status == InjectionStatus.Waiting) || (status == InjectionStatus.Running);
                i++;
            }
            message.SetParameter("IsRunning", isRunning);

            // Send free disk space to prevent disk-full condition.
            if (AttachRawDataDriveFreeSpace && (dataSource != null))
            {
                AddRawDataDriveFreeSpace(message);
            }
            AddCustomFieldsAndValues(message, Sequence.CustomFieldValues);

            return message;
        }

        /// <summary>
        /// Create a pipe message for setting the sequence's custom injection variable definitions.
        /// </summary>
        private InstrumentServerMessage CustomInjectionVariablesMessage()
        {
            string commandName = "AddCustomInjectionVariables";
            InstrumentServerMessage message = new InstrumentServerMessage(commandName, InstrumentName);

            AddCustomFields(message, Sequence.Injections.CustomFields);

            return message;
        }

        /// <summary>
        /// Create a pipe message to finish up extra actions needed for a sequence
        /// e.g. setting the safety valve for SmartStartup.
        /// </summary>
        private InstrumentServerMessage FinishSequenceMessage()
        {
            InstrumentServerMessage message = new InstrumentServerMessage("FinishSequence");
            message.Instrument = InstrumentName;
            return message;
        }

        /// <summary>
        /// Adds the custom fields of the given custom fields collection to the given instrument server message.
        /// </summary>
        private static void AddCustomFields(InstrumentServerMessage message, ICustomFieldCollection customFields)
        {
            int i = 0;
            if (customFields == null)
            {
                return;
            }

            // The filter passes only non-null entries, so indexes stay contiguous, running 0 to
            // n-1 over the fields actually sent.
            foreach (ICustomField field in customFields.Where(field => field is ICustomField))
            {
                Add(message, i, field);
                i++;
            }
        }

        /// <summary>
        /// Adds the given  field to the given instrument server message.
        /// </summary>
        /// <param name="message">The instrument server message where the field is added.</param>
        /// <param name="i">The index of this field (they are numbered 0 to n).</param>
        /// <param name="field">The field to add.</param>
        private static void Add(InstrumentServerMessage message, int i, ICustomField field)
        {
            // The index is formatted with the invariant culture so parameter names such as CVName0
            // and CVType0 do not depend on locale.
            string commandSize = i.ToString(CultureInfo.InvariantCulture);

            string fieldType;
            var typeNumeric = field.TypeDefinition as ITypeNumeric;

            message.SetParameter("CVName" + commandSize, field.ShortName);
            if (typeNumeric != null)
            {
                // A numeric type with no range is sent as a String, matching how its value is sent
                // as a binding value.
                if (typeNumeric.Range == null)
                {
                    fieldType = "String";
                }
                else
                {
                    fieldType = "Numeric";
                    message.SetParameter("CVDigits" + commandSize, typeNumeric.Digits);
                    if (!string.IsNullOrEmpty(typeNumeric.DefaultUnit))
                    {
                        message.SetParameter("CVUnit" + commandSize, typeNumeric.DefaultUnit);
                    }
                }
            }
            else if (field.TypeDefinition is ITypeString)
            {
                fieldType = "String";
            }
            else if (field.TypeDefinition is ITypeDateTime)
            {
                fieldType = "DateTime";
            }
            else
            {
                fieldType = "Unknown";
            }
            message.SetParameter("CVType" + commandSize, fieldType);
        }

        /// <summary>
        /// Add free space of data source's transient raw file directory to pipe message.
        /// </summary>
        private void AddRawDataDriveFreeSpace(InstrumentServerMessage message)
        {
            try
            {
                long distFreeSpace =
                    Sequence.DataSource.GetAvailableRawFileDriveSpace();

                // A DataException is only logged, so the sequence is still sent, just without a
                // FreeSpace parameter.
                message.SetParameter("FreeSpace", distFreeSpace);
            }
            catch (DataException exception)
            {
                // Mustn't kill communication with slave instrument server
                // which would be unavoidable if DataException would propagate.
                sm_Log.Warn(exception.Message, exception);
            }
        }

        /// <summary>
        /// Adds the definitions of the given custom field valus to the given instrument server message.
        /// </summary>
        /// <param name="message">The instrument server message where custom field valus are added.</param>
        /// <param name="values">The custom field values to add.</param>
        private static void AddCustomFieldsAndValues(InstrumentServerMessage message, ICustomFieldValueCollection values)
        {
            if (values != null)
            {
                int i = 0;
                foreach (ICustomFieldValue value in values)
                {
                    // The definition and value share index i, and both write CVName and CVType
                    // under the same key, so the value's type wins.
                    Add(message, i, value.CustomField);
                    Add(message, i, value);
                    i++;
                }
            }
        }

        /// <summary>
        /// Adds the values of the given custom field values to the given instrument server message.
        /// </summary>
        /// <param name="message">The instrument server message where custom field values are added.</param>
        /// <param name="values">The custom field values to add.</param>
        private static void AddCustomFieldValues(InstrumentServerMessage message, ICustomFieldValueCollection values)
        {
            if (values != null)
            {
                int i = 0;
                foreach (ICustomFieldValue value in values)
                {
                    Add(message, i, value);
                    i++;
                }
            }
        }

        /// <summary>
        /// Adds the given value to the given instrument server message.
        /// </summary>
        /// <param name="message">The instrument server message where the custom field value is added.</param>
        /// <param name="i">The zero-based index of the custom field value.</param>
        /// <param name="customFieldValue">The custom field value to add.</param>
        private static void Add(InstrumentServerMessage message, int i, ICustomFieldValue customFieldValue)
        {
            string fieldType;
            string commandSize = i.ToString(CultureInfo.InvariantCulture);
            string valueCommand = "CVValue" + commandSize;
            var numericValue = customFieldValue.Value as INumericValue;
            var customField = customFieldValue.CustomField;

            message.SetParameter("CVName" + commandSize, customField.ShortName);
            if (numericValue != null)
            {
                var valueType = customField.TypeDefinition as ITypeNumeric;

                // A numeric value whose type has no range is sent as its binding text; otherwise
                // the number is sent only if it is set.
                if ((valueType != null) && (valueType.Range == null))
                {
                    fieldType = "String";
                    message.SetParameter(valueCommand, numericValue.BindingValue);
                }
                else
                {
                    fieldType = "Numeric";
                    if (numericValue.Value != null)
                    {
                        message.SetParameter(valueCommand, numericValue.Value.Value);
                    }
                }
            }
            else
            {
                var stringValue = customFieldValue.Value as IStringValue;

                if (stringValue != null)
                {
                    fieldType = "String";
                    if (!string.IsNullOrEmpty(stringValue.Value))
                    {
                        message.SetParameter(valueCommand, stringValue.Value);
                    }
                }
                else
                {
                    DateTimeOffset? value = null;

                    var valueTime = customFieldValue.Value as IDateTimeValue;
                    if (valueTime != null)
                    {
                        fieldType = "DateTime";

                        // time is relative so the effective value depends also on offset 
                        if (valueTime.Value != null)
                        {
                            // The value is wrapped as a DateTimeOffset, so its offset is sent as
                            // whole minutes next to the file time; for example, +02:00 becomes
                            // 120.
                            value = new DateTimeOffset(valueTime.Value.Value);
                        }
                    }
                    else
                    {
                        fieldType = "Unknown";
                    }

                    if (value != null)
                    {
                        message.SetParameter(valueCommand, value.Value.ToFileTime());
                        message.SetParameter("CVOffset" + commandSize, Convert.ToInt32(value.Value.Offset.TotalMinutes));
                    }
                }
            }
            message.SetParameter("CVType" + commandSize, fieldType);
        }

        /// <summary>
        /// Create an <see cref="AddInjection"/> message for transmission to instrument server.
        /// </summary>
        private InstrumentServerMessage AddInjectionMessage(IInjection injection, int listIndex)
        {
            if (injection == null)
                throw new ArgumentNullException("injection");

            InstrumentServerMessage result = CreateMessage("AddInjection", InstrumentName, injection, listIndex);

            return result;
        }

        /// <summary>
        /// new pipe message to inform slave instrument server on a finished injection
        /// </summary>
        private InstrumentServerMessage AddFinishedInjectionMessage(IInjection injection, int listIndex)
        {
            if (injection == null)
                throw new ArgumentNullException("injection");
            // The index must be non-negative because, unlike CreateMessage, no list lookup
            // replaces it here.
            if (listIndex < 0)
                throw new ArgumentOutOfRangeException("listIndex");

            InstrumentServerMessage result = new InstrumentServerMessage("AddFinishedInjection");
            result.Instrument = InstrumentName;
            result.SetParameter("Id", injection.Id.ToString());
            result.SetParameter("Number", listIndex);
            return result;
        }

        /// <summary>
        /// Create a message collection for an emergency method or an empty collection if no emergency method present.
        /// </summary>
        /// <returns>A list of instrument method messages.</returns>
        private IList<InstrumentServerMessage> EmergencyMethodMessages()
        {
            IList<InstrumentServerMessage> resultMessages;
            // No emergency method or no local URL means no messages.
            if ((EmergencyMethod == null) || EmergencyMethod.LocalUrl == null)
            {
                resultMessages = new List<InstrumentServerMessage>(0);
            }
            else
            {
                Uri emergencyMethodUrl = EmergencyMethod.LocalUrl;
                try
                {
                    // Speficy original URL to override links from TIC signal in contained instrument method.
                    Uri originalUrl = EmergencyMethod.IsDownloaded ? EmergencyMethod.OriginalUrl : null;

                    IInstrumentMethod emergencyInstrumentMethod;
                    // Transient methods come from memory; the cast gives null if the object is not
                    // an instrument method.
                    if (InstrumentDataItemUtilities.IsTransient(emergencyMethodUrl))
                    {
                        // If the method is a transient one, either because it has been downloaded from a
                        // sequence or because it is an original transient one, take it from memory.
                        emergencyInstrumentMethod = EmergencyMethod.TransientMethod as IInstrumentMethod;
                    }
                    else
                    {
                        // Otherwise, load the permanent one from the data storage.
                        emergencyInstrumentMethod =
                            InstrumentDataItemUtilities.GetEmergencyMethod(emergencyMethodUrl);
                    }
                    resultMessages = CreateMessages(new InstrumentMethodCheckParameters(emergencyInstrumentMethod,
                                                                                       m_PreflightType, ProgramKind.Emergency, Instrument, UserData, AccessControlList)
                                                                      {
                                                                            OriginalUrl = originalUrl,
                                                                            SymbolTable = SymbolTable
                                                                      });
                }
                catch (ItemNotFoundException exception)
                { 
                    //Should never happen - we check for this in the application services
                    resultMessages = new List<InstrumentServerMessage>(1) {ReadyCheckResultConverter.ToPipeMessage(exception, InstrumentName, emergencyMethodUrl)};
                }
            }

            return resultMessages;
        }
    }
}
