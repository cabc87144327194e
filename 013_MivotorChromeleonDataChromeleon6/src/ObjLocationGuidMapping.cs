/*
 * Keeps a two-way map between CM6 object location descriptions and GUIDs, so items can be
 * addressed by id and their SDK location rebuilt later. RegisterObjLocation keeps both
 * dictionaries in step. GetOrCreateGuid hands out a new random GUID the first time a location is
 * seen and the same one afterwards.
 */
namespace Mivotor.Chromeleon.Data.Chromeleon6DataAccess
{
	using System;
	using System.Collections.Generic;
	using System.Globalization;

	using CM6SDKLib;

	using Properties;

	internal class ObjLocationGuidMapping
	{
		private Guid CreateGuid(IObjLocation objLocation)
		{
			var guid = Guid.NewGuid();
			RegisterObjLocation(guid, objLocation);
			return guid;
		}

		internal Guid GetOrCreateGuid(IObjLocation objLocation)
		{
			Guid guid;
			if (!m_ObjLocationToGuid.TryGetValue(objLocation, out guid))
			{
				guid = CreateGuid(objLocation);
			}
			return guid;
		}

		internal Guid GetGuid(IObjLocation objLocation)
		{
			// The indexer throws KeyNotFoundException for an unknown location; TryGetGuid and
			// Contains give the non-throwing checks.
			return m_ObjLocationToGuid[objLocation];
		}

		internal bool TryGetGuid(IObjLocation objLocation, out Guid guid)
		{
			return m_ObjLocationToGuid.TryGetValue(objLocation, out guid);
		}

		internal bool Contains(IObjLocation objLocation)
		{
			return m_ObjLocationToGuid.ContainsKey(objLocation);
		}

		internal bool Contains(Guid guid)
		{
			return m_GuidToObjLocation.ContainsKey(guid);
		}

		/// <summary>
		/// Only a GUID that is already used is rejected. A location already held under another GUID
		/// is re-pointed to the new one, while the old GUID's reverse entry remains.
		/// </summary>
		internal void RegisterObjLocation(Guid guid, IObjLocation objLocation)
		{
			if (Contains(guid))
			{
				string message = string.Format(CultureInfo.CurrentCulture,
					Resources.ErrorGuidAlreadyUsedForCM6ObjLocation,
					guid);
				throw new ArgumentException(message);
			}
			m_ObjLocationToGuid[objLocation] = guid;
			m_GuidToObjLocation[guid] = objLocation;
		}

		internal IObjLocation GetObjLocation(Guid guid)
		{
			return m_GuidToObjLocation[guid];
		}

		/// <summary>
		/// Builds a new SDK location from the stored description on each call; an unknown GUID
		/// throws KeyNotFoundException.
		/// </summary>
		internal CmObjLocation GetDirectlyReferencedCmObjLocation(Guid guid)
		{
			var objLocation = GetObjLocation(guid);
			return objLocation.CreateCmObjLocation();
		}

		internal bool TryGetObjLocation(Guid guid, out IObjLocation objLocation)
		{
			return m_GuidToObjLocation.TryGetValue(guid, out objLocation);
		}

		private Dictionary<IObjLocation, Guid> m_ObjLocationToGuid = new Dictionary<IObjLocation, Guid>();
		private Dictionary<Guid, IObjLocation> m_GuidToObjLocation = new Dictionary<Guid, IObjLocation>();
	}
}
