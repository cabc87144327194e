/*
 * Obtains an instrument-controller license for this host and reports it as an instrument server
 * message. RequestNewLicense turns the parameters of an incoming message into a required feature
 * set and starts a BackgroundWorker. The worker asks the license client for a license and for the
 * SII license total, then stores the result or the LicenseException under m_LicenseInfoLock and
 * raises the new-license flag. GetLicenseInfoAsMessage clears that flag and converts the stored
 * license, or the stored error, into a "SetLicenseFeatures" message. LicenseChanged events from
 * the client for this host update the same state outside the worker, and Dispose cancels the
 * current worker and detaches from the client.
 */
using System;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.Net;

using log4net;

using Mivotor.Chromeleon.Common.LicenseManagement;
using LicenseException = Mivotor.Chromeleon.Common.LicenseManagement.LicenseException;
using Mivotor.Chromeleon.Data.Common;
using Mivotor.Chromeleon.Instruments.Server.Bridge;
using Mivotor.Chromeleon.Instruments.Server.Properties;

namespace Mivotor.Chromeleon.Instruments.Server
{
    /// <summary>
    /// State is written from the worker thread and from client event callbacks and read by callers,
    /// so license fields are guarded by m_LicenseInfoLock, the worker reference by
    /// m_BackgroundWorkerLock, and the required features by locking m_RequiredFeatures itself.
    /// </summary>
    internal class LicenseRetriever : IDisposable
    {
        /// <summary>
        /// Under unit tests a null client is passed, so no LicenseChanged subscription is made and
        /// Dispose has no client to release.
        /// </summary>
        public LicenseRetriever()
            : this((InstrumentData.ExecutingUnitTests == false) ? new LicenseClient() : null)
        {
        }

        /// <summary>
        /// Accepts a null client; every later use of m_LicenseClient in Dispose is guarded by a
        /// null check.
        /// </summary>
        internal LicenseRetriever(ILicenseClient licenseClient)
        {
            m_LicenseClient = licenseClient;

            if (m_LicenseClient != null)
            {
                m_LicenseClient.LicenseChanged += OnLicenseChanged;
            }

            // A feature set exists from construction on, holding only the controller feature until
            // RequestNewLicense replaces its contents.
            m_RequiredFeatures = new LicenseFlagAssignments();

            // we always need the controller feature
            m_RequiredFeatures["InstrumentController"] = 1;

            m_LicenseInfoLock = new Object();

            // A second lock object keeps worker start, completion and disposal from contending
            // with readers of the license state.
            m_BackgroundWorkerLock = new Object();
        }

        /// <summary>
        /// Read without the lock; it is set by a successful retrieval, a LicenseException or a
        /// LicenseChanged event, and cleared only by GetLicenseInfoAsMessage.
        /// </summary>
        public bool NewLicenseAvailable
        {
            get
            {
                return m_NewLicenseAvailable;
            }
        }

        /// <summary>
        /// Returns the reference captured inside the lock, so the caller sees one consistent stored
        /// license even while the worker replaces it.
        /// </summary>
        internal ILicenseInfo LicenseInfo
        {
            get
            {
                ILicenseInfo loc_LicenseInfo;

                lock (m_LicenseInfoLock)
                {
                    loc_LicenseInfo = m_LicenseInfo;
                }

                return loc_LicenseInfo;
            }
        }

        /// <summary>
        /// Keeps its last value when the SII information request fails, and is reset to false only
        /// when a LicenseException is caught.
        /// </summary>
        internal bool SiiLicenseAvailable
        {
            get
            {
                return m_SiiLicenseAvailable;
            }
        }

        /// <summary>
        /// Each call builds a fresh feature set, so optional flags absent from this message are not
        /// carried over from an earlier request. Example: InstrumentClass1 = 2 and LcMs = true give
        /// InstrumentController 1, InstrumentClassOne 2, InstrumentClassTwo 0, InstrumentClassThree
        /// 0 and LcMsDataAcquisition 1; absent class counts default to 0.
        /// </summary>
        public void RequestNewLicense(InstrumentServerMessage message)
        {
            if (message == null)
            {
                throw new ArgumentNullException("message");
            }

            // Init a new feature set based on the hardware requirements

            LicenseFlagAssignments loc_Features = new LicenseFlagAssignments();

            // we always need the controller license
            loc_Features["InstrumentController"] = 1;

            // read out our strongly requested features
            int loc_InstrumentClass1 = message.ParameterValue("InstrumentClass1", 0);
            int loc_InstrumentClass2 = message.ParameterValue("InstrumentClass2", 0);
            int loc_InstrumentClass3 = message.ParameterValue("InstrumentClass3", 0);

            loc_Features["InstrumentClassOne"] = loc_InstrumentClass1;
            loc_Features["InstrumentClassTwo"] = loc_InstrumentClass2;
            loc_Features["InstrumentClassThree"] = loc_InstrumentClass3;

            // read out our optional flags
            if (message.ParameterValue("ICControlSE", false))
            {
                loc_Features["IC_Control_SE"] = 1;
            }

            if (message.ParameterValue("3DDataAcquisition", false))
            {
                loc_Features["ThreeDimensionalDataAcquisition"] = 1;
            }

            if (message.ParameterValue("FractionCollection", false))
            {
                loc_Features["FractionCollection"] = 1;
            }

            if (message.ParameterValue("Ics2X00GradientGeneration", false))
            {
                loc_Features["ICS_2x00_GradientGeneration"] = 1;
            }

            if (message.ParameterValue("QuadrupoleGcMs", false))
            {
                loc_Features["SqTqGcMsDataAcquisition"] = 1;
            }

            if (message.ParameterValue("LcMs", false))
            {
                loc_Features["LcMsDataAcquisition"] = 1;
            }

            // DoLicenseRetrieval copies Licenses under the same lock, so a worker never reads a
            // half-replaced set.
            lock (m_RequiredFeatures)
            {
                m_RequiredFeatures.Licenses = loc_Features.Licenses;
            }


            // Each call creates and starts a new worker and stores it as the current one.
            StartRetrieval();
        }

        public InstrumentServerMessage GetLicenseInfoAsMessage()
        {
            InstrumentServerMessage loc_Message;

            // The flag is cleared inside the same lock the writers use, so a result stored
            // concurrently lands either before this snapshot and is included, or after it and sets
            // the flag again.
            lock (m_LicenseInfoLock)
            {
                m_NewLicenseAvailable = false;

                // m_LicenseInfo is null before the first result arrives and after a
                // LicenseException, which both lead to the error message.
                if (m_LicenseInfo != null)
                {
                    loc_Message = CreateLicenseInfoMessage();
                }
                else
                {
                    loc_Message = RetrievalErrorMessage();
                }
            }

            return loc_Message;
        }

        #region IDisposable Interface

        public void Dispose()
        {
            Dispose(true);

            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// With disposing false nothing is released; all cleanup happens on the explicit Dispose
        /// path.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
                lock (m_BackgroundWorkerLock)
                {
                    if (m_LicenseBackgroundWorker != null)
                    {
                        // CancelAsync only sets CancellationPending; DoLicenseRetrieval checks it
                        // before the request and after it, and a GetLicense call already in
                        // progress is not interrupted.
                        if (m_LicenseBackgroundWorker.IsBusy)
                        {
                            m_LicenseBackgroundWorker.CancelAsync();
                        }

                        m_LicenseBackgroundWorker.Dispose();
                        // With the field null, a later OnLicenseReceived from this worker no
                        // longer matches and leaves the field alone.
                        m_LicenseBackgroundWorker = null;
                    }
                }

                if (m_LicenseClient != null)
                {
                    // The handler is removed before the client is disposed, so no change event
                    // reaches this object during or after client disposal.
                    m_LicenseClient.LicenseChanged -= OnLicenseChanged;

                    m_LicenseClient.Dispose();
                    m_LicenseClient = null;
                }
            }
        }

        #endregion

        /// <summary>
        /// Registers both handlers before RunWorkerAsync so the completion handler is in place
        /// before the work can finish.
        /// </summary>
        private void StartRetrieval()
        {
            lock (m_BackgroundWorkerLock)
            {
                m_LicenseBackgroundWorker = new BackgroundWorker();
                m_LicenseBackgroundWorker.WorkerSupportsCancellation = true;

                m_LicenseBackgroundWorker.DoWork += DoLicenseRetrieval;

                RunWorkerCompletedEventHandler loc_OnLicenseReceived = OnLicenseReceived;
                m_LicenseBackgroundWorker.RunWorkerCompleted += loc_OnLicenseReceived;

                m_LicenseBackgroundWorker.RunWorkerAsync();
            }
        }

        /// <summary>
        /// A LicenseException is turned into stored error state; any other exception is logged and
        /// rethrown, which BackgroundWorker hands to RunWorkerCompleted while the stored license
        /// state stays as it was.
        /// </summary>
        private void DoLicenseRetrieval(object sender, DoWorkEventArgs eventArgs)
        {
            BackgroundWorker loc_Worker = sender as BackgroundWorker;

            try
            {
                if (loc_Worker.CancellationPending == false)
                {
                    // Build a new license user identification
                    // Currently we always use the hostname for license borrowing purpose

                    LicenseUserIdentificationType loc_UserType = LicenseUserIdentificationType.ChromeleonInstrumentController;

                    // The host name identifies the requester with Guid.Empty; OnLicenseChanged
                    // matches incoming events on the same host name.
                    LicenseUserIdentification loc_UserIdentification =
                        new LicenseUserIdentification(loc_UserType, Guid.Empty, Dns.GetHostName());

                    // Build a feature set for the license request:
                    // This mehtod will only be called once the server
                    // has recognized the instrument and stored
                    // the hardware features, so we can use them now

                    LicenseFlagAssignments loc_Features;

                    lock (m_RequiredFeatures)
                    {
                        // A copy is taken so a RequestNewLicense running meanwhile cannot change
                        // the set while the license is requested.
                        loc_Features = new LicenseFlagAssignments(m_RequiredFeatures.Licenses);
                    }

                    if (loc_Worker.CancellationPending == false)
                    {
                        FeatureSet loc_FeatureSet = new FeatureSet(loc_Features);

                        // request a license corresponding to the given user identification and features
                        LogLicenseRequest(loc_Features);
                        ILicenseInfo loc_LicenseInfo = m_LicenseClient.GetLicense(loc_UserIdentification, loc_FeatureSet);

                        // show the info about the granted license
                        LogGrantedLicense(loc_LicenseInfo);

                        // request additional SII license info
                        LicenseManagementInformation loc_SiiLicenseInfo = null;

                        // A failing SII lookup is only logged and does not turn the granted
                        // license into a retrieval error.
                        try
                        {
                            LicenseManagementInformationRequest loc_Request = new LicenseManagementInformationRequest();
                            loc_Request.RequestLicenseTotal = true;
                            loc_SiiLicenseInfo = m_LicenseClient.GetInformation(loc_Request);
                        }
                        catch (Exception eSii)
                        {
                            sm_Log.Error(eSii.Message, eSii);
                        }

                        // License, error and flags are written together under one lock, so
                        // GetLicenseInfoAsMessage never sees a license paired with an old error.
                        lock (m_LicenseInfoLock)
                        {
                            m_LicenseInfo = loc_LicenseInfo;
                            m_RetrievalError = null;
                            m_NewLicenseAvailable = true;

                            // set flag if SII licenses are available
                            if (loc_SiiLicenseInfo != null)
                            {
                                // Example: a StandardInstrumentIntegration total of 0 gives false,
                                // and any total of 1 or more gives true.
                                m_SiiLicenseAvailable =
                                    loc_SiiLicenseInfo.LicenseTotal["StandardInstrumentIntegration"] > 0;
                            }
                        }
                    }
                }
            }
            catch (LicenseException loc_LicenseException)
            {
                lock (m_LicenseInfoLock)
                {
                    m_LicenseInfo = null;
                    m_RetrievalError = loc_LicenseException;
                    // The flag is raised on failure too, so the caller picks up the error message
                    // built by RetrievalErrorMessage.
                    m_NewLicenseAvailable = true;
                    m_SiiLicenseAvailable = false;
                }
            }
            catch (Exception eGeneral)
            {
                sm_Log.Error(Resources.ErrorLicenseRetrievalFailed, eGeneral);
                throw;
            }

            // check again for canceled
            // This can only happen directly after the call to GetLicense
            // because currently there are no other callouts.
            //
            // Another call to RequestNewLicense is not possible because the state machine doesn't allow it.
            // There could be a call to the Shutdown method, which should in turn cancel the background worker.

            if (loc_Worker.CancellationPending)
            {
                // Marks the run as cancelled for the completion handler; any state already stored
                // above is kept.
                eventArgs.Cancel = true;
            }
        }

        /// <summary>
        /// Formatting happens only when debug logging is enabled, so the feature lookups cost
        /// nothing otherwise.
        /// </summary>
        private static void LogLicenseRequest(LicenseFlagAssignments features)
        {
            if (sm_Log.IsDebugEnabled)
            {
                String msg = String.Format(CultureInfo.CurrentCulture,
                    "License Request: Controller: {0}, C1: {1}, C2: {2}, C3: {3}, ICCtrlSE: {4}, 3D: {5}, ICS Gradient: {6}, GC-MS Quad: {7}, LC-MS: {8}",
                    features["InstrumentController"],
                    features["InstrumentClassOne"],
                    features["InstrumentClassTwo"],
                    features["InstrumentClassThree"],
                    features["IC_Control_SE"],
                    features["ThreeDimensionalDataAcquisition"],
                    features["ICS_2x00_GradientGeneration"],
                    features["SqTqGcMsDataAcquisition"],
                    features["LcMsDataAcquisition"]);

                msg += ", " + String.Format(CultureInfo.CurrentCulture,
                        "FC: {0}",
                        features["FractionCollection"]);

                sm_Log.Debug(msg);
            }
        }

        /// <summary>
        /// Unlike the request log, this also reports DDKDeveloper, and the localized error text is
        /// filled in only when LicenseError is not None.
        /// </summary>
        private static void LogGrantedLicense(ILicenseInfo licenseInfo)
        {
            if (sm_Log.IsDebugEnabled)
            {
                String msg;
                String s = String.Empty;

                IFeatureSet features = licenseInfo.GrantedLicense;

                if (licenseInfo.LicenseError != LicenseError.None)
                {
                    s = licenseInfo.LicenseError.ToLocalizedString();
                }

                msg = string.Format(CultureInfo.CurrentCulture,
                    "New License No.: {0}, Error: {1} (\"{2}\")",
                    licenseInfo.SerialNumber,
                    licenseInfo.LicenseError.ToString(),
                    s);

                sm_Log.Debug(msg);

                msg = String.Format(CultureInfo.CurrentCulture,
                    "License Features: Controller: {0}, C1: {1}, C2: {2}, C3: {3}, ICCtrlSE: {4}, 3D: {5}, ICS Gradient: {6}, GC-MS Quad: {7}, LC-MS: {8}",
                    features["InstrumentController"],
                    features["InstrumentClassOne"],
                    features["InstrumentClassTwo"],
                    features["InstrumentClassThree"],
                    features["IC_Control_SE"],
                    features["ThreeDimensionalDataAcquisition"],
                    features["ICS_2x00_GradientGeneration"],
                    features["SqTqGcMsDataAcquisition"],
                    features["LcMsDataAcquisition"]);

                msg += ", " + String.Format(CultureInfo.CurrentCulture,
                        "FC: {0}, DDK: {1}",
                        features["FractionCollection"],
                        features["DDKDeveloper"]);

                sm_Log.Debug(msg);
            }
        }

        /// <summary>
        /// Clears the field only when the completing worker is still the current one, so a newer
        /// worker started by a later RequestNewLicense is not forgotten.
        /// </summary>
        private void OnLicenseReceived(object sender, RunWorkerCompletedEventArgs eventArgs)
        {
            BackgroundWorker worker = sender as BackgroundWorker;

            lock (m_BackgroundWorkerLock)
            {
                if (worker == m_LicenseBackgroundWorker)
                {
                    m_LicenseBackgroundWorker = null;
                }
            }
        }

        /// <summary>
        /// Accepts events without a user identification, and controller events whose name equals
        /// this host name compared case-insensitively under the current culture; all others are
        /// ignored. Exceptions are logged and rethrown to the code that raised the event.
        /// </summary>
        private void OnLicenseChanged(object sender, LicenseChangedEventArgs eventArgs)
        {
            try
            {
                LicenseUserIdentification loc_UserIdentification = eventArgs.UserIdentification;

                if (loc_UserIdentification == null ||
                    (loc_UserIdentification.Type == LicenseUserIdentificationType.ChromeleonInstrumentController
                        && loc_UserIdentification.Name.Equals(Dns.GetHostName(), StringComparison.CurrentCultureIgnoreCase)))
                {
                    ILicenseInfo loc_LicenseInfo = eventArgs.LicenseInfo;

                    LogGrantedLicense(loc_LicenseInfo);

                    // request additional SII license info
                    LicenseManagementInformation loc_SiiLicenseInfo = null;

                    try
                    {
                        LicenseManagementInformationRequest loc_Request = new LicenseManagementInformationRequest();
                        loc_Request.RequestLicenseTotal = true;
                        loc_SiiLicenseInfo = m_LicenseClient.GetInformation(loc_Request);
                    }
                    catch (Exception eSii)
                    {
                        sm_Log.Error(eSii.Message, eSii);
                    }

                    // Stores the same fields in the same way as a successful worker run; the
                    // required feature set is left untouched.
                    lock (m_LicenseInfoLock)
                    {
                        m_LicenseInfo = loc_LicenseInfo;
                        m_RetrievalError = null;
                        m_NewLicenseAvailable = true;

                        // set flag if SII licenses are available
                        if (loc_SiiLicenseInfo != null)
                        {
                            m_SiiLicenseAvailable =
                                loc_SiiLicenseInfo.LicenseTotal["StandardInstrumentIntegration"] > 0;
                        }
                    }
                }
            }
            catch (Exception e)
            {
                sm_Log.Error(e.Message, e);
                throw;
            }
        }

        /// <summary>
        /// Called from GetLicenseInfoAsMessage while m_LicenseInfoLock is held and m_LicenseInfo is
        /// not null. Class counts are passed as numbers, while optional features are added only
        /// when their count is above 0, so an absent parameter means not licensed.
        /// </summary>
        [ExcludeFromCodeCoverage]  // Bridge message should not be created in unit tests
        private InstrumentServerMessage CreateLicenseInfoMessage()
        {
            InstrumentServerMessage loc_Message;

            IFeatureSet loc_License = m_LicenseInfo.GrantedLicense;

            // Create the message
            loc_Message = new InstrumentServerMessage("SetLicenseFeatures");
            loc_Message.SetParameter("LicenseIsValid", (m_LicenseInfo.LicenseError == LicenseError.None));

            if (m_LicenseInfo.LicenseError != LicenseError.None)
            {
                // The reason parameter exists only for an invalid license; a valid license message
                // has no InvalidLicenseReason.
                loc_Message.SetParameter("InvalidLicenseReason", m_LicenseInfo.LicenseError.ToLocalizedString());
            }

            loc_Message.SetParameter("LicenseMode", m_LicenseInfo.Mode.ToChromeleon6());
            loc_Message.SetParameter("SerialNumber", m_LicenseInfo.SerialNumber);

            // The controller count is reduced to a boolean, so any count of 1 or more reports
            // true.
            loc_Message.SetParameter("InstrumentController", (loc_License["InstrumentController"] > 0));
            loc_Message.SetParameter("InstrumentClass1", loc_License["InstrumentClassOne"]);
            loc_Message.SetParameter("InstrumentClass2", loc_License["InstrumentClassTwo"]);
            loc_Message.SetParameter("InstrumentClass3", loc_License["InstrumentClassThree"]);

            if (loc_License["ThreeDimensionalDataAcquisition"] > 0)
            {
                loc_Message.SetParameter("3DDataAcquisition", true);
            }

            if (loc_License["FractionCollection"] > 0)
            {
                loc_Message.SetParameter("FractionCollection", true);
            }

            if (loc_License["IC_Control_SE"] > 0)
            {
                loc_Message.SetParameter("ICControlSE", true);
            }

            if (loc_License["ICS_2x00_GradientGeneration"] > 0)
            {
                loc_Message.SetParameter("Ics2X00GradientGeneration", true);
            }

            if (loc_License["DDKDeveloper"] > 0)
            {
                loc_Message.SetParameter("DdkDeveloper", true);
            }

            if (loc_License["SqTqGcMsDataAcquisition"] > 0)
            {
                loc_Message.SetParameter("QuadrupoleGcMs", true);
            }

            if (loc_License["LcMsDataAcquisition"] > 0)
            {
                loc_Message.SetParameter("LcMs", true);
            }

            return loc_Message;
        }

        /// <summary>
        /// Also called while m_LicenseInfoLock is held; m_RetrievalError is null when no
        /// LicenseException was stored, for example before the first result, and then the generic
        /// resource text is sent.
        /// </summary>
        [ExcludeFromCodeCoverage]  // Bridge message should not be created in unit tests
        private InstrumentServerMessage RetrievalErrorMessage()
        {
            String errorText;

            String msgType = "SetLicenseFeatures";
            InstrumentServerMessage loc_Message = new InstrumentServerMessage(msgType);
            loc_Message.SetParameter("LicenseIsValid", false);

            if (m_RetrievalError == null)
            {
                errorText = Resources.ErrorLicenseRetrievalFailed;
            }
            else
            {
                // Combines the messages of the stored exception into one reason text.
                errorText = InstrumentServerException.AllErrorMessages(m_RetrievalError);
            }

            loc_Message.SetParameter("InvalidLicenseReason", errorText);

            // In the retrieval error case we provide a dummy license mode
            // so that the web client doesn't crash converting any mode to Chromeleon 6 format.

            loc_Message.SetParameter("LicenseMode", LicenseMode.Demo.ToChromeleon6());

            return loc_Message;
        }

        /// <summary>
        /// Client instance enabling us to request a license and receive License updates.
        /// </summary>
        private ILicenseClient m_LicenseClient = null;

        /// <summary>
        /// Holds the features of the latest request and is also used as its own lock object.
        /// </summary>
        private LicenseFlagAssignments m_RequiredFeatures = null;

        private Object m_LicenseInfoLock = null;
        /// <summary>
        /// Together with m_LicenseInfo, m_SiiLicenseAvailable and m_RetrievalError, guarded by
        /// m_LicenseInfoLock when written.
        /// </summary>
        private Boolean m_NewLicenseAvailable = false;
        private ILicenseInfo m_LicenseInfo = null;

        private Boolean m_SiiLicenseAvailable = false;

        /// <summary>
        /// Set only from a caught LicenseException and cleared by every successful update.
        /// </summary>
        private Exception m_RetrievalError = null;

        private Object m_BackgroundWorkerLock = null;
        /// <summary>
        /// The current worker; null before the first request, after its completion and after
        /// Dispose.
        /// </summary>
        private BackgroundWorker m_LicenseBackgroundWorker = null;

        /// <summary>
        /// One logger shared by all instances, also used by the static logging helpers.
        /// </summary>
        private static ILog sm_Log = LogManager.GetLogger(LogNames.ShortName(typeof(LicenseRetriever)));
    }
}
