/*
 * Identifies a replication operation by a GUID, shown as a prefix, a delimiter and the GUID.
 * Equality and hashing use that string form, so two instances with the same prefix and GUID are
 * equal.
 */
using System;
using System.Runtime.Serialization;
using JetBrains.Annotations;
using ProtoBuf;

namespace Mivotor.Chromeleon.Data.Common.Replication.Contracts.Data
{
    [ProtoContract, DataContract]
    public class OperationTaskId
    {
        [DataMember]
        [ProtoMember(1)]
        private readonly Guid m_Guid;

        [DataMember]
        [ProtoMember(2)]
        private readonly string m_OperationTaskIdPrefix = "TXPOPID";

        [DataMember]
        [ProtoMember(3)]
        private readonly char m_OperationTaskIdPrefixDelimiter = ':';

        public OperationTaskId()
        {
            m_Guid = Guid.NewGuid();
        }

        public OperationTaskId([NotNull] string validTaskIdentifier)
        {
            if (validTaskIdentifier == null) throw new ArgumentNullException("validTaskIdentifier");

            // Field initializers run before this body, so the delimiter is already set. The prefix
            // is not checked, and only the text between the first and second delimiter is used.
            // Input with no delimiter throws IndexOutOfRangeException, and text that is not a GUID
            // throws FormatException.
            string guid = validTaskIdentifier.Split(m_OperationTaskIdPrefixDelimiter)[1];
            m_Guid = new Guid(guid);
        }

        public Guid InternalGuid
        {
            get { return m_Guid; }
        }

        public override string ToString()
        {
            return string.Format("{0}{1}{2}", m_OperationTaskIdPrefix, m_OperationTaskIdPrefixDelimiter, InternalGuid);
        }

        public override bool Equals(object obj)
        {
            // Compares string forms, so obj may even be a plain string holding the same text.
            return obj != null && ToString().Equals(obj.ToString());
        }

        public override int GetHashCode()
        {
            return ToString().GetHashCode();
        }
    }
}
