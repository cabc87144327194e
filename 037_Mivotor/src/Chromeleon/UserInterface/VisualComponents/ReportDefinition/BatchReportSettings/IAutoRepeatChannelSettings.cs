using System.Collections.Generic;
using System.ComponentModel;
using Mivotor.Chromeleon.Data;
using Mivotor.Common.Serialization.Cm6Legacy;

namespace Mivotor.Chromeleon.UserInterface.VisualComponents.ReportDefinition.BatchReportSettings
{
    /// <summary>
    /// Interface for autorepeat channel settings
    /// </summary> 
    public interface IAutoRepeatChannelSettings
        : ICM6Deserializable
        , INotifyPropertyChanged
    {
        /// <summary>
        /// Gets or sets a value indicating whether this settings have been modified
        /// </summary>
        /// <value>true, if settings are modified, otherwise, false</value>
        bool IsModified { get; set; }

        /// <summary>
        /// Type of repeating the channels.
        /// </summary>
        ChannelRepeatType RepeatType { get; set; }

        /// <summary>
        /// List of channel names which shall be repeated. Only valid, if RepeatSelectedChannels is set.
        /// </summary>
        IEnumerable<string> SelectedChannelNames { get; set; }

        /// <summary>
        /// List of detectors which shall be repeated. Only valid, if detector of that channel is in the list
        /// and RepeatSelectedDetectors is set.
        /// </summary>
        IEnumerable<string> SelectedDetectors { get; set; }

        /// <summary>
        /// Gets the available detectors
        /// </summary>
        /// <value>A list of detector names.</value>
        IList<string> GetAvailableDetectors();

        /// <summary>
        /// The channels available in the current injection
        /// </summary>
        /// <returns>All channels (order corresponds to channel sequence)</returns>
        IList<IChannel> GetAvailableChannels();

        /// <summary>
        /// Returns the list of channels which shall be used for current injection
        /// </summary>
        /// <returns>List of channels which shall be taken into account</returns>
        /// <remarks>The files of the returned channels are opened</remarks>
        IList<IChannel> GetFilteredChannels();

        /// <summary>
        /// Filters the injection channels according to the settings.
        /// For the mean-channels all individual channels are returned
        /// </summary>
        /// <param name="injection">Injection for which the filtered channels are calculated</param>
        /// <returns>List of channels which shall be taken into account</returns>
        /// <remarks>The files of the returned channels are opened</remarks>
        IList<IChannel> GetFilteredChannels(IInjection injection);


    }
}
