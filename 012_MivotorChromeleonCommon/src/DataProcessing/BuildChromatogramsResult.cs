/*
 * Collects the outcome of building chromatograms as a protobuf-serializable result: raw-file info,
 * MS signal data and error text, each keyed by injection Guid, plus a completed-injection count.
 * Partial results are merged into one instance through AddResult or the Add methods. For raw-file
 * info and errors the first value stored for a key is kept and later ones are ignored, while
 * signal-data lists for the same key are appended. The Get methods return null for an injection
 * that has no entry.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ProtoBuf;

namespace Mivotor.Chromeleon.Common.DataProcessing
{
	/// <summary>
	/// Result of Server.BuildChromatograms operation
	/// </summary>
	[ProtoContract]
	public class BuildChromatogramsResult : DataProcessingResult
	{
		/// <summary>
		/// Protobuf identifies fields by these tag numbers (4 here, 1 to 3 on the dictionaries), so
		/// changing a tag stops data written with the old tag from being read back into this field.
		/// </summary>
		[ProtoMember(4)]
		private int m_CompletedInjectionCount;

		/// <RFSummary>
		/// Parameterless constructor used for serialization
		/// </RFSummary>
		public BuildChromatogramsResult()
		{	
		}
			
		/// <summary>
		/// Constructor used for serialization of RawFileInfo after injection processed async
		/// </summary>
		/// <param name="rawFileInfos"></param>
		public BuildChromatogramsResult(Dictionary<Guid, ChromatogramCacheRawFileInfo> rawFileInfos)
		{
			// The caller's dictionary replaces the empty one by reference, so later changes
			// through either reference are shared.
			m_RawFileInfos = rawFileInfos;
		}

		/// <summary>
		/// Creates a result holding one injection's signal data and nothing else.
		/// </summary>
		public BuildChromatogramsResult(Guid injectionId, List<MSSignalData> signalData)
		{
			// The list is copied, so later changes to the caller's list do not reach this result.
			m_MSSignalData.Add(injectionId, new List<MSSignalData>(signalData));
		}

		/// <summary>
		/// Constructor used for serialization
		/// </summary>
		/// <param name="completedInjectionCount"></param>
		public BuildChromatogramsResult(int completedInjectionCount)
		{
			// Only the count is set; all three dictionaries stay empty.
			m_CompletedInjectionCount = completedInjectionCount;
		}

		/// <summary>
		/// The property returns this live dictionary, so callers can change its contents directly.
		/// </summary>
		[ProtoMember(3)] private readonly Dictionary<Guid, List<MSSignalData>> m_MSSignalData = new Dictionary<Guid, List<MSSignalData>>();
		public Dictionary<Guid, List<MSSignalData>> MSSignalData
		{
			get
			{
				return m_MSSignalData;
			}
		}

		[ProtoMember(1)]
		private readonly Dictionary<Guid, ChromatogramCacheRawFileInfo> m_RawFileInfos = new Dictionary<Guid, ChromatogramCacheRawFileInfo>();

		public Dictionary<Guid, ChromatogramCacheRawFileInfo> RawFileInfo
		{
			get 
			{ 
				return m_RawFileInfos; 
			}
		}
		
		[ProtoMember(2)]
		private readonly Dictionary<Guid, String> m_Errors = new Dictionary<Guid, String>();


		public Dictionary<Guid, String> Errors
		{
			get
			{
				return m_Errors;
			}
		}

		public int CompletedInjectionCount
		{
			get
			{
				return m_CompletedInjectionCount;
			}
		}

		public ChromatogramCacheRawFileInfo GetRawFileInfo(Guid injectionId)
		{
			// The key is checked first so a missing injection yields null instead of a
			// KeyNotFoundException.
			if(m_RawFileInfos.ContainsKey(injectionId))
			{
				return m_RawFileInfos[injectionId];
			}
			else
			{
				return null;
			}
		}

		public IEnumerable<MSSignalData> GetMSSignalData(Guid injectionId)
		{
			if(m_MSSignalData.ContainsKey(injectionId))
			{
				// The stored list itself is returned, so a later AddMSSignalData for the same
				// injection appends to what the caller holds.
				return m_MSSignalData[injectionId];
			}
			else
			{
				return null;
			}
		}

		public string GetError(Guid injectionId)
		{
			if (m_Errors.ContainsKey(injectionId))
			{
				return m_Errors[injectionId];
			}
			else
			{
				return null;
			}
		}

		/// <summary>
		/// Merges another partial result into this one and changes only this instance's own
		/// collections and count.
		/// </summary>
		public void AddResult(BuildChromatogramsResult result)
		{
			foreach(KeyValuePair<Guid, ChromatogramCacheRawFileInfo> v in result.m_RawFileInfos)
			{
				// An existing entry wins; a duplicate key from the other result is dropped.
				if (!m_RawFileInfos.ContainsKey(v.Key))
				{
					m_RawFileInfos.Add(v.Key, v.Value);
				}
			}

			foreach (KeyValuePair<Guid, List<MSSignalData>> v in result.m_MSSignalData)
			{
				Guid key = v.Key;
				if (m_MSSignalData.ContainsKey(key))
				{
					// Existing key: the other list's items are appended. Example: 2 items here and
					// 3 for the same Guid in the other result gives 5.
					m_MSSignalData[key].AddRange(v.Value);
				}
				else
				{
					// The other result's list is stored without copying, so both results then
					// share it, and a later append here also changes the other result.
					m_MSSignalData.Add(key, v.Value);
				}
			}

			foreach (KeyValuePair<Guid, String> v in result.m_Errors)
			{
				if (!m_Errors.ContainsKey(v.Key))
				{
					m_Errors.Add(v.Key, v.Value);
				}
			}

			// The count is replaced, not summed. Example: 3 here and 5 in the other result gives
			// 5; if the other result holds 0, the 3 is kept.
			if (result.CompletedInjectionCount > 0)
			{
				m_CompletedInjectionCount = result.CompletedInjectionCount;
			}
		}

		public void AddRawFileInfo(Guid injectionId, ChromatogramCacheRawFileInfo rawFileInfo)
		{
			// A second call for the same injection is ignored.
			if(!m_RawFileInfos.ContainsKey(injectionId))
			{
				m_RawFileInfos.Add(injectionId, rawFileInfo);
			}
		}

		public void AddMSSignalData(Guid injectionId, IEnumerable<MSSignalData> msSignalData)
		{
			if (m_MSSignalData.ContainsKey(injectionId))
			{
				m_MSSignalData[injectionId].AddRange(msSignalData);
			}
			else
			{ 
				// ToList copies the sequence into a new list, which later calls can extend.
				m_MSSignalData.Add(injectionId, msSignalData.ToList());
			}
		}
		public void AddError(Guid injectionId, string error)
		{
			// Only the first error for an injection is kept.
			if (!m_Errors.ContainsKey(injectionId))
			{
				m_Errors.Add(injectionId, error);
			}
		}
	}

	/// <summary>
	/// Per-injection raw-file record; the private setters are filled by the full constructor or by
	/// protobuf during deserialization.
	/// </summary>
	[ProtoContract]
	public class ChromatogramCacheRawFileInfo
	{
		/// <summary>
		/// Base constructor used solely for un serialization
		/// </summary>
		public ChromatogramCacheRawFileInfo()
		{	
		}

		public ChromatogramCacheRawFileInfo(string fileId, string name, Guid id, Guid copiedId, long versionTransactionNumber, long lastTransactionNumber, int relativeId)
		{
			FileId = fileId;
			Name = name;
			Id = id;
			CopiedId = copiedId;
			VersionTransactionNumber = versionTransactionNumber;
			LastTransactionNumber = lastTransactionNumber;
			RelativeId = relativeId;
		}

		[ProtoMember(1)]
		public string FileId { get; private set; }

		[ProtoMember(2)]
		public string Name { get; private set; }

		[ProtoMember(3)]
		public Guid Id { get; private set; }

		[ProtoMember(4)]
		public Guid CopiedId { get; private set; }

		[ProtoMember(5)]
		public long VersionTransactionNumber { get; private set; }

		[ProtoMember(6)]
		public long LastTransactionNumber { get; private set; }

		[ProtoMember(7)]
		public Int32 RelativeId { get; private set; }
	}
}
