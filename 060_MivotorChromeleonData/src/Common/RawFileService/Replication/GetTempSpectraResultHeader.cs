namespace Mivotor.Chromeleon.Data.Common.RawFileService.Replication
{
    using System.Runtime.Serialization;


    /// <summary>
    /// Empty DataContract subclass of ResultHeaderBase that adds no members of its own.
    /// </summary>
    [DataContract(Namespace = "http://www.vendor.example/namespaces/chromeleon")]
    public class GetTempSpectraResultHeader : ResultHeaderBase
    {
    }
}
