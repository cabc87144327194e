/*
 * Abstract base for customized synchronization settings. Each newly constructed instance gets a
 * fresh GUID string as AdditionalSettingsId, while the copy constructor keeps the source's id and
 * extension data, so clones share the original's identity. Clone is abstract, and the explicit
 * ICloneable implementation forwards to it.
 */
namespace Mivotor.Chromeleon.Common.Scheduler.Contracts.Data
{
    using System;
    using Mivotor.Common.Serialization;

    [CmDataContract]
    public abstract class CustomizedSyncAdditionalSettings : ICmExtensibleDataObject, ICloneable
    {
        public abstract object Clone();

        protected CustomizedSyncAdditionalSettings()
        {
            AdditionalSettingsId = Guid.NewGuid().ToString();
        }

        protected CustomizedSyncAdditionalSettings(CustomizedSyncAdditionalSettings other)
        {
            AdditionalSettingsId = other.AdditionalSettingsId;
            // The extension data reference is shared with the source object, not duplicated.
            ExtensionData = other.ExtensionData;
        }

        [CmDataMember]
        public string AdditionalSettingsId { get; set; }

        public CmExtensionDataObject ExtensionData { get; set; }

        object ICloneable.Clone()
        {
            return Clone();
        }
    }
}
