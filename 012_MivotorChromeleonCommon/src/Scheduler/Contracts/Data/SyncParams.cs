/*
 * Parameters for synchronizing a controller vault item with a remote item, plus an instrument
 * name, an interactive flag and a scheduler folder URL. All five properties are data members.
 * Clone copies them into a new instance.
 */
namespace Mivotor.Chromeleon.Common.Scheduler.Contracts.Data
{
    using System;
    using Mivotor.Common.Serialization;

    [CmDataContract]
    public class SyncParams : ICmExtensibleDataObject, ICmSerializable, ICloneable
    {
        /// <summary>
        /// Every URI and the instrument name start null and InteractiveOperation starts false.
        /// </summary>
        public SyncParams()
        {
            ControllerVaultItem = null;
            RemoteItem = null;
            InstrumentName = null;
        }

        /// <summary>
        /// Sets only the two URIs; the instrument name, the folder URL and the interactive flag
        /// keep their defaults.
        /// </summary>
        public SyncParams(Uri controllerVaultItem, Uri remoteItem)
        {
            ControllerVaultItem = controllerVaultItem;
            RemoteItem = remoteItem;
            InstrumentName = null;
        }

        [CmDataMember]
        public Uri ControllerVaultItem { get; set; }

        [CmDataMember]
        public string InstrumentName { get; set; }

        [CmDataMember]
        public bool InteractiveOperation { get; set; }

        [CmDataMember]
        public Uri RemoteItem { get; set; }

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
            return new SyncParams
            {
                ControllerVaultItem = this.ControllerVaultItem,
                InstrumentName = this.InstrumentName,
                InteractiveOperation = this.InteractiveOperation,
                RemoteItem = this.RemoteItem,
                SchedulerFolderUrl = this.SchedulerFolderUrl,
            };
        }
    }
}
