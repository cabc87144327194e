/*
 * A peak identification list typed for components, with a parent processing method and
 * concentration levels. Its indexer is redeclared with new to return IComponent.
 * TryDeletingComponent explains its outcome through infoMessage, and components can be created by
 * name, added in bulk or selected by channel.
 */
using System.Diagnostics.CodeAnalysis;
using System.Collections.Generic;
using Mivotor.Chromeleon.Common.DataTypes;
namespace Mivotor.Chromeleon.Data
{
	[SuppressMessage("Microsoft.Naming", "CA1710:IdentifiersShouldHaveCorrectSuffix", Justification = "Naming is correct as the type implements IList")]
	public interface IComponentList : IPeakIdentificationList, IEnumerable<IComponent>
	{
		IConcentrationLevelCollection ConcentrationLevelCollection { get; }
		/// <summary>
		/// The component at the index.
		/// </summary>
		new IComponent this[int index] { get; }
		bool TryDeletingComponent(IComponent component, out string infoMessage);
		IList<IComponent> GetComponentsOfChannel(string channel);
		IComponent CreateComponent(string name);
		void Add(IEnumerable<IComponent> components);

		IProcessingMethod Parent { get; }
	}
}
