using System.Runtime.Serialization;

namespace Mivotor.Chromeleon.Data.Common.RawFileService
{
    /// <summary>
    /// Result header used to transfer the nearest scan response in the protocol.
    /// </summary>
    [DataContract(Namespace = "http://www.mivotor.com/namespaces/chromeleon")]
    public class NearestScanResultHeader : ResultHeaderBase
    {
        
    }
}
