using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;

namespace Mivotor.Chromeleon.Data
{
    /// <summary>
    /// Constains a list of <see cref="IDetectionSetting"/> items.
    /// </summary>
    /// <seealso cref="IDetectionSetting"/>
    [SuppressMessage("Microsoft.Naming", "CA1710:IdentifiersShouldHaveCorrectSuffix",
        Justification = "Naming is correct as the type implements IList")]
    public interface IDetectionSettingList : ISimpleItemList<IDetectionSetting>, IDetectionSettingListBase
    {
        /// <summary>
        /// Reduces the list of all available detector settings to the list of all applicable detector settings
        /// in the context of analysing an injection of <see cref="SampleType"/> the given channel
        /// <paramref name="channelName"/>.
        /// </summary>
        /// <param name="sampleType">The sample type.</param>
        /// <param name="channelName">The channel name.</param>
        IList<IDetectionSetting> ReduceList(SampleType sampleType, string channelName);

        /// <summary>
        /// Filters the list of all available <see cref="IDetectionSetting"/> to the list of all applicable
        /// <see cref="IDetectionSetting"/> in the context of analysing an injection of <see cref="SampleType"/>
        /// in the given channel <paramref name="channelName"/>.
        /// </summary>
        /// <param name="sampleType">The sample type.</param>
        /// <param name="channelName">The channel name.</param>
        IEnumerable<IDetectionSetting> Filter(SampleType sampleType, string channelName);

        /// <summary>
        /// Creates a new default instance of an <see cref="IDetectionSetting"/>
        /// </summary>
        /// <returns>The new detection setting.</returns>
        IDetectionSetting CreateNew();
    }

    /// <summary>
    /// Constains a list of <see cref="IDetectionSetting"/> items.
    /// </summary>
    /// <seealso cref="IDetectionSetting"/>
    public interface IDetectionSettingListBase : ITypedList
    {
        /// <summary>
        /// Gets the <see cref="IFieldCollection"/> (shared) associated with the detection setting list.
        /// </summary>
        [Browsable(false)]
        IFieldCollection FieldCollection { get; }

        /// <summary>
        /// Gets the parent <see cref="IDataItem"/> of the processing method.
        /// </summary>
        [Browsable(false)]
        IProcessingMethod Parent { get; }
    }
}
