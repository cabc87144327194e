/*
 * Maps query property identifiers for injections and sequences to Chromeleon 6 database columns,
 * display names and CLR types, and decodes the binary value lists returned for those properties.
 * Two static dictionaries are the single source: the static constructor turns each into a list of
 * SqlQueryProperty objects, and GetCm6ColumnName resolves identifiers against the same
 * dictionaries. GetDisplayValues and GetCustomFieldValueInfos read strings one after another from
 * a BinaryDataReader and parse them into typed values. Folder paths are converted between
 * forward-slash and backslash form, and TryGetInjection finds an injection in ItemCache either
 * directly or through its cached parent sequence.
 */
using Mivotor.Chromeleon.Common.DataTypes;
using Mivotor.Chromeleon.Data.Chromeleon6DataAccess.Mapping;
using Mivotor.Chromeleon.Data.Properties;
using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.Linq;

namespace Mivotor.Chromeleon.Data.Chromeleon6DataAccess.InjectionQuery
{
    public static class Cm6SqlQueryUtilities
    {
		/// <summary>
		/// Path separators swapped by GetDisplayValues (backslash to slash) and GetCm6FolderPath
		/// (slash to backslash).
		/// </summary>
		private const string Backslash = @"\";
		private const string ForwardSlash = @"/";
        /// <summary>
        /// Built once in the static constructor from s_InjectionSqlPropertyToColumnMap;
        /// GetCm6SqlQueryProperties hands out this same list instance on every call.
        /// </summary>
        private static readonly IList<SqlQueryProperty> s_InjectionQueryProperties;

        private static readonly IList<SqlQueryProperty> s_SequenceQueryProperties;

        /// <summary>
        /// Each enumeration-backed IType is created on first request from GetPropertyType and then
        /// reused for all later calls.
        /// </summary>
        private static readonly Lazy<IType> m_SampleTypeChromeleonType = new Lazy<IType>(() =>
            SqlQueryUtilities.CreateFromEnumType(typeof(Cm6SampleType)));
        private static readonly Lazy<IType> m_SampleStatusChromeleonType = new Lazy<IType>(() =>
            SqlQueryUtilities.CreateFromEnumType(typeof(Cm6SampleStatus)));
        private static readonly Lazy<IType> m_SampleAutoPurificationTypeChromeleonType =
            new Lazy<IType>(() =>
                SqlQueryUtilities.CreateFromEnumType(typeof(Cm6SampleAutoPurificationType)));
        private static readonly Lazy<IType> m_SequenceSignStatusChromeleonType = new Lazy<IType>(() =>
            SqlQueryUtilities.CreateFromEnumType(typeof(Cm6SequenceSignStatus)));

        /// <summary>
        /// Keys are query property identifiers and are matched case-sensitively by the default
        /// string comparer. Each ColumnInfo gives the database column, the localized display name
        /// and the CLR type that becomes the DataColumn type. Entries typed DateTime here are
        /// rejected by GetDisplayValues, which decodes only int, double and string.
        /// </summary>
        private static readonly IDictionary<string, ColumnInfo> s_SequenceSqlPropertyToColumnMap =
                new Dictionary<string, ColumnInfo>
        {
            {"seqtitle", new ColumnInfo("description",
                    SequenceResources.SequenceTitle, typeof(string))},
            {"seqinst", new ColumnInfo("timebase",
                    SequenceResources.SequenceInstrument, typeof(string))},
            {"seqprefchannel", new ColumnInfo("recent_channel",
                    SequenceResources.SequencePreferredChannel, typeof(string))},
                {"seqname", new ColumnInfo("seq_name",//here description is used for translation
                        Resources.Name_DisplayName, typeof(string))},
            {"seqcreatedate", new ColumnInfo("creation_date",
                SequenceResources.SequenceCreationDate, typeof(DateTime))},
            {"seqcreateoperator", new ColumnInfo("creation_operator",
                    SequenceResources.SequenceCreationOperator, typeof(string))},

            {"seqlastupdate", new ColumnInfo("update_date",
                SequenceResources.SequenceLastUpdate, typeof(DateTime))},
            {"seqlastupdateoperator", new ColumnInfo("update_operator",
                    SequenceResources.SequenceLastUpdateOperator, typeof(string))},
            {"seqprefreport", new ColumnInfo("recent_rdf",
                    SequenceResources.SequencePreferredReport, typeof(string))},
            {"seqfolder", new ColumnInfo("seq_path",
                    SequenceResources.SequenceFolder, typeof(string))},
            {"seqsignstatus", new ColumnInfo("sign_status",
                    SequenceResources.SequenceSignStatus, typeof(string))},
            {"seqauthorizedsubmituser", new ColumnInfo("authorized_submit_users",
                    SequenceResources.SequenceAuthorizedSubmitUser, typeof(string))},
            {"seqsubmituser", new ColumnInfo("submit_user",
                    SequenceResources.SequenceSubmitUser, typeof(string))},
            {"seqsubmitdate", new ColumnInfo("submit_date",
                SequenceResources.SequenceSubmitDate, typeof(DateTime))},
            {"seqauthorizedreviewuser", new ColumnInfo("authorized_review_users",
                    SequenceResources.SequenceAuthorizedReviewUser, typeof(string))},
            {"seqreviewuser", new ColumnInfo("review_user",
                    SequenceResources.SequenceReviewUser, typeof(string))},
            {"seqreviewdate", new ColumnInfo("review_date",
                SequenceResources.SequenceReviewDate, typeof(DateTime))},

            {"seqauthorizedapproveuser", new ColumnInfo("authorized_approve_users",
                    SequenceResources.SequenceAuthorizedApproveUser, typeof(string))},
            {"seqapproveuser", new ColumnInfo("approve_user",
                    SequenceResources.SequenceApproveUser, typeof(string))},
            {"seqapprovedate", new ColumnInfo("approve_date",
                SequenceResources.SequenceApproveDate, typeof(DateTime))}
        };

		/// <summary>
		/// Injection identifiers mapped the same way as the sequence map. "injnumber" is the only
		/// int entry, and GetDisplayValues adds one to its decoded values.
		/// </summary>
		private static readonly IDictionary<string, ColumnInfo> s_InjectionSqlPropertyToColumnMap =
                new Dictionary<string, ColumnInfo>
        {
            {"injcomment", new ColumnInfo("smp_comment",
                    InjectionResources.Comment_DisplayName, typeof(string))},
            {"injtype", new ColumnInfo("smp_type",
                    InjectionResources.Type_DisplayName, typeof(string))},
            { "injstatus", new ColumnInfo( "smp_status", 
                    InjectionResources.Status_DisplayName, typeof(string)
            )},
            {"injvol", new ColumnInfo("smp_inject_volume",
                    InjectionResources.InjectVolume_DisplayName, typeof(double))},
            {"injtime", new ColumnInfo("smp_inject_time",
                    InjectionResources.InjectTime_DisplayName, typeof(DateTime))},
            {"injweight", new ColumnInfo("smp_weight",
                    InjectionResources.Weight_DisplayName, typeof(double))},
            {"injistamount", new ColumnInfo("smp_amount",
                    InjectionResources.IstdAmount_DisplayName, typeof(double))},
            {"injdilfact", new ColumnInfo("smp_dilution_factor",
                    InjectionResources.DilutionFactor_DisplayName, typeof(double))},
            {"injspikegroup", new ColumnInfo("smp_spike_group",
                    InjectionResources.SpikeGroup_DisplayName, typeof(string))},
            {"injreplid", new ColumnInfo("smp_replicate_id",
                    InjectionResources.ReplicateId_DisplayName, typeof(string))},
            {"injnumber", new ColumnInfo("smp_no",
                    InjectionResources.Number_DisplayName, typeof(int))},
            {"injname", new ColumnInfo("smp_name",//here description is used for translation
                    Resources.Name_DisplayName, typeof(string))},
                {"injprocmet", new ColumnInfo("smp_quantification_method",
                        InjectionResources.ProcessingMethodName_DisplayName, typeof(string))},
            {"injinstmet", new ColumnInfo("smp_program",
                    InjectionResources.InstrumentMethodName_DisplayName, typeof(string))},
            {"injrawdataid", new ColumnInfo("smp_id",
                    InjectionResources.RawDataId, typeof(string))},
            {"injsampleid", new ColumnInfo("smp_ident",
                    InjectionResources.SampleId, typeof(string))},
            {"injreferenceamountset", new ColumnInfo("smp_refamount_set",
                    InjectionResources.ReferenceAmountSet, typeof(string))},
            {"injautopurificationtype", new ColumnInfo("smp_autopure_type",
                    InjectionResources.AutoPurificationType, typeof(string))},
            {"injautopurificationreference", new ColumnInfo("smp_autopure_link",
                    InjectionResources.AutoPurificationReference, typeof(string))},
            {"injautopurificationfraction", new ColumnInfo("smp_autopure_frac",
                    InjectionResources.AutoPurificationFraction, typeof(string))},
            {"injsamepletray", new ColumnInfo("smp_tray",
                    InjectionResources.SampleTray, typeof(string))}
        };

        /// <summary>
        /// Static field initializers run in textual order before this body, so both maps are
        /// already filled when the property lists are built from them.
        /// </summary>
        static Cm6SqlQueryUtilities()
        {
            s_InjectionQueryProperties = GetCm6InjectionProperties();
            s_SequenceQueryProperties = GetCm6SequenceProperties();
        }

        /// <summary>
        /// Any type other than Injection or Sequence yields an empty sequence rather than null.
        /// </summary>
        public static IEnumerable<SqlQueryProperty> GetCm6SqlQueryProperties(QueryableType type)
        {
            switch (type)
            {
                case QueryableType.Injection:
                    return s_InjectionQueryProperties;
                case QueryableType.Sequence:
                    return s_SequenceQueryProperties;
                default:
                    return Enumerable.Empty<SqlQueryProperty>();
            }
        }

        /// <summary>
        /// Returns null when the identifier is not a key of the map for the given type, or when the
        /// type is neither Sequence nor Injection; a key differing only in letter case also gives
        /// null.
        /// </summary>
        public static string GetCm6ColumnName(string sqlQueryPropertyId, QueryableType type)
        {
            if (type == QueryableType.Sequence)
            {
                if (s_SequenceSqlPropertyToColumnMap.ContainsKey(sqlQueryPropertyId))
                    return s_SequenceSqlPropertyToColumnMap[sqlQueryPropertyId].ColumnName;
            }
            else if (type == QueryableType.Injection)
            {
                if (s_InjectionSqlPropertyToColumnMap.ContainsKey(sqlQueryPropertyId))
                    return s_InjectionSqlPropertyToColumnMap[sqlQueryPropertyId].ColumnName;
            }

            return null;
        }

        /// <summary>
        /// Decodes a packed list of string entries into values of the property's CLR type. A null
        /// buffer gives an empty list. Int and double entries that fail to parse are skipped
        /// silently, while string entries are always added, even empty or whitespace ones. An
        /// unsupported type throws only once the loop is entered, so an empty but non-null buffer
        /// returns an empty list for any type.
        /// </summary>
        public static IEnumerable<object> GetDisplayValues(ISqlQueryProperty queryProperty, byte[] binaryData)
        {
            IList<object> retValue = new List<object>();

            if (binaryData == null)
                return retValue;

            var binaryReader = new BinaryDataReader(binaryData);
            var propType = queryProperty.PropertyType;

            // Each pass consumes one string from the reader, so the loop ends after the last
            // stored entry.
            while (!binaryReader.IsEndOfData)
            {
                if (propType == typeof(int))
                {
                    var data = binaryReader.ReadString();
                    int value;
                    // Parsing uses NumberStyles.Any with the invariant culture, so signs,
                    // thousands separators and surrounding whitespace are accepted regardless of
                    // the machine's locale.
                    if (int.TryParse(data, NumberStyles.Any, CultureInfo.InvariantCulture, out value))
                    {
                        // add 1 to injnumber as internally it is 0 based in CM 6
                        if (queryProperty.Identifier.Equals("injnumber", StringComparison.OrdinalIgnoreCase))
                            value++;

                        // Example: for "injnumber" a stored "0" is parsed to 0 and added as 1; for
                        // other int properties the parsed value is added unchanged.
                        retValue.Add(value);
                    }
                }
                else if (propType == typeof(double))
                {
                    var data = binaryReader.ReadString();
                    double value;
                    // Example: "1.5" parses to 1.5 under the invariant culture; a string such as
                    // "abc" adds nothing to the result.
                    if (double.TryParse(data, NumberStyles.Any, CultureInfo.InvariantCulture, out value))
                    {
                        retValue.Add(value);
                    }
                }
                else if (propType == typeof(string))
                {
                    var data = binaryReader.ReadString();
                    if (!string.IsNullOrWhiteSpace(data))
                    {
                        // Only the folder and preferred-report paths are normalized. Example:
                        // "Data\Seq\" becomes "Data/Seq/" and then "Data/Seq"; TrimEnd removes
                        // every trailing slash, not just one.
                        if (queryProperty.Identifier.Equals("seqfolder", StringComparison.OrdinalIgnoreCase) ||
                            queryProperty.Identifier.Equals("seqprefreport", StringComparison.OrdinalIgnoreCase))
                        {
                            data = data.Replace(Backslash, ForwardSlash);
                            data = data.TrimEnd(new[] { '/' });
                        }
                    }

                    // Null, empty and whitespace-only strings skip the normalization and are added
                    // as they are.
                    retValue.Add(data);
                }
                else
                {
                    // Any property type other than int, double or string stops decoding with an
                    // exception. That includes the DateTime columns.
                    throw new DataException("unsupported data type");
                }
            }

            return retValue;
        }
        
        /// <summary>
        /// Turns a slash-separated folder path into backslash form. Example: "Data/Seq" with
        /// appendBackslash true gives "Data\Seq\", and with false gives "Data\Seq". Null, empty or
        /// whitespace input returns null.
        /// </summary>
        public static string GetCm6FolderPath(string cm7FolderPath, bool appendBackslash)
        {
            if (!string.IsNullOrWhiteSpace(cm7FolderPath))
            {
                var cm6FolderPath = cm7FolderPath.Replace(ForwardSlash, @"\");
                // we need "\" at the end for the query to return IFile.
                if (appendBackslash)
                    cm6FolderPath = cm6FolderPath + @"\";
                return cm6FolderPath;
            }

            return null;
        }

        /// <summary>
        /// Decodes a packed list of custom field values, pairing each parsed value with its raw
        /// string. A null buffer gives an empty list. Doubles and times that fail to parse are
        /// dropped, strings are kept as read. An unsupported ValueTypeId throws only when at least
        /// one entry exists, since the check sits inside the loop.
        /// </summary>
        public static IEnumerable<ICustomFieldValueInfo> GetCustomFieldValueInfos(ValueTypeId dataType, byte[] binaryData)
        {
            var retValue = new List<ICustomFieldValueInfo>();

            if (binaryData == null)
                return retValue;

            var binaryReader = new BinaryDataReader(binaryData);

            while (!binaryReader.IsEndOfData)
            {
                var data = binaryReader.ReadString();
                double doublevalue;
                DateTime dtvalue;

                switch (dataType)
                {
                    case ValueTypeId.DoubleValueTypeId:
                        if (double.TryParse(data, NumberStyles.Any, CultureInfo.InvariantCulture, out doublevalue))
                        {
                            retValue.Add(new CustomFieldValueInfo(doublevalue, data));
                        }
                        break;
                    case ValueTypeId.StringValueTypeId:
                        // A string value is stored as both the value and its raw text.
                        retValue.Add(new CustomFieldValueInfo(data, data));
                        break;
                    case ValueTypeId.TimeValueTypeId:
                        // Dates are parsed with the invariant culture and DateTimeStyles.None, so
                        // the result does not depend on the machine's regional settings.
                        if (DateTime.TryParse(data, CultureInfo.InvariantCulture, DateTimeStyles.None, out dtvalue))
                        {
                            retValue.Add(new CustomFieldValueInfo(dtvalue, data));
                        }
                        break;

                    default:
                        throw new DataException("unsupported data type");
                }
            }

            return retValue;
        }

        // Get the property type of given property
        // The following property types are used from chromeleon: 
        // Integer, Float, String, Time, IType(and its derived types)
        public static IType GetPropertyType(string propertyId)
        {
            if (propertyId != null)
            {
                // The four identifiers tied to Chromeleon 6 enumerations get a shared IType built
                // from the matching enum; null and every other identifier fall through to
                // SqlQueryUtilities.GetPropertyType.
                switch (propertyId)
                {
                    case "injtype":
                        // get S_InjType-IType
                        return m_SampleTypeChromeleonType.Value;
                    case "injstatus":
                        // get S_InjStatus-IType
                        return m_SampleStatusChromeleonType.Value;
                    case "injautopurificationtype":
                        //get S_InjAutoPurType-IType
                        return m_SampleAutoPurificationTypeChromeleonType.Value;
                    case "seqsignstatus":
                        //get S_SeqSignStat-IType
                        return m_SequenceSignStatusChromeleonType.Value;
                }
            }
            return SqlQueryUtilities.GetPropertyType(propertyId);
        }

        /// <summary>
        /// Looks up an injection in ItemCache in one of two ways. If the raw id passes IsInteger,
        /// the directory moniker itself is turned into a URL and looked up directly. Otherwise the
        /// parent sequence moniker is derived from the directory moniker, the sequence is fetched
        /// from the cache, and its injections are searched for the Id that ObjLocationGuidMapping
        /// gives for this sample location. A null or whitespace moniker returns false.
        /// </summary>
        internal static bool TryGetInjection(Chromeleon6ConnectionAdapter connectionAdapter,
            string sampleRawId, string sampleDirectoryMoniker, out IInjection injection)
        {
            if (!string.IsNullOrWhiteSpace(sampleDirectoryMoniker))
            {
                if (IsInteger(sampleRawId))
                {
                    var location = new Chromeleon6Moniker(sampleDirectoryMoniker, true);
                    var url = location.ToUrl();

                    return ItemCache.TryGetItem(url, out injection);
                }

                var seqMonikerEndIndex = sampleDirectoryMoniker.LastIndexOf(".SEQ", StringComparison.OrdinalIgnoreCase);

                // The index must be greater than zero: no ".SEQ" (-1) or one at the very start (0)
                // leaves no sequence moniker, so the method falls through to return false.
                if (seqMonikerEndIndex > 0)
                {
                    // The Directory property returns path like "SMP::file:///<name>.SEQ/<name>.SMP"
                    // replace "SMP::" with "SEQ::" as only sequence is cached
                    var seqMoniker = sampleDirectoryMoniker.Substring(0, seqMonikerEndIndex);

                    seqMoniker = seqMoniker.Replace("SMP::", "SEQ::");
                    var location = new Chromeleon6Moniker(seqMoniker, true);
                    var url = location.ToUrl();

                    ISequence sequence;
                    if (ItemCache.TryGetItem(url, out sequence))
                    {
                        // The location combines the cached sequence's Id with the full sample
                        // moniker; the GUID returned for it is compared with each injection's Id,
                        // and the first match is returned.
                        var objLoc = new ImplicitCopyObjLocation(sequence.Id, sampleDirectoryMoniker,
                            ParentChildRelationType.PreInjectionChildren, null);

                        var smpId = connectionAdapter.ObjLocationGuidMapping.GetOrCreateGuid(objLoc);//guid for injection

                        foreach (var injec in sequence.Injections)
                        {
                            if (smpId == injec.Id)
                            {
                                injection = injec;
                                return true;
                            }
                        }
                    }
                }
            }
            
            // Reached when the moniker is blank, no usable ".SEQ" is found, the sequence is not
            // cached, or no injection Id matches.
            injection = null;
            return false;
        }

        /// <summary>
        /// Rejects null, whitespace and any multi-character id that starts with '0'. Example: "007"
        /// gives false, while "0" and "12" give true. The remaining ids go to int.TryParse with the
        /// current culture and default integer style, so a leading sign such as "-5" also counts as
        /// an integer, as does any value outside the int range failing.
        /// </summary>
        private static bool IsInteger(string rawId)
        {
            // if format is locm, it is a locm sequence sample
            if (string.IsNullOrWhiteSpace(rawId) || rawId.Length > 1 && rawId[0] == '0')
                return false;

            int index;
            return int.TryParse(rawId, out index);
        }

        /// <summary>
        /// Creates one SqlQueryProperty per map entry, with the map key as the identifier, the
        /// ColumnInfo display name, null for the third argument, and a DataColumn named by
        /// GetCm6ColumnName. Because the key comes from the same map, that lookup always finds a
        /// column name.
        /// </summary>
        private static IList<SqlQueryProperty> GetCm6InjectionProperties()
        {
            return s_InjectionSqlPropertyToColumnMap.Select(property => new SqlQueryProperty(property.Key,
                        property.Value.DisplayName, null,
                        new DataColumn(GetCm6ColumnName(property.Key, QueryableType.Injection),
                            property.Value.DataType))).ToList();
        }

        /// <summary>
        /// Same projection as GetCm6InjectionProperties, applied to the sequence map with
        /// QueryableType.Sequence.
        /// </summary>
        private static IList<SqlQueryProperty> GetCm6SequenceProperties()
        {
            return s_SequenceSqlPropertyToColumnMap.Select(property => new SqlQueryProperty(property.Key,
                        property.Value.DisplayName, null,
                        new DataColumn(GetCm6ColumnName(property.Key, QueryableType.Sequence),
                            property.Value.DataType))).ToList();
        }

        /// <summary>
        /// Holds the column name, display name and CLR type for one property identifier; the
        /// private setters mean the values can only be set through the constructor.
        /// </summary>
        private class ColumnInfo
        {
            public string ColumnName { get; private set; }

            public string DisplayName { get; private set; }

            public Type DataType { get; private set; }

            public ColumnInfo(string columnName, string displayName, Type type)
            {
                ColumnName = columnName;
                DisplayName = displayName;
                DataType = type;
            }
        }
    }
}
