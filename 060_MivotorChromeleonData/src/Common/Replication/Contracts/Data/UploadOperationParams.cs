/*
 * Holds the parameters for an upload request: source and target URIs, the matching vault item
 * GUIDs, the instrument name and a flag for whether a user started it. Two constructors set these
 * members. Clone copies all six values into a new instance, sharing the Uri references but not
 * ExtensionData.
 */
using System;
using Mivotor.Common.Serialization;
using ProtoBuf;


namespace Mivotor.Chromeleon.Data.Common.Replication.Contracts.Data
{
    /// <summary>
    /// Encapsulates the upload parameters that the dispatcher is 
    /// executing (double synchronous) upload operations with.
    /// </summary>
    [CmDataContract, ProtoContract]
    public class UploadOperationParams : ICmExtensibleDataObject, ICmSerializable, ICloneable
    {
        public UploadOperationParams()
        {
            // Unset URIs are null and unset item ids are Guid.Empty; InteractiveOperation stays
            // false.
            RemoteItem = null;
            ControllerVaultItem = null;
            InstrumentName = null;
            ControllerVaultItemItemId = Guid.Empty;
            RemoteVaultItemId = Guid.Empty;    
        }

        /// <summary>
        /// The parameter order differs from the member order: the controller item and its id come
        /// first, then the remote item, the interactive flag and last the remote id. InstrumentName
        /// is not a parameter and stays null.
        /// </summary>
        public UploadOperationParams(Uri controllerVaultItem, Guid controllerVaultItemItemId, Uri remoteItem, bool interactiveOperation, Guid remoteVaultItemId)
        {
            ControllerVaultItem = controllerVaultItem;
            ControllerVaultItemItemId = controllerVaultItemItemId;
            RemoteVaultItemId = remoteVaultItemId;
            RemoteItem = remoteItem;
            InteractiveOperation = interactiveOperation;
        }

        /// <summary>
        /// Protobuf field numbers 1 to 6 identify the members on the wire, so reordering or
        /// renumbering them breaks exchange with existing peers.
        /// </summary>
        [ProtoMember(1)]
        [CmDataMember]
        public Uri ControllerVaultItem { get; set; }

        [ProtoMember(2)]
        [CmDataMember]
        public Uri RemoteItem { get; set; }

        [ProtoMember(3)]
        [CmDataMember]
        public string InstrumentName { get; set; }

        /// <summary>
        /// Indicates if the command was issued by an end user or if it was an
        /// automatic transaction.
        /// </summary>
        [ProtoMember(4)]
        [CmDataMember]
        public bool InteractiveOperation { get; set; }

        [ProtoMember(5)]
        [CmDataMember]
        public Guid ControllerVaultItemItemId { get; set; }

        [ProtoMember(6)]
        [CmDataMember]
        public Guid RemoteVaultItemId { get; set; }

        #region ICmExtensibleDataObject Members

        public CmExtensionDataObject ExtensionData { get; set; }

        #endregion ICmExtensibleDataObject Members

        #region ICmSerializable Members

        public void WriteTo(ICmSerializationTarget target)
        {
        }

        public void ReadFrom(ICmSerializationSource source)
        {
        }

        #endregion ICmSerializable Members

        #region ICloneable

        public object Clone()
        {
            return new UploadOperationParams
            {
                ControllerVaultItem = ControllerVaultItem,
                RemoteItem = RemoteItem,
                InstrumentName = InstrumentName,
                InteractiveOperation = InteractiveOperation,
                RemoteVaultItemId = RemoteVaultItemId,
                ControllerVaultItemItemId = ControllerVaultItemItemId,
            };
        }

        #endregion

    }
}
