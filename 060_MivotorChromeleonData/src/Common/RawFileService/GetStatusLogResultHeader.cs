using System.Runtime.Serialization;

namespace Mivotor.Chromeleon.Data.Common.RawFileService
{
    /// <summary>
    /// Contains the result type of the status log result header.
    /// </summary>
    [DataContract(Namespace = "http://www.mivotor.com/namespaces/chromeleon")]
    public class GetStatusLogResultHeader : ResultHeaderBase
    {
        
    }
}
