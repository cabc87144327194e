/*
 * Extension methods that resolve a data item's type descriptor, keyed either by the item's runtime
 * type or by an ItemTypeId, and read its id, name and plural name from it. They also fetch the
 * item's icon from the shared ContainedObjectType image list, in a normal or a selected variant.
 * Every name and id lookup passes through GetItemType, so all of them depend on that single
 * KnownTypes indexer.
 */
using Mivotor.Chromeleon.Data;
using Mivotor.Chromeleon.Data.Common;
using Mivotor.Chromeleon.UserInterface.CommonControls.ContainedObjects;
using System.Drawing;

namespace Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.Frame.Transactions {
  #region DataItemExtensions

  internal static class DataItemExtensions {
    // data item type

    public static ItemType GetItemType( this IDataItem item ) {
      // The key is the concrete runtime type from item.GetType(), not the declared IDataItem
      // interface.
      return ItemTypeCollection.KnownTypes[item.GetType()];
    }

    public static ItemTypeId GetItemTypeId( this IDataItem item ) {
      return GetItemType( item ).ItemTypeId;
    }

    public static string GetItemTypeName( this IDataItem item ) {
      return GetItemType( item ).Name;
    }

    public static string GetItemTypePluralName( this IDataItem item ) {
      return GetItemType( item ).PluralName;
    }

    // data item type image list

    public static Image GetItemTypeImage( this IDataItem item ) {
      // The one-argument overload always asks for the normal, not the selected, image.
      return GetItemTypeImage( item, false );
    }

    public static Image GetItemTypeImage( this IDataItem item, bool selected ) {
      int imageIndex = selected ? ContainedObjectType.GetSelectedImageIndex( item ) : ContainedObjectType.GetNormalImageIndex( item );
      // A negative index returns null instead of indexing into the image list.
      if( imageIndex < 0 ) {
        return null;
      }

      return ContainedObjectType.ImageList.Images[imageIndex];
    }

    // item type id

    public static ItemType GetItemType( this ItemTypeId typeId ) {
      return ItemTypeCollection.KnownTypes[typeId];
    }

    public static string GetItemTypeName( this ItemTypeId typeId ) {
      return GetItemType( typeId ).Name;
    }

    public static string GetItemTypePluralName( this ItemTypeId typeId ) {
      return GetItemType( typeId ).PluralName;
    }

    // item type id image list

    public static Image GetItemTypeImage( this ItemTypeId typeId, bool selected ) {
      // Same logic as the item overload above, for callers that only hold a type id.
      int imageIndex = selected ? ContainedObjectType.GetSelectedImageIndex( typeId ) : ContainedObjectType.GetNormalImageIndex( typeId );
      if( imageIndex < 0 ) {
        return null;
      }

      return ContainedObjectType.ImageList.Images[imageIndex];
    }
  }

  #endregion
}
