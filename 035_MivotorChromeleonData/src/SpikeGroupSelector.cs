namespace Mivotor.Chromeleon.Data
{
	using System;
	using System.Collections.Generic;
	using System.Diagnostics.CodeAnalysis;
	using System.Security;



	using Mivotor.Chromeleon.Common.DataTypes;

	/// <summary>
	/// Selector for spiked and unspiked injections with the same spike group as the given injection.
	/// </summary>
	/// <remarks>
	/// <para>
	/// The selected injections are those of type Unspiked or Spiked
	/// located in the same sequence as this injection and having the same spike group.</para>
	/// <para>
	/// <b>Undocumented</b>.
	/// </para>
	/// </remarks>
	public class SpikeGroupSelector : IInjectionSelector
	{
		/// <summary>
		/// See IInjectionSelector.
		/// </summary>
		[SuppressMessage("Microsoft.Naming", "CA1725:ParameterNamesShouldMatchBaseDeclaration", MessageId = "1#")]
		public IList<IInjection> SelectInjections(IInjection unspikedInjection)
		{
			if (unspikedInjection == null)
				throw new ArgumentNullException("unknownInjection");
				
			var injections = new List<IInjection>();
						
			// The spike group is compared with Equals against each injection's SpikeGroup.Value,
			// which holds the selected injection to the same form.
			String spikegroup = unspikedInjection.SpikeGroup;
			Object obj = unspikedInjection.GetEffectiveParent();
			if (obj is ISequence)
			{
				ISequence seq = (ISequence)obj;

				// The given injection itself is included when it is of type Spiked or Unspiked.
				foreach (IInjection inj in seq.Injections)
				{
                    if (InjectionType.Unspiked == inj.Type.Value || InjectionType.Spiked == inj.Type.Value)
                    {
                        if (inj.SpikeGroup.Value.Equals(spikegroup))
                            injections.Add(inj);
                    }
				}
			}
			return injections;
		}
     }
}
