/*
 * Runs queued sequences one at a time on a background thread that polls for work.
 * RunSequence(SequenceEntry) refuses to run while another sequence is queued or running, links
 * overlapping entries, stores the new Sequence as next and sets the trigger. The thread then moves
 * it to current and drives it through the pre-sequence phase, through each run in order via the
 * sample engine, and through the post-sequence phase. Callers and the thread communicate through
 * the trigger, abort and terminate flags and the next and current fields, and the next-to-current
 * hand-over happens under lock(this). The nested SequenceRun and Sequence classes publish progress
 * as state events and report lines.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Agilent.InstrumentControl.Interface;
using Mivotor.Chromeleon.Symbols;
using System.Threading;
using Agilent.ICF.Driver.Properties;

namespace Agilent.ICF.Driver
{
    class SequenceEngine : IDisposable
    {
        private readonly IICControl m_control;
        private readonly SampleEngine m_sampleEngine;
        
        /// <summary>
        /// Set by RunSequence(SequenceEntry) after the new sequence is stored. The thread clears it
        /// under the lock when it takes that sequence, so one trigger starts one sequence.
        /// </summary>
        private bool m_triggerSequence = false;
        /// <summary>
        /// Reset to false whenever a sequence is queued and set by AbortCurrentSequence. It is
        /// checked after each run, so an abort skips the remaining runs but the post-sequence phase
        /// still runs.
        /// </summary>
        private bool m_abortSequence = false;

        /// <summary>
        /// m_nextSequence holds a queued sequence until the thread picks it up, and
        /// m_currentSequence holds the one being executed. CanRunSequence and
        /// RunSequence(SequenceEntry) both require the two fields to be null.
        /// </summary>
        private Sequence m_nextSequence = null;
        private Sequence m_currentSequence = null;

        /// <summary>
        /// Every wait loop in this class checks this flag. Once Dispose sets it, the thread returns
        /// at its next check: within about one second while idle, or 100 ms in the other loops.
        /// </summary>
        private bool m_terminateThread = false;
        private Thread m_sequenceThread = null;

        public SequenceEngine(SampleEngine sampleEngine, IICControl control)
        {
            m_sampleEngine = sampleEngine;
            m_control = control;

            // The thread starts in the constructor and idles until a sequence is triggered.
            m_sequenceThread = new Thread(SequenceThread);
            m_sequenceThread.Name = "SequenceThread";
            m_sequenceThread.Start();

            m_sampleEngine.CanRunSampleChanged += m_sampleEngine_CanRunSampleChanged;
        }

        public void Dispose()
        {
            m_sampleEngine.CanRunSampleChanged -= m_sampleEngine_CanRunSampleChanged;

            if (m_sequenceThread != null)
            {
                // Signals all of the thread's loops to exit, after which Join waits up to 2000 ms.
                m_terminateThread = true;

                if (!m_sequenceThread.Join(2000))
                {
                    //it takes a long time to shutdown smoothly, so force it through an abort now
                    m_sequenceThread.Abort();
                }

                m_sequenceThread = null;
            }
        }

        /// <summary>
        /// True only while nothing is queued or executing. It is read under the same lock the
        /// thread uses when it takes the queued sequence.
        /// </summary>
        public bool CanRunSequence
        {
            get
            {
                lock (this)
                {
                    return m_currentSequence == null && m_nextSequence == null;
                }
            }
        }

        public event EventHandler CanRunSequenceChanged;
        public event EventHandler<SequenceEventArgs> SequenceAdded;

        private void SequenceThread()
        {
            while (!m_terminateThread)
            {
                // Polls once a second instead of blocking, so a new trigger is noticed within
                // about one second.
                while (!m_terminateThread && !m_triggerSequence)
                {
                    Thread.Sleep(1000);
                }
                if (m_terminateThread) break;  // for expedient exit while waiting

                // Next moves to current and the trigger is cleared together under the lock, so
                // CanRunSequence stays false throughout the hand-over.
                lock (this)
                {
                    m_currentSequence = m_nextSequence;
                    m_nextSequence = null;

                    m_triggerSequence = false;
                }

                try
                {
                    RunSequence();
                }
                catch (System.Exception e)
                {
                    // After an exception the sequence is reported, set to Complete and dropped,
                    // and CanRunSequenceChanged is raised.
                    if (m_currentSequence != null)
                    {
                        m_currentSequence.AddReport("Exception: " + e.Message);
                        m_currentSequence.ChangeState(SequenceState.Complete);
                        m_currentSequence = null;

                        if (CanRunSequenceChanged != null) CanRunSequenceChanged(this, EventArgs.Empty);
                    }
                }
            }
        }

        /// <summary>
        /// Waits for the sample engine to accept the run, hands the sample to the SequenceRun, then
        /// waits until the sample reports Complete. When the thread is told to terminate, it
        /// returns early with no completion report.
        /// </summary>
        private void RunSample(SequenceRun run)
        {
            // Method XML and description are taken together only when the XML is non-empty. An
            // entry with a description but empty XML passes two empty strings. Pretreatment
            // follows the same rule.
            string methodXml = string.Empty;
            string methodDescription = string.Empty;
            if (!string.IsNullOrEmpty(run.SampleEntry.MethodXml))
            {
                methodXml = run.SampleEntry.MethodXml;
                methodDescription = run.SampleEntry.MethodDesc;
            }

            string sequencePretreatmentXml = string.Empty;
            string sequencePretreatmentDescription = string.Empty;
            if (!string.IsNullOrEmpty(run.SampleEntry.PretreatmentXml)) 
            {
                sequencePretreatmentXml = run.SampleEntry.PretreatmentXml;
                sequencePretreatmentDescription = run.SampleEntry.PretreatmentDesc;
            }

            m_currentSequence.AddReport(Resources.MSG_WaitSampleEngineAcceptNewRun);

            ISample sample = null;
            // Retries every 100 ms until the sample engine accepts the run. An occupied engine is
            // reported and retried, so a run that stays occupied repeats its report about ten times
            // a second until the thread is terminated. Any other failure is reported and ends the
            // sequence.
            while (!m_terminateThread && sample == null)
            {
                // While CanRunSample is false, the loop only sleeps and asks again.
                if (m_sampleEngine.CanRunSample)
                {
                    try
                    {
                        sample = m_sampleEngine.Run(
                            run.SampleEntry.RunMode,
                            run.SampleEntry.InjectionInfo,
                            run.SampleEntry.InjectionMode,
                            run.SampleEntry.FractionCollectionInfo,
                            methodXml,
                            sequencePretreatmentXml,
                            methodDescription,
                            sequencePretreatmentDescription);
                    }
                    catch (SampleEngineOccupiedException e)
                    {
                        m_currentSequence.AddReport(Resources.MSG_SampleEngineOccupied);
                        m_currentSequence.AddReport(ExceptionHelper.Format(e));
                        sample = null;
                    }
                    catch (System.Exception e)
                    {
                        m_currentSequence.AddReport(ExceptionHelper.Format(e));
                        throw;
                    }
                }

                // The sleep also follows a successful Run, so the loop exits 100 ms after the
                // sample is accepted.
                Thread.Sleep(100);
            }

            // sample can still be null here, so this check must come before sample.ID is read.
            if (m_terminateThread)
            {
                return;
            }

            m_currentSequence.AddReport("Now processing sample '" + sample.ID + "'");

            // From here on, the run's State, Aborted and Error follow the sample, because
            // StartPreparation subscribes the run to the sample's state changes.
            run.StartPreparation(sample);

            // Completion is detected by polling the local sample reference every 100 ms, not
            // through the run's StateChanged event.
            while (!m_terminateThread && sample.State != ESampleState.Complete)
            {
                Thread.Sleep(100);
            }

            if (m_terminateThread)
            {
                return;
            }

            m_currentSequence.AddReport("Sample '" + sample.ID + "' complete");
        }

        /// <summary>
        /// Steps the current sequence through PreSequence, Executing, PostSequence and Complete,
        /// calling the phase methods and RunSample in that order. Each termination check returns at
        /// once and leaves the state and m_currentSequence as they are. An abort only breaks out of
        /// the run loop.
        /// </summary>
        private void RunSequence()
        {
            m_currentSequence.ChangeState(SequenceState.PreSequence);
            PerformPreSequencePhase();
            if (m_terminateThread)
            {
                return;
            }

            m_currentSequence.ChangeState(SequenceState.Executing);

            // Runs execute one after another in SampleEntries order, because RunSample returns
            // only after its sample is complete.
            foreach (SequenceRun run in m_currentSequence.Runs)
            {
                RunSample(run);
                if (m_terminateThread)
                {
                    return;
                }

                if (m_abortSequence)
                {
                    break;
                }
            }

            m_currentSequence.ChangeState(SequenceState.PostSequence);
            PerformPostSequencePhase();
            if (m_terminateThread)
            {
                return;
            }

            m_currentSequence.ChangeState(SequenceState.Complete);
            // Clearing m_currentSequence before the event makes CanRunSequence true for handlers,
            // unless a new sequence was queued in between.
            m_currentSequence = null;

            if (CanRunSequenceChanged != null) CanRunSequenceChanged(this, EventArgs.Empty);
        }

        /// <summary>
        /// Starts the instrument's pre-sequence phase and polls for its completion every 100 ms.
        /// The guard allows 600 polls, so about 600 × 100 ms = 60 s pass before the exception,
        /// which SequenceThread catches.
        /// </summary>
        private void PerformPreSequencePhase()
        {
            m_currentSequence.AddReport(Resources.MSG_StartingPreSequencePhase);
            m_control.PerformPreSequencePhase();
            m_currentSequence.AddReport(Resources.MSG_WaitPerformedPreSequencePhase);

            var guard = 600;
            while (!m_terminateThread && !m_control.IsPerformedPreSequencePhase())
            {
                guard--;
                if (guard <= 0)
                {
                    throw new System.Exception("Error performing PreSequence phase (IsPerformedPreSequencePhase() returned false for more than 1 minute)");
                }

                Thread.Sleep(100);
            }
        }

        /// <summary>
        /// Follows the pre-sequence pattern with the same limit of 600 polls, about 60 s. A timeout
        /// here leaves SequenceThread's exception handler to complete the sequence.
        /// </summary>
        private void PerformPostSequencePhase()
        {
            m_currentSequence.AddReport(Resources.MSG_StartingPostSequencePhase);
            m_control.PerformPostSequencePhase();
            m_currentSequence.AddReport(Resources.MSG_WaitPerformedPostSequencePhase);

            var guard = 600;
            while (!m_terminateThread && !m_control.IsPerformedPostSequencePhase())
            {
                guard--;
                if (guard <= 0)
                {
                    throw new System.Exception("Error performing PostSequence phase (IsPerformedPostSequencePhase() returned false for more than 1 minute)");
                }

                Thread.Sleep(100);
            }
        }

        void m_sampleEngine_CanRunSampleChanged(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// Takes effect only while a sequence is executing, so a sequence that is queued but not
        /// yet taken is not aborted. The flag stops the run loop after the current RunSample
        /// returns, and the sample engine's AbortRun is also called. Queuing a new sequence resets
        /// the flag.
        /// </summary>
        public void AbortCurrentSequence()
        {
            if (m_currentSequence != null)
            {
                m_currentSequence.AddReport("Aborting Sequence ...");
                m_abortSequence = true;
                m_sampleEngine.AbortRun();
            }
        }

        /// <summary>
        /// Queues one sequence and throws if one is already queued or executing. It returns the
        /// Sequence at once, before it starts, so callers follow its progress through its events.
        /// </summary>
        public ISequence RunSequence(SequenceEntry sequenceEntry)
        {
            Sequence sequence;

            lock (this)
            {
                if (m_currentSequence != null || m_nextSequence != null)
                {
                    throw new System.Exception("Previous sequence is still in progress");
                }

                SampleEntry previousEntry = null;
                // Adjacent entries are linked for overlap only when overlap is enabled, both have
                // identical MethodXml and neither has pretreatment XML. Example: entries A and B
                // with method X, followed by C with method Y, give only A.SetNextInjection(B); B
                // is not linked to C.
                foreach (SampleEntry entry in sequenceEntry.SampleEntries)
                {
                    if (!sequenceEntry.DisableOverlap &&
                        previousEntry != null &&
                        previousEntry.MethodXml == entry.MethodXml &&
                        string.IsNullOrEmpty(previousEntry.PretreatmentXml) &&
                        string.IsNullOrEmpty(entry.PretreatmentXml))
                    {
                        previousEntry.SetNextInjection(entry);
                    }

                    previousEntry = entry;
                }

                sequence = new Sequence(sequenceEntry);
                sequence.AddReport(Resources.MSG_Initializing_Sequence);
                m_nextSequence = sequence;
            }

            // Raised outside the lock. At this point CanRunSequence is false because
            // m_nextSequence is set.
            if (CanRunSequenceChanged != null) CanRunSequenceChanged(this, EventArgs.Empty);
            if (SequenceAdded != null) SequenceAdded(this, new SequenceEventArgs(sequence));

            // The abort flag is cleared and the trigger set only after the sequence is stored, so
            // the thread never sees a trigger without a queued sequence.
            m_abortSequence = false;
            m_triggerSequence = true;

            return sequence;
        }

        /// <summary>
        /// Follows one SampleEntry through the sequence. Before a sample is attached, it reports
        /// Scheduled (the enum default), no abort and an empty error. While a sample is attached it
        /// reads the live sample, and after a discarded sample is disposed it reports the snapshot
        /// taken at completion.
        /// </summary>
        private class SequenceRun : ISequenceRun
        {
            private ISample m_sample;
            private readonly SampleEntry m_sampleEntry;
            private readonly bool m_discardRunDataAfterCompletion;
            private SequenceRunState m_stateWithoutSample;
            private bool m_abortedWithoutSample;
            private string m_errorWithoutSample = string.Empty;

            public SequenceRun(SampleEntry entry, bool discardRunDataAfterCompletion)
            {
                m_sampleEntry = entry;
                m_discardRunDataAfterCompletion = discardRunDataAfterCompletion;
                m_sample = null;
            }

            public ISample Sample
            {
                get { return m_sample; }
            }

            public SampleEntry SampleEntry
            {
                get { return m_sampleEntry; }
            }

            public void StartPreparation(ISample sample)
            {
                m_sample = sample;
                m_stateWithoutSample = Map(sample.State);
                sample.StateChanged += sample_StateChanged;
                m_abortedWithoutSample = sample.Aborted;
                m_errorWithoutSample = sample.Error;
            }

            public event EventHandler StateChanged;

            /// <summary>
            /// Acts only when the sample is Complete and discarding is enabled. It records the
            /// final state, aborted flag and error, unsubscribes, disposes the sample and clears
            /// m_sample, so the ISequenceRun getters switch to those snapshots. StateChanged is
            /// raised on every sample state change either way.
            /// </summary>
            private void sample_StateChanged(object sender, EventArgs e)
            {
                if (m_sample != null &&
                    m_sample.State == ESampleState.Complete && 
                    m_discardRunDataAfterCompletion)
                {
                    m_sample.StateChanged -= sample_StateChanged;
                    m_stateWithoutSample = Map(m_sample.State);
                    m_abortedWithoutSample = m_sample.Aborted;
                    m_errorWithoutSample = m_sample.Error;

                    //Cannot dispose the sample before disconnecting from its StateChanged event.
                    ISample tmpSample = m_sample;
                    // Nulling m_sample also makes Sequence.Dispose skip this sample, so it is not
                    // disposed a second time.
                    m_sample = null;
                    tmpSample.Dispose();                    
                }

                if (StateChanged != null) StateChanged(this, EventArgs.Empty);
            }

            string ISequenceRun.ID
            {
                // Empty until a sample is attached, and empty again after a discarded sample is
                // disposed.
                get { return (m_sample == null) ? string.Empty : m_sample.ID; }
            }

            /// <summary>
            /// Complete, and any value other than the first three, maps to Completed through the
            /// default branch.
            /// </summary>
            private static SequenceRunState Map(ESampleState state)
            {
                switch (state)
                {
                    case ESampleState.Preparing: return SequenceRunState.Preparing;
                    case ESampleState.Running: return SequenceRunState.Executing;
                    case ESampleState.AcquiringData: return SequenceRunState.Acquiring;
                    default: return SequenceRunState.Completed;
                }
            }

            SequenceRunState ISequenceRun.State
            {
                get { return (m_sample == null) ? m_stateWithoutSample : Map(m_sample.State); }
            }

            bool ISequenceRun.Aborted
            {
                get { return (m_sample == null) ? m_abortedWithoutSample : m_sample.Aborted; }
            }

            string ISequenceRun.Error
            {
                get { return (m_sample == null) ? m_errorWithoutSample : m_sample.Error; }
            }

            SampleEntry ISequenceRun.SampleEntry
            {
                get { return m_sampleEntry; }
            }
        }

        /// <summary>
        /// Collects the runs for one SequenceEntry and publishes the sequence's state changes and
        /// report lines. Its report Title is always "Sequence".
        /// </summary>
        private class Sequence : ISequence, IProcessReport
        {
            private readonly List<SequenceRun> m_runs = new List<SequenceRun>();
            /// <summary>
            /// Starts at Scheduled, the enum default, so the first ChangeState call to PreSequence
            /// reports 'Scheduled' -&gt; 'PreSequence'.
            /// </summary>
            private SequenceState m_state;

            public Sequence(SequenceEntry sequenceEntry)
            {
                foreach (var sample in sequenceEntry.SampleEntries)
                {
                    m_runs.Add(new SequenceRun(sample, sequenceEntry.DiscardRunDataAfterCompletion));
                }
            }

            /// <summary>
            /// Disposes only the samples that runs still hold; samples already discarded at
            /// completion have Sample set to null and are skipped. The runs are cleared before
            /// Disposed is raised.
            /// </summary>
            public void Dispose()
            {
                foreach (var run in m_runs)
                {
                    if (run.Sample != null)
                    {
                        run.Sample.Dispose();
                    }
                }

                m_runs.Clear();

                if (Disposed != null) Disposed(this, EventArgs.Empty);
            }

            public event EventHandler StateChanged;

            public SequenceState State
            {
                get { return m_state; }
            }

            /// <summary>
            /// Iterates the same list lazily, so it shows the runs at the time of enumeration and
            /// is empty after Dispose.
            /// </summary>
            IEnumerable<ISequenceRun> ISequence.Runs
            {
                get { foreach (var run in m_runs) yield return run; }
            }

            /// <summary>
            /// Returns the list itself, typed as the concrete run class, for SequenceEngine's own
            /// run loop.
            /// </summary>
            public IEnumerable<SequenceRun> Runs
            {
                get { return m_runs; }
            }

            /// <summary>
            /// Raises ReportLineAdded synchronously on the caller's thread. If there are no
            /// subscribers, the line is dropped.
            /// </summary>
            public void AddReport(string report)
            {
                if (ReportLineAdded != null) ReportLineAdded(this, new ReportEventArgs(report));
            }

            public event EventHandler Disposed;

            string IProcessReport.Title
            {
                get { return "Sequence"; }
            }

            public event EventHandler<ReportEventArgs> ReportLineAdded;

            /// <summary>
            /// A call with the current state does nothing. On a real change, the report is added
            /// before the field is updated, so the line shows both the old and new state, and then
            /// StateChanged fires.
            /// </summary>
            public void ChangeState(SequenceState newState)
            {
                if (newState != m_state)
                {
                    AddReport("Sequence state change: '" + m_state.ToString() + "' -> '" + newState.ToString() + "'");
                    m_state = newState;

                    if (StateChanged != null) StateChanged(this, EventArgs.Empty);
                }
            }

        }
    }
}
