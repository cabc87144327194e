using System;
using System.Collections.Generic;
using Mivotor.Chromeleon.Common;
using Mivotor.Chromeleon.Common.DataTypes;
using Mivotor.Chromeleon.Data.Common;
using Mivotor.Chromeleon.Data.Configuration;
using Mivotor.Common;
using Mivotor.Common.Serialization;
using Mivotor.Common.Utilities;
using log4net;

namespace Mivotor.Chromeleon.Data
{
    /// <summary>
    /// Represents an Electronic Report
    /// </summary>
    /// <remarks>
    /// <para>
    /// An Electronic Report contains a report chart along with all report contents (including
    /// Injection Reports and submitted report values).
    /// </para>
    /// </remarks>
    [CmDataContract]
    public class ElectronicReport : ParentItem<ElectronicReportData>, IElectronicReport
    {
        /// <summary>
        /// The type version with electronic signature.
        /// </summary>
        internal static readonly Version TypeVersionWithElectronicSignature = SchemaVersions.VersionWithElectronicSignature;
        /// <summary>
        /// Create an Electronic Report from an existing one.
        /// </summary>
        /// <param name="report">The report to copy from</param>
        /// <param name="name">The name of the new report</param>
        /// <param name="removeSignature">whether the electronic signature should be removed in the new report</param>
        /// <param name="parent">The parent of the new report</param>
        /// <returns>The new electronic report</returns>
        public ElectronicReport(IElectronicReport report, string name, IParentItem parent, bool removeSignature) :
            this(report, name, parent, delegate { return true; }, removeSignature)
        {
        }

        /// <summary>
        /// Create an Electronic Report from an existing one.
        /// </summary>
        /// <param name="report">The report to copy from</param>
        /// <param name="name">The name of the new report</param>
        /// <param name="copyChild">Predicate to detemine if the report child item should be copied</param>
        /// <param name="removeSignature">whether the electronic signature should be removed in the new report</param>
        /// <param name="parent">The parent of the new report</param>
        /// <returns>The new electronic report</returns>
        public ElectronicReport(IElectronicReport report, string name, IParentItem parent, Predicate<IDataItem> copyChild, bool removeSignature) :
            this(report, name, parent, copyChild, delegate { return true; }, new DataItem.CopyAborted(), removeSignature)
        {
        }

        /// <summary>
        /// Create an Electronic Report from an existing one.
        /// </summary>
        /// <param name="report">The report to copy from</param>
        /// <param name="name">The name of the new report</param>
        /// <param name="copyChild">Predicate to detemine if the report child item should be copied</param>
        /// <param name="parent">The parent of the new report</param>
        /// <returns>The new electronic report</returns>
        public ElectronicReport(IElectronicReport report, string name, IParentItem parent, Predicate<IDataItem> copyChild) :
            this(report, name, parent, copyChild, false)
        {
        }

        /// <summary>
        /// Create an Electronic Report from an existing one.
        /// </summary>
        /// <param name="report">The report to copy from</param>
        /// <param name="name">The name of the new report</param>
        /// <param name="parent">The parent of the new report</param>
        /// <returns>The new electronic report</returns>
        public ElectronicReport(IElectronicReport report, string name, IParentItem parent) :
            this(report, name, parent, false)
        {
        }

        /// <summary>
        /// Create an Electronic Report from an existing one.
        /// </summary>
        /// <param name="report">The report to copy from</param>
        /// <param name="name">The name of the new report</param>
        /// <param name="parent">The parent of the new report</param>
        /// <param name="copyChild">Predicate to detemine if the report child item should be copied</param>
        /// <param name="progressCallback">callback delegate to process upon progress</param>
        /// <param name="copyAborted">the object to register abortion of the copying operation</param>
        /// <param name="removeSignature">whether the electronic signature should be removed in the new report</param>
        /// <returns>The new electronic report</returns>
        internal ElectronicReport(IElectronicReport report, string name, IParentItem parent, Predicate<IDataItem> copyChild, CopyProgressCallback progressCallback, DataItem.CopyAborted copyAborted, bool removeSignature)
            : base(report, name)
        {
            // The copy constructor runs under a performance timer named after the source report,
            // so the whole copy, including children, is measured as one operation.
            using (new PerformanceTimer("ElectronicReport.Copy", report.ToString(), DataItem.PerformanceLog))
            {
                // Everything that changes this instance during the copy runs inside the
                // update-flag copy scope, so data cloning, re-parenting and child copying are
                // treated as one copy step rather than separate edits.
                using (new UpdateFlagCopyScope(this, report))
                {
                    // The data is cloned before the move so the report already carries its copied
                    // content, and a reset signature if requested, when it is attached to the new
                    // parent.
                    this.CloneReportData(report, removeSignature);
                    // -1 is passed as the relative id to the new parent, with the electronic
                    // report relation type.
                    MoveToInternal(-1, parent, ParentChildRelationType.ElectronicReport);
                    // Children are copied last, after this report has its parent, and only those
                    // for which copyChild returns true.
                    CopyChildren(report, copyChild, progressCallback, copyAborted);
                }
            }
        }

        /// <summary>
        /// copies a report for a new version
        /// </summary>
        /// <param name="report">The report to copy from</param>
        /// <param name="id">Id of the newly copied item</param>
        /// <param name="name">The name of the newly copied item</param>
        /// <param name="parent">The parent of the new report</param>
        /// <param name="versionInfo">The IDataItemVersioninfo, which stores the transaction id of the new version
        /// and possibly the new expiry date</param>
        internal ElectronicReport(IElectronicReport report, Guid id, string name, IParentItem parent, IDataItemVersionInfo versionInfo)
            : base(report, id, name, versionInfo)
        {
            // A version copy clones the data only; no children are copied and the signature is
            // never reset here.
            using (new PerformanceTimer("ElectronicReport.Copy", report.ToString(), DataItem.PerformanceLog))
            {
                using (new UpdateFlagCopyScope(this, report))
                {
                    this.CloneData(report);
                    MoveToInternal(-1, parent, ParentChildRelationType.ElectronicReport);
                }
            }
        }

        /// <summary>
        /// copies a report for a previous version
        /// </summary>
        /// <param name="report">The report to copy from</param>
        /// <param name="versionTransactionNumber">Transaction id of the previous version</param>
        /// <param name="parent">The parent of the new report</param>
        internal ElectronicReport(IElectronicReport report, long versionTransactionNumber, IParentItem parent)
            : base(report, versionTransactionNumber)
        {
            using (new PerformanceTimer("ElectronicReport.Copy", report.ToString(), DataItem.PerformanceLog))
            {
                // Unlike the other copy constructors, this one does not open an update-flag copy
                // scope.
                this.CloneData(report);
                MoveToInternal(-1, parent, ParentChildRelationType.ElectronicReport);
            }
        }

        /// <summary>
        /// Create a new Electronic Report instance. This constructor is used by
        /// DataItemFactory.
        /// </summary>
        /// <param name="cache">The item cache to cache this instance in.  May be null.</param>
        /// <param name="id">The UUID of the new instance.  Can be Guid.Empty, in which case one is
        /// generated.</param>
        /// <param name="copiedId">The UUID of the data item that was copied to create this item.
        /// Guid.Empty if this item was not created by copying.</param>
        /// <param name="versionTransactionNumber">The version transaction if the new instance is reading
        /// data from a database version. Otherwise zero.</param>
        /// <param name="name">Name of the new instance</param>
        /// <param name="parent">Parent of the new instance</param>
        /// <param name="relativeId">relative id as read from the parent's children table</param>
        /// <param name="relationType">the relation type as read from the parent's children table</param>
        internal ElectronicReport(ItemCache cache, Guid id, Guid copiedId, long versionTransactionNumber,
                              string name, IParentItem parent, int relativeId, ParentChildRelationType relationType)
            : base(cache, id, copiedId, versionTransactionNumber, name, parent, relativeId, relationType)
        { }

        /// <summary>
        /// Empty constructor used by serializer ONLY
        /// </summary>
        private ElectronicReport() : this(string.Empty, string.Empty) { }

        #region Constructors and Factories
        /// <summary>
        /// Creates an Electronic Report with specific XDocumentData.
        /// </summary>
        /// <param name="name">Name of this Electronic Report</param>
        /// <param name="parent">report will be used with this paretn</param>
        /// <param name="xmlData">The XML fragment to store in the report</param>
        public ElectronicReport(string name, string xmlData, IParentItem parent)
            : this(name, xmlData)
        {
            // The report is attached only after the other constructor has validated the arguments
            // and created the data.
            MoveToInternal(-1, parent, ParentChildRelationType.ElectronicReport);
        }

        /// <summary>
        /// Creates an Electronic Report with specific XDocumentData.
        /// </summary>
        /// <param name="name">Name of this Electronic Report</param>
        /// <param name="xmlData">The report data to store in the report</param>
        public ElectronicReport(string name, string xmlData)
            : base(name)
        {
            // Both checks run after the base constructor has already received the name, so a null
            // name reaches base(name) before this exception is thrown.
            if (name == null)
            {
                throw new ArgumentNullException("name");
            }
            if (xmlData == null)
            {
                throw new ArgumentNullException("xmlData");
            }
            // The data object must exist before XmlData is assigned to it.
            CreateData();
            this.Data.XmlData = xmlData;
        }
        #endregion

        #region IElectronicReport Members

        /// <summary>
        /// Gets/Sets the XML report data.
        /// </summary>
        public string XmlData
        {
            get { return Data.XmlData; }
            set
            {
                // Setting XmlData marks the item as changed, which IsUpToDate then reports as up
                // to date.
                Data.XmlData = value;
                SetChanged();
            }
        }

        /// <summary>
        /// Gets the last report update log entry.
        /// </summary>
        /// <value>
        /// The last report update log entry.
        /// </value>
        public ITransactionLogEntry LastReportUpdateLogEntry
        {
            get
            {
                // The LastReportUpdateLogEntry of the ElectronicReport data instance
                // contains the ITransactionLogEntry that was committed when the last
                // InjectionReport was added, removed or submitted. If no operation on
                // an InjectionReport happened so far within the ElectronicReport the
                // ITransactionLogEntry within the ElectronicReport data instance
                // should identical to the LastUpdateLogEntry of the parent peak receiver.
                return Data.LastReportUpdateLogEntry;
            }
        }

        /// <summary>
        /// Gets the children items containing Injection Reports.
        /// </summary>
        public IElectronicInjectionReportList InjectionReports
        {
            get
            {
                return this.Children.InjectionReports;
            }
        }

        /// <summary>
        /// Check if electronic report is newest.
        /// </summary>
        public bool IsUpToDate
        {
            get
            {
                //if electronic report is reverted previously don't need to check any further.
                if ( VersionReverted ) return false;

                // An unsaved change counts as up to date, so the later log entry comparison only
                // applies to stored reports.
                if ( Changed ) return true;

                //if the report is on external server, it does't need be updated.
                if ( DataSource.Type == DataSourceType.ExternalServer ) return true;

                // Any signature status other than NotSigned makes the report up to date, whatever
                // the template and log entries say.
                if ( ElectronicSignature.Status != SignatureStatus.NotSigned ) return true;

                // This local only passes the current instance to the static template check.
                ElectronicReport reportImpl = this;

                //check working report template
                if ( IsExternalReportTemplateNewer( reportImpl ) )
                    return false;

                // compare the the ITransactionLogEntrys of the ElectronicReport and the peak
                // receiver to find out if the ElectronicReport is newer. A report that holds no
                // entry of its own (none of its injection reports changed since it was stored)
                // stands with its own last update.
                ITransactionLogEntry reportEntry = LastReportUpdateLogEntry ?? LastUpdateLogEntry;
                if ( reportEntry.Id == Parent.LastUpdateLogEntry.Id )
                {
                    return true;
                }
                return false;
            }
        }

        /// <summary>
        /// Gets the collection of the built in spectral libraries or 3D spectra libraries is used when the electronic report was developed.
        /// </summary>
        /// <value>
        /// The used external spectral libraries.
        /// </value>
        public IDictionary<string, DateTimeOffset?> UsedExternalSpectralLibraries
        {
            get { return Data.ExtensibleElectronicReportData.UsedExternalSpectralLibraries; }
        }

        /// <summary>
        /// Gets or sets the URL where the Chromeleon report template is used when the electronic report template was developed.
        /// </summary>
        /// <value>
        /// The URL where the Chromeleon report template is used when the electronic report was developed.
        /// </value>
        public string UsedExternalReportTemplateUrl
        {
            get { return Data.ExtensibleElectronicReportData.UsedExternalReportTemplateUrl; }
            set { Data.ExtensibleElectronicReportData.UsedExternalReportTemplateUrl = value; }
        }

        /// <summary>
        /// Checks whether external report template is newer.
        /// </summary>
        /// <param name="reportImpl">The report impl.</param>
        /// <returns>True if report template is never, otherwise false.</returns>
        static bool IsExternalReportTemplateNewer( ElectronicReport reportImpl )
        {
            // An empty or missing template URL means no template is checked, and the result is
            // false.
            if ( !string.IsNullOrEmpty( reportImpl.UsedExternalReportTemplateUrl ) )
            {
                IDataItem item;
                var templateUri = UriHelper.ConvertToUri( reportImpl.UsedExternalReportTemplateUrl, UriKind.Absolute );

                if ( templateUri != null )
                {
                    // A valid URI whose template cannot be found in the item cache is treated as a
                    // newer template, so the report becomes out of date.
                    if ( ItemCache.TryGetItem( templateUri, out item ) )
                    {
                        // When either log entry is null, the template is not treated as newer.
                        if ( item.LastUpdateLogEntry != null
                             && reportImpl.LastUpdateLogEntry != null &&
                             item.LastUpdateLogEntry.StartTime > reportImpl.LastUpdateLogEntry.StartTime )
                        {
                            return true;
                        }
                    }
                    else
                    {
                        return true;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Returns the electronic signature of this report.
        /// </summary>
        /// <value>The electronic signature.</value>
        public IElectronicSignature ElectronicSignature
        {
            get
            {
                return Data.ElectronicSignature;
            }
        }

        #endregion

        #region DataItem overrides
        /// <summary>
        /// Gets the extension.
        /// </summary>
        /// <value>The extension.</value>
        public override string Extension
        {
            // This is the file extension used for electronic reports.
            get { return "ereport"; }
        }

        /// <summary>
        /// Gets the version of the implementing DataItem for persisting its data.
        /// </summary>
        /// <value>The current type version.</value>
        public override Version CurrentTypeVersion
        {
            get { return GetCurrentTypeVersion(false); }
        }

        /// <summary>
        /// Gets the minimum type version supporting the implementing DataItem class.
        /// </summary>
        /// <remarks>
        /// <para>
        /// This value corresponds to the version, of the database schema, being the first version supporting the implementing DataItem class.
        /// </para>
        /// </remarks>
        /// <value>The minimum type version being the first version supporting the implementing DataItem class.</value>
        public override Version MinimumTypeVersion
        {
            get
            {
                return SchemaVersions.VersionWithElectronicReport;
            }
        }
        #endregion

        #region Implementation
        /// <summary>
        /// Create a BinaryDataItem strongly typed to ElectronicReportData
        /// </summary>
        /// <returns>An instance of an ElectronicReportData.</returns>
        protected override ElectronicReportData NewData()
        {
            // The data object keeps a reference to this report.
            return new ElectronicReportData(this);
        }

        /// <summary>
        /// Perform required steps after data load or creation
        /// </summary>
        protected override void InitDataAfterLoadOrCreate()
        {
            base.InitDataAfterLoadOrCreate();
            // Complex property events are registered again after every load or creation, because
            // the data object may have been replaced.
            RegisterComplexPropertyEvents();
        }

        /// <summary>
        /// creates a completely new DataItem instance as copy of this DataItem
        /// </summary>
        /// <param name="parent">parent of the new DataItem</param>
        /// <param name="name">name of the new DataItem
        /// </param>
        /// <param name="copyChild">Predicate to detemine if the report child item should be copied</param>
        /// <param name="progressCallback">callback delegate to process upon progress</param>
        /// <param name="copyAborted">the object to register abortion of the copying operation</param>
        internal override DataItem CopyItemNoVersions(IParentItem parent, string name, Predicate<IDataItem> copyChild, CopyProgressCallback progressCallback, CopyAborted copyAborted)
        {
            return CopyItemNoVersions(parent, name, copyChild, progressCallback, copyAborted, false);
        }

        /// <summary>
        /// creates a completely new DataItem instance as copy of this DataItem
        /// </summary>
        /// <param name="parent">parent of the new DataItem</param>
        /// <param name="name">name of the new DataItem</param>
        /// <param name="copyChild">Predicate to detemine if the report child item should be copied</param>
        /// <param name="progressCallback">callback delegate to process upon progress</param>
        /// <param name="copyAborted">the object to register abortion of the copying operation</param>
        /// <param name="removeSignature">whether the electronic signature should be removed in the new report</param>
        /// <returns>The new electronic report</returns>
        internal ElectronicReport CopyItemNoVersions(IParentItem parent, string name, Predicate<IDataItem> copyChild, CopyProgressCallback progressCallback, CopyAborted copyAborted, bool removeSignature)
        {
            // all Injection Reports are always part of clone operation, since
            // the e-report must not consist partially of the last updated version
            // when saving to database.
            var newReport = new ElectronicReport(this, name, parent, delegate { return true; }, progressCallback, copyAborted, removeSignature);
            return newReport;
        }

        /// <summary>
        /// creates a version copy of this DataItem
        /// </summary>
        /// <param name="id">Id of the new DataItem</param>
        /// <param name="parent">parent of the new DataItem</param>
        /// <param name="name">name of the new DataItem</param>
        /// <param name="versionInfo">The IDataItemVersioninfo, which stores the transaction id of the new version
        /// and possibly the new expiry date</param>
        protected override IDataItem CopyVersion(Guid id, IParentItem parent, string name, IDataItemVersionInfo versionInfo)
        {
            // all Injection Reports are always part of clone operation, since
            // the e-report must not consist partially of the last updated version
            // when saving to database.
            return new ElectronicReport(this, id, name, parent, versionInfo);
        }

        /// <summary>
        /// creates a version copy of the requested version of this DataItem
        /// </summary>
        /// <param name="parent">parent of the new DataItem</param>
        /// <param name="versionTransactionNumber">version identifier which represents a TransactionLogEntry</param>
        protected override IDataItem CopyVersion(long versionTransactionNumber, IParentItem parent)
        {
            return new ElectronicReport(this, versionTransactionNumber, parent);
        }

        /// <summary>
        /// Copies the report data.
        /// </summary>
        /// <param name="item">The item.</param>
        /// <param name="removeSignature">indicates whether the electronic signature should be removed</param>
        private void CloneReportData(IDataItem item, bool removeSignature)
        {
            CloneData(item);
            // The signature is reset after CloneData, because cloning copies it from the source
            // report.
            if ( removeSignature )
                this.Data.ElectronicSignature.Reset();
        }

        /// <summary>
        /// Gets a value indicating whether renaming of this DataItem affects only the current DataItem version or all its versions.
        /// </summary>
        /// <value><c>true</c> if renaming of DataItem affects all its versions; otherwise, <c>false</c>.</value>
        internal override bool RenamingAffectsAllVersions
        {
            get
            {
                // Renaming changes the name on every version.
                return true;
            }
        }

        /// <summary>
        /// Gets a value indicating whether renaming this DataItem leads to a new version of this item.
        /// </summary>
        /// <value>
        /// 	<c>true</c> if renaming of DataItem does not produce a new version; otherwise, <c>false</c>.
        /// </value>
        internal override bool RenamingIsNotLogicalUpdate
        {
            get
            {
                // A rename does not produce a new version.
                return true;
            }
        }

        /// <summary>
        /// Gets a value indicating whether last update and final update time of the item are
        /// modified by change of this item.
        /// </summary>
        /// <remarks>
        /// <para>
        /// For the electronic report item this value should return
        /// true if a signature is waiting to be re-signed due to changing the parent of the report item.
        /// </para>
        /// </remarks>
        /// <value><c>true</c> if last update and final update time should not be modified; otherwise, <c>false</c>.</value>
        internal override bool DoNotChangeLastUpdate
        {
            get
            {
                // The cast means this assumes the interface is always implemented by the concrete
                // ElectronicSignature class; any other implementation throws InvalidCastException.
                ElectronicSignature signature = (ElectronicSignature)ElectronicSignature;
                // Any pending re-sign state other than Unknown keeps the last update and final
                // update times unchanged.
                return signature.PendingResignStates != SignatureStates.Unknown;
            }
        }

        /// <summary>
        /// Gets a value indicating whether the value returned by the Name property contribute to the
        /// value returned by the HierarchyHash property of the parent item.
        /// </summary>
        /// <value>
        /// 	<c>true</c> if the value returned by Name contributes to the value returned by HierarchyHash
        /// of the parent; otherwise, <c>false</c>.
        /// </value>
        internal override bool NameContributesToParentHash
        {
            get
            {
                //name changing does not contribute to Parent hash in electronic report case
                return false;
            }
        }

        /// <summary>
        /// gets the item (log) operation that should be processed in the context of this item
        /// </summary>
        /// <param name="defaultOperation"></param>
        /// <returns></returns>
        protected override ItemOperation GetCurrentAuditTrailOperation(ItemOperation defaultOperation)
        {
            ItemOperation operation = base.GetCurrentAuditTrailOperation(defaultOperation);
            // A signature verification operation is kept as it is; any other operation may be
            // replaced by the operation pending on the signature.
            if ( operation != ItemOperation.ESignatureVerification )
                operation = Data.ElectronicSignature.GetPendingAuditTrailOperation(operation);
            return operation;
        }

        /// <summary>
        /// Gets a value indicating whether processors working on an unversioned copy of this item should
        /// update the same instance of this item or a new copy.
        /// </summary>
        /// <value>
        /// 	<c>true</c> if updates should be applied to the same item instance; otherwise, <c>false</c>.
        /// </value>
        internal override bool ForceUnversionedUpdate
        {
            get
            {
                SignatureStates? pendingAction = this.Data.ElectronicSignature.PendingState;
                // A pending state of Unknown, Signed or Failed, or any pending re-sign, makes
                // processors update this instance instead of a new copy. A null pending state or
                // any other value falls through to the re-sign check.
                if (pendingAction != null && (pendingAction == SignatureStates.Unknown || pendingAction == SignatureStates.Signed || pendingAction == SignatureStates.Failed))
                    return true;
                else if (this.Data.ElectronicSignature.PendingResignStates != SignatureStates.Unknown)
                    return true;
                else
                    return false;
            }
        }

        #region commit / rollback small data object operations
        internal override void CommitStatus()
        {
            // The pending signature state is cleared only when the data is loaded, since otherwise
            // there is no signature object to clear. It is cleared before the base status is
            // committed.
            if ( DataLoaded ) Data.ElectronicSignature.ClearPendingState();
            base.CommitStatus();
        }
        internal override void RollbackStatus()
        {
            // The pending state is cleared on rollback just as on commit, so a rolled-back
            // signature change is not kept.
            if ( DataLoaded ) Data.ElectronicSignature.ClearPendingState();
            base.RollbackStatus();
        }
        #endregion

        /// <summary>
        /// Writes the data fields for this item instance to the stream supplied.
        /// </summary>
        /// <param name="writer">IHashWriter</param>
        internal override void WriteDataToHashStream(IHashWriter writer)
        {
            base.WriteDataToHashStream(writer);

            // need to ensure a string because, the XmlData can be large and exceed the limits of WriteArray method
            writer.WriteString(XmlData);
            writer.WriteObject(Data.ExtensibleElectronicReportData);
        }

        /// <summary>
        /// gets the minimum type version needed for this item Data
        /// </summary>
        /// <returns></returns>
        protected override Version GetCurrentTypeVersion(bool forSignatureHash)
        {
            //if it is loaded from database, we have to return the same version,
            //otherwise export with same name will cause a version
            //conflict. That means  - it is a data downgrade operation.
            if ( BaseData.StoredTypeVersion > TypeVersionWithUnversionedAdditionalItemData )
            {
                return BaseData.StoredTypeVersion;
            }

            if ( Data.AdditionalItemData != null && Data.AdditionalItemData.IsSerializationToDatabaseRequired )
                return TypeVersionWithUnversionedAdditionalItemData;

            // When a signature hash is computed, the signature version is skipped so the hash does
            // not depend on the signature itself.
            if ( ElectronicSignature.Status != SignatureStatus.NotSigned && !forSignatureHash )
                return TypeVersionWithElectronicSignature;

            return MinimumTypeVersion;
        }

        /// <summary>
        /// Gets the transactions of all referenced versioned items.
        /// </summary>
        protected override Dictionary<Guid, ITransactionLogEntry> GetReferencedVersionedTransactionsImpl()
        {
            // Entries are keyed by id, so an id that appears more than once is stored only once
            // and the last entry written wins.
            var result = base.GetReferencedVersionedTransactionsImpl();

            // Add lastReportUpdateLogEntry
            var entry = this.LastReportUpdateLogEntry;
            if (entry != null)
                result[entry.Id] = entry;

            // Add ElectronicSignature
            ElectronicSignature electronicSignature = (ElectronicSignature)this.ElectronicSignature;
            foreach (var subEntry in electronicSignature.GetReferencedTransactions())
                 result[subEntry.Id] = subEntry;

            return result;
        }
        #endregion
    }
}
