using System;
using System.ComponentModel;
using Mivotor.Chromeleon.Common.DataTypes;

namespace Mivotor.Chromeleon.Data
{
    /// <summary>
    /// Represents a single <see cref="DetectionParameterName"/> setting.
    /// </summary>
    public interface IDetectionSetting : IDetectionSettingBase
    {
        /// <summary>
        /// Gets and sets the parameter name of the setting.
        /// </summary>
        /// <exception cref="ArgumentOutOfRangeException">
        /// Ambigous combination of channel name and parameter name. Changing to a new parameter name? Better make sure you to setup the right channel name.
        /// </exception>
        /// <exception cref="ArgumentException">Same setting already exists somewhere in this detection setting list</exception>
        /// <seealso cref="DetectionParameterName"/>
        [Bindable(true)]
        DetectionParameterName ParameterName { get; set; }

        /// <summary>
        /// Gets the parent of the setting.
        /// </summary>
        [Browsable(false)]
        IDetectionSettingList Parent { get; }
    }
}
