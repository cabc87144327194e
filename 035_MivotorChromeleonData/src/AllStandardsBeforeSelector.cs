namespace Mivotor.Chromeleon.Data
{
	using System;
	using System.Collections.Generic;
	using System.Security;


	using Mivotor.Chromeleon.Common.DataTypes;


	/// <summary>
	/// Selector for all standards preceding an unknown, all of which must have the same
	/// processing method assigned.
	/// </summary>
	/// <remarks>
	/// <para>
	/// The selected standards
	/// are those of type Standard that occur in the containing sequence before the
	/// unknown and have the same processing method assigned.
	/// </para>
	/// </remarks>
	public class AllStandardsBeforeSelector : IInjectionSelector
	{
		/// <summary>
		/// See IInjectionSelector.
		/// </summary>
		public IList<IInjection> SelectInjections(IInjection unknownInjection)
		{
			if (unknownInjection == null)
				throw new ArgumentNullException("unknownInjection");

			// Without a usable processing method name nothing can match, so an empty list is
			// returned.
			string name = unknownInjection.GetProcessingMethodNameOrNull();
			if (name != null)
			{
				ISequence sequence = unknownInjection.GetEffectiveParent() as ISequence;
				if (sequence != null)
				{
					// For a standard the limit is the end of its own standard group, so standards
					// just after it are included.
					int limit = InjectionSelectorUtilities.IndexOfUnknownOrStandardGroupEnd(sequence, unknownInjection);
					// Scans from the first injection through the limit, inclusive.
					return InjectionSelectorUtilities.SelectAllStandardsIn(sequence, 0, limit, name);
				}
			}
			return new List<IInjection>();
		}
	}
}
