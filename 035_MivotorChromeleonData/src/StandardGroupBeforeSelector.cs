using System;
using System.Collections.Generic;
using System.Security;

using Mivotor.Chromeleon.Common.DataTypes;

namespace Mivotor.Chromeleon.Data
{
	/// <summary>
	/// Selector for all standards preceding an unknown, all of which must have the same
	/// processing method assigned.
	/// </summary>
	/// <remarks>
	/// <para>
	/// The selected standards
	/// are those of type Standard that occur in the containing sequence before the
	/// unknown (and not before standard injections located before unknown injections)
	/// and have the same processing method assigned.
	/// </para>
	/// </remarks>
	public class StandardGroupBeforeSelector : IInjectionSelector
	{
		/// <summary>
		/// See IInjectionSelector.
		/// </summary>
		public IList<IInjection> SelectInjections(IInjection unknownInjection)
		{
			if (unknownInjection == null)
				throw new ArgumentNullException("unknownInjection");

			string name = unknownInjection.GetProcessingMethodNameOrNull();
			if (name != null)
			{
				ISequence sequence = unknownInjection.GetEffectiveParent() as ISequence;
				if (sequence != null)
				{
					// Starts at the unknown, or at the end of the injection's own standard group
					// when it is a standard.
					int firstIndex = InjectionSelectorUtilities.IndexOfUnknownOrStandardGroupEnd(sequence, unknownInjection);
					// Searching backward gives the start of the nearest preceding standard group,
					// so earlier groups separated by unknowns are excluded.
					int lastIndex = InjectionSelectorUtilities.FindOppositeEndOfGroupStandard(sequence, firstIndex, -1);
					// Arguments are passed low index first even though the variable names are
					// reversed.
					return InjectionSelectorUtilities.SelectAllStandardsIn(sequence, lastIndex, firstIndex, name);
				}
			}
			return new List<IInjection>();
		}
	}
}
