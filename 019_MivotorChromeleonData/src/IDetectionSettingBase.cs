using Mivotor.Chromeleon.Common.DataTypes;

namespace Mivotor.Chromeleon.Data
{
    /// <summary>
    /// Common base interface for a single detection setting.
    /// </summary>
    /// <seealso cref="IDetectionSetting"/>
    public interface IDetectionSettingBase : ISimpleItem
    {
        /// <summary>
        /// Gets the channel name.
        /// </summary>
        IStringValue Channel { get; }

        /// <summary>
        /// Gets the value.
        /// </summary>
        INumericValue ParameterValue { get; }

        /// <summary>
        /// Gets the retention time.
        /// </summary>
        INumericValue RetentionTime { get; }

        /// <summary>
        /// Gets the sample type.
        /// </summary>
        INumericValue SampleType { get; }

        /// <summary>
        /// Determines if the settings in the context of the detection setting list are valid
        /// <param name="list">Detection setting list <paramref name="list"/>.</param>
        /// </summary>
        /// <returns><c>true</c>, if the settings are valid.
        /// Otherwise <c>false</c> if there is a duplicate setting for a split channel.</returns>
        bool IsValid(IDetectionSettingListBase list);
    }
}
