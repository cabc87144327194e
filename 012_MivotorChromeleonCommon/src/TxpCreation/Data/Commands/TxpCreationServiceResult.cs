/*
 * The outcome of a TXP creation service operation as a protobuf contract: a result type plus an
 * optional header, data Chunk and fault. Its state changes only through the SetTo… and
 * SetFinalResultHeader methods. Each of them assigns all four members together, so no value from
 * an earlier state survives. An error holds a fault and an optional header, NotReady holds
 * nothing, and Done holds a header and, only through SetFinalResultHeader, a chunk. A new instance
 * starts as UnknownEnumValue with everything else null.
 */
using System.Xml.Serialization;
using ProtoBuf;

namespace Mivotor.Chromeleon.Common.TxpCreation.Data.Commands
{
    [ProtoContract]
    public class TxpCreationServiceResult
    {
        #region methods

        public TxpCreationServiceResult()
        {
            ResultType = OperationResultTypeEnum.UnknownEnumValue;
            ResultHeader = null;
            Error = null;
            Chunk = null;
        }

        #endregion
        #region properties

        /// <summary>
        /// Gets the result type of the last operation
        /// </summary>
        public OperationResultTypeEnum ResultType
        {
            // The property itself has no ProtoMember attribute. The result type is serialized
            // through m_ResultType as field 1.
            get { return m_ResultType; }
            private set { m_ResultType = value; }
        }
        [ProtoMember(2)]
        public CommandHeaderBase ResultHeader { get; private set; }


        [ProtoMember(3)]
        public Chunk Chunk { get; private set; }

        [ProtoMember(4)]
        public TxpCreationServiceFault Error { get; private set; }

        #endregion
        #region methods

        /// <summary>
        /// Same as the two-argument overload with no result header.
        /// </summary>
        public void SetToError(TxpCreationServiceFault fault)
        {
            SetToError(fault, null);
        }

        public void SetToError(TxpCreationServiceFault fault, CommandHeaderBase resultHeader)
        {
            ResultType = OperationResultTypeEnum.ExecutionError;
            ResultHeader = resultHeader;
            Error = fault;
            Chunk = null;
        }

        public void SetToNotReady()
        {
            ResultType = OperationResultTypeEnum.NotReady;
            ResultHeader = null;
            Chunk = null;
            Error = null;
        }

        /// <summary>
        /// Marks the result Done. Without a chunk argument this matches SetToDone(resultHeader).
        /// </summary>
        public void SetFinalResultHeader(CommandHeaderBase resultHeader, Chunk chunk = null)
        {
            ResultType = OperationResultTypeEnum.Done;
            ResultHeader = resultHeader;
            Chunk = chunk;
            Error = null;
        }

        /// <summary>
        /// Marks the result Done with no header, chunk or fault.
        /// </summary>
        public void SetToDone()
        {
            SetToDone(null);
        }

        public void SetToDone(CommandHeaderBase resultHeader)
        {
            ResultType = OperationResultTypeEnum.Done;
            ResultHeader = resultHeader;
            Chunk = null;
            Error = null;
        }

        #endregion

        #region fields

        [ProtoMember(1)]
        private OperationResultTypeEnum m_ResultType;

        #endregion


    }
}
