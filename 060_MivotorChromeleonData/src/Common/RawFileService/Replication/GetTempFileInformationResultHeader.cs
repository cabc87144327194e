/*
 * Empty DataContract subclass of ResultHeaderBase; it declares no members beyond the base class.
 */
namespace Mivotor.Chromeleon.Data.Common.RawFileService.Replication
{
    using System.Runtime.Serialization;


    [DataContract(Namespace = "http://www.vendor.example/namespaces/chromeleon")]
    public class GetTempFileInformationResultHeader : ResultHeaderBase
    {
    }
}
