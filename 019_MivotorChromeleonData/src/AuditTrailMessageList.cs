using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using Mivotor.InstrumentServerInterfaces;
using Wintellect.PowerCollections;

namespace Mivotor.Chromeleon.Data
{
    /// <summary>
    /// Read-only list of audit trail messages. Implemented to provide a type that can be sent over .NET remoting.
    /// </summary>
    [SuppressMessage("Microsoft.Naming", "CA1710:IdentifiersShouldHaveCorrectSuffix",
        Justification = "Naming is correct as the type implements IList")]
    public class AuditTrailMessageList : ReadOnlyListBase<AuditTrailMessage>
    {
        /// <summary>
        /// Holds the list passed in, without copying; changes made to that list through other
        /// references show through this view.
        /// </summary>
        private IList<AuditTrailMessage> m_InnerList;

        /// <summary>
        /// Create a new instance.
        /// </summary>
        /// <param name="messages">List to store in the new instance.</param>
        public AuditTrailMessageList(IList<AuditTrailMessage> messages)
        {
            // A null list is accepted here and only fails later, when Count or the indexer is
            // used.
            m_InnerList = messages;
        }

        /// <inheritdoc />
        public override int Count
        {
            // The base class builds its read-only IList behaviour on Count and the indexer, so
            // these two members are all it needs.
            get { return InnerList.Count; }
        }

        /// <inheritdoc />
        public override AuditTrailMessage this[int index]
        {
            get { return InnerList[index]; }
        }

        private IList<AuditTrailMessage> InnerList
        {
            get { return m_InnerList; }
        }
    }
}
