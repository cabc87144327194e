using System.Runtime.Serialization;

using Mivotor.Chromeleon.Data.Common.Replication.Contracts;
using Mivotor.Common.Serialization;

using ProtoBuf;

namespace Mivotor.Chromeleon.Data.Common.Replication.Contracts.Data
{
    /// <summary>
    /// This class contains information about error resulting from database transfer
    /// </summary>
    [DataContract]
    [ProtoContract]
    public class OperationStatusErrorInfo : ICmExtensibleDataObject
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="OperationStatusErrorInfo"/> class.
        /// </summary>
        public OperationStatusErrorInfo()
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="OperationStatusErrorInfo"/> class.
        /// </summary>
        /// <param name="errorMessage">error message</param>
        public OperationStatusErrorInfo(string errorMessage)
        {
            // A non-empty message with no type given counts as an UnknownError; a null or empty
            // message means None.
            ErrorMessage = errorMessage;
            if (!string.IsNullOrEmpty(errorMessage))
            {
                ErrorType = OperationStatusErrorType.UnknownError;
            }
            else
            {
                ErrorType = OperationStatusErrorType.None;
            }
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="OperationStatusErrorInfo"/> class.
        /// </summary>
        /// <param name="errorMessage">error message</param>
        /// <param name="errorType">type of error</param>
        public OperationStatusErrorInfo(string errorMessage, OperationStatusErrorType errorType)
        {
            ErrorMessage = errorMessage;
            ErrorType = errorType;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="OperationStatusErrorInfo"/> class.
        /// </summary>
        /// <param name="other">other operation status error info instance to copy</param>
        public OperationStatusErrorInfo(OperationStatusErrorInfo other)
        {
            // The field initializer already creates this adapter, so the assignment here replaces
            // it with a fresh one. The copy source must not be null.
            m_EnumSerializationAdapterTaskStatus = new EnumSerializationAdapter<OperationStatusErrorType>();
            ErrorMessage = other.ErrorMessage;
            ErrorType = other.ErrorType;
        }

        /// <summary>
        /// Error type.
        /// </summary>
        [ProtoMember(1)]
        public OperationStatusErrorType ErrorType
        {
            // The error type is stored through the adapter. The adapter is the field serialized
            // under the member name "ErrorType", while protobuf uses this property as member 1.
            get { return m_EnumSerializationAdapterTaskStatus.Value; }
            set { m_EnumSerializationAdapterTaskStatus.Value = value; }
        }

        /// <summary>
        /// Error message.
        /// </summary>
        [CmDataMember]
        [ProtoMember(2)]
        public string ErrorMessage { get; set; }

        /// <summary>
        /// Enables round-trip support.
        /// </summary>
        public CmExtensionDataObject ExtensionData { get; set; }

        /// <summary>
        /// EnumSerializationAdapter
        /// </summary>
        [CmDataMember(MemberName = "ErrorType", IsRequired = true)]
        private readonly EnumSerializationAdapter<OperationStatusErrorType>
            m_EnumSerializationAdapterTaskStatus = new EnumSerializationAdapter<OperationStatusErrorType>();
    }
}
