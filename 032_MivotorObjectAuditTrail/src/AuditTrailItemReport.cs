using System;
using System.Xml;

namespace Mivotor.ObjectAuditTrail
{
    /// <summary>
    /// Class which holds information for a file in the print preview event.
    /// </summary>
    class AuditTrailItemReport
    {
        /// <summary>
        /// The GUID of the data item.
        /// </summary>
        public Guid DataItemId { get; private set; }

        /// <summary>
        /// The XmlDocument for the data item.
        /// </summary>
        public XmlDocument XmlDocument { get; private set; }

        /// <summary>
        /// Initializes a new instance of the AuditTrailItemReport class.
        /// </summary>
        /// <param name="dataItemId">The GUID of the data item.</param>
        /// <param name="xmlDocument">The associated XmlDocument.</param>
        public AuditTrailItemReport(Guid dataItemId, XmlDocument xmlDocument)
        {
            // The identifier and document are set only here and cannot be changed afterwards.
            DataItemId = dataItemId;
            XmlDocument = xmlDocument;
        }
    }
}
