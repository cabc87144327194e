using Mivotor.Common.Serialization;
using ProtoBuf;

namespace Mivotor.Chromeleon.Data.Common
{
    /// <summary>
    /// Encapsulation of data that is currently not used data vault client
    /// </summary>
    [CmDataContract]
    [ProtoContract]
    public class SpectralLibraryTransferData : VersionTransferData
    {
    }
}
