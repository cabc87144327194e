using System;
using System.Collections.Generic;
using System.Linq;
using Mivotor.Chromeleon.Common.DataTypes;

namespace Mivotor.Chromeleon.Data
{
	// The interface IConcentrationLevelCollection stands in 019 (below the component list that names it),
	// with the members declared here.

	/// <summary>
	/// Extension methods for ConcentrationLevelCollection
	/// </summary>
	public static class ConcentrationLevelCollection_Extension
	{
		/// <summary>
		/// Creates a unique concentration level name
		/// </summary>
		/// <param name="concLevelCollection">collection of ConcentrationLevels to be searched</param>
		/// <returns>integer string defining the name</returns>
		/// <remarks>implemented as an extension method instead of private intereface method </remarks>
		public static string CreateConcentrationLevelName(this IConcentrationLevelCollection concLevelCollection)
		{
			// An existing name counts only when it parses as a double equal to the candidate, so
			// "1.0" also blocks "1".
			int newName = 1;

			IEnumerator<IField> fieldEnumerator = concLevelCollection.GetEnumerator();
			while (fieldEnumerator.MoveNext())
			{
				double value;
				if (double.TryParse(fieldEnumerator.Current.ShortName, out value) && value == newName)
				{
					// if the name exists, increment and start over
					// until we find one not used.
					newName += 1;
					// The scan restarts from the start after each hit, so names can appear in any
					// order; with n numeric names this costs up to about n² steps.
					fieldEnumerator = concLevelCollection.GetEnumerator();
				}
			}
			return newName.ToString();
		}

		/// <summary>
		/// Renames the level and updates all injections that have a conc level assigned to them.
		/// </summary>
		/// <param name="level">The level.</param>
		/// <param name="name">The Name.</param>
		/// <param name="newName">The new Name.</param>
		/// <exception cref="System.ArgumentNullException">if any of the paratemers are null</exception>
		/// <exception cref="System.ArgumentException">if the concentrationLevels is not a ConcentrationLevelCollection</exception>
		public static void Rename(this IConcentrationLevelCollection concentrationLevels,
			IEnumerable<IInjection> injections, ConcentrationLevel level, string name, string newName)
		{
			if (concentrationLevels == null)
			{
				throw new ArgumentNullException(nameof(concentrationLevels));
			}
			if (level == null)
			{
				throw new ArgumentNullException(nameof(level));
			}
			if (string.IsNullOrEmpty(newName))
			{
				throw new ArgumentNullException(nameof(newName));
			}
			ConcentrationLevelCollection _levels = concentrationLevels as ConcentrationLevelCollection;
			if (_levels == null)
			{
				throw new ArgumentException("concentrationLevels type " + concentrationLevels.GetType().FullName + " is not " + typeof(ConcentrationLevelCollection).FullName);
			}

			// store the parent list that these injections will be defined under. 
			// Although more than one processing method might have these injections as injections,
			// we will just need to search this memory object.	
			IComponentList componentList = _levels.ParentList;
			// Only injections whose processing method is this list's parent are renamed; a null
			// parent list matches only injections with no processing method.
			IProcessingMethod procMethod = componentList?.Parent;

			// if name is null or empty, then, there is no need to rename injections.
			IEnumerable<IInjection> _injections = null;
			if (injections != null && !string.IsNullOrEmpty(name))
			{
				// Where is deferred, so this filter runs during the loop below. It still matches
				// on the old name because the injections' values are changed only in that loop.
				_injections = injections.Where(injection =>
					ConcentrationLevel.NamesAreEqual(injection.ConcentrationLevel.Value, name)
						&& injection.ProcessingMethod == procMethod);
			}

			// Rename the concentration level using the common rename method.
			var result = concentrationLevels.Rename(level, newName, newName);
			if (!result.Success)
			{
				throw new Mivotor.Chromeleon.Common.DataTypes.ParseException(result);
			}

			// if an injection reference was stored.
			// 1) rename the level assigned to that Injection
			if (_injections != null)
			{
				foreach (IInjection injection in _injections)
				{
					injection.ConcentrationLevel.Value = newName;
				}
			}
		}
	}
}
