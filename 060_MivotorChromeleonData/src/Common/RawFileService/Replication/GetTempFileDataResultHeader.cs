/*
 * Empty DataContract subclass of ResultHeaderBase that adds no members of its own.
 */
namespace Mivotor.Chromeleon.Data.Common.RawFileService.Replication
{
    using System.Runtime.Serialization;


    [DataContract(Namespace = "http://www.vendor.example/namespaces/chromeleon")]
    public class GetTempFileDataResultHeader : ResultHeaderBase
    {
    }
}
