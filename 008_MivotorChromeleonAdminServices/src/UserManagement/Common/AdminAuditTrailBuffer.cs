/*
 * Buffers audit-trail data waiting to be sent to a client: history entries keyed by org unit id,
 * split into logon and user-management groups, plus audit trail records keyed by slot. Add fills
 * the three dictionaries, and the two FillTo overloads drain them into a result object, removing
 * whatever they hand over. FillTo caps a batch at MAX_HISTORY_COUNT entries or at an estimated
 * data size. LimitRecordCountToFullDays trims old days, and LastAccessTime with IsTimedOut lets an
 * owner discard idle or empty buffers. Empty lists and dictionaries are pruned after each drain or
 * trim, so a null field means that group holds nothing.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Mivotor.Chromeleon.Common.UserManagement.Commands;
using Mivotor.Chromeleon.Common.UserManagement.Data;

namespace Mivotor.Chromeleon.AdminServices.UserManagement.Common
{
	internal class AdminAuditTrailBuffer
	{
		/// <summary>
		/// Upper bound on the number of entries one call of FillTo(GetCmUserDataResult) returns.
		/// </summary>
		public const int MAX_HISTORY_COUNT = 1000;
		/// <summary>
		/// Default byte budget for FillTo(GetAdminAuditTrailResult, int) when the caller passes a
		/// limit of 0.
		/// </summary>
		public const int MAX_ADMIN_AUDIT_TRAIL_SUM_SIZE = 7000000;

		/// <summary>
		/// Negates the normal comparison so that sorting puts the newest date first.
		/// </summary>
		private class DateTimeOffsetComparerDescending : IComparer<DateTimeOffset>
		{
			public int Compare(DateTimeOffset x, DateTimeOffset y)
			{
				return -DateTimeOffset.Compare(x, y);
			}
		}

		private Dictionary<Guid, List<HistoryEntry>> m_HistoryEntriesUserManagement = null;
		/// <summary>
		/// Created on first access, so Add can always insert; the cleanup methods set the field
		/// back to null when it empties.
		/// </summary>
		private Dictionary<Guid, List<HistoryEntry>> HistoryEntriesUserManagement
		{
			get
			{
				if (m_HistoryEntriesUserManagement == null)
				{
					m_HistoryEntriesUserManagement = new Dictionary<Guid, List<HistoryEntry>>();
				}
				return m_HistoryEntriesUserManagement;
			}
		}

		private Dictionary<Guid, List<HistoryEntry>> m_HistoryEntriesLogon = null;
		private Dictionary<Guid, List<HistoryEntry>> HistoryEntriesLogon
		{
			get
			{
				if (m_HistoryEntriesLogon == null)
				{
					m_HistoryEntriesLogon = new Dictionary<Guid, List<HistoryEntry>>();
				}
				return m_HistoryEntriesLogon;
			}
		}

		private Dictionary<AdminAuditTrailSlot, List<AdminAuditTrailRecord>> m_AuditTrailRecords = null;
		public Dictionary<AdminAuditTrailSlot, List<AdminAuditTrailRecord>> AuditTrailRecords
		{
			get
			{
				if (m_AuditTrailRecords == null)
				{
					m_AuditTrailRecords = new Dictionary<AdminAuditTrailSlot, List<AdminAuditTrailRecord>>();
				}
				return m_AuditTrailRecords;
			}
		}

		public DateTime LastAccessTime { get; set; }

		public AdminAuditTrailBuffer()
		{
			LastAccessTime = DateTime.Now;
		}

		/// <summary>
		/// Being empty means no entries in any of the three groups, whatever LastAccessTime says.
		/// </summary>
		public bool IsEmpty
		{
			get
			{
				return (RecordCount < 1);
			}
		}

		/// <summary>
		/// An empty buffer counts as timed out, so it can be discarded at once. Otherwise it times
		/// out after more than 7200 seconds without access. A LastAccessTime in the future is reset
		/// to now and treated as fresh.
		/// </summary>
		public bool IsTimedOut
		{
			get
			{
				if (IsEmpty)
				{
					return true;
				}
				else
				{
					if (LastAccessTime > DateTime.Now)
					{
						// This should not happen, but, for robustness
						LastAccessTime = DateTime.Now;
						return false;
					}
					else
					{
						return ((DateTime.Now - LastAccessTime).TotalSeconds > 7200.0);  // 2 hours
					}
				}
			}
		}

		/// <summary>
		/// Reads the backing fields, not the properties, so counting never creates empty
		/// dictionaries. A null field adds nothing.
		/// </summary>
		public int RecordCount
		{
			get
			{
				int result = 0;
				if (m_HistoryEntriesUserManagement != null)
				{
					foreach (var entry in m_HistoryEntriesUserManagement)
					{
						result = result + entry.Value.Count;
					}
				}
				if (m_HistoryEntriesLogon != null)
				{
					foreach (var entry in m_HistoryEntriesLogon)
					{
						result = result + entry.Value.Count;
					}
				}
				if (m_AuditTrailRecords != null)
				{
					foreach (var entry in m_AuditTrailRecords)
					{
						result = result + entry.Value.Count;
					}
				}
				return result;
			}
		}

		/// <summary>
		/// Drops every key whose list is empty. If no keys remain, the passed field itself is set
		/// to null through ref, which keeps RecordCount and IsTimedOut cheap and lets the lazy
		/// property rebuild it later.
		/// </summary>
		private static void CleanUpHistoryEntries(ref Dictionary<Guid, List<HistoryEntry>> entries)
		{
			if (entries == null)
			{
				return;
			}
			var removeKeys = new List<Guid>(from entry in entries.Cast<KeyValuePair<Guid, List<HistoryEntry>>>() where (entry.Value.Count < 1) select entry.Key);
			foreach (var key in removeKeys)
			{
				entries.Remove(key);
			}
			if (entries.Count < 1)
			{
				entries = null;
			}
		}

		private void CleanUpHistoryEntriesUserManagement()
		{
			CleanUpHistoryEntries(ref m_HistoryEntriesUserManagement);
		}

		private void CleanUpHistoryEntriesLogon()
		{
			CleanUpHistoryEntries(ref m_HistoryEntriesLogon);
		}

		private void CleanUpAuditTrailRecords()
		{
			if (m_AuditTrailRecords == null)
			{
				return;
			}
			var removeKeys = new List<AdminAuditTrailSlot>(from entry in m_AuditTrailRecords.Cast<KeyValuePair<AdminAuditTrailSlot, List<AdminAuditTrailRecord>>>() where (entry.Value.Count < 1) select entry.Key);
			foreach (var key in removeKeys)
			{
				m_AuditTrailRecords.Remove(key);
			}
			if (m_AuditTrailRecords.Count < 1)
			{
				m_AuditTrailRecords = null;
			}
		}

		/// <summary>
		/// Keeps only whole calendar days, newest first, until their combined count reaches limit,
		/// and removes all older entries from every group. It returns the oldest kept day, or null
		/// when nothing was removed. Example: limit 100 with days D3=60, D2=50, D1=40 gives 60,
		/// then 110 at D2, so D1 is removed, 110 entries remain and D2 is returned.
		/// </summary>
		public DateTimeOffset? LimitRecordCountToFullDays(int limit)
		{
			// A limit of 0 or less, or a buffer already within the limit, leaves everything
			// untouched.
			if (limit < 1)
			{
				return null;
			}
			if (RecordCount <= limit)
			{
				return null;
			}
			var countPerDay = new Dictionary<DateTimeOffset, int>();
			if (m_HistoryEntriesUserManagement != null)
			{
				foreach (var historyForOrgUnit in m_HistoryEntriesUserManagement.Values)
				{
					foreach (var historyEntry in historyForOrgUnit)
					{
						IncrementDayCounterForDate(countPerDay, historyEntry.TimeStamp);
					}
				}
			}
			if (m_HistoryEntriesLogon != null)
			{
				foreach (var historyForOrgUnit in m_HistoryEntriesLogon.Values)
				{
					foreach (var historyEntry in historyForOrgUnit)
					{
						IncrementDayCounterForDate(countPerDay, historyEntry.TimeStamp);
					}
				}
			}
			if (m_AuditTrailRecords != null)
			{
				foreach (var recordsForSlot in m_AuditTrailRecords.Values)
				{
					foreach (var auditTrailRecord in recordsForSlot)
					{
						IncrementDayCounterForDate(countPerDay, auditTrailRecord.TimeStamp);
					}
				}
			}
			// Newest day first, so the running count in the loop below covers the most recent
			// days.
			var sortedDates = new List<DateTimeOffset>(countPerDay.Keys);
			sortedDates.Sort(new DateTimeOffsetComparerDescending());
			int countRecords = 0;
			int daysCount = sortedDates.Count;
			for (int index = 0; index < daysCount; index++)
			{
				var date = sortedDates[index];
				countRecords = countRecords + countPerDay[date];
				if (countRecords >= limit)
				{
					// If the limit is reached only at the oldest day, there is no older day to
					// drop, so nothing is removed.
					if ((index + 1) == daysCount)
					{
						return null;
					}
					RemoveAllEntriesBefore(date, m_HistoryEntriesLogon);
					RemoveAllEntriesBefore(date, m_HistoryEntriesUserManagement);
					RemoveAllEntriesBefore(date, m_AuditTrailRecords);
					// Trimming can leave empty lists, so each group is pruned after all removals.
					CleanUpHistoryEntriesLogon();
					CleanUpHistoryEntriesUserManagement();
					CleanUpAuditTrailRecords();
					return date;
				}
			}
			return null;
		}

		/// <summary>
		/// Refills the same list instance rather than creating a new one, because the dictionary
		/// holds this reference. Kept records stay in their original order.
		/// </summary>
		private void RemoveAllEntriesBefore(DateTimeOffset lastIncludedDay, List<AdminAuditTrailRecord> records)
		{
			if (records == null)
			{
				return;
			}
			var oldRecords = new List<AdminAuditTrailRecord>(records);
			records.Clear();
			DateTimeOffset recordDate;
			foreach (var record in oldRecords)
			{
				// Only the date part of the timestamp is compared, so every record on
				// lastIncludedDay itself is kept.
				recordDate = record.TimeStamp.Date;
				if (recordDate >= lastIncludedDay)
				{
					records.Add(record);
				}
			}
		}

		private void RemoveAllEntriesBefore(DateTimeOffset lastIncludedDay, List<HistoryEntry> entries)
		{
			if (entries == null)
			{
				return;
			}
			var oldEntries = new List<HistoryEntry>(entries);
			entries.Clear();
			DateTimeOffset entryDate;
			foreach (var entry in oldEntries)
			{
				// Wraps the entry's DateTime timestamp in a DateTimeOffset, then takes the date
				// part to compare whole days.
				entryDate = new DateTimeOffset(entry.TimeStamp).Date;
				if (entryDate >= lastIncludedDay)
				{
					entries.Add(entry);
				}
			}
		}

		private void RemoveAllEntriesBefore(DateTimeOffset lastIncludedDay, Dictionary<AdminAuditTrailSlot, List<AdminAuditTrailRecord>> recordsDict)
		{
			if (recordsDict == null)
			{
				return;
			}
			foreach (var records in recordsDict.Values)
			{
				RemoveAllEntriesBefore(lastIncludedDay, records);
			}
		}

		private void RemoveAllEntriesBefore(DateTimeOffset lastIncludedDay, Dictionary<Guid, List<HistoryEntry>> entriesDict)
		{
			if (entriesDict == null)
			{
				return;
			}
			foreach (var entries in entriesDict.Values)
			{
				RemoveAllEntriesBefore(lastIncludedDay, entries);
			}
		}

		/// <summary>
		/// Counts one entry under the date part of its timestamp, so all entries of one day share a
		/// key.
		/// </summary>
		private static void IncrementDayCounterForDate(Dictionary<DateTimeOffset, int> countPerDay, DateTimeOffset dateTimeOffset)
		{
			DateTimeOffset onlyDate = dateTimeOffset.Date;
			if (countPerDay.ContainsKey(onlyDate))
			{
				countPerDay[onlyDate] = countPerDay[onlyDate] + 1;
			}
			else
			{
				countPerDay[onlyDate] = 1;
			}
		}

		private static void IncrementDayCounterForDate(Dictionary<DateTimeOffset, int> countPerDay, DateTime dateTime)
		{
			IncrementDayCounterForDate(countPerDay, new DateTimeOffset(dateTime));
		}

		/// <summary>
		/// Splits the entries by category: those in category "Logon" go to the logon group and all
		/// others to the user-management group, each under orgUnitId. A null or empty sequence adds
		/// nothing and creates no dictionary. New entries are appended after any already held for
		/// that org unit.
		/// </summary>
		public void Add(Guid orgUnitId, IEnumerable<HistoryEntry> entries)
		{
			if (entries == null)
			{
				return;
			}
			if (!entries.Any())
			{
				return;
			}

			// The queries are deferred, so entries is enumerated again by Any and by AddRange.
			var logonEntries = from entry in entries.Cast<HistoryEntry>() where (entry.AdminAuditTrailCategory == "Logon") select entry;
			if (logonEntries.Any())
			{
				List<HistoryEntry> historyOfOrgUnit;
				HistoryEntriesLogon.TryGetValue(orgUnitId, out historyOfOrgUnit);
				if (historyOfOrgUnit == null)
				{
					historyOfOrgUnit = new List<HistoryEntry>();
					HistoryEntriesLogon[orgUnitId] = historyOfOrgUnit;
				}
				historyOfOrgUnit.AddRange(logonEntries);
			}

			var userManagementEntries = from entry in entries.Cast<HistoryEntry>() where (entry.AdminAuditTrailCategory != "Logon") select entry;
			if (userManagementEntries.Any())
			{
				List<HistoryEntry> historyOfOrgUnit;
				HistoryEntriesUserManagement.TryGetValue(orgUnitId, out historyOfOrgUnit);
				if (historyOfOrgUnit == null)
				{
					historyOfOrgUnit = new List<HistoryEntry>();
					HistoryEntriesUserManagement[orgUnitId] = historyOfOrgUnit;
				}
				historyOfOrgUnit.AddRange(userManagementEntries);
			}
		}

		/// <summary>
		/// Appends records to the list for slot, creating it on first use. Null or empty input
		/// changes nothing.
		/// </summary>
		public void Add(AdminAuditTrailSlot slot, IEnumerable<AdminAuditTrailRecord> records)
		{
			if (records == null)
			{
				return;
			}
			if (!records.Any())
			{
				return;
			}

			List<AdminAuditTrailRecord> recordsOfSlot;
			AuditTrailRecords.TryGetValue(slot, out recordsOfSlot);
			if (recordsOfSlot == null)
			{
				recordsOfSlot = new List<AdminAuditTrailRecord>();
				AuditTrailRecords[slot] = recordsOfSlot;
			}
			recordsOfSlot.AddRange(records);
		}

		/// <summary>
		/// Moves at most MAX_HISTORY_COUNT entries into result.History and deletes them from the
		/// buffer. It takes user-management entries first, then logon entries, then audit trail
		/// records converted to HistoryEntry. Example: 700 user-management and 500 logon entries
		/// give all 700 plus the first 300 logon entries, leaving 200 logon entries for the next
		/// call.
		/// </summary>
		public void FillTo(GetCmUserDataResult result)
		{
			var history = new List<HistoryEntry>();
			int toFetch;

			if (m_HistoryEntriesUserManagement != null)
			{
				foreach (var pair in m_HistoryEntriesUserManagement)
				{
					var entries = pair.Value;
					// Remaining room in this batch. When the batch is already full this is 0, and
					// the else branch removes nothing and stops.
					toFetch = MAX_HISTORY_COUNT - history.Count;
					if (entries.Count <= toFetch)
					{
						// fetch all entries from this group
						history.AddRange(entries);
						entries.Clear();
					}
					else
					{
						// fetch only some entries from this group
						for (int i = 0; i < toFetch; i++)
						{
							history.Add(entries[i]);
						}
						// Removes exactly the prefix just copied, so the next call continues with
						// the first entry not yet sent.
						entries.RemoveRange(0, toFetch);
						break;
					}
				}

				// Drained lists are now empty; pruning them lets IsEmpty become true once
				// everything has been sent.
				CleanUpHistoryEntriesUserManagement();
			}

			// Later groups are read only while the batch still has room; otherwise they stay for
			// the next call.
			if ((m_HistoryEntriesLogon != null) && (history.Count < AdminAuditTrailBuffer.MAX_HISTORY_COUNT))
			{
				foreach (var pair in m_HistoryEntriesLogon)
				{
					var entries = pair.Value;
					toFetch = MAX_HISTORY_COUNT - history.Count;
					if (entries.Count <= toFetch)
					{
						// fetch all entries from this group
						history.AddRange(entries);
						entries.Clear();
					}
					else
					{
						// fetch only some entries from this group
						for (int i = 0; i < toFetch; i++)
						{
							history.Add(entries[i]);
						}
						entries.RemoveRange(0, toFetch);
						break;
					}
				}

				CleanUpHistoryEntriesLogon();
			}

			if ((m_AuditTrailRecords != null) && (history.Count < AdminAuditTrailBuffer.MAX_HISTORY_COUNT))
			{
				foreach (var pair in m_AuditTrailRecords)
				{
					var records = pair.Value;
					toFetch = MAX_HISTORY_COUNT - history.Count;
					if (records.Count <= toFetch)
					{
						// fetch all entries from this group
						foreach (var record in records)
						{
							history.Add(new HistoryEntry(record));
						}
						records.Clear();
					}
					else
					{
						// fetch only some entries from this group
						for (int i = 0; i < toFetch; i++)
						{
							history.Add(new HistoryEntry(records[i]));
						}
						records.RemoveRange(0, toFetch);
						break;
					}
				}

				CleanUpAuditTrailRecords();
			}

			result.History = history;
		}

		/// <summary>
		/// Sends records of one slot in order while their estimated sizes fit into freeSpace, and
		/// subtracts each from the shared budget. At the first record that does not fit, freeSpace
		/// drops to 0 so no later slot is tried, even if it holds smaller records. The sent prefix
		/// is removed; if that first record is too large, nothing is sent or removed.
		/// </summary>
		private static void TransferRecordsOfSlot(AdminAuditTrailSlot slot, List<AdminAuditTrailRecord> records, GetAdminAuditTrailResult result, ref int freeSpace)
		{
			if (freeSpace <= 0)
			{
				return;
			}
			int countRecords = records.Count;
			if (countRecords < 1)
			{
				return;
			}

			for (int index = 0; index < countRecords; index++)
			{
				var record = records[index];
				var sizeOfRecord = record.EstimateDataSize();
				if (sizeOfRecord <= freeSpace)
				{
					result.AddRecord(slot, record);
					freeSpace = freeSpace - sizeOfRecord;
				}
				else
				{
					// Limitation of data size reached, quit and don't process the next records
					freeSpace = 0;
					// With index 0 no record was sent, so the list stays as it is.
					if (index > 0)
					{
						records.RemoveRange(0, index);
					}
					return;
				}
			}

			// All records were processed
			records.Clear();
		}

		/// <summary>
		/// Works like TransferRecordsOfSlot, but each history entry is converted to an audit trail
		/// record first, and the size is estimated on the converted record.
		/// </summary>
		private static void ConvertAndTransferRecordsOfSlot(AdminAuditTrailSlot slot, List<HistoryEntry> historyOfOrgUnit, GetAdminAuditTrailResult result, ref int freeSpace)
		{
			if (freeSpace <= 0)
			{
				return;
			}
			int countRecords = historyOfOrgUnit.Count;
			if (countRecords < 1)
			{
				return;
			}

			for (int index = 0; index < countRecords; index++)
			{
				var historyEntry = historyOfOrgUnit[index];
				var convertedRecord = historyEntry.ToAdminAuditTrailRecord();
				var sizeOfConvertedRecord = convertedRecord.EstimateDataSize();
				if (sizeOfConvertedRecord <= freeSpace)
				{
					result.AddRecord(slot, convertedRecord);
					freeSpace = freeSpace - sizeOfConvertedRecord;
				}
				else
				{
					// Limitation of data size reached, quit and don't process the next records
					freeSpace = 0;
					if (index > 0)
					{
						historyOfOrgUnit.RemoveRange(0, index);
					}
					return;
				}
			}

			// All records were processed
			historyOfOrgUnit.Clear();
		}

		/// <summary>
		/// Transfer the correct number of records to the result object and remove them in the buffer at the same time
		/// </summary>
		/// <param name="result"></param>
		/// <param name="limitDataSize">The limit for the data size of all records sent to the client. If less than 0, no records are transferred.
		/// If 0, use 7 MB.</param>
		public void FillTo(GetAdminAuditTrailResult result, int limitDataSize)
		{
			// The budget is limitDataSize when positive, MAX_ADMIN_AUDIT_TRAIL_SUM_SIZE when 0,
			// and 0 when negative, which sends nothing.
			int freeSpace = MAX_ADMIN_AUDIT_TRAIL_SUM_SIZE;
			if (limitDataSize > 0)
			{
				freeSpace = limitDataSize;
			}
			else if (limitDataSize < 0)
			{
				freeSpace = 0;
			}

			// Groups are drained in a fixed order: user management, then logon, then audit trail
			// records. They share one freeSpace budget, so earlier groups can use up the space for
			// later ones.
			if (m_HistoryEntriesUserManagement != null)
			{
				foreach (var pair in m_HistoryEntriesUserManagement)
				{
					if (freeSpace <= 0)
					{
						break;
					}
					var orgUnitId = pair.Key;
					var historyOfOrgUnit = pair.Value;
					// History entries carry no slot of their own, so each org unit is sent under a
					// slot built from a fixed name and its id.
					var slot = new AdminAuditTrailSlot("User Manager", orgUnitId);
					ConvertAndTransferRecordsOfSlot(slot, historyOfOrgUnit, result, ref freeSpace);
				}

				// Runs even with a zero budget; it only removes lists that are already empty.
				CleanUpHistoryEntriesUserManagement();
			}

			if ((m_HistoryEntriesLogon != null) && (freeSpace > 0))
			{
				foreach (var pair in m_HistoryEntriesLogon)
				{
					if (freeSpace <= 0)
					{
						break;
					}
					var orgUnitId = pair.Key;
					var historyOfOrgUnit = pair.Value;
					var slot = new AdminAuditTrailSlot("Logon", orgUnitId);
					ConvertAndTransferRecordsOfSlot(slot, historyOfOrgUnit, result, ref freeSpace);
				}

				CleanUpHistoryEntriesLogon();
			}

			if ((m_AuditTrailRecords != null) && (freeSpace > 0))
			{
				foreach (var pair in m_AuditTrailRecords)
				{
					if (freeSpace <= 0)
					{
						break;
					}
					var slot = pair.Key;
					var recordsOfSlot = pair.Value;
					TransferRecordsOfSlot(slot, recordsOfSlot, result, ref freeSpace);
				}

				CleanUpAuditTrailRecords();
			}
		}
	}
}
