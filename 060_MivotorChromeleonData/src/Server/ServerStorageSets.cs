// The sets of storages the data vault service builds once and hands to every item storage; no
// file declared them. Members are the ones DataVaultService and the storages call.
using System.Collections.ObjectModel;
using Mivotor.Chromeleon.Data.Common;

namespace Mivotor.Chromeleon.Data.Server
{
    /// <summary>Storages shared by all item types.</summary>
    internal class GeneralStorages
    {
        public GeneralStorages(ItemInfoTools infoTools, ItemLinkStorage linkStorage, FieldStorage fieldStorage,
            CustomValueStorage customValueStorage, ObjectAuditTrailStorage auditTrailStorage, ItemOrderStorage orderStorage)
        {
            InfoTools = infoTools;
            LinkStorage = linkStorage;
            FieldStorage = fieldStorage;
            CustomValueStorage = customValueStorage;
            AuditTrailStorage = auditTrailStorage;
            OrderStorage = orderStorage;
        }

        public ItemInfoTools InfoTools { get; private set; }

        public ItemLinkStorage LinkStorage { get; private set; }

        public FieldStorage FieldStorage { get; private set; }

        public CustomValueStorage CustomValueStorage { get; private set; }

        public ObjectAuditTrailStorage AuditTrailStorage { get; private set; }

        public ItemOrderStorage OrderStorage { get; private set; }
    }

    /// <summary>The common storage and the storage of each data item type.</summary>
    internal class DataItemStorages
    {
        public DataItemStorages(CommonItemStorage commonStorage)
        {
            CommonStorage = commonStorage;
            TypeStorages = new DataItemStorageCollection();
        }

        public CommonItemStorage CommonStorage { get; private set; }

        public DataItemStorageCollection TypeStorages { get; private set; }
    }

    /// <summary>Data item storages by the item type they store.</summary>
    internal class DataItemStorageCollection : KeyedCollection<ItemTypeId, DataItemStorage>
    {
        protected override ItemTypeId GetKeyForItem(DataItemStorage item)
        {
            return item.ItemType;
        }
    }

    /// <summary>The simple item storages of one parent type.</summary>
    internal class SimpleItemStorages
    {
        public SimpleItemStorages(params SimpleItemStorage[] storages)
        {
            TypeStorages = new SimpleItemStorageCollection();
            foreach (SimpleItemStorage storage in storages)
                TypeStorages.Add(storage);
        }

        public SimpleItemStorageCollection TypeStorages { get; private set; }
    }

    /// <summary>Simple item storages by the item type they store.</summary>
    internal class SimpleItemStorageCollection : KeyedCollection<ItemTypeId, SimpleItemStorage>
    {
        protected override ItemTypeId GetKeyForItem(SimpleItemStorage item)
        {
            return item.ItemType;
        }
    }
}
