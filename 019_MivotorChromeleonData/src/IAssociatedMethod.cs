/*
 * Ties a shortcut entry to a typed method item and its URL.
 */
namespace Mivotor.Chromeleon.Data
{
	public interface IAssociatedMethod<T> : IAssociatedShortcutItem where T : IDataItem
	{
		T Method { get; }
		System.Uri MethodUrl { get; }
	}

}
