using System;
using System.Collections.Generic;
using System.Security;


using Mivotor.Chromeleon.Common.DataTypes;

namespace Mivotor.Chromeleon.Data
{
	/// <summary>
	/// Selector for all standards preceding and following an unknown,
	/// all of which must have the same processing method assigned.
	/// </summary>
	/// <remarks>
	/// <para>
    /// The name is a misnomer as neither before nor after can be chosen.
    /// </para>
    /// <para>
	/// The selected standards
	/// are those of type Standard that occur in the containing sequence before and
	/// after the unknown and have the same processing method assigned.
	/// If the injection itself is a standard, the selection is extended to the
	/// group of standards preceding its own group of standards.
    /// </para>
    /// </remarks>
	public class BracketingStandardsSelector : IInjectionSelector
	{
		#region IInjectionSelector Members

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
					// The position comes from the containing list, while the group search runs on
					// the effective parent sequence.
					int index = unknownInjection.ContainingList.IndexOf(unknownInjection);
					// Scans back to the first index past the nearest standard group, clamped to
					// zero when none is found.
					int first = InjectionSelectorUtilities.FindOppositeEndOfGroupStandard(sequence, index, -1);
					// Scans forward the same way, clamped to the last index.
					int last = InjectionSelectorUtilities.FindOppositeEndOfGroupStandard(sequence, index, 1);
					// When the injection is itself a standard, the search steps back one more
					// group so the preceding standards are included.
					if (InjectionType.Standard == unknownInjection.Type.Value && first >= 0)
						first = InjectionSelectorUtilities.FindOppositeEndOfGroupStandard(sequence, first - 1, -1);
					
					// Only standards with a matching method name inside first..last are returned,
					// so non-standards in the range do no harm.
					return InjectionSelectorUtilities.SelectAllStandardsIn(sequence, first, last, name);
				}
			}
			return new List<IInjection>();
		}
		#endregion
	}
}
