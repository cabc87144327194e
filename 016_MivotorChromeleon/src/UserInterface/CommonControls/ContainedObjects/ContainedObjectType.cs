using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Resources;
using System.Windows.Forms;
using Mivotor.Chromeleon.Data;
using Mivotor.Chromeleon.Data.Common;

namespace Mivotor.Chromeleon.UserInterface.CommonControls.ContainedObjects
{
    /// <summary>
    /// Provides information about contained object types.
    /// </summary>
    public class ContainedObjectType
    {
        /// <summary>
        /// The empty bin icon is the default because this key needs no folder lookup; only the
        /// data-item path checks the recycled contents and may switch to the full bin key.
        /// </summary>
        public static string DefaultRecycleBinFolderImageKey => s_EmptyRecycleBinKey;
        public static string InstrumentFolderImageKey => "InstrumentFolder";
        public string Extension => GetTypeExtension(TypeId);
        /// <summary>
        /// One list is shared by every instance and filled once in the static constructor, so image
        /// indexes stay stable across tree views that use it.
        /// </summary>
        private static readonly ImageList m_ImageList = new ImageList();

        public static ImageList ImageList => m_ImageList;

        /// <summary>
        /// Image keys have the form type, then zero or more state names joined by this separator,
        /// for example "sequence_Locked" or "Injection_&lt;SampleType&gt;_Locked".
        /// </summary>
        private static readonly char m_ImageStateSeparator = '_';
        private static readonly string m_InjectionImageKey = "Injection_";
        private static readonly string m_InjectionLockedState = "Locked";

        /// <summary>
        /// Types not listed here get an empty extension from GetTypeExtension rather than an
        /// exception.
        /// </summary>
        private static readonly Dictionary<ItemTypeId, string> m_TypeExtensions =
            new Dictionary<ItemTypeId, string>
            {
                {ItemTypeId.Sequence, "seq"},
                {ItemTypeId.Injection, "smp"},
                {ItemTypeId.ProcessingMethod, "procmeth"},
                {ItemTypeId.InstrumentMethod, "instmeth"},
                {ItemTypeId.ReportDefinition, "report"},
                {ItemTypeId.SpectraLibrary, "speclib"},
                {ItemTypeId.LibrarySpectrum, "libspec"},
                {ItemTypeId.Signal, "channel"},
                {ItemTypeId.Chromatogram, "chm"},
                {ItemTypeId.ReferenceSpectrum, "spec"},
                {ItemTypeId.DataPresentationLayout, "layout"},
                {ItemTypeId.InjectionQuery, "query"},
                {ItemTypeId.AuditTrail, "audit"},
                {ItemTypeId.AssociatedFile, "file"},
                {ItemTypeId.ElectronicInjectionReport, "einjreport"},
                {ItemTypeId.ElectronicReport, "ereport"},
                {ItemTypeId.SpectralField, "field"}
            };

        private Data.IDataItem m_DataItem;
        private ItemType m_ItemType;

        private static Dictionary<ItemTypeId, string> TypeExtensions
        {
            get { return m_TypeExtensions; }
        }

        #region Public and Internal Methods


        /// <summary>
        /// The type images are added first, then the fixed folder and bin icons, so a resource with
        /// one of those names would make the later Add hold a duplicate key.
        /// </summary>
        static ContainedObjectType()
        {
            lock (m_ImageList)
            {
                // The count check keeps the list from being filled twice if this code ever runs
                // again.
                if (m_ImageList.Images.Count == 0)
                {
                    m_ImageList.ColorDepth = ColorDepth.Depth32Bit;
                    foreach (var typeImage in GetDataTypeImages())
                    {
                        m_ImageList.Images.Add(typeImage.Key, typeImage.Value);
                    }

                    m_ImageList.Images.Add(InstrumentFolderImageKey, Properties.Resources.InstrumentFolder);
                    m_ImageList.Images.Add(s_EmptyRecycleBinKey, Properties.Resources.EmptyTrash_16x16);
                    m_ImageList.Images.Add(s_FullRecycleBinKey, Properties.Resources.FullTrash_16x16);
                }
            }
        }

        /// <summary>
        /// Initialize a new instance of the ContainedObjectType class.
        /// </summary>
        /// <param name="dataItem">
        /// A <see cref="Data.IDataItem"/> object.
        /// </param>
        public ContainedObjectType(Data.IDataItem dataItem)
        {
            if (null == dataItem)
                throw new ArgumentNullException("dataItem");

            m_DataItem = dataItem;
            // An item whose runtime type is not a registered class fails here, so every instance
            // built from a data item has a known ItemType.
            m_ItemType = ItemTypeCollection.KnownTypes[m_DataItem.GetType()];
            if (null == m_ItemType)
            {
                throw new InvalidItemTypeException();
            }
        }

        /// <summary>
        /// Instances built from a type alone have no data item, so the instance key methods pass
        /// null and fall back to the plain type image with no state overlay.
        /// </summary>
        public ContainedObjectType(ItemType itemType)
        {
            if (null == itemType)
                throw new ArgumentNullException("itemType");
            m_ItemType = itemType;
        }

        /// <summary>
        /// Get the type id of the type represented by this object.
        /// </summary>
        public ItemTypeId TypeId => m_ItemType.ItemTypeId;

        /// <summary>
        /// Get a string representation of this object type.
        /// </summary>
        /// <returns>
        /// A string that represents the type of object that this object represents.
        /// </returns>
        public override string ToString()
        {
            return GetTypeIdDescription(TypeId);
        }

        #region Methods related to Image Handling

        /// <summary>
        /// Gets the image index in the image list for the type of object represented by this object.
        /// </summary>
        /// <returns>
        /// The index to the image in the image list for the type of object represented by this object,
        /// -1 if no image was found for the type of object.
        /// </returns>
        public int GetNormalImageIndex()
        {
            // An empty key maps to -1, which a tree view reads as "no image", instead of asking
            // the list for an empty key.
            string imageKey = GetNormalImageKey();
            if (string.IsNullOrEmpty(imageKey))
                return -1;
            return ImageList.Images.IndexOfKey(imageKey);
        }

        /// <summary>
        /// Gets the image index in the image list for the object type.
        /// </summary>
        /// <param name="dataItem">
        /// The object for which to get the image index.
        /// </param>
        /// <returns>
        /// The index to the image in the image list for the specified <see paramref="dataItem"/> object,
        /// -1 if no image was found for the object.
        /// </returns>
        public static int GetNormalImageIndex(Data.IDataItem dataItem)
        {
            if (dataItem == null)
                throw new ArgumentNullException("dataItem");
            string imageKey = GetNormalImageKey(dataItem);
            if (string.IsNullOrEmpty(imageKey))
                return -1;
            return ImageList.Images.IndexOfKey(imageKey);
        }

        /// <summary>
        /// Gets the image index in the image list for the specified type.
        /// </summary>
        /// <param name="typeId">
        /// The object for which to get the image index.
        /// </param>
        /// <returns>
        /// The index to the image in the image list for the specified <see paramref="typeId"/> object,
        /// -1 if no image was found for the object.
        /// </returns>
        public static int GetNormalImageIndex(ItemTypeId typeId)
        {
            var imageKey = GetNormalImageKey(typeId);
            if (string.IsNullOrEmpty(imageKey))
                return -1;
            return ImageList.Images.IndexOfKey(imageKey);
        }

        /// <summary>
        /// Gets the image key in the image list for the contained object type represented by this object.
        /// </summary>
        /// <returns>
        /// The key to the image in the image list for the contained object type represented by this
        /// object, an empty string if no image was found.
        /// </returns>
        public string GetNormalImageKey()
        {
            // The stored item may be null (type-only constructor); GetDataItemImageKey then skips
            // all state checks.
            return GetDataItemImageKey(m_DataItem, TypeId, ImageState.Normal);
        }

        /// <summary>
        /// Gets the image key for the object type.
        /// </summary>
        /// <param name="dataItem">
        /// The object for which to get the image.
        /// </param>
        /// <returns>
        /// The key to the image in the image list for the object, an empty string if no image was found.
        /// </returns>
        public static string GetNormalImageKey(Data.IDataItem dataItem)
        {
            if (dataItem == null)
                throw new ArgumentNullException("dataItem");
            return GetDataItemImageKey(dataItem, ImageState.Normal);
        }

        /// <summary>
        /// Gets the image key in the image list for the contained object type represented by this object.
        /// </summary>
        /// <returns>
        /// The key to the image in the image list for the contained object type represented by this
        /// object, an empty string if no image was found.
        /// </returns>
        public static string GetNormalImageKey(ItemTypeId typeId)
        {
            return GetTypeImageKey(typeId, ImageState.Normal);
        }

        /// <summary>
        /// Gets the selected image index in the image list for the contained object type represented by
        /// this object.
        /// </summary>
        /// <returns>
        /// The index to the image in the image list for the contained object type represented by this
        /// object, -1 if no selected image was found for the contained object type.
        /// </returns>
        public int GetSelectedImageIndex()
        {
            string imageKey = GetSelectedImageKey();
            if (string.IsNullOrEmpty(imageKey))
                return -1;
            return ImageList.Images.IndexOfKey(imageKey);
        }

        /// <summary>
        /// Get the selected image index in the image list for the object type.
        /// </summary>
        /// <param name="dataItem">
        /// The object for which to get the selected image index.
        /// </param>
        /// <returns>
        /// The index to the image in the image list for the object,
        /// -1 if no image was found for the object.
        /// </returns>
        public static int GetSelectedImageIndex(Data.IDataItem dataItem)
        {
            if (dataItem == null)
                throw new ArgumentNullException("dataItem");
            string imageKey = GetSelectedImageKey(dataItem);
            if (string.IsNullOrEmpty(imageKey))
                return -1;
            return ImageList.Images.IndexOfKey(imageKey);
        }

        /// <summary>
        /// Get the selected image index in the image list for the type.
        /// </summary>
        /// <param name="typeId">
        /// The type for which to get the selected image index.
        /// </param>
        /// <returns>
        /// The index to the image in the image list for the object,
        /// -1 if no image was found for the object.
        /// </returns>
        public static int GetSelectedImageIndex(ItemTypeId typeId)
        {
            string imageKey = GetSelectedImageKey(typeId);
            if (string.IsNullOrEmpty(imageKey))
                return -1;
            return ImageList.Images.IndexOfKey(imageKey);
        }

        /// <summary>
        /// Gets the selected image for the object type.
        /// </summary>
        /// <param name="dataItem">
        /// The object type for which to get the selected image.
        /// </param>
        /// <returns>
        /// The selected image for the <see paramref="dataItem"/> object,
        /// an empty string if no image was found.
        /// </returns>
        public static string GetSelectedImageKey(Data.IDataItem dataItem)
        {
            if (dataItem == null)
                throw new ArgumentNullException("dataItem");
            return GetDataItemImageKey(dataItem, ImageState.Selected);
        }

        /// <summary>
        /// Gets the selected image for the type.
        /// </summary>
        /// <param name="typeId">
        /// The type for which to get the selected image.
        /// </param>
        /// <returns>
        /// The selected image for the <see paramref="typeId"/>,
        /// an empty string if no image was found.
        /// </returns>
        public static string GetSelectedImageKey(ItemTypeId typeId)
        {
            return GetTypeImageKey(typeId, ImageState.Selected);
        }

        /// <summary>
        /// Gets the selected image key in the image list for the contained object type represented by
        /// this object.
        /// </summary>
        /// <returns>
        /// The key to the image in the image list for the contained object type represented by this
        /// object, an empty string if no image was found for the contained object type.
        /// </returns>
        public string GetSelectedImageKey()
        {
            return GetDataItemImageKey(m_DataItem, TypeId, ImageState.Selected);
        }

        #endregion 

        /// <summary>
        /// Get the item type extension of the specified type;
        /// </summary>
        /// <param name="typeId">
        /// The type id to be retrieved.
        /// </param>
        /// <returns>
        /// Returns the item type extension of the specified type
        /// </returns>
        public static string GetTypeExtension(ItemTypeId typeId)
        {
            // Unknown types yield an empty string, so callers can build file names without
            // catching lookup errors.
            if (!TypeExtensions.ContainsKey(typeId))
            {
                return string.Empty;
            }
            return TypeExtensions[typeId];
        }

        /// <summary>
        /// Get the type id of the type represented by the type's name
        /// </summary>
        /// <param name="description">
        /// The type's name
        /// </param>
        /// <returns>
        /// A ItemTypeId that represents the type of the type name
        /// </returns>
        public static ItemTypeId GetTypeId(string description)
        {
            // Zero is returned when no registered type has this name; the comparison is
            // case-sensitive and uses the current culture.
            ItemTypeId typeId = 0;
            foreach (ItemType itemType in ItemTypeCollection.KnownTypes)
            {
                if (string.Equals(itemType.Name, description, StringComparison.CurrentCulture))
                {
                    typeId = itemType.ItemTypeId;
                    break;
                }
            }
            return typeId;
        }

        /// <summary>
        /// Get a string representation with the specified write item type ID.
        /// </summary>
        /// <param name="typeId">
        /// The type Id of the type this object represents.
        /// </param>
        /// <returns>
        /// A string that represents the type of object specified.
        /// </returns>
        public static string GetTypeIdDescription(ItemTypeId typeId)
        {
            // An unregistered id gives an empty description, so ToString may return an empty
            // string.
            String typeIdDescription = string.Empty;

            foreach (ItemType itemType in ItemTypeCollection.KnownTypes)
            {
                if (itemType.ItemTypeId == typeId)
                {
                    typeIdDescription = itemType.Name;
                    break;
                }
            }
            return typeIdDescription;
        }

        /// <summary>
        /// Determines if the child type is a child type of the parent object.
        /// </summary>
        /// <param name="parentItem">
        /// The parent object to test against.
        /// </param>
        /// <param name="childType">
        /// The child type to test.
        /// </param>
        /// <returns>
        /// True if the child type is a child type of the parent object.
        /// </returns>
        public static bool IsParentOfType(Data.IParentItem parentItem, Type childType)
        {
            if (parentItem == null)
                throw new ArgumentNullException("parentItem");

            if (null == childType)
                throw new ArgumentNullException("childType");

            return parentItem.ChildTypes.Contains(childType);
        }

        /// <summary>
        /// Determines if the child type ID is a child type of the parent object.
        /// </summary>
        /// <param name="parentItem">
        /// The parent object to test against.
        /// </param>
        /// <param name="childTypeId">
        /// The child type id to test.
        /// </param>
        /// <returns>
        /// True if the child type id is a child type of the parent object.
        /// </returns>
        public static bool IsParentOfType(Data.IParentItem parentItem, ItemTypeId childTypeId)
        {
            if (parentItem == null)
                throw new ArgumentNullException("parentItem");

            // Every child type must be registered in KnownTypes or the indexer lookup fails for
            // the whole query.
            return parentItem.ChildTypes.Select(type => ItemTypeCollection.KnownTypes[type].ItemTypeId).Contains(childTypeId);
        }

        /// <summary>
        /// Determines if the child type is a child type of the parent type.
        /// </summary>
        /// <param name="parentTypeId">
        /// The parent type to test against.
        /// </param>
        /// <param name="childTypeId">
        /// The child type to test.
        /// </param>
        /// <returns>
        /// True if the child type is a child type of the parent type.
        /// </returns>
        public static bool IsParentOfType(ItemTypeId parentTypeId, ItemTypeId childTypeId)
        {
            return DataItem.IsParentOfType(ItemTypeCollection.KnownTypes[parentTypeId].InterfaceType,
                ItemTypeCollection.KnownTypes[childTypeId].InterfaceType);
        }

        /// <summary>
        /// Returns an image index for the specified <paramref name="dataItem"/>.
        /// </summary>
        /// <param name="dataItem">The data item to be used as a reference.</param>
        /// <returns>The image index for the specified <paramref name="dataItem"/>.</returns>
        public static int GetDefaultImageIndex(IDataItem dataItem)
        {
            string imageKey = GetDefaultImageKey(dataItem);
            return string.IsNullOrEmpty(imageKey) ? -1 : ImageList.Images.IndexOfKey(imageKey);
        }

        /// <summary>
        /// Returns an image key for the specified <paramref name="dataItem"/>.
        /// </summary>
        /// <param name="dataItem">The data item to be used as a reference.</param>
        /// <returns>The image key for the specified <paramref name="dataItem"/>.</returns>
        public static string GetDefaultImageKey(IDataItem dataItem)
        {
            if (dataItem == null)
                throw new ArgumentNullException("dataItem");
            return GetDefaultImageKey(dataItem, ImageState.Normal);
        }

        /// <summary>
        /// Returns a selected image index for the specified <paramref name="dataItem"/>.
        /// </summary>
        /// <param name="dataItem">The data item to be used as a reference.</param>
        /// <returns>The image index for the specified <paramref name="dataItem"/>.</returns>
        public static int GetDefaultSelectedImageIndex(IDataItem dataItem)
        {
            string imageKey = GetDefaultSelectedImageKey(dataItem);
            return string.IsNullOrEmpty(imageKey) ? -1 : ImageList.Images.IndexOfKey(imageKey);
        }

        /// <summary>
        /// Returns a selected image key for the specified <paramref name="dataItem"/>.
        /// </summary>
        /// <param name="dataItem">The data item to be used as a reference.</param>
        /// <returns>The image key for the specified <paramref name="dataItem"/>.</returns>
        public static string GetDefaultSelectedImageKey(IDataItem dataItem)
        {
            if (dataItem == null)
                throw new ArgumentNullException("dataItem");
            return GetDefaultImageKey(dataItem, ImageState.Selected);
        }

        /// <summary>
        /// Get the image index for inaccessible data vaults.
        /// </summary>
        /// <returns>
        /// The index to the image in the image list for the image assigned to data vaults which are externally inaccessible,
        /// -1 if there is no image is assigned.
        /// </returns>
        public static int GetInaccessibleDataVaultImageIndex()
        {
            return ImageList.Images.IndexOfKey("DataSource_Inaccessible");
        }
        #endregion

        #region Private Methods

        /// <summary>
        /// The state checks here are limited to legacy; locks, signatures and access are ignored,
        /// giving a neutral default icon.
        /// </summary>
        private static string GetDefaultImageKey(IDataItem dataItem, ImageState imageState)
        {
            if (dataItem is InstrumentFolder)
                return InstrumentFolderImageKey;

            if (RecycleBin.IsRecycleBin(dataItem as ISubFolder))
                return s_EmptyRecycleBinKey;

            // Legacy is added with OR so a Selected request keeps its selected flag as well.
            if (dataItem.IsLegacy())
                imageState |= ImageState.Legacy;
            var itemType = ItemTypeCollection.KnownTypes[dataItem.GetType()];
            if (itemType.ItemTypeId == ItemTypeId.Injection)
                return GetInjectionImageKey(dataItem as IInjection, ImageState.Normal);
            return GetTypeImageKey(itemType.ItemTypeId, imageState);
        }

        /// <summary>
        /// The first registered type whose class matches, or whose interface the item implements,
        /// wins, so the order of KnownTypes decides which type a multi-interface item gets.
        /// </summary>
        private static string GetDataItemImageKey(IDataItem dataItem, ImageState imageState)
        {
            if (dataItem is InstrumentFolder)
                return InstrumentFolderImageKey;

            ItemType itemType = null;
            var dataItemType = dataItem.GetType();
            foreach (var curItemType in ItemTypeCollection.KnownTypes)
            {
                if (curItemType.ClassType == dataItemType ||
                    curItemType.InterfaceType.IsAssignableFrom(dataItemType))
                {
                    itemType = curItemType;
                    break;
                }
            }

            // An item of no registered type has no image.
            if (itemType is null) return string.Empty;

            return GetDataItemImageKey(dataItem, itemType.ItemTypeId, imageState);
        }

        private static string GetDataItemImageKey(IDataItem dataItem, ItemTypeId typeId, ImageState imageState)
        {
            switch (typeId)
            {
                case ItemTypeId.Injection:
                case ItemTypeId.ProcedureSample:
                    // Injections bypass all state logic below; their key depends only on sample
                    // type and single-injection lock.
                    return GetInjectionImageKey(dataItem as IInjection, imageState);
            }
            // Any failure while probing the item's state is swallowed and the state gathered so
            // far is used, so an unreachable item still gets an icon.
            try
            {
                if(dataItem != null && !dataItem.Deleted)
                {
                    // Active downtime wins over every other state and returns at once, before
                    // recycle-bin and legacy checks.
                    if (dataItem.IsActiveDowntime())
                    {
                        imageState |= ImageState.Inaccessible;
                        return GetTypeImageKey(typeId, imageState);
                    }

                    if (dataItem is ISubFolder folder && RecycleBin.IsRecycleBin(folder))
                    {
                        // Enumerating recycled items runs on every icon request for the bin
                        // folder.
                        return RecycleBin.GetRecycledItems(folder).Any() ? s_FullRecycleBinKey : s_EmptyRecycleBinKey;
                    }
                    if (dataItem.IsLegacy())
                        imageState |= ImageState.Legacy;
                    // Access, lock and signature states are only looked at once the data source
                    // has been opened, which avoids opening a source just to draw an icon.
                    if (dataItem.DataSource != null && dataItem.DataSource.IsAccessed())
                    {
                        // The else-if chain gives one state in this priority: inaccessible source,
                        // no access, locked, then signature status, then import state.
                        if (!dataItem.DataSource.IsAccessible())
                        {
                            imageState |= ImageState.Inaccessible;
                        }
                        else if (!dataItem.HasAccess())
                        {
                            imageState |= ImageState.Inaccessible;
                        }
                        else if (dataItem.IsLocked())
                        {
                            imageState |= ImageState.Locked;
                        }
                        else if (dataItem is ISequence sequence)
                        {
                            if (sequence.ElectronicSignature.Status == SignatureStatus.Submitted)
                            {
                                imageState |= ImageState.Submitted;
                            }
                            else if (sequence.ElectronicSignature.Status == SignatureStatus.Reviewed)
                            {
                                imageState |= ImageState.Reviewed;
                            }
                            else if (sequence.ElectronicSignature.Status == SignatureStatus.Approved ||
                                     sequence.ElectronicSignature.Status == SignatureStatus.ReviewApproved)
                            {
                                imageState |= ImageState.Approved;
                            }
                            else if (sequence.Imported)
                            {
                                if (sequence.DisplayingImportedResults)
                                {
                                    imageState |= ImageState.Imported;
                                }
                                else
                                {
                                    imageState |= ImageState.ImportedReprocessed;
                                }
                            }
                        }
                    }
                }
            }
            catch
            {
            }

            return GetTypeImageKey(typeId, imageState);
        }

        /// <summary>
        /// The result is either an existing image key or an empty string, never a key missing from
        /// the list.
        /// </summary>
        private static string GetTypeImageKey(ItemTypeId typeId, ImageState imageState)
        {
            var imageKey = FirstNameOf(typeId);

            // there is no combination of image states
            if (imageState == ImageState.Normal)
            {
                // With no state flags, only the bare type key such as "sequence" is accepted.
                return ImageList.Images.ContainsKey(imageKey) ? imageKey : string.Empty;
            }

            // otherwise, loop through all images to find the right one.
            // we're looking for the highest correspondence of states
            var bestMatchKey = imageKey;
            // The requested flags are split into names, for example Selected | Locked gives
            // ["Selected", "Locked"]; Normal is left out as it carries no name.
            var imageStateNames = Enum.GetValues(typeof(ImageState)).OfType<ImageState>()
                .Where(state => state != ImageState.Normal && (state & imageState) == state)
                .Select(state => state.ToString())
                .ToList();
            var bestMatchNumberOfStates = 0;
            foreach (var curKeyString in ImageList.Images.Keys)
            {
                var curKeyStringParts = curKeyString.Split(m_ImageStateSeparator);

                // first compare the first state
                if (curKeyStringParts[0] != imageKey)
                    continue;

                var imageNames = curKeyStringParts.Skip(1).ToList();
                // The bare type key is skipped here; it is still the fallback in bestMatchKey if
                // no state key qualifies.
                if (imageNames.Count == 0)
                    continue;

                // Calculate how many states we found
                var statesFoundCount = imageNames.Count(imageStateName => imageStateNames.Contains(imageStateName));
                // A key is usable only if every one of its states is requested: "sequence_Locked"
                // fits Selected | Locked, "sequence_Locked_Legacy" does not.
                if (statesFoundCount != imageNames.Count)
                {
                    // found not all parts
                    continue;
                }

                // got a subset
                if (statesFoundCount == imageStateNames.Count)
                {
                    // is the highest imaging state we found possible, can exit the loop now
                    bestMatchKey = curKeyString;
                    break;
                }
                // Otherwise the key covering the most requested states is kept; on a tie the first
                // key in list order stays.
                if (statesFoundCount > bestMatchNumberOfStates)
                {
                    // found one valid subset, continue looking for higher state combinations
                    bestMatchKey = curKeyString;
                    bestMatchNumberOfStates = statesFoundCount;
                }
            }

            return ImageList.Images.ContainsKey(bestMatchKey) ? bestMatchKey : string.Empty;
        }

        private static string GetInjectionImageKey(IInjection injection, ImageState imageState)
        {
            var injectionImageKey = string.Empty;
            if (injection != null)
            {
                try
                {
                    // Any failure in reading the type, such as a missing value, leaves the key
                    // empty so no image is shown.
                    var injectionType = (SampleType)(int)injection.Type.Value.Value;
                    var lockedByName = injection.SingleInjectionLocked 
                        ? m_ImageStateSeparator + m_InjectionLockedState 
                        : string.Empty;
                    // For example, a locked injection of sample type Blank gives
                    // "Injection_Blank_Locked".
                    injectionImageKey = m_InjectionImageKey + FirstNameOf(injectionType) + lockedByName;
                }
                catch
                {
                }
            }

            return ImageList.Images.ContainsKey(injectionImageKey) ? injectionImageKey : string.Empty;
        }

        private static IEnumerable<KeyValuePair<string, Image>> GetDataTypeImages()
        {
            // Use resourcemanager to get a dictionary of all images
            var resourceMan = new ResourceManager(typeof(ContainedObjectType).Namespace + ".Properties.Resources",
                typeof(ContainedObjectType).Assembly);

            // Get the resource set
            var resourceSet = resourceMan.GetResourceSet(System.Globalization.CultureInfo.InvariantCulture, true, true);

            // Iterate all the resources image
            foreach (System.Collections.DictionaryEntry entry in resourceSet)
            {
                // Get the resource name
                var resourceName = entry.Key.ToString();

                // Only resources prefixed with a known data type are used
                if (!Data.Common.ItemTypeCollection.KnownTypes.Any(itemType =>
                    resourceName.StartsWith(FirstNameOf(itemType.ItemTypeId), StringComparison.OrdinalIgnoreCase)))
                    continue;

                var image = entry.Value as Image;
                if (image == null) continue;
                yield return new KeyValuePair<string, Image>(resourceName, image);
            }
        }

        /// <summary>
        /// The name an image of a type or sample type is kept under: the first name the enumeration
        /// declares for the value (the others are aliases, and which of them ToString gives depends
        /// on the runtime).
        /// </summary>
        private static string FirstNameOf(Enum value)
        {
            return Mivotor.Chromeleon.Data.Server.DataSetExtensions.FirstNameOf(value);
        }

        #endregion

        /// <summary>
        /// These static fields are assigned before the static constructor body runs, so moving them
        /// below it in the file does not matter.
        /// </summary>
        private static readonly string s_EmptyRecycleBinKey = "EmptyRecycleBin";
        private static readonly string s_FullRecycleBinKey = "FullRecycleBin";
    }
}
