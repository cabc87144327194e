using System.Runtime.Serialization;

namespace Mivotor.Chromeleon.Data.Common.RawFileService
{
    /// <summary>
    /// The result type for the LatestScan operation.
    /// </summary>
    [DataContract(Namespace = "http://www.mivotor.com/namespaces/chromeleon")]
    public class LatestScanResult
    {
        /// <summary>
        /// Ctor for the server
        /// </summary>
        /// <param name="cmScan">the scan</param>
        public LatestScanResult(CmScan cmScan)
        {
            // The scan is stored as given and may be null.
            Scan = cmScan;
        }

        /// <summary>
        /// Gets or sets the <see cref="CmScan"/>.
        /// </summary>
        [DataMember]
        public CmScan Scan { get; set; }
    }
}
