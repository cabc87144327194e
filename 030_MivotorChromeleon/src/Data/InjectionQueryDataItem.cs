using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Xml;

using Mivotor.Chromeleon.Common.InjectionQuery;
using Mivotor.Chromeleon.Data.Common;

using CmDataContractAttribute = Mivotor.Common.Serialization.CmDataContractAttribute;
using CmDataReader = Mivotor.Common.Serialization.CmDataReader;
using CmDataWriter = Mivotor.Common.Serialization.CmDataWriter;
using GlobalizedPropertyAttribute = Mivotor.Common.Globalization.GlobalizedPropertyAttribute;
using GlobalizedTypeAttribute = Mivotor.Common.Globalization.GlobalizedTypeAttribute;
using ICmSerializationSource = Mivotor.Common.Serialization.ICmSerializationSource;
using PropertiesDeluxeTypeConverter = Mivotor.Common.Globalization.PropertiesDeluxeTypeConverter;
using UriHelper = Mivotor.Common.Utilities.UriHelper;

namespace Mivotor.Chromeleon.Data
{
    #region Summary

    /// <summary>
    ///   Represents an injection query from which chromatograms can be computed.
    /// </summary>
    /// <remarks>
    ///   <para>
    ///     The injection query is represented in XML.
    ///     This XML can be accessed via the XmlData property.
    ///   </para>
    ///   <para>
    ///     An injection query can store ReportDefinitions with the query.
    ///  </para>
    /// </remarks>
    [CmDataContract]
    //-------------------------------------------------------------------------------
    [TypeConverter(typeof(PropertiesDeluxeTypeConverter))]
    [GlobalizedType(BaseName = "Mivotor.Chromeleon.Common.InjectionQuery.Properties.QueryResources")]
    public class InjectionQueryDataItem
        : ParentItem<InjectionQueryDataItemData>, IInjectionQueryDataItem, ICustomFormulaSource
    #endregion
    {
        #region Public Consts

        /// <summary>
        /// Defines the name of XmlData data category.
        /// </summary>
        public const string XmlDataCategory = "XmlData";

        #endregion

        #region Private Consts

        private const string PreferredChannelDisplayName = "PreferredChannel_DisplayName";
        private const string PropertyPreferredChannel    = "PreferredChannel";
        private const string PreferredReportDefinitionNameDisplayName = "PreferredReportDefinitionName_DisplayName";
        private const string PropertyPreferredReportDefinitionName    = "PreferredReportDefinitionName";
        private const string PreferredDataPresentationLayoutNameDisplayName =
        "PreferredDataPresentationLayoutName_DisplayName";
        private const string PropertyPreferredDataPresentationLayoutName
                                                        = "PreferredDataPresentationLayoutName";
       private const string ViewLayoutDisplayName = "ViewLayout_DisplayName";
       private const string PropertyViewLayout    = "ViewLayout";
       #endregion
        private static readonly string s_SearchDataSourceUrisSerializationName = "SearchDataSourceUris";

        internal static readonly Version TypeVersionWithPreferredChannel
            = SchemaVersions.VersionWithQueryPreferredChannel;

        internal static readonly Version TypeVersionWithAbsoluteLinking
            = SchemaVersions.VersionWithAbsoluteLinking;

        #region Public Methods

        #region Construction

        /// <summary>
        ///  Initializes a new instance of the InjectionQuery
        /// </summary>
        /// <param name="name">The item name.</param>
        /// <param name="xmlData">The InjectionQuery data as XML.</param>
        /// <param name="parent">The parent.</param>
        public InjectionQueryDataItem(string name, string xmlData, IParentItem parent)
            : this(name, xmlData)
        {
            // The item is built detached and only then attached, so the parent sees it with its
            // data already set.
            MoveToInternal(-1, parent, ParentChildRelationType.GeneralChild);
        }
        
        /// <summary>
        /// Initializes a new instance of the InjectionQuery class.
        /// </summary>
        /// <param name="name">The item name.</param>
        /// <param name="xmlData">The InjectionQuery data as XML.</param>
        public InjectionQueryDataItem(string name, string xmlData)
            : base(name)
        {
            // The base constructor has already run with this name, so the check only rejects a
            // null name after that call returns.
            if (name == null)
            {
                throw new ArgumentNullException(nameof(name));
            }
            if (xmlData == null)
            {
                throw new ArgumentNullException(nameof(xmlData));
            }

            // Data must exist before XmlData is assigned; the item data is created here rather
            // than loaded from a store.
            CreateData();
            Data.XmlData = xmlData;
        }

        #endregion

        #region InjectionQueryDataItem Copy Construction

        /// <summary>
        /// Initializes a new instance of the InjectionQueryDataItem class that is a
        /// copy of an existing InjectionQueryDataItem.
        /// </summary>
        /// <remarks>
        /// This constructor <b>copies</b> the InjectionQueryDataItem with its <b>complete version 
        /// history</b>.
        /// </remarks>
        /// <param name="query">The InjectionQueryDataItem to copy.</param>
        /// <param name="name">Name of the clone.</param>
        /// <param name="parent">Parent.</param>
        public InjectionQueryDataItem(IInjectionQueryDataItem query, string name, IParentItem parent)
            : this(query, name, parent, child => true)
        {
        }

        /// <summary>
        /// Initializes a new instance of the InjectionQueryDataItem class that is a copy of
        /// an existing InjectionQueryDataItem.
        /// </summary>
        /// <remarks>
        /// This constructor copies the InjectionQueryDataItem with all its versions.
        /// <para>
        /// The optional callback methods notify the caller while the copy operation is in progress
        /// and allow to abort copying the current item / aborting the entire constructor.
        /// </para>
        /// </remarks>
        /// <param name="query">The InjectionQueryDataItem to copy.</param>
        /// <param name="name">Name of the clone.</param>
        /// <param name="parent">Parent.</param>
        /// <param name="copyChild">An optional delegate to skips copying of referenced or
        /// embedded child items. Must return <c>true</c> to copy a child, and <c>false</c> to skip it.</param>
        public InjectionQueryDataItem(IInjectionQueryDataItem query, string name, IParentItem parent, Predicate<IDataItem> copyChild)
            : this(query, name, parent, copyChild, progress => true, new CopyAborted())
        {
        }

        private InjectionQueryDataItem(
            IInjectionQueryDataItem query, string name, IParentItem parent, 
            Predicate<IDataItem> copyChild, CopyProgressCallback progressCallback, 
            CopyAborted copyAborted)
            : base(query, name)
        {
            // The update-flag scope wraps both the data clone and the child copy, so changes made
            // while copying are attributed to the copy operation.
            using (new PerformanceTimer("InjectionQueryDataItem.Copy", query.ToString(), PerformanceLog))
            using (new UpdateFlagCopyScope(this, query))
            {
                // Data is cloned before the move so that the item enters its new parent with the
                // source's query XML, preferences and formulas.
                CloneData(query);

                MoveToInternal(-1, parent, ParentChildRelationType.GeneralChild);

                // Children are copied last because they need this item already attached as their
                // parent; copyChild may skip any child and copyAborted may stop the whole copy.
                this.CopyChildren(query, copyChild, progressCallback, copyAborted);
            }
        }

        /// <summary>
        /// Initializes a new specific version instance of the InjectionQueryDataItem class that is a
        /// copy of an existing specific version instance.
        /// </summary>
        /// <param name="query">The InjectionQueryDataItem specific version instance to copy.</param>
        /// <param name="id">ID of the new item.</param>
        /// <param name="name">Name of the clone.</param>
        /// <param name="parent">Parent.</param>
        /// <param name="versionInfo">IDataItemVersionInfo object for the version item being created.</param>
        internal InjectionQueryDataItem(
            IInjectionQueryDataItem query, Guid id, string name, IParentItem parent, IDataItemVersionInfo versionInfo) 
            : base(query, id, name, versionInfo)
        {
            using (new PerformanceTimer("InjectionQueryDataItem.Copy", query.ToString(), PerformanceLog))
            using (new UpdateFlagCopyScope(this, query))
            {
                // A specific-version copy clones the data only; children are not copied here.
                CloneData(query);

                MoveToInternal(-1, parent, ParentChildRelationType.GeneralChild);
            }
        }

        /// <summary>
        /// Initializes a new instance of the InjectionQueryDataItem class that is a
        /// clone of a specific version of an existing InjectionQueryDataItem.
        /// </summary>
        /// <param name="query">The InjectionQueryDataItem to copy.</param>
        /// <param name="versionTransactionNumber">The version to be copied.</param>
        /// <param name="parent">Parent.</param>
        internal InjectionQueryDataItem(IInjectionQueryDataItem query, long versionTransactionNumber, IParentItem parent)
            : base(query, versionTransactionNumber)
        {
            // No update-flag scope is opened here, unlike the other copy constructors.
            using (new PerformanceTimer("InjectionQueryDataItem.Copy", query.ToString(), PerformanceLog))
            {
                CloneData(query);
                MoveToInternal(-1, parent, ParentChildRelationType.GeneralChild);
            }
        }
        #endregion

        #endregion

        /// <summary>
        /// Used when the item is materialized from the cache; data is loaded later on demand, so
        /// nothing is created here.
        /// </summary>
        internal InjectionQueryDataItem(
            ItemCache cache,
            Guid id,
            Guid copiedId,
            long versionTransactionNumber,
            string name,
            IParentItem parent,
            int relativeId, 
            ParentChildRelationType relationType)
            : base(cache, id, copiedId, versionTransactionNumber, name, parent, 
                relativeId, relationType)
        {
        }

        #region Non-Public Methods

        /// <summary>Initializes a new instance of the InjectionQueryDataItem class.</summary>
        private InjectionQueryDataItem()
            : this(string.Empty, string.Empty)
        {
        }


        #endregion Non-Public Methods

        /// <summary>
        ///   Gets the file extension for this type.
        /// </summary>
        /// <value>
        ///   The file extension for this type.
        /// </value>
        public override string Extension
        {
            get { return "query"; }
        }

        /// <summary>
        /// The type version for the type. If the type has expanded the format of the data
        /// via a change, it would need to increment this type version version to indicate it
        /// has a newer format to the data.
        /// </summary>
        /// <value>
        /// The current type version.
        /// </value>
        public override Version CurrentTypeVersion
        {
            // The checks run from newest feature to oldest, so the highest version whose feature
            // is in use wins.
            get
            {
                //  maintain backwards compatibility for any stored type version
                if (BaseData.StoredTypeVersion > TypeVersionWithAbsoluteLinking)
                {
                    // A stored version newer than absolute linking is kept as is, so saving never
                    // lowers the version an item was read with.
                    return BaseData.StoredTypeVersion;
                }
                else if (UriHelper.ConvertToUri(PreferredReportDefinitionName, UriKind.Absolute) != null
                        || UriHelper.ConvertToUri(PreferredDataPresentationLayoutName, UriKind.Absolute) != null)
                {
                    // An absolute URI in either preferred name needs the absolute-linking format,
                    // even when a preferred channel is also set.
                    return TypeVersionWithAbsoluteLinking;
                }
                else if (Data.AdditionalItemData.IsSerializationToDatabaseRequired)
                {
                    return TypeVersionWithUnversionedAdditionalItemData;
                }
                // An empty or null channel falls through to the minimum version, so items without
                // one stay readable by older readers.
                if (!string.IsNullOrEmpty(PreferredChannel))
                {
                    return TypeVersionWithPreferredChannel;
                }
                else
                {
                    return MinimumTypeVersion;
                }
            }
        }

        #region DataItem Summary
        /// <summary>
        ///   Gets or sets the injection query XML.
        /// </summary>
        /// <value>A string containing the XML data.</value>
        public string XmlData
        #endregion
        {
            get
            {
                // XmlData is loaded lazily; null means "not yet loaded", while an empty string is
                // a loaded, empty query.
                if (Data.XmlData == null)
                {
                    LoadData(XmlDataCategory);
                }

                return Data.XmlData;
            }
            set
            {
                // SetChanged precedes the assignment so the change is registered before listeners
                // see the new value.
                SetChanged();
                Data.XmlData = value;
                m_SearchDataVaultUris = null;

                OnPropertyChanged(XmlDataCategory);
            }
        }

        /// <summary>
        /// Gets or sets a list of <see cref="DataSourceUri">DataSource URIs</see> for quick searching.
        /// <para>
        /// If <c>null</c>, the quick search will be disabled and a full InjectionQuery evaluation will be performned.
        /// </para>
        /// </summary>
        public IEnumerable<Uri> SearchDataSourceUris
        {
            get
            {
                // A null cache means "not yet read"; it is filled from the query XML on first
                // access.
                if (m_SearchDataVaultUris == null)
                    m_SearchDataVaultUris = LoadSearchDataSourceUrisFromXml();

                // When the XML holds no list the cache stays null and is reread on the next
                // access, while callers get an empty sequence instead of null.
                return m_SearchDataVaultUris ?? Enumerable.Empty<Uri>();
            }
            set
            {
                // Assigning null is ignored and leaves the stored list and the cache unchanged.
                if (value != null)
                {
                    // The XML is rewritten only when the list differs by UriComparer, so setting
                    // an equal list marks nothing as changed.
                    if (m_SearchDataVaultUris == null || !m_SearchDataVaultUris.SequenceEqual(value, UriHelper.UriComparer))
                    {
                        this.SaveSearchDataSourceUrisToXml(value);
                        m_SearchDataVaultUris = value;
                    }
                }
            }
        }

        private IEnumerable<Uri> m_SearchDataVaultUris;

        /// <summary>
        /// Gets or sets the view layout of the InjectionQuery.
        /// </summary>
        /// <value>
        /// The view layout, or an empty string if the default layout is used.
        /// </value>
        [GlobalizedProperty(DisplayNameId = ViewLayoutDisplayName, 
        DescriptionId = PropertyViewLayout + "_Description")]
        public string ViewLayout
        {
            // While the default flag is set, the stored settings are hidden and an empty string is
            // returned.
            get { return Data.DisplaySettingsAreDefault ? string.Empty : Data.DisplaySettings; }
            set
            {
                SetChanged();

                // Null is stored as an empty string, and both null and empty select the default
                // layout.
                Data.DisplaySettings = value ?? string.Empty;
                Data.DisplaySettingsAreDefault = string.IsNullOrEmpty(value);

                OnPropertyChanged(PropertyViewLayout);
            }
        }

        /// <summary>
        /// Gets or sets the channel that the InjectionQuery has most recently been
        /// displayed on/edited with.
        /// </summary>
        /// <value>
        /// The channel name.
        /// </value>
        [GlobalizedProperty(DisplayNameId = PreferredChannelDisplayName, 
        DescriptionId = PropertyPreferredChannel + "_Description")]
        public string PreferredChannel
        {
            get { return Data.PreferredChannel; }
            set
            {
                SetChanged();
                Data.PreferredChannel = value;

                OnPropertyChanged(PropertyPreferredChannel);
            }
        }

        #region IInjectionQuery Members

        /// <summary>
        /// Gets the report definitions.
        /// </summary>
        /// <value>The report definitions.</value>
        public IReportDefinitionList ReportDefinitions
        {
            get { return Children.ReportDefinitions; }
        }

        /// <summary>
        /// Gets the data presentation layouts.
        /// </summary>
        /// <value>The data presentation layouts.</value>
        public IDataPresentationLayoutList DataPresentationLayouts
        {
            get { return Children.DataPresentationLayouts; }
        }

        /// <summary>
        /// Gets the nested associated files.
        /// </summary>
        /// <value>Collection of <see cref="IAssociatedFile"/> elements.</value>
        public IAssociatedFileList AssociatedFiles
        {
            get { return Children.AssociatedFiles; }
        }

        /// <summary>
        /// Gets or sets the name of the preferred report definition for this InjectionQuery.
        /// </summary>
        /// <value>
        /// The name of the preferred report definition for this InjectionQuery.
        /// </value>
        [GlobalizedProperty(DisplayNameId = PreferredReportDefinitionNameDisplayName,
            DescriptionId = PropertyPreferredReportDefinitionName + "_Description")]
        public string PreferredReportDefinitionName
        {
            get
            {
                return Data.PreferredReportDefinitionName;
            }
            set
            {
                if (value == null)
                {
                    throw new ArgumentNullException(nameof(value));
                }

                //  Normalize Uri to possibly a relative URI.
                var normalized = value;
                // Only an absolute URI is checked and normalized; any other string is stored
                // unchanged as a plain name.
                var uri = UriHelper.ConvertToUri(value, UriKind.Absolute);

                if (uri != null)
                {
                    var itemType = ItemCache.GetItemTypeFromUri(uri);

                    // An absolute URI must point at a report definition, otherwise the value is
                    // rejected before anything changes.
                    if (itemType.ItemTypeId != ItemTypeId.ReportDefinition)
                    {
                        throw new ArgumentException("value is not a report definition", nameof(value));
                    }

                    //  Set to a relative path if the parent item is the
                    //  this item.  Otherwise set to the absolute URI.
                    if (uri.ParentUri().Equals(this.Url))
                    {
                        // A definition owned by this query is stored by item name, so the
                        // reference keeps working after the query is copied or renamed.
                        normalized = uri.ItemName();
                    }
                    else
                    {
                        normalized = uri.AbsoluteUri;
                    }
                }

                SetChanged();
                Data.PreferredReportDefinitionName = normalized;

                OnPropertyChanged(PropertyPreferredReportDefinitionName);
                // Both the name and the resolved object change together, so listeners of either
                // property are notified.
                OnPropertyChanged(@"PreferredReportDefinition");
            }
        }

        /// <summary>
        /// Gets or sets the preferred report definition for this InjectionQuery.
        /// </summary>
        /// <value>
        /// The preferred report definition for this InjectionQuery.
        /// </value>
        [ForwardNestedChangedEvents(false)]
        public IReportDefinition PreferredReportDefinition
        {
            get
            {
                // Lookup order is empty name, then an owned child by name, then an absolute URI in
                // the item cache; anything unresolved yields null.
                if (PreferredReportDefinitionName == string.Empty)
                {
                    return null;
                }
                else if (ReportDefinitions.ContainsKey(PreferredReportDefinitionName))
                {
                    return ReportDefinitions[PreferredReportDefinitionName];
                }
                else
                {
                    var uri = UriHelper.ConvertToUri(PreferredReportDefinitionName, UriKind.Absolute);
                    IDataItem item;

                    if (uri != null && ItemCache.TryGetItem(uri, out item))
                    {
                        return item as IReportDefinition;
                    }
                }

                return null;
            }
            set
            {
                if (value == null)
                {
                    PreferredReportDefinitionName = string.Empty;
                }
                else
                {
                    // Only a definition whose parent is this very query is stored by name; any
                    // other is stored by absolute URI.
                    var parent = value.Parent as InjectionQueryDataItem;

                    if (parent == this)
                    {
                        PreferredReportDefinitionName = value.Name;
                    }
                    else
                    {
                        //  Ensure we normalize to an Absolute URI, since referenced
                        //  items are detached.
                        PreferredReportDefinitionName = value.Url.AbsoluteUri;
                    }
                }
            }
        }


        /// <summary>
        /// Gets or sets the name of the preferred data presentation layout for this
        /// InjectionQuery.
        /// </summary>
        /// <value>
        /// The name of the preferred data presentation layout for this InjectionQuery.
        /// </value>
        [GlobalizedProperty(DisplayNameId = PreferredDataPresentationLayoutNameDisplayName,
            DescriptionId = PropertyPreferredDataPresentationLayoutName + "_Description")]
        public string PreferredDataPresentationLayoutName
        {
            get { return Data.PreferredDataPresentationLayoutName; }
            set
            {
                if (value == null)
                {
                    throw new ArgumentNullException(nameof(value));
                }

                //  Normalize Uri to possibly a relative URI.
                var normalized = value;
                // Normalization mirrors PreferredReportDefinitionName, checking for a data
                // presentation layout instead.
                var uri = UriHelper.ConvertToUri(value, UriKind.Absolute);

                if (uri != null)
                {
                    var itemType = ItemCache.GetItemTypeFromUri(uri);

                    if (itemType.ItemTypeId != ItemTypeId.DataPresentationLayout)
                    {
                        throw new ArgumentException("value is not a data presentation layout", nameof(value));
                    }

                    //  Set to a relative path if the parent item is the
                    //  this item.  Otherwise set to the absolute URI.
                    if (uri.ParentUri().Equals(this.Url))
                    {
                        normalized = uri.ItemName();
                    }
                    else
                    {
                        normalized = uri.AbsoluteUri;
                    }
                }

                SetChanged();
                Data.PreferredDataPresentationLayoutName = normalized;

                OnPropertyChanged(PropertyPreferredDataPresentationLayoutName);
                OnPropertyChanged(@"PreferredDataPresentationLayout");
            }
        }

        /// <summary>
        /// Gets or sets the preferred data presentation layout for this
        /// InjectionQuery.
        /// </summary>
        /// <value>
        /// The preferred data presentation layout for this InjectionQuery.
        /// </value>
        [ForwardNestedChangedEvents(false)]
        public IDataPresentationLayout PreferredDataPresentationLayout
        {
            get
            {
                // Resolution follows the same order as PreferredReportDefinition: empty, owned
                // child, then cache by absolute URI.
                if (PreferredDataPresentationLayoutName == string.Empty)
                {
                    return null;
                }
                else if (DataPresentationLayouts.ContainsKey(PreferredDataPresentationLayoutName))
                {
                    return DataPresentationLayouts[PreferredDataPresentationLayoutName];
                }
                else
                {
                    var uri = UriHelper.ConvertToUri(PreferredDataPresentationLayoutName, UriKind.Absolute);
                    IDataItem item;

                    if (uri != null && ItemCache.TryGetItem(uri, out item))
                    {
                        return item as IDataPresentationLayout;
                    }
                }

                return null;
            }
            set
            {
                if (value == null)
                {
                    PreferredDataPresentationLayoutName = string.Empty;
                }
                else
                {
                    var parent = value.Parent as InjectionQueryDataItem;

                    if (parent == this)
                    {
                        PreferredDataPresentationLayoutName = value.Name;
                    }
                    else
                    {
                        //  Ensure we normalize to an Absolute URI, since referenced
                        //  items are detached.
                        PreferredDataPresentationLayoutName = value.Url.AbsoluteUri;
                    }
                }
            }
        }
        #endregion

        internal override void AssureAllVersionedDataLoaded()
        {
            // Reading XmlData forces its lazy load, so the versioned XML is present before base
            // loading completes.
            var _ = this.XmlData;

            base.AssureAllVersionedDataLoaded();
        }

        /// <summary>
        /// Creates new item data.
        /// </summary>
        /// <returns></returns>
        protected override InjectionQueryDataItemData NewData()
        {
            return new InjectionQueryDataItemData(this);
        }

        internal override DataItem CopyItemNoVersions(
            IParentItem parent, string name, Predicate<IDataItem> copyChild,
            CopyProgressCallback progressCallback, CopyAborted copyAborted)
        {
            return new InjectionQueryDataItem(
                this, name, parent, copyChild,
                progressCallback, copyAborted);
        }

        protected override IDataItem CopyVersion(Guid id, IParentItem parent, string name, IDataItemVersionInfo versionInfo)
        {
            return new InjectionQueryDataItem(this, id, name, parent, versionInfo);
        }

        protected override IDataItem CopyVersion(long versionTransactionNumber, IParentItem parent)
        {
            return new InjectionQueryDataItem(this, versionTransactionNumber, parent);
        }

        internal override void OnRolledBack()
        {
            //  Clear the cache once in case other changes caused cache to populate.
            m_SearchDataVaultUris = null;

            base.OnRolledBack();
        }

        #region ICustomFormulaSource Members

        /// <summary>
        /// Adds a <see cref="ICustomFormula"/> for this instance.
        /// </summary>
        /// <param name="formula">The formula to add.</param>
        /// <returns></returns>
        public bool AddCustomFormula(ICustomFormula formula)
        {
            // Formula names are unique ignoring case; a duplicate is refused with false and
            // nothing is marked changed.
            if (Data.ExtensibleInjectionQueryDataItemData.CustomFormulas.Any(
                f => string.Equals(f.Name, formula.Name, StringComparison.OrdinalIgnoreCase)))
            {
                return false;
            }

            Data.ExtensibleInjectionQueryDataItemData.CustomFormulas.Add(new CustomFormula(formula));

            SetChanged();
            OnSourceChanged("add");

            return true;
        }

        /// <summary>
        /// Gets a <see cref="ICustomFormula"/> for the specified <see paramref="name"/>.
        /// </summary>
        /// <param name="name">The name of the formula to be retrieved.</param>
        /// <returns><see cref="ICustomFormula"/> corresponding to the given name.</returns>
        public ICustomFormula GetCustomFormula(string name)
        {
            return Data.ExtensibleInjectionQueryDataItemData.CustomFormulas.FirstOrDefault(
                f => string.Equals(f.Name, name, StringComparison.OrdinalIgnoreCase));
        }

        /// <summary>
        /// Gets a collection of <see cref="ICustomFormula"/> in the instance.
        /// </summary>
        public IEnumerable<ICustomFormula> GetCustomFormulas()
        {
            return Data.ExtensibleInjectionQueryDataItemData.CustomFormulas;
        }

        /// <summary>
        /// Removes a <see cref="ICustomFormula"/> for the specified <see value="name"/>.
        /// </summary>
        /// <param name="name">The name of the formula to remove.</param>
        /// <returns>Status indicating if the formula was removed succesfully.</returns>
        public bool RemoveCustomFormula(string name)
        {
            var cf = GetCustomFormula(name);

            if (cf != null)
            {
                // RemoveAll by the matched name, ignoring case, drops every entry sharing that
                // name, not just the first.
                Data.ExtensibleInjectionQueryDataItemData.CustomFormulas.RemoveAll(f => 
                    string.Equals(f.Name, cf.Name, StringComparison.OrdinalIgnoreCase));
                SetChanged();
                OnSourceChanged("remove");

                return true;
            }

            return false;
        }

        /// <summary>
        /// Extension of the the source.
        /// </summary>
        public string SourceExtension 
        {
            get { return Extension; }
        }

        /// <summary>
        /// Name of the source.
        /// </summary>
        public string SourceName
            => Name;

        /// <summary>
        /// Updates the existing <see cref="ICustomFormula"/> with the specified <see cref="ICustomFormula"/> instance.
        /// <para>If the instance does not exists, the function has no effect.</para>
        /// </summary>
        /// <param name="formula">The instance to use for update.</param>
        public bool UpdateCustomFormula(ICustomFormula formula)
        {
            var cf = GetCustomFormula(formula.Name);

            if (cf != null)
            {
                // The index is looked up again so the replacement keeps the formula's position in
                // the list.
                var cfIndex = Data.ExtensibleInjectionQueryDataItemData.CustomFormulas.FindIndex(f => 
                    string.Equals(f.Name, cf.Name, StringComparison.OrdinalIgnoreCase));
                Data.ExtensibleInjectionQueryDataItemData.CustomFormulas[cfIndex] = new CustomFormula(formula);

                SetChanged();
                OnSourceChanged("update");

                return true;
            }

            return false;
        }

        /// <summary>
        /// Occurs whenever a <see cref="ICustomFormula"/> is added, modified, or removed.
        /// </summary>
        public event CustomFormulaSourceChangedEventHandler SourceChanged;

        private void OnSourceChanged(string action)
        {
            SourceChanged?.Invoke(this, new CustomFormulaSourceChangedEventArgs(action));
        }

        #endregion

        /// <summary>
        /// Returns true only when the serialized XML differs from the current XmlData and was
        /// saved.
        /// </summary>
        public bool UpdateInjectionQuery(IInjectionQueryDataModel quickSearchQuery, IInjectionQueryDataModel computedQuery)
        {
            return SaveInjectionQueryToXml(quickSearchQuery, computedQuery);
        }

        private void SaveSearchDataSourceUrisToXml(IEnumerable<Uri> uriList)
        {
            string xml = string.Empty;
            CmDataWriter writer;
            // Existing XML is loaded so that writing the URI list keeps the other content of the
            // document.
            if (!string.IsNullOrEmpty(XmlData))
            {
                var xmlDoc = new XmlDocument();
                xmlDoc.LoadXml(XmlData);
                writer = new CmDataWriter(xmlDoc);
            }
            else
            {
                writer = new CmDataWriter();
            }

            // A list holding only the data source root is stored as empty; for example [root] is
            // written as an empty list, while [root, folder] is written unchanged.
            if (uriList != null && uriList.Count() == 1 
                && UriHelper.IsUriMatch(uriList.First(), this.DataSource.Url))
            {
                //  Serialize an empty list if the sole item is the DataVault root.
                writer.Target.WriteObject(s_SearchDataSourceUrisSerializationName, 
                    new List<Uri>());
            }
            else
            {
                //  Serialize the actual DataSource list
                writer.Target.WriteObject(s_SearchDataSourceUrisSerializationName, uriList);
            }

            using (var textWriter = new StringWriter(CultureInfo.CurrentCulture))
            {
                writer.XmlDocument.Save(textWriter);
                xml = textWriter.ToString();
            }

            // XmlData is assigned only on a real change, avoiding a spurious SetChanged and change
            // event.
            if (xml != XmlData)
            {
                XmlData = xml;
            }
        }

        private IEnumerable<Uri> LoadSearchDataSourceUrisFromXml()
        {
            if (string.IsNullOrEmpty(XmlData))
            {
                // Empty XML yields null, which SearchDataSourceUris turns into an empty sequence.
                return null;
            }

            var xmlDoc = new XmlDocument();
            xmlDoc.LoadXml(XmlData);

            var reader = new CmDataReader(xmlDoc, null);

            var list = reader.Source.ReadKnownObject<List<Uri>>(s_SearchDataSourceUrisSerializationName, false);

            return list;
        }

        private bool SaveInjectionQueryToXml(IInjectionQueryDataModel quickSearchQuery, IInjectionQueryDataModel computedQuery)
        {
            string xml = string.Empty;
            CmDataWriter writer;
            // Writing into the loaded document keeps the search URI list and other entries
            // alongside both queries.
            if (!string.IsNullOrEmpty(XmlData))
            {
                var xmlDoc = new XmlDocument();
                xmlDoc.LoadXml(XmlData);
                writer = new CmDataWriter(xmlDoc);
            }
            else
            {
                writer = new CmDataWriter();
            }

            // The quick-search and computed queries are written under separate names and each
            // replaces its earlier entry.
            writer.Target.WriteObject(InjectionQueryDataModel.QuickSearchQuerySerializationName, quickSearchQuery);

            writer.Target.WriteObject(InjectionQueryDataModel.ComputedQuerySerializationName, computedQuery);

            using (var textWriter = new StringWriter(CultureInfo.CurrentCulture))
            {
                writer.XmlDocument.Save(textWriter);
                xml = textWriter.ToString();
            }

            if (xml != XmlData)
            {
                XmlData = xml;
                return true;
            }

            return false;
        }
    }
}
