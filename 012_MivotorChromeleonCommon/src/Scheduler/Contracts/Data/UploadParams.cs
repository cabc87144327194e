/*
 * Parameters for an upload starting from a controller vault item, with a remote item, an
 * instrument name, an interactive flag and a scheduler folder URL as data members. Clone copies
 * these five properties into a new instance.
 */
namespace Mivotor.Chromeleon.Common.Scheduler.Contracts.Data
{
    using System;
    using Mivotor.Common.Serialization;

    [CmDataContract]
    public class UploadParams : ICmExtensibleDataObject, ICmSerializable, ICloneable
    {
        public UploadParams()
        {
            RemoteItem = null;
            ControllerVaultItem = null;
            InstrumentName = null;
            SchedulerFolderUrl = null;
        }

        /// <summary>
        /// Chains to the default constructor, so every other property is reset before the vault
        /// item is assigned.
        /// </summary>
        public UploadParams(Uri controllerVaultItem)
            : this()
        {
            ControllerVaultItem = controllerVaultItem;
        }

        [CmDataMember]
        public Uri ControllerVaultItem { get; set; }

        [CmDataMember]
        public Uri RemoteItem { get; set; }

        [CmDataMember]
        public string InstrumentName { get; set; }

        [CmDataMember]
        public bool InteractiveOperation { get; set; }

        [CmDataMember]
        public Uri SchedulerFolderUrl { get; set; }

        public CmExtensionDataObject ExtensionData { get; set; }

        public void WriteTo(ICmSerializationTarget target)
        {
        }

        public void ReadFrom(ICmSerializationSource source)
        {
        }

        public object Clone()
        {
            // ExtensionData is not copied, so the clone starts with null extension data; the Uri
            // references are shared.
            return new UploadParams
            {
                ControllerVaultItem = this.ControllerVaultItem,
                RemoteItem = this.RemoteItem,
                InstrumentName = this.InstrumentName,
                InteractiveOperation = this.InteractiveOperation,
                SchedulerFolderUrl = this.SchedulerFolderUrl,
            };
        }
    }
}
