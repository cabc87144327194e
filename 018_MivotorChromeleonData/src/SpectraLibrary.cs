namespace Mivotor.Chromeleon.Data
{
    using Mivotor.Chromeleon.Common;
    using Mivotor.Chromeleon.Data.Common;
    using Mivotor.Common.Globalization;
    using Mivotor.Common.Serialization;
    using System;
    using System.ComponentModel;
    using Mivotor.Chromeleon.Data.Properties;

    /// <summary>
    /// Represents a spectra library in a data source
    /// </summary>
    [CmDataContract]
    [TypeConverter(typeof(PropertiesDeluxeTypeConverter))]
    [GlobalizedType(BaseName = "Mivotor.Chromeleon.Data.Properties.SpectraLibraryPropertyNames")]
    public class SpectraLibrary : ParentItem<SpectraLibraryData>, ISpectraLibrary, ICmFormattedSerializable
    {
        #region constructors

        /// <summary>
        /// Creates a new spectra library
        /// </summary>
        /// <param name="name"> The name of the spectra library</param>
        /// <param name="parent"> The parent data item of the spectra library</param>
        public SpectraLibrary(string name, IParentItem parent)
            : this(name)
        {
            // An index of -1 is passed for the position under the parent, as in every constructor
            // that attaches to a parent.
            MoveToInternal(-1, parent, ParentChildRelationType.Default);
        }

        /// <summary>
        /// Creates a new spectra library without a parent
        /// </summary>
        /// <param name="name">The name of the spectra library</param>
        public SpectraLibrary(string name)
            : base(name)
        {
            // The name is checked after the base constructor has already received it, so a null
            // name is rejected before any data is created.
            if (name == null) throw new ArgumentNullException("name");

            CreateData();
        }

        /// <summary>
        /// Creates a new spectra library named "" without a parent
        /// </summary>
        public SpectraLibrary()
            : this(string.Empty)
        {
        }

        /// <summary>
        /// Creates a copy of a SpectraLibrary
        /// </summary>
        /// <param name="spectraLibrary">The data item to the copied, must be a SpectraLibrary</param>
        /// <param name="name">The name of the new data item</param>
        /// <param name="parent">The parent of the new data item</param>
        public SpectraLibrary(ISpectraLibrary spectraLibrary, string name, IParentItem parent)
            : this(spectraLibrary, name, parent, child => true)
        {
        }

        /// <summary>
        /// Creates a copy of a SpectraLibrary
        /// </summary>
        /// <param name="spectraLibrary">The data item to the copied, must be a SpectraLibrary</param>
        /// <param name="name">The name of the new data item</param>
        /// <param name="parent">The parent of the new data item</param>
        /// <param name="copyChild">A delegate (function pointer) indicating which child items are to be copied</param>
        public SpectraLibrary(ISpectraLibrary spectraLibrary, string name, IParentItem parent, Predicate<IDataItem> copyChild)
            : this(spectraLibrary, name, parent, copyChild, (item) => true, new DataItem.CopyAborted())
        {
        }

        /// <summary>
        /// Creates a copy of a SpectraLibrary
        /// </summary>
        /// <param name="spectraLibrary">The data item to the copied, must be a SpectraLibrary</param>
        /// <param name="name">The name of the new data item</param>
        /// <param name="parent">The parent of the new data item</param>
        /// <param name="copyChild">A delegate (function pointer) indicating which child items are to be copied</param>
        /// <param name="progressCallback">A delegate (function pointer) referencing a function that accepts the child and returns true if the copy is to continue</param>
        /// <param name="copyAborted">Boolean data structure to check if the copy has been aborted</param>
        private SpectraLibrary(ISpectraLibrary spectraLibrary, string name, IParentItem parent, Predicate<IDataItem> copyChild, CopyProgressCallback progressCallback, DataItem.CopyAborted copyAborted)
            : base(spectraLibrary, name)
        {
            using (new PerformanceTimer("SpectraLibrary.Copy", spectraLibrary.ToString(), DataItem.PerformanceLog))
            using (new UpdateFlagCopyScope(this, spectraLibrary))
            {
                // The data is cloned before the item is attached to its parent, and children are
                // copied only once the item has a parent, so copied entries have somewhere to
                // attach.
                CloneData(spectraLibrary);
                MoveToInternal(-1, parent, ParentChildRelationType.Default);
                CopyChildren(spectraLibrary, copyChild, progressCallback, copyAborted);
            }
        }

        internal SpectraLibrary(ISpectraLibrary spectraLibrary, Guid id, string name, IParentItem parent, IDataItemVersionInfo versionInfo)
            : base(spectraLibrary, id, name, versionInfo)
        {
            // This version copy clones only the library's own data; no children are copied here.
            using (new PerformanceTimer("SpectraLibrary.Copy", spectraLibrary.ToString(), DataItem.PerformanceLog))
            using (new UpdateFlagCopyScope(this, spectraLibrary))
            {
                CloneData(spectraLibrary);

                MoveToInternal(-1, parent, ParentChildRelationType.Default);
            }
        }


        internal SpectraLibrary(ISpectraLibrary spectraLibrary, long versionTransactionNumber, IParentItem parent)
            : base(spectraLibrary, versionTransactionNumber)
        {
            using (new PerformanceTimer("SpectraLibrary.Copy", spectraLibrary.ToString(), DataItem.PerformanceLog))
            {
                // Unlike the other copy constructors this one sets no update-flag copy scope.
                CloneData(spectraLibrary);

                MoveToInternal(-1, parent, ParentChildRelationType.Default);
            }
        }

        internal SpectraLibrary(ItemCache cache, Guid id, Guid copiedId, long versionTransactionNumber, string name, IParentItem parent, int relativeId, ParentChildRelationType relationType)
            : base(cache, id, copiedId, versionTransactionNumber, name, parent, relativeId, relationType)
        {
        }

        #endregion

        #region DataItem overrides

        /// <summary>
        /// Returns the file extension of a spectra library
        /// </summary>
        public override string Extension { get { return "speclib"; } }

        /// <summary>
        /// Used to retrieve the expected persistent URL length limit
        /// </summary>
        /// <returns>True</returns>
        public override bool TypeHasUrlLimit { get { return true; } }

        /// <summary>
        /// Creates a new SpectraLibraryData for this SpectraLibrary
        /// </summary>
        /// <returns>A reference to the newly created SpectraLibraryData</returns>
        protected override SpectraLibraryData NewData()
        {
            return new SpectraLibraryData(this);
        }

        internal override DataItem CopyItemNoVersions(IParentItem parent, string name, Predicate<IDataItem> copyChild, CopyProgressCallback progressCallback, DataItem.CopyAborted copyAborted)
        {
            return new SpectraLibrary(this, name, parent, copyChild, progressCallback, copyAborted);
        }

        protected override IDataItem CopyVersion(Guid id, IParentItem parent, string name, IDataItemVersionInfo versionInfo)
        {
            return new Mivotor.Chromeleon.Data.SpectraLibrary(this, id, name, parent, versionInfo);
        }

        protected override IDataItem CopyVersion(long versionTransactionNumber, IParentItem parent)
        {
            return new Mivotor.Chromeleon.Data.SpectraLibrary(this, versionTransactionNumber, parent);
        }
        #endregion

        #region ParentItem overrides

        internal override bool ChildrenVersionListBulkLoad { get { return true; } }

        #endregion

        #region Hash Helpers
        internal override void WriteDataToHashStream(IHashWriter writer)
        {
            base.WriteDataToHashStream(writer);
            // The title is added after the base fields, so the hash changes when the title
            // changes; changing this order changes every stored hash.
            writer.WriteString(Title);
        }
        #endregion

        #region ISpectraLibrary Members
        protected override bool TypeCanBeCopiedFromProcChild { get { return true; } }
        /// <summary>
        /// The title of a spectra library
        /// </summary>
        [GlobalizedProperty(DescriptionId = "SpecLib_Title_Description",
                    ShortNameId = "SpecLib_Title_DisplayName",
                    DisplayNameId = "SpecLib_Title_DisplayName")]
        public string Title
        {
            get
            {
                EnsureDataOrPreFetchedDataLoaded();
                // When only prefetched data is loaded the title comes from the prefetched Comment
                // field, so the full data need not be loaded just to show the title.
                return DataLoaded ? Data.Title : PreFetchedData.Comment;
            }

            set
            {
                // SetChanged is called before the data is modified so the item is flagged as
                // changed before any listener sees the new value.
                SetChanged();
                Data.Title = value;
                OnPropertyChanged("Title");
            }
        }

        /// <summary>
        /// Flat list of all spectra in a spectra library
        /// </summary>
        public ILibrarySpectraList Spectra
        {
            get { return Children.LibrarySpectra; }
        }

        /// <summary>
        /// The layout of available hits in processing method
        /// </summary>
        [GlobalizedProperty(DescriptionId = "SpecLib_ViewLayout_Description",
                    ShortNameId = "SpecLib_ViewLayout_DisplayName",
                    DisplayNameId = "SpecLib_ViewLayout_DisplayName")]
        public string ViewLayout
        {
            get
            {
                // An empty string is returned whenever the layout is flagged as default, whatever
                // is stored in DisplaySettings.
                return Data.DisplaySettingsAreDefault ? string.Empty : Data.DisplaySettings;
            }
            set
            {
                SetChanged();
                // Null is stored as an empty string, and both null and empty mark the layout as
                // default.
                Data.DisplaySettings = (value != null) ? value : string.Empty;
                Data.DisplaySettingsAreDefault = string.IsNullOrEmpty(value);
                OnPropertyChanged("ViewLayout");
            }
        }

        #endregion
        #region ICmSerializable
        public override void ReadFrom(ICmSerializationSource source)
        {
            string value = null;
            // The serialization source and read-back use the same key names that WriteTo writes
            // ("Title", "nSpectra", "spec1".."specN"); renaming either side breaks loading of
            // saved libraries.
            source.ReadString("Title", out value, true);
            Title = value;

            int numPeak = 0;
            // If "nSpectra" is absent numPeak stays 0 and no spectra are read; a negative count
            // also reads nothing.
            source.ReadInteger("nSpectra", ref numPeak, true);

            for (int i = 0; i < numPeak; i++)
            {
                // Keys are one-based, so the first spectrum is stored under "spec1" and a count of
                // 3 reads "spec1", "spec2" and "spec3".
                string key = string.Format("spec{0}", (i + 1));
                ILibrarySpectrum spectrum = source.ReadObject<ILibrarySpectrum>(key, true);
                // Read spectra are appended to the existing list, so reading into a library that
                // already has entries keeps them.
                Spectra.Add(spectrum);
            }
        }

        public override void WriteTo(ICmSerializationTarget target)
        {
            target.WriteString("Title", this.Title);
            target.WriteInteger("nSpectra", this.Spectra.Count);

            for (int i = 0; i < this.Spectra.Count; i++)
            {
                ILibrarySpectrum spectrum = this.Spectra[i];
                // Must stay in step with the one-based key scheme in ReadFrom.
                string key = string.Format("spec{0}", (i + 1));
                target.WriteObject(key, spectrum);
            }
        }

        #endregion
        #region ICmFormattedSerializable

        void ICmFormattedSerializable.WriteTo(ICmFormattedSerializationTarget target)
        {
            GlobalizedPropertyAttributeInfo ai =
                new GlobalizedPropertyAttributeInfo(typeof(SpectraLibrary));
            // The report label is the localized display name of Title, taken from its
            // GlobalizedProperty attribute, so the report follows the current culture.
            string id = ai.GetPropertyAttributeValue("Title", GlobalizedPropertyAttributeType.DisplayName);

            target.WriteProperty(id, Title.ToString());

            ICmFormattedSerializationTarget spectraObject = target.AddSubObject(
                SpectraLibraryPropertyNames.SpecLib_Spectra_DisplayName, "LibrarySpectraList");
            foreach (ILibrarySpectrum spectrum in this.Spectra)
            {
                // Each spectrum is written under its title and identified by its CopiedId.
                spectraObject.WriteObject(spectrum.Title.ToString(), spectrum as ICmFormattedSerializable, spectrum.CopiedId.ToString());
            }
        }

        #endregion
    }
}
