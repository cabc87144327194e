/*
 * Serializable command message with a numeric type, text data, a raw byte payload and a command
 * string; DataByte starts as null.
 */
using System;
using System.Xml.Serialization;
using Brimerel.TriPlusII.DataObjects;

namespace TriPlusII.CmDDK.Common
{
    [XmlRoot("SendReceiveCmd")]
    [Serializable]
    public class SendReceiveCmdValue : ValueObjectBase
    {
        public int Type = 0;
		public string Data = "";
        public byte[] DataByte = null;
        public string Command = "";
    }
}
