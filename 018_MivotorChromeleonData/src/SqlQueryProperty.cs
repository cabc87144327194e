using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Mivotor.Chromeleon.Data.Exceptions;
using Mivotor.Chromeleon.Data.Server;

namespace Mivotor.Chromeleon.Data
{
	/// <summary>
	/// Class identifying a data property when explicitly querying data from the server and taking advantage of
	/// SQL server query performance
	/// </summary>
	public sealed class SqlQueryProperty : ISqlQueryProperty
	{
		/// <summary>
		/// Query ID for the injection name
		/// </summary>
		public const string QueryId_InjectionName = "injname";
		/// <summary>
		/// Query ID for the injection comment
		/// </summary>
		public const string QueryId_InjectionComment = "injcomment";
		/// <summary>
		/// Query ID for the injection concentration level
		/// </summary>
		public const string QueryId_InjectionConcentrationLevel = "injconcentrationlevel";
		/// <summary>
		/// Query ID for the injection type
		/// </summary>
		public const string QueryId_InjectionType = "injtype";
		/// <summary>
		/// Query ID for the injection status
		/// </summary>
		public const string QueryId_InjectionStatus = "injstatus";
		/// <summary>
		/// Query ID for the injection position
		/// </summary>
		public const string QueryId_InjectionPosition = "injpos";
		/// <summary>
		/// Query ID for the injection volume
		/// </summary>
		public const string QueryId_InjectionVolume = "injvol";
		/// <summary>
		/// Query ID for the injection time
		/// </summary>
		public const string QueryId_InjectionTime = "injtime";
		/// <summary>
		/// Query ID for the injection weight
		/// </summary>
		public const string QueryId_InjectionWeight = "injweight";
		/// <summary>
		/// Query ID for the injection IstdAmount
		/// </summary>
		public const string QueryId_InjectionIstdAmount = "injistamount";
		/// <summary>
		/// Query ID for the injection dilution factor
		/// </summary>
		public const string QueryId_InjectionDilutionFactor = "injdilfact";
		/// <summary>
		/// Query ID for the injection identification
		/// </summary>
		public const string QueryId_InjectionIdentification = "injident";
		/// <summary>
		/// Query ID for the injection spike group
		/// </summary>
		public const string QueryId_InjectionSpikeGroup = "injspikegroup";
		/// <summary>
		/// Query ID for the injection replicate ID
		/// </summary>
		public const string QueryId_InjectionReplicateId = "injreplid";
		/// <summary>
		/// Query ID for the injection processing method name
		/// </summary>
		public const string QueryId_InjectionProcessingMethodName = "injprocmet";
		/// <summary>
		/// Query ID for the injection instrument method name
		/// </summary>
		public const string QueryId_InjectionInstrumentMethodName = "injinstmet";
		/// <summary>
		/// Query ID for the injection custom field name
		/// </summary>
		public const string QueryId_InjectionCustomFieldName = "injcustfieldname";
		/// <summary>
		/// Query ID for the injection number
		/// </summary>
		public const string QueryId_InjectionNumber = "injnumber";
		/// <summary>
		/// Query ID for whether an injection is locked
		/// </summary>
		public const string QueryId_InjectionLocked = "injlocked";
		/// <summary>
		/// Query ID for the user who locked the injection
		/// </summary>
		public const string QueryId_InjectionLockUser = "injlockuser";
		/// <summary>
		/// Query ID for the date the injection has been locked
		/// </summary>
		public const string QueryId_InjectionLockDate = "injlockdate";
		/// <summary>
		/// Query ID for the injection's GUID
		/// </summary>
		public const string QueryId_InjectionGuid = "guid";
		/// <summary>
		/// Query ID for the injection's number of reinjections
		/// </summary>
		public const string QueryId_InjectionNumberOfReinjections = "injnumreinjects";
		/// <summary>
		/// Query ID for the sequence name
		/// </summary>
		public const string QueryId_SequenceName = "seqname";
		/// <summary>
		/// Query ID for the sequence title
		/// </summary>
		public const string QueryId_SequenceTitle = "seqtitle";
		/// <summary>
		/// Query ID for the sequence server
		/// </summary>
		public const string QueryId_SequenceServer = "seqserver";
		/// <summary>
		/// Query ID for the sequence instrument
		/// </summary>
		public const string QueryId_SequenceInstrument = "seqinst";
		/// <summary>
		/// Query ID for the sequence preferred channel
		/// </summary>
		public const string QueryId_SequencePreferredChannel = "seqprefchannel";
		/// <summary>
		/// Query ID for the sequence custom field name
		/// </summary>
		public const string QueryId_SequenceCustomFieldName = "seqcustfieldname";
		/// <summary>
		/// Query ID for the sequence creation date
		/// </summary>
		public const string QueryId_SequenceCreationDate = "seqcreatedate";
		/// <summary>
		/// Query ID for the sequence creation operator
		/// </summary>
		public const string QueryId_SequenceCreationOperator = "seqcreateoperator";
		/// <summary>
		/// Query ID for the last update datetime of the sequence
		/// </summary>
		public const string QueryId_SequenceLastUpdate = "seqlastupdate";
		/// <summary>
		/// Query ID for the operator responsible for the last update the sequence
		/// </summary>
		public const string QueryId_SequenceLastUpdateOperator = "seqlastupdateoperator";
		/// <summary>
		/// Query ID for the sequence's preferred report
		/// </summary>
		public const string QueryId_SequencePreferredReport = "seqprefreport";
		/// <summary>
		/// Query ID for the default view settings element of a sequence
		/// </summary>
		public const string QueryId_SequenceDefaultViewSettings = "seqdefviewsett";
		/// <summary>
		/// Query ID for the sequence folder
		/// </summary>
		public const string QueryId_SequenceFolder = "seqfolder";
		/// <summary>
		/// Query ID for the sequence sign status
		/// </summary>
		public const string QueryId_SequenceSignStatus = "seqsignstatus";
		/// <summary>
		/// Query ID for the designated sequence sign status
		/// </summary>
		public const string QueryId_SequenceDesignatedSignStatus = "seqdesignatedsignstatus";
		/// <summary>
		/// Query ID for the user who submitted the sequence
		/// </summary>
		public const string QueryId_SequenceSubmitUser = "seqsubmituser";
		/// <summary>
		/// Query ID for the date the sequence has been submitted
		/// </summary>
		public const string QueryId_SequenceSubmitDate = "seqsubmitdate";
		/// <summary>
		/// Query ID for the user who reviewed the sequence
		/// </summary>
		public const string QueryId_SequenceReviewUser = "seqreviewuser";
		/// <summary>
		/// Query ID for the date the sequence has been reviewed
		/// </summary>
		public const string QueryId_SequenceReviewDate = "seqreviewdate";
		/// <summary>
		/// Query ID for the user who approved the sequence
		/// </summary>
		public const string QueryId_SequenceApproveUser = "seqapproveuser";
		/// <summary>
		/// Query ID for the date the sequence has been approved
		/// </summary>
		public const string QueryId_SequenceApproveDate = "seqapprovedate";
		/// <summary>
		/// Query ID for the original procedure folder of a sequence
		/// </summary>
		public const string QueryId_SequenceOriginalProcedure = "seqoriginalprocedure";
		/// <summary>
		/// Query ID for the redirect URL of a sequence
		/// </summary>
		public const string QueryId_SequenceRedirectUrl = "seqredirecturl";
		/// <summary>
		/// Query ID for whether a sequence is locked
		/// </summary>
		public const string QueryId_SequenceLocked = "seqlocked";
		/// <summary>
		/// Query ID for the IME Id in an XC data file
		/// </summary>
		public const string QueryId_InjectionRawDataId = "injrawdataid";
		/// <summary>
		/// Query ID for the injection sampleId
		/// </summary>
		public const string QueryId_InjectionSampleId = "injsampleid";
		/// <summary>
		/// Query ID for the injection referenceAmountSet
		/// </summary>
		public const string QueryId_InjectionReferenceAmountSet = "injreferenceamountset";
		/// <summary>
		/// Query ID for the injection autoPurificationType (Auto, Manual)
		/// </summary>
		public const string QueryId_InjectionAutoPurificationType = "injautopurificationtype";
		/// <summary>
		/// Query ID for the injection autoPurificationReference (MainPeak, Threshold)
		/// </summary>
		public const string QueryId_InjectionAutoPurificationReference = "injautopurificationreference";
		/// <summary>
		/// Query ID for the injection AutoPurificationFraction(Specify the number of fractions and volume per fraction)
		/// </summary>
		public const string QueryId_InjectionAutoPurificationFraction = "injautopurificationfraction";
		/// <summary>
		/// Query ID for the injection SampleTray
		/// </summary>
		public const string QueryId_InjectionSampleTray = "injsamepletray";
		/// <summary>
		/// Query ID for the user who are authorized to submit the sequence
		/// </summary>
		public const string QueryId_SequenceAuthorizedSubmitUser = "seqauthorizedsubmituser";
		/// <summary>
		/// Query ID for the user who are authorized to review the sequence
		/// </summary>
		public const string QueryId_SequenceAuthorizedReviewUser = "seqauthorizedreviewuser";
		/// <summary>
		/// Query ID for the user who are authorized to approve the sequence
		/// </summary>
		public const string QueryId_SequenceAuthorizedApproveUser = "seqauthorizedapproveuser";

		/// <summary>
		/// Candidate columns in the order given to the constructor; column lookup returns the first
		/// one the requested schema version uses, so earlier entries take precedence when several
		/// match.
		/// </summary>
		private readonly List<DataColumn> m_Columns;

		/// <summary>
		/// Convenience form for a property stored in the same column under every schema version it
		/// supports. A null column is caught by the main constructor's first-column check.
		/// </summary>
		internal SqlQueryProperty(string identifier, string displayName, IPropertyAccessor accesor, DataColumn dbColumn) :
			this(identifier, displayName, accesor, new[] { dbColumn })
		{
		}

		/// <summary>
		/// Builds a query property whose value may live in different columns across schema
		/// versions. The column sequence is read twice (once for the first element, once for the
		/// copy), so it should be a repeatable sequence such as an array or list.
		/// </summary>
		internal SqlQueryProperty(string identifier, string displayName, IPropertyAccessor accesor, IEnumerable<DataColumn> columns)
		{
			if (String.IsNullOrEmpty(identifier))
			{
				throw new StringArgumentNullOrEmptyException("identifier");
			}

			if (String.IsNullOrEmpty(displayName))
			{
				throw new StringArgumentNullOrEmptyException("displayName");
			}

			if (columns == null)
			{
				throw new ArgumentNullException("columns");
			}

			// At least one column is required because the property type is taken from it. An empty
			// sequence, or one whose first element is null, is rejected here.
			DataColumn firstColumn = columns.FirstOrDefault();
			if (firstColumn == null)
			{
				throw new ArgumentException("Must specify at least one column.");
			}

			// The accessor is not checked, so a null accessor is accepted and stored as is.
			PropertyAccessor = accesor;

			Identifier = identifier;
			DisplayName = displayName;
			// The property type comes only from the first column. Later columns for other schema
			// versions are expected to share that data type, since nothing checks them against it.
			PropertyType = firstColumn.DataType;

			// The columns are copied into a private list, so later changes to the caller's
			// collection do not change which columns this property resolves.
			m_Columns = new List<DataColumn>(columns);
		}

		/// <summary>
		/// Gets the identifier.
		/// </summary>
		/// <value>The identifier.</value>
		public string Identifier
		{
			get;
			private set;
		}

		/// <summary>
		/// Gets the type of the property.
		/// </summary>
		/// <value>The type of the property.</value>
		public Type PropertyType
		{
			get;
			private set;
		}

		/// <summary>
		/// Gets the display name.
		/// </summary>
		public string DisplayName
		{
			get;
			private set;
		}

		/// <summary>
		/// Gets the result property accesor
		/// </summary>
		public IPropertyAccessor PropertyAccessor
		{
			get;
			private set;
		}

		/// <summary>
		/// Same lookup as TryGetColumn, but throws DatabaseSchemaException when none of the columns
		/// is used by the given schema version. Use this where a missing column means the query
		/// cannot be built.
		/// </summary>
		public DataColumn GetColumn(Version schemaVersion)
		{
			DataColumn column;
			if (!TryGetColumn(schemaVersion, out column))
			{
				throw new DatabaseSchemaException("No column defined for specified schema version");
			}
			return column;
		}

		/// <summary>
		/// Returns false with a null column when no candidate column is used by the schema version.
		/// When several candidates match, the one listed first in the constructor wins. For
		/// example, with columns [A, B] where both are used by the schema, A is returned.
		/// </summary>
		public bool TryGetColumn(Version schemaVersion, out DataColumn column)
		{
			column = m_Columns.FirstOrDefault(column1 => DatabaseSchema.IsUsedBySchema(column1, schemaVersion));
			return column != null;
		}
	}
}
