using System.ComponentModel;
using Mivotor.Common.Utilities;

namespace Mivotor.Chromeleon.Data
{
  /// <summary>
  /// Specifies the channel selection mode
  /// </summary>
  [TypeConverter(typeof(EnumDescriptionConverter))]
  public enum ChannelSpecificationMode
  {
    /// <summary>
    /// Channels are selected with the default relationship defined
    /// in the script.
    /// </summary>
    [ResourceDescription("DefaultChannel", typeof(global::Mivotor.Chromeleon.Data.Interfaces.Resources.Enums))]
    DefaultChannel = 0,
    /// <summary>
    /// Channels are be selected by choosing the channel by its name
    /// display in the method.
    /// </summary>
    [ResourceDescription("ByName", typeof(global::Mivotor.Chromeleon.Data.Interfaces.Resources.Enums))]
    ByName = 1,
    /// <summary>
    /// Internal 
    /// </summary>
    UnknownEnumValue = 2,

    // Names the processing method objects use; where an existing value means the same, the name stands for it.
    Predefined = DefaultChannel,
    Channel = ByName,
    Off = 3,
    AllChannels = 4,
    Custom = 5
  }
}
