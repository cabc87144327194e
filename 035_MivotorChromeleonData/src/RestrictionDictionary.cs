using System;
using System.Collections.Generic;

namespace Mivotor.Chromeleon.Data
{
	/// <summary>
	/// Restriction dictionary that adds specific helper methods.
	/// </summary>
	public class RestrictionDictionary : NotifyingDictionary<IComponentRestriction, IChannelRestriction>, IRestrictionDictionary
	{
		/// <summary>
		/// Access the List of disabled channels by componenet.
		/// </summary>
		/// <param name="component">The component to access</param>
		/// <returns>A list of restricted channels</returns>
		public IChannelRestriction this[IComponent component]
		{
			// Matches by component id with a linear scan; entries without a component, such as
			// all-component keys, are skipped.
			get
			{
				foreach (KeyValuePair<IComponentRestriction, IChannelRestriction> entry in this)
				{
					if (entry.Key.Component != null && entry.Key.Component.Id == component.Id)
						return entry.Value;
				}

				// Behaves like a dictionary indexer when the component has no entry.
				throw new KeyNotFoundException();
			}
		}

		/// <summary>
		/// Determine if this restriction dictionary contains the specified component.
		/// </summary>
		/// <param name="component">The component to check</param>
		/// <returns>True if the specifid component is contained in this restriction dictionary</returns>
		public bool ContainsComponent(IComponent component)
		{
			foreach (KeyValuePair<IComponentRestriction, IChannelRestriction> entry in this)
			{
				if (entry.Key.Component != null && entry.Key.Component.Id == component.Id)
					return true;
			}

			return false;
		}

		/// <summary>
		/// Remove the restriction entry for the specified component.
		/// </summary>
		/// <param name="component">The component</param>
		/// <returns>True if the restriction entry is successfully removed, false if the component does not exist</returns>
		public bool Remove(IComponent component)
		{
			if (component == null)
				throw new ArgumentNullException("component");

			IComponentRestriction foundKey = null;
			// The key is found first and removed after the loop, since removing while enumerating
			// would fail.
			foreach (KeyValuePair<IComponentRestriction, IChannelRestriction> entry in this)
			{
				if (entry.Key.Component != null && entry.Key.Component.Id == component.Id)
				{
					foundKey = entry.Key;
					break;
				}
			}
			if (foundKey == null)
				return false;
			return base.Remove(foundKey);

		}
	}
}
