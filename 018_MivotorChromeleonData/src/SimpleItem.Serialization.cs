using System;
using Mivotor.Chromeleon.Common;
using Mivotor.Common.Serialization;

namespace Mivotor.Chromeleon.Data
{
    /// <summary>
    /// What a simple item writes of itself (its ids and extension data) before the data of its kind,
    /// and what it adds to the hash of its parent.
    /// </summary>
    public abstract partial class SimpleItem : ICmSerializable, IHashable
    {
        private const string IdName = "Id";
        private const string RelativeIdName = "RelativeId";
        private const string CopiedIdName = "CopiedId";
        private const string ExtensibleDataName = "ExtensibleData";

        public virtual void ReadFrom(ICmSerializationSource source)
        {
            Guid id;
            if (source.ReadGuid(IdName, out id, false))
            {
                Id = id;
            }
            int relativeId;
            if (source.ReadInteger(RelativeIdName, out relativeId, false))
            {
                RelativeId = relativeId;
            }
            Guid copiedId;
            if (source.ReadGuid(CopiedIdName, out copiedId, false))
            {
                CopiedId = copiedId;
            }
            ExtensibleItemData extensibleData;
            if (source.ReadKnownObject(ExtensibleDataName, out extensibleData, false))
            {
                ExtensibleData = extensibleData;
            }
        }

        public virtual void WriteTo(ICmSerializationTarget target)
        {
            target.WriteGuid(IdName, Id);
            target.WriteInteger(RelativeIdName, RelativeId);
            target.WriteGuid(CopiedIdName, CopiedId);
            if (ExtensibleData != null)
            {
                target.WriteObject(ExtensibleDataName, ExtensibleData);
            }
        }

        /// <summary>
        /// The item's place in its list; the project-wide id changes with every copy and is left out.
        /// </summary>
        public virtual void AddToHash(IHashWriter writer)
        {
            writer.WriteInt(RelativeId);
        }

        /// <summary>Hooks the change events of the extension data (after it is set).</summary>
        protected virtual void HookExtensibleDataEvents()
        {
        }

        /// <summary>Unhooks the change events of the extension data (before it is replaced).</summary>
        protected virtual void UnhookExtensibleDataEvents()
        {
        }
    }
}
