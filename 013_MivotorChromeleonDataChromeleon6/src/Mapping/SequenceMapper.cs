/*
 * Maps a Chromeleon 6 sequence into a Sequence data item and lists that sequence's children.
 * LoadData opens the sequence through its object location and copies the title, the timebase as
 * instrument, injection custom fields built from each sample's user-defined columns and
 * identification, the electronic signature, creation and last-update log entries, and the
 * preferred report name. The signature comes from child SOR files, or from the sequence itself
 * when there are none. LoadChildren adds to the base children one implicit copy per sample, a
 * report definition and layout for the recent RDF, and a signature item when the sequence is
 * signed. COM objects taken from the SDK are released after use.
 */
namespace Mivotor.Chromeleon.Data.Chromeleon6DataAccess.Mapping
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Transactions;

    using CM6SDKLib;

    using Common;
    using Chromeleon.Common.DataTypes;
    using Chromeleon.Data.Common;
    using Logging;
    using Properties;

    /// <summary>
    /// Bound to ISequence through the base constructor, so the connection adapter can hand it
    /// sequence items.
    /// </summary>
    internal class SequenceMapper : BaseChromeleon6Mapper
    {
        public SequenceMapper(Chromeleon6ConnectionAdapter connectionAdapter)
            : base(connectionAdapter, typeof (ISequence))
        {
        }

        /// <summary>
        /// The item is cast to Sequence, so any other item type throws InvalidCastException before
        /// any COM object is opened. recentRdf starts as null because an exception can occur before
        /// it is read, and the finally block runs in either case.
        /// </summary>
        public override void LoadData(IDataItem item)
        {
            var sequenceData = ((Sequence) item).Data;
            CmObjLocation cm6ObjLocation = GetObjLocation(item);
            CmSequence cm6Sequence = cm6ObjLocation.Sequence();
            CmObjLocation recentRdf = null;
            try
            {
                InitializeCreationAndUpdateTime(sequenceData);
                sequenceData.Title = cm6Sequence.Title;
                // The CM6 timebase is stored as the instrument of the mapped sequence.
                sequenceData.Instrument = cm6Sequence.Timebase;

                MapInjectionCustomFields(sequenceData, cm6Sequence);
                // The signature must be read before the log entries, which may take the signer's
                // entry.
                MapElectronicSignature(sequenceData, cm6ObjLocation, cm6Sequence);
                sequenceData.CreationLogEntry = CreateLogEntry(cm6Sequence.CreationDate, cm6Sequence.CreationOperator);
                sequenceData.LastUpdateLogEntry = GetLastTransactionLogEntry(sequenceData, cm6Sequence.UpdateDate, cm6Sequence.UpdateOperator);

                recentRdf = cm6Sequence.RecentRdf;
                // The name is kept only if the item already has a report definition with that
                // name; see MapPreferredReportDefinitionName.
                MapPreferredReportDefinitionName(item, sequenceData, recentRdf.Name);
            }
            finally
            {
                SafeReleaseComObject(recentRdf);
                SafeReleaseComObject(cm6Sequence);
                SafeReleaseComObject(cm6ObjLocation);
            }
        }

        /// <summary>
        /// Reuses the highest signature log entry only when both its time and user match the update
        /// data; otherwise a fresh entry is built, so an unrelated signer is never attributed to
        /// this update.
        /// </summary>
        private ITransactionLogEntry GetLastTransactionLogEntry(SequenceData sequenceData, DateTime updateDate,
                                                           string updateOperator)
        {
            // in CM6 the ElectronicReports keep the information about signature of their data.
            // when mapping a sequence from CM6 to CM7 we try to restore the signature information from this ElectronicReports
            ITransactionLogEntry entryOfLastSigner = sequenceData.ElectronicSignature.GetLogEntryOfHighestSignatureState();
            // A null entry means there is no signer entry to reuse, so a fresh entry is built from
            // the update date and operator.
            if(entryOfLastSigner != null)
            {
                // Both must match: the start time and an ordinal, case-sensitive user name
                // comparison.
                if(entryOfLastSigner.StartTime.DateTime.Equals(updateDate)
                   && entryOfLastSigner.User.Name.Equals(updateOperator, StringComparison.Ordinal))
                {
                    return entryOfLastSigner;
                }
            }
            return CreateLogEntry(updateDate, updateOperator);
        }

        /// <summary>
        /// The lookup uses the comparer of the ReportDefinitions dictionary. A name that isn't a
        /// key leaves both preferred names unchanged. The same name is used for the report
        /// definition and the layout, which matches LoadChildren adding a layout under the RDF
        /// name.
        /// </summary>
        private static void MapPreferredReportDefinitionName(IDataItem item, SequenceData sequenceData, string preferredRdf)
        {
            if(((ISequence) item).ReportDefinitions.ContainsKey(preferredRdf))
            {
                sequenceData.PreferredReportDefinitionName = preferredRdf;
                sequenceData.PreferredDataPresentationLayoutName = preferredRdf;
            }
        }

        /// <summary>
        /// Keeps one builder per distinct column name across all samples. The dictionary ignores
        /// case, so "Conc" and "conc" share the builder created under the spelling seen first. Each
        /// column's CM6 property definition is fetched once. Each sample's values go to the
        /// builders in sample order. Only after the loop does each builder become a custom field.
        /// The cm6_sample_id field is added during the loop, so when any sample has an
        /// identification, that field comes before every user-defined field in
        /// InjectionCustomFields.
        /// </summary>
        private static void MapInjectionCustomFields(SequenceData sequenceData, CmSequence cm6Sequence)
        {
            var datasource = cm6Sequence.Directory.DataSource;
            var builderByName = new Dictionary<string, CustomFieldBuilder>(StringComparer.InvariantCultureIgnoreCase);

            ICustomFieldValue sampleIdCustomFieldValue = null;

            // this is potentially ver slow : O( |Samples| * |CustomFields| !!!!! )
            int samples = cm6Sequence.NSamples;
            for (int sampleIndex = 0; sampleIndex < samples; sampleIndex++)
            {
                CmSample cm6Sample = cm6Sequence.GetSample(sampleIndex);

                string userDefinedColumns = GetUserDefinedColumnsAsString(cm6Sample);
                if(!String.IsNullOrEmpty(userDefinedColumns))
                {
                    // this will be very slow, because it is O ( |PossibleUserDefinedColumns| * |Samples| )
                    // but actually there are only a few UserDefinedColumns that are not empty
                    string[] customFieldNames = userDefinedColumns.Split(',');
                    // Empty names from ",," or a trailing comma are skipped by the check below, so
                    // "A,,B," yields only A and B.
                    foreach (var customFieldName in customFieldNames)
                    {
                        if(!String.IsNullOrEmpty(customFieldName))
                        {
                            CustomFieldBuilder builder;

                            if (!builderByName.TryGetValue(customFieldName, out builder))
                            {
                                // The COM property object is kept by the builder and released
                                // after the loop through its Cm6Definition.
                                CmUserDefColProp prop = datasource.get_UserDefColProperties(customFieldName);
                                builder = new CustomFieldBuilder(customFieldName, prop);
                                builderByName.Add(customFieldName, builder);
                            }

                            object value = cm6Sample.get_UserDefColValue(customFieldName);
                            // The builder receives null as its first argument and the raw COM
                            // value as its second.
                            builder.Add(null, value);
                        }
                    }
                }

                // the UDC/CustomFields cm6_sample_id needs to be processed explicitly, because it is not returned in UserDefColNames
                string sampleIdentification = cm6Sample.Ident;
                if (!String.IsNullOrEmpty(sampleIdentification))
                {
                    // The field is created lazily, so a sequence whose samples all have empty
                    // identifications gets no cm6_sample_id field.
                    if (sampleIdCustomFieldValue == null)
                    {
                        // Chromeleon 6 used to restrict the length of sample identification to 255 chars.
                        ITypeString sampleIdType = new TypeString(255);
                        var customField = new CustomField("cm6_sample_id", Resources.Sample_ID_ShortName, Resources.Sample_ID_LongName, sampleIdType);
                        sequenceData.InjectionCustomFields.Add(customField);
                        sampleIdCustomFieldValue = new CustomFieldValue(customField);
                    }
                    MappingHelper.SetCustomFieldValue(sampleIdCustomFieldValue, sampleIdentification, CmUserDefColType.cm_udc_string);
                }

                // Each sample COM object is released before the next one is fetched.
                MappingHelper.SafeReleaseComObject(cm6Sample);
            }

            foreach (var customFieldBuilder in builderByName.Values)
            {
                // The CM6 definition is released only after CreateCustomField has used it.
                sequenceData.InjectionCustomFields.Add(customFieldBuilder.CreateCustomField());
                MappingHelper.SafeReleaseComObject(customFieldBuilder.Cm6Definition);
            }
        }

        /// <summary>
        /// Any COM failure is logged as a fatal import issue and then rethrown with its original
        /// stack trace, so the caller's finally blocks still release their COM objects.
        /// </summary>
        private static string GetUserDefinedColumnsAsString(ICmSample cm6Sample)
        {
            try
            {
                // this will be very slow, because it is O ( |PossibleUserDefinedColumns| * |Samples| )
                // but actually there are only a few UserDefinedColumns that are not empty
                return cm6Sample.UserDefColNames;
            }
            catch(Exception e)
            {
                ImportLog.Write(new LogEntry(ImportIssue.ComException, Severity.Fatal)
                {
                    Message = Resources.CM6_ERR_CannotReadUDC,
                    Exception = e,
                });
                throw;
            }
        }

        /// <summary>
        /// Every child of type SOR file is loaded into the same ElectronicSignature, in the order
        /// the children are enumerated. The sequence's own signature is read only when no SOR file
        /// child exists.
        /// </summary>
        private void MapElectronicSignature(SequenceData sequenceData, CmObjLocation cm6ObjLocation, CmSequence cm6Sequence)
        {
            bool foundChildSorFile = false;
            
            IEnumerable<CmObjLocationDto> children = CmObjLocationDto.GetChildrenOf(cm6ObjLocation);
            foreach (var child in children)
            {
                if(child.Type == CmDirType.cm_dir_sor_file)
                {
                    MapElectronicSignature(sequenceData, child.ToCmObjLocation());
                    foundChildSorFile = true;
                }
            }

            if(!foundChildSorFile)
            {
                ElectronicReportMapper.LoadSignatureFromSequence(sequenceData.ElectronicSignature, cm6Sequence);
            }
        }

        /// <summary>
        /// Any sign status other than cm_csign_invalid counts as signed. LoadChildren uses this to
        /// decide whether a signature item is added.
        /// </summary>
        private static bool IsSigned(CmSequence cm6Sequence)
        {
            return cm6Sequence.SignStatus != CmSignStatus.cm_csign_invalid;
        }

        private void MapElectronicSignature(SequenceData sequenceData, CmObjLocation sorFileLocation)
        {
            CmSorFile sorFile = null;
            try
            {
                sorFile = sorFileLocation.SorFile();
                // The XML text of the SOR file is handed to the electronic report mapper, which
                // fills the sequence's signature from it.
                string xmlData = sorFile.Data(0);

                ElectronicReportMapper.LoadSignatureFromXml(sequenceData.ElectronicSignature, xmlData);
            }
            finally
            {
                SafeReleaseComObject(sorFile);
            }
        }

        /// <summary>
        /// The mapper is looked up from the connection adapter each time it is used; "as" yields
        /// null when the adapter for IElectronicReport is of another type.
        /// </summary>
        private ElectronicReportMapper ElectronicReportMapper
        {
            get { return ConnectionAdapter.ItemAdapter(typeof (IElectronicReport)) as ElectronicReportMapper; }
        }

        /// <summary>
        /// The base children are copied first, and their relative ids are reserved. Each id created
        /// here is added to reservedIds before the next one is created, so every added sample,
        /// report, layout and signature item gets a relative id distinct from all earlier ones.
        /// </summary>
        public override IEnumerable<DataItemInfo> LoadChildren(IParentItem item)
        {
            var children = new List<DataItemInfo>(base.LoadChildren(item));

            ImportLog.Log4NetLog.InfoFormat("Reading sample directory of sequence '{0}' ", item.Name);
            CmObjLocation objLocation = GetObjLocation(item);
            CmSequence cm6Sequence = objLocation.Sequence();

            List<int> reservedIds = GetReservedIds(children);

            // Asking for Samples in Sequence
            int samples = cm6Sequence.NSamples;
            ImportLog.Log4NetLog.InfoFormat("  Number of directly contained samples {0}", samples);
            for (int sampleIndex = 0; sampleIndex < samples; sampleIndex++)
            {
                CmSample cm6Sample = cm6Sequence.GetSample(sampleIndex);
                // Samples are added as implicit copies, and each sample COM object is released
                // right after its item info is built.
                AddCm7DataItemForSample(item, children, cm6Sample, reservedIds, ParentChildRelationType.ImplicitCopy);
                SafeReleaseComObject(cm6Sample);
            }

            CmObjLocation recentRdf = cm6Sequence.RecentRdf;
            string referencedRdfName = recentRdf.Name;
            // The RDF counts only if it has a non-empty name, is of type report definition and has
            // a non-zero ExistFL; otherwise neither a report nor a layout is added.
            bool rdfExists = !string.IsNullOrEmpty(referencedRdfName)
                && recentRdf.Type == CmDirType.cm_dir_report_definition
                && recentRdf.ExistFL != 0;
            if (rdfExists)
            {
                // The name comparison ignores case and is limited to report definitions, so a
                // child of another type with the same name doesn't suppress the report.
                bool rdfAlreadyIncondren = children.Any(child =>
                    string.Equals(child.Name, referencedRdfName, StringComparison.OrdinalIgnoreCase)
                    && child.TypeId == ItemTypeId.ReportDefinition);
                if (!rdfAlreadyIncondren)
                {
                    Guid parentGuid = item.Id;
                    // The RDF location is wrapped with the sequence's id, so GetOrCreateGuid keys
                    // the copy to this parent.
                    var location = new ImplicitCopyObjLocation(parentGuid, recentRdf);
                    Guid guid = ConnectionAdapter.ObjLocationGuidMapping.GetOrCreateGuid(location);
                    int relativeId = RelativeIdGenerator.CreateRelativeId(guid, reservedIds, ItemTypeId.ReportDefinition);
                    reservedIds.Add(relativeId);
                    var reportInfo = new DataItemInfo(
                        guid,
                        guid,
                        ItemTypeId.ReportDefinition,
                        referencedRdfName,
                        parentGuid,
                        relativeId);
                    children.Add(reportInfo);

                    // add a layout as well
                    Guid layoutGuid = ConnectionAdapter.ObjLocationGuidMapping.GetOrCreateGuid(new ChildIndexObjLocation(objLocation, 1));
                    relativeId = RelativeIdGenerator.CreateRelativeId(layoutGuid, reservedIds, ItemTypeId.DataPresentationLayout);
                    reservedIds.Add(relativeId);
                    var layoutInfo = new DataItemInfo(
                        layoutGuid,
                        layoutGuid,
                        ItemTypeId.DataPresentationLayout,
                        referencedRdfName,
                        parentGuid,
                        relativeId);
                    children.Add(layoutInfo);
                }
            }

            // add electronic signature if necessary
            if(IsSigned(cm6Sequence) )
            {
                bool containsNoSignature = children.All(child => child.TypeId != ItemTypeId.ElectronicSignature);
                if(containsNoSignature)
                {
                    var parentDirLocation = new DirectObjLocation(objLocation);
                    Guid parentGuid = ConnectionAdapter.ObjLocationGuidMapping.GetOrCreateGuid(parentDirLocation);
                    int relativeId = RelativeIdGenerator.CreateRelativeId(parentGuid, reservedIds, ItemTypeId.ElectronicSignature);
                    reservedIds.Add(relativeId);
                    var signatureInfo = new DataItemInfo(
                        parentGuid,
                        parentGuid,
                        ItemTypeId.ElectronicSignature,
                        item.Name,
                        item.Id,
                        relativeId,
                        ParentChildRelationType.Implicit);
                    children.Add(signatureInfo);
                }
            }

            // The sample loop and the RDF checks run before this point, so these releases are
            // reached only if none of them throws.
            SafeReleaseComObject(cm6Sequence);
            SafeReleaseComObject(objLocation);

            return children;
        }
    }
}
