namespace Mivotor.Chromeleon.Instruments.Server
{
    using System;
    using System.Collections.Generic;
    using System.Globalization;
    using System.Linq;
    using System.Threading;
    using System.Transactions;
    using Bridge;
    using Mivotor.Chromeleon.Common.Scheduler.Contracts.Data;
    using Mivotor.Chromeleon.Common.Symbols.Interfaces;
    using Mivotor.Chromeleon.Common.UserManagement.Data;
    using Mivotor.Chromeleon.Data;
    using Mivotor.InstrumentServerInterfaces;

    /// <summary>
    /// Records the audit trail of an instrument: the messages the kernel and the controller write. Each message
    /// goes into the online buffer the clients read, and into the audit trail of the injections it concerns (the
    /// running injection where the message names none); those are saved when the recorder is flushed. The
    /// archiving of the instrument's audit trails is a task of the scheduler that follows the global policies.
    /// </summary>
    internal class AuditTrailRecorder : RawDataRecorder
    {
        /// <summary>How long unsaved messages wait before a flush that is not immediate saves them.</summary>
        private const int FlushIntervalMs = 2000;

        private static long s_LastMessageId;

        private readonly List<RecorderAuditTrailMessage> m_UnsavedMessages = new List<RecorderAuditTrailMessage>();

        internal AuditTrailRecorder(InstrumentAcquisitionInfo acquisitionInfo, RawDataThreadDispatcher rawDataDispatcher)
            : base("AuditTrail", null, acquisitionInfo.InstrumentName, rawDataDispatcher)
        {
            AcquisitionInfo = acquisitionInfo;
            OnlineBuffer = new OnlineAuditTrailBuffer(acquisitionInfo.InstrumentName);
        }

        internal InstrumentAcquisitionInfo AcquisitionInfo { get; private set; }

        /// <summary>The latest messages, for the clients that follow the instrument.</summary>
        internal OnlineAuditTrailBuffer OnlineBuffer { get; private set; }

        /// <summary>The messages not saved yet.</summary>
        internal IList<RecorderAuditTrailMessage> UnsavedMessages
        {
            get { return m_UnsavedMessages; }
        }

        /// <summary>The folder of the instrument in the instruments' home (null when there is none yet).</summary>
        internal IFolder InstrumentHomeFolder
        {
            get { return AcquisitionInfo.HomeFolder(); }
        }

        internal override string StartEventName
        {
            get { return "AuditTrailStarted"; }
        }

        /// <summary>A new id of a message, unique in this process.</summary>
        internal static string NewAuditTrailMessageId()
        {
            return Interlocked.Increment(ref s_LastMessageId).ToString(CultureInfo.InvariantCulture);
        }

        /// <summary>A message the kernel sent.</summary>
        public override void AppendData(InstrumentServerMessage message)
        {
            Add(new RecorderAuditTrailMessage(message));
        }

        /// <summary>A message the controller writes itself.</summary>
        internal void Log(string text, AuditLevel level, AuditTrailMessageCategory category)
        {
            Add(new RecorderAuditTrailMessage(new AuditTrailMessage(text, level, category, DateTimeOffset.Now), null));
        }

        private void Add(RecorderAuditTrailMessage message)
        {
            Uri running = AcquisitionInfo.RunningInjectionUrl;
            if ((message.TargetInjectionUrls == null || message.TargetInjectionUrls.Count == 0) && running != null)
                message.AddTargetInjectionUrl(running);
            if (!message.LogOnlyToInjection)
                OnlineBuffer.Add(message.Message);
            lock (m_UnsavedMessages)
                m_UnsavedMessages.Add(message);
        }

        /// <summary>Saves the messages into the audit trails of their injections (when due, or at once).</summary>
        public override void FlushIfReasonable(bool immediate)
        {
            List<RecorderAuditTrailMessage> messages;
            lock (m_UnsavedMessages)
            {
                if (m_UnsavedMessages.Count == 0 || (!immediate && Environment.TickCount - LastFlushTickCount < FlushIntervalMs))
                    return;
                messages = m_UnsavedMessages.ToList();
                m_UnsavedMessages.Clear();
            }
            Save(messages);
            LastFlushTickCount = Environment.TickCount;
            RaiseFlushedEvent();
        }

        private static void Save(IList<RecorderAuditTrailMessage> messages)
        {
            var injections = new Dictionary<Uri, IInjection>();
            var targets = new List<KeyValuePair<IInjection, AuditTrailMessage>>();
            foreach (RecorderAuditTrailMessage message in messages)
            {
                IList<IInjection> injectionsOfMessage = message.TargetInjections(injections);
                if (injectionsOfMessage == null)
                    continue;
                foreach (IInjection injection in injectionsOfMessage.Where(injection => injection != null && injection.AuditTrail != null))
                    targets.Add(new KeyValuePair<IInjection, AuditTrailMessage>(injection, message.Message));
            }
            if (targets.Count == 0)
                return;
            using (var scope = new CacheTransactionScope(TransactionScopeOption.Required))
            {
                foreach (KeyValuePair<IInjection, AuditTrailMessage> target in targets)
                    target.Key.AuditTrail.AddMessage(target.Value);
                scope.Complete();
            }
        }

        public override void CloseAndSave()
        {
            FlushIfReasonable(true);
            State = RawDataRecorderState.FinishedAndSaved;
        }

        public override void Abort()
        {
            lock (m_UnsavedMessages)
                m_UnsavedMessages.Clear();
            State = RawDataRecorderState.Aborted;
        }

        /// <summary>Sets the scheduler's archiving of the instrument's audit trails after the global policies.</summary>
        internal void UpdateSchedulerTasks()
        {
            UpdateSchedulerTasks(InstrumentAcquisitionInfo.Policies);
        }

        internal void UpdateSchedulerTasks(GlobalPolicies policies)
        {
            IFolder home = InstrumentHomeFolder;
            if (policies == null || home == null)
                return;
            if (!policies.ArchiveAuditTrails || policies.ArchiveAuditTrailsLocation == null)
            {
                RemoveSchedulerTasks();
            }
            else
            {
                var parameters = new CustomizedSyncParameters
                {
                    Identifier = "InstrumentAuditTrail." + Instrument,
                    SourceUrl = home.Url,
                    TargetUrl = policies.ArchiveAuditTrailsLocation,
                    StartDateTime = DateTime.Now,
                    UploadSourceItemsAndRemoveFinishedTask = policies.DeleteAuditTrails
                };
                InstrumentAcquisitionInfo.SchedulerClient.SynchronizeCustomized(parameters);
                AcquisitionInfo.InstrumentAuditTrailTaskParameters = parameters;
            }
            AcquisitionInfo.UpdatedInstrumentAuditTrailTasks = true;
        }

        /// <summary>Ends the archiving task of the instrument's audit trails.</summary>
        internal void RemoveSchedulerTasks()
        {
            CustomizedSyncParameters parameters = AcquisitionInfo.InstrumentAuditTrailTaskParameters;
            if (parameters == null)
                return;
            InstrumentAcquisitionInfo.SchedulerClient.RemovedSynchronizeCustomized(parameters);
            AcquisitionInfo.InstrumentAuditTrailTaskParameters = null;
        }
    }
}
