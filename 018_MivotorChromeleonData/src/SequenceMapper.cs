/*
 * Maps sequence items between the database and their in-memory data objects, and answers property
 * and custom-field queries for sequences. The constructor registers column bindings, and the
 * overrides then refine base loading. They load electronic signatures after the base data, rewrite
 * redirect URLs, resolve the redirect user and parse the stored data-vault XML, all gated on the
 * present schema version. GetPropertyValues builds a nested SQL join chain: it inserts one opening
 * parenthesis after FROM for each join fragment it appends, and each fragment closes one. The two
 * GetCustomField overloads read at most one type-definition row. They add the columns the query
 * did not select, then turn the row into a custom field.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.Linq;
using System.Text;
using System.Xml;

using Mivotor.Chromeleon.Data.Common;
using Mivotor.Chromeleon.Data.Configuration;
using Mivotor.Chromeleon.Data.Server;
using Mivotor.Chromeleon.Common.UserManagement.Data;
using Mivotor.Common.Serialization;

namespace Mivotor.Chromeleon.Data
{
  /// <summary>
  /// Mapper for ISequence items that also serves property-value and custom-field lookups over the
  /// sequence tables. The join alias constants are shared between the alias switch in
  /// GetPropertyValues and the join-text helpers, so a column and its join must use the same alias.
  /// </summary>
  internal class SequenceMapper : LockableItemMapper, ISupportPropertyQuery, ISupportCustomFieldQuery
  {
    #region public members

    public const string SequenceItemJoinAlias = "SEQUENCE_ITEM";
    public const string SequenceVersionJoinAlias = "SEQUENCE_VERSION";
    public const string SequenceInvalidationParameter = "SEQUENCE_INVALIDATION";
    public const string SequenceTransactionJoinAlias = "SEQUENCE_TRANSACTION";
    public const string SequenceIdentityJoinAlias = "SEQUENCE_IDENTITY";
    public const string SequenceFolderJoinAlias = "SEQUENCE_CONTAINER";
    public const string SequencePreferredReportJoinAlias = "SEQUENCE_PREFERRED_REPORT";
    public const string SequenceDefaultViewSettingsJoinAlias = "SEQUENCE_DEFAULT_VIEW_SETTINGS";
    public const string ElectronicSignatureJoinAlias = "ELECTRONIC_SIGNATURE";
    public const string SequenceSignIdentityJoinAlias = "SIGN_IDENTITY";
    public const string SequenceSignTransactionJoinAlias = "SIGN_TRANSACTION";

    #endregion

    #region construction and destruction

    /// <summary>
    /// Each binding pairs a database column with a property path on the data object. Dotted paths
    /// such as RedirectInfo.RedirectUrl reach into the nested redirect object. Title is the target
    /// of two bindings: the version comment column and the sequence title column.
    /// </summary>
    public SequenceMapper (DbConnectionAdapter connectionAdapter)
      : base (connectionAdapter, typeof (ISequence))
    {
      ColumnBindings.Add (new SimpleColumnBinding (DatabaseSchema.SequenceInstrumentColumn, "Instrument"));
      ColumnBindings.Add (new SimpleColumnBinding (DatabaseSchema.SequenceServerColumn, "Server"));
      ColumnBindings.Add (new SimpleColumnBinding (DatabaseSchema.VersionCommentColumn, "Title"));
      ColumnBindings.Add (new SimpleColumnBinding (DatabaseSchema.SequencePrefChannelColumn, "PreferredChannel"));
      ColumnBindings.Add (new SimpleColumnBinding (DatabaseSchema.SequenceDesignatedSignatureStatesColumn, "DesignatedSignatureStates"));

      var redirectUrlBinding = new SimpleColumnBinding (DatabaseSchema.SequenceRedirectUrlColumn, "RedirectInfo.RedirectUrl");
      ColumnBindings.Add (redirectUrlBinding);

      var originalUrlBinding = new SimpleColumnBinding (DatabaseSchema.SequenceOriginalUrlColumn, "RedirectInfo.OriginalUrl");
      ColumnBindings.Add (originalUrlBinding);

      ColumnBindings.Add (new SimpleColumnBinding (DatabaseSchema.SequenceTitleColumn, "Title"));
    }

    #endregion

    #region base class overloads

    /// <summary>
    /// Routes the public call through LoadChildrenDataInternal so that children loaded this way
    /// also get their electronic signatures filled in.
    /// </summary>
    public override void LoadChildrenData (IParentItem parent, IList<IDataItem> children, ParentChildRelationType relation)
    {
      LoadChildrenDataInternal (parent, children, relation);
    }

    /// <summary>
    /// Runs the base load first, so every child already has its Data object, then loads all
    /// signatures in one batch.
    /// </summary>
    protected override void LoadChildrenDataInternal (IParentItem parent, IList<IDataItem> children, ParentChildRelationType relation)
    {
      base.LoadChildrenDataInternal (parent, children, relation);

      // Older schemas have no signature storage, so the signature step is skipped entirely below
      // this version.
      if (PresentSchemaVersion >= SchemaVersions.VersionWithElectronicSignature)
      {
        var dataObjectsById = new Dictionary<Guid, ElectronicSignature>();
        // Every child is cast to Sequence, so a child of another type throws InvalidCastException.
        // Two children with the same Id make Dictionary.Add throw ArgumentException.
        foreach (IDataItem item in children)
        {
          var seq = (Sequence) item;
          var data = seq.Data;
          var signature = data.ElectronicSignature;

          dataObjectsById.Add (item.Id, signature);
        }

        // One call fills every collected signature object, using the parent's version transaction
        // number rather than each child's own.
        ElectronicSignatureMapper.Load (dataObjectsById, parent.VersionTransactionNumber);
      }
    }

    /// <summary>
    /// Single-item counterpart of LoadChildrenDataInternal: base data first, then the signature for
    /// this item at the item's own version transaction number.
    /// </summary>
    public override void LoadData (IDataItem item)
    {
      base.LoadData (item);

      if (PresentSchemaVersion >= SchemaVersions.VersionWithElectronicSignature)
      {
        var sequence = (Sequence) item;
        var data = sequence.Data;
        var electronicSignature = data.ElectronicSignature;

        ElectronicSignatureMapper.Load (item.Id, item.VersionTransactionNumber, electronicSignature);
      }
    }

    /// <summary>
    /// Fills the data object from one result row, then normalizes the redirect URLs and fills
    /// redirect fields that need more than a simple column binding.
    /// </summary>
    protected override void SetItemData (object data, IDictionary<DataColumn, object> resultRow)
    {
      base.SetItemData (data, resultRow);

      var sequenceData = (SequenceData) data;

      var redirectUrl = sequenceData.RedirectInfo.RedirectUrl;
      if (redirectUrl != null && string.Equals (redirectUrl.Scheme, "chrom-redir"))
      {
        var builder = new UriBuilder (redirectUrl);
        builder.Scheme = "chrom";
        sequenceData.RedirectInfo.RedirectUrl = builder.Uri;
      }

      // Same scheme rewrite for the original URL; a null URL or any other scheme is left
      // unchanged.
      var originalUrl = sequenceData.RedirectInfo.OriginalUrl;
      if (originalUrl != null && string.Equals (originalUrl.Scheme, "chrom-redir"))
      {
        var builder = new UriBuilder (originalUrl);
        builder.Scheme = "chrom";
        sequenceData.RedirectInfo.OriginalUrl = builder.Uri;
      }

      // The row only holds this column when DataColumns added it, which happens from
      // VersionWithRedirectInfo on, so older schemas skip this block.
      if (resultRow.ContainsKey (DatabaseSchema.SequenceRedirectUserColumn))
      {
        object obj = resultRow [DatabaseSchema.SequenceRedirectUserColumn];
        // Only a Guid value is resolved to an identity. DBNull or any other value leaves
        // RedirectInfo.User as it was.
        if (obj is Guid)
        {
          var guid = (Guid) obj;
          IIdentity user = UserMapper.GetIdentity (guid);
          sequenceData.RedirectInfo.User = user;
        }
      }

      // The data-vault settings are stored as an XML string. Null or empty text is skipped, and
      // text that is not well-formed makes LoadXml throw XmlException.
      if (resultRow.ContainsKey (DatabaseSchema.SequenceOriginalDataVaultInfoColumn))
      {
        var serializedOriginalDataVault = resultRow [DatabaseSchema.SequenceOriginalDataVaultInfoColumn] as string;
        if (!string.IsNullOrEmpty (serializedOriginalDataVault))
        {
          var xDoc = new XmlDocument();
          xDoc.LoadXml (serializedOriginalDataVault);
          var sourceDoc = xDoc;
          // The reader is given the single settings type it may create. The element named
          // OriginalDataVaultSettings is read into the existing settings object held by
          // RedirectInfo rather than into a new one.
          var reader = new CmDataReader (sourceDoc, new Type[] { typeof (Chromeleon7DataVaultSettings) });
          reader.Source.ReadObject ("OriginalDataVaultSettings", sequenceData.RedirectInfo.OriginalDataVaultSettings, true);
        }
      }
    }

    /// <summary>
    /// Tells the base mapper that sequences carry field collections, which GetFieldCollections
    /// supplies.
    /// </summary>
    protected override bool HasFields { get { return true; } }

    /// <summary>
    /// Marks sequences as link sources, which is what makes the base pass link data to SetLinks.
    /// </summary>
    protected override bool IsLinkSource { get { return true; } }

    /// <summary>
    /// Yields one default: the original sample property fields, under the Samples.FieldCollection
    /// name that GetFieldCollections also uses.
    /// </summary>
    protected override IEnumerable<KeyValuePair<string, IFieldCollection>> GetDefaultFieldCollections ()
    {
      yield return new KeyValuePair<string, IFieldCollection> ("Samples.FieldCollection", SampleDefaults.OriginalPropertyFields);
    }

    /// <summary>
    /// This is an iterator, so the null and type checks run only when the result is first
    /// enumerated, not when the method is called.
    /// </summary>
    protected override IEnumerable<KeyValuePair<string, IFieldCollection>> GetFieldCollections (object data)
    {
      if (data == null)
        throw new ArgumentNullException ("data");

      var sequenceData = data as SequenceData;
      if (sequenceData == null)
        throw new ArgumentException (string.Format (CultureInfo.CurrentCulture, ErrorMessages.UnexpectedParameterType, typeof (SequenceData)));

      // Three collections are yielded in a fixed order, each under the name the base uses to store
      // and find it. Sequence.CustomFieldCollection is also the name the ISupportPropertyQuery
      // members pass on.
      yield return new KeyValuePair<string, IFieldCollection> ("Samples.FieldCollection", sequenceData.InjectionFields);
      yield return new KeyValuePair<string, IFieldCollection> ("Samples.CustomFieldCollection", sequenceData.InjectionCustomFields);
      yield return new KeyValuePair<string, IFieldCollection> ("Sequence.CustomFieldCollection", sequenceData.SequenceCustomFields);
    }

    protected override bool HasCustomValues { get { return true; } }

    /// <summary>
    /// Also an iterator, with its argument checks deferred to first enumeration. Only the sequence
    /// custom field values are exposed, under the same collection name as their field definitions.
    /// </summary>
    protected override IEnumerable<KeyValuePair<string, ICustomFieldValueCollection>> GetCustomFieldValueCollections (object data)
    {
      if (data == null)
        throw new ArgumentNullException ("data");

      var sequenceData = data as SequenceData;
      if (sequenceData == null)
        throw new ArgumentException (string.Format (CultureInfo.CurrentCulture, ErrorMessages.UnexpectedParameterType, typeof (SequenceData)));

      yield return new KeyValuePair<string, ICustomFieldValueCollection> ("Sequence.CustomFieldCollection", sequenceData.SequenceCustomFieldValues);
    }

    /// <summary>
    /// For each of the two link usages, a Callout link is preferred. An Application link is used
    /// only when no Callout link exists, and with neither the property keeps its current value.
    /// </summary>
    protected override void SetLinks (ItemData data, IDictionary<LinkUsage, IList<ItemLinkTransferData>> links, IDataSource dataSource)
    {
      base.SetLinks (data, links, dataSource);

      var sequenceData = data as SequenceData;

      // check for preferred report link
      ItemLinkTransferData preferredReportLink = ItemLinkHelper.TryGetCheckedLink (links, LinkUsage.PreferredReport, LinkType.Callout);
      if (preferredReportLink != null)
        sequenceData.PreferredReportDefinitionName = preferredReportLink.TargetUrl;
      else
      {
        preferredReportLink = ItemLinkHelper.TryGetCheckedLink (links, LinkUsage.PreferredReport, LinkType.Application);
        if (preferredReportLink != null)
          sequenceData.PreferredReportDefinitionName = preferredReportLink.TargetUrl;
      }

      // Check for any preferred data layout link
      ItemLinkTransferData preferredDataLayoutLink = ItemLinkHelper.TryGetCheckedLink (links, LinkUsage.PreferredLayout, LinkType.Callout);
      if (preferredDataLayoutLink != null)
        sequenceData.PreferredDataPresentationLayoutName = preferredDataLayoutLink.TargetUrl;
      else
      {
        preferredDataLayoutLink = ItemLinkHelper.TryGetCheckedLink (links, LinkUsage.PreferredLayout, LinkType.Application);
        if (preferredDataLayoutLink != null)
          sequenceData.PreferredDataPresentationLayoutName = preferredDataLayoutLink.TargetUrl;
      }
    }

    /// <summary>
    /// After the base step, adds one new CustomFieldValue for each custom field, so the value
    /// collection lines up one-to-one with the field collection. The cast to the concrete
    /// collection gives access to Add.
    /// </summary>
    protected override void CreateCustomPropertyValues (IDataItem item)
    {
      base.CreateCustomPropertyValues(item);

      var sequence = (Sequence) item;
      ICustomFieldCollection fields = sequence.CustomFields;
      var customValues = (CustomFieldValueCollection) sequence.CustomFieldValues;
      foreach (ICustomField field in fields)
        customValues.Add (new CustomFieldValue (field));
    }

    /// <summary>
    /// Starts from the base columns and adds the two redirect columns only when the schema has
    /// them, which is why SetItemData tests the row with ContainsKey.
    /// </summary>
    protected override IEnumerable<DataColumn> DataColumns
    {
      get
      {
        IList<DataColumn> result = new List<DataColumn> (base.DataColumns);

        if (ConnectionAdapter.PresentSchemaVersion >= SchemaVersions.VersionWithRedirectInfo)
        {
          result.Add (DatabaseSchema.SequenceRedirectUserColumn);
          result.Add(DatabaseSchema.SequenceOriginalDataVaultInfoColumn);
        }

        return result;
      }
    }

    /// <summary>
    /// Both arguments are checked before anything else, then the base consumes the row before the
    /// instrument-specific part.
    /// </summary>
    public override void SetPrefetchedData (IDataItem item, IDictionary<DataColumn, object> resultRow)
    {
      if (item == null)
        throw new ArgumentNullException ("item");
      if (resultRow == null)
        throw new ArgumentNullException ("resultRow");

      base.SetPrefetchedData (item, resultRow);

      // Items without an InstrumentPreFetchedData object need nothing beyond the base data, so the
      // method returns early.
      InstrumentPreFetchedData instrumentPrefetchedData = ((Sequence) item).InstrumentPreFetchedData;
      if (instrumentPrefetchedData == null)
        return;

      // Each column is checked for presence and string type before its cast below.
      CommandManager.CheckResultColumn (resultRow, DatabaseSchema.SequenceServerColumn, typeof (string));
      CommandManager.CheckResultColumn (resultRow, DatabaseSchema.SequenceInstrumentColumn, typeof (string));

      instrumentPrefetchedData.Server = (string) resultRow [DatabaseSchema.SequenceServerColumn];
      instrumentPrefetchedData.Instrument = (string) resultRow [DatabaseSchema.SequenceInstrumentColumn];

      string comment;
      // Newer schemas keep the comment in the version comment column, and older ones in the
      // sequence title column. The title column is requested in GetOptionalPreFetchedDataColumns
      // only below the same version, which keeps the two in step.
      if (ConnectionAdapter.PresentSchemaVersion >= SchemaVersions.VersionWithGeneralComment)
      {
        CommandManager.CheckResultColumn (resultRow, DatabaseSchema.VersionCommentColumn, typeof (string));
        comment = (string) resultRow [DatabaseSchema.VersionCommentColumn];
      }
      else
      {
        CommandManager.CheckResultColumn (resultRow, DatabaseSchema.SequenceTitleColumn, typeof (string));
        comment = (string) resultRow [DatabaseSchema.SequenceTitleColumn];
      }

      instrumentPrefetchedData.Comment = comment;
    }

    /// <summary>
    /// Yields the inherited optional columns first, then instrument and server, and the title
    /// column only for schemas before VersionWithGeneralComment.
    /// </summary>
    protected override IEnumerable<DataColumn> GetOptionalPreFetchedDataColumns ()
    {
      foreach (DataColumn column in GetOptionalPreFetchedDataColumnsBase())
      {
        yield return column;
      }

      yield return DatabaseSchema.SequenceInstrumentColumn;
      yield return DatabaseSchema.SequenceServerColumn;

      if (ConnectionAdapter.PresentSchemaVersion < SchemaVersions.VersionWithGeneralComment)
      {
        yield return DatabaseSchema.SequenceTitleColumn;
      }
    }

    /// <summary>
    /// Exposes the inherited column list to the iterator above so it can be yielded before this
    /// mapper's own columns.
    /// </summary>
    private IEnumerable<DataColumn> GetOptionalPreFetchedDataColumnsBase()
    {
      return base.GetOptionalPreFetchedDataColumns();
    }

    /// <summary>
    /// Field data goes through a mapper set up for the InjectTime field of the sample field
    /// collection; the two GetCustomField overloads use it to turn a row into a field.
    /// </summary>
    protected override FieldDataMapper CreateFieldDataMapper ()
    {
      return new CompatibleDateTimeFieldDataMapper ("Samples.FieldCollection", "InjectTime", this);
    }

    /// <summary>
    /// Type used for extensible sequence data whose type the base cannot otherwise determine.
    /// </summary>
    protected override Type ExtensibleDataUnknownType
    {
      get { return typeof (ExtensibleSequenceData); }
    }

    /// <summary>
    /// A non-current item at the type version with the original data-vault schema can only be
    /// written when the database schema has redirect info. Otherwise DataCompatibilityException
    /// names the item URL and the required schema version. Such items skip the base check; every
    /// other item gets only the base check.
    /// </summary>
    protected override void CheckWriteCompatibilityWithSchemaVersion (IDataItem item)
    {
      Version typeVersion = item.CurrentTypeVersion;
      if (!item.IsCurrentVersion && typeVersion == Sequence.TypeVersionWithOriginalDataVaultSchema)
      {
        Version schemaVersion = ConnectionAdapter.PresentSchemaVersion;
        if (schemaVersion < SchemaVersions.VersionWithRedirectInfo)
        {
          string format = ErrorMessages.CannotWriteSchemaIncompatibleItemVersion;
          string message = string.Format (CultureInfo.CurrentCulture, format, item.Url, SchemaVersions.VersionWithRedirectInfo);
          throw new DataCompatibilityException (message);
        }
      }
      else
      {
        base.CheckWriteCompatibilityWithSchemaVersion (item);
      }
    }

    #endregion

    #region Private members

    /// <summary>
    /// Created on first use by the property below and then reused for the life of this mapper.
    /// </summary>
    private ElectronicSignatureMapper m_ElectronicSignatureMapper;

    /// <summary>
    /// Built with this mapper and its command manager on first access, so it shares the mapper's
    /// connection.
    /// </summary>
    private ElectronicSignatureMapper ElectronicSignatureMapper
    {
      get
      {
        if (m_ElectronicSignatureMapper == null)
        {
          m_ElectronicSignatureMapper = new ElectronicSignatureMapper (CommandManager, this);
        }
        return m_ElectronicSignatureMapper;
      }
    }

    /// <summary>
    /// Identity mapper used to turn the redirect user Guid into an IIdentity; created on first use.
    /// </summary>
    private IdentityMapper m_UserMapper;

    private IdentityMapper UserMapper
    {
      get
      {
        if (m_UserMapper == null)
        {
          m_UserMapper = new IdentityMapper (CommandManager);
        }
        return m_UserMapper;
      }
    }

    #endregion

    #region ISupportPropertyQuery members

    /// <summary>
    /// The three explicit ISupportPropertyQuery lookups all delegate to the base helpers and fix
    /// the collection to Sequence.CustomFieldCollection.
    /// </summary>
    IEnumerable<ICustomFieldValueInfo> ISupportPropertyQuery.GetCustomFieldValueInfos(string shortName, ValueTypeId dataType)
    {
      return GetCustomFieldValueInfos(shortName, dataType, "Sequence.CustomFieldCollection");
    }

    IEnumerable<ICustomFieldInfo> ISupportPropertyQuery.GetCustomFieldInfos()
    {
      return GetCustomFieldInfos("Sequence.CustomFieldCollection");
    }

    IEnumerable<KeyValuePair<string, ValueTypeId>> ISupportPropertyQuery.GetCustomFields()
    {
      return GetCustomFields("Sequence.CustomFieldCollection");
    }

    /// <summary>
    /// Returns the raw values of one sequence property, one entry per row and not deduplicated
    /// unless distinct is set. It picks the alias that qualifies the column, then builds a join
    /// chain that brings in the property's table.
    /// </summary>
    IEnumerable<object> ISupportPropertyQuery.GetPropertyValues (ISqlQueryProperty property, bool distinct)
    {
      #region Determine the table alias
      string tableAlias;

      // Each identifier here maps to the alias of the table its column lives in. The join that
      // introduces that alias is appended further down, so the two switches must agree.
      switch (property.Identifier)
      {
        case "seqdefviewsett":
          tableAlias = SequenceDefaultViewSettingsJoinAlias;
          break;
        case "seqprefreport":
          tableAlias = SequencePreferredReportJoinAlias;
          break;
        case "seqcreateoperator":
        case "seqlastupdateoperator":
          tableAlias = SequenceIdentityJoinAlias;
          break;
        case "seqlastupdate":
        case "seqcreatedate":
          tableAlias = SequenceTransactionJoinAlias;
          break;
        case "seqsignstatus":
          tableAlias = ElectronicSignatureJoinAlias;
          break;
        case "seqsubmituser":
        case "seqreviewuser":
        case "seqapproveuser":
          tableAlias = SequenceSignIdentityJoinAlias;
          break;
        case "seqsubmitdate":
        case "seqreviewdate":
        case "seqapprovedate":
          tableAlias = SequenceSignTransactionJoinAlias;
          break;
        case "seqfolder":
        case "seqlocked":
          tableAlias = SequenceFolderJoinAlias;
          break;
        default:
        {
            // For any other property, a column of the version table is qualified with the version
            // alias, and any other column with an empty alias.
            var table = property.GetColumn(PresentSchemaVersion).Table;
            tableAlias = (table == DatabaseSchema.VersionTable)
                         ? SequenceVersionJoinAlias
                         : String.Empty;
          break;
        }
      }
      #endregion

      #region Prepare query
      var results = new List<object>();

      var builder = new StringBuilder();
      int defaultFieldTests = 0;

      // The two branches differ only in the DISTINCT keyword.
      if (distinct)
      {
        builder.AppendFormat (CultureInfo.InvariantCulture, "SELECT DISTINCT {0} FROM ",
                              SyntaxHelper.GetQualifiedColumnName (property.GetColumn (PresentSchemaVersion), tableAlias));
      }
      else
      {
        builder.AppendFormat (CultureInfo.InvariantCulture, "SELECT {0} FROM ",
                              SyntaxHelper.GetQualifiedColumnName (property.GetColumn (PresentSchemaVersion), tableAlias));
      }
      // The position just after FROM. Every later join adds an opening parenthesis here, and its
      // fragment ends in one extra closing parenthesis that matches it.
      int offset = builder.Length;

      // The base source is the item table joined to the version table, which is itself
      // inner-joined to the sequence table on version id equals sequence id. Every property query
      // starts from this.
      string itemTable = string.Format (CultureInfo.InvariantCulture, "{0} {1}", SyntaxHelper.GetQualifiedTableName (DatabaseSchema.ItemTable), SequenceItemJoinAlias);
      string versionTable = string.Format (CultureInfo.InvariantCulture, "({0} {1} INNER JOIN {2} ON {3} = {4})", SyntaxHelper.GetQualifiedTableName (DatabaseSchema.VersionTable), SequenceVersionJoinAlias, SyntaxHelper.GetQualifiedTableName (DatabaseSchema.SequenceTable), SyntaxHelper.GetQualifiedColumnName (DatabaseSchema.VersionIdColumn, SequenceVersionJoinAlias), SyntaxHelper.GetQualifiedColumnName (DatabaseSchema.SequenceIdColumn));
      builder.AppendFormat (CultureInfo.InvariantCulture, "({0} INNER JOIN {1} ON {2} = {3}) ", itemTable, versionTable, SyntaxHelper.GetQualifiedColumnName (DatabaseSchema.ItemIdColumn, SequenceItemJoinAlias), SyntaxHelper.GetQualifiedColumnName (DatabaseSchema.VersionItemIdColumn, SequenceVersionJoinAlias));
      // Signature properties first join the signature table. Then, for user or date properties,
      // they join the transaction of the matching signing step, and for user properties also the
      // identity behind that transaction. Each join depends on the alias of the one before.
      if ((property.Identifier == "seqsignstatus") || (property.Identifier == "seqsubmituser") || (property.Identifier == "seqsubmitdate") || (property.Identifier == "seqreviewuser") || (property.Identifier == "seqreviewdate") || (property.Identifier == "seqapproveuser") || (property.Identifier == "seqapprovedate"))
      {
        // Example for seqsubmituser: three parentheses are inserted, giving SELECT col FROM
        // (((item INNER JOIN (...) ON ...) INNER JOIN signature ON (...)) INNER JOIN transaction
        // ON (...)) INNER JOIN identity ON (...)), which then gets its WHERE clause.
        builder.Insert(offset, '(');
        builder.Append(CreateSequenceSignStatusQueryText());
        switch (property.Identifier)
        {
          case "seqsubmituser":
          case "seqsubmitdate":
            builder.Insert(offset, '(');
            builder.Append(CreateSequenceSignTransactionQueryText(SignatureStates.Submitted));
            break;
          case "seqreviewuser":
          case "seqreviewdate":
            builder.Insert(offset, '(');
            builder.Append(CreateSequenceSignTransactionQueryText(SignatureStates.Reviewed));
            break;
          case "seqapproveuser":
          case "seqapprovedate":
            builder.Insert(offset, '(');
            builder.Append(CreateSequenceSignTransactionQueryText(SignatureStates.Approved));
            break;
        }
        if ((property.Identifier == "seqsubmituser") || (property.Identifier == "seqreviewuser") || (property.Identifier == "seqapproveuser"))
        {
          builder.Insert(offset, '(');
          builder.Append(CreateSequenceSignIdentityQueryText());
        }
      }
      else
      if ((property.Identifier == "seqlastupdate") || (property.Identifier == "seqlastupdateoperator"))
      {
        // The operator join reads the user id from SEQUENCE_TRANSACTION, so it must come after the
        // last-update transaction join added just before it.
        builder.Insert (offset, '(');
        builder.Append (CreateSequenceLastUpdateQueryText());

        if (property.Identifier == "seqlastupdateoperator")
        {
          builder.Insert (offset, '(');
          builder.Append (CreateSequenceOperatorQueryText());
        }
      }
      else
      if ((property.Identifier == "seqcreatedate") || (property.Identifier == "seqcreateoperator"))
      {
        // Same pattern as last update, but joins the creating transaction; the operator join again
        // depends on it.
        builder.Insert (offset, '(');
        builder.Append (CreateSequenceCreationQueryText());

        if (property.Identifier == "seqcreateoperator")
        {
          builder.Insert (offset, '(');
          builder.Append (CreateSequenceOperatorQueryText());
        }
      }
      else
      if (property.Identifier == "seqprefreport")
      {
        // The preferred-report and default-view joins are LEFT OUTER, so sequences without such a
        // link still yield a row, with a null value.
        builder.Insert (offset, '(');
        builder.Append (CreateSequencePreferredReportQueryText());
      }
      else
      if (property.Identifier == "seqdefviewsett")
      {
        builder.Insert(offset, '(');
        builder.Append (CreateSequenceDefaultViewSettingsQueryText());
      }
      else
      if ((property.Identifier == "seqfolder") || (property.Identifier == "seqlocked"))
      {
        // Folder and lock properties both come from the container joined on the sequence item.
        builder.Insert(offset, '(');
        builder.Append(CreateSequenceFolderQueryText());
      }
      else
      if (property.Identifier == "seqcustfieldname")
      {
        // Restricts to custom-field type definitions of the sequence collection. This adds a WHERE
        // clause, so defaultFieldTests makes the invalidation test below start with AND instead.
        builder.AppendFormat (CultureInfo.InvariantCulture, "INNER JOIN {0} ON {1} = {2} WHERE {3} <> 0 AND {4} = '{5}' ",
            SyntaxHelper.GetQualifiedTableName (DatabaseSchema.TypeDefinitionTable),
            SyntaxHelper.GetQualifiedColumnName (DatabaseSchema.VersionIdColumn, SequenceVersionJoinAlias),
            SyntaxHelper.GetQualifiedColumnName (DatabaseSchema.TypeDefinitionTypeItemIdColumn),
            SyntaxHelper.GetQualifiedColumnName (DatabaseSchema.TypeDefinitionCustomFieldColumn),
            SyntaxHelper.GetQualifiedColumnName (DatabaseSchema.TypeDefinitionTypeCollectionColumn),
            "Sequence.CustomFieldCollection");
        defaultFieldTests += 1;
      }

      string logicWord = (defaultFieldTests == 0) ? "WHERE " : "AND ";
      builder.Append (logicWord);

      var parameters = new List<CommandParameter>();
      // Only one parameter is added. The doubled braces in the format leave a literal {0} in the
      // query text as its slot, and the test keeps version rows whose invalidation transaction
      // number is greater than the current-version transaction number.
      parameters.Add (CreateCurrentVersionTransactionNumberParameter (SequenceInvalidationParameter));
      builder.AppendFormat (CultureInfo.InvariantCulture, "({0} > {{0}})", SyntaxHelper.GetQualifiedColumnName (DatabaseSchema.VersionInvalidateTransactionNumberColumn, SequenceVersionJoinAlias));

      string query = builder.ToString();

      // Only the property's column is requested, and each row's value for it is copied into the
      // result list in row order.
      var columns = new List<DataColumn>() {property.GetColumn (PresentSchemaVersion)};
      IList<IDictionary<DataColumn, object>> dataRows = CommandManager.Select (query, parameters, columns);

      foreach (var row in dataRows)
      {
        results.Add (row [property.GetColumn (PresentSchemaVersion)]);
      }
      #endregion

      return results;
    }

    /// <summary>
    /// The fragment ends with two closing parentheses: one for its ON condition and one matching
    /// the parenthesis the caller inserted after FROM. The link usage is compared as its integer
    /// value.
    /// </summary>
    private string CreateSequencePreferredReportQueryText ()
    {
      string query = string.Format (
        CultureInfo.InvariantCulture, "LEFT OUTER JOIN {0} {1} ON ({2} = {3} AND {4} = {5})) ",
        SyntaxHelper.GetQualifiedTableName (DatabaseSchema.LinkTable),
        SequencePreferredReportJoinAlias,
        SyntaxHelper.GetQualifiedColumnName (DatabaseSchema.LinkSourceIdColumn, SequencePreferredReportJoinAlias),
        SyntaxHelper.GetQualifiedColumnName (DatabaseSchema.VersionIdColumn, SequenceVersionJoinAlias),
        SyntaxHelper.GetQualifiedColumnName (DatabaseSchema.LinkLinkUsageColumn, SequencePreferredReportJoinAlias),
        (int) LinkUsage.PreferredReport);
      return query;
    }

    /// <summary>
    /// Same link join as the preferred report, under its own alias and with the PreferredLayout
    /// usage.
    /// </summary>
    private string CreateSequenceDefaultViewSettingsQueryText()
    {
      string query = string.Format(
        CultureInfo.InvariantCulture, "LEFT OUTER JOIN {0} {1} ON ({2} = {3} AND {4} = {5})) ",
        SyntaxHelper.GetQualifiedTableName(DatabaseSchema.LinkTable),
        SequenceDefaultViewSettingsJoinAlias,
        SyntaxHelper.GetQualifiedColumnName(DatabaseSchema.LinkSourceIdColumn, SequenceDefaultViewSettingsJoinAlias),
        SyntaxHelper.GetQualifiedColumnName(DatabaseSchema.VersionIdColumn, SequenceVersionJoinAlias),
        SyntaxHelper.GetQualifiedColumnName(DatabaseSchema.LinkLinkUsageColumn, SequenceDefaultViewSettingsJoinAlias),
        (int)LinkUsage.PreferredLayout);
      return query;
    }

    /// <summary>
    /// Joins the transaction that last updated the item. From
    /// VersionWithRefactoredTransactionColumns on, the join uses the transaction id columns, and
    /// before that the transaction number columns.
    /// </summary>
    private string CreateSequenceLastUpdateQueryText ()
    {
      DataColumn transactionColumn;
      DataColumn itemJoinColumn;

      if (PresentSchemaVersion >= SchemaVersions.VersionWithRefactoredTransactionColumns)
      {
        transactionColumn = DatabaseSchema.TransactionIdColumn;
        itemJoinColumn = DatabaseSchema.ItemLastUpdateTransactionIdColumn;
      }
      else
      {
        transactionColumn = DatabaseSchema.TransactionNumberColumn;
        itemJoinColumn = DatabaseSchema.ItemLastUpdateTransactionNumberColumn;
      }

      string query = string.Format (
        CultureInfo.InvariantCulture, "INNER JOIN {0} {1} ON ({2} = {3})) ",
        SyntaxHelper.GetQualifiedTableName (DatabaseSchema.TransactionTable),
        SequenceTransactionJoinAlias,
        SyntaxHelper.GetQualifiedColumnName (itemJoinColumn, SequenceItemJoinAlias),
        SyntaxHelper.GetQualifiedColumnName (transactionColumn, SequenceTransactionJoinAlias));
      return query;
    }

    /// <summary>
    /// An inner join, so only sequence versions that have a signature row produce values.
    /// </summary>
    private string CreateSequenceSignStatusQueryText()
    {
      string query = string.Format(
        CultureInfo.InvariantCulture, "INNER JOIN {0} {1} ON ({2} = {3})) ",
        SyntaxHelper.GetQualifiedTableName(DatabaseSchema.ElectronicSignatureTable),
        ElectronicSignatureJoinAlias,
        SyntaxHelper.GetQualifiedColumnName(DatabaseSchema.VersionIdColumn, SequenceVersionJoinAlias),
        SyntaxHelper.GetQualifiedColumnName(DatabaseSchema.ElectronicSignatureItemVersionIdColumn, ElectronicSignatureJoinAlias));
      return query;
    }

    /// <summary>
    /// Joins the transaction recorded for the given signing step, using id columns or number
    /// columns depending on the schema version. Unsigned returns an empty string, and any other
    /// unlisted state throws ArgumentOutOfRangeException.
    /// </summary>
    private string CreateSequenceSignTransactionQueryText (SignatureStates states)
    {
      DataColumn transactionColumn;
      DataColumn itemJoinColumn;

      if (PresentSchemaVersion >= SchemaVersions.VersionWithRefactoredTransactionColumns)
      {
        transactionColumn = DatabaseSchema.TransactionIdColumn;
        switch (states)
        {
          case SignatureStates.Submitted:
            itemJoinColumn = DatabaseSchema.ElectronicSignatureSubmitTransactionIdColumn;
            break;
          case SignatureStates.Reviewed:
            itemJoinColumn = DatabaseSchema.ElectronicSignatureReviewTransactionIdColumn;
            break;
          case SignatureStates.Approved:
            itemJoinColumn = DatabaseSchema.ElectronicSignatureApproveTransactionIdColumn;
            break;
          case SignatureStates.Unsigned:
            return String.Empty;
          default:
            throw new ArgumentOutOfRangeException ("states");
        }
      }
      else
      {
        transactionColumn = DatabaseSchema.TransactionNumberColumn;
        switch (states)
        {
          case SignatureStates.Submitted:
            itemJoinColumn = DatabaseSchema.ElectronicSignatureSubmitTransactionNumberColumn;
            break;
          case SignatureStates.Reviewed:
            itemJoinColumn = DatabaseSchema.ElectronicSignatureReviewTransactionNumberColumn;
            break;
          case SignatureStates.Approved:
            itemJoinColumn = DatabaseSchema.ElectronicSignatureApproveTransactionNumberColumn;
            break;
          case SignatureStates.Unsigned:
            return String.Empty;
          default:
            throw new ArgumentOutOfRangeException ("states");
        }
      }

      // The transaction column is qualified with the signature alias, so this fragment must follow
      // CreateSequenceSignStatusQueryText.
      string query = string.Format(
        CultureInfo.InvariantCulture, "INNER JOIN {0} {1} ON ({2} = {3})) ",
        SyntaxHelper.GetQualifiedTableName(DatabaseSchema.TransactionTable),
        SequenceSignTransactionJoinAlias,
        SyntaxHelper.GetQualifiedColumnName(itemJoinColumn, ElectronicSignatureJoinAlias),
        SyntaxHelper.GetQualifiedColumnName(transactionColumn, SequenceSignTransactionJoinAlias));
      return query;
    }

    /// <summary>
    /// Reads the user id from the SIGN_TRANSACTION alias, so it must come after the sign
    /// transaction join.
    /// </summary>
    private string CreateSequenceSignIdentityQueryText()
    {
      string query = string.Format(
        CultureInfo.InvariantCulture, "INNER JOIN {0} {1} ON ({2} = {3})) ",
        SyntaxHelper.GetQualifiedTableName(DatabaseSchema.IdentityTable),
        SequenceSignIdentityJoinAlias,
        SyntaxHelper.GetQualifiedColumnName(DatabaseSchema.TransactionUserIdColumn, SequenceSignTransactionJoinAlias),
        SyntaxHelper.GetQualifiedColumnName(DatabaseSchema.IdentityIdColumn, SequenceSignIdentityJoinAlias));
      return query;
    }

    /// <summary>
    /// Reads the user id from the SEQUENCE_TRANSACTION alias, which the creation or last-update
    /// join must already have introduced.
    /// </summary>
    private string CreateSequenceOperatorQueryText ()
    {
      string query = string.Format (
        CultureInfo.InvariantCulture, "INNER JOIN {0} {1} ON ({2} = {3})) ",
        SyntaxHelper.GetQualifiedTableName (DatabaseSchema.IdentityTable),
        SequenceIdentityJoinAlias,
        SyntaxHelper.GetQualifiedColumnName (DatabaseSchema.TransactionUserIdColumn, SequenceTransactionJoinAlias),
        SyntaxHelper.GetQualifiedColumnName (DatabaseSchema.IdentityIdColumn, SequenceIdentityJoinAlias));
      return query;
    }

    /// <summary>
    /// Matches the container id against the sequence id column under the item alias.
    /// </summary>
    private string CreateSequenceFolderQueryText()
    {
      string query = string.Format(
        CultureInfo.InvariantCulture, "INNER JOIN {0} {1} ON ({2} = {3})) ",
        SyntaxHelper.GetQualifiedTableName(DatabaseSchema.ContainerTable),
        SequenceFolderJoinAlias,
        SyntaxHelper.GetQualifiedColumnName(DatabaseSchema.ContainerIdColumn, SequenceFolderJoinAlias),
        SyntaxHelper.GetQualifiedColumnName(DatabaseSchema.SequenceIdColumn, SequenceItemJoinAlias));
      return query;
    }

    /// <summary>
    /// Counterpart of CreateSequenceLastUpdateQueryText for the creating transaction, with the same
    /// choice between id and number columns by schema version.
    /// </summary>
    private string CreateSequenceCreationQueryText ()
    {
      string query;
      DataColumn transactionColumn;
      DataColumn itemJoinColumn;

      if (PresentSchemaVersion >= SchemaVersions.VersionWithRefactoredTransactionColumns)
      {
        transactionColumn = DatabaseSchema.TransactionIdColumn;
        itemJoinColumn = DatabaseSchema.ItemCreateTransactionIdColumn; 
      }
      else
      {
        transactionColumn = DatabaseSchema.TransactionNumberColumn;
        itemJoinColumn = DatabaseSchema.ItemCreateTransactionNumberColumn;
      }

      query = string.Format (
        CultureInfo.InvariantCulture, "INNER JOIN {0} {1} ON ({2} = {3})) ",
        SyntaxHelper.GetQualifiedTableName (DatabaseSchema.TransactionTable),
        SequenceTransactionJoinAlias,
        SyntaxHelper.GetQualifiedColumnName (itemJoinColumn, SequenceItemJoinAlias),
        SyntaxHelper.GetQualifiedColumnName (transactionColumn, SequenceTransactionJoinAlias));
      return query;
    }

    /// <summary>
    /// Wraps the current-version transaction number in a parameter with the given name, using the
    /// command manager's type converters.
    /// </summary>
    private CommandParameter CreateCurrentVersionTransactionNumberParameter (string parameterName)
    {
      CommandTypeConverters converters = CommandManager.TypeConverters;
      return new CommandParameter (converters, parameterName, DataItem.CurrentVersionTransactionNumber);
    }

    #endregion

    #region ISupportCustomFieldQuery members

    /// <summary>
    /// Reads at most one type-definition row matching the collection, short name and, unless the
    /// type is Unknown, data type, among non-invalidated versions. Returns null when there is no
    /// row or the row gives no custom field.
    /// </summary>
    ICustomField ISupportCustomFieldQuery.GetCustomField(string collection, string shortName, ValueTypeId type)
    {
      if (collection == null)
        throw new ArgumentNullException("collection");
      if (shortName == null)
        throw new ArgumentNullException("shortName");

      ICustomField field = null;
      IFieldCollection results = new CustomFieldCollection();

      var builder = new StringBuilder();
      IList<DataColumn> columns = new List<DataColumn>();
      columns.Add(DatabaseSchema.TypeDefinitionItemTypeColumn);
      columns.Add(DatabaseSchema.TypeDefinitionMappingNameColumn);
      columns.Add(DatabaseSchema.TypeDefinitionDataTypeColumn);
      columns.Add(DatabaseSchema.TypeDefinitionLongNameColumn);
      columns.Add(DatabaseSchema.TypeDefinitionDefinitionDataColumn);

      // The five selected columns are the ones not already known from the arguments; the loop adds
      // the rest to the row.
      builder.AppendFormat(CultureInfo.InvariantCulture, "{0} FROM ", CreateResultColumnText(columns));
      string table = string.Format(CultureInfo.InvariantCulture, "{0} {1}", SyntaxHelper.GetQualifiedTableName(DatabaseSchema.VersionTable), SequenceVersionJoinAlias);
      builder.Append(table);
      builder.AppendFormat(CultureInfo.InvariantCulture, " INNER JOIN {0} ON {1} = {2} WHERE ", SyntaxHelper.GetQualifiedTableName(DatabaseSchema.TypeDefinitionTable),
                           SyntaxHelper.GetQualifiedColumnName(DatabaseSchema.VersionIdColumn, SequenceVersionJoinAlias),
                           SyntaxHelper.GetQualifiedColumnName(DatabaseSchema.TypeDefinitionTypeItemIdColumn));

      var parameters = new List<CommandParameter>();
      // Each expression is given parameters.Count as its index before its parameters are added, so
      // the indexes follow the order in which the conditions are appended.
      QueryExpression invalidationExpression = new ColumnOperatorValueExpression(CommandManager.ConnectionMetadata, SequenceVersionJoinAlias, DatabaseSchema.VersionInvalidateTransactionNumberColumn, DataItem.CurrentVersionTransactionNumber, ">", parameters.Count);
      parameters.AddRange(invalidationExpression.GetCommandParameters());
      builder.AppendFormat(CultureInfo.InvariantCulture, "{0} AND ", invalidationExpression.GetExpressionText());

      QueryExpression collectionExpression = new ColumnEqualsValueExpression(CommandManager.ConnectionMetadata, DatabaseSchema.TypeDefinitionTypeCollectionColumn, collection, parameters.Count);
      parameters.AddRange(collectionExpression.GetCommandParameters());
      builder.AppendFormat(CultureInfo.InvariantCulture, "{0} AND ", collectionExpression.GetExpressionText());

      // ValueTypeId.Unknown means any data type, so no type condition is added.
      if (type != ValueTypeId.Unknown)
      {
        QueryExpression typeExpression = new ColumnEqualsValueExpression(ConnectionMetadata, DatabaseSchema.TypeDefinitionDataTypeColumn, (int) type, parameters.Count);
        parameters.AddRange(typeExpression.GetCommandParameters());
        builder.AppendFormat(CultureInfo.InvariantCulture, "{0} AND ", typeExpression.GetExpressionText());
      }

      QueryExpression nameExpression = new ColumnEqualsValueExpression(ConnectionMetadata, DatabaseSchema.TypeDefinitionShortNameColumn, shortName, parameters.Count);
      parameters.AddRange(nameExpression.GetCommandParameters());
      builder.AppendFormat(CultureInfo.InvariantCulture, "{0}", nameExpression.GetExpressionText());

      // The statement is wrapped in the database's top-rows format with a count of 1, so at most
      // one row comes back.
      string query = string.Format(CultureInfo.InvariantCulture, DatabaseAttributes.TopRowsFormat, builder, 1);

      IList<IDictionary<DataColumn, object>> rows = CommandManager.Select(query, parameters, columns);
      foreach (IDictionary<DataColumn, object> row in rows)
      {
        // The short name and the custom-field flag are not selected, so they are added to the row
        // before FieldStorage builds the field from it.
        row.Add(DatabaseSchema.TypeDefinitionShortNameColumn, shortName);
        row.Add(DatabaseSchema.TypeDefinitionCustomFieldColumn, true);

        var storage = FieldStorage.FromResultSet(row);
        FieldDataMapper.TransferToObject(storage, results, collection);
        if (results.Count > 0)
        {
          field = results.First() as ICustomField;
        }
        // Only the first row is used. If the transfer produced nothing or its first entry is not
        // an ICustomField, the result stays null.
        break;
      }

      return field;
    }

    /// <summary>
    /// Looks up a field from an existing info object. It filters on the info's collection id, the
    /// invalidation test and the mapping name, and selects only item type and definition data.
    /// </summary>
    ICustomField ISupportCustomFieldQuery.GetCustomField(ICustomFieldInfo info)
    {
      ICustomField field = null;
      IFieldCollection results = new CustomFieldCollection();

      var builder = new StringBuilder();
      IList<DataColumn> columns = new List<DataColumn>();
      columns.Add(DatabaseSchema.TypeDefinitionItemTypeColumn);
      columns.Add(DatabaseSchema.TypeDefinitionDefinitionDataColumn);

      builder.AppendFormat(CultureInfo.InvariantCulture, "{0} FROM ", CreateResultColumnText(columns));
      string table = string.Format(CultureInfo.InvariantCulture, "{0} {1}", SyntaxHelper.GetQualifiedTableName(DatabaseSchema.VersionTable), SequenceVersionJoinAlias);
      builder.Append(table);
      builder.AppendFormat(CultureInfo.InvariantCulture, " INNER JOIN {0} ON {1} = {2} WHERE ", SyntaxHelper.GetQualifiedTableName(DatabaseSchema.TypeDefinitionTable),
                           SyntaxHelper.GetQualifiedColumnName(DatabaseSchema.VersionIdColumn, SequenceVersionJoinAlias),
                           SyntaxHelper.GetQualifiedColumnName(DatabaseSchema.TypeDefinitionTypeItemIdColumn));

      var parameters = new List<CommandParameter>();
      QueryExpression collectionExpression = new ColumnEqualsValueExpression(CommandManager.ConnectionMetadata, DatabaseSchema.TypeDefinitionTypeCollectionColumn, info.TypeCollectionId, parameters.Count);
      parameters.AddRange(collectionExpression.GetCommandParameters());
      builder.AppendFormat(CultureInfo.InvariantCulture, "{0} AND ", collectionExpression.GetExpressionText());

      QueryExpression invalidationExpression = new ColumnOperatorValueExpression(CommandManager.ConnectionMetadata, SequenceVersionJoinAlias, DatabaseSchema.VersionInvalidateTransactionNumberColumn, DataItem.CurrentVersionTransactionNumber, ">", parameters.Count);
      parameters.AddRange(invalidationExpression.GetCommandParameters());
      builder.AppendFormat(CultureInfo.InvariantCulture, "{0} AND ", invalidationExpression.GetExpressionText());
      QueryExpression nameExpression = new ColumnEqualsValueExpression(ConnectionMetadata, DatabaseSchema.TypeDefinitionMappingNameColumn, info.MappingName, parameters.Count);
      parameters.AddRange(nameExpression.GetCommandParameters());
      builder.AppendFormat(CultureInfo.InvariantCulture, "{0}", nameExpression.GetExpressionText());

      string query = string.Format(CultureInfo.InvariantCulture, DatabaseAttributes.TopRowsFormat, builder, 1);

      IList<IDictionary<DataColumn, object>> rows = CommandManager.Select(query, parameters, columns);
      foreach (IDictionary<DataColumn, object> row in rows)
      {
        // Every other column FieldStorage needs is taken from the info object, so the field is
        // rebuilt without selecting those columns.
        row.Add(DatabaseSchema.TypeDefinitionMappingNameColumn, info.MappingName);
        row.Add(DatabaseSchema.TypeDefinitionShortNameColumn, info.ShortName);
        row.Add(DatabaseSchema.TypeDefinitionLongNameColumn, info.LongName);
        row.Add(DatabaseSchema.TypeDefinitionDataTypeColumn, (int) info.TypeId);
        row.Add(DatabaseSchema.TypeDefinitionCustomFieldColumn, true);

        var storage = FieldStorage.FromResultSet(row);
        // As in the other overload, only the first row counts, and the result is null when the
        // transfer yields no ICustomField.
        FieldDataMapper.TransferToObject(storage, results, info.TypeCollectionId);
        if (results.Count > 0)
        {
          field = results.First() as ICustomField;
        }
        break;
      }

      return field;
    }

    #endregion
  }
}
