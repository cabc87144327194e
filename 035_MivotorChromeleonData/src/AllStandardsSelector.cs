using System;
using System.Collections.Generic;
using System.Security;

using Mivotor.Chromeleon.Common.DataTypes;

namespace Mivotor.Chromeleon.Data
{
	/// <summary>
	/// Selector for all standards in the sequence.
	/// </summary>
	/// <remarks>
	/// <para>
	/// The selected standards
	/// are those of type Standard in the sequence containing the unknown if they
	/// have the same processing method assigned.
	/// </para>
	/// </remarks>
	public class AllStandardsSelector : IInjectionSelector
	{
		/// <summary>
		/// See IInjectionSelector.
		/// </summary>
		public IList<IInjection> SelectInjections(IInjection unknownInjection)
		{
			// An unknown without a processing method name selects nothing.
			if (unknownInjection == null)
				throw new ArgumentNullException("unknownInjection");

			string name = unknownInjection.GetProcessingMethodNameOrNull();
			if (name != null)
			{
				ISequence sequence = unknownInjection.GetEffectiveParent() as ISequence;
				if (sequence != null)
				{
					// Count - 1 is the inclusive last index; an empty sequence gives -1 and the
					// scan does not run.
					return InjectionSelectorUtilities.SelectAllStandardsIn(sequence, 0, sequence.Injections.Count - 1, name);
				}
			}
			return new List<IInjection>();
		}
	}
}
