using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;

namespace Mivotor.Chromeleon.Data
{
	/// <summary>
	/// Interface to a list of unidentified peak groups defined in a processing method.
	/// </summary>
	[SuppressMessage("Microsoft.Naming", "CA1710:IdentifiersShouldHaveCorrectSuffix", Justification = "Naming is correct as the type implements IList")]
	public interface IUnidentifiedPeakGroupList : IPeakIdentificationList, ILinkedItemList<IUnidentifiedPeakGroup>, IEnumerable<IUnidentifiedPeakGroup>
	{
		/// <summary>
		/// Gets the peak list.
		/// </summary>
		/// <value>The peak list.</value>
		[Browsable(false)]
		IComponentList ComponentList { get; }

		/// <summary>
		/// Gets the name of all unidentified peak groups of the specified channel.
		/// </summary>
		/// <param name="name">Name of the channel.</param>
		/// <returns></returns>
		IList<IUnidentifiedPeakGroup> GetUnidentifiedPeakGroupsOfChannel(string name);

		/// <summary>
		/// Creates a new unidentified peak group item on the given channel name.
		/// </summary>
		/// <param name="name">Name of the channel.</param>
		/// <returns>peak group</returns>
		IUnidentifiedPeakGroup CreateUnidentifiedPeakGroup(string name);
	}
}
