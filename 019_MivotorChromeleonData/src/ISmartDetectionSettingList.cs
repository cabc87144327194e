using Mivotor.Chromeleon.Common.DataTypes;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;

namespace Mivotor.Chromeleon.Data
{

	/// <summary>
	/// The smart detection method list.
	/// </summary>
	[SuppressMessage("Microsoft.Naming", "CA1710:IdentifiersShouldHaveCorrectSuffix", Justification = "Naming is correct as the type implements IList")]
	public interface ISmartDetectionSettingList : IDetectionSettingListBase, ISimpleItemList<ISmartDetectionSetting>
	{

		/// <summary>
		/// Reduces the list of smart detection settings to be set.
		/// </summary>
		/// <param name="sampleType">Type of the sample.</param>
		/// <param name="channelName">Name of the channel.</param>
		/// <returns>List of ISmartDetectionSetting</returns>
		IList<ISmartDetectionSetting> ReduceList(SampleType sampleType, string channelName);

		/// <summary>
		/// Filters the specified smart detection settings depending on the sample type and channel type.
		/// </summary>
		/// <param name="sampleType">Type of the sample.</param>
		/// <param name="channelName">Name of the channel.</param>
		/// <returns>List of ISmartDetectionSetting</returns>
		IEnumerable<ISmartDetectionSetting> Filter(SampleType sampleType, string channelName);

		/// <summary>
		/// Creates a new SmartDetectionSetting.
		/// </summary>
		/// <returns></returns>
		ISmartDetectionSetting CreateNew();
	}
}
