using System.Runtime.Serialization;

namespace Mivotor.Chromeleon.Data.Common.RawFileService
{
    /// <summary>
    /// Contains the result type of the tune data result header.
    /// </summary>
    [DataContract(Namespace = "http://www.mivotor.com/namespaces/chromeleon")]
    public class GetTuneDataResultHeader : ResultHeaderBase
    {
        
    }
}
