/*
 * Queues two kinds of pending uploads under one lock on the instance: history entries grouped by
 * organizational unit id, and admin audit trail items. Add methods fill the queues,
 * CreateNextUploadCommand and CreateNextUploadCommand2 each build one batch for the sender, and
 * RemoveProcessedEntries takes the same command back to drop what was sent. Every change sets
 * m_IsDirty, and DoSaveDirtyData writes a protobuf snapshot to the data file only when that flag
 * is set; Load replaces both queues from that file. GetHistoryOfOrgUnit and GetAdminAuditTrail let
 * queries include items that have not been uploaded yet.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Mivotor.Chromeleon.Common.UserManagement.Data;
using Mivotor.Chromeleon.Common.UserManagement.Commands;
using log4net;
using ProtoBuf;
using Mivotor.Chromeleon.Common.UserManagement.FileAccess;

namespace Mivotor.Chromeleon.AdminServices.UserManagement.Proxy
{
	/// <summary>
	/// Cache for the audit trail upload task of the current ClientServer session.
	/// </summary>
	[ProtoContract(UseProtoMembersOnly = true, SkipConstructor = true)]
	class AuditTrailUploadCache
	{
		/// <summary>
		/// Not a ProtoMember, so it is never saved or loaded. Clear, the pruning methods and a
		/// failed save call it without a null check, so it has to be set before they run.
		/// </summary>
		public ILog Log { get; set; }

		/// <summary>
		/// Read from CmUserFileAccess on each access; Load and DoSaveDirtyData read it once and use
		/// that path for the whole operation.
		/// </summary>
		private string DataFileLocation
		{
			get { return CmUserFileAccess.AuditTrailUploadNfpDataFilePathName; }
		}

		/// <summary>
		/// Keyed by organizational unit id. OverwriteList makes protobuf-net replace the list on
		/// deserialization instead of appending to it. Null until the first entry is added or a
		/// file is loaded.
		/// </summary>
		[ProtoMember(1, OverwriteList = true)]
		private Dictionary<Guid, List<HistoryEntry>> m_EntriesToTransfer;
		public Dictionary<Guid, List<HistoryEntry>> EntriesToTransfer
		{
			get { return m_EntriesToTransfer; }
			set { m_EntriesToTransfer = value; }
		}

		[ProtoMember(2, OverwriteList = true)]
		private List<AddAdminAuditTrailItem> m_RecordsToTransfer;
		public List<AddAdminAuditTrailItem> RecordsToTransfer
		{
			get { return m_RecordsToTransfer; }
			set { m_RecordsToTransfer = value; }
		}

		/// <summary>
		/// Not serialized. Every change sets it, and only a successful write in DoSaveDirtyData
		/// clears it.
		/// </summary>
		private bool m_IsDirty = false;

		#region Audit trail entries cached for upload

		/// <summary>
		/// Lookup only: returns null for an unknown unit and never creates a list, so removals do
		/// not add empty keys. Callers hold the lock.
		/// </summary>
		private List<HistoryEntry> FindListOfOrgUnit(Guid orgUnitId)
		{
			if (m_EntriesToTransfer == null)
			{
				return null;
			}

			List<HistoryEntry> orgUnitList;
			m_EntriesToTransfer.TryGetValue(orgUnitId, out orgUnitList);
			return orgUnitList;
		}

		/// <summary>
		/// Creates the dictionary and the unit's list on demand, so the result is never null.
		/// Callers must hold the lock.
		/// </summary>
		private List<HistoryEntry> GetListOfOrgUnit(Guid orgUnitId)
		{
			if (m_EntriesToTransfer == null)
			{
				m_EntriesToTransfer = new Dictionary<Guid, List<HistoryEntry>>();
			}

			List<HistoryEntry> orgUnitList;
			m_EntriesToTransfer.TryGetValue(orgUnitId, out orgUnitList);
			if (orgUnitList == null)
			{
				orgUnitList = new List<HistoryEntry>();
				m_EntriesToTransfer[orgUnitId] = orgUnitList;
			}
			return orgUnitList;
		}

		/// <summary>
		/// Null or empty input returns before locking, so no empty list is created and the dirty
		/// flag stays unchanged.
		/// </summary>
		private void AddAuditTrailEntries(Guid orgUnit, IEnumerable<HistoryEntry> entries)
		{
			if (entries == null)
			{
				return;
			}
			if (!entries.Any())
			{
				return;
			}

			lock (this)
			{
				GetListOfOrgUnit(orgUnit).AddRange(entries);
				m_IsDirty = true;
			}
		}

		public void AddAuditTrailEntry(Guid orgUnitId, HistoryEntry entry)
		{
			if (entry == null)
			{
				throw new ArgumentNullException("entry");
			}

			lock (this)
			{
				GetListOfOrgUnit(orgUnitId).Add(entry);
				m_IsDirty = true;
			}
		}

		/// <summary>
		/// When OrgUnit2 is set and differs from OrgUnit, the same entries are queued under both
		/// units. For example, units A and B each get their own copy of the list, and
		/// RemoveProcessedEntries(AddHistoryCommand) removes from both in the same way.
		/// </summary>
		public void AddAuditTrailEntries(AddHistoryCommand command)
		{
			if (command == null)
			{
				throw new ArgumentNullException("command");
			}

			AddAuditTrailEntries(command.OrgUnit, command.HistoryEntries);
			if (command.OrgUnit2.HasValue && command.OrgUnit2.Value != command.OrgUnit)
			{
				AddAuditTrailEntries(command.OrgUnit2.Value, command.HistoryEntries);
			}
		}

		#endregion

		#region Admin audit trail records

		/// <summary>
		/// Wraps the record in an item with no additional slot, so only the slot's unit decides
		/// whether pruning drops it.
		/// </summary>
		public void AddAuditTrailRecord(AdminAuditTrailSlot slot, AdminAuditTrailRecord record)
		{
			if (slot == null)
			{
				throw new ArgumentNullException("slot");
			}
			if (record == null)
			{
				throw new ArgumentNullException("record");
			}

			AddAdminAuditTrailItem item;

			lock (this)
			{
				item = new AddAdminAuditTrailItem(slot, null, record);
				if (m_RecordsToTransfer == null)
				{
					m_RecordsToTransfer = new List<AddAdminAuditTrailItem>();
				}
				m_RecordsToTransfer.Add(item);
				m_IsDirty = true;
			}
		}

		public void AddAuditTrailRecords(AddAdminAuditTrailCommand command)
		{
			if (command == null)
			{
				throw new ArgumentNullException("command");
			}
			if (!command.Items.Any())
			{
				return;
			}
			
			lock (this)
			{
				if (m_RecordsToTransfer == null)
				{
					// The first batch is copied into a new list, so later changes to the queue do
					// not alter the command's Items list.
					m_RecordsToTransfer = new List<AddAdminAuditTrailItem>(command.Items);
				}
				else
				{
					m_RecordsToTransfer.AddRange(command.Items);
				}
				m_IsDirty = true;
			}
		}

		#endregion

		/// <summary>
		/// Drops queued data whose units are not in existingOrgUnits. The common unit is always
		/// added to the known set, so its entries are never pruned. The dictionary works as a set,
		/// and duplicate ids just overwrite the value 1.
		/// </summary>
		public void RemoveAllEntriesOfNotExistingOrgUnits(IEnumerable<Guid> existingOrgUnits)
		{
			Dictionary<Guid, int> orgUnitDict;

			if (existingOrgUnits == null) 
			{
				throw new ArgumentNullException("existingOrgUnits");
			}

			lock (this)
			{
				orgUnitDict = new Dictionary<Guid, int>();
				foreach (Guid orgUnit in existingOrgUnits)
				{
					orgUnitDict[orgUnit] = 1;
				}
				orgUnitDict[OrgUnit.CommonOrgUnit.Id] = 1;

				RemoveAllEntriesOfNotExistingOrgUnits_OldEntries(orgUnitDict);
				RemoveAllEntriesOfNotExistingOrgUnits_NewEntries(orgUnitDict);
			}
		}

		/// <summary>
		/// Matches are collected first and removed afterwards, because removing from
		/// m_RecordsToTransfer while enumerating it would throw. Each removed item is logged as a
		/// warning.
		/// </summary>
		private void RemoveAllEntriesOfNotExistingOrgUnits_NewEntries(Dictionary<Guid, int> orgUnitDict)
		{
			List<AddAdminAuditTrailItem> toBeRemoved;

			if (m_RecordsToTransfer == null || m_RecordsToTransfer.Count < 1)
			{
				return;
			}

			toBeRemoved = null;
			foreach (AddAdminAuditTrailItem option in m_RecordsToTransfer)
			{
				if (IsForNotExistingOrgUnit(option, orgUnitDict))
				{
					if (toBeRemoved == null)
					{
						toBeRemoved = new List<AddAdminAuditTrailItem>();
					}
					toBeRemoved.Add(option);
				}
			}
			if (toBeRemoved == null || toBeRemoved.Count < 1)
			{
				return;
			}

			foreach (AddAdminAuditTrailItem option in toBeRemoved)
			{
				m_RecordsToTransfer.Remove(option);
				Log.Warn("Cannot upload admin audit trail records, organizational unit unknown: " + option.ToString());
			}
			m_IsDirty = true;
		}

		/// <summary>
		/// An item counts as orphaned if its slot's unit or, when present, its additional slot's
		/// unit is missing from the set.
		/// </summary>
		private bool IsForNotExistingOrgUnit(AddAdminAuditTrailItem item, Dictionary<Guid, int> orgUnitDict)
		{
			if (!orgUnitDict.ContainsKey(item.Slot.OrgUnitId))
			{
				return true;
			}

			if (item.AdditionalSlot != null)
			{
				if (!orgUnitDict.ContainsKey(item.AdditionalSlot.OrgUnitId))
				{
					return true;
				}
			}

			return false;
		}

		/// <summary>
		/// Uses the same two-step collect-then-remove pattern for dictionary keys. The whole list
		/// of each unknown unit is dropped.
		/// </summary>
		private void RemoveAllEntriesOfNotExistingOrgUnits_OldEntries(Dictionary<Guid, int> orgUnitDict)
		{
			List<Guid> toBeRemoved;

			if (m_EntriesToTransfer == null || m_EntriesToTransfer.Count < 1)
			{
				return;
			}
			
			toBeRemoved = new List<Guid>();
			foreach (Guid key in m_EntriesToTransfer.Keys)
			{
				if (!orgUnitDict.ContainsKey(key))
				{
					toBeRemoved.Add(key);
				}
			}
			if (toBeRemoved.Count < 1)
			{
				return;
			}

			foreach (Guid key in toBeRemoved)
			{
				m_EntriesToTransfer.Remove(key);
				Log.Warn("Cannot upload user management history records, organizational unit unknown: " + key.ToString());
			}
			m_IsDirty = true;
		}
		
		#region User mangement history commands to be uploaded

		/// <summary>
		/// Returns a command for the first unit with a non-empty list, in dictionary enumeration
		/// order, so each call covers one unit. If every list is empty, for example after all of
		/// them were processed, the dictionary is cleared and null is returned.
		/// </summary>
		public AddHistoryCommand CreateNextUploadCommand()
		{
			Guid orgUnit;
			List<HistoryEntry> historyEntries;
			AddHistoryCommand nextCommand;

			lock (this)
			{
				if (m_EntriesToTransfer == null)
				{
					return null;
				}
				if (!m_EntriesToTransfer.Any())
				{
					return null;
				}

				foreach (KeyValuePair<Guid, List<HistoryEntry>> keyValuePair in m_EntriesToTransfer)
				{
					orgUnit = keyValuePair.Key;
					historyEntries = keyValuePair.Value;
					
					if (historyEntries.Any())
					{
						// Built from the live queued list for that unit, and the unit stays queued
						// until RemoveProcessedEntries is called with this command.
						nextCommand = new AddHistoryCommand(orgUnit, historyEntries);
						return nextCommand;
					}
				}

				m_EntriesToTransfer.Clear();
			}

			return null;
		}

		/// <summary>
		/// Mirrors AddAuditTrailEntries(AddHistoryCommand): entries are removed from OrgUnit and
		/// also from OrgUnit2 when it differs.
		/// </summary>
		public void RemoveProcessedEntries(AddHistoryCommand command)
		{
			Guid orgUnit;

			if (command == null) 
			{
				throw new ArgumentNullException("command");
			}

			lock (this)
			{
				orgUnit = command.OrgUnit;
				RemoveProcessedEntries(orgUnit, command.HistoryEntries);
				if (command.OrgUnit2.HasValue && command.OrgUnit2.Value != orgUnit)
				{
					RemoveProcessedEntries(command.OrgUnit2.Value, command.HistoryEntries);
				}
			}
		}

		/// <summary>
		/// Caller holds the lock. Each entry removes at most one equal occurrence. The dirty flag
		/// is set only when something was removed, and a list emptied here stays in the dictionary
		/// until CreateNextUploadCommand clears it.
		/// </summary>
		private void RemoveProcessedEntries(Guid orgUnitId, IEnumerable<HistoryEntry> entries)
		{
			List<HistoryEntry> orgUnitList;

			orgUnitList = FindListOfOrgUnit(orgUnitId);
			if (orgUnitList == null)
			{
				return;
			}

			foreach (HistoryEntry entry in entries)
			{
				if (orgUnitList.Remove(entry))
				{
					m_IsDirty = true;
				}
			}
		}

		#endregion

		#region Admin audit trailt records to be uploaded

		public void RemoveProcessedEntries(AddAdminAuditTrailCommand command)
		{
			if (command == null)
			{
				throw new ArgumentNullException("command");
			}

			lock (this)
			{
				if (m_RecordsToTransfer == null)
				{
					return;
				}

				// Items are matched with List.Remove, which uses equality. The dirty flag is set
				// even when no item matched.
				foreach (AddAdminAuditTrailItem item in command.Items)
				{
					m_RecordsToTransfer.Remove(item);
				}
				m_IsDirty = true;
				Log.Debug("Remaining: " + m_RecordsToTransfer.Count().ToString() + " AddAdminAuditTrailItems");
			}
		}

		/// <summary>
		/// Builds one batch that always takes the first item, whatever its size, and adds any later
		/// item while the running total plus that item's record count stays below 50. Scanning goes
		/// on past items that do not fit. For example, counts 30, 25, 10 give 30, skip 25 because
		/// 55 is not below 50, then take 10 for a total of 40.
		/// </summary>
		public AddAdminAuditTrailCommand CreateNextUploadCommand2()
		{
			int num;
			AddAdminAuditTrailCommand nextCommand;
			int n;

			lock (this)
			{
				if (m_RecordsToTransfer == null)
				{
					return null;
				}
				if (!m_RecordsToTransfer.Any())
				{
					return null;
				}

				num = 0;
				nextCommand = new AddAdminAuditTrailCommand();
				foreach (AddAdminAuditTrailItem item in m_RecordsToTransfer)
				{
					n = item.RecordCount;
					if (num < 1 || (n + num < 50))
					{
						num += n;
						nextCommand.Items.Add(item);
					}
				}

				// A batch whose items hold no records at all is not worth sending, so null is
				// returned as if the queue were empty.
				if (nextCommand.RecordCount < 1)
				{
					return null;
				}
				else
				{
					return nextCommand;
				}
			}
		}

		#endregion

		/// <summary>
		/// Gets the locally cached admin audit trail records.
		/// </summary>
		/// <param name="command">target audit trail filters</param>
		/// <returns>cached visible records per slot</returns>
		public GetAdminAuditTrailResult GetAdminAuditTrail(GetAdminAuditTrailCommand command)
		{
			List<AdminAuditTrailRecord> records;
			GetAdminAuditTrailResult result = new GetAdminAuditTrailResult();
			AdminAuditTrailSlot slot;
			AdminAuditTrailFilter filterSettings;
			
			lock (this)
			{
				// Returns an empty result, with no slots added, when nothing is queued.
				if (m_RecordsToTransfer == null || !m_RecordsToTransfer.Any()) 
				{
					return result;
				}

				// For each requested slot, every queued item matching that slot contributes its
				// records after that slot's filter is applied. AddRecords is called for each slot
				// even when no record was found.
				foreach (KeyValuePair<AdminAuditTrailSlot, AdminAuditTrailFilter> keyValuePair in command.Filters)
				{
					slot = keyValuePair.Key;
					filterSettings = keyValuePair.Value;
					records = new List<AdminAuditTrailRecord>();
					foreach (AddAdminAuditTrailItem item in m_RecordsToTransfer)
					{
						if (item.MatchSlot(slot))
						{
							records.AddRange(filterSettings.Filter(item.Records));
						}
					}

					result.AddRecords(slot, records);
				}

				return result;
			}
		}

		#region Save and restore (protobuf)

		/// <summary>
		/// On success both queues are replaced by the loaded ones and the dirty flag is left as it
		/// was. A null read clears the cache. A read error is logged and the cache cleared only
		/// when Log is set; otherwise the current contents stay.
		/// </summary>
		public void Load()
		{
			string fileLocation;
			AuditTrailUploadCache loadedCache;

			lock (this)
			{
				fileLocation = DataFileLocation;
				try
				{
					loadedCache = CmUserFileAccess.ReadObjectFromBinaryFile<AuditTrailUploadCache>(fileLocation);
					if (loadedCache == null)
					{
						Clear();
					}
					else
					{
						m_EntriesToTransfer  = loadedCache.m_EntriesToTransfer;
						m_RecordsToTransfer  = loadedCache.m_RecordsToTransfer;
					}
				}
				catch (Exception ex)
				{
					if (Log != null)
					{
						Log.Error("Error reading cache file " + fileLocation + ". Cleaning audit trail upload cache.", ex);
						Clear();
					}
				}
			}
		}
		
		/// <summary>
		/// Does not lock by itself; Load calls it under the lock. Setting the dirty flag makes the
		/// next save overwrite the file with an empty cache.
		/// </summary>
		public void Clear()
		{
			Log.Info("Clearing audit trail upload cache.");
			m_EntriesToTransfer  = null;
			m_RecordsToTransfer  = null;
			m_IsDirty            = true;
		}

		/// <summary>
		/// Returns 1 when the file was written and 0 when nothing was dirty or the write failed.
		/// After a failure the flag stays set, so the next call tries again. The dirty check runs
		/// before the lock is taken.
		/// </summary>
		public int DoSaveDirtyData()
		{
			AuditTrailUploadCache dataCopy;
			string dataFile;

			if (!m_IsDirty)
			{
				return 0;
			}

			dataCopy = new AuditTrailUploadCache();
			dataFile = DataFileLocation;
			lock (this)
			{
				try
				{
					// Copies only the outer collections, so the snapshot's dictionary still points
					// at the same per-unit lists.
					if (m_EntriesToTransfer != null)
					{
						dataCopy.m_EntriesToTransfer  = new Dictionary<Guid,List<HistoryEntry>>(m_EntriesToTransfer);
					}

					if (m_RecordsToTransfer  != null)
					{
						dataCopy.m_RecordsToTransfer  = new List<AddAdminAuditTrailItem>(m_RecordsToTransfer);
					}

					CmUserFileAccess.WriteObjectToBinaryFile(dataCopy, dataFile);
					m_IsDirty = false;
					return 1;
				}
				catch (Exception ex)
				{
					Log.Error("Error writing audit trail upload cache: " + dataFile, ex);
				}
				return 0;
			}
		}
		#endregion
		
		/// <summary>
		/// Gets the locally cached data records of new audit trail entries of an organizational unit. 
		/// </summary>
		/// <param name="orgUnitFilter">target organizational unit, null means all organizational units</param>
		/// <param name="historyFilter">history filter, null means no filtering</param>
		/// <returns>locally cached visible records of new audit trail entries</returns>
		public IEnumerable<HistoryEntry> GetHistoryOfOrgUnit(Guid? orgUnitFilter, HistoryFilter historyFilter)
		{
			// Builds a new result list under the lock; the entries themselves are the queued
			// objects. A null orgUnitFilter includes every unit, and a null historyFilter keeps
			// every entry.
			List<HistoryEntry> history = new List<HistoryEntry>();
			
			lock (this)
			{
				if (m_EntriesToTransfer == null || !m_EntriesToTransfer.Any()) 
				{
					return history;
				}

				foreach (KeyValuePair<Guid, List<HistoryEntry>> keyValuePair in m_EntriesToTransfer)
				{
					if (!orgUnitFilter.HasValue || orgUnitFilter.Value == keyValuePair.Key)
					{
						foreach (HistoryEntry entry in keyValuePair.Value)
						{
							if (historyFilter == null || historyFilter.Matches(entry))
							{
								history.Add(entry);
							}
						}
					}
				}
			}
			
			return history;
		}
	}
}
