/*
 * Describes a user-service error as a message and an integer error code, serialized as a WCF data
 * contract. IExtensibleDataObject keeps members unknown to this class in ExtensionData, so they
 * survive a deserialize-serialize round trip. The constants list the defined error codes.
 */
using System;
using System.Runtime.Serialization;

namespace Mivotor.Chromeleon.Common.UserManagement.Core
{
    [DataContract(Name = "CmUserServiceFault")]
    public class CmUserServiceFault : IExtensibleDataObject
    {
        /// <summary>
        /// Leaves ErrorCode at its default of 0, which is ERROR_UNKNOWN.
        /// </summary>
        public CmUserServiceFault(string message)
        {
            if (message == null)
                throw new ArgumentNullException("message");
            m_Message = message;
        }

        public CmUserServiceFault(int errorCode, string message)
        {
            if (message == null)
                throw new ArgumentNullException("message");
            m_Message = message;
            m_ErrorCode = errorCode;
        }

        public string Message
        {
            get { return m_Message; }
            set { m_Message = value; }
        }

        public int ErrorCode
        {
            get { return m_ErrorCode; }
            set { m_ErrorCode = value; }
        }

        public ExtensionDataObject ExtensionData
        {
            get { return m_ExtensionData; }
            set { m_ExtensionData = value; }
        }

        [DataMember(Name = "Message")]
        private string m_Message;

        /// <summary>
        /// IsRequired = false lets a fault without an error code deserialize, with the code left at
        /// 0.
        /// </summary>
        [DataMember(Name = "ErrorCode", IsRequired = false)]
        private int m_ErrorCode;

        /// <summary>
        /// Has no DataMember attribute; the serializer fills it through the ExtensionData property.
        /// </summary>
        private ExtensionDataObject m_ExtensionData;

        // Error code definition
        public const int ERROR_UNKNOWN = 0;
        /// <summary>
        /// The codes run from 0 to 24 with no gaps, and the numbers themselves travel with the
        /// fault, so existing values must not be renumbered.
        /// </summary>
        public const int ERROR_DATA_DAMAGED = 1;
        public const int ERROR_NO_USER_MODE = 2;
        public const int ERROR_NFP_MODE = 3;
        public const int ERROR_USER_EXISTS = 4;
        public const int ERROR_USER_NOT_FOUND = 5;
        public const int ERROR_ACCESS_GROUP_EXISTS = 6;
        public const int ERROR_ACCESS_GROUP_NOT_FOUND = 7;
        public const int ERROR_ROLE_EXISTS = 8;
        public const int ERROR_ROLE_NOT_FOUND = 9;
        public const int ERROR_OBJECT_CANNOT_BE_DELETED = 10;
        public const int ERROR_FEATURE_NOT_SUPPORTED = 11;
        public const int ERROR_INVALID_PASSWORD = 12;
        public const int ERROR_LDAP_ENABLED = 13;
        public const int ERROR_AUTHENTICATION_FAILURE = 14;
        public const int ERROR_AUTHENTICATION_FORBIDDEN = 15;
        public const int ERROR_ORGUNIT_NOT_FOUND = 16;
        public const int ERROR_ORGUNIT_EXISTS = 17;
        public const int ERROR_NO_SII_APPLICATION = 18;
        public const int ERROR_FEATURE_NOT_SUPPORTED_FOR_OLD_CLIENTS = 19;
        public const int ERROR_INVALID_CONFIGURATION = 20;
        public const int ERROR_WRITE_SHARING_VIOLATION = 21;
        public const int ERROR_INVALID_VALUE = 22;
        public const int ERROR_USER_MODE_ENABLED = 23;
        public const int ERROR_ACCESS_DENIED = 24;
    }
}
