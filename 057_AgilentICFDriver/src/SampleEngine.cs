/*
 * Runs one instrument sample at a time on a background worker thread, and routes data from the
 * instrument control interface to per-sample signal and result objects. Run, or an ad-hoc
 * run-start event from the control, fills a pending slot and sets a trigger flag. UpdateThread
 * then moves the pending sample into the current slot, and RunSample prepares, injects or starts
 * it and polls until the run completes. The sample then waits on the complete list until every
 * signal and result has sent its end-of-data record. AcquireSignals is called from the idle loop
 * and from every wait loop; it matches each incoming record to a sample by instrument run ID.
 * State shared between caller threads and the worker is guarded by locking the engine object
 * itself.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Threading;
using Agilent.InstrumentControl.Interface;
using Agilent.InstrumentControl.Framework;
using Mivotor.Chromeleon.Symbols;
using Agilent.ICF.Driver.Properties;

namespace Agilent.ICF.Driver
{
    internal class SampleEngine : IDisposable
    {
        /// <summary>
        /// Instrument control interface taken from the driver. Every run command, wait poll and
        /// data fetch in this class goes through it.
        /// </summary>
        private readonly IICControl m_control;
        /// <summary>
        /// A single method object is reused for every sample. UpdateMethod keeps its XML in step
        /// with m_methodXml, and each Sample constructor reads its signal and result lists from it.
        /// </summary>
        private readonly IICMethod m_method;

        /// <summary>
        /// Cached copy of the XML last assigned to m_method. UpdateMethod compares new text against
        /// it, so the method object is only reassigned when the text actually differs.
        /// </summary>
        private string m_methodXml;
        private ICFDriver m_myDriver;

        /// <summary>
        /// Set by Run and by the ad-hoc handler after they fill a pending slot. The worker's idle
        /// loop ends when it sees the flag, and the worker clears it under the lock once it has
        /// taken the pending sample.
        /// </summary>
        private bool m_triggerRun;
        /// <summary>
        /// Pending slots, holding at most one sample each. When both are filled, the worker takes
        /// the self-initiated sample first.
        /// </summary>
        private SelfInitiatedSample m_nextSelfInitiatedSample;
        private AdHocSample m_nextAdHocSample;
        /// <summary>
        /// Sample currently being prepared, executed or waited on, and null between runs. It is
        /// assigned and cleared on the worker thread, and read elsewhere under the lock.
        /// </summary>
        private Sample m_currentSample;
        /// <summary>
        /// Most recent ad-hoc sample. It is kept so it can be disposed when the next ad-hoc run
        /// starts or when the engine itself is disposed.
        /// </summary>
        private AdHocSample m_lastAdHocSample;

        /// <summary>
        /// Samples whose run has finished but whose data is still arriving. FindSample searches
        /// this list, and AcquireSignals removes each sample once all four of its acquisition flags
        /// are complete.
        /// </summary>
        private readonly List<Sample> m_completeSamples = new List<Sample>();

        /// <summary>
        /// Stop request for the worker. Every wait loop in PrepareSample and SyncWithCmPgm checks
        /// it and returns early instead of throwing.
        /// </summary>
        private bool m_terminateThread;
        private Thread m_sampleThread;

        /// <summary>
        /// The worker thread is started before the control events are subscribed, so it is already
        /// polling for data when the first abort or ad-hoc start can arrive. The method object is
        /// given the control's configuration before any method XML is assigned to it.
        /// </summary>
        public SampleEngine(ICFDriver myDriver)
        {
            m_myDriver = myDriver;
            m_control = myDriver.Control;
            m_method = new Method();
            m_method.Configuration = m_control.Configuration;

            m_sampleThread = new Thread(UpdateThread);
            m_sampleThread.Name = "SampleThread";
            m_sampleThread.Start();

            m_control.ControlAbort += new ControlAbortEventHandler(m_control_ControlAbort);
            m_control.AdHocRunStart += new AdHocRunStartEventHandler(m_control_AdHocRunStart);
        }

        #region IDisposable Members

        /// <summary>
        /// Unsubscribes from the control first, so no new ad-hoc sample can be created during
        /// shutdown. It then stops the worker and finally disposes the last ad-hoc sample.
        /// </summary>
        public void Dispose()
        {
            m_control.ControlAbort -= new ControlAbortEventHandler(m_control_ControlAbort);
            m_control.AdHocRunStart -= new AdHocRunStartEventHandler(m_control_AdHocRunStart);

            if (m_sampleThread != null)
            {
                m_terminateThread = true;
                // The worker sleeps in steps of 100 ms or 1000 ms between checks of the stop flag.
                // This join gives it 2000 ms to leave its current loop before the thread is
                // aborted.
                if (!m_sampleThread.Join(2000))
                {
                    m_sampleThread.Abort();
                }
                // The thread reference is cleared, so a second call to Dispose skips the stop
                // sequence.
                m_sampleThread = null;
            }

            // The last ad-hoc sample is disposed last. Its Disposed handler throws if that sample
            // is still running or still acquiring data.
            if (m_lastAdHocSample != null)
            {
                m_lastAdHocSample.Dispose();
                m_lastAdHocSample = null;
            }
        }

        #endregion

        #region CanRunSample and event

        /// <summary>
        /// True only when the driver allows a run and no sample is current or pending in either
        /// slot. It is read under the lock, so it agrees with the occupancy checks in Run. Example:
        /// once Run has filled m_nextSelfInitiatedSample, this stays false while the worker moves
        /// the sample to current and runs it. It becomes true again when RunSample clears the
        /// current slot.
        /// </summary>
        public bool CanRunSample
        {
            get
            {
                lock (this)
                {
                    if (!m_myDriver.CanRunSample) return false;
                    if (m_currentSample != null) return false;
                    if (m_nextSelfInitiatedSample != null) return false;
                    if (m_nextAdHocSample != null) return false;
                    return true;
                }
            }
        }

        /// <summary>
        /// Raised outside the lock after Run or an ad-hoc start fills a slot, and after RunSample
        /// clears the current sample. Handlers can therefore read CanRunSample without deadlocking.
        /// </summary>
        public event EventHandler CanRunSampleChanged;

        /// <summary>
        /// Raised with the new sample once it sits in a pending slot, and before the worker is
        /// triggered to run it.
        /// </summary>
        public event EventHandler<SampleEngineEventArgs> SampleAdded;

        #endregion


        #region Sample query methods

        /// <summary>
        /// Reads the field without locking. The worker thread can replace or clear it right after
        /// this returns.
        /// </summary>
        internal ISample CurrentSample()
        {
            return m_currentSample;
        }

        /// <summary>
        /// Matches by the instrument run ID string. It searches samples still acquiring data first,
        /// then the current sample. Pending samples are not searched, so data for them returns
        /// null. A null run ID returns null without taking the lock.
        /// </summary>
        private Sample FindSample(IICRunID runID)
        {
            if (runID != null)
            {
                lock (this)
                {
                    foreach (Sample sample in m_completeSamples)
                    {
                        if (sample.RunID.ID == runID.ID)
                        {
                            return sample;
                        }
                    }

                    if (m_currentSample != null && m_currentSample.RunID.ID == runID.ID)
                    {
                        return m_currentSample;
                    }
                }
            }
            return null;
        }

        #endregion

        #region Data acquisition

        /// <summary>
        /// Copies the complete list plus the current sample, then fetches only those data kinds
        /// that at least one of these samples still expects. Example: if no sample has an
        /// unfinished spectrum signal, GetSpectrumSignalData is not called. Every record is routed
        /// through FindSample. Afterwards, samples in AcquiringData whose flags are all complete
        /// leave the list and become Complete.
        /// </summary>
        private void AcquireSignals()
        {
            // Aquire chrom data ...

            List<Sample> workingSamples = new List<Sample>(m_completeSamples);
            // Including the current sample lets data that arrives during the run be routed while
            // RunSample is still polling for run completion.
            if (m_currentSample != null)
            {
                workingSamples.Add(m_currentSample);
            }
            // Each flag ends up true when any sample in the working copy still has pending
            // acquisition of that kind.
            bool chrom = false, aux = false, spectrum = false, analytical = false;

            foreach (Sample sample in workingSamples)
            {
                if (!sample.ChromTraceAcquisitionComplete)
                    chrom = true;
                if (!sample.AuxTraceAcquisitionComplete)
                    aux = true;
                if (!sample.SpectrumTraceAcquisitionComplete)
                    spectrum = true;
                if (!sample.AnalyticalResultsAcquisitionComplete)
                    analytical = true;
            }

            if (chrom)
            {
                // Every record carries its own run ID, so one fetch can deliver data for several
                // samples at once.
                IICXYSignalData[] chromData = m_control.GetChromSignalData();
                foreach (IICXYSignalData data in chromData)
                {
                    Sample sample = FindSample(data.RunID);
                    if (sample == null) 
                    {
                        // No sample owns this run ID, so the chromatogram channel for the signal
                        // is told about unexpected data and the record is skipped.
                        m_myDriver.FindChannel2DChm(data.SignalID).UnexpectedData(data.RunID.ID);
                        continue;
                    }
                    // PushChromData throws if the sample's chromatogram acquisition is already
                    // complete or the signal ID is unknown. That exception is not caught in this
                    // method, and any records later in the same batch are then not delivered.
                    sample.PushChromData(data);
                }
            }

            // Aquire aux data ...

            if (aux)
            {
                // Aux data goes through the same route as chromatogram data, but unmatched records
                // are reported to the aux channel for the signal ID.
                IICXYSignalData[] auxData = m_control.GetAuxSignalData();
                foreach (IICXYSignalData data in auxData)
                {
                    Sample sample = FindSample(data.RunID);
                    if (sample == null)
                    {
                        m_myDriver.FindChannel2DAux(data.SignalID).UnexpectedData(data.RunID.ID);
                        continue;
                    }
                    sample.PushAuxData(data);
                }
            }

            // Aquire spectrum data ...

            if (spectrum)
            {
                // Spectrum records with no owning sample are reported to the 3D channel found by
                // signal ID.
                IICSpectrumData[] spectrumData = m_control.GetSpectrumSignalData();
                foreach (IICSpectrumData data in spectrumData)
                {
                    Sample sample = FindSample(data.RunID);
                    if (sample == null)
                    {
                        m_myDriver.FindChannel3DForSignalID(data.SignalID).UnexpectedData(data.RunID.ID);
                        continue;
                    }
                    sample.PushSpectrumData(data);
                }
            }

            // Aquire analytical results data ...

            if (analytical)
            {
                // Analytical results are fetched last, after all trace kinds for this poll.
                IICAnalyticalResultData[] analyticalResultData = m_control.GetAnalyticalResultData();
                foreach (IICAnalyticalResultData data in analyticalResultData)
                {
                    Sample sample = FindSample(data.RunID);
                    if (sample == null)
                    {
                        string errorMessage = string.Format(Resources.WARN_UnexpectedData, data.RunID.ID);
                        // Analytical results have no channel to report unexpected data to, so an
                        // unmatched record becomes a warning on the system device's audit trail.
                        m_myDriver.m_SystemDevice.AuditMessage(AuditLevel.Warning, errorMessage);
                        continue;
                    }
                    sample.PushAnalyticalResult(data);
                }
            }

            // Completion applies only to samples already in AcquiringData. The current sample can
            // have all four flags true, for example when its method acquires nothing, but it stays
            // in the current slot until RunSample sees the run complete. It is then finished on
            // the next poll.
            foreach (Sample sample in workingSamples)
            {
                if (sample.State == ESampleState.AcquiringData && sample.ChromTraceAcquisitionComplete
                    && sample.AuxTraceAcquisitionComplete && sample.SpectrumTraceAcquisitionComplete
                    && sample.AnalyticalResultsAcquisitionComplete)
                {
                    lock (this)
                    {
                        // Removed under the lock because Run, State, CanRunSample and FindSample
                        // read this list from other threads.
                        m_completeSamples.Remove(sample);
                    }
                    // The state change is raised after the lock is released, so StateChanged
                    // handlers do not run while holding the engine lock.
                    sample.ChangeState(ESampleState.Complete);
                }
            }
        }
        /// <summary>
        /// Writes the formatted exception to the sample's stack-trace stream, then marks the sample
        /// aborted with reason "exception". SetAborted ignores the call if the sample was already
        /// aborted.
        /// </summary>
        private static void OnRunControlException(Sample sample, Exception ex)
        {
            //Fehler protokollieren
            sample.AddStacktrace(ExceptionHelper.Format(ex));

            sample.SetAborted("exception");
        }
        #endregion

        /// <summary>
        /// Runs on the worker thread in a fixed order. It waits until the instrument is initialized
        /// for the run, then downloads the method and the pretreatment if given, sets run
        /// parameters, initializes for injection and waits until the instrument is ready. Both
        /// waits poll every 100 ms and fetch signals about once a second, so earlier samples keep
        /// receiving data. A timeout writes device states to the audit trail and throws; RunSample
        /// catches that.
        /// </summary>
        private void PrepareSample(SelfInitiatedSample sample)
        {
            sample.AddReport(Resources.MSG_WaitInitializedForRun);

            // 600 loops of 100 ms each give about 60 seconds before the initialized-for-run wait
            // times out.
            int remainingLoops = 10 * 60;
            do
            {
                // The polled value is also written to the system device, so its InitializedForRun
                // property follows the instrument throughout the wait.
                bool initializedForRun = m_myDriver.m_SystemDevice.InitializedForRun =
                    m_control.IsInitializedForRun();
                // A stop request ends the wait just as success does. The check after the loop then
                // returns before any download.
                if (m_terminateThread || initializedForRun)
                {
                    break;
                }

                // The counter is decremented before the timeout test. The first check of the
                // instrument happens before any sleep, so an instrument that is already
                // initialized costs no delay.
                remainingLoops--;
                if (remainingLoops <= 0)
                {
                    DumpDetailedStateInfos();
                    // The device state dump comes first, so the audit trail shows why the
                    // instrument was not ready before the exception text appears.
                    throw new Exception(Resources.ERR_WaitInitializedForRunTimedOut);
                }

                Thread.Sleep(100);

                // Example: the counter steps 599, 598 and so on down to 590, so signals are
                // fetched on every tenth 100 ms sleep, about once a second.
                if ((remainingLoops % 10) == 0)
                {
                    AcquireSignals();
                }
            }
            while (true);
            sample.AddReport(Resources.MSG_WaitInitializedForRunDone);

            if (m_terminateThread)
            {
                return;
            }

            // A null or empty method XML skips the download, and the instrument keeps the method
            // it already has.
            if (!string.IsNullOrEmpty(sample.DownloadMethodXml))
            {
                string s = string.Format(Resources.MSG_DownloadingMethod, sample.DownloadMethodDesc);
                sample.AddReport(s);
                //for the download statement, offline validation set to true
                m_control.DownloadMethod(sample.DownloadMethodXml, true);
                // A stop request during the download is honored only after the download call
                // returns.
                sample.AddReport(Resources.MSG_DownloadingMethodDone);
                if (m_terminateThread)
                {
                    return;
                }
            }

            // ExecuteSample uses the same non-empty test, so a pretreatment injection is chosen
            // exactly when a pretreatment was downloaded here.
            bool isPretreat = !string.IsNullOrEmpty(sample.DownloadPretreatmentXml);
            if (isPretreat)
            {
                string ss = string.Format(Resources.MSG_DownloadingPretreatment, sample.DownloadPretreatmentDesc);
                sample.AddReport(ss);
                m_control.DownloadPretreatment(sample.DownloadPretreatmentXml);
                sample.AddReport(Resources.MSG_DownloadingPretreatmentDone);
                if (m_terminateThread)
                {
                    return;
                }
            }

            // Run parameters are optional, and null skips the call.
            if (sample.RunParameters != null)
            {
                m_control.SetRunParameter(sample.RunParameters);
            }

            // No stop check comes between the downloads and this call, so injection initialization
            // is requested once the downloads have run.
            m_control.InitializeForInjection();
            sample.AddReport(Resources.MSG_InitializeForInjectionDone);

            // 6000 loops of 100 ms give about 600 seconds for the ready-for-injection wait.
            // Readiness is checked once before the loop, so an instrument that is already ready
            // costs no sleep.
            remainingLoops = 6000;
            sample.AddReport(Resources.MSG_WaitReadyForInjection);
            bool readyForInjection = m_myDriver.m_SystemDevice.ReadyForInjection = m_control.IsReadyForInjection();
            while (!(m_terminateThread || readyForInjection))
            {
                remainingLoops--;
                if (remainingLoops <= 0)
                {
                    DumpDetailedStateInfos();
                    throw new Exception(Resources.ERR_WaitReadyForInjectionTimedOut);
                }

                Thread.Sleep(100);

                if ((remainingLoops % 10) == 0)
                {
                    AcquireSignals();
                }

                // Each new reading is mirrored to the system device's ReadyForInjection property,
                // the same way as the initialized flag above.
                readyForInjection = m_myDriver.m_SystemDevice.ReadyForInjection = m_control.IsReadyForInjection();
            }
            sample.AddReport(Resources.MSG_WaitReadyForInjectionDone);

            if (m_terminateThread)
            {
                return;
            }
        }

        /// <summary>
        /// Waits until the system device's WaitForCm flag reads false. It polls every 100 ms for up
        /// to 6000 loops, about 600 seconds, and fetches signals about once a second. Unlike the
        /// waits in PrepareSample, it also throws when the sample has been marked aborted, for
        /// example by AbortRun or a control abort event. A stop request ends the wait without an
        /// error.
        /// </summary>
        private void SyncWithCmPgm(SelfInitiatedSample sample)
        {
            int remainingLoops = 6000;
            sample.AddReport(Resources.MSG_WaitForCm);
            bool waitCm = m_myDriver.m_SystemDevice.WaitForCm;
            // The loop runs while the flag is true and no stop is requested. If the flag already
            // reads false, only the two report lines are written.
            while (!(m_terminateThread || !waitCm))
            {
                if (sample.Aborted)
                {
                    // This throw reaches RunSample's execution catch, which aborts the run on the
                    // instrument and then still waits for run completion.
                    throw new Exception(Resources.ERR_SampleWasAborted);
                }
                remainingLoops--;
                if (remainingLoops <= 0)
                {
                    DumpDetailedStateInfos();
                    throw new Exception(Resources.ERR_WaitForCmTimedOut);
                }
                Thread.Sleep(100);
                if ((remainingLoops % 10) == 0)
                {
                    AcquireSignals();
                }
                waitCm = m_myDriver.m_SystemDevice.WaitForCm;
            }
            sample.AddReport(Resources.MSG_WaitForCmDone);
            if (m_terminateThread)
            {
                return;
            }
        }

        /// <summary>
        /// For a self-initiated sample, it first waits on WaitForCm, then marks the sample Running
        /// and starts the run according to its injection mode. External only reports that it is
        /// waiting for an external injection; Standard performs a normal or pretreatment injection;
        /// OldInterface does nothing; any other mode calls StartRun. Ad-hoc samples, which come
        /// from the control's own run-start event, are only reported and marked Running, as are
        /// samples of any other type.
        /// </summary>
        private void ExecuteSample(Sample currentSample)
        {
            if (currentSample is SelfInitiatedSample)
            {
                SelfInitiatedSample sample = (SelfInitiatedSample)currentSample;
                SyncWithCmPgm(sample);
                bool isPreTreat = !string.IsNullOrEmpty(sample.DownloadPretreatmentXml);

                // Running is set before the injection call. If the injection throws, the sample
                // keeps this state while RunSample records the exception and aborts the run.
                sample.ChangeState(ESampleState.Running);

                switch (sample.InjectionMode)
                {
                    case InjectionMode.External:
                        currentSample.AddReport(Resources.MSG_WaitExternalInjection);
                        break;
                    case InjectionMode.Standard:
                        if (isPreTreat)
                        {
                            // The report shows the injection location and either the requested
                            // volume or the as-method text when no volume is specified.
                            string s = string.Format(Resources.MSG_PerformingPretreatInjection, sample.InjectionInfo.Injection.InjectionLocation, sample.InjectionInfo.Injection.VolumeSpecified ? sample.InjectionInfo.Injection.Volume.ToString() : Resources.MSG_AsMethod);
                            currentSample.AddReport(s);
                            // The injection info is wrapped in a one-element array because the
                            // control call takes a batch of injections.
                            m_control.PerformPretreatInjection(new IICInjectionInfo2[] { sample.InjectionInfo });
                        }
                        else
                        {
                            string s = string.Format(Resources.MSG_PerformingInjection, sample.InjectionInfo.Injection.InjectionLocation, sample.InjectionInfo.Injection.VolumeSpecified ? sample.InjectionInfo.Injection.Volume.ToString() : Resources.MSG_AsMethod);
                            currentSample.AddReport(s);
                            m_control.PerformInjection(new IICInjectionInfo2[] { sample.InjectionInfo });
                        }
                        break;
                    case InjectionMode.OldInterface:
                        break;
                    default:
                        // Modes not listed above start the run directly, without an injection
                        // command.
                        currentSample.AddReport(Resources.MSG_StartingRun);
                        m_control.StartRun();
                        break;
                }
            }
            else if (currentSample is AdHocSample)
            {
                currentSample.AddReport(Resources.MSG_AdHocRun);
                currentSample.ChangeState(ESampleState.Running);
            }
            else
            {
                currentSample.AddReport(Resources.MSG_UnknownRun);
                currentSample.ChangeState(ESampleState.Running);
            }
        }

        /// <summary>
        /// Takes m_currentSample from preparation to the end of its run. A self-initiated sample
        /// gets its readiness flags cleared, its volume property updated and PrepareSample run; a
        /// failure there marks it Complete, clears the slot, raises CanRunSampleChanged and aborts
        /// on the instrument. ExecuteSample follows, and its failures abort the run but do not skip
        /// the final step. Finally the method polls IsRunComplete once a second, fetching data in
        /// between, and on completion moves the sample to the complete list.
        /// </summary>
        private void RunSample()
        {
            if (m_currentSample is SelfInitiatedSample)
            {
                // Cleared before preparation, so the system device does not show readiness left
                // over from the previous run until PrepareSample polls the instrument again.
                m_myDriver.m_SystemDevice.InitializedForRun = false;
                m_myDriver.m_SystemDevice.ReadyForInjection = false;
                SelfInitiatedSample sample = (SelfInitiatedSample)m_currentSample;
                try
                {
                    // The volume property is updated from this sample's injection info and method
                    // XML before any instrument call, so it already applies while the preparation
                    // waits run.
                    m_myDriver.UpdateVolumeProperty(sample.InjectionInfo, sample.DownloadMethodXml);
                    PrepareSample(sample);
                    //if abort event as been fired within the prepare sample , exit prepare sample
                    if (m_terminateThread)
                        return;
                }
                catch (Exception ex)
                {
                    OnRunControlException(sample, ex);
                    m_currentSample.AddReport(Resources.ERR_PreparationEndingImmediately);
                    // A preparation failure skips the acquisition phase. The sample goes straight
                    // to Complete and is not put on the complete list, so FindSample no longer
                    // routes data to it.
                    m_currentSample.ChangeState(ESampleState.Complete);
                    lock (this)
                    {
                        m_currentSample = null;
                    }
                    if (CanRunSampleChanged != null)
                    {
                        CanRunSampleChanged(this, EventArgs.Empty);
                    }
                    // The instrument abort is sent last, after the slot is cleared and listeners
                    // have been told that a new run can start.
                    m_control.AbortRun();
                    return;
                }
            }

            try
            {
                ExecuteSample(m_currentSample);
            }
            catch (Exception ex)
            {
                OnRunControlException(m_currentSample, ex);
                // After an execution failure the code still falls through to the completion wait
                // below. The sample therefore leaves the current slot only once the instrument
                // reports the run complete.
                m_control.AbortRun();
            }

            m_currentSample.AddReport(Resources.MSG_WaitRunComplete);
            // This loop has no timeout. It ends when IsRunComplete returns true, or when an
            // exception escapes to UpdateThread.
            while (true)
            {
                bool runComplete = m_control.IsRunComplete();
                if (runComplete)
                {
                    m_currentSample.AddReport(Resources.MSG_RunComplete);
                    // The state is set to AcquiringData before the sample is added to the list, so
                    // a later AcquireSignals call can move it to Complete once all its data has
                    // arrived.
                    m_currentSample.ChangeState(ESampleState.AcquiringData);

                    lock (this)
                    {
                        // Adding to the list and clearing the current slot happen under one lock,
                        // so FindSample finds the sample in one place or the other throughout the
                        // move.
                        m_completeSamples.Add(m_currentSample);
                        m_currentSample = null;
                    }
                    if (CanRunSampleChanged != null)
                    {
                        CanRunSampleChanged(this, EventArgs.Empty);
                    }
                    return;
                }

                AcquireSignals();
                // The sleep comes after the data fetch, so the first completion check happens
                // right after ExecuteSample returns.
                Thread.Sleep(1000);
            }
        }

        /// <summary>
        /// Worker loop. While idle it calls AcquireSignals once a second and discards any
        /// exception, so a failing fetch does not end the thread. When m_triggerRun is set, it
        /// moves the pending sample into the current slot under the lock and calls RunSample. An
        /// exception that escapes RunSample is reported on the sample, and the sample is then put
        /// on the complete list.
        /// </summary>
        private void UpdateThread()
        {
            while (!m_terminateThread)
            {
                while (!m_terminateThread && !m_triggerRun)
                {
                    try
                    {
                        AcquireSignals();
                    }
                    catch
                    {
                    }
                    Thread.Sleep(1000);
                }
                if (m_terminateThread)
                {
                    break;
                }

                lock (this)
                {
                    // A self-initiated sample wins when both slots are filled. The trigger is then
                    // cleared, so the ad-hoc sample stays pending until m_triggerRun is set again.
                    if (m_nextSelfInitiatedSample != null)
                    {
                        m_currentSample = m_nextSelfInitiatedSample;
                        m_nextSelfInitiatedSample = null;
                    }
                    else if (m_nextAdHocSample != null)
                    {
                        m_currentSample = m_nextAdHocSample;
                        m_nextAdHocSample = null;
                    }
                    m_triggerRun = false;
                }
                try
                {
                    RunSample();
                }
                catch (Exception ex)
                {
                    lock (this)
                    {
                        // A sample that reaches this point keeps whatever state it had. Putting it
                        // on the complete list lets FindSample keep routing its data.
                        if (m_currentSample != null)
                        {
                            string s = string.Format(Resources.ERR_ExceptionDuringRun, ex.Message);
                            m_currentSample.AddReport(s);
                            m_completeSamples.Add(m_currentSample);
                            m_currentSample = null;
                        }
                    }
                }
            }
        }

        #region Method management 

        /// <summary>
        /// With null or empty XML, it uploads the method from the instrument only when nothing is
        /// cached, and otherwise keeps the cached method. With non-empty XML, it assigns the text
        /// to m_method only when it differs from the cache. Example: Run with "A" and then again
        /// with "A" leaves m_method untouched, and an ad-hoc start afterwards keeps "A" instead of
        /// uploading. Both callers hold the engine lock.
        /// </summary>
        private void UpdateMethod(string methodXml)
        {
            if (string.IsNullOrEmpty(methodXml))
            {
                if (string.IsNullOrEmpty(m_methodXml))
                {
                    // The uploaded text is cached as well, so later ad-hoc starts reuse it without
                    // asking the instrument again.
                    m_methodXml = m_control.UploadMethod();
                    m_method.Method = m_methodXml;
                }
                return;
            }
            if (methodXml != m_methodXml)
            {
                m_method.Method = methodXml;
                m_methodXml = methodXml;
            }
        }

        #endregion


        /// <summary>
        /// Handles a sample's Disposed event. It unsubscribes first, then throws if the sample is
        /// still the current one or still on the complete list. Sample.Dispose raises the event
        /// only after notifying its children, so they are already notified when the throw happens.
        /// The exception travels back to whoever called Dispose on the sample.
        /// </summary>
        void sample_Disposed(object sender, EventArgs e)
        {
            Sample sample = (Sample)sender;
            // Unsubscribing before the checks means a second Dispose of the same sample does not
            // reach these checks again.
            sample.Disposed -= new EventHandler(sample_Disposed);

            lock (this)
            {
                if (sample == m_currentSample)
                {
                    throw new Exception("Can not dispose sample while still executing");
                }
                if (m_completeSamples.Contains(sample))
                {
                    throw new Exception("Can not dispose sample while still acquiring data");
                }
            }
        }

        /// <summary>
        /// Routes a control abort to the sample with the matching run ID, searching the current
        /// sample and samples still acquiring data. Pending samples and unknown run IDs are
        /// ignored.
        /// </summary>
        private void m_control_ControlAbort(object sender, ControlAbortEventArgs eventArgs)
        {
            Sample sample = FindSample(eventArgs.RunID);
            if (sample != null)
            {
                sample.OnControlAbortEvent();
            }
        }

        /// <summary>
        /// Called when the control starts a run by itself. Under the lock, it refuses if a sample
        /// is current or an ad-hoc sample is already pending; a pending self-initiated sample does
        /// not block it. It then makes sure a method is loaded and places a new ad-hoc sample in
        /// the pending slot. After notifying listeners, it triggers the worker and disposes the
        /// previous ad-hoc sample. Every failure is written to the audit trail as an error rather
        /// than thrown back to the control.
        /// </summary>
        private void m_control_AdHocRunStart(object sender, AdHocRunStartEventArgs eventArgs)
        {
            try
            {
                AdHocSample newSample;
                lock (this)
                {
                    if (m_currentSample != null)
                    {
                        throw new Exception("Run '" + m_currentSample.ID + "' is still in progress");
                    }
                    if (m_nextAdHocSample != null)
                    {
                        throw new Exception("Run '" + m_nextAdHocSample.ID + "' is still in progress");
                    }

                    // Null keeps the cached method. The instrument is asked to upload one only if
                    // nothing has been cached yet.
                    UpdateMethod(null);

                    newSample = new AdHocSample(eventArgs.RunID, m_method, m_myDriver);
                    // Subscribing to Disposed lets the engine throw if this sample is disposed
                    // while it is still running or still acquiring data.
                    newSample.Disposed += new EventHandler(sample_Disposed);
                    newSample.AddReport(Resources.MSG_InitializingAdHocRun);
                    m_nextAdHocSample = newSample;
                }
                if (CanRunSampleChanged != null)
                {
                    CanRunSampleChanged(this, EventArgs.Empty);
                }
                if (SampleAdded != null)
                {
                    SampleAdded(this, new SampleEngineEventArgs(newSample));
                }
                // The trigger is set after the listeners have seen the new sample, so they know
                // about it before the worker can start running it.
                m_triggerRun = true;

                if (m_lastAdHocSample != null)
                {
                    // The previous ad-hoc sample cannot be current here, because of the check
                    // above. If it is still acquiring data, its Disposed handler throws; the catch
                    // below audits that, and m_lastAdHocSample keeps pointing at the old sample.
                    m_lastAdHocSample.Dispose();
                }

                m_lastAdHocSample = newSample;
            }
            catch (Exception ex)
            {
                string s = string.Format(Resources.ERR_ExceptionDuringRun, ex.Message);
                m_myDriver.m_SystemDevice.AuditMessage(AuditLevel.Error, s, ex.StackTrace);
            }
        }

        #region ISampleEngine methods

        //
        // All exceptions are propagated to the IControl interface, and possibly
        // handled by the driver framework. They're shown in a messagebox, and
        // consequently they may only contain a user-safe message.
        //
        public ISelfInitiatedSample Run(RunMode runMode, IICInjectionInfo2 injectionInfo,
                            InjectionMode injectionMode, IICRunParameter[] runParameters,
                            string methodXml, string pretreatmentXml,
                            string methodDesc, string pretreatDesc)
        {
            // Refuses with SampleEngineOccupiedException when a sample is current or a
            // self-initiated sample is already pending; a pending ad-hoc sample does not block it.
            // Under the lock it updates the method, optionally runs the audit converter, obtains a
            // run ID from the instrument and fills the pending slot, so two concurrent callers
            // cannot both fill it. Listeners are told before the worker is triggered, and the
            // returned sample is still pending.
            SelfInitiatedSample newSample;
            lock (this)
            {
                if (m_currentSample != null)
                {
                    throw new SampleEngineOccupiedException("Run '" + m_currentSample.ID + "' is still in progress");
                }
                if (m_nextSelfInitiatedSample != null)
                {
                    throw new SampleEngineOccupiedException("Run '" + m_nextSelfInitiatedSample.ID + "' is still in progress");
                }

                // Null or empty XML keeps the cached method, and an upload happens only if nothing
                // is cached yet.
                UpdateMethod(methodXml);
                
                //we run an offline test on the method in the converter to check if we can download the method later
                //if not previous methods won't be downloaded
                //so run test right away
                if (m_myDriver.AllowOffline)
                {
                    // If the conversion throws, the exception leaves Run before InitializeForRun
                    // is called and before the slot is filled.
                    MethodToAuditConverter converter = new MethodToAuditConverter(m_myDriver);
                    converter.Convert(m_myDriver.ICFConfiguration, methodXml, pretreatmentXml);
                }

                // The instrument issues the run ID here. FindSample later matches incoming data
                // and abort events by this ID's string.
                IICRunID instrumentRunID = m_control.InitializeForRun(new InitializeRunInfo(runMode));
                newSample = new SelfInitiatedSample(instrumentRunID, m_method, runMode,
                                injectionInfo, injectionMode, runParameters,
                                methodXml, pretreatmentXml, methodDesc, pretreatDesc, m_myDriver);
                // Subscribing to Disposed lets the engine throw if this sample is disposed while
                // it is still running or still acquiring data.
                newSample.Disposed += new EventHandler(sample_Disposed);
                string s = string.Format(Resources.MSG_InitializingRun, instrumentRunID.ID);
                newSample.AddReport(s);
                m_nextSelfInitiatedSample = newSample;
            }
            if (CanRunSampleChanged != null)
            {
                CanRunSampleChanged(this, EventArgs.Empty);
            }
            if (SampleAdded != null)
            {
                SampleAdded(this, new SampleEngineEventArgs(newSample));
            }
            // Set after the lock is released. The idle worker sees it within about one second.
            m_triggerRun = true;
            return newSample;
        }

        /// <summary>
        /// Reports the current sample's state while one is in the slot. Otherwise it reports
        /// AcquiringData while any finished sample is still waiting for data, and Complete when
        /// none is. A sample that is only pending gives Complete.
        /// </summary>
        public ESampleState State
        {
            get
            {
                lock (this)
                {
                    if (m_currentSample != null)
                    {
                        return m_currentSample.State;
                    }
                    else if (m_completeSamples.Count > 0)
                    {
                        return ESampleState.AcquiringData;
                    }
                    return ESampleState.Complete;
                }
            }
        }

        /// <summary>
        /// Marks the pending and current samples aborted with "user abort" under the lock, then
        /// tells the instrument to abort outside the lock. Samples on the complete list are not
        /// touched. SetAborted ignores samples that are already aborted, so repeated calls keep the
        /// first reason.
        /// </summary>
        internal void AbortRun()
        {
            lock (this)
            {
                if (m_nextSelfInitiatedSample != null)
                {
                    m_nextSelfInitiatedSample.SetAborted("user abort");
                }
                if (m_nextAdHocSample != null)
                {
                    m_nextAdHocSample.SetAborted("user abort");
                }
                if (m_currentSample != null)
                {
                    m_currentSample.SetAborted("user abort");
                }
            }
            m_control.AbortRun();
        }

        #endregion

        /// <summary>
        /// Called just before each wait-loop timeout exception is thrown. For each device, it
        /// writes every connection, error and ready state description to that device's audit trail
        /// as an information message, one message per string, using the matching resource format. A
        /// null result from the control writes nothing.
        /// </summary>
        private void DumpDetailedStateInfos()
        {
            if (m_control == null)
                return;

            IICDetailedStateInfo[] detailedStateInfos = m_control.GetDetailedStateInfos();
            if (detailedStateInfos != null)
            {
                foreach (IICDetailedStateInfo info in detailedStateInfos)
                {
                    foreach (string s in info.ConnectionStateDescription)
                    {
                        this.DumpDetailedStateInfo(info.DeviceInfo.DeviceID, Resources.MSG_ConnectionStateDescription, s);
                    }
                    foreach (string s in info.ErrorStateDescription)
                    {
                        DumpDetailedStateInfo(info.DeviceInfo.DeviceID, Resources.MSG_ErrorStateDescription, s);
                    }
                    foreach (string s in info.ReadyStateDescription)
                    {
                        DumpDetailedStateInfo(info.DeviceInfo.DeviceID, Resources.MSG_ReadyStateDescription, s);
                    }
                }
            }
        }

        private void DumpDetailedStateInfo(string deviceID, string format, string s)
        {
            if (m_myDriver != null)
            {
                // The audit target is looked up by device ID through the driver. Descriptions for
                // devices the driver does not return are dropped.
                IAuditTrailProcessor device = m_myDriver.FindDevice(deviceID);
                if (device != null)
                {
                    string msg = string.Format(format, s);
                    device.AuditMessage(AuditLevel.Information, msg);
                }
            }
        }

        #region Nested type: InitializeRunInfo

        /// <summary>
        /// Carries the run mode into InitializeForRun.
        /// </summary>
        private class InitializeRunInfo : IICInitializeRunInfo
        {
            private readonly RunMode m_mode;

            public InitializeRunInfo(RunMode mode)
            {
                m_mode = mode;
            }

            #region IICInitializeRunInfo Members

            public RunMode Mode
            {
                get
                {
                    return m_mode;
                }
            }

            #endregion
        }

        #endregion

        #region Nested type: Sample

        /// <summary>
        /// One run. The constructor reads the method's signal and result lists. It creates a Signal
        /// for each acquired aux or chromatogram signal, one for each acquired spectrum signal that
        /// has a device, and an AnalyticalResult for each acquired result. Each kind starts
        /// incomplete only once an entry of that kind is added. Push methods forward records to the
        /// matching child and recompute the kind's flag when a record marked end of data arrives.
        /// </summary>
        private abstract class Sample : ISample, IDisposable, IProcessReport
        {
            #region Disposed event

            public event EventHandler Disposed;

            #endregion

            /// <summary>
            /// Static counter shared by every sample. Each constructor increments it, so
            /// application run IDs count 1, 2, 3 across all samples in the process.
            /// </summary>
            private static int m_lastID;

            private readonly string m_id;
            private readonly IICRunID m_instrumentRunID;
            private ICFDriver m_myDriver;

            private ESampleState m_state;

            private bool m_aborted;
            private string m_error = string.Empty;

            private readonly List<Signal> m_auxSignals = new List<Signal>();
            private readonly List<Signal> m_chromSignals = new List<Signal>();
            private readonly List<Signal> m_spectrumSignals = new List<Signal>();
            private readonly List<AnalyticalResult> m_analyticalResults = new List<AnalyticalResult>();
            /// <summary>
            /// These flags start true, so a kind with no acquired entries never holds a sample
            /// back. The constructor sets a flag to false as soon as it adds one entry of that
            /// kind.
            /// </summary>
            private bool m_chromTraceAcquisitionComplete = true;
            private bool m_auxTraceAcquisitionComplete = true;
            private bool m_spectrumTraceAcquisitionComplete = true;
            private bool m_analyticalResultsAcquisitionComplete = true;

            protected Sample(IICRunID instrumentRunID, IICMethod method, ICFDriver driver)
            {
                m_instrumentRunID = instrumentRunID;
                m_myDriver = driver;
                m_lastID++;
                m_id = m_lastID.ToString();
                // The instrument run ID is the one FindSample matches on. The application ID above
                // is only used in titles and reports.
                AddReport("Application run id = '" + m_id + "'");
                AddReport("Instrument run id = '" + instrumentRunID.ID + "'");

                foreach (IICSignalInfo info in method.GetAuxSignalInfos())
                {
                    if (info.Acquire)
                    {
                        // Aux and chromatogram signals are added with whatever device lookup
                        // returns. Signal checks for a null device before sending it data or
                        // report lines.
                        ICFChromSignalDevice dev = m_myDriver.FindChannel2DAux(info);
                        m_auxSignals.Add(new Signal("AuxSignal", info, this, dev));
                        m_auxTraceAcquisitionComplete = false;
                    }
                    else
                    {
                        AddReport("Aux Signal " + SignalName(info) + " without corresponding CM device");
                    }
                    AddReport("Aux Signal " + SignalName(info) + " = " + (info.Acquire ? "acquire" : "ignore"));
                }

                foreach (IICSignalInfo info in method.GetChromSignalInfos())
                {
                    if (info.Acquire)
                    {
                        ICFChromSignalDevice dev = m_myDriver.FindChannel2DChm(info);
                        m_chromSignals.Add(new Signal("ChromSignal", info, this, dev));
                        m_chromTraceAcquisitionComplete = false;
                    }
                    else
                    {
                        AddReport("Chrom Signal " + SignalName(info) + " without corresponding CM device");
                    }
                    AddReport("Chrom Signal " + SignalName(info) + " = " + (info.Acquire ? "acquire" : "ignore"));
                }

                foreach (IICSpectrumSignalInfo info in method.GetSpectrumSignalInfos())
                {
                    if (info.Acquire)
                    {
                        // Spectrum acquisition counts as pending only when a device was found
                        // for an acquired spectrum signal.
                        ICFSpectrumSignalForDADDevice dev = m_myDriver.FindChannel3D(info);
                        // A diode-array spectrum device is tried first and a scan writer second. A
                        // spectrum signal with neither device is not added and does not hold the
                        // sample back.
                        if (dev != null)
                        {
                            m_spectrumSignals.Add(new Signal("Spectrum", info, this, dev));                            
                            m_spectrumTraceAcquisitionComplete = false;
                        }
                        else
                        {
                            ScanWriterDevice dev2 = m_myDriver.FindScanWriterDevice(info);
                            if (dev2 != null)
                            {
                                m_spectrumSignals.Add(new Signal("ScanWriter", info, this, dev2));
                                m_spectrumTraceAcquisitionComplete = false;
                            }
                            else
                            {
                                AddReport("Spectrum Signal " + SignalName(info) + " without corresponding CM device");
                            }
                        }
                    }
                    AddReport("Spectrum Signal " + SignalName(info) + " = " + (info.Acquire ? "acquire" : "ignore"));
                }

                foreach (IICAnalyticalResultInfo info in method.GetAnalyticalResultInfos())
                {
                    if (info.Acquire)
                    {
                        // Analytical results need no device. Each acquired result is tracked and
                        // must receive its own end-of-data record.
                        m_analyticalResults.Add(new AnalyticalResult(info, this));
                        m_analyticalResultsAcquisitionComplete = false;
                    }
                    AddReport("Analytical Result " + info.Name + " = " + (info.Acquire ? "acquire" : "ignore"));
                }
            }

            /// <summary>
            /// Example: RoleName "Pump", indexWithinRole 0, Name "Pressure" and ID "P1" give
            /// "Pump1.Pressure P1". The role index is shown one-based.
            /// </summary>
            private static string SignalName(IICSignalInfo info)
            {
                return string.Format("{0}{1}.{2} {3}",
                                     info.SignalSource.RoleName,
                                     info.SignalSource.indexWithinRole + 1,
                                     info.Name,
                                     info.ID);
            }

            #region IDisposable Members

            /// <summary>
            /// Notifies every child Signal and AnalyticalResult, then raises Disposed. The engine's
            /// handler on that event may throw, which happens after the children have already been
            /// notified.
            /// </summary>
            public void Dispose()
            {
                foreach (Signal s in m_chromSignals)
                {
                    s.OnDisposed();
                }
                foreach (Signal s in m_auxSignals)
                {
                    s.OnDisposed();
                }
                foreach (Signal s in m_spectrumSignals)
                {
                    s.OnDisposed();
                }
                foreach (AnalyticalResult s in m_analyticalResults)
                {
                    s.OnDisposed();
                }
                if (Disposed != null)
                {
                    Disposed(this, EventArgs.Empty);
                }
            }

            #endregion

            #region ISample Members

            public string ID
            {
                get
                {
                    return m_id;
                }
            }

            public IICRunID RunID
            {
                get
                {
                    return m_instrumentRunID;
                }
            }

            public bool Aborted
            {
                get
                {
                    return m_aborted;
                }
            }

            public string Error
            {
                get
                {
                    return m_error;
                }
            }

            public ESampleState State
            {
                get
                {
                    return m_state;
                }
            }

            public event EventHandler<StateChangedEventArgs> StateChanged;

            /// <summary>
            /// Does nothing when the state is unchanged, so repeated calls produce no duplicate
            /// report line or event.
            /// </summary>
            public void ChangeState(ESampleState newState)
            {
                if (newState != m_state)
                {
                    m_state = newState;
                    AddReport("State changed to '" + newState + "'");
                    if (StateChanged != null)
                    {
                        StateChanged(this, new StateChangedEventArgs(newState));
                    }
                }
            }
            #endregion

            #region ISample.Info-Properties

            /// <summary>
            /// The info properties are lazy and walk the live lists on each enumeration. They
            /// include only the entries the constructor actually added.
            /// </summary>
            public IEnumerable<IICSignalInfo> AuxSignalInfos
            {
                get
                {
                    foreach (Signal s in m_auxSignals)
                    {
                        yield return s.Info;
                    }
                }
            }

            public IEnumerable<IICSignalInfo> ChromSignalInfos
            {
                get
                {
                    foreach (Signal s in m_chromSignals)
                    {
                        yield return s.Info;
                    }
                }
            }

            public IEnumerable<IICSpectrumSignalInfo> SpectrumSignalInfos
            {
                get
                {
                    foreach (Signal s in m_spectrumSignals)
                    {
                        // The cast holds because m_spectrumSignals is only filled from
                        // IICSpectrumSignalInfo entries.
                        yield return (IICSpectrumSignalInfo)s.Info;
                    }
                }
            }

            public IEnumerable<IICAnalyticalResultInfo> AnalyticalResultInfos
            {
                get
                {
                    foreach (AnalyticalResult s in m_analyticalResults)
                    {
                        yield return s.Info;
                    }
                }
            }
            #endregion

            #region ISample.XXXReports-Properties

            /// <summary>
            /// Yields chromatogram, then aux, then spectrum signals. Analytical results are exposed
            /// separately below.
            /// </summary>
            public IEnumerable<IProcessReport> SignalReports
            {
                get
                {
                    foreach (Signal s in m_chromSignals)
                    {
                        yield return s;
                    }
                    foreach (Signal s in m_auxSignals)
                    {
                        yield return s;
                    }
                    foreach (Signal s in m_spectrumSignals)
                    {
                        yield return s;
                    }
                }
            }

            public IEnumerable<IProcessReport> AnalyticalResultReports
            {
                get
                {
                    foreach (AnalyticalResult r in m_analyticalResults)
                    {
                        yield return r;
                    }
                }
            }
            #endregion

            #region Moved from Metadata to Sample
            /// <summary>
            /// These properties return the live lists, not copies, and the completeness flags are
            /// recomputed from these same lists.
            /// </summary>
            public List<Signal> AuxSignals
            {
                get
                {
                    return m_auxSignals;
                }
            }

            public List<Signal> ChromSignals
            {
                get
                {
                    return m_chromSignals;
                }
            }

            public List<Signal> SpectrumSignals
            {
                get
                {
                    return m_spectrumSignals;
                }
            }

            public List<AnalyticalResult> AnalyticalResults
            {
                get
                {
                    return m_analyticalResults;
                }
            }
            #endregion

            #region Reporting
            /// <summary>
            /// Report lines are only delivered to current subscribers. Nothing is stored for later
            /// ones.
            /// </summary>
            public void AddReport(string report)
            {
                if (ReportLineAdded != null)
                {
                    ReportLineAdded(this, new ReportEventArgs(report));
                }
            }

            public void AddStacktrace(string report)
            {
                if (StacktraceLineAdded != null)
                {
                    StacktraceLineAdded(this, new ReportEventArgs(report));
                }
            }

            #endregion

            #region IProcessReport Members

            public string Title
            {
                get
                {
                    return "Run " + m_id;
                }
            }

            public event EventHandler<ReportEventArgs> ReportLineAdded;

            public event EventHandler<ReportEventArgs> StacktraceLineAdded;
            #endregion

            #region Acquisition handling
            public bool ChromTraceAcquisitionComplete
            {
                get
                {
                    return m_chromTraceAcquisitionComplete;
                }
            }

            /// <summary>
            /// Recomputes the flag from the children: it is true only when every chromatogram
            /// signal has finished, and an empty list gives true.
            /// </summary>
            private void UpdateChromTraceAcquisitionCompleteFlag()
            {
                m_chromTraceAcquisitionComplete = true;
                foreach (Signal s in m_chromSignals)
                {
                    if (!s.AcquisitionFinished)
                    {
                        m_chromTraceAcquisitionComplete = false;
                        break;
                    }
                }
            }

            public bool AuxTraceAcquisitionComplete
            {
                get
                {
                    return m_auxTraceAcquisitionComplete;
                }
            }

            /// <summary>
            /// Same recomputation for the aux signals.
            /// </summary>
            private void UpdateAuxTraceAcquisitionCompleteFlag()
            {
                m_auxTraceAcquisitionComplete = true;
                foreach (Signal s in m_auxSignals)
                {
                    if (!s.AcquisitionFinished)
                    {
                        m_auxTraceAcquisitionComplete = false;
                        break;
                    }
                }
            }

            public bool SpectrumTraceAcquisitionComplete
            {
                get
                {
                    return m_spectrumTraceAcquisitionComplete;
                }
            }

            /// <summary>
            /// Same recomputation for the spectrum signals.
            /// </summary>
            private void UpdateSpectrumTraceAcquisitionCompleteFlag()
            {
                m_spectrumTraceAcquisitionComplete = true;
                foreach (Signal s in m_spectrumSignals)
                {
                    if (!s.AcquisitionFinished)
                    {
                        m_spectrumTraceAcquisitionComplete = false;
                        break;
                    }
                }
            }

            public bool AnalyticalResultsAcquisitionComplete
            {
                get
                {
                    return m_analyticalResultsAcquisitionComplete;
                }
            }

            /// <summary>
            /// Same recomputation for the analytical results, using their AcquisitionFinished
            /// flags.
            /// </summary>
            private void UpdateAnalyticalResultsAcquisitionCompleteFlag()
            {
                m_analyticalResultsAcquisitionComplete = true;
                foreach (AnalyticalResult r in m_analyticalResults)
                {
                    if (!r.AcquisitionFinished)
                    {
                        m_analyticalResultsAcquisitionComplete = false;
                        break;
                    }
                }
            }

            #endregion

            #region Data Parsing

            /// <summary>
            /// Linear search by signal ID. Null means no match, which PushChromData turns into an
            /// exception.
            /// </summary>
            private Signal FindChromSignal(String id)
            {
                foreach (Signal s in m_chromSignals)
                {
                    if (s.Info.ID == id)
                    {
                        return s;
                    }
                }
                return null;
            }

            /// <summary>
            /// For a record marked end of data, it writes a summary line first, even if the push
            /// then fails. It throws when chromatogram acquisition is already complete or the
            /// signal ID is unknown. After forwarding, an end-of-data record recomputes the flag,
            /// and once all four kinds are complete a finished line is written. Example: with two
            /// chromatogram signals, the flag stays false after the first signal's last record and
            /// becomes true after the second's.
            /// </summary>
            public void PushChromData(IICXYSignalData chromData)
            {
                if (chromData.EndOfData)
                {
                    if (chromData.YData.Length > 0)
                    {
                        // The last X value is read at index YData.Length - 1, so XData must hold
                        // at least as many entries as YData.
                        AddReport(string.Format("   ChromSignal '{0}': {1} points (last record {2})",
                                   chromData.SignalID, chromData.YData.Length,
                                   chromData.XData[chromData.YData.Length - 1]
                                   ));
                    }
                    else
                    {
                        AddReport(string.Format("   ChromSignal '{0}': {1} points (last record)",
                                    chromData.SignalID, chromData.YData.Length));
                    }
                }
                if (m_chromTraceAcquisitionComplete)
                {
                    throw new Exception("Chrom data acquisition already complete.");
                }

                Signal signal = FindChromSignal(chromData.SignalID);
                if (signal == null)
                {
                    throw new Exception(
                        string.Format("Chrom data received for unexpected signal ID: {0}.", 
                        chromData.SignalID));
                }

                signal.PushSignalData(chromData);

                if (chromData.EndOfData)
                {
                    UpdateChromTraceAcquisitionCompleteFlag();
                }
                // This test runs after every record, so the finished line can be written more than
                // once when records keep arriving after completion, for other kinds or through
                // repeated pushes.
                if (m_chromTraceAcquisitionComplete && m_auxTraceAcquisitionComplete
                    && m_spectrumTraceAcquisitionComplete && m_analyticalResultsAcquisitionComplete)
                {
                    AddReport("Signal acquisition finished");
                }
            }

            private Signal FindAuxSignal(String id)
            {
                foreach (Signal s in m_auxSignals)
                {
                    if (s.Info.ID == id)
                    {
                        return s;
                    }
                }
                return null;
            }

            /// <summary>
            /// Same steps as PushChromData, applied to the aux signal list and the aux flag.
            /// </summary>
            public void PushAuxData(IICXYSignalData auxData)
            {
                if (auxData.EndOfData)
                {
                    if (auxData.YData.Length > 0)
                    {
                        AddReport(string.Format("   AuxSignal '{0}': {1} points (last record {2})",
                                   auxData.SignalID, auxData.YData.Length,
                                   auxData.XData[auxData.YData.Length - 1]
                                   ));
                    }
                    else
                    {
                        AddReport(string.Format("   AuxSignal '{0}': {1} points (last record)",
                                    auxData.SignalID, auxData.YData.Length));
                    }
                }
                if (m_auxTraceAcquisitionComplete)
                {
                    throw new Exception("Aux data acquisition already complete.");
                }

                Signal signal = FindAuxSignal(auxData.SignalID);
                if (signal == null)
                {
                    throw new Exception(
                        string.Format("Aux data received for unexpected signal ID: {0}.",
                        auxData.SignalID));
                }

                signal.PushSignalData(auxData);

                if (auxData.EndOfData)
                {
                    UpdateAuxTraceAcquisitionCompleteFlag();
                }
                if (m_chromTraceAcquisitionComplete && m_auxTraceAcquisitionComplete
                    && m_spectrumTraceAcquisitionComplete && m_analyticalResultsAcquisitionComplete)
                {
                    AddReport("Signal acquisition finished");
                }
            }

            private Signal FindSpectrumSignal(String id)
            {
                foreach (Signal s in m_spectrumSignals)
                {
                    if (s.Info.ID == id)
                    {
                        return s;
                    }
                }
                return null;
            }

            /// <summary>
            /// Same steps as PushChromData, applied to the spectrum list. The summary shows the
            /// number of spectra and the time in ms of the last spectrum.
            /// </summary>
            public void PushSpectrumData(IICSpectrumData spectrumData)
            {
                if (spectrumData.EndOfData)
                {
                    if (spectrumData.SpectraData.Length > 0)
                    {
                        AddReport(string.Format("   Spectrum '{0}': {1} spectra (last record, time {2} ms)",
                            spectrumData.SignalID, spectrumData.SpectraData.Length,
                            spectrumData.SpectraData[spectrumData.SpectraData.Length - 1].MillisecondsSinceStartOfRun));
                    }
                    else
                    {
                        AddReport(string.Format("   Spectrum '{0}': {1} spectra (last record)", spectrumData.SignalID, spectrumData.SpectraData.Length));
                    }
                }
                if (m_spectrumTraceAcquisitionComplete)
                {
                    throw new Exception("Spectrum data acquisition already complete.");
                }

                Signal signal = FindSpectrumSignal(spectrumData.SignalID);
                if (signal == null)
                {
                    throw new Exception("Spectrum data received for unexpected signal ID '" + spectrumData.SignalID + "'.");
                }

                signal.PushSignalData(spectrumData);

                if (spectrumData.EndOfData)
                {
                    UpdateSpectrumTraceAcquisitionCompleteFlag();
                }
                if (m_chromTraceAcquisitionComplete && m_auxTraceAcquisitionComplete && m_spectrumTraceAcquisitionComplete && m_analyticalResultsAcquisitionComplete)
                {
                    AddReport("Signal acquisition finished");
                }
            }

            private AnalyticalResult FindAnalyticalResult(string id)
            {
                foreach (AnalyticalResult r in m_analyticalResults)
                {
                    if (r.Info.ID == id)
                    {
                        return r;
                    }
                }
                return null;
            }

            /// <summary>
            /// Walks the info sequence, which comes from the same m_analyticalResults list as
            /// FindAnalyticalResult, and returns the info directly.
            /// </summary>
            private IICAnalyticalResultInfo FindAnalyticalResultInfo(string id)
            {
                foreach (IICAnalyticalResultInfo r in AnalyticalResultInfos)
                {
                    if (r.ID == id)
                    {
                        return r;
                    }
                }
                return null;
            }

            /// <summary>
            /// Reports every record, not only the last, then checks completeness and the result ID
            /// the same way the signal pushes do, and forwards to the matching AnalyticalResult.
            /// Each fraction entry is also written as tube information to the audit device found
            /// with a null device ID. Each run-diagnostic value becomes one property audit on the
            /// device of the result's source.
            /// </summary>
            public void PushAnalyticalResult(IICAnalyticalResultData resultData)
            {
                AddReport(string.Format("   Analytical result '{0}': {1} results {2}",
                    resultData.AnalyticalResultID, resultData.AnalyticalResults.Length,
                    resultData.EndOfData ? " (last record)" : ""));

                if (m_analyticalResultsAcquisitionComplete)
                {
                    throw new Exception("Analytical result data acquisition already complete.");
                }

                AnalyticalResult result = FindAnalyticalResult(resultData.AnalyticalResultID);
                if (result == null)
                {
                    throw new Exception("Analytical result data received for unexpected result ID '" + resultData.AnalyticalResultID + "'.");
                }

                result.PushAnalyticalResultData(resultData);

                foreach (IICAnalyticalSingleResultData result1 in resultData.AnalyticalResults)
                {
                    if (result1 is IICFractionResultData)
                    {
                        IAuditTrailProcessor proc = m_myDriver.FindDevice(null);
                        if (proc != null)
                        {
                            IICFractionResultData fractionResultData = result1 as IICFractionResultData;
                            // One PeakDetectorFractionInfo is built per detector. It is named
                            // after the chromatogram channel matching the detector ID when the
                            // driver finds one, and after the detector ID otherwise.
                            PeakDetectorFractionInfo[] info = new PeakDetectorFractionInfo[fractionResultData.PeakDetectorInfos.GetLength(0)];
                            for (int i = 0; i < fractionResultData.PeakDetectorInfos.GetLength(0); i++)
                            {
                                info[i] = new PeakDetectorFractionInfo();
                                info[i].DelayTime = fractionResultData.PeakDetectorInfos[i].DelayTime;
                                info[i].PeakDetected = fractionResultData.PeakDetectorInfos[i].PeakDetected;
                                ICFChromSignalDevice chromDevice = m_myDriver.FindChannel2DChm(fractionResultData.PeakDetectorInfos[i].PeakDetector.ID);
                                if (chromDevice != null)
                                {
                                    info[i].PeakDetectorDeviceName = chromDevice.AsIChannel().Name;
                                }
                                else
                                {
                                    info[i].PeakDetectorDeviceName = fractionResultData.PeakDetectorInfos[i].PeakDetector.ID;
                                }
                            }
                            // The volume is passed only when specified, and null otherwise. Start
                            // and end times are divided by 60; for example, 120 and 180 become 2
                            // and 3.
                            proc.WriteTubeInformation(fractionResultData.FractionID, fractionResultData.Location,
                                fractionResultData.VolumeSpecified ? fractionResultData.Volume : null, null,
                                fractionResultData.StartTime / 60, fractionResultData.EndTime / 60, fractionResultData.StartReason, fractionResultData.EndReason,
                                info);
                        }
                    }

                    if (result1 is IICRunDiagnosticData)
                    {
                        // When the result info or its source is missing, dev stays null and the
                        // device lookup uses a null ID.
                        IICAnalyticalResultInfo info = FindAnalyticalResultInfo(resultData.AnalyticalResultID);
                        string dev = null;
                        if (info != null && info.ResultSource != null)
                            dev = info.ResultSource.DeviceID;
                        IAuditTrailProcessor proc = m_myDriver.FindDevice(dev);
                        if (proc != null)
                        {
                            IICRunDiagnosticData runDiagnosticData = result1 as IICRunDiagnosticData;
                            foreach (IICKeyValueBase keyValue in runDiagnosticData.Values)
                            {
                                string name = keyValue.Name;
                                string symbol = keyValue.ID;
                                string uom = "";
                                if (keyValue.UnitSpecified)
                                    uom = keyValue.Unit;
                                // Each value type is tested on its own, so a value that matches
                                // none of the four types is skipped without an audit entry.
                                if (keyValue is IICKeyValueInt)
                                {
                                    IICKeyValueInt intValue = keyValue as IICKeyValueInt;
                                    proc.AuditSetProperty(new RetentionTime(), AuditLevel.Information,
                                        symbol,
                                        intValue.Value,
                                        uom,
                                        0);
                                }
                                if (keyValue is IICKeyValueDouble)
                                {
                                    IICKeyValueDouble doubleValue = keyValue as IICKeyValueDouble;
                                    proc.AuditSetProperty(new RetentionTime(), AuditLevel.Information,
                                        symbol,
                                        doubleValue.Value,
                                        uom,
                                        6);
                                }
                                if (keyValue is IICKeyValueString)
                                {
                                    IICKeyValueString stringValue = keyValue as IICKeyValueString;
                                    proc.AuditSetProperty(new RetentionTime(), AuditLevel.Information,
                                        symbol,
                                        stringValue.Value);
                                }
                                if (keyValue is IICKeyValueBoolean)
                                {
                                    IICKeyValueBoolean boolValue = keyValue as IICKeyValueBoolean;
                                    proc.AuditSetProperty(new RetentionTime(), AuditLevel.Information,
                                        symbol,
                                        boolValue.Value ? "True" : "False");
                                }
                            }
                        }
                    }
                }

                if (resultData.EndOfData)
                {
                    // The flag is recomputed from all results, so it turns true only after every
                    // acquired result has received its last record.
                    UpdateAnalyticalResultsAcquisitionCompleteFlag();
                }
                if (m_chromTraceAcquisitionComplete && m_auxTraceAcquisitionComplete && m_spectrumTraceAcquisitionComplete && m_analyticalResultsAcquisitionComplete)
                {
                    AddReport("Signal acquisition finished");
                }
            }
            #endregion

            /// <summary>
            /// Only the first call has an effect: it records the reason and raises StateChanged
            /// with Complete. Later calls, and calls after OnControlAbortEvent, do nothing.
            /// </summary>
            internal void SetAborted(string reason)
            {
                if (!m_aborted)
                {
                    m_aborted = true;
                    m_error = reason;
                    if (StateChanged != null)
                    {
                        StateChanged(this, new StateChangedEventArgs(ESampleState.Complete));
                    }
                }
            }

            //
            // Called from internal ControlAbort handler
            //
            internal void OnControlAbortEvent()
            {
                // Same as SetAborted, but with reason "aborted" and a report line. The shared
                // m_aborted check means whichever abort comes first keeps its reason.
                if (!m_aborted)
                {
                    AddReport("Abort event received.");
                    m_aborted = true;
                    m_error = "aborted";
                    if (StateChanged != null)
                    {
                        StateChanged(this, new StateChangedEventArgs(ESampleState.Complete));
                    }
                }
            }

            #region Nested type: Signal
            /// <summary>
            /// One acquired signal of a sample. Its report lines are echoed to the channel device,
            /// if it has one. PushSignalData turns XY records into scaled points for a chromatogram
            /// device, or hands spectrum records to a spectrum or scan-writer device. It counts the
            /// delivered values, and on end of data tells the device there is no more data and
            /// marks itself finished. Any push after that throws.
            /// </summary>
            public class Signal : IProcessReport
            {
                private readonly string m_signalType;
                private IUpdateDataSink m_myChannelDevice;
                private int m_dataPointsCounter;

                private readonly Sample m_sample;
                private readonly IICSignalInfo m_info;
                private bool m_acquisitionFinished;

                public Signal(string signalType, IICSignalInfo info, Sample sample, IUpdateDataSink myChannelDevice)
                {
                    m_signalType = signalType;
                    m_info = info;
                    m_sample = sample;
                    m_myChannelDevice = myChannelDevice;

                    // Subscribed before the header reports below, so those reports also reach the
                    // channel device.
                    ReportLineAdded += Signal_ReportLineAdded;

                    AddReport("RunID: " + sample.ID);
                    AddReport("SignalType: " + m_signalType);
                    AddReport("SignalID: " + m_info.ID);
                    AddReport(string.Format("SignalSource: {0}{1}", 
                        m_info.SignalSource.RoleName, 
                        m_info.SignalSource.indexWithinRole + 1));
                    AddReport("Name: " + m_info.Name);
                    AddReport("Equidistant: " + (m_info.IsEquidistant ? "yes" : "no"));
                    AddReport("SamplingFrequency: " + m_info.SamplingFrequency.ToString() + " Hz");
                    AddReport("X-Axis: " + m_info.XAxisTitle);
                    AddReport("Y-Axis: " + m_info.YAxisTitle);

                    if (info is IICSpectrumSignalInfo)
                    {
                        IICSpectrumSignalInfo i = (IICSpectrumSignalInfo)info;

                        AddReport("EnabledBackgroundSpectrum: " + (i.EnabledBackgroundSpectrum ? "yes" : "no"));
                        // The wavelength lines use the Y-axis title as their unit text.
                        AddReport("FromWavelength: " + i.FromWavelength + " " + m_info.YAxisTitle);
                        AddReport("ToWavelength: " + i.ToWavelength + " " + m_info.YAxisTitle);
                        AddReport("WavelengthStep: " + i.Step + " " + m_info.YAxisTitle);

                    }
                }

                private void Signal_ReportLineAdded(object sender, ReportEventArgs e)
                {
                    if (m_myChannelDevice != null)
                        m_myChannelDevice.ReportLine(e.ReportLine);
                }



                public IICSignalInfo Info
                {
                    get
                    {
                        return m_info;
                    }
                }

                public bool AcquisitionFinished
                {
                    get
                    {
                        return m_acquisitionFinished;
                    }
                }

                /// <summary>
                /// Throws once finished. A record of any other type is not delivered, but its
                /// end-of-data mark is still honored below.
                /// </summary>
                public void PushSignalData(IICSignalData data)
                {
                    if (m_acquisitionFinished)
                    {
                        throw new Exception("Signal acquisition already complete");
                    }

                    if (data is IICXYSignalData)
                    {
                        if (m_myChannelDevice != null)
                        {
                            // The device is cast with as. This branch relies on an XY signal's
                            // device being an ICFChromSignalDevice, because UserFactor and
                            // SignalFactor are read from it.
                            ICFChromSignalDevice chrom = m_myChannelDevice as ICFChromSignalDevice;
                            IICXYSignalData xyData = (IICXYSignalData)data;
                            m_dataPointsCounter += xyData.YData.Length;

                            DataPointEx[] points = new DataPointEx[xyData.YData.Length];
                            for (int i = 0; i < xyData.YData.Length; i++)
                            {
                                // Example: X 2.5 with XAxisScaleFactor 60 gives time 150, stored
                                // in the point as 150000. Y 10 with YAxisScaleFactor 0.001 and
                                // UserFactor 2 gives 0.02.
                                double time = xyData.XData[i] * m_info.XAxisScaleFactor;
                                double absorbance = xyData.YData[i] * m_info.YAxisScaleFactor * chrom.UserFactor;
                                double sensorReading = absorbance / chrom.SignalFactor;
                                points[i] = new DataPointEx(time * 1000, absorbance);
                            }

                            // An empty record sends no update to the device, but it still counts
                            // for the end-of-data check below.
                            if (points.Length > 0)
                            {
                                m_myChannelDevice.UpdateDataEx(points);
                            }
                        }
                    }
                    else if (data is IICSpectrumData)
                    {
                        if (m_myChannelDevice != null)
                        {
                            IICSpectrumData spectrumData = (IICSpectrumData)data;
                            // The counter adds the number of spectra, not the number of wavelength
                            // values inside them.
                            m_dataPointsCounter += spectrumData.SpectraData.Length;
                            ICFSpectrumSignalForDADDevice dev = m_myChannelDevice as ICFSpectrumSignalForDADDevice;
                            
                            // Both spectrum device kinds get the same UpdateData call. A device of
                            // any other type receives no spectrum data.
                            if (dev != null)
                            {
                                m_myChannelDevice.UpdateData(this.m_info, spectrumData);
                            }
                            else
                            {
                                ScanWriterDevice dev2 = m_myChannelDevice as ScanWriterDevice;
                                if (dev2 != null)
                                {
                                    m_myChannelDevice.UpdateData(this.m_info, spectrumData);
                                }
                            }


                        }
                    }

                    // End of data is honored even without a device, so a signal with no device
                    // still finishes and releases its sample.
                    if (data.EndOfData)
                    {
                        if (m_myChannelDevice != null)
                        {
                            m_myChannelDevice.NoMoreData();
                            string locString = string.Format("NoMoreData called");
                            AddReport(locString);
                        }
                        string report = string.Format("--- END OF DATA after {0} data values ---", m_dataPointsCounter);
                        AddReport(report);

                        // Set last, after NoMoreData and the final report, so the finished state
                        // follows the device notification.
                        m_acquisitionFinished = true;
                    }
                }

                /// <summary>
                /// Appends a text dump of one record to a file at the root of drive C, named from
                /// the run ID, the signal ID and an _XY or _3D suffix. XY lines hold the scaled x
                /// and y values. Spectrum lines hold the time in ms followed by each scaled value.
                /// </summary>
                internal void DumpForDebug(IICSignalData data)
                {
                    StringBuilder dataString = new StringBuilder();
                    string filename = "C:\\" + data.RunID + "_" + data.SignalID;

                    if (data is IICXYSignalData)
                    {
                        filename = filename + "_XY";
                        IICXYSignalData newData = data as IICXYSignalData;
                     
                        int i = 0;
                        foreach (double toprint in newData.XData)
                        {
                            // Index i walks XData and YData together, writing one line per X
                            // value.
                            dataString.AppendFormat("x:\t{0}\ty:\t{1}\n", newData.XData[i] * m_info.XAxisScaleFactor, newData.YData[i] * m_info.YAxisScaleFactor);
                            i++;
                        }
                        
                    }
                    if (data is IICSpectrumData)
                    {
                        filename = filename + "_3D";
                        IICSpectrumData spectrum = data as IICSpectrumData;

                        foreach (IICSingleScanData singleScan in spectrum.SpectraData)
                        {
                            dataString.AppendFormat("x:\t{0}\ty:", singleScan.MillisecondsSinceStartOfRun);
                            foreach (double d in singleScan.Data)
                            {
                                double val = (double)d;
                                dataString.AppendFormat("\t{0}", val * m_info.YAxisScaleFactor);
                                
                            }
                            dataString.AppendFormat("\n");
                        }

                    }


                    // The writer is opened in append mode, so repeated dumps for the same run and
                    // signal add to one file.
                    using (StreamWriter file = new StreamWriter(filename, true))
                    {
                        file.Write(dataString.ToString());
                    }
                }

                #region IDisposable Members

                /// <summary>
                /// Raises this signal's Disposed event. Sample.Dispose calls it for each signal.
                /// </summary>
                public void OnDisposed()
                {
                    if (Disposed != null)
                    {
                        Disposed(this, EventArgs.Empty);
                    }
                }

                #endregion

                #region IProcessReport Members

                /// <summary>
                /// Example: run 3, type "ChromSignal" and ID "S1" give "Run '3', ChromSignal 'S1'".
                /// </summary>
                string IProcessReport.Title
                {
                    get
                    {
                        return "Run '" + m_sample.ID + "', " + m_signalType + " '" + m_info.ID + "'";
                    }
                }

                private void AddReport(string report)
                {
                    if (ReportLineAdded != null)
                    {
                        ReportLineAdded(this, new ReportEventArgs(report));
                    }
                }

                public event EventHandler<ReportEventArgs> ReportLineAdded;
                #endregion

                #region Disposed event

                public event EventHandler Disposed;

                #endregion
            }
            #endregion
            #region Nested type: AnalyticalResult

            /// <summary>
            /// One acquired analytical result of a sample. It only turns records into report lines:
            /// fraction details with per-detector results, and each diagnostic key and value. A
            /// record marked end of data finishes it, and any push after that throws.
            /// </summary>
            public class AnalyticalResult : IProcessReport
            {
                private readonly Sample m_sample;
                private readonly IICAnalyticalResultInfo m_info;
                private bool m_acquisitionFinished;

                public AnalyticalResult(IICAnalyticalResultInfo info, Sample sample)
                {
                    m_info = info;
                    m_sample = sample;

                    AddReport("RunID: " + sample.ID);
                    AddReport("AnalyticalResultType: " + m_info.GetType().ToString());
                    AddReport("AnalyticalResultID: " + m_info.ID);
                    AddReport(string.Format("ResultSource: {0}{1}", m_info.ResultSource.RoleName, m_info.ResultSource.indexWithinRole + 1));
                    AddReport("Name: " + m_info.Name);
                    AddReport("Description: " + m_info.Description);
                    // For fraction-collection results, the header also lists each peak detector
                    // and whether it is used.
                    if (info is IICFractionCollectionResultInfo)
                    {
                        IICFractionCollectionResultInfo fractionCollInfo = (IICFractionCollectionResultInfo)info;
                        AddReport("Peakdetectors");
                        foreach (IICPeakDetectorInfo peakDetectorInfo in fractionCollInfo.PeakDetectorInfos)
                        {
                            AddReport("DeviceType: " + peakDetectorInfo.PeakDetectorDescription.DeviceType);
                            AddReport("Serialnumber: " + peakDetectorInfo.PeakDetectorDescription.SerialNumber);
                            AddReport("ID: " + peakDetectorInfo.PeakDetectorDescription.ID);
                            AddReport("Used: " + (peakDetectorInfo.IsUsed ? "Yes" : "No"));
                        }
                    }
                }

                public IICAnalyticalResultInfo Info
                {
                    get
                    {
                        return m_info;
                    }
                }

                public bool AcquisitionFinished
                {
                    get
                    {
                        return m_acquisitionFinished;
                    }
                }

                public void PushAnalyticalResultData(IICAnalyticalResultData data)
                {
                    if (m_acquisitionFinished)
                    {
                        throw new Exception("Analytical result acquisition already complete");
                    }

                    foreach (IICAnalyticalSingleResultData a in data.AnalyticalResults)
                    {
                        if (a is IICFractionResultData)
                        {
                            IICFractionResultData fractionResultData = a as IICFractionResultData;
                            AddReport(string.Format("FractionID: {0}", fractionResultData.FractionID));
                            AddReport(string.Format("  Start: {0}, End: {1}", fractionResultData.StartTime, fractionResultData.EndTime));
                            AddReport(string.Format("  Startreason: {0}, Endreason: {1}", fractionResultData.StartReason, fractionResultData.EndReason));
                            AddReport(string.Format("  Fractionlocation: {0}", fractionResultData.Location));
                            // The volume shows "unknown" when it is not specified.
                            AddReport(string.Format("  Fractionvolume: {0}", fractionResultData.VolumeSpecified ? fractionResultData.Volume.ToString() : "unknown"));
                            AddReport(string.Format("  Peakdetectorresults: "));
                            foreach (IICPeakDetectorFractionInfo peakDetectorResultData in fractionResultData.PeakDetectorInfos)
                            {

                                AddReport(string.Format("    Detector: {0}:{1}:{2} - Peak detected: {3} - Delaytime: {4}", peakDetectorResultData.PeakDetector.ID, peakDetectorResultData.PeakDetector.DeviceType,
                                    peakDetectorResultData.PeakDetector.SerialNumber, peakDetectorResultData.PeakDetected ? "Yes" : "No", peakDetectorResultData.DelayTime));
                            }
                        }

                        if (a is IICRunDiagnosticData)
                        {
                            IICRunDiagnosticData runDiagnosticData = a as IICRunDiagnosticData;
                            foreach (IICKeyValueBase keyValue in runDiagnosticData.Values)
                            {
                                string name = keyValue.Name;
                                string symbol = keyValue.ID;
                                string uom = "";
                                if (keyValue.UnitSpecified)
                                    uom = keyValue.Unit;
                                if (keyValue is IICKeyValueInt)
                                {
                                    IICKeyValueInt intValue = keyValue as IICKeyValueInt;
                                    AddReport(string.Format("  Info: {0} {1} {2} {3}", name,
                                        symbol,
                                        intValue.Value,
                                        uom));
                                }
                                if (keyValue is IICKeyValueDouble)
                                {
                                    IICKeyValueDouble doubleValue = keyValue as IICKeyValueDouble;
                                    AddReport(string.Format("  Info: {0} {1} {2} {3} {4}", name,
                                        symbol,
                                        doubleValue.Value,
                                        uom,
                                        6));
                                }
                                if (keyValue is IICKeyValueString)
                                {
                                    IICKeyValueString stringValue = keyValue as IICKeyValueString;
                                    AddReport(string.Format("  Info: {0} {1} {2}", name,
                                        symbol,
                                        stringValue.Value));
                                }
                                if (keyValue is IICKeyValueBoolean)
                                {
                                    IICKeyValueBoolean boolValue = keyValue as IICKeyValueBoolean;
                                    AddReport(string.Format("  Info: {0} {1} {2}", name,
                                        symbol,
                                        boolValue.Value ? "True" : "False"));
                                }
                            }
                        }
                    }

                    // Only a record marked end of data finishes the result. Sample recomputes its
                    // analytical flag from this property.
                    if (data.EndOfData)
                    {
                        AddReport("--- END OF DATA ---");
                        m_acquisitionFinished = true;
                    }
                }

                #region IDisposable Members

                public void OnDisposed()
                {
                    if (Disposed != null)
                    {
                        Disposed(this, EventArgs.Empty);
                    }
                }

                #endregion

                #region IProcessReport Members

                string IProcessReport.Title
                {
                    get
                    {
                        // Example: run 3, name "Fractions" and ID "R1" give "Run '3', Fractions
                        // 'R1'".
                        return "Run '" + m_sample.ID + "', " + m_info.Name + " '" + m_info.ID + "'";
                    }
                }

                private void AddReport(string report)
                {
                    if (ReportLineAdded != null)
                    {
                        ReportLineAdded(this, new ReportEventArgs(report));
                    }
                }

                public event EventHandler<ReportEventArgs> ReportLineAdded;
                #endregion

                #region Disposed event

                public event EventHandler Disposed;

                #endregion
            }

            #endregion
        }

        #endregion
        #region: Nested type: SelfInitiatedSample

        /// <summary>
        /// A sample started through Run. It holds the method and pretreatment XML and their
        /// descriptions, the run mode, the injection info and mode, and the run parameters, which
        /// PrepareSample and ExecuteSample read. All of these are fixed at construction.
        /// </summary>
        private class SelfInitiatedSample : Sample, ISelfInitiatedSample
        {
            private readonly RunMode m_runMode;
            private readonly IICInjectionInfo2 m_injectionInfo;
            private readonly string m_methodXml;
            private readonly string m_pretreatmentXml;
            private readonly string m_methodDesc;
            private readonly string m_pretreatDesc;
            private readonly InjectionMode m_injectionMode;
            private readonly IICRunParameter[] m_runParameters;

            public SelfInitiatedSample(IICRunID instrumentRunID, IICMethod method, RunMode runMode,
                        IICInjectionInfo2 injectionInfo, InjectionMode injectionMode, IICRunParameter[] runParameters,
                        string methodXml, string pretreatmentXml, string methodDesc, string pretreatDesc, ICFDriver driver)
                : base(instrumentRunID, method, driver)
            {
                m_runMode = runMode;
                m_injectionInfo = injectionInfo;
                m_injectionMode = injectionMode;
                m_methodXml = methodXml;
                m_pretreatmentXml = pretreatmentXml;
                m_methodDesc = methodDesc;
                m_pretreatDesc = pretreatDesc;
                m_runParameters = runParameters;

                AddReport("Run mode = '" + m_runMode + "'");
            }

            /// <summary>
            /// The XML passed to Run. Null or empty skips the method download in PrepareSample.
            /// </summary>
            public string DownloadMethodXml
            {
                get
                {
                    return m_methodXml;
                }
            }

            /// <summary>
            /// Non-empty means a pretreatment download in PrepareSample and a pretreatment
            /// injection in standard mode.
            /// </summary>
            public string DownloadPretreatmentXml
            {
                get
                {
                    return m_pretreatmentXml;
                }
            }

            public string DownloadMethodDesc
            {
                get
                {
                    return m_methodDesc;
                }
            }

            public string DownloadPretreatmentDesc
            {
                get
                {
                    return m_pretreatDesc;
                }
            }

            public RunMode RunMode
            {
                get
                {
                    return m_runMode;
                }
            }

            public IICInjectionInfo2 InjectionInfo
            {
                get
                {
                    return m_injectionInfo;
                }
            }

            public InjectionMode InjectionMode
            {
                get
                {
                    return m_injectionMode;
                }
            }

            public IICRunParameter[] RunParameters
            {
                get
                {
                    return m_runParameters;
                }
            }
        }
        #endregion
        #region Nested type: AdHocSample

        /// <summary>
        /// A sample created for a run the control started itself. It adds only a run-mode report
        /// line to the base behavior.
        /// </summary>
        private class AdHocSample : Sample, IAdHocSample
        {
            public AdHocSample(IICRunID instrumentRunID, IICMethod method, ICFDriver driver)
                : base(instrumentRunID, method, driver)
            {
                AddReport("Run mode = 'Ad-Hoc'");
            }
        }
        #endregion
    }
}
