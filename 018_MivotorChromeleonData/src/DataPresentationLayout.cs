using System;
using System.ComponentModel;
using System.Linq;
using System.Xml;
using log4net;
using Mivotor.Chromeleon.Common;
using Mivotor.Chromeleon.Data.Common;
using Mivotor.Common.Serialization;
using Mivotor.Chromeleon.Data.Utilities;
using System.Collections.Generic;

namespace Mivotor.Chromeleon.Data
{
    /// <summary>
    /// Implementation of <see cref="IDataPresentationLayout"/>
    /// </summary>
    [CmDataContract]
    public class DataPresentationLayout : DataItem<DataPresentationLayoutData>, IDataPresentationLayout, ICustomFormulaSource
    {
        /// <summary>
        /// Category for calling LoadData() with the XmlData.
        /// </summary>
        public const string XmlDataCategory = "XmlData";

        /// <summary>
        /// Constructs a new DataPresentationLayout with given name and data.
        /// Automatically registered as child of given parent.
        /// </summary>
        /// <param name="name">Name of new DataPresentationLayout.</param>
        /// <param name="xmlData">DataPresentationLayout XML string containing all data relevant for the DataPresentationLayout.</param>
        /// <param name="parent">Parent for new DataPresentationLayout.</param>
        /// <exception cref="ArgumentNullException">If name, xmlData or parent is null.</exception>
        /// <exception cref="ArgumentException">If any given arguments are invalid.</exception>
        public DataPresentationLayout(string name, string xmlData, IParentItem parent) : this(name, xmlData)
        {
            // The new layout is attached to the parent as a checked-out child. An index of -1 is
            // passed, which the remoting constructor documents as "unknown".
            MoveToInternal(-1, parent, ParentChildRelationType.CheckedOut);
        }

        /// <summary>
        /// Constructs a new DataPresentationLayout with given name and data.
        /// Automatically registered as child of given parent.
        /// </summary>
        /// <param name="name">Name of new DataPresentationLayout.</param>
        /// <param name="xmlData">DataPresentationLayout XMLDocument containing all data relevant for the DataPresentationLayout.</param>
        /// <param name="parent">Parent for new DataPresentationLayout.</param>
        /// <exception cref="ArgumentNullException">If name or parent is null.</exception>
        /// <exception cref="ArgumentException">If any given arguments are invalid.</exception>
        public DataPresentationLayout(string name, XmlDocument xmlData, IParentItem parent) : this(name, xmlData)
        {
            MoveToInternal(-1, parent, ParentChildRelationType.CheckedOut);
        }

        /// <summary>
        /// Constructs a new DataPresentationLayout with given name and data.
        /// </summary>
        /// <param name="name">Name of new DataPresentationLayoutXml.</param>
        /// <param name="xmlData">DataPresentationLayout XML string containing all data relevant for the DataPresentationLayout.</param>
        /// <exception cref="ArgumentNullException">If name or xmlData is null.</exception>
        public DataPresentationLayout(string name, string xmlData) : base(name)
        {
            if (name == null)
            {
                throw new ArgumentNullException("name");
            }
            if (xmlData == null)
            {
                throw new ArgumentNullException("xmlData");
            }
            // Data must exist before BlobData can be set, so CreateData runs first in every
            // constructor that fills the blob.
            CreateData();
			XmlDocument document = new XmlDocument();
            // An empty string is allowed and produces an empty XmlDocument, so LoadXml is never
            // called on "". A null string was already rejected above.
            if (!string.IsNullOrEmpty(xmlData))
            {
                document.LoadXml(xmlData);
            }
            // Only the compressed form is stored. XmlData decompresses it again on every get, so
            // each caller gets its own document.
            Data.BlobData = XmlCompressor.Compress(document);
        }

        /// <summary>
        /// Constructs a new DataPresentationLayout with given name and data.
        /// </summary>
        /// <param name="name">Name of new DataPresentationLayout.</param>
        /// <param name="xmlData">DataPresentationLayout XMLDocument containing all data relevant for the DataPresentationLayout.</param>
        /// <exception cref="ArgumentNullException">If name or xmlData is null.</exception>
        public DataPresentationLayout(string name, XmlDocument xmlData) : base(name)
        {
            if (name == null)
            {
                throw new ArgumentNullException("name");
            }
            if (xmlData == null)
            {
                throw new ArgumentNullException("xmlData");
            }
            CreateData();
            Data.BlobData = XmlCompressor.Compress(xmlData);
        }

        /// <summary>
        /// Creates a copy of given DataPresentationLayout with new name and parent.
        /// Automatically registered as child of given parent.
        /// Does not copy meta data item or user properties.
        /// </summary>
        /// <param name="layout">Layout to copy.</param>
        /// <param name="name">Name of new <see cref="DataPresentationLayout"/>.</param>
        /// <param name="parent">Parent for new <see cref="DataPresentationLayout"/>.</param>
        /// <exception cref="ArgumentNullException">If argument is null.</exception>
        /// <exception cref="ArgumentException">If argument is invalid.</exception>
        public DataPresentationLayout(IDataPresentationLayout layout, string name, IParentItem parent) : base(layout, name)
        {
            // The copy is timed under the source layout's name, and the copy scope wraps both the
            // data clone and the attach to the parent.
            using (new PerformanceTimer("DataPresentationLayout.Copy", layout.ToString(), PerformanceLog))
            using (new UpdateFlagCopyScope(this, layout))
            {
                CloneData(layout);
                MoveToInternal(-1, parent, ParentChildRelationType.CheckedOut);
            }
        }

        /// <summary>
        /// Used for copying all versions.
        /// </summary>
        /// <param name="layout">Layout with all versions.</param>
        /// <param name="id">New unique ID.</param>
        /// <param name="name">Name of new layout.</param>
        /// <param name="parent">Parent for new layout.</param>
        /// <param name="versionInfo">Latest version info to use.</param>
        internal DataPresentationLayout(IDataPresentationLayout layout, Guid id, string name, IParentItem parent, IDataItemVersionInfo versionInfo)
            : base(layout, id, name, versionInfo)
        {
            using (new PerformanceTimer("DataPresentationLayout.Copy", layout.ToString(), PerformanceLog))
            using (new UpdateFlagCopyScope(this, layout))
            {
                CloneData(layout);
                MoveToInternal(-1, parent, ParentChildRelationType.CheckedOut);
            }
        }

        /// <summary>
        /// Used for copying layout version.
        /// </summary>
        /// <param name="layout">Layout version to copy.</param>
        /// <param name="versionTransactionNumber">Transaction number for new version.</param>
        /// <param name="parent">New parent for this layout version</param>
        internal DataPresentationLayout(IDataPresentationLayout layout, long versionTransactionNumber, IParentItem parent) : base(layout, versionTransactionNumber)
        {
            // Used when copying a single version under a new transaction number. The data is
            // cloned before the copy is attached to the parent.
            using (new PerformanceTimer("DataPresentationLayout.Copy", layout.ToString(), PerformanceLog))
            {
                CloneData(layout);
                MoveToInternal(-1, parent, ParentChildRelationType.CheckedOut);
            }
        }

        /// <summary>
        /// Used for remoting item through DAServer services, don't use otherwise.
        /// </summary>
        /// <param name="cache">Cache for item.</param>
        /// <param name="id">Unique ID of item.</param>
        /// <param name="copiedId">ID of item from which item was copied, even if that item is unknown.</param>
        /// <param name="versionTransactionNumber">Transaction for item if it was created in database, otherwise ignored.</param>
        /// <param name="name">Name of item.</param>
        /// <param name="parent">Parent of new xml layout or null if unknown.</param>
        /// <param name="relativeId">Index of child within parent or -1 if unknown.</param>
        /// <param name="relationType">Item child relation type.</param>
        internal DataPresentationLayout(ItemCache cache, Guid id, Guid copiedId, long versionTransactionNumber, string name, IParentItem parent, int relativeId, ParentChildRelationType relationType)
            : base(cache, id, copiedId, versionTransactionNumber, name, parent, relativeId, relationType)
        {
        }

        /// <summary>
        /// Builds a layout with an empty name and an empty document through the XmlDocument
        /// constructor, which gets past its null checks.
        /// </summary>
        private DataPresentationLayout()
            : this(String.Empty, new XmlDocument())
        {
        }

        /// <summary>
        /// See Item.Extension
        /// </summary>
        public override string Extension
        {
            get { return "layout"; }
        }

        /// <summary>
        /// See DataItem.TypeHasUrlLimit.
        /// </summary>
        public override bool TypeHasUrlLimit
        {
            get { return true; }
        }

        /// <summary>
        /// See DataItem.CurrentTypeVersion.
        /// </summary>
        public override Version CurrentTypeVersion
        {
            get
            {
                return GetCurrentTypeVersion(false);
            }
        }

        /// <summary>
        /// value of the CurrentTypeVersion bypassing the "Verify" check,
        /// which would cause a recursive call to the hash calculation
        /// for determining the version for the signature.
        /// </summary>
        /// <param name="forSignatureHash"></param>
        /// <returns></returns>
        protected override Version GetCurrentTypeVersion(bool forSignatureHash)
        {
            // The checks run in order and the first match wins. A stored version newer than
            // TypeVersionWithUnversionedAdditionalItemData is always kept as is.
            if (BaseData.StoredTypeVersion > TypeVersionWithUnversionedAdditionalItemData)
            {
                return BaseData.StoredTypeVersion;
            }

            // for compatibiliy with older versions
            if (forSignatureHash)
            {
                return BaseData.StoredTypeVersion;
            }

            // Bump version number only if a property addition is requested
            // by data item format - e.g IsAbsolute, BaselinStart, BaselineStop
            // So legacy application editing this layout will not write a 
            // damaged format "down level". (Ticket#171623)
            if (Data.AdditionalItemData != null && Data.AdditionalItemData.IsSerializationToDatabaseRequired)
            {
                return TypeVersionWithUnversionedAdditionalItemData;
            }

            // If the sequence carries any electronic signature, the stored version is kept.
            // Raising it would change what the signature was computed over.
            ISequence signingSequence = GetCurrentSequence() ?? OldSequence;
            if (signingSequence != null && signingSequence.ElectronicSignature.Status != SignatureStatus.None)
            {
                // must be one of the original types or else it can't have a signature
                return BaseData.StoredTypeVersion;
            }

            IDataSource dataSource = GetCurrentRawFileDataSource() ?? OldDataSource;
            // Without a data source the schema version cannot be judged, so the stored version
            // stands.
            if (dataSource == null)
            {
                // can't tell, check for valid default below
                return BaseData.StoredTypeVersion;
            }

            // check for new types starting with CompressedColumns
            var sourceData = dataSource.PresentSchemaVersion;
            // Data sources at or above the compressed-columns schema pin the layout to that
            // version. Anything older falls back to MinimumTypeVersion.
            if (sourceData >= SchemaVersions.VersionWithCompressedColumns)
            {
                return SchemaVersions.VersionWithCompressedColumns;
            }

            return MinimumTypeVersion;
        }

        /// <summary>
        /// Gets or sets xml data.
        /// </summary>
        public XmlDocument XmlData
        {
            get
            {
                // load from database if not available
                if (Data.BlobData == null)
                {
                    LoadData(XmlDataCategory);
                }
                return XmlCompressor.UncompresstoXml(Data.BlobData);
            }
            set
            {
                if (value == null)
                {
                    throw new ArgumentNullException("value");
                }
                // The item is marked changed before the blob is replaced, and listeners are told
                // only after the new data is in place.
                SetChanged();
                Data.BlobData = XmlCompressor.Compress(value);
                OnPropertyChanged(XmlDataCategory);
            }
        }

        /// <summary>
        /// Load any versioned data that has not been loaded yet.
        /// </summary>
        internal override void AssureAllVersionedDataLoaded()
        {
            base.AssureAllVersionedDataLoaded();
            // Ensures the XML blob is present along with the base versioned data, for example
            // before copying versions.
            if (Data.BlobData == null)
            {
                LoadData(XmlDataCategory);
            }
        }

        /// <summary>
        /// Create new version of this layout's data.
        /// </summary>
        /// <returns></returns>
        protected override DataPresentationLayoutData NewData()
        {
            return new DataPresentationLayoutData(this);
        }

        internal override DataItem CopyItemNoVersions(IParentItem parent, string name, Predicate<IDataItem> copyChild, CopyProgressCallback progressCallback, CopyAborted copyAborted)
        {
            // Copies only the current data. The name and parent are applied, while child
            // filtering, progress and abort callbacks do not apply to a layout.
            return new DataPresentationLayout(this, name, parent);
        }

        /// <summary>
        /// See DataItem.CopyVersion
        /// </summary>
        protected override IDataItem CopyVersion(Guid id, IParentItem parent, string name, IDataItemVersionInfo versionInfo)
        {
            return new DataPresentationLayout(this, id, name, parent, versionInfo);
        }

        /// <summary>
        /// See DataItem.CopyVersion
        /// </summary>
        protected override IDataItem CopyVersion(long versionTransactionNumber, IParentItem parent)
        {
            return new DataPresentationLayout(this, versionTransactionNumber, parent);
        }

        internal override void WriteDataToHashStream(Mivotor.Chromeleon.Common.IHashWriter writer)
        {
            base.WriteDataToHashStream(writer);
            // The blob may not be loaded yet, and hashing needs the full XML data, so it is loaded
            // first.
            if (Data.BlobData == null)
            {
                LoadData(XmlDataCategory);
            }

            // While verifying, the bytes must be written in the same form used when the signature
            // was made. Method v2.0 and later hashes the compressed blob as is; older methods hash
            // the uncompressed XML text, so a change in compression alone does not break a 1.0
            // signature.
            if (writer.IsVerifying)
            {
                // Our xml data has changed. If signature version is 1.0 then it's okay
                if (writer.Method >= ItemHashMethod.v2_0)
                {
                    writer.WriteBytes(Data.BlobData);
                    return;
                }
                writer.WriteString(XmlCompressor.Uncompress(Data.BlobData));
                return;
            }
            // A new hash always covers the compressed bytes, so it requires at least method v2.0;
            // older methods cannot represent this form.
            writer.WriteBytes(Data.BlobData);
            writer.NeedAtLeast(ItemHashMethod.v2_0);
        }

        /// <summary>
        /// <c>true</c> if this item type can be copied from procChild to another workspace,
        /// in additional to being copied in a workspace being checked in.
        /// </summary>
        protected override bool TypeCanBeCopiedFromProcChild
        {
            get { return true; }
        }


        public bool AddCustomFormula(ICustomFormula formula)
        {
            // Formula names are unique regardless of case. Adding "Area" when "AREA" exists
            // returns false and changes nothing, and no event is raised.
            if (!Data.ExtensibleDataPresentationLayoutData.CustomFormulas.Any
                (f => String.Equals(f.Name, formula.Name, StringComparison.OrdinalIgnoreCase)))
            {
                // A new CustomFormula is stored, wrapping the caller's formula, so the caller's
                // object is never kept in the list itself.
                Data.ExtensibleDataPresentationLayoutData.CustomFormulas.Add(new CustomFormula(formula));
                SetChanged();
                OnSourceChanged("add");
                return true;
            }
            return false;
        }

        public ICustomFormula GetCustomFormula(string name)
        {
            // Matching ignores case, so "area" finds "Area". Returns null when no formula matches.
            return
                Data.ExtensibleDataPresentationLayoutData.CustomFormulas.FirstOrDefault
                (f => String.Equals(f.Name, name, StringComparison.OrdinalIgnoreCase));
        }

        public IEnumerable<ICustomFormula> GetCustomFormulas()
        {
            return Data.ExtensibleDataPresentationLayoutData.CustomFormulas;
        }

        public bool RemoveCustomFormula(string name)
        {
            var formula = GetCustomFormula(name);
            if (formula != null)
            {
                // Every entry with a case-insensitive name match is removed, not just the first
                // one. A missing name returns false and raises no event.
                Data.ExtensibleDataPresentationLayoutData.CustomFormulas.RemoveAll
                    (f => String.Equals(f.Name, formula.Name, StringComparison.OrdinalIgnoreCase));
                SetChanged();
                OnSourceChanged("remove");
                return true;
            }
            return false;
        }

        public string SourceExtension
        {
            get { return Extension; }
        }

        public string SourceName
        {
            get { return Name; }
        }

        public bool UpdateCustomFormula(ICustomFormula formula)
        {
            var formulaToUpdate = GetCustomFormula(formula.Name);
            if (formulaToUpdate != null)
            {
                // The index is looked up by the stored name, so the formula keeps its place in the
                // list. Since GetCustomFormula found a match, idx is never -1 here.
                int idx =
                    Data.ExtensibleDataPresentationLayoutData.CustomFormulas.FindIndex
                        (f => String.Equals(f.Name, formulaToUpdate.Name, StringComparison.OrdinalIgnoreCase));
                // The entry is replaced by a new CustomFormula built from the argument. This also
                // takes on the argument's name casing.
                Data.ExtensibleDataPresentationLayoutData.CustomFormulas[idx] = new CustomFormula(formula);
                SetChanged();
                OnSourceChanged("update");
                return true;
            }
            return false;
        }

        public event CustomFormulaSourceChangedEventHandler SourceChanged;

        private void OnSourceChanged(string action)
        {
            // Listeners are only called if at least one is attached. Each add, remove or update
            // passes its action name: "add", "remove" or "update".
            if (SourceChanged != null)
            {
                SourceChanged(this, new CustomFormulaSourceChangedEventArgs(action));
            }
        }
    }
}
