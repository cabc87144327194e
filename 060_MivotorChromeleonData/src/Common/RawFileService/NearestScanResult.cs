using System.Runtime.Serialization;

namespace Mivotor.Chromeleon.Data.Common.RawFileService
{
    /// <summary>
    /// The result type for the nearest scan operation.
    /// </summary>
    [DataContract(Namespace = "http://www.mivotor.com/namespaces/chromeleon")]
    public class NearestScanResult
    {
        /// <summary>
        /// Ctor
        /// </summary>
        /// <param name="cmScan">the cm scan</param>
        public NearestScanResult(CmScan cmScan)
        {
            // The scan is stored as given and may be null.
            Scan = cmScan;
        }

        /// <summary>
        /// Gets or sets the nearest <see cref="CmScan"/>.
        /// </summary>
        [DataMember]
        public CmScan Scan { get; set; }
    }
}
