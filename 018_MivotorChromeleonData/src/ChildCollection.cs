#region +++ using directives +++
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.Reflection;

using Mivotor.Chromeleon.Data.Collections;
using Mivotor.Chromeleon.Data.Common;
#endregion

namespace Mivotor.Chromeleon.Data
{
    /// <summary>
    /// Represents a collection of child items of a folder 
    /// in a Chromeleon data base.
    /// </summary>
    /// <permission cref="System.Security.PermissionSet">
    /// This type can be used at any trust level.
    /// </permission>
    public class ChildCollection : IChildCollection
    {
        #region ++++ static constructors ++++
        /// <summary>
        /// The map from item type to list class has to exist before any instance constructor uses
        /// ListTypes.
        /// </summary>
        static ChildCollection()
        {
            s_ListTypes = new Dictionary<Type, Type>();
            RegisterListTypes();
        }
        #endregion

        #region ++++ fields ++++
        private ItemListCollection m_Lists = new ItemListCollection();
        private NestedEventForwarderCollection m_EventForwarders =
            new NestedEventForwarderCollection();
        #endregion

        #region ++++ constructors ++++
        internal ChildCollection(IParentItem parent)
        {
            m_Parent = parent;
            // One sub list is created for each relation whose parent type fits this parent. The
            // order of Lists follows the order of TypeRelations, and every flat index in this
            // class depends on that order.
            foreach (ParentChildRelation relation in DataItem.TypeRelations)
            {
                // find all child item types of the parent item instance
                if (relation.ParentType.IsInstanceOfType(parent))
                {
                    // This throws KeyNotFoundException if no list class was registered for the
                    // child type.
                    Lists.Add(CreateSubList(ListTypes[relation.ChildType], this, relation.MinCount, relation.MaxCount, relation.RelationType));
                }
            }
        }
        #endregion

        #region IEnumerable Members

        IEnumerator IEnumerable.GetEnumerator()
        {
            return ((IEnumerable<IDataItem>)this).GetEnumerator();
        }

        #endregion

        #region IEnumerable<IDataItem> Members
        /// <summary>
        /// Returns an enumerator that iterates 
        /// through the collection of items.
        /// </summary>
        /// <returns>
        /// An enumerator that can be used to iterate 
        /// through the collection of items.
        /// </returns>
        [SuppressMessage("Microsoft.Design", 
            "CA1006:DoNotNestGenericTypesInMemberSignatures",
            Justification = "Code simplicity has priority.")]
        public IEnumerator<IDataItem> GetEnumerator()
        {
            // The flat view concatenates the sub lists in the order of Lists, and IndexOf and the
            // indexer depend on that same order.
            foreach (ItemList itemList in Lists)
            {
                foreach (IDataItem item in itemList)
                {
                    yield return item;
                }
            }
        }

        #endregion

        #region ICollection<IDataItem> Members
        /// <summary>
        /// Adds an item to the child collection.
        /// </summary>
        public void Add(IDataItem item)
        {
            // The relation type Any is used here, whereas Remove and IndexOf use the item's own
            // ParentRelation.
            ItemList list = GetList(item.GetType(), ParentChildRelationType.Any);
            list.Add(item);
        }

        /// <summary>
        /// Removes all items from the collection.
        /// </summary>
        /// <exception cref="ChromeleonException">
        /// <para>
        /// The collection has a minimum item count greater than zero.
        /// </para>
        /// <para>
        /// The collection is not sortable, the operation would destroy the sort order.
        /// </para>
        /// </exception>
        /// <exception cref="InvalidOperationException">
        /// This is a read only collection.
        /// </exception>
        public void Clear()
        {
            // The lists are cleared one after another, so if a later list throws, the earlier
            // lists have already been emptied.
            foreach (ItemList itemList in Lists)
            {
                itemList.Clear();
            }
        }

        /// <summary>
        /// Determines whether the collection contains a 
        /// specific item. 
        /// </summary>
        /// <param name="item">
        /// The item to locate in the collection.
        /// </param>
        /// <returns>
        /// <see langword="true"/> if item is found 
        /// in the collection; otherwise, <see langword="false"/>.
        /// </returns>
        public bool Contains(IDataItem item)
        {
            // Containment is decided only by whether the item's parent is this collection's
            // parent, and the lists are not searched.
            return (Parent == item.Parent);
        }

        /// <summary>
        /// Copies all items of the collection to an compatible 
        /// one-dimensional array, starting at the 
        /// specified index of the target array.
        /// </summary>
        /// <param name="array">
        /// The one-dimensional array that is the destination 
        /// of the elements copied from collection. 
        /// The array must have zero-based indexing.
        /// </param>
        /// <param name="arrayIndex">
        /// The zero-based index in array at which copying begins.
        /// </param>
        public void CopyTo(IDataItem[] array, int arrayIndex)
        {
            int index = 0;
            foreach (IDataItem item in this)
            {
                // There are no bounds checks, so a target array that is too short throws
                // IndexOutOfRangeException partway through the copy.
                array[index++ + arrayIndex] = item;
            }
        }

        /// <summary>
        /// Gets the number of elements contained in the collection.
        /// </summary>
        public int Count
        {
            get
            {
                int count = 0;
                // The count is recomputed on every call, so the cost grows with the number of sub
                // lists.
                foreach (ItemList itemList in Lists)
                {
                    count += itemList.Count;
                }
                return count;
            }
        }

        /// <summary>
        /// Gets a value indicating whether the collection is read-only.
        /// </summary>
        public bool IsReadOnly
        {
            get
            {
                return false; // always false because child items can be added or removed.
            }
        }

        /// <summary>
        /// Removes the first occurrence of a specific object 
        /// from the collection.
        /// </summary>
        /// <param name="item">
        /// The item to remove from the collection.
        /// </param>
        /// <returns>
        /// Returns a value indicating if the item was found and removed.
        /// </returns>
        /// <remarks>
        /// If item is not found in the collection, the operation will fail.
        /// </remarks>
        /// <exception cref="ChromeleonException">
        /// <para>
        /// The collection is not sortable, the operation would destroy the sort order.
        /// </para>
        /// <para>
        /// Removing item would cause the collection size to drop below the specified minimum size
        /// of the collection.
        /// </para>
        /// </exception>
        /// <exception cref="InvalidOperationException">
        /// This is a read only collection.
        /// </exception>
        public bool Remove(IDataItem item)
        {
            ItemList list;
            // When no list exists for this type and relation, the method returns false instead of
            // throwing.
            bool found = TryGetList(item.GetType(), item.ParentRelation, out list);
            if (!found)
            {
                return false;
            }
            return list.Remove(item);
        }

        #endregion

        #region IList<IDataItem> Members

        /// <summary>
        /// Determines the index of a specific item in the collection.
        /// If the item could not be found the return value is -1.
        /// </summary>
        public int IndexOf(IDataItem item)
        {
            ItemList list;
            bool found = TryGetList(item.GetType(), item.ParentRelation, out list);
            if (!found)
            {
                return -1;
            }
            int index = list.IndexOf(item);
            if (index != -1)
            {
                // A local index is turned into a flat index by adding the counts of all earlier
                // lists. For example, with lists of 3 and 5 items, local index 2 in the second
                // list becomes 5.
                index += CountBeforeCollection(list);
            }
            return index;
        }

        /// <summary>
        /// Inserts an item to the collection at the specified index.
        /// </summary>
        public void Insert(int index, IDataItem item)
        {
            ItemList list = GetList(item.GetType(), ParentChildRelationType.Any);
            // This converts a flat index to a local one. An index that falls before the list's
            // start becomes negative, and the list's Insert has to reject it.
            list.Insert(index - CountBeforeCollection(list), item);
        }

        /// <summary>
        /// Removes the item at the specified index.
        /// </summary>
        /// <exception cref="ChromeleonException">
        /// <para>
        /// The collection is not sortable, the operation would destroy the sort order.
        /// </para>
        /// <para>
        /// Removing the item at the specified index would cause the collection size to drop below the specified minimum size
        /// of the collection.
        /// </para>
        /// </exception>
        /// <exception cref="InvalidOperationException">
        /// This is a read only collection.
        /// </exception>
        public void RemoveAt(int index)
        {
            foreach (ItemList itemList in Lists)
            {
                int count = itemList.Count;
                // The flat index is walked across the lists. With counts 3 and 5, index 4 skips
                // the first list, leaving 1 in the second list.
                if (index >= count)
                {
                    index -= count;
                }
                else
                {
                    itemList.RemoveAt(index);
                    return;
                }
            }
            // This is reached when the index is at least Count. A negative index is passed
            // straight into the first list.
            throw new ArgumentOutOfRangeException("index");
        }

        /// <summary>
        /// Gets or sets the IDataItem 
        /// at a specified index.
        /// </summary>
        public IDataItem this[int index]
        {
            get
            {
                foreach (ItemList itemList in Lists)
                {
                    int count = itemList.Count;
                    if (index >= count)
                    {
                        index -= count;
                    }
                    else
                    {
                        return itemList[index];
                    }
                }
                throw new ArgumentOutOfRangeException("index");
            }
            set
            {
                foreach (ItemList itemList in Lists)
                {
                    int count = itemList.Count;
                    if (index >= count)
                    {
                        index -= count;
                    }
                    else
                    {
                        itemList[index] = value;
                        return;
                    }
                }
                throw new ArgumentOutOfRangeException("index");
            }
        }
        #endregion

        #region IChildCollection Members

        /// <summary>
        /// Determines whether the collection contains an 
        /// item with a specific name.
        /// </summary>
        /// <returns>
        /// <see langword="true"/> if an item with the specified name is found 
        /// in the collection; otherwise, <see langword="false"/>.
        /// </returns>
        public bool Contains(string name, Type type, ParentChildRelationType relationType)
        {
            ItemList list;
            // The found flag is ignored here, and a null list is taken to mean that no list exists
            // for this type and relation.
            TryGetList(type, relationType, out list);
            if (list == null)
                return false;

            return list.ContainsKey(name);
        }

        /// <summary>
        /// Attempts to get the item from the collection, and returns a value
        /// that indicates whether the item was found.
        /// </summary>
        /// <param name="name">The name of the element that should be returned</param>
        /// <param name="type">The type of which the element should be</param>
        /// <param name="relationType">The relation used when searching for the item</param>
        /// <param name="item">The element that has been found</param>
        /// <returns>True if an item with the given name and type could be found</returns>
        public bool TryGetValue(string name, Type type, ParentChildRelationType relationType, out IDataItem item)
        {
            ItemList list;
            TryGetList(type, relationType, out list);
            if (list == null)
            {
                item = null;
                return false;
            }
           
            return list.TryGetValue(name, out item);
        }

        /// <summary>
        /// Gets the IDataItem 
        /// at a specified name of the specified type.
        /// </summary>
        public IDataItem this[string name, Type type, ParentChildRelationType relationType]
        {
            get
            {
                // Unlike TryGetValue, this throws ArgumentException when no list exists for the
                // type.
                return GetList(type, relationType)[name];
            }
        }

        /// <summary>
        /// Removes the first item of the specified type with a 
        /// specific name from the collection.
        /// </summary>
        /// <param name="name">
        /// The name of the item to remove from the collection.
        /// </param>
        /// <param name="type">
        /// The type of the item to remove from the collection.
        /// </param>
        /// <param name="relationType">
        /// Only the specified <see cref="P:Mivotor.Chromeleon.Data.Common.ParentChildRelation.RelationType"/> is used as key to the item.
        /// </param>
        /// <returns>
        /// Returns a value indicating if the item was found and removed.
        /// </returns>
        /// <remarks>
        /// If the item is not found in the collection, the operation will fail.
        /// </remarks>
        /// <exception cref="ChromeleonException">
        /// <para>
        /// The collection is not sortable, the operation would destroy the sort order.
        /// </para>
        /// <para>
        /// Removing the item would cause the collection size to drop below the specified minimum size
        /// of the collection.
        /// </para>
        /// </exception>
        /// <exception cref="InvalidOperationException">
        /// This is a read only collection.
        /// </exception>
        public bool Remove(string name, Type type, ParentChildRelationType relationType)
        {
            ItemList list;
            TryGetList(type, relationType, out list);
            if (list == null)
            {
                return false;
            }
            return list.Remove(name);
        }

        #endregion
        
        #region ++++ methods ++++

        /// <summary>
        /// Gets the list of child data source hosts.
        /// </summary>
        public IDataSourceHostList DataSourceHosts
        {
            get
            {
                return (IDataSourceHostList)GetList(
                    typeof(IDataSourceHost), ParentChildRelationType.Any);
            }
        }

        /// <summary>
        /// Gets the list of child data sources.
        /// </summary>
        public IDataSourceList DataSources
        {
            get
            {
                // These typed accessors cast to a concrete list class, so each one throws if the
                // registered list for that type is a different class.
                return (DataSourceList)GetList(
                    typeof(IDataSource), ParentChildRelationType.Any);
            }
        }

        /// <summary>
        /// Gets the list of child sub folders.
        /// </summary>
        public IFolderList Folders
        {
            get
            {
                return (FolderList)GetList(
                    typeof(ISubFolder), ParentChildRelationType.Any);
            }
        }

        /// <summary>
        /// Gets the list of child sequences.
        /// </summary>
        public ISequenceList Sequences
        {
            get
            {
                return (SequenceList)GetList(
                    typeof(ISequence), ParentChildRelationType.Any);
            }
        }

        /// <summary>
        /// Gets the list of child injections.
        /// </summary>
        public IInjectionList Injections
        {
            get
            {
                return (InjectionList)GetList(
                    typeof(IInjection), ParentChildRelationType.Any);
            }
        }

        /// <summary>
        /// Gets the list of child InjectionQueryDataItems.
        /// </summary>
        public IInjectionQueryDataItemList InjectionQueryDataItems
        {
            get
            {
                return (InjectionQueryDataItemList)GetList(
                    typeof(IInjectionQueryDataItem), ParentChildRelationType.Any);
            }
        }

        /// <summary>
        /// Gets the list of child procedure samples.
        /// </summary>
        public IProcedureSampleList ProcedureSamples
        {
            get
            {
                return (IProcedureSampleList)GetList(
                    typeof(IProcedureSample), ParentChildRelationType.Any);
            }
        }

        /// <summary>
        /// Gets the list of child processing methods.
        /// </summary>
        public IProcessingMethodList ProcessingMethods
        {
            get
            {
                return (ProcessingMethodList)GetList(
                    typeof(IProcessingMethod), ParentChildRelationType.Any);
            }
        }

        /// <summary>
        /// Gets the list of child instrument methods.
        /// </summary>
        public IInstrumentMethodList InstrumentMethods
        {
            get
            {
                return (InstrumentMethodList)GetList(
                    typeof(IInstrumentMethod), ParentChildRelationType.Any);
            }
        }

        /// <summary>
        /// Gets the list of child report definitions.
        /// </summary>
        public IReportDefinitionList ReportDefinitions
        {
            get
            {
                return (ReportDefinitionList)GetList(
                    typeof(IReportDefinition), ParentChildRelationType.Any);
            }
        }

        /// <summary>
        /// Gets the list of child data presentation layouts.
        /// </summary>
        public IDataPresentationLayoutList DataPresentationLayouts
        {
            get
            {
                return (DataPresentationLayoutList)GetList(
                    typeof(IDataPresentationLayout), ParentChildRelationType.Any);
            }
        }

        /// <summary>
        /// Gets the list of child spectra libraries.
        /// </summary>
        public ISpectraLibraryList SpectraLibraries
        {
            get
            {
                return (SpectraLibraryList)GetList(
                    typeof(ISpectraLibrary), ParentChildRelationType.Any);
            }
        }

        /// <summary>
        /// Gets the list of child reference spectra.
        /// </summary>
        public IReferenceSpectraList ReferenceSpectra
        {
            get
            {
                return (ReferenceSpectraList)GetList(
                    typeof(IReferenceSpectrum), ParentChildRelationType.Any);
            }
        }

        /// <summary>
        /// Gets the list of child library spectra.
        /// </summary>
        public ILibrarySpectraList LibrarySpectra
        {
            get
            {
                return (LibrarySpectraList)GetList(
                    typeof(ILibrarySpectrum), ParentChildRelationType.Any);
            }
        }

        /// <summary>
        /// Gets the list of child signals.
        /// </summary>
        public ISignalList Signals
        {
            get
            {
                return (SignalList)GetList(
                    typeof(ISignal), ParentChildRelationType.Any);
            }
        }

        /// <summary>
        /// Gets the list of child audit trails.
        /// </summary>
        public IAuditTrailList AuditTrails
        {
            get
            {
                return (AuditTrailList)GetList(
                    typeof(IAuditTrail), ParentChildRelationType.Any);
            }
        }

        /// <summary>
        /// Gets the list of child spectral fields.
        /// </summary>
        public ISpectralFieldList SpectralFields
        {
            get
            {
                return (SpectralFieldList)GetList(
                    typeof(ISpectralField), ParentChildRelationType.Any);
            }
        }

        /// <summary>
        /// Gets the list of child MS raw items.
        /// </summary>
        public IMSRawItemList MSRawItems
        {
            get
            {
                // The name is fully qualified to pick this MSRawItemList among the imported
                // namespaces.
                return (Mivotor.Chromeleon.Data.Collections.MSRawItemList)GetList(
                    typeof(IMSRawItem), ParentChildRelationType.Any);
            }
        }

        /// <summary>
        /// Gets the list of child chromatograms.
        /// </summary>
        public IChromatogramList Chromatograms
        {
            get
            {
                return (ChromatogramList)GetList(
                    typeof(IChromatogram), ParentChildRelationType.Any);
            }
        }

        /// <summary>
        /// Gets the sequence definition list.
        /// </summary>
        public ISequenceDefinitionList SequenceDefinitions
        {
            get
            {
                return (ISequenceDefinitionList)GetList(
                    typeof(ISequenceDefinition), ParentChildRelationType.Any);
            }
        }

        /// <summary>
        /// Gets the sequence layout list.
        /// </summary>
        public ISequenceLayoutList SequenceLayouts
        {
            get
            {
                return (ISequenceLayoutList)GetList(
                    typeof(ISequenceLayout), ParentChildRelationType.Any);
            }
        }

        /// <summary>
        /// Gets the list of child associated files.
        /// </summary>
        public IAssociatedFileList AssociatedFiles
        {
            get
            {
                return (IAssociatedFileList)GetList(
                    typeof(IAssociatedFile), ParentChildRelationType.Any);
            }
        }

        /// <summary>
        /// Gets the list of child associated procedures.
        /// </summary>
        public IProcedureList Procedures
        {
            get
            {
                return (IProcedureList)GetList(
                    typeof(IProcedure), ParentChildRelationType.Any);
            }
        }

        /// <summary>
        /// Gets the list of child electronic reports.
        /// </summary>
        public IElectronicReportList ElectronicReports
        {
            get
            {
                return (IElectronicReportList)GetList(
                    typeof(IElectronicReport), ParentChildRelationType.Any);
            }
        }

        /// <summary>
        /// Gets the list of child electronic injection reports.
        /// </summary>
        public IElectronicInjectionReportList InjectionReports
        {
            get
            {
                return (IElectronicInjectionReportList)GetList(
                    typeof(IElectronicInjectionReport), ParentChildRelationType.Any);
            }
        }

        /// <summary>
        /// Gets the list of child <see cref="ICustomRawItem"/>s.
        /// </summary>
        public ICustomRawItemList CustomRawItems
        {
            get
            {
                return (CustomRawItemList)GetList(
                    typeof(ICustomRawItem), ParentChildRelationType.Any);
            }
        }

        /// <summary>
        /// Gets the internal list of the sub CollectionLists on this
        /// ChildList.
        /// </summary>
        internal ItemListCollection Lists
        {
            get
            {
                return m_Lists;
            }
        }

        /// <summary>
        /// Gets the sub CollectionListOfType based on item type.
        /// </summary>
        /// <param name="type">
        /// Type of the item to search for.
        /// </param>
        internal ItemList GetList(Type type,ParentChildRelationType relationType)
        {
            ItemList list = null;
            bool found = TryGetList(type, relationType, out list);
            if(!found)
            {
                // Callers depend on this exception to reject an item type that has no list under
                // this parent.
                throw new ArgumentException("This item type cannot be contained in this collection.");
            }
            return list;
        }

        /// <summary>
        /// Gets the list of data source hosts.
        /// </summary>
        internal DataSourceHostList Hosts
        {
            get
            {
                return (DataSourceHostList)GetList(
                    typeof(IDataSourceHost), ParentChildRelationType.Any);
            }
        }

        /// <summary>
        /// Gets the parent item of the child collection.
        /// </summary>
        internal IParentItem Parent
        {
            get { return m_Parent; }
        }

        /// <summary>
        ///  Gets the collection of <see cref="NestedEventForwarder"/> for this
        ///  collection.
        /// </summary>
        internal NestedEventForwarderCollection EventForwarders
        {
            get { return m_EventForwarders; }
        }

        /// <summary>
        /// Adds a new item that has been fetched from save storage, avoid pending creation.
        /// </summary>
        /// <param name="item">
        ///  new item.
        /// </param>
        internal void AddInternal(IDataItem item)
        {
            // The item's own relation type is used here, so an item under a specific relation
            // reaches exactly that list.
            ItemList list = GetList(item.GetType(), item.ParentRelation);
            list.AddInternal(item);
        }

        /// <summary>
        /// Remove an item that has been fetched from save storage, avoid pending modification.
        /// </summary>
        /// <param name="item">
        ///  new item to remove.
        /// </param>
        internal bool RemoveInternal(IDataItem item)
        {
            ItemList list = GetList(item.GetType(), item.ParentRelation);
            return list.RemoveInternal(item);
        }

        /// <summary>
        /// Changes the key of an item removing and reinserting that item.
        /// </summary>
        /// <param name="item">
        ///  the item.
        /// </param>
        internal void ChangeItemKey(IDataItem item, string newKey)
        {
            ItemList list = GetList(item.GetType(), item.ParentRelation);
            // The list rekeys the item itself, so its name-based lookup stays consistent.
            list.ChangeItemKey(item, newKey);
        }

        /// <summary>
        ///  Gets or sets the last transaction number when content of this container was updated.
        /// </summary>
        internal long LastTransactionNumber
        {
            get;
            set;
        }

        /// <summary>
        /// Holds the transaction number of the last reload of content from database.
        /// </summary>
        internal long LastReloadTransactionNumber
        {
            get;
            set;
        }

        /// <summary>
        /// <see cref="DataItem.MayBeOutdated"/>.
        /// </summary>
        internal bool MayBeOutdated
        {
            get { return m_MayBeOutdated; }
            set { m_MayBeOutdated = value; }
        }

        /// <summary>
        /// Attempts to get a list of a specified type, and returns a value
        /// that indicates whether the list was found.
        /// </summary>
        /// <param name="type">Type of the element that should be returned</param>
        /// <param name="relationType">The relation <see cref="ParentChildRelationType"/> that should apply to the child</param>
        /// <param name="list">The resulting list of the specified type.</param>
        /// <returns>Returns true if a list of the given type could be found</returns>
        private bool TryGetList(Type type, ParentChildRelationType relationType, out ItemList list)
        {
            // Any concrete type is mapped to its registered interface type first. A type missing
            // from KnownTypes throws KeyNotFoundException instead of returning false.
            return Lists.TryGetValue(ItemTypeCollection.KnownTypes[type].InterfaceType, relationType, out list);
        }

        /// <summary>
        /// Calculates the internal position of the collection,
        /// by querying the item count prior to it.
        /// </summary>
        /// <returns>
        /// Returns the back index that translates the collection internal index
        /// to a item collection index.
        /// </returns>
        private int CountBeforeCollection(ItemList collection)
        {
            int count = 0;
            foreach (ItemList itemList in Lists)
            {
                if (collection == itemList)
                {
                    return count;
                }
                count += itemList.Count;
            }
            // The list must be one of this collection's own lists, and a foreign list is rejected
            // here.
            throw new ArgumentException("The requested collection is not present in the collections collection.");
        }

        /// <summary>
        /// The warehouse that handles all kinds of child collections
        /// registered by using "RegisterListTypes"
        /// </summary>
        private static Dictionary<Type, Type> ListTypes
        {
            get { return s_ListTypes; }
        }

        /// <summary>
        /// Collects all known data item types and places them into a 
        /// dictionary within the ChildCollection.
        /// </summary>
        private static void RegisterListTypes()
        {
            // Only assemblies that define known item types are scanned, and each assembly is
            // scanned once.
            List<Assembly> knownAssemblies = new List<Assembly>();
            foreach (ItemType itemType in ItemTypeCollection.KnownTypes)
            {
                Assembly itemTypeAssembly = itemType.ClassType.Assembly;
                if (!knownAssemblies.Contains(itemTypeAssembly))
                {
                    knownAssemblies.Add(itemTypeAssembly);
                }
            }
            foreach (Assembly asm in knownAssemblies)
            {
                foreach (Type type in asm.GetTypes())
                {
                    // Abstract bases such as SortableItemList are skipped because they cannot be
                    // constructed.
                    if (type.IsClass && type.IsAbstract == false)
                    {
                        if (IsListType(type))
                        {
                            // A throwaway instance is built with no master collection, just to
                            // read which item type the list holds. List constructors must
                            // therefore accept a null master.
                            ItemList tmpList=CreateSubList(type,null,0,int.MaxValue, ParentChildRelationType.Any);
                            Type conatinedType = tmpList.Type;
                            // Dictionary.Add throws if two list classes hold the same item type,
                            // which would fail the static constructor and make ChildCollection
                            // unusable.
                            ListTypes.Add(conatinedType,type);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Creates a ItemList of the specified type using the specific constructor for this
        /// use.
        /// </summary>
        /// <param name="listType">
        /// The type of the ItemList to create.
        /// </param>
        /// <param name="masterCollection">
        /// Collection to pass to the constructor.
        /// </param>
        /// <returns>
        /// An ItemList of the specified type.
        /// </returns>
        private static ItemList CreateSubList(Type listType, ChildCollection masterCollection, int minCount, int maxCount, ParentChildRelationType relationType)
        {
            Type[] param = { typeof(ChildCollection), typeof(int), typeof(int), typeof(ParentChildRelationType) };
            // Only non-public instance constructors are matched, so a public constructor with the
            // same parameters would not be found.
            ConstructorInfo constructor =
                listType.GetConstructor(BindingFlags.Instance | BindingFlags.NonPublic, null, param, null);
            if (constructor == null)
            {
                throw new InvalidOperationException(
                    String.Format(CultureInfo.CurrentCulture, ErrorMessages.MissingConstructorInItemCollectionType, listType));
            }
            object[] arguments = { masterCollection, minCount, maxCount, relationType };
            ItemList list = (ItemList)constructor.Invoke(arguments);
            return list;
        }

        /// <summary>
        /// Checks if a type is a realization of the generic ItemList class
        /// </summary>
        /// <param name="type">The type to check.</param>
        /// <returns>True if the ItemList is in the class hierarchy.</returns>
        private static bool IsListType(Type type)
        {
            Type itemListType = typeof(ItemList);
            if (type == itemListType)
            {
                return true;
            }
            Type baseType = type.BaseType;
            if (baseType == null)
            {
                return false;
            }
            else
            {
                // The base chain is walked recursively until ItemList is found or there is no base
                // type left.
                return IsListType(baseType);
            }
        }
        #endregion

        #region ++++ static fields ++++
        private static Dictionary<Type, Type> s_ListTypes;
        #endregion
        #region ++++ fields ++++
        private IParentItem m_Parent;
        private bool m_MayBeOutdated;
        #endregion
    }
}
