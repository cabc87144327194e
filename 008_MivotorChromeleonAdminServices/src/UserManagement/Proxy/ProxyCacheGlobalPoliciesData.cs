/*
 * Keeps cached policy sets per org unit Guid and persists them. Load picks the binary cache file
 * if it exists, otherwise the older format, whose separate per-category policy objects are folded
 * into one set for the common org unit. The CacheData overloads update the map from set and get
 * command traffic and raise m_Dirty. DoSaveDirtyData writes the binary file only when dirty and
 * then removes the old-format file. Log must be assigned before loading or saving, since those
 * paths write to it without a null check.
 */
using System;
using System.Collections.Generic;
using Mivotor.Chromeleon.Common.UserManagement.Commands;
using Mivotor.Chromeleon.Common.UserManagement.Core;
using Mivotor.Chromeleon.Common.UserManagement.Data;
using Mivotor.Chromeleon.Common.UserManagement.FileAccess;
using Mivotor.Common.Serialization;
using log4net;

namespace Mivotor.Chromeleon.AdminServices.UserManagement.Proxy
{
	[CmDataContract]
	internal class ProxyCacheGlobalPoliciesData
	{
		/// <summary>
		/// Node name handed to ReadObjectFromFile when reading the old-format file.
		/// </summary>
		public const string SAVE_NODE_NAME = "GlobalPoliciesNfp";

		/// <summary>
		/// Maps org unit id to its PoliciesSet. It can be null until a load or CreateNew, and
		/// lookups treat null as no cached policies.
		/// </summary>
		[CmDataMember(MemberName = "GlobalPolicies", KnownType = typeof(PoliciesSet))]
		private Dictionary<Guid, PoliciesSet> m_GlobalPolicies;

		#region old policies types
		
		/// <summary>
		/// Only an old-format read fills these. UpdatePoliciesNewVersion73 and LoadNew reset them
		/// to null.
		/// </summary>
		[CmDataMember(MemberName = "InstrumentPolicies")]
		private InstrumentPolicies m_InstrumentPolicies;

		[CmDataMember(MemberName = "SecurityPolicies")]
		private SecurityPolicies m_SecurityPolicies;
		
		[CmDataMember(MemberName = "ReportingPolicies")]
		private ReportingPolicies m_ReportingPolicies;
		
		[CmDataMember(MemberName = "NetworkPolicies")]
		private NetworkPolicies m_NetworkPolicies;
		
		[CmDataMember(MemberName = "ProcessingPolicies")]
		private ProcessingPolicies m_ProcessingPolicies;
		
		#endregion
		
		
		/// <summary>
		/// Set whenever the cached map changes or old data was converted. DoSaveDirtyData skips
		/// writing while it is false.
		/// </summary>
		private bool m_Dirty;

		/// <summary>
		/// The getter throws UserManagementNfpNotAvailableException when the common org unit has no
		/// cached entry, so callers without a cache get an error rather than null.
		/// </summary>
		public GlobalPolicies GlobalPoliciesOfCommonOrgUnit
		{
			get
			{
				GlobalPolicies result = TryGetGlobalPoliciesOfOrgUnit(OrgUnit.CommonOrgUnit.Id);
				if (result == null)
				{
				   throw new UserManagementNfpNotAvailableException(UserManagementResources.ERR_GLOBAL_POLICIES_NOT_CACHED);
				}
				return result;
			}
			// Creates the map on first use. Null removes the common org unit entry, while any
			// other value stores its PoliciesSet under the common org unit id.
			set {
				if (m_GlobalPolicies == null)
				{
				   m_GlobalPolicies = new Dictionary<Guid, PoliciesSet>();
				}
				if (value == null)
				{
				   m_GlobalPolicies.Remove(OrgUnit.CommonOrgUnit.Id);
				}
				else
				{
					m_GlobalPolicies[OrgUnit.CommonOrgUnit.Id] = value.PoliciesSet;
				}
			}
		}
		
		/// <summary>
		/// Throws the same not-available exception as GlobalPoliciesOfCommonOrgUnit when nothing is
		/// cached.
		/// </summary>
		public bool UserModeEnabled
		{
		   get { return GlobalPoliciesOfCommonOrgUnit.UserModeEnabled; }
		}

		public ILog Log { get; set; }

		public GlobalPolicies TryGetGlobalPoliciesOfOrgUnit(Guid orgUnitId)
		{
			// C# locks are reentrant, so CacheData can call this while already holding the lock on
			// this object.
			lock (this)
			{
				if (m_GlobalPolicies == null)
				{
					return null;
				}
			    PoliciesSet policies;
			    if (!m_GlobalPolicies.TryGetValue(orgUnitId, out policies))
			    {
			        return null;
			    }
			    // Returns a GlobalPolicies wrapper around the cached set instead of the
			    // PoliciesSet itself.
			    return new GlobalPolicies(policies);
			}
		}

		/// <summary>
		/// Reads the old format into this object's own fields and converts it. It then marks the
		/// data dirty so the next DoSaveDirtyData rewrites it as binary. A missing file or any
		/// other exception ends in CreateNew, an empty but dirty map.
		/// </summary>
		public void LoadOld()
		{
			string filename = CmUserFileAccess.GlobalPoliciesNfpDataFilePathName;
			lock (this)
			{
				try
				{
					Log.Info("Load global policies from cache: " + filename);
					// The final true argument is passed through to ReadObjectFromFile, which fills
					// the CmDataMember fields of this instance.
					CmUserFileAccess.ReadObjectFromFile(this, SAVE_NODE_NAME, filename, true);
					UpdatePoliciesNewVersion73();
					m_Dirty = true;
				}
				catch (System.IO.FileNotFoundException)
				{
					Log.Warn("Global policies not found in cache, using blank data.");
					CreateNew();
				}
				catch (Exception e)
				{
					Log.Error("Error loading global policies from cache, using blank data.", e);
					CreateNew();
				}
			}
		}

		/// <summary>
		/// Reads the binary cache and replaces the map with a copy of its contents. A null read is
		/// handled like a missing file, falling back to an empty map.
		/// </summary>
		public void LoadNew()
		{
			string filename = CmUserFileAccess.GlobalPoliciesNfpDataFilePathNameBinary;
			lock (this)
			{
				try
				{
					Log.Info("Load global policies from cache: " + filename);
					ProxyCacheGlobalPoliciesFileContent fileData = CmUserFileAccess.ReadObjectFromBinaryFile<ProxyCacheGlobalPoliciesFileContent>(filename);
					// Throwing here sends a null read down the same missing-file path, which ends
					// in CreateNew.
					if (fileData == null)
					{
						throw new System.IO.FileNotFoundException();
					}
					m_GlobalPolicies = fileData.GlobalPolicies == null ? null : new Dictionary<Guid, PoliciesSet>(fileData.GlobalPolicies);
					m_InstrumentPolicies = null;
					m_SecurityPolicies = null;
					m_ReportingPolicies = null;
					m_ProcessingPolicies = null;
					m_NetworkPolicies = null; 

					// Once the binary file has loaded, the old-format file and its .bak and .tmp
					// siblings are deleted. These deletes share the try block, so an exception
					// from any of them is also handled by CreateNew, replacing the map just
					// loaded.
					string f = CmUserFileAccess.GlobalPoliciesNfpDataFilePathName + ".bak";
					if (CmUserFileAccess.FileAccessLayer.FileExists(f))
					{
						CmUserFileAccess.FileAccessLayer.DeleteFile(f);
					}

					f = CmUserFileAccess.GlobalPoliciesNfpDataFilePathName + ".tmp";
					if (CmUserFileAccess.FileAccessLayer.FileExists(f))
					{
						CmUserFileAccess.FileAccessLayer.DeleteFile(f); 
					}

					f = CmUserFileAccess.GlobalPoliciesNfpDataFilePathName;
					if (CmUserFileAccess.FileAccessLayer.FileExists(f))
					{
						CmUserFileAccess.FileAccessLayer.DeleteFile(f);
					}
				}
				catch (System.IO.FileNotFoundException)
				{
					Log.Warn("Global policies not found in cache, using blank data.");
					CreateNew();
				}
				catch (Exception e)
				{
					Log.Error("Error loading global policies from cache, using blank data.", e);
					CreateNew();
				}
			}
		}

		/// <summary>
		/// Only the binary file's existence is checked. If it exists, the old-format file is not
		/// read.
		/// </summary>
		public void Load()
		{
			if (CmUserFileAccess.FileAccessLayer.FileExists(CmUserFileAccess.GlobalPoliciesNfpDataFilePathNameBinary))
			{
				LoadNew();
			}
			else
			{
				LoadOld();
			}
		}

		/// <summary>
		/// Runs only when the old file yielded no map. Each non-null legacy category is merged, in
		/// the order instrument, security, reporting, processing, network, into one set stored
		/// under the common org unit id. The legacy fields are then cleared so they are not
		/// converted twice.
		/// </summary>
		private void UpdatePoliciesNewVersion73()
		{
			if (m_GlobalPolicies == null)
			{
				GlobalPolicies globalPolicies = new GlobalPolicies();
				
				if (m_InstrumentPolicies != null)
				{
					globalPolicies.PoliciesSet.Merge(m_InstrumentPolicies.ToPoliciesSet());
				}
				
				if (m_SecurityPolicies != null)
				{
					globalPolicies.PoliciesSet.Merge(m_SecurityPolicies.ToPoliciesSet());
				}
				
				if (m_ReportingPolicies != null)
				{
					globalPolicies.PoliciesSet.Merge(m_ReportingPolicies.ToPoliciesSet());
				}
				
				if (m_ProcessingPolicies != null)
				{
					globalPolicies.PoliciesSet.Merge(m_ProcessingPolicies.ToPoliciesSet());
				}
				
				if (m_NetworkPolicies != null)
				{
					globalPolicies.PoliciesSet.Merge(m_NetworkPolicies.ToPoliciesSet());
				} 
				
				m_GlobalPolicies = new Dictionary<Guid, PoliciesSet>();
				m_GlobalPolicies[OrgUnit.CommonOrgUnit.Id] = globalPolicies.PoliciesSet;
				m_Dirty = true;
				
				m_InstrumentPolicies = null;
				m_SecurityPolicies = null;
				m_ReportingPolicies = null;
				m_ProcessingPolicies = null;
				m_NetworkPolicies = null;
			}
		}	

		/// <summary>
		/// Starts from an empty map and marks it dirty, so an empty binary file gets written on the
		/// next save.
		/// </summary>
		public void CreateNew()
		{
			lock (this)
			{
				m_GlobalPolicies = new Dictionary<Guid, PoliciesSet>();
				m_Dirty = true;
			}
		}

		/// <summary>
		/// Returns 1 after a successful write and 0 when nothing was dirty or the write failed.
		/// </summary>
		public int DoSaveDirtyData()
		{
			if (!m_Dirty)
			{
				return 0;
			}
			string filename = CmUserFileAccess.GlobalPoliciesNfpDataFilePathNameBinary;
			lock (this)
			{
				try
				{
					Log.Info("Write global policies to cache: " + filename);
					ProxyCacheGlobalPoliciesFileContent fileData = new ProxyCacheGlobalPoliciesFileContent()
					{
						GlobalPolicies = m_GlobalPolicies,
					};
					CmUserFileAccess.WriteObjectToBinaryFile(fileData, filename);
					// Cleared only after the write succeeds, so a failed write is tried again on
					// the next call.
					m_Dirty = false;
					
					string f = CmUserFileAccess.GlobalPoliciesNfpDataFilePathName;
					CmUserFileAccess.FileAccessLayer.DeleteFileInclusiveBakAndTmpIfExists(f);
					
					return 1;
				}
				catch (Exception e)
				{
					Log.Error("Error writing global policies to cache: " + filename, e);
				}
				return 0;
			}
		}

		/// <summary>
		/// Records what a set command changed. A client that supports the "OrgUnit Policies"
		/// feature sends one org unit's set, which replaces that entry, and null policies leave the
		/// cache untouched. Other clients send separate categories, which are merged into the
		/// common org unit's set.
		/// </summary>
		public void CacheData(SetGlobalPoliciesCommand command, SetGlobalPoliciesResult result)
		{
			lock (this)
			{
				if (command.ClientSupportsFeature("OrgUnit Policies"))
				{
					var policies = command.Policies;
					var orgUnitId = command.OrgUnitId;
					if (policies != null)
					{
						if (m_GlobalPolicies == null)
						{
							m_GlobalPolicies = new Dictionary<Guid, PoliciesSet>();
						}
						m_GlobalPolicies[orgUnitId] = policies.PoliciesSet;
						m_Dirty = true;
					}
				}
				else
				{
					// When the common org unit has no entry yet, a new empty GlobalPolicies is
					// stored there first, and the merges below go into its set.
					GlobalPolicies policies = TryGetGlobalPoliciesOfOrgUnit(OrgUnit.CommonOrgUnit.Id);
					if (policies == null)
					{
						policies = new GlobalPolicies();
						GlobalPoliciesOfCommonOrgUnit = policies;
					}
	
					if (command.InstrumentPolicies != null)
					{
						policies.PoliciesSet.Merge(command.InstrumentPolicies.ToPoliciesSet());
						m_Dirty = true;
					}
					if (command.SecurityPolicies != null)
					{
						policies.PoliciesSet.Merge(command.SecurityPolicies.ToPoliciesSet());
						m_Dirty = true;
					}
					if (command.ReportingPolicies != null)
					{
						policies.PoliciesSet.Merge(command.ReportingPolicies.ToPoliciesSet());
						m_Dirty = true;
					}
					if (command.ProcessingPolicies != null)
					{
						policies.PoliciesSet.Merge(command.ProcessingPolicies.ToPoliciesSet());
						m_Dirty = true;
					}
					if (command.NetworkPolicies != null)
					{
						policies.PoliciesSet.Merge(command.NetworkPolicies.ToPoliciesSet());
						m_Dirty = true;
					}
				}
			}
		}

		/// <summary>
		/// Records the answer to a get command. When the result carries a per-org-unit map, it is
		/// used for the requested ids. Otherwise the per-category fields of the result are merged
		/// into the common org unit's set.
		/// </summary>
		public void CacheData(GetGlobalPoliciesCommand command, GetGlobalPoliciesResult result)
		{
			lock (this)
			{
				if (result.GlobalPolicies != null)
				{
					if (m_GlobalPolicies == null)
					{
						m_GlobalPolicies = new Dictionary<Guid, PoliciesSet>();
					}
					// Every requested id is overwritten. For example, a request for A and B
					// answered with only A caches A's returned set and an empty PoliciesSet for B,
					// replacing whatever B had before.
					foreach (Guid orgUnitId in command.OrgUnitIds)
					{
						PoliciesSet policies;
						result.GlobalPolicies.TryGetValue(orgUnitId, out policies);
						if (policies == null)
						{
							policies = new PoliciesSet();
						}
						m_GlobalPolicies[orgUnitId] = policies;
					}
					m_Dirty = true;
				}
				else
				{
					GlobalPolicies policies = TryGetGlobalPoliciesOfOrgUnit(OrgUnit.CommonOrgUnit.Id);
					if (policies == null)
					{
						policies = new GlobalPolicies();
						GlobalPoliciesOfCommonOrgUnit = policies;
					}
	
					if (result.InstrumentPolicies != null)
					{
						policies.PoliciesSet.Merge(result.InstrumentPolicies.ToPoliciesSet());
						m_Dirty = true;
					}
					if (result.SecurityPolicies != null)
					{
						policies.PoliciesSet.Merge(result.SecurityPolicies.ToPoliciesSet());
						m_Dirty = true;
					}
					if (result.ReportingPolicies != null)
					{
						policies.PoliciesSet.Merge(result.ReportingPolicies.ToPoliciesSet());
						m_Dirty = true;
					}
					if (result.ProcessingPolicies != null)
					{
						policies.PoliciesSet.Merge(result.ProcessingPolicies.ToPoliciesSet());
						m_Dirty = true;
					}
					if (result.NetworkPolicies != null)
					{
						policies.PoliciesSet.Merge(result.NetworkPolicies.ToPoliciesSet());
						m_Dirty = true;
					}
				}
			}
		}
	}
}
