using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;

namespace Mivotor.Chromeleon.Data
{
	/// <summary>
	/// Base interface for items that are lightweight and have a unique ID
	/// across all derived classes of this interface.
	/// </summary>
	public interface ISimpleItem : INotifyPropertyChanged
	{
		/// <summary>
		/// Gets the ID. Attention: The ID is unique across all simple items - in contrast
		/// to Chromeleon V6, IDs are not unique within the item but within the whole project.
		/// </summary>
		System.Guid Id
		{
			// A Guid, so it stays unique project-wide rather than per item.
			get;
		}

		int RelativeId
		{
			// Integer id relative to the item, unlike the project-wide Id.
			get;
		}

		System.Guid CopiedId
		{
			// Id of the item this one was copied from.
			get;
		}
	}
}
