/*
 * Brings one injection (the slave) into line with another (the master) by copying the master's
 * name, inject time, position, status and volume, and by copying or deleting its signals, audit
 * trail, spectral fields and MS raw items. Run drives the steps in a fixed order. The scalar steps
 * write straight across whenever values differ, while the raw-data steps gate additions and
 * replacements through CanUploadRawData, which looks only at the master's status. Child items are
 * paired across the two injections by CopiedId, using sorted tables built by the Get...Table
 * helpers. Each step records what it did as text in Messages, which Run empties first, so after a
 * call it holds just that run's log.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Mivotor.Chromeleon.Data;

namespace Mivotor.Chromeleon.Functionality.DataItemUtilities.Scheduler.ActionList.RedirectedItems
{
    /// <summary>
    /// Holds no state apart from the two injections and the message list. Each Run compares the
    /// current contents of both injections from scratch.
    /// </summary>
    internal class SyncInjections
    {
        #region Members

        /// <summary>
        /// Source side: read for every comparison, and its items are passed to CopyTo. Its Status
        /// alone decides whether raw data may be uploaded.
        /// </summary>
        private readonly IInjection m_MasterInjection;
        /// <summary>
        /// Log of readable lines for the latest Run. It is created once in the constructor and
        /// cleared, not replaced, at the start of each Run, so a reference taken from Messages
        /// stays the same list across runs.
        /// </summary>
        private readonly IList<string> m_Messages;
        /// <summary>
        /// Target side: the only injection whose properties are assigned and whose children are
        /// deleted.
        /// </summary>
        private readonly IInjection m_SlaveInjection;

        #endregion

        #region  Properties

        public IInjection MasterInjection
        {
            get { return m_MasterInjection; }
        }

        public IList<string> Messages
        {
            get { return m_Messages; }
        }

        public IInjection SlaveInjection
        {
            get { return m_SlaveInjection; }
        }

        #endregion

        #region  Methods

        /// <summary>
        /// Takes no copies and checks nothing. Both injections are read live during each Run, so
        /// changes made to them between runs are seen by the next run.
        /// </summary>
        public SyncInjections(IInjection masterInjection, IInjection slaveInjection)
        {
            m_MasterInjection = masterInjection;
            m_SlaveInjection = slaveInjection;
            m_Messages = new List<string>();
        }

        /// <summary>
        /// Can be called again later: an item held back by the status gate in one run is compared
        /// and offered again in the next, because every step starts from the current contents.
        /// </summary>
        internal void Run()
        {
            //clear all meesages from last run 
            Messages.Clear();

            //the following synchronization call order is critical because the upload can stop once a raw data item ist not uploaded completely

            UpdateName();
            // The scalar steps are not gated by status. Each compares one value and returns early
            // when equal; otherwise it logs old -> new and assigns the master value to the slave.
            UpdateInjectTime();
            UpdatePosition();
            UpdateStatus();
            UpdateVolume();

            //the following synchronization type order is critical 
            UpdateSignals();
            UpdateAuditTrails();
            UpdateSpectraFields();
            UpdateMSRawData();
        }

        /// <summary>
        /// Returns true unless the master's status is Idle, Injected or NoAction. Every caller
        /// passes true, so each refusal adds one message, and a loop that uses continue instead of
        /// break can add the same message once per item.
        /// </summary>
        private bool CanUploadRawData(string readableRawDataTypeName, bool addErrorLogMessage)
        {
            var isValid = !(MasterInjection.Status.Value == (int) InjectionStatus.Idle ||
                            MasterInjection.Status.Value == (int) InjectionStatus.Injected ||
                            MasterInjection.Status.Value == (int) InjectionStatus.NoAction);

            if (!isValid)
            {
                if (addErrorLogMessage)
                {
                    m_Messages.Add(
                        string.Format(CultureInfo.CurrentCulture,
                            "Last known injection status is on IDLE. Found '{0}' must be uploaded with the next synchronization. The raw data might be not completely acquired, yet.",
                            readableRawDataTypeName));
                }
            }
            return isValid;
        }

        /// <summary>
        /// Indexes the MS raw items by CopiedId, the key used to pair slave and master items. A
        /// null collection yields an empty table, so a master with no MS raw items makes every
        /// slave MS raw item a deletion later on. Two items with the same CopiedId make
        /// SortedDictionary.Add throw ArgumentException.
        /// </summary>
        private static SortedDictionary<Guid, IMSRawItem> GetMSRawDataTable(IInjection injection)
        {
            var result = new SortedDictionary<Guid, IMSRawItem>();
            if (injection.MSRawItems != null)
            {
                foreach (var item in injection.MSRawItems)
                {
                    result.Add(item.CopiedId, item);
                }
            }
            return result;
        }

        /// <summary>
        /// Same indexing as GetMSRawDataTable, for signals, with the same null and duplicate rules.
        /// </summary>
        private static SortedDictionary<Guid, ISignal> GetSignalTable(IInjection injection)
        {
            var result = new SortedDictionary<Guid, ISignal>();
            if (injection.Signals != null)
            {
                foreach (var item in injection.Signals)
                {
                    result.Add(item.CopiedId, item);
                }
            }
            return result;
        }

        /// <summary>
        /// Same indexing as GetMSRawDataTable, for spectral fields, with the same null and
        /// duplicate rules.
        /// </summary>
        private static SortedDictionary<Guid, ISpectralField> GetSpectraFieldTable(IInjection injection)
        {
            var result = new SortedDictionary<Guid, ISpectralField>();
            if (injection.SpectralFields != null)
            {
                foreach (var item in injection.SpectralFields)
                {
                    result.Add(item.CopiedId, item);
                }
            }
            return result;
        }

        /// <summary>
        /// Four cases, decided by which side has an audit trail. Only the master: copy it (gated).
        /// Only the slave: delete it (not gated). Both with the same CopiedId: append missing
        /// messages (gated). Both with different CopiedIds: delete the slave's and copy the
        /// master's (gated).
        /// </summary>
        private void UpdateAuditTrails()
        {
            if (SlaveInjection.AuditTrail == null)
            {
                // Because && short-circuits, CanUploadRawData runs, and may log, only when the
                // master actually has an audit trail to upload.
                if (MasterInjection.AuditTrail != null && CanUploadRawData("audit trail", true))
                {
                    // attach audit trails
                    Messages.Add(
                        string.Format(CultureInfo.CurrentCulture, "Add injection audit trail.", new object[] {}));
                    MasterInjection.AuditTrail.CopyTo(SlaveInjection);
                }
            }
            else
            {
                if (MasterInjection.AuditTrail == null)
                {
                    // delete instrument audit trail
                    Messages.Add(
                        string.Format(CultureInfo.CurrentCulture, "Delete injection audit trail.", new object[] {}));
                    // Deleting the slave audit trail does not consult the master status.
                    SlaveInjection.AuditTrail.Delete();
                }
                else
                {
                    if (SlaveInjection.AuditTrail.CopiedId == MasterInjection.AuditTrail.CopiedId)
                    {
                        // append audit trails if it is the same injection (append changes of instrument audit trail logs, maybe done during the controller was offline)

                        if (CanUploadRawData("audit trail messages", true))
                        {
                            // Appending runs only when both the last log entry Id and the message
                            // count differ. If either one matches, nothing is appended.
                            if ((SlaveInjection.AuditTrail.LastUpdateLogEntry.Id !=
                                 MasterInjection.AuditTrail.LastUpdateLogEntry.Id)
                                && (SlaveInjection.AuditTrail.Messages.Count != MasterInjection.AuditTrail.Messages.Count)
                                )
                            {
                                while (SlaveInjection.AuditTrail.Messages.Count !=
                                       MasterInjection.AuditTrail.Messages.Count)
                                {
                                    // Each pass reads the slave's current message count as the
                                    // index of the next master message to append. For example,
                                    // with 5 slave and 8 master messages, the first pass copies
                                    // master message 5.
                                    var index = SlaveInjection.AuditTrail.Messages.Count;
                                    Messages.Add(
                                        string.Format(CultureInfo.CurrentCulture,
                                            "Append missing injection audit trail message No {0}.",
                                            index
                                            ));
                                    SlaveInjection.AuditTrail.AddMessage(MasterInjection.AuditTrail.Messages[index]);
                                }
                            }
                        }
                    }
                    else if (SlaveInjection.AuditTrail.CopiedId != MasterInjection.AuditTrail.CopiedId &&
                             CanUploadRawData("audit trail", true))
                    {
                        // replace audit trails if it is not the same instrument audit trail (the older one is replaced with the newere one, maybe done during the instrument was offline)
                        Messages.Add(
                            string.Format(CultureInfo.CurrentCulture, "Replace old injection audit trail messages.",
                                new object[] {}));
                        // Delete comes first, so the slave has no audit trail when CopyTo is
                        // called, the same state as in the first branch.
                        SlaveInjection.AuditTrail.Delete();
                        MasterInjection.AuditTrail.CopyTo(SlaveInjection);
                    }
                }
            }
        }

        private void UpdateInjectTime()
        {
            if (
                SlaveInjection.InjectTime.Value == MasterInjection.InjectTime.Value
                )
            {
                return;
            }
            // The message is built before the assignment so that it shows the slave's old value
            // first.
            Messages.Add(
                string.Format(CultureInfo.CurrentCulture, "Update injection time '{0}' -> '{1}'",
                    SlaveInjection.InjectTime.Value, MasterInjection.InjectTime.Value
                ));
            SlaveInjection.InjectTime.Value = MasterInjection.InjectTime.Value;
        }

        /// <summary>
        /// Runs three passes like UpdateSignals, but has no branch for items present on both sides.
        /// An MS raw item whose CopiedId is already on the slave is left as it is.
        /// </summary>
        private void UpdateMSRawData()
        {
            
            var slaveMs = GetMSRawDataTable(SlaveInjection);
            var masterMs = GetMSRawDataTable(MasterInjection);
            var masterMsReplaceCandidates = new SortedDictionary<Guid, IMSRawItem>();
            foreach (var masterMsRawDataRawDataItem in masterMs.Values)
            {
                if (!slaveMs.ContainsKey(masterMsRawDataRawDataItem.CopiedId))
                {
                    // A master item with a new CopiedId whose name and type already exist as a
                    // general child of the slave is not added here. It is queued as a replacement
                    // candidate, to be handled after the deletion pass.
                    if (
                        !SlaveInjection.Children.Contains(masterMsRawDataRawDataItem.Name,
                            masterMsRawDataRawDataItem.GetType(), ParentChildRelationType.GeneralChild)
                        )
                    {
                        if (!CanUploadRawData("MS raw data", true))
                        {
                            // break ends the whole adding loop at the first refusal, so later
                            // master items are neither added nor queued as candidates in this run.
                            break;
                        }
                        Messages.Add("Add ms raw data " + masterMsRawDataRawDataItem.Name);
                        masterMsRawDataRawDataItem.CopyTo(SlaveInjection);
                    }
                    else
                    {
                        masterMsReplaceCandidates.Add(masterMsRawDataRawDataItem.CopiedId, masterMsRawDataRawDataItem);
                    }
                }
            }
            // Any slave item whose CopiedId is missing from the master table is deleted, without
            // the status gate.
            foreach (var slaveMsRawDataRawDataItem in slaveMs)
            {
                if (!masterMs.ContainsKey(slaveMsRawDataRawDataItem.Key))
                {
                    Messages.Add("Delete ms raw data " + slaveMsRawDataRawDataItem.Value.Name);
                    slaveMsRawDataRawDataItem.Value.Delete();
                }
            }
            // Replacements come after deletions, so a same-named slave item whose CopiedId is gone
            // from the master has been removed before the master item is copied in.
            foreach (var masterMsReplaceCandidate in masterMsReplaceCandidates.Values)
            {
                // slaveMs is the table built at the start and is not updated by deletions or
                // copies. Candidates, chosen for being absent from it, pass this check.
                if (!slaveMs.ContainsKey(masterMsReplaceCandidate.CopiedId))
                {
                    if (!CanUploadRawData("MS raw data", true))
                    {
                        break;
                    }
                    Messages.Add("Replace ms raw data " + masterMsReplaceCandidate.Name);
                    masterMsReplaceCandidate.CopyTo(SlaveInjection);
                }
            }
        }

        private void UpdateName()
        {
            // The ordinal comparison is case sensitive, so "Inj1" and "inj1" count as different
            // and trigger an update. Two null names compare equal.
            if (string.Compare(SlaveInjection.Name, MasterInjection.Name, StringComparison.Ordinal) == 0)
            {
                return;
            }

            Messages.Add(
                string.Format(CultureInfo.CurrentCulture, "Update injection name '{0}' -> '{1}'",
                    SlaveInjection.Name, MasterInjection.Name
                    ));
            SlaveInjection.Name = MasterInjection.Name;
        }

        private void UpdatePosition()
        {
            // Compared ordinally as in UpdateName, so position values that differ only in case are
            // still copied.
            if (string.Compare(SlaveInjection.Position.Value, MasterInjection.Position.Value, StringComparison.Ordinal) ==
                0)
            {
                return;
            }

            Messages.Add(
                string.Format(CultureInfo.CurrentCulture, "Update injection position '{0}' -> '{1}'",
                    SlaveInjection.Position.Value, MasterInjection.Position.Value
                    ));
            SlaveInjection.Position.Value = MasterInjection.Position.Value;
        }

        /// <summary>
        /// Runs the same three passes as UpdateMSRawData, with an extra branch for signals present
        /// on both sides. Those signals are overwritten when their time axis maximum or finished
        /// flag differs.
        /// </summary>
        private void UpdateSignals()
        {
            var slaveSignals = GetSignalTable(SlaveInjection);
            var masterSignals = GetSignalTable(MasterInjection);
            var masterReplaceSignalCandidates = new SortedDictionary<Guid, ISignal>();

            foreach (var masterRawDataRawDataItem in masterSignals.Values)
            {
                if (!slaveSignals.ContainsKey(masterRawDataRawDataItem.CopiedId))
                {
                    if (
                        !SlaveInjection.Children.Contains(masterRawDataRawDataItem.Name,
                            masterRawDataRawDataItem.GetType(), ParentChildRelationType.GeneralChild)
                        )
                    {
                        if (!CanUploadRawData("raw data", true))
                        {
                            break;
                        }
                        Messages.Add("Add signal " + masterRawDataRawDataItem.Name);
                        masterRawDataRawDataItem.CopyTo(SlaveInjection);
                    }
                    else
                    {
                        masterReplaceSignalCandidates.Add(masterRawDataRawDataItem.CopiedId, masterRawDataRawDataItem);
                    }
                }
                else
                {
                    // Uses continue rather than break, so every matched signal is checked. Under a
                    // blocked status each one logs a message: three matched signals under an Idle
                    // master give three identical messages.
                    if (!CanUploadRawData("raw data", true))
                    {
                        continue;
                    }

                    var slaveSignal = slaveSignals[masterRawDataRawDataItem.CopiedId];
                    var slave = slaveSignal.Metadata;
                    var master = masterRawDataRawDataItem.Metadata;
                    {
                        // If either side lacks Metadata or a TimeAxis, the matched signal is left
                        // as it is. Example: slave Max 12.5 and master Max 15.0 give a nonzero
                        // CompareTo, so the slave signal is deleted and the master signal is
                        // copied in its place.
                        if (slave != null && master != null)
                        {
                            if (master.TimeAxis != null && slave.TimeAxis != null)
                            {
                                // Either condition is enough: the time axis length differs or the
                                // finished flag differs. A signal is left as it is only when both
                                // the length and the finished flag match.
                                if (slave.TimeAxis.Max.CompareTo(master.TimeAxis.Max) != 0 ||
                                    master.IsFinished != slave.IsFinished)
                                {
                                    Messages.Add("Overwrite signal " + slaveSignal.Name);
                                    // The deleted signal stays in slaveSignals, but its CopiedId
                                    // is in the master table, so the deletion pass below does not
                                    // touch it again.
                                    slaveSignal.Delete();
                                    masterRawDataRawDataItem.CopyTo(SlaveInjection);
                                }
                            }
                        }
                    }
                }
            }
            foreach (var slaveRawDataRawDataItem in slaveSignals)
            {
                if (!masterSignals.ContainsKey(slaveRawDataRawDataItem.Key))
                {
                    Messages.Add("Delete signal " + slaveRawDataRawDataItem.Value.Name);
                    slaveRawDataRawDataItem.Value.Delete();
                }
            }
            foreach (var masterReplaceSignalCandidate in masterReplaceSignalCandidates.Values)
            {
                // As in UpdateMSRawData, slaveSignals is the starting snapshot, so candidates pass
                // this check, and replacements run after the deletion pass.
                if (!slaveSignals.ContainsKey(masterReplaceSignalCandidate.CopiedId))
                {
                    if (!CanUploadRawData("raw data", true))
                    {
                        break;
                    }
                    Messages.Add("Replace signal " + masterReplaceSignalCandidate.Name);
                    masterReplaceSignalCandidate.CopyTo(SlaveInjection);
                }
            }
        }

        /// <summary>
        /// Runs the same three passes as UpdateMSRawData, for spectral fields. Fields present on
        /// both sides are not compared.
        /// </summary>
        private void UpdateSpectraFields()
        {
            var slaveSpectraFields = GetSpectraFieldTable(SlaveInjection);
            var masterSpectraFields = GetSpectraFieldTable(MasterInjection);
            var masterSpectraFieldsReplaceCandidates = new SortedDictionary<Guid, ISpectralField>();
            foreach (var masterRawDataRawDataItem in masterSpectraFields.Values)
            {
                if (!slaveSpectraFields.ContainsKey(masterRawDataRawDataItem.CopiedId))
                {
                    if (
                        !SlaveInjection.Children.Contains(masterRawDataRawDataItem.Name,
                            masterRawDataRawDataItem.GetType(), ParentChildRelationType.GeneralChild)
                        )
                    {
                        if (!CanUploadRawData("spectra field", true))
                        {
                            break;
                        }
                        Messages.Add("Add spectra field " + masterRawDataRawDataItem.Name);
                        masterRawDataRawDataItem.CopyTo(SlaveInjection);
                    }
                    else
                    {
                        masterSpectraFieldsReplaceCandidates.Add(masterRawDataRawDataItem.CopiedId,
                            masterRawDataRawDataItem);
                    }
                }
            }
            foreach (var slaveRawDataRawDataItem in slaveSpectraFields)
            {
                if (!masterSpectraFields.ContainsKey(slaveRawDataRawDataItem.Key))
                {
                    Messages.Add("Delete spectra field " + slaveRawDataRawDataItem.Value.Name);
                    slaveRawDataRawDataItem.Value.Delete();
                }
            }
            foreach (var masterSpectraFieldsReplaceCandidate in masterSpectraFieldsReplaceCandidates.Values)
            {
                if (!slaveSpectraFields.ContainsKey(masterSpectraFieldsReplaceCandidate.CopiedId))
                {
                    if (!CanUploadRawData("spectra field", true))
                    {
                        break;
                    }
                    Messages.Add("Replace spectra field " + masterSpectraFieldsReplaceCandidate.Name);
                    masterSpectraFieldsReplaceCandidate.CopyTo(SlaveInjection);
                }
            }
        }

        /// <summary>
        /// The raw values are compared first. When they differ, both are turned into
        /// InjectionStatus only for the message text. Enum.ToObject also accepts numbers with no
        /// named member, which then print as the number.
        /// </summary>
        private void UpdateStatus()
        {
            if (SlaveInjection.Status.Value == MasterInjection.Status.Value)
            {
                return;
            }

            if (SlaveInjection.Status != null && MasterInjection.Status != null)
            {

                var slaveStatus = (InjectionStatus)Enum.ToObject(typeof(InjectionStatus), Convert.ToInt32(SlaveInjection.Status.Value));
                var masterStatus = (InjectionStatus)Enum.ToObject(typeof(InjectionStatus), Convert.ToInt32(MasterInjection.Status.Value));

                Messages.Add(string.Format(CultureInfo.CurrentCulture, "Update injection status '{0}' -> '{1}'",
                    slaveStatus,
                    masterStatus
                    ));
                // The master's raw value is assigned, not the converted enum.
                SlaveInjection.Status.Value = MasterInjection.Status.Value;
            }
        }

        private void UpdateVolume()
        {
            if (
                SlaveInjection.InjectVolume.Value == MasterInjection.InjectVolume.Value
                )
            {
                return;
            }
            Messages.Add(
                string.Format(CultureInfo.CurrentCulture, "Update injection volume '{0}' -> '{1}'",
                    SlaveInjection.InjectVolume.Value, MasterInjection.InjectVolume.Value
                ));
            // As with the other scalar steps, the message above already holds the old slave
            // volume, because it is built before this assignment.
            SlaveInjection.InjectVolume.Value = MasterInjection.InjectVolume.Value;
        }

        #endregion
    }
}
