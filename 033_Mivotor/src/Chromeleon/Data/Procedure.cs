using System;
using System.Collections.Generic;
using System.Linq;

using Mivotor.Chromeleon.Common;
using Mivotor.Chromeleon.Common.DataTypes;
using Mivotor.Chromeleon.Data.Common;
using Mivotor.Chromeleon.Data.Server;
using Mivotor.Common.Globalization;
using Mivotor.Common.Serialization;

using PerformanceTimer = Mivotor.Chromeleon.Data.Common.PerformanceTimer;


namespace Mivotor.Chromeleon.Data
{
    /// <summary>
    /// Defines the data type IType associated with the fields of a procedure.
    /// </summary>
    public static class ProcedureDefaults
    {
        /// <summary>
        /// The name used internally to register all default types for all fields of a procedure.
        /// </summary>
        public const string ProcedureProperties = "ProcedureProperties";

        /// <summary>
        /// Built once in the static constructor and read through FieldTypes; after that it is never
        /// replaced.
        /// </summary>
        static ReadOnlyDictionary<string, ReadOnlyDictionary<string, IType>> m_DefaultTypes;

        static ProcedureDefaults()
        {
            //just a list of default types without any types defined here.
            Dictionary<string, IType> defaultTypes = new Dictionary<string, IType>();
            // The dictionary passed in is empty and CreateFieldTypes never reads it, so every
            // default type comes from CreateFieldTypes itself.
            m_DefaultTypes = CreateFieldTypes(defaultTypes);
        }

        //helperFunction creates type of general parameters and stores them with the fieldname
        static ReadOnlyDictionary<string, ReadOnlyDictionary<string, IType>> CreateFieldTypes(Dictionary<string, IType> parameterTypes)
        {
            TypeNumeric typeOfNumberOfInjection = null;
            TypeString typeOfType = null;
            DiscreteValueCollection<string> procedureTypes = null;
            Dictionary<string, IType> typeList = null;

            Dictionary<string, ReadOnlyDictionary<string, IType>> defaultTypes = new Dictionary<string, ReadOnlyDictionary<string, IType>>();

            procedureTypes = new DiscreteValueCollection<string>(EnumLocalizationService.Instance);
            // Each ProcedureType name is used as both the stored value and the display key, so
            // renaming an enum member changes the stored strings.
            foreach (ProcedureType value in Enum.GetValues(typeof(ProcedureType)))
                procedureTypes.Add(new DiscreteValue<string>(value.ToString(), value.ToString()));
            // A string of at most 255 characters, restricted to the procedure type names, with
            // General as its default.
            typeOfType = new TypeString(255, ProcedureType.General.ToString(), procedureTypes, false, false, false);

            typeList = new Dictionary<string, IType>();
            typeList.Add(nameof(Procedure.Type), typeOfType);
            defaultTypes.Add(ProcedureDefaults.ProcedureProperties, new ReadOnlyDictionary<string, IType>(typeList));

            // The injection count ranges from 1 to 100, defaults to 1 and has no decimals, so 0 or
            // 101 falls outside the range.
            typeOfNumberOfInjection = new TypeNumeric(new Range<double>(1, 100), 1, 0, string.Empty, false, false);

            typeList = new Dictionary<string, IType>();
            typeList.Add("NumberOfInjections", typeOfNumberOfInjection);
            // This entry is stored under "NumberOfInjections" and not under ProcedureProperties,
            // so callers have to look it up by that key.
            defaultTypes.Add("NumberOfInjections", new ReadOnlyDictionary<string, IType>(typeList));

            return new ReadOnlyDictionary<string, ReadOnlyDictionary<string, IType>>(defaultTypes);
        }

        /// <summary>
        /// Clones all types of a field stored under a defined name.
        /// </summary>
        /// <param name="fieldname">The key used to store the type.</param>
        /// <returns>A dictionary of all types available for a procedure field.</returns>
        internal static Dictionary<string, IType> CloneTypes(string fieldname)
        {
            Dictionary<string, IType> clone = new Dictionary<string, IType>();
            // An unknown field name throws KeyNotFoundException from the indexer.
            ReadOnlyDictionary<string, IType> types = FieldTypes[fieldname];
            foreach (KeyValuePair<string, IType> item in types)
                clone.Add(item.Key, item.Value.Clone() as IType);
            return clone;
        }

        public static ReadOnlyDictionary<string, ReadOnlyDictionary<string, IType>> FieldTypes
        {
            get { return m_DefaultTypes; }
        }

    }
    /// <summary>
    /// A procedure is a sequence that is run repeatedly to measure chromatograms at predefined time intervals.
    /// </summary>
    [CmDataContract(KnownTypes = "GetKnownTypes")]
    [GlobalizedType(BaseName = "Mivotor.Chromeleon.Data.Properties.ProcedureResources")]
    public class Procedure : ParentItem<ProcedureData>, IProcedure
    {
        #region -   Public Members   --------------------------------------------------------------

        /// <summary>
        /// The name used to identify the "SequenceDefinition" property.
        /// </summary>
        public const string PropertySequenceDefinition = "SequenceDefinition";

        /// <summary>
        /// The name used to identify the "Description" property.
        /// </summary>
        public const string PropertyDescription = "Description";

        /// <summary>
        /// The name used to identify the "ShowDescriptionAtLaunch" property.
        /// </summary>
        public const string PropertyShowDescriptionAtLaunch = "ShowDescriptionAtLaunch";

        /// <summary>
        /// The name used to identify the "Tags" property.
        /// </summary>
        public const string PropertyTags = "Tags";

        /// <summary>
        /// The name used to identify the "State" property.
        /// </summary>
        public const string PropertyState = "State";

        /// <summary>
        /// The name used to identify the "Type" property.
        /// </summary>
        public const string PropertyType = nameof(Procedure.Type);

        #endregion  -   Public Members  -------------------------------------------------------------

        /// <summary>
        /// Not read by any member here.
        /// </summary>
        internal const string BackupRestoreCallbackCondition = "FireCallback";

        #region -   Construction  -----------------------------------------------------------------

        /// <summary>
        /// Initializes an empty instance.
        /// </summary>
        Procedure() : base(string.Empty)
        {
            // The data has to exist before Children is used, because the sequence definition list
            // is reached through it.
            CreateData();

            if (this.Children.SequenceDefinitions == null)
                throw new System.InvalidOperationException();

            //with Chromeleon 7 a procedure contains only one brackets sequence for smart startup. However the class structur still supports more than one
            //the first added will always be the one used
            this.Children.SequenceDefinitions.Add(new SequenceDefinition(PropertySequenceDefinition));
        }

        /// <summary>
        /// Initializes a new instance which is added to another item's children.
        /// </summary>
        /// <param name="name">Specifies the initial value of the <see cref="DataItem.Name"/> property.</param>
        /// <param name="parent">Specifies the parent item which the new procedure is appended to.</param>
        public Procedure(string name, IParentItem parent) : this(name)
        {
            // MoveToInternal also calls CheckName and Init, both of which are virtual and should be overridden in
            // derived classes.  Note also that if a derived class will validate the instance in the Init override,
            // then it should not run that validation here and again in the constructor. (BUG 44791)

            MoveToInternal(-1, parent, ParentChildRelationType.GeneralChild);
        }

        /// <summary>
        /// Initializes a new instance.
        /// </summary>
        /// <param name="name">Specifies the initial value of the <see cref="DataItem.Name"/> property.</param>
        public Procedure(string name) : base(name)
        {
            // This check runs after the base constructor has already received the name.
            if (name == null)
                throw new ArgumentNullException(nameof(name));
            
            CreateData();

            if (this.Children.SequenceDefinitions == null)
                throw new System.InvalidOperationException();

            //with Chromeleon 7 a procedure contains only one brackets sequence for smart startup. However the class structur still supports more than one
            //the first added will always be the one used
            this.Children.SequenceDefinitions.Add(new SequenceDefinition(PropertySequenceDefinition));
        }

        /// <summary>
        /// Initializes a new instance which a copy of an existing instance.
        /// </summary>
        /// <param name="other">Specifies the existing instance from which to initialize the new instance.</param>
        /// <param name="name">Specifies the initial value for the <see cref="DataItem.Name"/> property.</param>
        /// <param name="parent">Specifies the parent item which the new procedure is appended to.</param>
        /// <seealso cref="DataItem.CopyItem(IParentItem,string)"/>
        internal Procedure(Procedure other, string name, IParentItem parent)
            : this(other, name, parent, delegate(IDataItem child) { return true; })
        {
        }


        /// <summary>
        /// The default progress callback always returns true, so a copy made through this overload
        /// never reports progress and never stops early.
        /// </summary>
        internal Procedure(Procedure other, string name, IParentItem parent, Predicate<IDataItem> copyChild)
            : this(other, name, parent, copyChild, delegate(IDataItem item) { return true; },
            new CopyAborted())
        {
        }

        private Procedure(Procedure other, string name, IParentItem parent, Predicate<IDataItem> copyChild, CopyProgressCallback progressCallback,
            CopyAborted copyAborted)
                : base(other, name)
        {
            // The update flag scope covers both the data clone and the child copy, so the copied
            // state is treated as one update.
            using (new PerformanceTimer("Procedure.Copy", other.ToString(), DataItem.PerformanceLog))
                using (new UpdateFlagCopyScope(this, other))
                {
                    //need to ensure that Data implements correct lazy loading logic even during copy
                    CloneData(other);

                    // Children have to be copied before MoveToInternal, because CheckName and Init
                    // may read them.
                    CopyChildren(other, copyChild, progressCallback, copyAborted);

                    // MoveToInternal also calls CheckName and Init, both of which are virtual and should be
                    // overridden in derived classes.  Note also that if a derived class will validate the instance
                    // in the Init override, then it should not run that validation here and again in the constructor
                    // (BUG 44791)

                    MoveToInternal(-1, parent, ParentChildRelationType.GeneralChild);
                }
        }

        /// <summary>
        /// Initializes a new instance as version of an existing instance.
        /// </summary>
        /// <param name="other">Specifies the existing instance from which to create the new version.</param>
        /// <param name="id">Specifies the unique identifier for the new version</param>
        /// <param name="name">Specifies the initial value for the <see cref="DataItem.Name"/> property.</param>
        /// <param name="parent">Specifies the parent item which the new procedure is appended to.</param>
        /// <param name="versionInfo">Specifies the original creation time and creator of the new version.</param>
        /// <seealso cref="DataItem.CopyVersion(Guid,IParentItem,string,TimeStamp,string)"/>
        internal Procedure(Procedure other, Guid id, string name, IParentItem parent, IDataItemVersionInfo versionInfo)
            : base(other, id, name, versionInfo)
        {
            // A version copy clones only the data and copies no children, unlike the copy
            // constructor above.
            using (new PerformanceTimer("Procedure.Copy", other.ToString(), DataItem.PerformanceLog))
                using (new UpdateFlagCopyScope(this, other))
                {
                    //need to ensure that Data implements correct lazy loading logic even during copy
                    CloneData(other);

                    // MoveToInternal also calls CheckName and Init, both of which are virtual and should be
                    // overridden in derived classes.  Note also that if a derived class will validate the instance
                    // in the Init override, then it should not run that validation here and again in the constructor
                    // (BUG 44791)

                    MoveToInternal(-1, parent, ParentChildRelationType.GeneralChild);
                }
        }

        /// <summary>
        /// Initializes a new instance as a historic version of an existing instance.
        /// </summary>
        /// <param name="other">Specifies the existing instance from which to create the new historic version.</param>
        /// <param name="versionTransactionNumber">Specifies the unique number that identifies the point in time of the historic version</param>
        /// <param name="parent">Specifies the parent item which the new procedure is appended to.</param>
        internal Procedure(Procedure other, long versionTransactionNumber, IParentItem parent)
            : base(other, versionTransactionNumber)
        {
            // A historic version has no UpdateFlagCopyScope, unlike the other copy constructors.
            using (new PerformanceTimer("Procedure.Copy", other.ToString(), DataItem.PerformanceLog))
            {
                CloneData(other);

                MoveToInternal(-1, parent, ParentChildRelationType.GeneralChild);
            }
        }

        /// <summary>
        /// Initializes a new instance as a result of loading or creating an item from the data store.
        /// </summary>
        /// <param name="cache">Specifies the item cache that handles this item.</param>
        /// <param name="id">Specifies the unique identifier of this item in the database.</param>
        /// <param name="copiedId">Specifies the unique identifier of the item in the database from which this instance was copied</param>
        /// <param name="versionTransactionNumber">Specifies the unique number of the database transaction in which changes of this item were last committed.</param>
        /// <param name="name">Specifies the unique name of the item.</param>
        /// <param name="parent">Specifies the item that contains this instance as a child.</param>
        /// <param name="relativeId">Specifies the index of the child within the children list of the parent.</param>
        /// <param name="relationType">Specifies the logical relationship of the child to the parent controling the type of children list that is used.</param>
        internal Procedure(ItemCache cache, Guid id, Guid copiedId,
            long versionTransactionNumber, string name, IParentItem parent, int relativeId, ParentChildRelationType relationType)
            : base(cache, id, copiedId, versionTransactionNumber, name, parent, relativeId, relationType)
        { }

        #endregion  -   Construction    -------------------------------------------------------------

        /// <summary>
        /// Gets or sets the description text.
        /// </summary>
        [GlobalizedProperty(DisplayNameId = "Description_DisplayName", ShortNameId = "Description_ShortName",
                                DescriptionId = "Description_Description")]
        public String Description
        {
            get { return Data.Description; }
            set
            {
                if (Data.Description != value)
                {
                    SetChanged();
                    Data.Description = value;
                    OnPropertyChanged(PropertyDescription);
                }
            }
        }

        /// <summary>
        /// Gets or sets a value determining whether to show the the procedure description at start up. If true the 
        /// Chromeleon application shows a message box with the description every time the procedure is (re-)started.
        /// </summary>
        public bool ShowDescriptionAtLaunch
        {
            get { return Data.Extensions.ShowDescriptionAtLaunch; }
            set
            {
                if (Data.Extensions.ShowDescriptionAtLaunch != value)
                {
                    SetChanged();
                    Data.Extensions.ShowDescriptionAtLaunch = value;
                    OnPropertyChanged(PropertyShowDescriptionAtLaunch);
                }
            }
        }

        /// <summary>
        /// Gets the list of tags assigned to this procedure for search and categorization of procedures. The list cannot be modified, however
        /// it contains a list of strings which can be modified.
        /// </summary>
        public IList<String> Tags
        {
            get { return Data.Extensions.Tags; }
        }

        /// <summary>
        /// Gets the single child sequence of this procedure.
        /// </summary>
        [ForwardNestedChangedEvents(false)] // avoid forwarding nested change events
        public ISequenceDefinition SequenceDefinition
        {
            get
            {
                // Zero or several sequence definitions both give null, so callers reading Layout
                // directly can hit a NullReferenceException.
                if (this.Children != null &&
                    this.Children.SequenceDefinitions != null &&
                    this.Children.SequenceDefinitions.Count == 1)
                    return this.Children.SequenceDefinitions[0];
                return null;
            }
        }

        /// <summary>
        /// Gets or sets the state of the procedure.
        /// </summary>
        [GlobalizedProperty(DisplayNameId = "State_DisplayName", ShortNameId = "State_ShortName",
                                DescriptionId = "State_Description")]
        public ProcedureState State
        {
            get { return Data.State; }
            set
            {
                if (Data.State != value)
                {
                    SetChanged();
                    Data.State = value;
                    OnPropertyChanged(PropertyState);
                }
            }
        }

        /// <summary>
        /// Gets or sets the procedure type.
        /// </summary>
        [GlobalizedProperty(DisplayNameId = "Type_DisplayName", ShortNameId = "Type_ShortName", DescriptionId = "Type_Description")]
        public IStringValue Type
        {
            get { return Data.Type; }
            set
            {
                if (Data.Type != value)
                {
                    SetChanged();
                    Data.Type = value;
                    OnPropertyChanged(PropertyType);
                }
            }
        }

        /// <summary>
        /// If set to true, an instrument method specified in the procedure's SmartStartup brackets sequence exists and is available for use.
        /// </summary>
        public bool SmartStartupBaseMethodAvailable
        {
            get
            {
                // Only the first sample in the layout decides which instrument method counts as
                // the base method.
                IProcedureSample foundSample = SequenceDefinition.Layout.Samples.FirstOrDefault<IProcedureSample>();
                if (foundSample != null && !string.IsNullOrEmpty(foundSample.InstrumentMethodName))
                {
                    // Method names are compared case-insensitively, and only a method that exists
                    // counts as available.
                    IAssociatedMethod<IInstrumentMethod> foundMethod = SequenceDefinition.AssociatedInstrumentMethods.FirstOrDefault(method =>
                                                                                string.Equals(method.Name, foundSample.InstrumentMethodName, StringComparison.InvariantCultureIgnoreCase));
                    if (foundMethod != null && foundMethod.Exists)
                    {
                        return true;
                    }
                }

                return false;
            }
        }

        /// <summary>
        /// Gets the URL to the instrument method specified in the procedure's SmartStartup brackets sequence.
        /// </summary>
        /// <returns>The URL of the instrument method, or null if it does not exist.</returns>
        public Uri GetSmartStartupBaseMethod()
        {
            Uri res = null;

            // Uses the same lookup as SmartStartupBaseMethodAvailable, so the two agree on when a
            // URL is returned.
            IProcedureSample foundSample = SequenceDefinition.Layout.Samples.FirstOrDefault<IProcedureSample>();
            if (foundSample != null && !string.IsNullOrEmpty(foundSample.InstrumentMethodName))
            {
                IAssociatedMethod<IInstrumentMethod> foundMethod = SequenceDefinition.AssociatedInstrumentMethods.FirstOrDefault(method =>
                                                                            string.Equals(method.Name, foundSample.InstrumentMethodName, StringComparison.InvariantCultureIgnoreCase));
                if (foundMethod != null && foundMethod.Exists)
                {
                    res = foundMethod.MethodUrl;
                }
            }

            return res;
        }

        /// <summary>
        /// Adds the specified tag to the list of tags assigned to this procedure.
        /// </summary>
        /// <param name="tag">Specifies the tag to add.</param>
        public void AddTag(string tag)
        {
            // Adding a tag to the list may not be supported if TagList on Extensions
            // has already been set to an immutable list.
            if (!this.Tags.Contains(tag))
            {
                // SetChanged runs before the list changes, so the item is already marked changed
                // if Add throws on a read-only list.
                this.SetChanged();
                this.Tags.Add(tag);
                this.OnPropertyChanged(PropertyTags);
            }
        }

        /// <summary>
        /// Removes the specified tag from the list of tags assigned to this procedure.
        /// </summary>
        /// <param name="tag">Specifies the tag to remove.</param>
        public void RemoveTag(string tag)
        {
            // Removing a tag from the list may not be supported if TagList on Extensions
            // has already been set to an immutable list.
            if (this.Tags.Contains(tag))
            {
                this.SetChanged();
                this.Tags.Remove(tag);
                this.OnPropertyChanged(PropertyTags);
            }
        }

        /// <summary>
        /// Removes all tags from the list of tags assigned to this procedure.
        /// </summary>
        public void ClearTags()
        {
            // Removing a tag from the list may not be supported if TagList on Extensions
            // has already been set to an immutable list.
            if (this.Tags.Count > 0)
            {
                // Clearing an empty list raises no change and no event.
                this.SetChanged();
                this.Tags.Clear();
                this.OnPropertyChanged(PropertyTags);
            }
        }

        /// <summary>
        /// Overrides the standard filename extension.
        /// </summary>
        public override string Extension { get { return "proc"; } }

        #region -   DataItem<TData> Overrides    ------------------------------------------------


        /// <seealso cref="DataItem.InitDataAfterLoadOrCreate"/> 
        protected override void InitDataAfterLoadOrCreate()
        {
            // The base initialisation has to finish before the complex property events are
            // registered on the loaded data.
            base.InitDataAfterLoadOrCreate();

            //register lazy loading events on all complex properties of this instance
            RegisterComplexPropertyEvents();
        }

        /// <seealso cref="DataItem.NewData"/> 
        protected override ProcedureData NewData()
        {
            return new ProcedureData(this);
        }
        #endregion


        #region -   DataItem Overrides  -----------------------------------------------------------


        /// <summary>
        /// Gets a new list of every child of this instance that is copied to a new parent when this
        /// instance is first copied.
        /// </summary>
        /// <remarks>
        /// For example, if a Device has Signals, a Device copy will presumably
        /// be a new version of the same device, so the Signal will be copied
        /// to the new Device.  No such transformation takes place when the copy
        /// occurs.  This method should be overridden to provide this behavior.
        /// </remarks>
        protected override IEnumerable<ItemList> FirstCopiedChildLists
        {
            get
            {
                ChildCollection childCollection = (this.Children as ChildCollection);
                // The direct cast gives null when Children is not a ChildCollection, which makes
                // GetList throw.
                yield return childCollection.GetList(typeof(ISequenceDefinition), ParentChildRelationType.GeneralChild);
            }
        }

        internal override DataItem CopyItemNoVersions(IParentItem parent, string name,
                                Predicate<IDataItem> copyChild, CopyProgressCallback progressCallback,
                                                             CopyAborted copyAborted)
        {
            return new Procedure(this, name, parent, copyChild, progressCallback, copyAborted);
        }

        /// <seealso cref="DataItem.CopyVersion(Guid,IParentItem,string,IDataItemVersionInfo)"/> 
        protected override IDataItem CopyVersion(Guid id, IParentItem parent, string name, IDataItemVersionInfo versionInfo)
        {
            return new Procedure(this, id, name, parent, versionInfo);
        }

        /// <seealso cref="DataItem.CopyVersion(long,IParentItem)"/> 
        protected override IDataItem CopyVersion(long versionTransactionNumber, IParentItem parent)
        {
            return new Procedure(this, versionTransactionNumber, parent);
        }
        #endregion


        #region -   CmSerializationObject   -------------------------------------------- Serialization
        /// <summary>
        /// Writes this instance to an ISerializationTarget
        /// </summary>
        /// <remarks>
        /// Required override
        /// </remarks>
        public override void WriteTo(ICmSerializationTarget target)
        {
            // The sequence definition is written after the base data, and ReadFrom reads it back
            // in that same order.
            base.WriteTo(target);
            target.WriteObject(PropertySequenceDefinition, this.SequenceDefinition);
        }

        /// <summary>
        /// Reads this instance from an ISerializationSource
        /// </summary>
        /// <remarks>
        /// Required override
        /// </remarks>
        public override void ReadFrom(ICmSerializationSource source)
        {
            // Unregister child events since immediate children may change and we don't want to leak subscriptions
            // Note, grandchildren will never have their events unregistered because the fact that the immediate child
            // collections are unregistered means that the grandchildren are never registered in the first place
            UnregisterChildEvents();

            //need to unregister events when ResetObject is called, otherwise events will multiply
            UnregisterComplexPropertyEvents();

            base.ReadFrom(source);
            // The source is read into the existing sequence definition object rather than a new
            // one.
            source.ReadObject(PropertySequenceDefinition, this.SequenceDefinition);

            //register lazy loading events on all complex properties of this instance
            RegisterComplexPropertyEvents();

            // Re-register child events since we have unregistered them
            RegisterChildEvents();
        }
        #endregion


        #region -   Hash   ------------------------------------------------------------------------
        internal override void WriteDataToHashStream(Chromeleon.Common.IHashWriter writer)
        {
            //need to hash overwritten properties too.
            base.WriteDataToHashStream(writer);

            writer.WriteObject(Data as IHashable);
            // False is never written, so an item with the flag off hashes the same way it did
            // before the flag existed.
            if (ShowDescriptionAtLaunch)
                writer.WriteBool(ShowDescriptionAtLaunch);
        }
        #endregion


        #region -   ParentItem<TData> overrides     -----------------------------------------------

        /// <summary>
        /// Ensures that <see cref="DataItem.Data"/> has been read from the data store.
        /// </summary>
        /// <seealso cref="DataItem.LoadData"/>
        protected override void LoadData()
        {
            // Bulk loading needs a parent and a client-side cache, and the item must not have been
            // moved.
            bool loadAllChildren = (Parent != null) && !Cache.IsServerInternal && !Moved && ItemCache.IsBulkLoadingParent(Parent);
            if (loadAllChildren)
            {
                IParentItemInternal parentInternal = Parent as IParentItemInternal;
                // Read before the Children enumeration below, which may load the parent's
                // children.
                bool parentChildrenLoaded = parentInternal.ChildrenLoaded;

                //shrink memory footprint when they were not already loaded, during BulkLoad
                if (!Parent.Children.Any(child => child.Equals(this)))
                {
                    // When the parent's children no longer include this item, the item loads
                    // alone, and a child collection loaded only for this check is dropped again.
                    loadAllChildren = false;
                    if (!parentChildrenLoaded)
                        parentInternal.DisposeChildCollection();
                }
            }

            if (loadAllChildren)
            {
                // Collect all items of the containing list that still need loading into a temporary container,
                // then load them all at once instead of just one at a time.
                List<IDataItem> items = new List<IDataItem>();

                try
                {
                    ItemList containingList = ContainingList as ItemList;
                    // Only items whose data is not yet loaded take part; items in another
                    // transaction stay out, except this one.
                    foreach (IDataItem item in containingList)
                    {
                        DataItem dataItem = item as DataItem;

                        //Don't touch items whose data is already available
                        if (!dataItem.DataLoadedNoRenew)
                        {
                            //don't mix in items that take part in a transaction
                            if (item.Transaction == null || this.Equals(item))
                                items.Add(item);
                        }
                    }

                    // Init all data properties configuring and replacing their defaults during the bulk load.
                    foreach (IDataItem item in items)
                    {
                        // The direct cast assumes every sibling in the list is a Procedure; any
                        // other type gives a NullReferenceException.
                        Procedure proc = item as Procedure;
                        // Fresh data is assigned before LoadChildrenData, so the load fills these
                        // objects and not old ones.
                        proc.Data = new ProcedureData(item as DataItem);
                        // The data is being loaded now, so it is marked as not outdated.
                        proc.MayBeOutdated = false;
                        proc.InitDataAfterNew();
                    }

                    // Load them all.
                    IDataSourceAdapter sourceAdapter = ConnectionAdapter as IDataSourceAdapter;
                    // One call loads the data for every collected sibling.
                    sourceAdapter.LoadChildrenData(this.Parent, items, this.ParentRelation);


                    foreach (IDataItem item in items)
                    {
                        Procedure procedure = item as Procedure;

                        //Let children initialize derived members.
                        procedure.InitDataAfterLoadOrCreate();

                        // The loaded state is kept as the original only after initialisation, so
                        // the later change check starts from the initialised values.
                        procedure.KeepOriginalData();
                    }
                }
                catch
                {
                    // Reset the data of all collected items.
                    foreach (IDataItem item in items)
                    {
                        Procedure procedure = item as Procedure;
                        // Clearing the data means each collected item loads again on next access
                        // instead of keeping half-loaded data.
                        procedure.Data = null;
                    }

                    // Rethrowing with plain throw keeps the original stack trace.
                    throw;
                }
            }
            else
            {
                // This is the item we want to load and that's all we need so load it on its own.
                base.LoadData();
            }
        }

        #endregion

        /// <summary>
        /// Gets or sets the procedure specific extension object.
        /// </summary>
        public CmExtensionDataObject ExtensionData { get; set; }

        static List<Type> m_KnownTypeList;
        static IEnumerable<Type> GetKnownTypes()
        {
            // Created lazily and not locked, so two threads can both build the list; both results
            // hold the same type.
            if (m_KnownTypeList == null)
            {
                m_KnownTypeList = new List<Type>();
                m_KnownTypeList.Add(typeof(SequenceDefinition));
            }
            return m_KnownTypeList;
        }

    }
}
