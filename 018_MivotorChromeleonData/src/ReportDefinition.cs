using System;
using System.Xml;
using Mivotor.Chromeleon.Common;
using Mivotor.Chromeleon.Data.Utilities;
using Mivotor.Chromeleon.Data.Common;
using Mivotor.Common.Serialization;
using System.Collections.Generic;
using System.Linq;
using log4net;

namespace Mivotor.Chromeleon.Data
{
    /// <summary>
    /// Report definition item.
    /// </summary>
    [CmDataContract]
    public class ReportDefinition : DataItem<ReportDefinitionData>, IReportDefinition, ICustomFormulaSource
    {
        #region Fields

        /// <summary>
        /// String used to indicate XML data and to register callbacks.
        /// </summary>
        public const string XmlDataCategory = "XmlData";

        /// <summary>
        /// Event to raise when custom formula source is changed
        /// </summary>
        public event CustomFormulaSourceChangedEventHandler SourceChanged;

        #endregion Fields

        #region Construction

        /// <summary>
        /// Creates a new instance with the given data.
        /// </summary>
        /// <param name="name">the name of the report definition</param>
        /// <param name="xmlData">the report XML</param>
        /// <param name="parent">the instance to be set as parent.</param>
        public ReportDefinition(string name, XmlDocument xmlData, IParentItem parent)
            : this(name, xmlData)
        {
            MoveToInternal(-1, parent, ParentChildRelationType.Normal);
        }

        /// <summary>
        /// Creates a new instance with the given data.
        /// </summary>
        /// <param name="name">the name of the report definition</param>
        /// <param name="xmlData">the report XML</param>
        /// <param name="parent">the instance to be set as parent.</param>
        public ReportDefinition(string name, string xmlData, IParentItem parent)
            : this(name, xmlData)
        {
            MoveToInternal(-1, parent, ParentChildRelationType.Normal);
        }

        /// <summary>
        /// Creates a new instance with the given name and an empty XML document as the report.
        /// </summary>
        /// <param name="name">the name of the report definition</param>
        /// <param name="parent">the instance to be set as parent.</param>
        public ReportDefinition(string name, IParentItem parent)
            : this(name)
        {
            MoveToInternal(-1, parent, ParentChildRelationType.Normal);
        }

        /// <summary>
        /// Creates a new instance with the given data.
        /// </summary>
        /// <param name="name">the name of the report definition</param>
        /// <param name="xmlData">the report XML</param>
        public ReportDefinition(string name, XmlDocument xmlData)
            : base(name)
        {
            if (name == null)
                throw new ArgumentNullException("name");
            if (xmlData == null)
                throw new ArgumentNullException("xmlData");
            CreateData();
            // The XML is stored only in compressed form; XmlData decompresses it on each read.
            Data.BlobData = XmlCompressor.Compress(xmlData);
        }

        /// <summary>
        /// Creates a new instance with the given data.
        /// </summary>
        /// <param name="name">the name of the report definition</param>
        /// <param name="xmlData">the report XML</param>
        public ReportDefinition(string name, string xmlData)
            : base(name)
        {
            if (name == null)
                throw new ArgumentNullException("name");
            if (xmlData == null)
                throw new ArgumentNullException("xmlData");
            CreateData();
            XmlDocument xml = new XmlDocument();
            // An empty string yields an empty XmlDocument instead of a LoadXml parse error;
            // malformed non-empty XML still throws here.
            if (!string.IsNullOrEmpty(xmlData))
            {
                xml.LoadXml(xmlData);
            }
            Data.BlobData = XmlCompressor.Compress(xml);
        }

        /// <summary>
        /// Creates a new instance with the given name and an empty XML document as the report.
        /// </summary>
        /// <param name="name">the name of the report definition</param>
        public ReportDefinition(string name)
            : this(name, new XmlDocument())
        {
        }

        /// <summary>
        /// Creates a new instance as a copy of the given one.
        /// </summary>
        /// <param name="reportDefinition">the report definition to be copied.</param>
        /// <param name="name">the name of the new instance</param>
        /// <param name="parent">the new instance's parent</param>
        public ReportDefinition(IReportDefinition reportDefinition, string name, IParentItem parent)
            : base(reportDefinition, name)
        {
            using (new PerformanceTimer("ReportDefinition.Copy", reportDefinition.ToString(), PerformanceLog))
            using (UpdateFlagCopyScope updateScope = new UpdateFlagCopyScope(this, reportDefinition))
            {
                CloneData(reportDefinition);
                MoveToInternal(-1, parent, ParentChildRelationType.Normal);
            }
        }

        /// <summary>
        /// Create new instance as a copy of <paramref name="reportDefinition"/>, using certain specific data for this instance.
        /// </summary>
        /// <param name="reportDefinition">Instance to copy.</param>
        /// <param name="id">ID of this instance.</param>
        /// <param name="name">Name of this instance.</param>
        /// <param name="parent">the new instance's parent</param>
        internal ReportDefinition(IReportDefinition reportDefinition, Guid id, string name,
            IParentItem parent, IDataItemVersionInfo versionInfo)
            : base(reportDefinition, id, name, versionInfo)
        {
            using (new PerformanceTimer("ReportDefinition.Copy", reportDefinition.ToString(), PerformanceLog))
            using (UpdateFlagCopyScope updateScope = new UpdateFlagCopyScope(this, reportDefinition))
            {
                CloneData(reportDefinition);
                MoveToInternal(-1, parent, ParentChildRelationType.Normal);
            }
        }

        /// <summary>
        /// Creates a new instance as a copy of the given one.
        /// </summary>
        /// <param name="reportDefinition">the report definition to be copied.</param>
        internal ReportDefinition(IReportDefinition reportDefinition, long versionTransactionNumber, IParentItem parent)
            : base(reportDefinition, versionTransactionNumber)
        {
            using (new PerformanceTimer("ReportDefinition.Copy", reportDefinition.ToString(), PerformanceLog))
            {
                CloneData(reportDefinition);
                MoveToInternal(-1, parent, ParentChildRelationType.Normal);
            }
        }

        internal ReportDefinition(ItemCache cache, Guid id, Guid copiedId, long versionTransactionNumber,
            string name,IParentItem parent, int relativeId, ParentChildRelationType relationType)
            : base(cache, id, copiedId,versionTransactionNumber, name, parent, relativeId, relationType)
        {}


        /// <summary>
        /// Parameterless constructor for deserialization.
        /// </summary>
        private ReportDefinition()
            : this(string.Empty)
        {
        }

        /// <summary>
        /// Return the most specialized extension recognized by Chromeleon for this type.
        /// </summary>
        public override string Extension
        {
            get { return "report"; }
        }

        /// <summary>
        /// Returns whether this report definition's URL might get too long.
        /// </summary>
        public override bool TypeHasUrlLimit
        {
            get { return true; }
        }

        /// <summary>
        /// Evaluates and returns the type version as should be used for creating
        /// a brand new version of this instance.
        /// </summary>
        /// <returns>the type version to use for a new version</returns>
        public override Version CurrentTypeVersion
        {
            get { return GetCurrentTypeVersion(false); }
        }

        /// <summary>
        /// Evaluates and returns the type version as should be used for creating
        /// a brand new version of this instance.
        /// </summary>
        /// <returns>the type version to use for a new version</returns>
        protected override Version GetCurrentTypeVersion(bool forSignatureHash)
        {
            // first, check whether this instance already has a version which needs to deserialized
            // in an old manner (using GetObject...); in this case, a new version should also use the old type version
            if (BaseData.StoredTypeVersion > TypeVersionWithUnversionedAdditionalItemData)
                return BaseData.StoredTypeVersion;
            // For a signature hash the stored version is always used, so the hash does not depend
            // on the data source or sequence state.
            if (forSignatureHash)
                return BaseData.StoredTypeVersion;
            // Additional data that must be written to the database forces the type version for
            // unversioned additional item data.
            if (Data.AdditionalItemData != null && Data.AdditionalItemData.IsSerializationToDatabaseRequired)
                return TypeVersionWithUnversionedAdditionalItemData;
            ISequence sequence = GetCurrentSequence() ?? OldSequence;
            // Once the sequence carries an electronic signature, the stored version is kept so the
            // signed content is not re-serialized in a new format.
            if (sequence != null && sequence.ElectronicSignature.Status != SignatureStatus.None)
                return BaseData.StoredTypeVersion;

            IDataSource dataSource = GetCurrentRawFileDataSource() ?? OldDataSource;

            if (dataSource == null)
                return BaseData.StoredTypeVersion;

            // Compressed columns are used only when the schema supports them; older schemas fall
            // back to MinimumTypeVersion.
            Version presentSchemaVersion = dataSource.PresentSchemaVersion;
            if (presentSchemaVersion >= SchemaVersions.VersionWithCompressedColumns)
                return SchemaVersions.VersionWithCompressedColumns;
            return MinimumTypeVersion;
        }

        /// <summary>
        /// Get or set the report XML. Uses compression; see <see cref="XmlCompressor"/>.
        /// If the report definition does not have its XML data loaded, it will try to
        /// load its data before it returns the compressed data. 
        /// </summary>
        public XmlDocument XmlData
        {
            get
            {
                // make sure that the data is loaded from the database if it's not already loaded
                if (Data.BlobData == null)
                {
                    try
                    {
                        LoadData(XmlDataCategory);
                    }
                    catch (NotSupportedException exception)
                    {
                        Log.Error(exception.Message, exception);
                        // The load failure is logged, then rethrown as NullReferenceException with
                        // the original as inner exception.
                        throw new NullReferenceException("report data could not be loaded", exception);
                    }
                }
                // A new XmlDocument is decompressed on each get, so edits to the returned document
                // are not stored until it is assigned back.
                return XmlCompressor.UncompresstoXml(Data.BlobData);
            }
            set
            {
                if (value == null)
                    throw new ArgumentNullException("value");
                SetChanged();
                Data.BlobData = XmlCompressor.Compress(value);
                OnPropertyChanged(XmlDataCategory);
            }
        }

        #endregion Construction

            #region overrides

        internal override void AssureAllVersionedDataLoaded()
        {
            base.AssureAllVersionedDataLoaded();
            // Ensures the report XML is also present before an operation that needs all versioned
            // data.
            if (Data.BlobData == null)
            {
                LoadData(XmlDataCategory);
            }
        }

        /// <summary>
        /// Create a new instance of the data associated with this data item.
        /// </summary>
        protected override ReportDefinitionData NewData()
        {
            return new ReportDefinitionData(this);
        }

        /// <summary>
        /// Copies this item (without versions).
        /// </summary>
        /// <param name="name">name of the copy</param>
        /// <param name="copyChild">callback for children to decide whether to copy them; can also be used for progress reporting</param>
        /// <param name="progressCallback">callback for progress reporting</param>
        /// <param name="copyAborted">to abort the copy operation, set to true</param>
        /// <returns>the copy; the returned instance will have the current version transaction number</returns>
        internal override DataItem CopyItemNoVersions(IParentItem parent, string name,
            Predicate<IDataItem> copyChild, CopyProgressCallback progressCallback, DataItem.CopyAborted copyAborted)
        {
            return new ReportDefinition(this, name, parent);
        }

        /// <summary>
        /// Copies this item (without children).
        /// </summary>
        /// <param name="id">the ID of the copy</param>
        /// <param name="parent">the parent of the copy; to be left unset on a non-root-item.</param>
        /// <param name="name">the name of the copy</param>
        /// <returns>the copy; the returned instance will have the current version transaction number.</returns>
        protected override IDataItem CopyVersion(Guid id, IParentItem parent, string name, IDataItemVersionInfo versionInfo)
        {
            return new ReportDefinition(this, id, name, parent, versionInfo);
        }

        protected override IDataItem CopyVersion(long versionTransactionNumber, IParentItem parent)
        {
            return new ReportDefinition(this, versionTransactionNumber, parent);
        }

       /// <summary>
        /// Writes data used by the hash method to compute a signature hash to the given stream.
        /// </summary>
        internal override void WriteDataToHashStream(IHashWriter writer)
        {
            base.WriteDataToHashStream(writer);
            if (Data.BlobData == null)
            {
                LoadData(XmlDataCategory);
            }
            // When verifying, the content written depends on the method the signature was made
            // with: hash methods before Version2 used the uncompressed XML string.
            if (writer.IsVerifying)
            {
                if (writer.Method >= ItemHashMethod.Version2)
                {
                    writer.WriteBytes(Data.BlobData);
                }
                else
                {
                    writer.WriteString(XmlCompressor.Uncompress(Data.BlobData));
                }
            }
            else  // signing: always call WriteBytes so that no compression is applied to temporary data
            {
                // New signatures always hash the compressed bytes and require at least Version2,
                // so later verification takes the WriteBytes branch.
                writer.WriteBytes(Data.BlobData);
                writer.NeedAtLeast(ItemHashMethod.Version2);
            }
        }

        protected override bool TypeCanBeCopiedFromProcChild
        {
            get { return true; }
        }

        #endregion overrides

        #region Custom Formulas

        /// <summary>
        /// Adds a custom formula to this report definition.
        /// </summary>
        /// <param name="formula">The formula to add.</param>
        /// <returns>True if the fornula was added, false if the formula name already exists.</returns>
        public bool AddCustomFormula(ICustomFormula formula)
        {
            // Formula names are unique regardless of case: adding "Area" when "AREA" exists
            // returns false and changes nothing.
            if (!Data.ExtensibleReportDefinitionData.CustomFormulas.Any(f => String.Equals(f.Name, formula.Name, StringComparison.OrdinalIgnoreCase)))
            {
                Data.ExtensibleReportDefinitionData.CustomFormulas.Add(new CustomFormula(formula));
                SetChanged();
                OnSourceChanged("add");
                return true;
            }
            return false;
        }

        /// <summary>
        /// Gets a custom formula by name.
        /// </summary>
        /// <param name="name">The name of the formula to get.</param>
        /// <returns>The formula if found, else null.</returns>
        public ICustomFormula GetCustomFormula(string name)
        {
            // Null is returned when no name matches.
            return Data.ExtensibleReportDefinitionData.CustomFormulas.FirstOrDefault(f => String.Equals(f.Name, name, StringComparison.OrdinalIgnoreCase));
        }

        /// <summary>
        /// Gets all custom formulas
        /// </summary>
        /// <returns>The formulas</returns>
        public IEnumerable<ICustomFormula> GetCustomFormulas()
        {
            // The stored list is returned directly, so changing it bypasses SetChanged and
            // SourceChanged.
            return Data.ExtensibleReportDefinitionData.CustomFormulas;
        }

        /// <summary>
        /// Removes a custom formula by name.
        /// </summary>
        /// <param name="name">The name of the formula to remove.</param>
        /// <returns>True if the formula existed and was removed, else false.</returns>
        public bool RemoveCustomFormula(string name)
        {
            var cf = GetCustomFormula(name);
            if (cf != null)
            {
                // RemoveAll drops every case-insensitive match, including any duplicates.
                Data.ExtensibleReportDefinitionData.CustomFormulas.RemoveAll(f => String.Equals(f.Name, cf.Name, StringComparison.OrdinalIgnoreCase));
                SetChanged();
                OnSourceChanged("remove");
                return true;
            }
            return false;
        }

        /// <summary>
        /// Updates a custom formula by name.
        /// </summary>
        /// <param name="formula">The formula to update.</param>
        /// <returns>True if the formula existed and was updated, else false.</returns>
        public bool UpdateCustomFormula(ICustomFormula formula)
        {
            var cf = GetCustomFormula(formula.Name);
            if (cf != null)
            {
                // The formula is replaced in place, so its position in the list is kept.
                var index = Data.ExtensibleReportDefinitionData.CustomFormulas.FindIndex(f => String.Equals(f.Name, cf.Name, StringComparison.OrdinalIgnoreCase));
                // A new CustomFormula is built from the argument, so the caller's object is not
                // stored.
                Data.ExtensibleReportDefinitionData.CustomFormulas[index] = new CustomFormula(formula);
                SetChanged();
                OnSourceChanged("update");
                return true;
            }
            return false;
        }

        /// <summary>
        /// SourceExtension
        /// </summary>
        public string SourceExtension
        {
            get { return Extension; }
        }
     
        /// <summary>
        /// SourceName
        /// </summary>
        public string SourceName
        {
            get { return Name; }
        }

        private void OnSourceChanged(string action)
        {
            // The handler is copied to a local first so an unsubscribe between the null check and
            // the call cannot cause a NullReferenceException.
            var handler = SourceChanged;
            if (handler != null)
                handler(this, new CustomFormulaSourceChangedEventArgs(action));
        }
        #endregion Custom Formulas
    }
}
