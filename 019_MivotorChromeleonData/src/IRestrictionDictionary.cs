using System.Diagnostics.CodeAnalysis;

namespace Mivotor.Chromeleon.Data
{
	/// <summary>
	/// A dictionary routing from IComponentRestrictions to IChannelRestrictions.
	/// </summary>
	/// <remarks>
	/// This interface is used to modify restrictions which apply to processing methods,
	/// system suitability and calibrations.
	/// </remarks>
	public interface IRestrictionDictionary : INotifyingDictionary<IComponentRestriction, IChannelRestriction>
	{
		/// <summary>
		/// Looks up by component rather than by the restriction key used by the dictionary itself.
		/// </summary>
		bool ContainsComponent(IComponent component);
		bool Remove(IComponent component);

		/// <summary>
		/// Gets the channel restriction for the given component; read-only, so changes go through
		/// the dictionary entries.
		/// </summary>
		IChannelRestriction this[IComponent component]
		{
			get;
		}
	}
}
