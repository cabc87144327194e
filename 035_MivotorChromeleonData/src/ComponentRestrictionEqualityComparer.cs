/*
 * Compares component restrictions by component Id and the all-components flag, so separately built
 * restrictions for the same component act as one dictionary key.
 */
using System.Collections.Generic;
using System.Security;

namespace Mivotor.Chromeleon.Data
{
	/// <summary>
	/// Determines restriction equalities for the RestrictionDictionary
	/// </summary>
	internal class ComponentRestrictionEqualityComparer : IEqualityComparer<IComponentRestriction>
	{
		public bool Equals(IComponentRestriction x, IComponentRestriction y)
		{
			if (x.Component != null && y.Component != null)
			{
				if (x.Component.Id != y.Component.Id)
					return false;
			}
			else if (x.Component != null || y.Component != null)
				return false;

			if (x.AllComponents != y.AllComponents)
				return false;

			return true;
		}

		public int GetHashCode(IComponentRestriction obj)
		{
			// The hash uses the same two inputs that Equals checks, so equal restrictions hash
			// alike.
			int hashCode = obj.AllComponents.GetHashCode();
			if (obj.Component != null)
				hashCode ^= obj.Component.Id.GetHashCode();
			return hashCode;
		}

	}
}
