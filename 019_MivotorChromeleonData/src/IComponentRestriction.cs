/*
 * Selects either all components or one specific component.
 */
namespace Mivotor.Chromeleon.Data
{
	public interface IComponentRestriction
	{
		bool AllComponents { get; }
		IComponent Component { get; }
	}
}
