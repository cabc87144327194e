using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using Mivotor.Chromeleon.Data.Common;
using Mivotor.Chromeleon.Data.Common.Replication.Contracts.Data;
using Mivotor.Chromeleon.Data.Properties;
using Mivotor.Chromeleon.Data.Server;
using JetBrains.Annotations;
using log4net;

namespace Mivotor.Chromeleon.Data.Replication
{
    /// <summary>
    /// Responsible to create an <see cref="ItemIdCopyIdPathMap"/>.
    /// </summary>
    internal class ItemIdCopyIdPathMapCreator
    {
        private static readonly ILog s_Log = LogManager.GetLogger( typeof ( ItemIdCopyIdPathMapCreator ) );
        private readonly IEnumerable<IDataItem> m_DataItems;
        private readonly IDictionary<DataItem, ItemTransactionOptions> m_SavedItemsAndOptions;
        private readonly SaveCommand m_Command;
        private readonly IDataItem m_RootSequence;

        /// <summary>
        /// Creates the ItemIdCopyIdPathMapCreator.
        /// </summary>
        public ItemIdCopyIdPathMapCreator(ItemIdCopyIdPathMapCreatorParams itemIdCopyIdPathMapCreatorParams)        
        {
            m_DataItems = itemIdCopyIdPathMapCreatorParams.DataItems;
            m_SavedItemsAndOptions = itemIdCopyIdPathMapCreatorParams.SavedItemsAndOptions;
            m_Command = itemIdCopyIdPathMapCreatorParams.Command;
            m_RootSequence = itemIdCopyIdPathMapCreatorParams.RootSequence;
        }


        /// <summary>
        /// Creates an ItemIdCopyIdPathMap for a list of IDataItems. Items which are resolved during saving.
        /// </summary>
        /// <remarks>
        /// Deleted items are only resolved by its id. deleted with it underlying items are recursivly handled
        /// by the deleted parent item.
        /// </remarks>
        /// <returns>An ItemIdCopyIdPathMap where the entries are without ContainerItemId's.</returns>
        public ItemIdCopyIdPathMap Create(DbConnectionAdapter dbConnectionAdapter )
        {                       
            // Works on the fields captured at construction, so calling this twice resolves the
            // same command again, and the last resolver may hit the database again.
            return CreateItemIdCopyIdPathMap(m_DataItems, m_SavedItemsAndOptions, m_Command, m_RootSequence, dbConnectionAdapter );
        }


        /// <summary>
        /// Resolves the a certain item id to its <see cref="IDataItem"/>, which represents the item during copying.
        /// </summary>
        /// <param name="itemId">The item id which should be resolved.</param>
        /// <param name="itemTypeId">The item type id of the item.</param>
        /// <param name="itemIdResolverList">A list of resolvers which are used to resolve the item id.</param>
        /// <returns>The item which represents the item during copying.</returns>
        private static IDataItem ResolveItemId( Guid itemId, ItemTypeId itemTypeId, IEnumerable<IItemIdResolver> itemIdResolverList )
        {
            IDataItem dataItem = null;
            foreach (IItemIdResolver resolver in itemIdResolverList)
            {
                dataItem = resolver.Resolve(itemId, itemTypeId);
                if ( dataItem != null )
                {
                    break;
                }
            }
            return dataItem;
        }        

        /// <summary>
        /// Creates an ItemIdCopyIdPathMap for a list of IDataItems. Items which are resolved during saving.
        /// </summary>
        /// <exception cref="ArgumentNullException">In case <paramref name="savedItemsAndOptions"/> or <paramref name="command"/> is null.</exception>
        /// <exception cref="InvalidOperationException">In case a entry can not be created in the copy id map.</exception>
        /// <returns>An ItemIdCopyIdPathMap where the entries are without ContainerItemId's.</returns>
        private static ItemIdCopyIdPathMap CreateItemIdCopyIdPathMap( IEnumerable<IDataItem> dataItems,
                                                                     [NotNull]IDictionary<DataItem, ItemTransactionOptions> savedItemsAndOptions, 
                                                                     [NotNull]SaveCommand command, 
                                                                     IDataItem rootSequence,
                                                                     DbConnectionAdapter dbConnectionAdapter  )
        {
            // The null checks run before the stopwatch and extraction, so a bad argument leaves no
            // partial work.
            if (savedItemsAndOptions == null)
            {
                throw new ArgumentNullException( "savedItemsAndOptions" );
            }

            if (command == null)
            {
                throw new ArgumentNullException( "command" );
            }

            var watch = new Stopwatch();
            watch.Start();

            var copyIdPathMap = new ItemIdCopyIdPathMap();
            
            var extractor = new SaveCommandItemIdExtractor(command);           
            // Get all item ids referenced in command
            IEnumerable<SaveCommandItemId> itemIdTypeIdPairs = extractor.Extract();         
            // Materialized once so the resolver holds a stable array and a lazy sequence is not
            // enumerated again.
            IDataItem[] dataItemArray = dataItems as IDataItem[] ?? dataItems.ToArray();

            // Will resolve an item id to an IDataItem, starting from the first to the last.
            var itemIdResolverList = new List<IItemIdResolver>
            {
                new SaveItemsItemIdResolver(dataItemArray),
                new SaveItemsAndOptionsItemIdResolver(savedItemsAndOptions),                
                // This should be the last resolver. GetItemViaItemCacheIdResolver because it will load data, 
                // which is not in the IDataItem[] list.               
                new GetItemViaItemCacheIdResolver(dbConnectionAdapter)
            };
         
            // Set only when an entry for the root sequence itself was added, so the root is not
            // added twice below.
            bool isRootSequenceInCatch = false;
            foreach (SaveCommandItemId itemIdTypeIdPair in itemIdTypeIdPairs)
            {
                // rootSequence is dereferenced inside this loop for each added entry, so it must
                // not be null when any entry is created.
                IDataItem dataItem = ResolveItemId(itemIdTypeIdPair.ItemId, itemIdTypeIdPair.ItemTypeId, itemIdResolverList);                
                if ( dataItem != null )
                {                    
                    ItemIdCopyIdPathMapEntry entryPath;                   
                    // An item both inserted and deleted in the same save gets no entry and only a
                    // log line.
                    if ( ! (dataItem.Inserted && dataItem.Deleted ))
                    {
                        entryPath = CreateEntry(dataItem);
                        if ( entryPath != null )
                        {
                            copyIdPathMap.Add(entryPath);
                            // check if the root sequence is in the list
                            if (itemIdTypeIdPair.ItemId == rootSequence.Id && dataItem.Id == rootSequence.Id)
                            {
                                isRootSequenceInCatch = true;                                
                            }
                        }
                        else
                        {
                            s_Log.DebugFormat("Null copyIdPath ItemId entry for item :{0}.", dataItem.Url);                            
                        }
                    }
                    else
                    {
                        s_Log.DebugFormat("Skipped copyIdPath ItemId entry creation for item :{0}; because this item is Inserted: {2} and Deleted: {1}.", dataItem.Url, dataItem.Deleted, dataItem.Inserted);                        
                    }
                }
                else
                {                    
                    // An id no resolver could find aborts the whole map instead of leaving a gap.
                    throw new InvalidOperationException( string.Format( Resources.ItemIdCopyIdPathMapCreator_CreateItemIdCopyIdPathMap_Could_not_create_an_ItemIdCopyIdMapEntry_for_itemid___0__, itemIdTypeIdPair.ItemId ) );                    
                }
            }

            // Ensures the map always holds the root sequence; failing to build its entry aborts
            // like an unresolved id.
            if (!isRootSequenceInCatch)
            {
                ItemIdCopyIdPathMapEntry entry = CreateEntry(rootSequence);
                if (entry == null)
                {
                    throw new InvalidOperationException(string.Format( Resources.ItemIdCopyIdPathMapCreator_CreateItemIdCopyIdPathMap_Could_not_create_an_ItemIdCopyIdMapEntry_for_itemid___0__, rootSequence.Id));
                }
                copyIdPathMap.Add(entry);
            }

            watch.Stop();
            s_Log.DebugFormat("CreateItemIdCopyIdPathMap: {0} ms", watch.ElapsedMilliseconds);

            return copyIdPathMap;
        }


        /// <summary>
        /// Creates an <see cref="ItemIdCopyIdPathMapEntry"/> without an ContainerItemId.
        /// </summary>
        /// <remarks>
        /// The ParentId is always accurate due to the the commited tree, but the ContainerItemId might be outdated.  
        /// </remarks>
        /// <exception cref="InvalidOperationException">In case the item is deleted and the old parent can not be loaded.</exception>
        /// <param name="dataItem">The <see cref="IDataItem"/> which should be transformed.</param>
        /// <returns>An <see cref="ItemIdCopyIdPathMapEntry"/> without an ContainerItemId.</returns>
        private static ItemIdCopyIdPathMapEntry CreateEntry(IDataItem dataItem)
        {
            if (dataItem == null)
            {
                return null;
            }
            
            // The indexer throws if the runtime type of the item is not registered as a known
            // type.
            ItemType itemType = Common.ItemTypeCollection.KnownTypes[dataItem.GetType()];
            var entry = new ItemIdCopyIdPathMapEntry(dataItem.Id, itemType.ItemTypeId );
            if ( dataItem.Deleted )
            {
                // Only a DataItem can carry an old parent; any other deleted item falls through to
                // the recursion check.
                IParentItem oldParent = GetOldParent(dataItem);
                if (oldParent != null)
                {
                    // Create a path for deleted item, because Deleted.Path would return a path with deleted item name.
                    entry.SetPathOfDeletedItem(dataItem, oldParent);
                }
                else
                {
                    // A recursively deleted child is skipped here because the deleted parent's
                    // entry covers it.
                    if ( IsHandledRecursivly( dataItem ) )
                    {
                        s_Log.DebugFormat("Skipped copyIdPath ItemId entry creation for item :{0}; because this item is Deleted recursivly: {1}.", dataItem.Url, dataItem.Deleted);
                        return null;
                    }                    
                    // A deleted item that is neither placed under an old parent nor covered
                    // recursively cannot get a path.
                    throw new InvalidOperationException( Resources.ItemIdCopyIdPathMapCreator_CreateEntry_Cannot_load_the_previous_parent_of_an_deleted_item_ );
                }
            }
            else
            {
                entry.SetPath(dataItem);
            }
            return entry;
        }


        /// <summary>
        /// Deleted items are either handled recursivly by there deleted parents or must be loaded by it id.
        /// </summary>        
        /// <returns>True if the item is handled recursivly, otherwise false.</returns>
        private static bool IsHandledRecursivly( IDataItem dataItem )
        {      
            // Items that are not DataItem instances are never treated as handled recursively.
            DataItem item = dataItem as DataItem;
            return item != null && item.Recursive;
        }


        /// <summary>
        /// Retrieves the parent item of the <see cref="IDataItem"/>, during the commited tree.
        /// </summary>
        private static IParentItem GetOldParent(IDataItem dataItem)
        {
            DataItem saveCommandItem = dataItem as DataItem;
            if (saveCommandItem == null )
            {
                return null;
            }
            // Returns the parent from the committed tree, which may be null.
            return saveCommandItem.OldParent;
        }        
    }

    /// <summary>
    /// Holds the entire state of command executing  
    /// </summary>
    public class ItemIdCopyIdPathMapCreatorParams
    {
        private readonly IEnumerable<IDataItem> m_DataItems; 
        private readonly IDictionary< DataItem, ItemTransactionOptions >  m_SavedItemsAndOptions;
        private readonly SaveCommand m_Command;
        private readonly IDataItem m_RootSequence;
        

        /// <summary>
        /// Stores the arguments as given, with no null checks; the creator validates the dictionary
        /// and command later.
        /// </summary>
        public ItemIdCopyIdPathMapCreatorParams(IEnumerable<IDataItem> dataItems, IDictionary<DataItem, ItemTransactionOptions> savedItemsAndOptions, SaveCommand command, IDataItem rootSequence)
        {
            m_DataItems = dataItems;
            m_SavedItemsAndOptions = savedItemsAndOptions;
            m_Command = command;
            m_RootSequence = rootSequence;            
        }

        public IEnumerable<IDataItem> DataItems
        {
            get { return m_DataItems; }
        }

        public IDictionary<DataItem, ItemTransactionOptions> SavedItemsAndOptions
        {
            get { return m_SavedItemsAndOptions; }
        }

        public SaveCommand Command
        {
            get { return m_Command; }
        }

        public IDataItem RootSequence
        {
            get { return m_RootSequence; }
        }                
    }
}
