/*
 * Holds one version compatibility rule: an item type and its version, a reference version, a
 * direction, the allowed operations, a message, a rule version and an obsolete flag. Enum members
 * live in serialization adapters, and the attributed properties hand those adapters to the
 * serializer, while versions travel as strings. Operations is split in two: bits 0 to 2 go through
 * an adapter that WriteTo stores under "Operations", and bit 8 is kept in an integer stored under
 * "OperationsExt". ReadFrom restores both and, when that integer is missing, sets bit 8 from the
 * stored Write flag.
 */
using System;
using Mivotor.Common.Serialization;
using Mivotor.Chromeleon.Data.Common;

namespace Mivotor.Chromeleon.Data
{
    [CmDataContract]
    internal class VersionCompatibilityRule : ICmSerializable
    {
        /// <summary>
        /// Bits that fit the serializable operations enum; for example, value 13 (8|4|1) &amp; 7
        /// gives 5.
        /// </summary>
        private const int SerializableOperationsMask = 7;
        /// <summary>
        /// The one bit kept outside the adapter, in m_OperationsExtended; 13 &amp; 8 gives 8.
        /// </summary>
        private const int ExtensionOperationsMask = 8;

        /// <summary>
        /// Uses an empty message, rule version 1 and not obsolete.
        /// </summary>
        public VersionCompatibilityRule(ItemTypeId itemTypeId, Version itemTypeVersion, Version referenceVersion,
            VersionCompatibilityDirection direction, VersionCompatibilityOperations compatibilityOperations)
            : this(itemTypeId, itemTypeVersion, referenceVersion, direction, compatibilityOperations,
                string.Empty, 1, false)
        {
        }

        /// <summary>
        /// Chains to the parameterless constructor first so the adapters exist before the property
        /// setters below write through them.
        /// </summary>
        public VersionCompatibilityRule(ItemTypeId itemTypeId, Version itemTypeVersion,
            Version referenceVersion, VersionCompatibilityDirection direction, VersionCompatibilityOperations compatibilityOperations,
            string message, int ruleVersion, bool obsolete)
            : this()
        {
            if (itemTypeVersion == null)
            {
                throw new ArgumentNullException("itemTypeVersion");
            }

            if (referenceVersion == null)
            {
                throw new ArgumentNullException("referenceVersion");
            }

            if (message == null)
            {
                throw new ArgumentNullException("message");
            }
            
            ItemTypeId = itemTypeId;
            ItemTypeVersion = itemTypeVersion;
            Operations = compatibilityOperations;
            ReferenceVersion = referenceVersion;
            Message = message;
            Direction = direction;
            RuleVersion = ruleVersion;
            Obsolete = obsolete;
        }

        public VersionCompatibilityRule()
        {
            // These adapters must be created before any assignment below, since ItemTypeId,
            // Direction and Operations read and write through them.
            DirectionSerializationAdapter = new EnumSerializationAdapter<VersionCompatibilityDirection>();
            ItemTypeIdSerializationAdapter = new EnumSerializationAdapter<ItemTypeId>();
            m_OperationsSerializationAdapter = new EnumSerializationAdapter<VersionCompatibilityOperationsSerializable>();

            ItemTypeId = ItemTypeId.None;
            // new Version() is 0.0, so ToString on the version string properties never sees null.
            ItemTypeVersion = new Version();
            Operations = VersionCompatibilityOperations.None;
            ReferenceVersion = new Version();
            Message = string.Empty;
            Direction = VersionCompatibilityDirection.Forward;
            RuleVersion = 1;
            Obsolete = false;
        }

        /// <summary>
        /// Stored in the adapter so the serializer reaches it through
        /// ItemTypeIdSerializationAdapter.
        /// </summary>
        public ItemTypeId ItemTypeId
        {
            get
            {
                return ItemTypeIdSerializationAdapter.Value;
            }

            private set
            {
                ItemTypeIdSerializationAdapter.Value = value;
            }
        }

        /// <summary>
        /// Serialized through ItemTypeVersionString, not directly.
        /// </summary>
        public Version ItemTypeVersion { get; private set; }

        public Version ReferenceVersion { get; private set; }

        public VersionCompatibilityDirection Direction
        {
            get
            {
                return DirectionSerializationAdapter.Value;
            }

            private set
            {
                DirectionSerializationAdapter.Value = value;
            }
        }

        [CmDataMemberAttribute(MemberName = "RuleVersion")]
        public int RuleVersion { get; private set; }

        [CmDataMemberAttribute(MemberName = "Obsolete")]
        public bool Obsolete { get; private set; }

        public VersionCompatibilityOperations Operations
        {
            get
            {
                // An unknown stored value maps straight to UnknownEnumValue, without merging the
                // extension bit.
                if(m_OperationsSerializationAdapter.Value == VersionCompatibilityOperationsSerializable.UnknownEnumValue)
                {
                    return VersionCompatibilityOperations.UnknownEnumValue;
                }

                // Read from combination
                int serializableOperationFlags = (int)m_OperationsSerializationAdapter.Value;
                // Masked again so only bit 8 is merged; for example, adapter value 1 with
                // m_OperationsExtended 8 returns 9.
                int extensionOperationFlags = m_OperationsExtended & ExtensionOperationsMask;
                int components = serializableOperationFlags | extensionOperationFlags;

                // Convert to official type
                var operation = (VersionCompatibilityOperations)components;

                return operation;
            }

            private set
            {
                // Write into separate fields
                int serializableOperationFlags = ((int)value) & SerializableOperationsMask;
                // Bits outside both masks are dropped; for example, value 16 stores 0 in both
                // fields.
                int extensionOperationFlags = ((int)value) & ExtensionOperationsMask;

                m_OperationsSerializationAdapter.Value = (VersionCompatibilityOperationsSerializable)serializableOperationFlags;
                m_OperationsExtended = extensionOperationFlags;
            }
        }

        [CmDataMemberAttribute(MemberName = "Message")]
        public string Message { get; private set; }

        /// <summary>
        /// Written as Version.ToString text and parsed back with the Version(string) constructor,
        /// which throws on malformed text or fewer than two components.
        /// </summary>
        [CmDataMemberAttribute(MemberName = "ItemTypeVersion")]
        private string ItemTypeVersionString
        {
            get
            {
                return ItemTypeVersion.ToString();
            }

            set
            {
                if (value == null)
                {
                    throw new ArgumentNullException("value");
                }

                ItemTypeVersion = new Version(value);
            }
        }

        [CmDataMemberAttribute(MemberName = "ReferenceVersion")]
        private string ReferenceVersionString
        {
            get
            {
                return ReferenceVersion.ToString();
            }

            set
            {
                if (value == null)
                {
                    throw new ArgumentNullException("value");
                }

                ReferenceVersion = new Version(value);
            }
        }

        /// <summary>
        /// Together with m_OperationsExtended this holds Operations, and only WriteTo and ReadFrom
        /// persist them.
        /// </summary>
        private EnumSerializationAdapter<VersionCompatibilityOperationsSerializable> m_OperationsSerializationAdapter;
        private int m_OperationsExtended;

        [CmDataMemberAttribute(MemberName = "Direction")]
        private EnumSerializationAdapter<VersionCompatibilityDirection> DirectionSerializationAdapter { get; set; }

        [CmDataMemberAttribute(MemberName = "ItemTypeId")]
        private EnumSerializationAdapter<ItemTypeId> ItemTypeIdSerializationAdapter { get; set; }

        public void WriteTo(ICmSerializationTarget target)
        {
            // These key names must match those read in ReadFrom.
            target.WriteObject("Operations", m_OperationsSerializationAdapter);
            // Stored as a separate integer so the adapter only ever holds values of the
            // serializable enum.
            target.WriteInteger("OperationsExt", m_OperationsExtended);
        }

        public void ReadFrom(ICmSerializationSource source)
        {
            source.ReadObject("Operations", m_OperationsSerializationAdapter, false);

            // We cannot expect m_OperationsExtended to exist since older serializations would not have it.
            bool readSuccess = source.ReadInteger("OperationsExt", ref m_OperationsExtended, false);

            // Special handling of 1.8 serialization: Operation was "Write"
            if (!readSuccess)
            {
                // For example, a stored Write with no "OperationsExt" key sets bit 8, so
                // Operations returns Write combined with 8.
                var isWritable = (VersionCompatibilityOperationsSerializable.Write & m_OperationsSerializationAdapter.Value) == VersionCompatibilityOperationsSerializable.Write;

                if (isWritable)
                {
                    m_OperationsExtended = ExtensionOperationsMask;
                }
            }
        }
    }
}
