/*
 * Carries the progress and outcome of one replication task back from the server: its id, status,
 * error text, progress counters, vault URLs and item GUIDs. The status is held in an
 * EnumSerializationAdapter, so the Cm serializer writes it under the member name OperationStatus,
 * while protobuf reaches the same value through the public property. The internal copy constructor
 * gives the new object its own adapter holding the copied status.
 */
using System;
using Mivotor.Common.Serialization;
using ProtoBuf;


namespace Mivotor.Chromeleon.Data.Common.Replication.Contracts.Data
{
    /// <summary>
    /// Holds the status information of a running task
    /// </summary>
    [ProtoContract, CmDataContract]
    public class OperationStatusResponse : ICmExtensibleDataObject
    {
        public OperationStatusResponse()
        {
            // The progress counters start at -1 rather than 0. Members not set here keep their
            // defaults, such as Guid.Empty for the item ids and a null TaskIdentifier.
            Current = -1;
            Max = -1;
            ErrorMessage = string.Empty;
            XVaultUrl = null;
            OriginalUrl = null;
        }

        internal OperationStatusResponse(OperationStatusResponse other)
        {
            m_EnumSerializationAdapterTaskStatus = new EnumSerializationAdapter<OperationStatus>();

            // Copies field by field. The Uri and OperationTaskId references are shared with other,
            // but the status value goes into this object's own adapter, so setting OperationStatus
            // on the copy leaves the source unchanged.
            Current = other.Current;
            Max = other.Max;
            ErrorMessage = other.ErrorMessage;
            XVaultUrl = other.XVaultUrl;
            OriginalUrl = other.OriginalUrl;
            TaskIdentifier = other.TaskIdentifier;
            OperationStatus = other.OperationStatus;
            XVaultItemItemId = other.XVaultItemItemId;
            RemoteVaultItemId = other.RemoteVaultItemId;
        }

        #region Private instance variables

        /// <summary>
        /// Backing store for OperationStatus. The property has no CmDataMember, so the Cm
        /// serializer reads and writes this field instead.
        /// </summary>
        [CmDataMember(MemberName="OperationStatus", IsRequired=true)]
        private readonly EnumSerializationAdapter<OperationStatus> m_EnumSerializationAdapterTaskStatus = new EnumSerializationAdapter<OperationStatus>();

        #endregion Private instance variables

        /// <summary>
        /// Holds the task identifier of the replication operation
        /// </summary>
        [ProtoMember(1)]
        [CmDataMember]
        public OperationTaskId TaskIdentifier { get; set; }

        /// <summary>
        /// Holds the operation status of the replication operation
        /// </summary>
        [ProtoMember(2)]
        public OperationStatus OperationStatus
        {
            get
            {
                return m_EnumSerializationAdapterTaskStatus.Value;
            }
            set
            {
                m_EnumSerializationAdapterTaskStatus.Value = value;
            }
        }

        [ProtoMember(3)]
        [CmDataMember]
        public String ErrorMessage { get; set; }

        /// <summary>
        /// IsRequired makes protobuf-net write Current and Max even when they are zero.
        /// </summary>
        [ProtoMember(4, IsRequired = true)]
        [CmDataMember]
        public Int32 Current { get; set; }

        [ProtoMember(5, IsRequired = true)]
        [CmDataMember]
        public Int32 Max { get; set; }

        [CmDataMember]
        [ProtoMember(6)]
        public Uri XVaultUrl { get; set; }

        [ProtoMember(7)]
        [CmDataMember]
        public Uri OriginalUrl { get; set; }

        /// <summary>
        /// Holds the XVaultItem ID (if any) for a given task
        /// </summary>
        [ProtoMember(8)]
        [CmDataMember]
        public Guid XVaultItemItemId { get; set; }

        [ProtoMember(9)]
        [CmDataMember]
        public Guid RemoteVaultItemId { get; set; }

        #region ICmExtensibleDataObject Members

        public CmExtensionDataObject ExtensionData { get; set; }

        #endregion ICmExtensibleDataObject Members
    }
}
