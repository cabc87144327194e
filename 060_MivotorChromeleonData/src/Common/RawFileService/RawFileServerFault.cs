/*
 * Serializable fault detail for raw file service errors, carrying a message and an optional
 * numeric error code, with the constants below as the known code values. Because it implements
 * IExtensibleDataObject, members that this contract does not know are kept in ExtensionData, so
 * they survive a read and a rewrite.
 */
using System;
using System.Runtime.Serialization;
using Mivotor.Common.Serialization;

namespace Mivotor.Chromeleon.Data.Common.RawFileService
{
    [DataContract(Name = "RawFileServerFault", Namespace=CmDataContractAttribute.CMNAMESPACE)]
    public class RawFileServerFault : System.Runtime.Serialization.IExtensibleDataObject
    {
        [DataMember(Name = "Message")]
        private String m_Message;
        private ExtensionDataObject m_ExtensionData;

        public RawFileServerFault(string message)
        {
            if (message == null)
            {
                throw new System.ArgumentNullException("message");
            }
            m_Message = message;
        }

        public RawFileServerFault(string message, int errorCode)
            : this(message)
        {
            ErrorCode = errorCode;
        }

        /// <summary>
        /// ErrorCode is null when the single-argument constructor is used. Order = 2 places it
        /// after Message, which has no order and so is written first.
        /// </summary>
        [DataMember(Name = "ErrorCode", IsRequired = false, Order = 2)]
        public Int32? ErrorCode { get; set; }

        public string Message
        {
            get { return this.m_Message; }
            set { this.m_Message = value; }
        }

        public ExtensionDataObject ExtensionData
        {
            get { return this.m_ExtensionData; }
            set { this.m_ExtensionData = value; }
        }

        public const int ERROR_NO_SUCH_DATAVAULT = 1;
        public const int ERROR_TASK_NOT_FOUND = 4;
        public const int ERROR_MS_NOT_SUPPORTED = 5;
        public const int ERROR_MS_NOT_OPEN = 6;
        public const int NO_RETRY = 7;
        public const int ERROR_INVALID_DATA = 13;
        public const int ERROR_LOW_DRIVE_SPACE = 112;
    }
}
