/*
 * Describes the queryable columns of injections and sequences and the value types behind them. A
 * static constructor builds one fixed list of SqlQueryProperty entries for each queryable kind.
 * Each entry pairs a short string id with a localized display name, an accessor on IInjection or
 * ISequence, and one or more database schema columns, and GetSqlQueryProperties hands these shared
 * lists out by QueryableType. GetPropertyType maps the same string ids to an IType: it reads most
 * injection types from SampleDefaults and builds the numeric and enum-based types here.
 * CreateFromEnumType turns an enum into a numeric type with named discrete values, and three
 * lazily created results of it are cached for the lock and signature status ids.
 */
namespace Mivotor.Chromeleon.Data
{
    using System;
    using System.Collections.Generic;
    using System.Linq.Expressions;
    using Mivotor.Chromeleon.Common.DataTypes;
    using Mivotor.Chromeleon.Data.Properties;
    using Mivotor.Chromeleon.Data.Server;

    /// <summary>
    /// Collection of SQL query properties 
    /// </summary>
    public class SqlQueryUtilities
    {
        /// <summary>
        /// Collection of the sample sql query properties
        /// </summary>
        private static readonly IList<SqlQueryProperty> s_InjectionQueryProperties;

        /// <summary>
        /// Collection of the sequence sql query properties
        /// </summary>
        private static readonly IList<SqlQueryProperty> s_SequenceQueryProperties;

        /// <summary>
        /// Chromeleon type used for the ChromeleonSampleLockedStatus in the UI datasource
        /// </summary>
        private static readonly Lazy<IType> m_InjectionLockedStatusChromeleonType;

        /// <summary>
        /// Chromeleon type used for the SequenceComplSignStatus in the UI datasource
        /// </summary>
        private static readonly Lazy<IType> m_SequenceSignStatusChromeleonType;

        /// <summary>
        /// Chromeleon type used for the SequenceDesignatedSignStatus in the UI datasource
        /// </summary>
        private static readonly Lazy<IType> m_SequenceDesignatedSignStatusChromeleonType;

        /// <summary>
        /// Initializes static members of the <see cref="SqlQueryUtilities"/> class. 
        /// </summary>
        static SqlQueryUtilities()
        {
            // The enum-based types are wrapped in Lazy, so CreateFromEnumType runs only when
            // GetPropertyType first asks for injlocked, seqsignstatus or seqdesignatedsignstatus.
            // With the default Lazy thread-safety mode, concurrent first requests still share one
            // instance, and every later call returns that same object.
            m_InjectionLockedStatusChromeleonType = new Lazy<IType>(() => CreateFromEnumType(typeof(InjectionLockedStatus)));
            // The sign status type is built from SignatureStates, while the designated sign status
            // type on the next line is built from SignatureStatus; the two enum names differ only
            // in their ending, so check which one a change is meant to touch.
            m_SequenceSignStatusChromeleonType = new Lazy<IType>(() => CreateFromEnumType(typeof(SignatureStates)));
            m_SequenceDesignatedSignStatusChromeleonType = new Lazy<IType>(() => CreateFromEnumType(typeof(SignatureStatus)));

            // Unlike the types above, both lists are built eagerly inside the type initializer, so
            // all their resource strings and accessors are created on first use of the class. An
            // exception thrown here surfaces as TypeInitializationException, and the class stays
            // unusable for the rest of the process.
            s_InjectionQueryProperties = GetInjectionProperties();
            s_SequenceQueryProperties = GetSequenceProperties();
        }

        /// <summary>
        /// Gets the sql query properties for the specfied data type.
        /// </summary>
        /// <param name="type">The type of queryable object.</param>
        /// <returns>Collection of the sql query properties of the specified type.</returns>
        public static IEnumerable<SqlQueryProperty> GetSqlQueryProperties(QueryableType type)
        {
            // Starts as a new empty list, so a QueryableType without a case below yields an empty
            // sequence rather than null.
            IList<SqlQueryProperty> queryProperties = new List<SqlQueryProperty>();

            switch (type)
            {
                // Known kinds return the shared static list itself, not a copy, so every caller
                // sees the same instance. Code that casts the result back to IList and modifies it
                // changes what all later callers receive.
                case QueryableType.Injection:
                    queryProperties = s_InjectionQueryProperties;
                    break;

                case QueryableType.Sequence:
                    queryProperties = s_SequenceQueryProperties;
                    break;
            }

            return queryProperties;
        }

        /// <summary>
        /// Returns the IType of the specified property, or null if the property is not known. 
        /// </summary>
        /// <param name="propertyId">The property name.</param>
        /// <returns>The property IType.</returns>
        public static IType GetPropertyType(string propertyId)
        {
            // The switch compares ids with ordinal, case-sensitive equality, so "InjComment" falls
            // through to default, and a null propertyId also matches no case and yields null. Only
            // some ids from the lists have a type here. For example, injname, injlockuser,
            // injlockdate, injnumreinjects and every sequence id except the two signature statuses
            // return null, while injident has a case but no entry in the injection list.
            switch (propertyId)
            {
                // Each id in this group resolves through GetInjectionPropertyType with a property
                // name that differs from the id; injdilfact looks up DilutionFactor, and guid
                // looks up Guid. That name must exist as a key in SampleDefaults.PropertyFields.
                case "injcomment":
                    return GetInjectionPropertyType("Comment");

                case "injconcentrationlevel":
                    return GetInjectionPropertyType("ConcentrationLevel");

                case "injdilfact":
                    return GetInjectionPropertyType("DilutionFactor");

                case "injident":
                    return GetInjectionPropertyType("Identification");

                case "injinstmet":
                    return GetInjectionPropertyType("InstrumentMethodName");

                case "injistamount":
                    return GetInjectionPropertyType("IstdAmount");

                case "injpos":
                    return GetInjectionPropertyType("Position");

                case "injprocmet":
                    return GetInjectionPropertyType("ProcessingMethodName");

                case "injreplid":
                    return GetInjectionPropertyType("ReplicateId");

                case "injspikegroup":
                    return GetInjectionPropertyType("SpikeGroup");

                case "injstatus":
                    return GetInjectionPropertyType("Status");

                case "injtime":
                    return GetInjectionPropertyType("InjectTime");

                case "injtype":
                    return GetInjectionPropertyType("Type");

                case "injvol":
                    return GetInjectionPropertyType("InjectVolume");

                case "injweight":
                    return GetInjectionPropertyType("Weight");

                case "guid":
                    return GetInjectionPropertyType("Guid");

                case "injnumber":
                    // injnumber has no SampleDefaults entry and no accessor in its list entry, so
                    // its type is built here as a numeric type over 0 to double.MaxValue. A fresh
                    // TypeNumeric is created on every call, unlike the cached enum types, so two
                    // results for this id are never the same reference.
                    return new TypeNumeric(new Range<double>(0, double.MaxValue), 0, 0, string.Empty);

                case "injlocked":
                    // Reading Value triggers the one-time CreateFromEnumType call for
                    // InjectionLockedStatus on first access; later calls get the same instance.
                    return m_InjectionLockedStatusChromeleonType.Value;

                case "seqsignstatus":
                    return m_SequenceSignStatusChromeleonType.Value;

                case "seqdesignatedsignstatus":
                    return m_SequenceDesignatedSignStatusChromeleonType.Value;

                // Unknown ids return null rather than throwing, so callers must check the result
                // before using it.
                default:
                    return null;
            }
        }

        /// <summary>
        /// Gets the sample database relevant properties.
        /// </summary>
        /// <returns>The collection of sql query properties.</returns>
        private static IList<SqlQueryProperty> GetInjectionProperties()
        {
            // Entries are added in a fixed order and the returned list keeps that order, so
            // enumerating GetSqlQueryProperties(QueryableType.Injection) yields the properties in
            // the sequence below.
            IList<SqlQueryProperty> injectionProperties = new List<SqlQueryProperty>();

            // Each entry takes the id that GetPropertyType switches on, a resource display name,
            // an accessor built from a lambda over IInjection, and the schema column or columns
            // that hold the value. The comment entry passes an array, so it is tied to both the
            // sample comment column and the version comment column.
            injectionProperties.Add(
                new SqlQueryProperty(
                    "injcomment",
                    InjectionResources.Comment_DisplayName,
                    PropertyAccessorHelper.GetAccessor<IInjection>(inj => inj.Comment.Value),
                    new[] { DatabaseSchema.SampleCommentColumn, DatabaseSchema.VersionCommentColumn }));

            // Most injection accessors read .Value from a wrapper property; name, locked state,
            // the lock log entry members, guid and reinjection count further down are read
            // directly.
            injectionProperties.Add(
                new SqlQueryProperty(
                    "injconcentrationlevel",
                    InjectionResources.ConcentrationLevel_DisplayName,
                    PropertyAccessorHelper.GetAccessor<IInjection>(inj => inj.ConcentrationLevel.Value),
                    DatabaseSchema.SampleConcentrationLevelColumn));

            injectionProperties.Add(
                new SqlQueryProperty(
                    "injtype",
                    InjectionResources.Type_DisplayName,
                    PropertyAccessorHelper.GetAccessor<IInjection>(inj => inj.Type.Value),
                    DatabaseSchema.SampleSampleTypeColumn));

            injectionProperties.Add(
                new SqlQueryProperty(
                    "injstatus",
                    InjectionResources.Status_DisplayName,
                    PropertyAccessorHelper.GetAccessor<IInjection>(inj => inj.Status.Value),
                    DatabaseSchema.InjectionSampleStatusColumn));

            injectionProperties.Add(
                new SqlQueryProperty(
                    "injpos",
                    InjectionResources.Position_DisplayName,
                    PropertyAccessorHelper.GetAccessor<IInjection>(inj => inj.Position.Value),
                    DatabaseSchema.SampleSamplePositionColumn));

            injectionProperties.Add(
                new SqlQueryProperty(
                    "injvol",
                    InjectionResources.InjectVolume_DisplayName,
                    PropertyAccessorHelper.GetAccessor<IInjection>(inj => inj.InjectVolume.Value),
                    DatabaseSchema.SampleInjectVolumeColumn));

            injectionProperties.Add(
                new SqlQueryProperty(
                    "injtime",
                    InjectionResources.InjectTime_DisplayName,
                    PropertyAccessorHelper.GetAccessor<IInjection>(inj => inj.InjectTime.Value),
                    DatabaseSchema.SampleInjectTimeColumn));

            injectionProperties.Add(
                new SqlQueryProperty(
                    "injweight",
                    InjectionResources.Weight_DisplayName,
                    PropertyAccessorHelper.GetAccessor<IInjection>(inj => inj.Weight.Value),
                    DatabaseSchema.SampleWeightColumn));

            injectionProperties.Add(
                new SqlQueryProperty(
                    "injistamount",
                    InjectionResources.IstdAmount_DisplayName,
                    PropertyAccessorHelper.GetAccessor<IInjection>(inj => inj.IstdAmount.Value),
                    DatabaseSchema.SampleIstdAmountColumn));

            injectionProperties.Add(
                new SqlQueryProperty(
                    "injdilfact",
                    InjectionResources.DilutionFactor_DisplayName,
                    PropertyAccessorHelper.GetAccessor<IInjection>(inj => inj.DilutionFactor.Value),
                    DatabaseSchema.SampleDilutionFactorColumn));

            injectionProperties.Add(
                new SqlQueryProperty(
                    "injspikegroup",
                    InjectionResources.SpikeGroup_DisplayName,
                    PropertyAccessorHelper.GetAccessor<IInjection>(inj => inj.SpikeGroup.Value),
                    DatabaseSchema.SampleSpikeGroupColumn));

            injectionProperties.Add(
                new SqlQueryProperty(
                    "injreplid",
                    InjectionResources.ReplicateId_DisplayName,
                    PropertyAccessorHelper.GetAccessor<IInjection>(inj => inj.ReplicateId.Value),
                    DatabaseSchema.SampleReplicateIdColumn));

            // injnumber passes null for the accessor, so its value has no IInjection source and is
            // tied only to the item order sequential number column. Code that reads accessors must
            // handle this missing one.
            injectionProperties.Add(
                new SqlQueryProperty(
                    "injnumber",
                    InjectionResources.Number_DisplayName,
                    null,
                    DatabaseSchema.ItemOrderSequentialNumberColumn));

            injectionProperties.Add(
                new SqlQueryProperty(
                    "injname",
                    Resources.Name_DisplayName,
                    PropertyAccessorHelper.GetAccessor<IInjection>(inj => inj.Name),
                    DatabaseSchema.VersionNameColumn));

            // injprocmet and injinstmet name the same LinkTargetUrlColumn; only their id and
            // accessor separate them, so the column alone cannot tell which method a value belongs
            // to.
            injectionProperties.Add(
                new SqlQueryProperty(
                    "injprocmet",
                    InjectionResources.ProcessingMethodName_DisplayName,
                    PropertyAccessorHelper.GetAccessor<IInjection>(inj => inj.ProcessingMethodName.Value),
                    DatabaseSchema.LinkTargetUrlColumn));

            injectionProperties.Add(
                new SqlQueryProperty(
                    "injinstmet",
                    InjectionResources.InstrumentMethodName_DisplayName,
                    PropertyAccessorHelper.GetAccessor<IInjection>(inj => inj.InstrumentMethodName.Value),
                    DatabaseSchema.LinkTargetUrlColumn));

            // injlocked is the one injection id whose type in GetPropertyType comes from the
            // cached InjectionLockedStatus enum type rather than from SampleDefaults.
            injectionProperties.Add(
                new SqlQueryProperty(
                    "injlocked",
                    InjectionResources.SingleInjectionLocked_DisplayName,
                    PropertyAccessorHelper.GetAccessor<IInjection>(inj => inj.SingleInjectionLocked),
                    DatabaseSchema.SampleLockedStatusColumn));

            // The lock operator and lock date reach the single-injection lock log entry through
            // chained members. Their identity name and transaction start time columns are also
            // used by several sequence entries, so these ids pair a shared column with an
            // entry-specific accessor.
            injectionProperties.Add(
                new SqlQueryProperty(
                    "injlockuser",
                    InjectionResources.LockOperator_DisplayName,
                    PropertyAccessorHelper.GetAccessor<IInjection>(inj => inj.SingleInjectionLockLogEntry.User.Name),
                    DatabaseSchema.IdentityNameColumn));

            injectionProperties.Add(
                new SqlQueryProperty(
                    "injlockdate",
                    InjectionResources.LockTime_DisplayName,
                    PropertyAccessorHelper.GetAccessor<IInjection>(inj => inj.SingleInjectionLockLogEntry.StartTime),
                    DatabaseSchema.TransactionStartTimeLocalColumn));

            // This id is plain guid, without the inj prefix, and GetPropertyType matches it in
            // that form.
            injectionProperties.Add(
                new SqlQueryProperty(
                    "guid",
                    InjectionResources.Guid_DisplayName,
                    PropertyAccessorHelper.GetAccessor<IInjection>(inj => inj.Guid),
                    DatabaseSchema.SampleGuidColumn));

            injectionProperties.Add(
                new SqlQueryProperty(
                    "injnumreinjects",
                    InjectionResources.NumReinjects_DisplayName,
                    PropertyAccessorHelper.GetAccessor<IInjection>(inj => inj.NumberOfReinjections),
                    DatabaseSchema.SampleNumberOfReinjectionsColumn));

            return injectionProperties;
        }

        /// <summary>
        /// Gets the sequence database relevant properties.
        /// </summary>
        /// <returns>The collection of sql query properties.</returns>
        private static IList<SqlQueryProperty> GetSequenceProperties()
        {
            // Built the same way as the injection list, but with accessors over ISequence; the
            // returned list keeps the order of the entries below.
            IList<SqlQueryProperty> sequenceProperties = new List<SqlQueryProperty>();

            // Like injcomment, the title entry lists two columns: the sequence title column and
            // the version comment column.
            sequenceProperties.Add(
                new SqlQueryProperty(
                    "seqtitle",
                    SequenceResources.SequenceTitle,
                    PropertyAccessorHelper.GetAccessor<ISequence>(seq => seq.Title),
                    new[] { DatabaseSchema.SequenceTitleColumn, DatabaseSchema.VersionCommentColumn }));

            sequenceProperties.Add(
                new SqlQueryProperty(
                    "seqserver",
                    SequenceResources.SequenceServer,
                    PropertyAccessorHelper.GetAccessor<ISequence>(seq => seq.Server),
                    DatabaseSchema.SequenceServerColumn));

            sequenceProperties.Add(
                new SqlQueryProperty(
                    "seqinst",
                    SequenceResources.SequenceInstrument,
                    PropertyAccessorHelper.GetAccessor<ISequence>(seq => seq.Instrument),
                    DatabaseSchema.SequenceInstrumentColumn));

            sequenceProperties.Add(
                new SqlQueryProperty(
                    "seqprefchannel",
                    SequenceResources.SequencePreferredChannel,
                    PropertyAccessorHelper.GetAccessor<ISequence>(seq => seq.PreferredChannel),
                    DatabaseSchema.SequencePrefChannelColumn));

            // seqname uses the same display name resource and version name column as injname.
            sequenceProperties.Add(
                new SqlQueryProperty(
                    "seqname",
                    Resources.Name_DisplayName,
                    PropertyAccessorHelper.GetAccessor<ISequence>(seq => seq.Name),
                    DatabaseSchema.VersionNameColumn));

            // The creation, last update, submit, review and approve entries all reuse
            // TransactionStartTimeLocalColumn for their dates and IdentityNameColumn for their
            // users. Each pair is told apart only by the log entry its accessor follows.
            sequenceProperties.Add(
                new SqlQueryProperty(
                    "seqcreatedate",
                     SequenceResources.SequenceCreationDate,
                    PropertyAccessorHelper.GetAccessor<ISequence>(seq => seq.CreationLogEntry.StartTime),
                    DatabaseSchema.TransactionStartTimeLocalColumn));

            sequenceProperties.Add(
                new SqlQueryProperty(
                    "seqcreateoperator",
                    SequenceResources.SequenceCreationOperator,
                    PropertyAccessorHelper.GetAccessor<ISequence>(seq => seq.CreationLogEntry.User.Name),
                    DatabaseSchema.IdentityNameColumn));

            sequenceProperties.Add(
                new SqlQueryProperty(
                    "seqlastupdate",
                    SequenceResources.SequenceLastUpdate,
                    PropertyAccessorHelper.GetAccessor<ISequence>(seq => seq.LastUpdateLogEntry.StartTime),
                    DatabaseSchema.TransactionStartTimeLocalColumn));

            sequenceProperties.Add(
                new SqlQueryProperty(
                    "seqlastupdateoperator",
                    SequenceResources.SequenceLastUpdateOperator,
                    PropertyAccessorHelper.GetAccessor<ISequence>(seq => seq.LastUpdateLogEntry.User.Name),
                    DatabaseSchema.IdentityNameColumn));

            // Preferred report and default view settings both map to LinkTargetUrlColumn, as the
            // two injection method names do.
            sequenceProperties.Add(
                new SqlQueryProperty(
                    "seqprefreport",
                    SequenceResources.SequencePreferredReport,
                    PropertyAccessorHelper.GetAccessor<ISequence>(seq => seq.PreferredReportDefinitionName),
                    DatabaseSchema.LinkTargetUrlColumn));

            sequenceProperties.Add(
                new SqlQueryProperty(
                    "seqdefviewsett",
                    SequenceResources.SequenceDefaultViewSettings,
                    PropertyAccessorHelper.GetAccessor<ISequence>(seq => seq.PreferredDataPresentationLayoutName),
                    DatabaseSchema.LinkTargetUrlColumn));

            // seqfolder has a null accessor, so, like injnumber, its value is tied only to the
            // container path column.
            sequenceProperties.Add(
                new SqlQueryProperty(
                    "seqfolder",
                    SequenceResources.SequenceFolder,
                     null,
                    DatabaseSchema.ContainerPathColumn));

            // seqsignstatus reads the status of the electronic signature, and GetPropertyType
            // gives it the type built from SignatureStates.
            sequenceProperties.Add(
                new SqlQueryProperty(
                    "seqsignstatus",
                    SequenceResources.SequenceSignStatus,
                    PropertyAccessorHelper.GetAccessor<ISequence>(seq => seq.ElectronicSignature.Status),
                    DatabaseSchema.ElectronicSignatureStatusColumn));

            // seqdesignatedsignstatus reads DesignatedSignatureStates directly from the sequence,
            // and GetPropertyType gives it the type built from SignatureStatus.
            sequenceProperties.Add(
                new SqlQueryProperty(
                    "seqdesignatedsignstatus",
                    SequenceResources.SequenceDesignatedSignStatus,
                    PropertyAccessorHelper.GetAccessor<ISequence>(seq => seq.DesignatedSignatureStates),
                    DatabaseSchema.SequenceDesignatedSignatureStatesColumn));

            // The submit, review and approve accessors each walk from ElectronicSignature to the
            // matching log entry, then to its user name or start time.
            sequenceProperties.Add(
                new SqlQueryProperty(
                    "seqsubmituser",
                    SequenceResources.SequenceSubmitUser,
                    PropertyAccessorHelper.GetAccessor<ISequence>(seq => seq.ElectronicSignature.SubmitLogEntry.User.Name),
                    DatabaseSchema.IdentityNameColumn));

            sequenceProperties.Add(
                new SqlQueryProperty(
                    "seqsubmitdate",
                    SequenceResources.SequenceSubmitDate,
                    PropertyAccessorHelper.GetAccessor<ISequence>(seq => seq.ElectronicSignature.SubmitLogEntry.StartTime),
                    DatabaseSchema.TransactionStartTimeLocalColumn));

            sequenceProperties.Add(
                new SqlQueryProperty(
                    "seqreviewuser",
                    SequenceResources.SequenceReviewUser,
                    PropertyAccessorHelper.GetAccessor<ISequence>(seq => seq.ElectronicSignature.ReviewLogEntry.User.Name),
                    DatabaseSchema.IdentityNameColumn));

            sequenceProperties.Add(
                new SqlQueryProperty(
                    "seqreviewdate",
                    SequenceResources.SequenceReviewDate,
                    PropertyAccessorHelper.GetAccessor<ISequence>(seq => seq.ElectronicSignature.ReviewLogEntry.StartTime),
                    DatabaseSchema.TransactionStartTimeLocalColumn));

            sequenceProperties.Add(
                new SqlQueryProperty(
                    "seqapproveuser",
                    SequenceResources.SequenceApproveUser,
                    PropertyAccessorHelper.GetAccessor<ISequence>(seq => seq.ElectronicSignature.ApproveLogEntry.User.Name),
                    DatabaseSchema.IdentityNameColumn));

            sequenceProperties.Add(
                new SqlQueryProperty(
                    "seqapprovedate",
                    SequenceResources.SequenceApproveDate,
                    PropertyAccessorHelper.GetAccessor<ISequence>(seq => seq.ElectronicSignature.ApproveLogEntry.StartTime),
                    DatabaseSchema.TransactionStartTimeLocalColumn));

            sequenceProperties.Add(
                new SqlQueryProperty(
                    "seqoriginalprocedure",
                    SequenceResources.SequenceOriginalProcedure,
                    PropertyAccessorHelper.GetAccessor<ISequence>(seq => seq.OriginalProcedure.Name),
                    DatabaseSchema.SequenceOriginalProcedureColumn));

            sequenceProperties.Add(
                new SqlQueryProperty(
                    "seqredirecturl",
                    SequenceResources.SequenceRedirectUrl,
                    PropertyAccessorHelper.GetAccessor<ISequence>(seq => seq.RedirectInfo.RedirectUrl),
                    DatabaseSchema.SequenceRedirectUrlColumn));

            // The sequence lock flag maps to the container locked column. GetPropertyType has no
            // case for seqlocked, so its type lookup returns null.
            sequenceProperties.Add(
                new SqlQueryProperty(
                    "seqlocked",
                    SequenceResources.SequenceLocked,
                    PropertyAccessorHelper.GetAccessor<ISequence>(seq => seq.Locked),
                    DatabaseSchema.ContainerLockedColumn));

            return sequenceProperties;
        }

        /// <summary>
        /// Returns the IType for the specified injection Property
        /// </summary>
        /// <param name="propertyName">The name of the injection Property whose IType is requested</param>
        /// <returns>the IType of the injection Property.</returns>
        private static IType GetInjectionPropertyType(string propertyName)
        {
            // Two lookups use the same key: first the field for the property in
            // SampleDefaults.PropertyFields, then the type definition stored under that same name
            // in the field's collection. For example, GetPropertyType("injvol") passes
            // InjectVolume, which is used in both steps.
            var field = SampleDefaults.PropertyFields[propertyName];

            return field.TypeDefinitionCollection[propertyName];
        }

        /// <summary>
        /// Creates an IType instance from the specified enumeration type.
        /// </summary>
        /// <param name="enumType">The type of the enumeration to convert</param>
        /// <returns>An IType instance that represents the enum</returns>
        public static IType CreateFromEnumType(Type enumType)
        {
            // The value collection is created with a localization service for this enum type; the
            // names stored below are the raw member names returned by Enum.GetName.
            var localizationService = new GeneralEnumLocalizationService(enumType);
            var enumCollection = new DiscreteValueCollection<double>(localizationService);

            // Enum.GetValues returns the members sorted by their value as an unsigned magnitude,
            // so for non-negative enums the discrete values are added in ascending numeric order.
            foreach (Enum value in Enum.GetValues(enumType))
            {
                string valueName = Enum.GetName(enumType, value);

                // A member named UnknownEnumValue is left out, so its number never appears among
                // the discrete values; an enum without such a member keeps all of its members.
                if (valueName != "UnknownEnumValue")
                {
                    // The enum value is converted with Convert.ToInt32 and stored as a double with
                    // its member name, so a member with value 2 becomes the discrete value 2.0
                    // labelled with that member's name. A value outside the int range would make
                    // Convert.ToInt32 throw OverflowException.
                    IDiscreteValue<double> discValue = new DiscreteValue<double>(Convert.ToInt32(value), valueName);
                    enumCollection.Add(discValue);
                }
            }

            // The range spans every double, so it sets no bound of its own; the enum's values are
            // carried by the discrete collection passed on the next line.
            IRange<double> newRange = new Range<double>(double.MinValue, double.MaxValue);
            return new TypeNumeric(newRange, null, 0, string.Empty, enumCollection, false, false);
        }
    }
}
