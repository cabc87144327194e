using CM6SDKLib;

namespace Mivotor.Chromeleon.Data.Chromeleon6DataAccess
{
	/// <summary>
	/// Two locations are equal only when both the moniker and the index match, and the operators
	/// below use the same rule.
	/// </summary>
	internal struct ChildIndexObjLocation : IObjLocation
	{
		public string Moniker { get; private set; }
		public int Index { get; private set; }

		/// <summary>
		/// Only the moniker is copied from the given location; the location object itself is not
		/// kept.
		/// </summary>
		public ChildIndexObjLocation(CmObjLocation cmObjLocation, int index)
			: this()
		{
			Moniker = cmObjLocation.Moniker;
			Index = index;
		}

		public ChildIndexObjLocation(string moniker, int index)
			: this()
		{
			Moniker = moniker;
			Index = index;
		}

		/// <summary>
		/// The location is rebuilt from the moniker alone, so the index is not part of the result.
		/// </summary>
		public CmObjLocation CreateCmObjLocation()
		{
			return SharedCmInt.Instance.CreateObjLocationFromMoniker(Moniker);
		}

		public override int GetHashCode()
		{
			// XOR of both field hashes keeps equal values hashing alike, since Equals compares the
			// same two fields.
			return Moniker.GetHashCode() ^ Index.GetHashCode();
		}

		public override bool Equals(object obj)
		{
			bool result = false;
			if (obj is ChildIndexObjLocation)
			{
				ChildIndexObjLocation loc = (ChildIndexObjLocation)obj;
				// String.Equals here compares the monikers ordinally, so case differences make
				// locations unequal.
				result = loc.Index == Index && Moniker.Equals(loc.Moniker);
			}
			return result;
		}

		public static bool operator == (ChildIndexObjLocation a, ChildIndexObjLocation b)
		{
			return a.Equals(b);
		}

		public static bool operator != (ChildIndexObjLocation a, ChildIndexObjLocation b)
		{
			return !a.Equals(b);
		}
	}
}
