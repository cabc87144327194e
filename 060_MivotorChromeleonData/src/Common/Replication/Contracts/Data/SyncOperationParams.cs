/*
 * Holds the parameters for a raw data synchronization request: the controller vault item URI, the
 * instrument name and a flag for whether a user started it. Clone returns a new instance with the
 * same three values and shares the Uri reference; ExtensionData is not copied.
 */
using System;
using Mivotor.Common.Serialization;
using ProtoBuf;


namespace Mivotor.Chromeleon.Data.Common.Replication.Contracts.Data
{
    [ProtoContract, CmDataContract]
    public class SyncOperationParams : ICmExtensibleDataObject, ICmSerializable, ICloneable
    {
        public SyncOperationParams()
        {
            ControllerVaultItem = null;
            InstrumentName = null;
        }

        /// <summary>
        /// Does not chain to the parameterless constructor, but InstrumentName still starts null
        /// and InteractiveOperation false as field defaults.
        /// </summary>
        public SyncOperationParams(Uri controllerVaultItem)
        {
            ControllerVaultItem = controllerVaultItem;
        }

        /// <summary>
        /// Protobuf field numbers 1 to 3 identify the members on the wire and must stay stable.
        /// </summary>
        [ProtoMember(1)]
        [CmDataMember]
        public Uri ControllerVaultItem { get; set; }

        [ProtoMember(2)]
        [CmDataMember]
        public string InstrumentName { get; set; }

        /// <summary>
        /// Indicates if the command was issued by an end user or if it was an automatic transaction
        /// </summary>
        [ProtoMember(3)]
        [CmDataMember]
        public bool InteractiveOperation { get; set; }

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
            return new SyncOperationParams
            {
                ControllerVaultItem = ControllerVaultItem,
                InstrumentName = InstrumentName,
                InteractiveOperation = InteractiveOperation,
            };
        }

        #endregion
    }
}
