/*
 * Error payload for TXP creation service results, carried in TxpCreationServiceResult.Error. Its
 * one member, the message text, is protobuf field 1. The constructor that takes a message rejects
 * null. The parameterless one leaves Message null until it is deserialized.
 */
using ProtoBuf;

namespace Mivotor.Chromeleon.Common.TxpCreation.Data.Commands
{
    [ProtoContract]
    public class TxpCreationServiceFault
    {
        #region methods

        public TxpCreationServiceFault()
        {
        }

        public TxpCreationServiceFault(string message)
        {
            if (message == null) throw new System.ArgumentNullException("message");

            m_Message = message;
        }

        #endregion

        #region Properties

        public string Message
        {
            get { return m_Message; }
        }

        #endregion

        #region overrides

        public override string ToString()
        {
            // For example, a fault built with "timeout" prints as "Message: timeout". A
            // deserialized empty fault prints "Message: ".
            return string.Format("Message: {0}", Message);
        }

        #endregion

        #region fields

        [ProtoMember(1)]
        string m_Message;

        #endregion
    }
}
