/*
 * Declares the result header type paired with the instrument method result; it adds nothing beyond
 * what ResultHeaderBase provides.
 */
using System.Runtime.Serialization;

namespace Mivotor.Chromeleon.Data.Common.RawFileService
{
    /// <summary>
    /// Result header for <see cref="GetInstrumentMethodResult"/>
    /// </summary>
    [DataContract(Namespace = "http://www.mivotor.com/namespaces/chromeleon")]
    public class GetInstrumentMethodResultHeader : ResultHeaderBase
    {
        public GetInstrumentMethodResultHeader() {}
    }
}
