using Mivotor.Chromeleon.Data.Interfaces;
using System.Runtime.Serialization;

namespace Mivotor.Chromeleon.Data.Common.RawFileService
{
    /// <summary>
    /// Represents a single entry within the status log.
    /// </summary>
    [DataContract(Namespace = "http://www.mivotor.com/namespaces/chromeleon")]
    public class StatusLogEntry : IStatusLogEntry
    {
        /// <summary>
        /// Ctor.
        /// </summary>
        public StatusLogEntry()
        {
        }

        /// <summary>
        /// Gets or sets the retention time.
        /// </summary>
        [DataMember]
        public double RetentionTime{ get; set; }

        /// <summary>
        /// Gets or sets the string array with the log values.
        /// </summary>
        [DataMember]
        public string[] Values { get; set; }
    }
}
