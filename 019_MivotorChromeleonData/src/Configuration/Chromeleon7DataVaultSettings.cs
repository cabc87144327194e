using Mivotor.Common.Serialization;
using ProtoBuf;

namespace Mivotor.Chromeleon.Data.Configuration
{
    /// <summary>
    /// Represents the settings for a Chromeleon 7 data vault (single and multi user).
    /// </summary>
    [CmDataContract]
    [ProtoContract]
    public class Chromeleon7DataVaultSettings : DataVaultSettings, ICmExtensibleDataObject
    {
        /// <summary>
        /// The property name of <see cref="ItemAuditTrailEnabled"/>
        /// </summary>
        public const string ItemAuditTrailEnabledPropertyName = "ItemAuditTrailEnabled";

        /// <summary>
        /// The property name of <see cref="VersioningEnabled"/>
        /// </summary>
        public const string VersioningEnabledPropertyName = "VersioningEnabled";

        /// <summary>
        /// The property name of <see cref="PrivilegedActionsEnabled"/>
        ///</summary>
        public const string PrivilegedActionsEnabledPropertyName = "PrivilegedActionsEnabled";

        /// <summary>
        /// The ProtoMember numbers 5 to 7 and the CmDataMember names form the wire contract;
        /// changing them breaks reading of stored or remote data.
        /// </summary>
        [ProtoMember(5)]
        [CmDataMember(MemberName = "ItemAuditTrailEnabled")]
        private bool m_ItemAuditTrailEnabled;

        [CmDataMember(MemberName = "VersioningEnabled")]
        [ProtoMember(6)]
        private bool m_VersioningEnabled;

        /// <summary>
        /// The serialized name differs from the property name; it must stay as it is for existing
        /// data to map to this field.
        /// </summary>
        [CmDataMember(MemberName = "SaveCommentRequired")]
        [ProtoMember(7)]
        private bool m_PrivilegedActionsEnabled;

        /// <summary>
        /// Create a new instance.
        /// </summary>
        public Chromeleon7DataVaultSettings()
        {
            m_ItemAuditTrailEnabled = false;
            m_PrivilegedActionsEnabled = false;
            m_VersioningEnabled = false;
        }

        /// <summary>
        /// Create a copy of an instance.
        /// </summary>
        /// <param name="settings">Instance to copy.</param>
        public Chromeleon7DataVaultSettings(Chromeleon7DataVaultSettings settings)
        {
            // Copies the fields directly, so no side effects or change notifications run and the
            // dependency rules are not applied; a null argument throws.
            m_ItemAuditTrailEnabled = settings.m_ItemAuditTrailEnabled;
            m_VersioningEnabled = settings.m_VersioningEnabled;
            m_PrivilegedActionsEnabled = settings.m_PrivilegedActionsEnabled;
        }

        /// <summary>
        /// Gets or sets whether item history is enabled.
        /// </summary>
        public virtual bool ItemAuditTrailEnabled
        {
            set
            {
                // The field is set before the dependents are cleared, so their setters see the
                // audit trail as off and do not switch it back on.
                m_ItemAuditTrailEnabled = value;
                // Turning the audit trail off also turns off versioning and privileged actions,
                // each raising its own change notification before this one.
                if (!value)
                {
                    if (VersioningEnabled)
                    {
                        VersioningEnabled = false;
                    }
                    if (PrivilegedActionsEnabled)
                    {
                        PrivilegedActionsEnabled = false;
                    }
                }
                OnPropertyChanged(ItemAuditTrailEnabledPropertyName);
            }

            get { return m_ItemAuditTrailEnabled; }
        }



        /// <summary>
        /// True if item versioning is enabled, otherwise false.
        /// </summary>
        public virtual bool VersioningEnabled
        {
            set
            {
                m_VersioningEnabled = value;
                // Turning versioning on forces the audit trail on; the field is written first so
                // the audit-trail setter finds versioning already true and leaves it alone.
                if (value && !ItemAuditTrailEnabled)
                {
                    ItemAuditTrailEnabled = true;
                }
                OnPropertyChanged(VersioningEnabledPropertyName);
            }

            get { return m_VersioningEnabled; }
        }

        /// <summary>
        /// Gets or sets whether privileged actions are enabled.
        /// </summary>
        public virtual bool PrivilegedActionsEnabled
        {
            set
            {
                m_PrivilegedActionsEnabled = value;
                // Same rule as versioning: privileged actions need the audit trail, so setting
                // true switches it on.
                if (value && !ItemAuditTrailEnabled)
                {
                    ItemAuditTrailEnabled = true;
                }
                OnPropertyChanged(PrivilegedActionsEnabledPropertyName);
            }

            get { return m_PrivilegedActionsEnabled; }
        }

        /// <summary>
        /// Sets all of the settings of this instance to the ones provided by the given settings argument.
        /// </summary>
        /// <param name="otherSettings"></param>
        public virtual void SetAllSettings(Chromeleon7DataVaultSettings otherSettings)
        {
            // Order matters: the audit trail is applied first so that clearing it cannot wipe
            // flags that are set afterwards, and setting a dependent to true re-enables it if
            // needed.
            ItemAuditTrailEnabled = otherSettings.ItemAuditTrailEnabled;
            VersioningEnabled = otherSettings.VersioningEnabled;
            PrivilegedActionsEnabled = otherSettings.PrivilegedActionsEnabled;
        }

        CmExtensionDataObject ICmExtensibleDataObject.ExtensionData { get; set; }
    }
}
