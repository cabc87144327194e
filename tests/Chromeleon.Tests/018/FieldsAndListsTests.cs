/*
 * Checks list and field types without any vault: removal of a null entry from an
 * ExtendedBindingList, field comparison by type definition, and the order
 * PreferredOrderedCacheItemAdapters yields mappers in.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.Serialization;
using Mivotor.Chromeleon.Common.DataTypes;
using Mivotor.Chromeleon.Data.Common;
using Mivotor.Chromeleon.Data.Replication;
using Xunit;

namespace Mivotor.Chromeleon.Data.DataItems.Tests
{
    /// <summary>
    /// Lists and field collections of 018 outside a vault.
    /// </summary>
    public class FieldsAndListsTests
    {
        [Fact]
        public void AnEmptyEntryOfAnExtendedBindingList_IsRemovedWithItsDeletion()
        {
            // Index 1 holds null, so the removal must work on an empty entry.
            var list = new ExtendedBindingList<string> { "a", null };
            ListChangedEventArgs deleted = null;
            list.ListChanged += (sender, e) => deleted = e;

            // The handler keeps the last event raised, which must be the deletion.
            list.RemoveAt(1);

            Assert.Equal(new[] { "a" }, list);
            Assert.Equal(ListChangedType.ItemDeleted, deleted.ListChangedType);
        }

        [Fact]
        public void FieldsWhoseTypeDefinitionsDiffer_AreNotTheSame()
        {
            var field = new Field("Lot", "Lot", "Lot number", new TypeString(32));

            Assert.True(Field.CompareField(field, new Field("Lot", "Lot", "Lot number", new TypeString(32))));
            // The fields differ only in the string length, 32 against 8, and that alone makes them
            // unequal.
            Assert.False(Field.CompareField(field, new Field("Lot", "Lot", "Lot number", new TypeString(8))));
        }

        [Fact]
        public void CacheItemAdaptersInPreferredOrder_PutTheFolderFirstAndKeepTheOthers()
        {
            // GetUninitializedObject makes the mappers without running any constructor; only their
            // identity matters here.
            var folder = (CacheItemMapper)FormatterServices.GetUninitializedObject(typeof(FolderMapper));
            var sequence = (CacheItemMapper)FormatterServices.GetUninitializedObject(typeof(SequenceMapper));
            var adapters = new Dictionary<ItemTypeId, CacheItemMapper> { { ItemTypeId.Sequence, sequence }, { ItemTypeId.Folder, folder } };

            // The dictionary had the sequence added first, yet the folder comes out first and the
            // sequence after it.
            Assert.Equal(new[] { folder, sequence }, new PreferredOrderedCacheItemAdapters(adapters));
        }
    }
}
