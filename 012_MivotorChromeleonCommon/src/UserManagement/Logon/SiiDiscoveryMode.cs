using ProtoBuf;
using Mivotor.Common.Serialization;

namespace Mivotor.Chromeleon.Common.UserManagement.Logon
{
    /// <summary>
    /// The different modes to contact the SII to discover the SII service
    /// </summary>
    [ProtoContract()]
    [CmDataContract]
    public enum SiiDiscoveryMode
    {
        /// <summary>
        /// Use the default DiscoveryService
        /// </summary>
        [ProtoEnum(Name = "UseDiscoveryService", Value = 0)]
        UseDiscoveryService,

        /// <summary>
        /// Use the independent Sii Discovery mechanism (an deprecated SDK v2.0 Api)
        /// </summary>
        [ProtoEnum(Name = "UseSiiDiscovery", Value = 1)]
        UseSiiDiscovery,
    }
}
