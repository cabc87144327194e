/*
 * Stores and reads administrative audit-trail records, grouped into slots keyed by organizational
 * unit and category, and pages large read results across several calls. Each slot gets an
 * AdminAuditTrailAccess, created on first use under the unit's base path plus the category folder
 * and cached in m_Slots until OnOrgUnitFolderChanged drops that unit's entries. Reads merge slot
 * records, and for some categories the "UserAuditTrail" history files, into an
 * AdminAuditTrailBuffer. Whatever does not fit into the first result stays in m_Buffers under an
 * integer handle that the ReadMore methods drain. A buffer is removed when a ReadMore call empties
 * it or when DoCleanupHistoryBuffers finds it timed out.
 */
namespace Mivotor.Chromeleon.AdminServices.UserManagement.Common
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.IO;
    using System.Diagnostics.CodeAnalysis;

    using Mivotor.Chromeleon.Common.UserManagement.Commands;
    using Mivotor.Chromeleon.Common.UserManagement.Core;
    using Mivotor.Chromeleon.Common.UserManagement.Data;
    using Mivotor.Chromeleon.Common.UserManagement.FileAccess;
    using Mivotor.Chromeleon.AdminServices.UserManagement.XmlModule;

    /// <summary>
    /// Subclasses supply only the two folder locations. All other state is shared by every caller
    /// and guarded by two locks, one for each dictionary.
    /// </summary>
    abstract class AdminAuditTrailManager
    {
        public const int MAX_HISTORY_COUNT = 1000;
        public const int MAX_ADMIN_AUDIT_TRAIL_COUNT = 1000;

        /// <summary>
        /// Slot-cache work and buffer-table work take different locks, so neither one waits on the
        /// other.
        /// </summary>
        readonly object m_SlotDictionarySync = new object();
        readonly object m_BuffersSync = new object();

        /// <summary>
        /// Created lazily under m_SlotDictionarySync and never set back to null in this class.
        /// </summary>
        Dictionary<AdminAuditTrailSlot, AdminAuditTrailAccess> m_Slots;
        Dictionary<int, AdminAuditTrailBuffer> m_Buffers;
        /// <summary>
        /// Only incremented under m_BuffersSync. Handles therefore start at 1, so 0 is free to mean
        /// "no continuation" in GetAdminAuditTrail.
        /// </summary>
        int lastUsedHandle;

        /// <summary>
        /// Root folder of a unit's slots. GetSlotAccess appends the slot category as a subfolder.
        /// </summary>
        protected abstract string GetOrgUnitBasePath(Guid orgUnitId);

        /// <summary>
        /// Folder scanned for "&lt;year&gt;_&lt;month&gt;" history files. Returning null makes
        /// GetAllHistoryFiles yield an empty list.
        /// </summary>
        protected abstract string GetOrgUnitCompatibilityAuditTrailPath(Guid orgUnitId);

        // Buffering that spreads over multiple remote procedural calls
        int InstallAuditTrailBuffer(AdminAuditTrailBuffer buffer)
        {
            // Incrementing and inserting under one lock keeps two concurrent installs from
            // receiving the same handle.
            lock (m_BuffersSync)
            {
                if (m_Buffers == null) m_Buffers = new Dictionary<int, AdminAuditTrailBuffer>();

                lastUsedHandle++;
                m_Buffers[lastUsedHandle] = buffer;
                return lastUsedHandle;
            }
        }

        void UninstallAuditTrailBuffer(int handle)
        {
            lock (m_BuffersSync)
            {
                if (m_Buffers == null) return;

                // Removing an unknown handle does nothing.
                m_Buffers.Remove(handle);
            }
        }

        AdminAuditTrailBuffer GetAdminAuditTrailBuffer(int handle)
        {
            lock (m_BuffersSync)
            {
                // A handle that was never issued, already drained or removed by cleanup throws
                // here instead of returning null.
                if (m_Buffers == null) m_Buffers = new Dictionary<int, AdminAuditTrailBuffer>();

                AdminAuditTrailBuffer buffer;
                m_Buffers.TryGetValue(handle, out buffer);
                if (buffer == null)
                    throw new UserManagementException(UserManagementResources.ERR_ADMIN_AUDIT_TRAIL_BUFFER_MISSING);

                return buffer;
            }
        }

        AdminAuditTrailAccess GetSlotAccess(AdminAuditTrailSlot slot)
        {
            if (slot == null) throw new ArgumentNullException("slot");

            lock (m_SlotDictionarySync)
            {
                if (m_Slots == null) m_Slots = new Dictionary<AdminAuditTrailSlot, AdminAuditTrailAccess>();

                AdminAuditTrailAccess slotAccess;
                m_Slots.TryGetValue(slot, out slotAccess);
                // The first request for a slot builds its access from Path.Combine(basePath,
                // slot.Category), for example the base path plus "Logon", and caches it. Later
                // requests reuse the same object.
                if (slotAccess == null)
                {
                    string basePath = GetOrgUnitBasePath(slot.OrgUnitId);
                    string path = System.IO.Path.Combine(basePath, slot.Category);
                    slotAccess = new AdminAuditTrailAccess(path);
                    m_Slots[slot] = slotAccess;
                }

                return slotAccess;
            }
        }

        /// <summary>
        /// Items that are null or report fewer than one record are ignored. Otherwise the records
        /// go to Slot and also to AdditionalSlot.
        /// </summary>
        void AddAdminAuditTrail(AddAdminAuditTrailItem item)
        {
            if (item == null) return;
            if (item.RecordCount < 1) return;

            if (item.Slot != null)
            {
                AddAdminAuditTrail(item.Slot, item.Records);
            }
            // The Equals check keeps the same records from being written twice when both slots are
            // equal.
            if (item.AdditionalSlot != null && !item.AdditionalSlot.Equals(item.Slot))
            {
                AddAdminAuditTrail(item.AdditionalSlot, item.Records);
            }
        }

        /// <summary>
        /// Unlike the public AddAuditTrail, a null slot or null records is silently ignored here.
        /// </summary>
        void AddAdminAuditTrail(AdminAuditTrailSlot slot,
            IEnumerable<AdminAuditTrailRecord> records)
        {
            if (slot == null) return;
            if (records == null) return;

            var slotAccess = GetSlotAccess(slot);
            slotAccess.Write(records);
        }

        /// <summary>
        /// Turns each file name without its extension into Year and Month by splitting on '_'. A
        /// name must have exactly two parts, both integers, with the second in 1..12. Names like
        /// "a_3", "5_13" or "1_2_3" are skipped.
        /// </summary>
        List<HistoryFileInfo> GetAllHistoryFiles(Guid orgUnitId)
        {
            var list = new List<HistoryFileInfo>();

            string directoryPathName = GetOrgUnitCompatibilityAuditTrailPath(orgUnitId);
            if (directoryPathName == null) return list;

            if (!CmUserFileAccess.FileAccessLayer.DirectoryExists(directoryPathName))
                return list;

            var filePathNames = CmUserFileAccess.FileAccessLayer.GetFilesOfDirectory(
                directoryPathName, "UserAuditTrail");
            foreach (string filePathName in filePathNames)
            {
                string fileName = System.IO.Path.GetFileNameWithoutExtension(filePathName);
                string[] components = fileName.Split('_');
                if (components.Length != 2) continue;

                int month, year;
                if (!int.TryParse(components[0], out year) ||
                    !int.TryParse(components[1], out month))
                    continue;

                if (month < 1 || month > 12) continue;

                var fileInfo = new HistoryFileInfo();
                fileInfo.Month = month;
                fileInfo.Year = year;
                fileInfo.PathName = filePathName;
                list.Add(fileInfo);
            }

            return list;
        }

        /// <summary>
        /// Whole files are skipped when their month cannot hold matching entries, and the remaining
        /// entries are then filtered one by one.
        /// </summary>
        List<HistoryEntry> ReadHistory(Guid orgUnitId, HistoryFilter historyFilter)
        {
            var historyList = new List<HistoryEntry>();

            var fileInfoList = GetAllHistoryFiles(orgUnitId);
            foreach (var fileInfo in fileInfoList)
            {
                if (!fileInfo.MayContainEntriesMatchingFilter(historyFilter)) continue;

                var entries = fileInfo.ReadHistoryEntries();
                foreach (var entry in entries)
                {
                    if (!historyFilter.Matches(entry)) continue; // Skip other tenants, for example
                    historyList.Add(entry);
                }
            }

            return historyList;
        }

        /// <summary>
        /// A null slot throws, while null or empty records are a no-op, so no slot access is
        /// created for nothing.
        /// </summary>
        public void AddAuditTrail(AdminAuditTrailSlot slot, IEnumerable<AdminAuditTrailRecord> records)
        {
            if (slot == null) throw new ArgumentNullException("slot");

            if (records == null) return;
            if (!records.Any()) return;

            var slotAccess = GetSlotAccess(slot);
            slotAccess.Write(records);
        }

        public void AddAuditTrail(AdminAuditTrailSlot slot, AdminAuditTrailRecord record)
        {
            if (slot == null) throw new ArgumentNullException("slot");
            if (record == null) return;

            var slotAccess = GetSlotAccess(slot);
            slotAccess.Write(record);
        }

        /// <summary>
        /// Each item is written independently through the private overload. The returned result
        /// carries no data.
        /// </summary>
        public AddAdminAuditTrailResult AddAdminAuditTrail(AddAdminAuditTrailCommand command)
        {
            if (command == null) throw new ArgumentNullException("command");

            foreach (var item in command.Items)
            {
                AddAdminAuditTrail(item);
            }

            return new AddAdminAuditTrailResult();
        }

        public GetAdminAuditTrailResult GetAdminAuditTrail(GetAdminAuditTrailCommand command)
        {
            if (command == null) throw new ArgumentNullException("command");

            var result = new GetAdminAuditTrailResult();
            // A nonzero handle continues an earlier read and ignores the command's filters. 0
            // starts a new read.
            if (command.MoreRecordsHandle != 0)
            {
                ReadMoreAdminAuditTrail(command.MoreRecordsHandle, result, command.LimitReturnDataSize);
            }
            else
            {
                StartReadAdminAuditTrail(command, result);
            }

            return result;
        }

        /// <summary>
        /// Returns the later of two optional times, or null only when both are null. For example
        /// (null, t) gives t, and (t1, t2) with t1 &lt; t2 gives t2.
        /// </summary>
        static DateTimeOffset? LatestDay(DateTimeOffset? t1, DateTimeOffset? t2)
        {
            if ((!t1.HasValue) && (!t2.HasValue)) return null;
            if (!t1.HasValue) return t2;
            if (!t2.HasValue) return t1;

            return t1.Value < t2.Value ? t2.Value : t1.Value;
        }

        /// <summary>
        /// For every filtered slot, the slot's own records are read. For the "User Manager" and
        /// "Logon" categories, the unit's history entries with that category are also read.
        /// earliestIncludedDay is the latest of each slot's reported earliest day and the day
        /// returned when the buffer is capped. That is the strictest lower bound across all of
        /// them.
        /// </summary>
        AdminAuditTrailBuffer ReadAdminAuditTrailToBuffer(
            GetAdminAuditTrailCommand command,
            out DateTimeOffset? earliestIncludedDay)
        {
            var buffer = new AdminAuditTrailBuffer();

            DateTimeOffset? earliestGenerated = null;
            foreach (var kv in command.Filters)
            {
                var slot = kv.Key;
                var filter = kv.Value;

                // User History
                if (slot.Category == "User Manager" ||
                    slot.Category == "Logon")
                {
                    var orgUnitId = slot.OrgUnitId;
                    var historyFilter = new HistoryFilter(filter);
                    // Only history entries whose AdminAuditTrailCategory equals this slot's
                    // category are kept.
                    var list = FilterByCategory(ReadHistory(orgUnitId, historyFilter), slot);
                    buffer.Add(orgUnitId, list);
                }

                // Admin Audit Trail
                var slotAccess = GetSlotAccess(slot);
                DateTimeOffset? earliestAccessed;
                buffer.Add(slot, slotAccess.Read(filter, out earliestAccessed));
                earliestGenerated = LatestDay(earliestGenerated, earliestAccessed);
            }

            // Caps the buffer at 10000 records. The returned time competes with the per-slot times
            // in LatestDay.
            var earliestLimited = buffer.LimitRecordCountToFullDays(10000);
            earliestIncludedDay = LatestDay(earliestGenerated, earliestLimited);
            return buffer;
        }

        /// <summary>
        /// Fills the first page up to LimitReturnDataSize. Leftover records stay in an installed
        /// buffer whose handle and remaining count go back to the caller for
        /// ReadMoreAdminAuditTrail.
        /// </summary>
        void StartReadAdminAuditTrail(
            GetAdminAuditTrailCommand command,
            GetAdminAuditTrailResult result)
        {
            DateTimeOffset? earliestIncludedDay;
            var buffer = this.ReadAdminAuditTrailToBuffer(command, out earliestIncludedDay);
            result.TimeRangeLimitedByServer = earliestIncludedDay;
 
            buffer.FillTo(result, command.LimitReturnDataSize);

            // Checked after FillTo, so IsEmpty means everything fit into this page and no handle
            // is needed.
            if (buffer.IsEmpty)
            {
                result.RemainingRecordCount = 0;
                return;
            }

            int handle = InstallAuditTrailBuffer(buffer);
            result.MoreRecordsHandle = handle;
            result.RemainingRecordCount = buffer.RecordCount;
        }

        static IEnumerable<HistoryEntry> FilterByCategory(IEnumerable<HistoryEntry> list, AdminAuditTrailSlot slot)
        {
            // A null slot or list is passed through unchanged.
            if (slot == null || list == null) return list;
            return list.Cast<HistoryEntry>().Where(entry => slot.Category == entry.AdminAuditTrailCategory);
        }

        /// <summary>
        /// Collects the unit's history entries plus the "User Manager" and "Organizational Unit"
        /// slots, and the "Logon" slot as well unless excluded. The first page goes into result,
        /// and any rest is kept under a handle stored in HasMoreHistory.
        /// </summary>
        public void ReadHistory(OrgUnitMountInfo orgUnitMountInfo, HistoryFilter historyFilter, GetCmUserDataResult result)
        {
            var buffer = new AdminAuditTrailBuffer();

            var orgUnitId = orgUnitMountInfo.OrgUnit.Id;
            buffer.Add(orgUnitId, ReadHistory(orgUnitId, historyFilter));

            AdminAuditTrailSlot slot;
            AdminAuditTrailAccess slotAccess;
            var slotFilter = historyFilter.ToAdminAuditTrailFilter();

            slot = new AdminAuditTrailSlot("User Manager", orgUnitId);
            slotAccess = GetSlotAccess(slot);
            buffer.Add(slot, slotAccess.Read(slotFilter));

            slot = new AdminAuditTrailSlot("Organizational Unit", orgUnitId);
            slotAccess = GetSlotAccess(slot);
            buffer.Add(slot, slotAccess.Read(slotFilter));

            // Logon records are read when the filter names no categories, or when its categories
            // include "Logon".
            bool includeLogonHistory = true;
            if (historyFilter.HasCategories)
            {
                if (!historyFilter.Categories.Contains("Logon"))
                    includeLogonHistory = false;
            }
            if (includeLogonHistory)
            {
                slot = new AdminAuditTrailSlot("Logon", orgUnitId);
                slotAccess = GetSlotAccess(slot);
                buffer.Add(slot, slotAccess.Read(slotFilter));
            }

            buffer.FillTo(result);

            // When everything fit, HasMoreHistory is left as it was.
            if (!buffer.IsEmpty)
            {
                int handle = InstallAuditTrailBuffer(buffer);
                result.HasMoreHistory = handle;
            }
        }

        /// <summary>
        /// After the page that empties the buffer, the handle is uninstalled, so calling again with
        /// it throws in GetAdminAuditTrailBuffer.
        /// </summary>
        public void ReadMoreHistory(int handle, GetCmUserDataResult result)
        {
            var buffer = GetAdminAuditTrailBuffer(handle);
            buffer.FillTo(result);

            if (buffer.IsEmpty)
                UninstallAuditTrailBuffer(handle);
            else
                result.HasMoreHistory = handle;
        }

        /// <summary>
        /// Same paging as ReadMoreHistory. On the last page, MoreRecordsHandle and
        /// RemainingRecordCount are not set.
        /// </summary>
        public void ReadMoreAdminAuditTrail(int handle, GetAdminAuditTrailResult result, int limitDataSize)
        {
            var buffer = GetAdminAuditTrailBuffer(handle);
            buffer.FillTo(result, limitDataSize);

            if (buffer.IsEmpty)
                UninstallAuditTrailBuffer(handle);
            else
            {
                result.MoreRecordsHandle = handle;
                result.RemainingRecordCount = buffer.RecordCount;
            }
        }

        //--------------------------------------------------------------------
        //  AddAdminAuditTrail
        //--------------------------------------------------------------------

        public void AddAdminAuditTrail(Guid orgUnitId, HistoryEntry entry)
        {
            if (entry == null) throw new ArgumentNullException("entry");

            var slot = new AdminAuditTrailSlot("User Manager", orgUnitId);
            var slotAccess = GetSlotAccess(slot);
            slotAccess.Write(entry.ToAdminAuditTrailRecord());
        }

        //--------------------------------------------------------------------
        //  Bookkeeping
        //--------------------------------------------------------------------

        public void DoCleanupHistoryBuffers()
        {
            // The unlocked check only skips work before any buffer was ever installed, since
            // m_Buffers never returns to null.
            if (m_Buffers == null) return;

            lock (m_BuffersSync)
            {
                // Keys are collected first because removing from a Dictionary while enumerating it
                // throws InvalidOperationException.
                var timedOut = new List<int>();
                foreach (var kv in m_Buffers)
                {
                    if (kv.Value.IsTimedOut)
                        timedOut.Add(kv.Key);
                }

                foreach (var handle in timedOut)
                {
                    m_Buffers.Remove(handle);
                }
            }
        }

        /// <summary>
        /// Dropping the unit's cached accesses makes the next GetSlotAccess rebuild them from a
        /// freshly computed base path.
        /// </summary>
        public void OnOrgUnitFolderChanged(Guid orgUnitId)
        {
            if (m_Slots == null) return;

            lock (m_SlotDictionarySync)
            {
                // Copied into a list before removal, for the same enumeration reason as in
                // DoCleanupHistoryBuffers.
                var orgUnitSlots =
                    new List<AdminAuditTrailSlot>(
                        m_Slots.Keys.Cast<AdminAuditTrailSlot>().Where(
                            slot => slot.OrgUnitId == orgUnitId));

                foreach (var orgUnitSlot in orgUnitSlots)
                {
                    m_Slots.Remove(orgUnitSlot);
                }
            }
        }
    }
}
