/*
 * Maps injection query items to the database and runs the queries they describe. The constructor
 * binds two columns, LoadData reads the XML definition on request, and SetLinks fills in the
 * preferred report and layout names. Execute parses the stored XML into a rule tree and hands it
 * to RunQuery. RunQuery first collects the custom fields and gives each one a pair of aliases. It
 * then writes the WHERE text through the BuildQuery overloads, which also gather parameters and
 * used columns, and uses tree searches to choose the joins, whose alias constants must match the
 * ones written into expressions. It runs one select, groups the returned version ids by parent,
 * and loads them as injections.
 */
using log4net;
using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.Linq;
using System.Text;

using Mivotor.Chromeleon.Common.InjectionQuery;
using Mivotor.Chromeleon.Data.Common;
using Mivotor.Chromeleon.Data.Server;
using Mivotor.Common.Utilities;

namespace Mivotor.Chromeleon.Data
{
    /// <summary>
    /// A data item mapper of the special data item <see cref="IInjectionQueryDataItem"/>.
    /// </summary>
    class InjectionQueryDataItemMapper : CacheItemMapper, IInjectionQueryRun
    {
        #region Overrides of CacheItemMapper

        /// <summary>
        /// Specifies the database schema to operate on.
        /// </summary>
        /// <param name="connectionAdapter">The database connection the mapper shall operate against.</param>
        public InjectionQueryDataItemMapper(DbConnectionAdapter connectionAdapter)
            : base(connectionAdapter, typeof(IInjectionQueryDataItem))
        {
            // XmlData is bound with StatementTypes.Update only, while PreferredChannel keeps the
            // binding's default statement types. The property name "XmlData" is also the category
            // string that LoadData matches.
            ColumnBindings.Add(new SimpleColumnBinding(DatabaseSchema.ItemQueryXmlDataColumn, "XmlData", StatementTypes.Update));
            ColumnBindings.Add(new SimpleColumnBinding(DatabaseSchema.ItemQueryPrefChannelColumn, "PreferredChannel"));
        }

        /// <summary>
        /// Loads all necessary data of a specific item data category from the database.
        /// </summary>
        /// <param name="item">The item that shall be filled with data.</param>
        /// <param name="category">The name of the category to load.</param>
        public override void LoadData(IDataItem item, string category)
        {
            // Both arguments are checked before the switch. A null category therefore throws,
            // while a non-null unknown category is accepted and does nothing.
            if (item == null)
            {
                throw new ArgumentNullException("item");
            }
            if (category == null)
            {
                throw new ArgumentNullException("category");
            }

            // Only the exact, case-sensitive category "XmlData" loads anything. Every other name
            // falls through the switch without error and leaves the item unchanged.
            switch (category)
            {
                case "XmlData":
                    LoadProperty(item, DatabaseSchema.ItemQueryXmlDataColumn, "XmlData");
                    break;
            }
        }

        /// <summary>
        /// Checks if the mapper can act as a link source.
        /// </summary>
        protected override bool IsLinkSource
        {
            get { return true; }
        }

        /// <summary>
        /// Reads the link information the data item data is linked to and stores the information in the data item data.
        /// </summary>
        /// <remarks>Called by <see cref="ItemMapper.CreateItemDataFromDataSource"/> when loading data from a data source.</remarks>
        /// <param name="data">The data item data the link data is set to.</param>
        /// <param name="links">The links, grouped by link usage and ordered by link index (ascending).</param>
        /// <param name="dataSource">The data source to read from, or <c>null</c> to read from the database.</param>
        protected override void SetLinks(ItemData data, IDictionary<LinkUsage, IList<ItemLinkTransferData>> links, IDataSource dataSource)
        {
            // The base class processes the links first. The lookups below only add the two
            // preferred names specific to query items.
            base.SetLinks(data, links, dataSource);

            // Uses an as-cast, so the assignments below expect data to be an
            // InjectionQueryDataItemData whenever a matching link is found.
            var queryData = data as InjectionQueryDataItemData;

            //Get the report definition link
            var reportDefinitionLink = ItemLinkHelper.TryGetCheckedLink(links, LinkUsage.QueryPreferredReportDefinition, LinkType.RelativeUrl);
            // A relative-URL link wins. The absolute-URL link is looked up only when no relative
            // one exists, and with neither link the preferred report name keeps its previous
            // value.
            if (reportDefinitionLink == null)
            {
                reportDefinitionLink = ItemLinkHelper.TryGetCheckedLink(links, LinkUsage.QueryPreferredReportDefinition, LinkType.AbsoluteUrl);
            }
            if (reportDefinitionLink != null)
            {
                queryData.PreferredReportDefinitionName = reportDefinitionLink.TargetUrl;
            }

            //Get the data presentation link
            var dataPresentationLink = ItemLinkHelper.TryGetCheckedLink(links, LinkUsage.QueryPreferredDataPresentationLayout, LinkType.RelativeUrl);
            // Same relative-before-absolute order as the report definition, written as nested
            // branches. With no link of either type, the layout name is left as it was.
            if (dataPresentationLink != null)
            {
                queryData.PreferredDataPresentationLayoutName = dataPresentationLink.TargetUrl;
            }
            else
            {
                dataPresentationLink = ItemLinkHelper.TryGetCheckedLink(links,
                    LinkUsage.QueryPreferredDataPresentationLayout, LinkType.AbsoluteUrl);
                if (dataPresentationLink != null)
                {
                    queryData.PreferredDataPresentationLayoutName = dataPresentationLink.TargetUrl;
                }
            }
        }

        protected override Type ExtensibleDataUnknownType { get { return typeof(CustomFormulasExtensibleItemData); } }
        #endregion

        /// <summary>
        /// The static logger instance.
        /// </summary>
        private static readonly ILog s_InjectionQueryLogger = LogManager.GetLogger(typeof(InjectionQueryDataItemMapper));


        /// <summary>
        /// The data columns that make up the result set.
        /// </summary>
        private static readonly List<DataColumn> s_ResultColumns = new List<DataColumn>
        {
            DatabaseSchema.VersionItemIdColumn,
            DatabaseSchema.VersionParentIdColumn
        };

        #region Private Query String Helper Methods

        /// <summary>
        /// Gets the list of data columns which are being used to build the query String.
        /// </summary>
        private IList<DataColumn> ResultColumns
        {
            // Returns the shared static list: version item id first, parent id second. RunQuery
            // passes the same list to CreateResultColumnText for the SELECT text and to
            // CommandManager.Select for reading rows, so both see the columns in the same order.
            get { return s_ResultColumns; }
        }

        /// <summary>
        /// Creates the sql code which includes the signing identity for a given state.
        /// </summary>
        /// <param name="states"></param>
        /// <returns></returns>
        private string CreateSequenceSignIdentityQueryText(SignatureStates states)
        {
            // Picks the transaction alias that CreateSequenceSignTransactionQueryText uses for the
            // same state, plus this state's identity alias. The join condition reads the user id
            // from that transaction alias, so the transaction join for the state must already be
            // in the FROM text. RunQuery appends the two in that order.
            string joinAlias;
            string idJoinAlias;
            switch (states)
            {
                case SignatureStates.Submitted:
                    joinAlias = SequenceSignSubmitTransactionJoinAlias;
                    idJoinAlias = SequenceSignSubmitIdentityJoinAlias;
                    break;
                case SignatureStates.Reviewed:
                    joinAlias = SequenceSignReviewTransactionJoinAlias;
                    idJoinAlias = SequenceSignReviewIdentityJoinAlias;
                    break;
                case SignatureStates.Approved:
                    joinAlias = SequenceSignApproveTransactionJoinAlias;
                    idJoinAlias = SequenceSignApproveIdentityJoinAlias;
                    break;
                case SignatureStates.Obsolete:
                    // Obsolete yields an empty string, so no join text is added. Any other value
                    // outside the three signing states throws.
                    return string.Empty;
                default:
                    throw new ArgumentOutOfRangeException("states");
            }

            // The text ends in two closing parentheses: one ends the ON condition, and the other
            // matches the '(' that RunQuery inserts before the FROM content for every appended
            // join.
            string queryString = string.Format(CultureInfo.InvariantCulture,
                "LEFT OUTER JOIN {0} {1} ON ({2} = {3})) ",
                SyntaxHelper.GetQualifiedTableName(DatabaseSchema.IdentityTable),
                idJoinAlias,
                SyntaxHelper.GetQualifiedColumnName(DatabaseSchema.TransactionUserIdColumn, joinAlias),
                SyntaxHelper.GetQualifiedColumnName(DatabaseSchema.IdentityIdColumn, idJoinAlias));

            return queryString;
        }

        /// <summary>
        /// Creates the sql code which includes the signing transaction for a given state.
        /// </summary>
        /// <param name="states"></param>
        /// <returns></returns>
        private string CreateSequenceSignTransactionQueryText(SignatureStates states)
        {
            // The alias chosen here is the one BuildQuery assigns to seqsubmitdate, seqreviewdate
            // or seqapprovedate. A date rule therefore compares against the transaction row joined
            // by this text.
            string joinAlias;
            switch (states)
            {
                case SignatureStates.Submitted:
                    joinAlias = SequenceSignSubmitTransactionJoinAlias;
                    break;
                case SignatureStates.Reviewed:
                    joinAlias = SequenceSignReviewTransactionJoinAlias;
                    break;
                case SignatureStates.Approved:
                    joinAlias = SequenceSignApproveTransactionJoinAlias;
                    break;
                case SignatureStates.Obsolete:
                    return string.Empty;
                default:
                    throw new ArgumentOutOfRangeException("states");
            }

            DataColumn transactionMatchingColumn;
            DataColumn signatureTransactionColumn;
            // Schemas at or above VersionWithRefactoredTransactionColumns link signature and
            // transaction by id, and older schemas link them by transaction number. The signature
            // column and the matching transaction column switch together, so the join always
            // compares two ids or two numbers.
            if (PresentSchemaVersion >= SchemaVersions.VersionWithRefactoredTransactionColumns)
            {
                transactionMatchingColumn = DatabaseSchema.TransactionIdColumn;
                switch (states)
                {
                    case SignatureStates.Submitted:
                        signatureTransactionColumn = DatabaseSchema.ElectronicSignatureSubmitTransactionIdColumn;
                        break;
                    case SignatureStates.Reviewed:
                        signatureTransactionColumn = DatabaseSchema.ElectronicSignatureReviewTransactionIdColumn;
                        break;
                    case SignatureStates.Approved:
                        signatureTransactionColumn = DatabaseSchema.ElectronicSignatureApproveTransactionIdColumn;
                        break;
                    default:
                      throw new ArgumentOutOfRangeException("states");
                }
            }
            else
            {
                transactionMatchingColumn = DatabaseSchema.TransactionNumberColumn;
                switch (states)
                {
                    case SignatureStates.Submitted:
                        signatureTransactionColumn = DatabaseSchema.ElectronicSignatureSubmitTransactionNumberColumn;
                        break;
                    case SignatureStates.Reviewed:
                        signatureTransactionColumn = DatabaseSchema.ElectronicSignatureReviewTransactionNumberColumn;
                        break;
                    case SignatureStates.Approved:
                        signatureTransactionColumn = DatabaseSchema.ElectronicSignatureApproveTransactionNumberColumn;
                        break;
                    default:
                        throw new ArgumentOutOfRangeException("states");
                }
            }

            // Joins the transaction table under the state's alias to the signature row, which must
            // already be joined as ELECTRONIC_SIGNATURE. As a left outer join it keeps sequences
            // not signed in this state, and their transaction columns come back NULL.
            string queryString = string.Format(CultureInfo.InvariantCulture,
                "LEFT OUTER JOIN {0} {1} ON ({2} = {3})) ",
                SyntaxHelper.GetQualifiedTableName(DatabaseSchema.TransactionTable),
                joinAlias,
                SyntaxHelper.GetQualifiedColumnName(signatureTransactionColumn, ElectronicSignatureJoinAlias),
                SyntaxHelper.GetQualifiedColumnName(transactionMatchingColumn, joinAlias));

            return queryString;
        }

        /// <summary>
        /// Creates the sql code to join the electronic signature table.
        /// </summary>
        private string CreateElectronicSignatureQueryText()
        {
            // Left outer join from the sequence version to its electronic signature row on the
            // item version id. It reads SEQUENCE_VERSION, which RunQuery joins whenever a
            // signature identifier is present, and keeps sequences that have no signature.
            string queryString = string.Format(CultureInfo.InvariantCulture, 
                "LEFT OUTER JOIN {0} {1} ON ({2} = {3})) ",
                SyntaxHelper.GetQualifiedTableName(DatabaseSchema.ElectronicSignatureTable),
                ElectronicSignatureJoinAlias,
                SyntaxHelper.GetQualifiedColumnName(DatabaseSchema.VersionIdColumn, SequenceVersionJoinAlias),
                SyntaxHelper.GetQualifiedColumnName(DatabaseSchema.ElectronicSignatureItemVersionIdColumn, ElectronicSignatureJoinAlias));

            return queryString;
        }

        /// <summary>
        /// Creates the sql code to join the injection lock transaction.
        /// </summary>
        private string CreateInjectionLockTransactionQueryText()
        {
            // The lock column is qualified without an alias, so it refers to the sample table,
            // which RunQuery joins without an alias. That join is added whenever injlockuser or
            // injlockdate appears, because ContainsInjectionTableQueryId lists both ids.
            string queryString = string.Format(CultureInfo.InvariantCulture,
                "LEFT OUTER JOIN {0} {1} ON ({2} = {3})) ",
                SyntaxHelper.GetQualifiedTableName(DatabaseSchema.TransactionTable),
                InjectionLockTransactionJoinAlias,
                SyntaxHelper.GetQualifiedColumnName(DatabaseSchema.SampleSingleInjectionLockTransactionColumn),
                SyntaxHelper.GetQualifiedColumnName(DatabaseSchema.TransactionIdColumn, InjectionLockTransactionJoinAlias));

            return queryString;
        }

        /// <summary>
        /// Creates the sql code to join the injection lock user.
        /// </summary>
        private string CreateInjectionLockUserQueryText()
        {
            // Resolves the identity behind the lock transaction. It reads
            // INJECTION_LOCK_TRANSACTION, so RunQuery appends it right after the lock transaction
            // join.
            string queryString = string.Format(CultureInfo.InvariantCulture,
                "LEFT OUTER JOIN {0} {1} ON ({2} = {3})) ",
                SyntaxHelper.GetQualifiedTableName(DatabaseSchema.IdentityTable),
                InjectionLockIdentityJoinAlias,
                SyntaxHelper.GetQualifiedColumnName(DatabaseSchema.TransactionUserIdColumn, InjectionLockTransactionJoinAlias),
                SyntaxHelper.GetQualifiedColumnName(DatabaseSchema.IdentityIdColumn, InjectionLockIdentityJoinAlias));

            return queryString;
        }

        /// <summary>
        /// Creates the sql code to join the preferred report link table.
        /// </summary>
        private string CreateSequencePreferredReportQueryText()
        {
            // This is a left outer join, so sequences without a link row are kept, and a rule on
            // the link column then sees NULL. The link usage is filtered to the sequence's preferred report through an
            // integer written into the SQL text.
            string queryString = string.Format(CultureInfo.InvariantCulture,
                "LEFT OUTER JOIN {0} {1} ON ({2} = {3} AND {4} = {5})) ",
                SyntaxHelper.GetQualifiedTableName(DatabaseSchema.LinkTable),
                SequencePreferredReportDefinitionJoinAlias,
                SyntaxHelper.GetQualifiedColumnName(DatabaseSchema.LinkSourceIdColumn, SequencePreferredReportDefinitionJoinAlias),
                SyntaxHelper.GetQualifiedColumnName(DatabaseSchema.VersionIdColumn, SequenceVersionJoinAlias),
                SyntaxHelper.GetQualifiedColumnName(DatabaseSchema.LinkLinkUsageColumn, SequencePreferredReportDefinitionJoinAlias),
                (int)LinkUsage.SequencePreferredReportDefinition);

            return queryString;
        }

        /// <summary>
        /// Creates the sql code to join the default view settings table.
        /// </summary>
        private string CreateSequenceDefaultViewSettingsQueryText()
        {
            // Same shape as the preferred report join, under its own alias and filtered to
            // LinkUsage.SequencePreferredDataPresentationLayout. BuildQuery maps seqdefviewsett to
            // this alias, and sequences without such a link are kept with NULL link columns.
            string queryString = string.Format(CultureInfo.InvariantCulture,
                "LEFT OUTER JOIN {0} {1} ON ({2} = {3} AND {4} = {5})) ",
                SyntaxHelper.GetQualifiedTableName(DatabaseSchema.LinkTable),
                SequenceDefaultViewSettingsJoinAlias,
                SyntaxHelper.GetQualifiedColumnName(DatabaseSchema.LinkSourceIdColumn, SequenceDefaultViewSettingsJoinAlias),
                SyntaxHelper.GetQualifiedColumnName(DatabaseSchema.VersionIdColumn, SequenceVersionJoinAlias),
                SyntaxHelper.GetQualifiedColumnName(DatabaseSchema.LinkLinkUsageColumn, SequenceDefaultViewSettingsJoinAlias),
                (int)LinkUsage.SequencePreferredDataPresentationLayout);

            return queryString;
        }

        /// <summary>
        /// Creates the sql code to join the item order table.
        /// </summary>
        /// <returns></returns>
        private string CreateInjectionNumberQueryText()
        {
            // Unlike the link joins, this is an inner join, so injections without an item order
            // row drop out of the result. RunQuery also filters this alias on its invalidate
            // transaction number whenever the join is present.
            string queryString = string.Format(CultureInfo.InvariantCulture,
                "INNER JOIN {0} {1} ON ({2} = {3})) ",
                SyntaxHelper.GetQualifiedTableName(DatabaseSchema.ItemOrderTable),
                InjectionOrderJoinAlias,
                SyntaxHelper.GetQualifiedColumnName(DatabaseSchema.ItemOrderChildIdColumn, InjectionOrderJoinAlias),
                SyntaxHelper.GetQualifiedColumnName(DatabaseSchema.VersionItemIdColumn, InjectionVersionJoinAlias));

            return queryString;
        }

        /// <summary>
        /// Create sql code which joins the last update transaction number of the sequence item.
        /// </summary>
        private string CreateSequenceLastUpdateQueryText()
        {
            // Chooses id or number columns by schema version, as the signature joins do, and
            // matches the sequence item's last update transaction. As an inner join it drops rows
            // without that transaction. It reads SEQUENCE_ITEM, which ContainsSequenceItemQueryId
            // requests for seqlastupdate and seqlastupdateoperator.
            DataColumn idColumn;
            DataColumn transactionColumn;
            if (PresentSchemaVersion >= SchemaVersions.VersionWithRefactoredTransactionColumns)
            {
                idColumn = DatabaseSchema.TransactionIdColumn;
                transactionColumn = DatabaseSchema.ItemLastUpdateTransactionIdColumn;
            }
            else
            {
                idColumn = DatabaseSchema.TransactionNumberColumn;
                transactionColumn = DatabaseSchema.ItemLastUpdateTransactionNumberColumn;
            }

            string queryString = string.Format(CultureInfo.InvariantCulture,
                 "INNER JOIN {0} {1} ON ({2} = {3})) ",
                 SyntaxHelper.GetQualifiedTableName(DatabaseSchema.TransactionTable),
                 SequenceLastUpdateJoinAlias,
                 SyntaxHelper.GetQualifiedColumnName(transactionColumn, SequenceItemJoinAlias),
                 SyntaxHelper.GetQualifiedColumnName(idColumn, SequenceLastUpdateJoinAlias)
                );

            return queryString;
        }

        /// <summary>
        /// Create sql code which joins the creation transaction number of the sequence item.
        /// </summary>
        private string CreateSequenceCreationDateQueryText()
        {
            // Mirrors the last update join for the creation transaction, under SEQUENCE_CREATION.
            // It also reads SEQUENCE_ITEM, which is joined for seqcreatedate and
            // seqcreateoperator.
            DataColumn idColumn;
            DataColumn transactionColumn;
            if (PresentSchemaVersion >= SchemaVersions.VersionWithRefactoredTransactionColumns)
            {
                idColumn = DatabaseSchema.TransactionIdColumn;
                transactionColumn = DatabaseSchema.ItemCreateTransactionIdColumn;
            }
            else
            {
                idColumn = DatabaseSchema.TransactionNumberColumn;
                transactionColumn = DatabaseSchema.ItemCreateTransactionNumberColumn;
            }

            string queryString = string.Format(CultureInfo.InvariantCulture, 
                "INNER JOIN {0} {1} ON ({2} = {3})) ",
                SyntaxHelper.GetQualifiedTableName(DatabaseSchema.TransactionTable),
                SequenceCreationJoinAlias,
                SyntaxHelper.GetQualifiedColumnName(transactionColumn, SequenceItemJoinAlias),
                SyntaxHelper.GetQualifiedColumnName(idColumn, SequenceCreationJoinAlias)
                );

            return queryString;
        }

        /// <summary>
        /// Create sql code which joins the identity of the creation transaction of the sequence item.
        /// </summary>
        private string CreateSequenceCreationDateOperatorQueryText()
        {
            // Joins the identity through the user id of SEQUENCE_CREATION, so it must follow the
            // creation join. RunQuery only appends it inside the creation branch.
            string queryString = string.Format(CultureInfo.InvariantCulture,
                "INNER JOIN {0} {1} ON ({2} = {3})) ",
                SyntaxHelper.GetQualifiedTableName(DatabaseSchema.IdentityTable),
                SequenceCreationOperatorJoinAlias,
                SyntaxHelper.GetQualifiedColumnName(DatabaseSchema.TransactionUserIdColumn, SequenceCreationJoinAlias),
                SyntaxHelper.GetQualifiedColumnName(DatabaseSchema.IdentityIdColumn, SequenceCreationOperatorJoinAlias)
                );

            return queryString;
        }

        /// <summary>
        /// Create sql code which joins the identity of the last update transaction of the sequence item.
        /// </summary>
        private string CreateSequenceLastUpdateOperatorQueryText()
        {
            // Joins the identity through the user id of SEQUENCE_LAST_UPDATE. RunQuery only
            // appends it right after the last update join, inside the same branch.
            string queryString = string.Format(CultureInfo.InvariantCulture,
                "INNER JOIN {0} {1} ON ({2} = {3})) ",
                SyntaxHelper.GetQualifiedTableName(DatabaseSchema.IdentityTable),
                SequenceLastUpdateOperatorJoinAlias,
                SyntaxHelper.GetQualifiedColumnName(DatabaseSchema.TransactionUserIdColumn, SequenceLastUpdateJoinAlias),
                SyntaxHelper.GetQualifiedColumnName(DatabaseSchema.IdentityIdColumn, SequenceLastUpdateOperatorJoinAlias)
                );

            return queryString;
        }

        /// <summary>
        /// Create sql code which joins the container table.
        /// </summary>
        private string CreateSequenceFolderQueryText()
        {
            // Inner join of the container whose id equals the injection version's parent id.
            // BuildQuery gives both seqfolder and seqlocked this alias, which is why RunQuery adds
            // this one join for either identifier.
            string queryString = string.Format(CultureInfo.InvariantCulture, 
                "INNER JOIN {0} {1} ON ({2} = {3})) ",
                SyntaxHelper.GetQualifiedTableName(DatabaseSchema.ContainerTable),
                SequenceFolderJoinAlias,
                SyntaxHelper.GetQualifiedColumnName(DatabaseSchema.ContainerIdColumn, SequenceFolderJoinAlias),
                SyntaxHelper.GetQualifiedColumnName(DatabaseSchema.VersionParentIdColumn, InjectionVersionJoinAlias)
                );

            return queryString;
        }

        /// <summary>
        /// Create sql code which joins the custom field tables.
        /// </summary>
        /// <returns>the sql query text</returns>
        private string CreateCustomFieldValueQueryText(CustomFieldData data, RuleType type)
        {
          // Injection fields match the value row to the injection version id, and sequence fields
          // match it to the sequence version id. The second ON term always uses SEQUENCE_VERSION,
          // which is why RunQuery forces that join whenever any custom field exists.
          string versionJoinAlias = type == RuleType.Injection ? InjectionVersionJoinAlias : SequenceVersionJoinAlias;
          // The type collection id is placed into the SQL as a quoted literal, so each single
          // quote is doubled. For example, a'b becomes a''b inside the surrounding quotes.
          string typeCollectionId = string.Format(CultureInfo.InvariantCulture, "{0}", data.Info.TypeCollectionId).Replace("'", "''");
          StringBuilder builder = new StringBuilder();
          // Inner-joins the value table to its type definition on the same type collection literal
          // ({12}, used twice) and the same mapping name. That pair is then left-joined on the
          // value's item id and the definition's type item id. The left outer join keeps items
          // that have no value for the field, and the last ')' matches RunQuery's inserted '('.
          builder.AppendFormat(CultureInfo.InvariantCulture, 
            "LEFT OUTER JOIN ({0} {2} INNER JOIN {1} {3} ON {4} = '{12}' AND {5} = '{12}' AND {6} = {7}) ON {8} = {10} AND {9} = {11}) ",
            SyntaxHelper.GetQualifiedTableName(DatabaseSchema.CustomValueTable),
            SyntaxHelper.GetQualifiedTableName(DatabaseSchema.TypeDefinitionTable),
            data.ValueTableAlias,
            data.FieldTableAlias,
            SyntaxHelper.GetQualifiedColumnName(DatabaseSchema.CustomValueTypeCollectionColumn, data.ValueTableAlias),
            SyntaxHelper.GetQualifiedColumnName(DatabaseSchema.TypeDefinitionTypeCollectionColumn, data.FieldTableAlias),
            SyntaxHelper.GetQualifiedColumnName(DatabaseSchema.CustomValueMappingNameColumn, data.ValueTableAlias),
            SyntaxHelper.GetQualifiedColumnName(DatabaseSchema.TypeDefinitionMappingNameColumn, data.FieldTableAlias),
            SyntaxHelper.GetQualifiedColumnName(DatabaseSchema.VersionIdColumn, versionJoinAlias),
            SyntaxHelper.GetQualifiedColumnName(DatabaseSchema.VersionIdColumn, SequenceVersionJoinAlias),
            SyntaxHelper.GetQualifiedColumnName(DatabaseSchema.CustomValueValueItemIdColumn, data.ValueTableAlias),
            SyntaxHelper.GetQualifiedColumnName(DatabaseSchema.TypeDefinitionTypeItemIdColumn, data.FieldTableAlias),
            typeCollectionId);

          return builder.ToString();
        }

        /// <summary>
        /// Create sql code which joins the linked processing method.
        /// </summary>
        /// <returns>the sql query text</returns>
        private string CreateProcessingMethodLinkQueryText()
        {
            StringBuilder builder = new StringBuilder();

            // Left outer join of the link table under PMLINK, limited to links from the injection
            // version with usage SampleProcessingMethod. Injections without such a link keep their
            // rows with NULL link columns.
            builder.AppendFormat(CultureInfo.InvariantCulture, "LEFT OUTER JOIN {0} {1} ON ({2} = {3} AND {4} = {5})) ",
                SyntaxHelper.GetQualifiedTableName(DatabaseSchema.LinkTable),
                LinkedItemProcessingMethodAlias,
                SyntaxHelper.GetQualifiedColumnName(DatabaseSchema.LinkSourceIdColumn, LinkedItemProcessingMethodAlias),
                SyntaxHelper.GetQualifiedColumnName(DatabaseSchema.VersionIdColumn, InjectionVersionJoinAlias),
                SyntaxHelper.GetQualifiedColumnName(DatabaseSchema.LinkLinkUsageColumn, LinkedItemProcessingMethodAlias),
                (int)LinkUsage.SampleProcessingMethod);

            return builder.ToString();
        }

        /// <summary>
        /// Create sql code which joins the linked instrument method.
        /// </summary>
        /// <returns>the sql query text</returns>
        private string CreateInstrumentMethodLinkQueryText()
        {
            StringBuilder builder = new StringBuilder();

            // Same as the processing method join, under IMLINK and with usage
            // SampleInstrumentMethod. BuildQuery maps injinstmet to this alias.
            builder.AppendFormat(CultureInfo.InvariantCulture, "LEFT OUTER JOIN {0} {1} ON ({2} = {3} AND {4} = {5})) ",
                SyntaxHelper.GetQualifiedTableName(DatabaseSchema.LinkTable),
                LinkedItemInstrumentMethodAlias,
                SyntaxHelper.GetQualifiedColumnName(DatabaseSchema.LinkSourceIdColumn, LinkedItemInstrumentMethodAlias),
                SyntaxHelper.GetQualifiedColumnName(DatabaseSchema.VersionIdColumn, InjectionVersionJoinAlias),
                SyntaxHelper.GetQualifiedColumnName(DatabaseSchema.LinkLinkUsageColumn, LinkedItemInstrumentMethodAlias),
                (int)LinkUsage.SampleInstrumentMethod);

            return builder.ToString();
        }

        /// <summary>
        /// Determines whether there are sequence version related rules in the query.
        /// </summary>
        private static bool ContainsSequenceVersionQueryId(InjectionQueryRuleCollection ruleCollection)
        {
            // Each of these identifiers reads a join built on SEQUENCE_VERSION (the two link joins
            // or the signature joins), so finding any one of them forces that join in RunQuery.
            var queryIds = new[] 
            { 
                "seqprefreport", 
                "seqdefviewsett", 
                "seqsignstatus",
                "seqsubmituser",
                "seqsubmitdate",
                "seqreviewuser",
                "seqreviewdate",
                "seqapproveuser",
                "seqapprovedate"
            };

            bool isInQuery = ContainsQueryId(queryIds, ruleCollection);

            return isInQuery;
        }

        /// <summary>
        /// Determines whether there are sequence item related rules in the query.
        /// </summary>
        private static bool ContainsSequenceItemQueryId(InjectionQueryRuleCollection ruleCollection)
        {
            // These identifiers read the creation and last update transaction joins and their
            // operators, all of which are built on the SEQUENCE_ITEM join.
            var queryIds = new[] 
            { 
                "seqcreatedate",
                "seqcreateoperator",
                "seqlastupdate",
                "seqlastupdateoperator",
            };
            
            bool isInQuery = ContainsQueryId(queryIds, ruleCollection);

            return isInQuery;
        }

        /// <summary>
        /// Determines whether there are sequence table related rules in the query.
        /// </summary>
        private static bool ContainsSequenceTableQueryId(InjectionQueryRuleCollection ruleCollection)
        {
            // With an empty list this always returns false. needSequenceTable in RunQuery becomes
            // true only through the columns BuildQuery records.
            var queryIds = new string[] { };

            bool isInQuery = ContainsQueryId(queryIds, ruleCollection);

            return isInQuery;
        }

        /// <summary>
        /// Determines whether there are injection item related rules in the query.
        /// </summary>
        private static bool ContainsInjectionItemQueryId(InjectionQueryRuleCollection ruleCollection)
        {
            // With an empty list this always returns false. needInjectionBaseTable becomes true
            // only when a recorded injection rule column belongs to the item table.
            var queryIds = new string[] { };

            bool isInQuery = ContainsQueryId(queryIds, ruleCollection);

            return isInQuery;
        }

        /// <summary>
        /// Determines whether there are injection table related rules in the query.
        /// </summary>
        private static bool ContainsInjectionTableQueryId(InjectionQueryRuleCollection ruleCollection)
        {
            // The lock identifiers need the sample table, because the lock transaction join reads
            // the sample's lock column without an alias.
            var queryIds = new[] 
            { 
                "injlockuser",
                "injlockdate"
            };

            bool isInQuery = ContainsQueryId(queryIds, ruleCollection);

            return isInQuery;
        }

        /// <summary>
        /// Determines whether there are related rules in the query.
        /// </summary>
        private static bool ContainsElectronicSignatureStuff(InjectionQueryRuleCollection ruleCollection)
        {
            // The seven signature identifiers. Any one of them makes RunQuery add the signature
            // table plus a transaction join and an identity join for each of the three states.
            var queryIds = new[] 
            { 
                "seqsignstatus",
                "seqsubmituser",
                "seqsubmitdate",
                "seqreviewuser",
                "seqreviewdate",
                "seqapproveuser",
                "seqapprovedate"
            };

            bool isInQuery = ContainsQueryId(queryIds, ruleCollection);

            return isInQuery;
        }

        /// <summary>
        /// Determines whether an injection query rule collection contains a specific query id.
        /// </summary>
        /// <param name="queryId">the query id</param>
        /// <param name="ruleCollection">the rule collection</param>
        /// <returns>true if contained, otherwise false</returns>
        private static bool ContainsQueryId(string queryId, InjectionQueryRuleCollection ruleCollection)
        {
            // Wraps the single id in a one-element array and delegates to the array overload.
            bool result = ContainsQueryId(new[] { queryId }, ruleCollection);

            return result;
        }

        /// <summary>
        /// Determines whether an injection query rule collection contains a specific query id.
        /// </summary>
        /// <param name="queryIds">the query ids</param>
        /// <param name="ruleCollection">the rule collection</param>
        /// <returns>true if contained, otherwise false</returns>
        private static bool ContainsQueryId(string[] queryIds, InjectionQueryRuleCollection ruleCollection)
        {
            // Depth-first search of the rule tree. A rule matches when its Variable equals any id,
            // compared case-insensitively in the current culture; otherwise its children are
            // searched. The loop stops at the first match anywhere in the tree. An empty id list
            // or an empty collection returns false.
            bool isInQuery = false;

            foreach (IQueryRule rule in ruleCollection)
            {
                var injQueryRule = rule as IInjectionQueryRule;

                if (queryIds.Any(id => id.Equals(rule.Variable, StringComparison.CurrentCultureIgnoreCase)))
                {
                    isInQuery = true;
                }
                else if (injQueryRule.Children.Count > 0)
                {
                    // A child search that finds nothing leaves isInQuery false, so the loop
                    // continues with the next sibling.
                    isInQuery = ContainsQueryId(queryIds, injQueryRule.Children);
                }

                if (isInQuery)
                {
                    break;
                }
            }

            return isInQuery;
        }

        /// <summary>
        /// Fills the customFieldDict with the appropriate custom field infos.
        /// </summary>
        /// <param name="ruleCollection">the rule collection to be searched</param>
        /// <param name="type">the rule type defining the custom field type</param>
        /// <param name="customFieldDict">the dictionary to be filled</param>
        private static void RetrieveCustomFieldInformation(InjectionQueryRuleCollection ruleCollection, RuleType type,
          IDictionary<string, CustomFieldData> customFieldDict)
        {
          // Collects the custom fields of one rule type across the whole tree, keyed by mapping
          // name. A mapping name seen again is skipped, so several rules on the same field share
          // one pair of aliases and one join.
          foreach (IQueryRule rule in ruleCollection)
          {
            IInjectionQueryRule injQueryRule = rule as IInjectionQueryRule;
            if (injQueryRule.CustomVariable != null && rule.RuleType == type && !customFieldDict.ContainsKey(injQueryRule.CustomVariable.MappingName))
            {
              CustomFieldData fieldData = new CustomFieldData();
              // Indexes are 1-based and count only this dictionary's entries. For example, the
              // second distinct sequence field gets index 2 and the aliases SEQUENCE_CUSTOMVALUE_2
              // and SEQUENCE_CUSTOMFIELD_2. Injection fields live in a separate dictionary, so
              // their aliases differ only by prefix.
              int index = (customFieldDict.Count + 1);
              fieldData.ValueTableAlias = string.Format("{0}_{1}_{2}", type.ToString().ToUpper(), CustomValueJoinAlias, index);
              fieldData.FieldTableAlias = string.Format("{0}_{1}_{2}", type.ToString().ToUpper(), CustomFieldJoinAlias, index);
              fieldData.Info = injQueryRule.CustomVariable;
              customFieldDict.Add(injQueryRule.CustomVariable.MappingName, fieldData);
            }
            
            // Children are searched whether or not the parent matched, because a field of this
            // type can sit below a rule of the other type or a rule without a custom field.
            if (injQueryRule.Children.Count > 0)
            {
              RetrieveCustomFieldInformation(injQueryRule.Children, type, customFieldDict);
            }
          }
        }

        /// <summary>
        /// Builds and runs an injection query for the given data model.
        /// </summary>
        /// <param name="model">the data model to be converted to an SQL query</param>
        /// <returns>the list of results</returns>
        private IEnumerable<IDataItem> RunQuery(IInjectionQueryDataModel model)
        {
            var injectionCustFieldInfo = new Dictionary<string, CustomFieldData>();
            var sequenceCustFieldInfo = new Dictionary<string, CustomFieldData>();
            var result = new List<IDataItem>();
            var queryBuilder = new StringBuilder();

            // A model without rules returns the empty list before any SQL is built or any database
            // call is made.
            if (model.QueryRules.Count == 0)
            {
                return result;
            }

            var queryExpressions = new List<QueryExpression>();
            // The aliases must exist before the WHERE text is written, because
            // BuildCustomFieldQuery looks them up in these two dictionaries by mapping name.
            RetrieveCustomFieldInformation(model.QueryRules, RuleType.Sequence, sequenceCustFieldInfo);
            RetrieveCustomFieldInformation(model.QueryRules, RuleType.Injection, injectionCustFieldInfo);

            // customFieldsFound later forces the SEQUENCE_VERSION join and enables one join per
            // collected field.
            bool customFieldsFound = sequenceCustFieldInfo.Count + injectionCustFieldInfo.Count > 0;
            if (!customFieldsFound)
            {
                s_InjectionQueryLogger.Debug("Query contains no custom fields");
            }

            //Determine whether or not the query contains certain Ids
            bool sequenceCreationDateInQuery = ContainsQueryId("seqcreatedate", model.QueryRules);
            // Each flag is a separate full search of the rule tree. Together they decide which
            // optional, parenthesized joins are appended after the base joins.
            bool sequenceCreationDateOperatorInQuery = ContainsQueryId("seqcreateoperator", model.QueryRules);
            bool sequenceLastUpdateInQuery = ContainsQueryId("seqlastupdate", model.QueryRules);
            bool sequenceLastUpdateOperatorInQuery = ContainsQueryId("seqlastupdateoperator", model.QueryRules);
            bool instrumentMethodLinkInQuery = ContainsQueryId("injinstmet", model.QueryRules);
            bool processingMethodLinkInQuery = ContainsQueryId("injprocmet", model.QueryRules);
            bool preferredReportLinkInQuery = ContainsQueryId("seqprefreport", model.QueryRules);
            bool defaultViewSettingsLinkInQuery = ContainsQueryId("seqdefviewsett", model.QueryRules);
            bool sequenceFolderInQuery = ContainsQueryId("seqfolder", model.QueryRules);
            bool injectionNumberInQuery = ContainsQueryId("injnumber", model.QueryRules);
            bool signatureStuffInQuery = ContainsElectronicSignatureStuff(model.QueryRules);
            bool injectionLockStuffInQuery = ContainsQueryId(new[] { "injlockdate", "injlockuser" }, model.QueryRules);
            bool sequenceLockedInQuery = ContainsQueryId("seqlocked", model.QueryRules);

            // The rule tree is written into its own builder and wrapped in parentheses. The
            // filters appended later with AND therefore apply to the whole rule expression,
            // including any OR between rules.
            var predicateBuilder = new StringBuilder("WHERE ");
            var predicateParameters = new List<CommandParameter>();
            // Passed by ref through every BuildQuery call, so numbering advanced in one rule
            // carries on to the next.
            int parameterNameCounter = 0;

            // Receives one entry per rule whose binding resolved to a column, pairing the rule
            // type with that column. The loop below reads each column's table to widen the join
            // flags.
            var tableAliasMap = new List<KeyValuePair<RuleType, DataColumn>>();
            var whereClauseBuilder = new StringBuilder();

            BuildQuery(
                model.QueryRules, 
                whereClauseBuilder, 
                injectionCustFieldInfo, 
                sequenceCustFieldInfo, 
                queryExpressions, 
                tableAliasMap, 
                ref parameterNameCounter);

            predicateBuilder.AppendFormat("({0})", whereClauseBuilder);

            // Expression parameters are added in the order the expressions were built and before
            // any filter parameter. That order lets the filters below use the current list count
            // as their placeholder index.
            foreach (QueryExpression expression in queryExpressions)
            {
                predicateParameters.AddRange(expression.GetCommandParameters());
            }

            // The flags start from the identifier lists and are then widened by the tables of the
            // columns BuildQuery recorded.
            bool needSequenceBaseTable = ContainsSequenceItemQueryId(model.QueryRules);
            bool needInjectionBaseTable = ContainsInjectionItemQueryId(model.QueryRules);
            bool needSampleTable = ContainsInjectionTableQueryId(model.QueryRules);
            bool needSequenceTable = ContainsSequenceTableQueryId(model.QueryRules);
            bool needSequenceVersion = ContainsSequenceVersionQueryId(model.QueryRules);

            foreach (KeyValuePair<RuleType, DataColumn> tableToAliasMapping in tableAliasMap)
            {
                DataTable table = tableToAliasMapping.Value.Table;
                RuleType ruleType = tableToAliasMapping.Key;

                if (table == DatabaseSchema.ItemTable)
                {
                    // An item table column from an injection rule needs the INJECTION_ITEM join;
                    // from a sequence rule it sets needSequenceTable.
                    if (ruleType == RuleType.Injection)
                    {
                        needInjectionBaseTable = true;
                    }
                    else if (ruleType == RuleType.Sequence)
                    {
                        needSequenceTable = true;
                    }
                }
                else if (table == DatabaseSchema.SampleTable)
                {
                    needSampleTable = true;
                }
                else if (table == DatabaseSchema.SequenceTable)
                {
                    needSequenceTable = true;
                }
                else if (table == DatabaseSchema.VersionTable && ruleType == RuleType.Sequence)
                {
                    // Version table columns from injection rules need no flag, because
                    // INJECTION_VERSION is always the base of the FROM clause.
                    needSequenceVersion = true;
                }
            }

            // The sequence table join and every custom field join read SEQUENCE_VERSION, so either
            // one forces the sequence version join.
            needSequenceVersion |= needSequenceTable || customFieldsFound;

            //Add invalidation filter clauses
            predicateBuilder.AppendFormat(CultureInfo.InvariantCulture, " AND ({0} > {{{1}}})",
              SyntaxHelper.GetQualifiedColumnName(DatabaseSchema.VersionInvalidateTransactionNumberColumn, InjectionVersionJoinAlias),
              predicateParameters.Count);

            // {{{1}}} formats to a braced index equal to the list count before this Add. For
            // example, after 3 expression parameters the text reads "> {3}" and this parameter
            // lands at index 3. Every filter below repeats this count-then-add pairing, so the
            // order of the two statements must be kept.
            predicateParameters.Add(CreateCurrentVersionTransactionNumberParameter(InjectionInvalidationParameter));

            // Sequence versions get the same invalidation filter, but only when their join is
            // present, because the alias exists only then.
            if (needSequenceVersion)
            {
                predicateBuilder.AppendFormat(CultureInfo.InvariantCulture, " AND ({0} > {{{1}}})",
                  SyntaxHelper.GetQualifiedColumnName(DatabaseSchema.VersionInvalidateTransactionNumberColumn, SequenceVersionJoinAlias),
                  predicateParameters.Count);

                predicateParameters.Add(CreateCurrentVersionTransactionNumberParameter(SequenceInvalidationParameter));
            }

            // Item order rows are filtered the same way, under exactly the condition that adds the
            // INJECTION_ORDER join below.
            if (injectionNumberInQuery)
            {
                predicateBuilder.AppendFormat(CultureInfo.InvariantCulture, " AND ({0} > {{{1}}})",
                  SyntaxHelper.GetQualifiedColumnName(DatabaseSchema.ItemOrderInvalidateTransactionNumberColumn, InjectionOrderJoinAlias),
                  predicateParameters.Count);

                predicateParameters.Add(CreateCurrentVersionTransactionNumberParameter(InjectionOrderInvalidationParameter));
            }

            // Without the sample table join, a version type filter keeps only rows of the
            // injection item type. Its parameter takes the next index, like the filters above.
            if (!needSampleTable)
            {
                predicateBuilder.AppendFormat(CultureInfo.InvariantCulture, " AND ({0} = {{{1}}})",
                  SyntaxHelper.GetQualifiedColumnName(DatabaseSchema.VersionTypeColumn, InjectionVersionJoinAlias),
                  predicateParameters.Count);

                predicateParameters.Add(new CommandParameter(CommandManager.TypeConverters, InjectionItemTypeParameter, (int)ItemTypeId.Injection));
            }

            // The select list is ResultColumns qualified by the INJECTION_VERSION alias.
            queryBuilder.AppendFormat(CultureInfo.InvariantCulture, "SELECT {0} FROM ", CreateResultColumnText(InjectionVersionJoinAlias, ResultColumns));

            // Marks the position right after "FROM ". Each optional join inserts a '(' here and
            // appends text ending in an extra ')'. For example, two joins give ((base JOIN x ON
            // (..)) JOIN y ON (..)).
            int joinStartIndex = queryBuilder.Length;

            // INJECTION_VERSION is always the base table. The base joins added to it here are
            // plain and unparenthesized, and all inserted parentheses come before them.
            string joinString = string.Format(CultureInfo.InvariantCulture, "{0} {1} ",
                  SyntaxHelper.GetQualifiedTableName(DatabaseSchema.VersionTable),
                  InjectionVersionJoinAlias);

            // Base joins follow a fixed order: injection item, sample, sequence version, sequence
            // item, sequence table. The sequence table condition reads SEQUENCE_VERSION, which
            // needSequenceTable already forced, so that join is present and comes earlier.
            if (needInjectionBaseTable)
            {
                joinString += string.Format(CultureInfo.InvariantCulture,
                  "INNER JOIN {0} {1} ON {2} = {3} ",
                  SyntaxHelper.GetQualifiedTableName(DatabaseSchema.ItemTable),
                  InjectionItemJoinAlias,
                  SyntaxHelper.GetQualifiedColumnName(DatabaseSchema.VersionItemIdColumn, InjectionVersionJoinAlias),
                  SyntaxHelper.GetQualifiedColumnName(DatabaseSchema.ItemIdColumn, InjectionItemJoinAlias));
            }

            // The sample table is joined without an alias on the injection version id. The lock
            // transaction join refers to its column without an alias as well.
            if (needSampleTable)
            {
                joinString += string.Format(CultureInfo.InvariantCulture,
                  "INNER JOIN {0} ON {1} = {2} ",
                  SyntaxHelper.GetQualifiedTableName(DatabaseSchema.SampleTable),
                  SyntaxHelper.GetQualifiedColumnName(DatabaseSchema.VersionIdColumn, InjectionVersionJoinAlias),
                  SyntaxHelper.GetQualifiedColumnName(DatabaseSchema.SampleIdColumn));
            }

            if (needSequenceVersion)
            {
                joinString += string.Format(CultureInfo.InvariantCulture,
                  "INNER JOIN {0} {1} ON {2} = {3} ",
                  SyntaxHelper.GetQualifiedTableName(DatabaseSchema.VersionTable),
                  SequenceVersionJoinAlias,
                  SyntaxHelper.GetQualifiedColumnName(DatabaseSchema.VersionParentIdColumn, InjectionVersionJoinAlias),
                  SyntaxHelper.GetQualifiedColumnName(DatabaseSchema.VersionItemIdColumn, SequenceVersionJoinAlias));
            }

            // SEQUENCE_ITEM is reached through the injection version's parent id, the same key
            // that joins SEQUENCE_VERSION.
            if (needSequenceBaseTable)
            {
                joinString += string.Format(CultureInfo.InvariantCulture,
                  "INNER JOIN {0} {1} ON {2} = {3} ",
                  SyntaxHelper.GetQualifiedTableName(DatabaseSchema.ItemTable),
                  SequenceItemJoinAlias,
                  SyntaxHelper.GetQualifiedColumnName(DatabaseSchema.VersionParentIdColumn, InjectionVersionJoinAlias),
                  SyntaxHelper.GetQualifiedColumnName(DatabaseSchema.ItemIdColumn, SequenceItemJoinAlias));
            }

            if (needSequenceTable)
            {
                joinString += string.Format(CultureInfo.InvariantCulture,
                  "INNER JOIN {0} ON {1} = {2} ",
                  SyntaxHelper.GetQualifiedTableName(DatabaseSchema.SequenceTable),
                  SyntaxHelper.GetQualifiedColumnName(DatabaseSchema.VersionIdColumn, SequenceVersionJoinAlias),
                  SyntaxHelper.GetQualifiedColumnName(DatabaseSchema.SequenceIdColumn));
            }

            queryBuilder.Append(joinString);

            // Optional joins are appended so that each condition only reads aliases added before
            // it. The order item and method links read INJECTION_VERSION, the report and view
            // links read SEQUENCE_VERSION, and each operator join reads its transaction join.
            if (injectionNumberInQuery)
            {
                queryBuilder.Insert(joinStartIndex, '(');
                queryBuilder.Append(CreateInjectionNumberQueryText());
            }

            if (processingMethodLinkInQuery)
            {
                queryBuilder.Insert(joinStartIndex, '(');
                queryBuilder.Append(CreateProcessingMethodLinkQueryText());
            }

            if (instrumentMethodLinkInQuery)
            {
                queryBuilder.Insert(joinStartIndex, '(');
                queryBuilder.Append(CreateInstrumentMethodLinkQueryText());
            }

            if (preferredReportLinkInQuery)
            {
                queryBuilder.Insert(joinStartIndex, '(');
                queryBuilder.Append(CreateSequencePreferredReportQueryText());
            }

            if (defaultViewSettingsLinkInQuery)
            {
                queryBuilder.Insert(joinStartIndex, '(');
                queryBuilder.Append(CreateSequenceDefaultViewSettingsQueryText());
            }

            // The last update transaction is joined for either identifier, because the operator
            // join reads its user id. The operator join itself is added only when
            // seqlastupdateoperator appears.
            if (sequenceLastUpdateInQuery || sequenceLastUpdateOperatorInQuery)
            {
                queryBuilder.Insert(joinStartIndex, '(');
                queryBuilder.Append(CreateSequenceLastUpdateQueryText());

                if (sequenceLastUpdateOperatorInQuery)
                {
                    queryBuilder.Insert(joinStartIndex, '(');
                    queryBuilder.Append(CreateSequenceLastUpdateOperatorQueryText());
                }
            }

            if (sequenceCreationDateInQuery || sequenceCreationDateOperatorInQuery)
            {
                queryBuilder.Insert(joinStartIndex, '(');
                queryBuilder.Append(CreateSequenceCreationDateQueryText());

                if (sequenceCreationDateOperatorInQuery)
                {
                    queryBuilder.Insert(joinStartIndex, '(');
                    queryBuilder.Append(CreateSequenceCreationDateOperatorQueryText());
                }
            }

            // Adds one parenthesized join per distinct custom field, injection fields first. Each
            // join uses the aliases from RetrieveCustomFieldInformation, the same ones
            // BuildCustomFieldQuery wrote into the WHERE text.
            if (customFieldsFound)
            {
              foreach (KeyValuePair<string, CustomFieldData> pair in injectionCustFieldInfo)
              {
                queryBuilder.Insert(joinStartIndex, '(');
                queryBuilder.Append(CreateCustomFieldValueQueryText(pair.Value, RuleType.Injection));
              }

              foreach (KeyValuePair<string, CustomFieldData> pair in sequenceCustFieldInfo)
              {
                queryBuilder.Insert(joinStartIndex, '(');
                queryBuilder.Append(CreateCustomFieldValueQueryText(pair.Value, RuleType.Sequence));
              }
            }

            // seqfolder and seqlocked share the container alias, so a single join serves both.
            if (sequenceFolderInQuery || sequenceLockedInQuery)
            {
                queryBuilder.Insert(joinStartIndex, '(');
                queryBuilder.Append(CreateSequenceFolderQueryText());
            }

            // The signature table comes first because every transaction join reads its columns.
            // Each state then adds its transaction join followed by the identity join that reads
            // it, so this branch adds seven joins in total.
            if (signatureStuffInQuery)
            {
                queryBuilder.Insert(joinStartIndex, '(');
                queryBuilder.Append(CreateElectronicSignatureQueryText());

                // append submit joins
                queryBuilder.Insert(joinStartIndex, '(');
                queryBuilder.Append(CreateSequenceSignTransactionQueryText(SignatureStates.Submitted));
                queryBuilder.Insert(joinStartIndex, '(');
                queryBuilder.Append(CreateSequenceSignIdentityQueryText(SignatureStates.Submitted));

                // append review joins
                queryBuilder.Insert(joinStartIndex, '(');
                queryBuilder.Append(CreateSequenceSignTransactionQueryText(SignatureStates.Reviewed));
                queryBuilder.Insert(joinStartIndex, '(');
                queryBuilder.Append(CreateSequenceSignIdentityQueryText(SignatureStates.Reviewed));

                //append approve joins
                queryBuilder.Insert(joinStartIndex, '(');
                queryBuilder.Append(CreateSequenceSignTransactionQueryText(SignatureStates.Approved));
                queryBuilder.Insert(joinStartIndex, '(');
                queryBuilder.Append(CreateSequenceSignIdentityQueryText(SignatureStates.Approved));
            }

            // Lock joins are added only for schemas at or above
            // VersionWithSingleInjectionWorkflow. The transaction join comes before the user join
            // that reads it.
            if (injectionLockStuffInQuery && PresentSchemaVersion >= SchemaVersions.VersionWithSingleInjectionWorkflow)
            {
                queryBuilder.Insert(joinStartIndex, '(');
                queryBuilder.Append(CreateInjectionLockTransactionQueryText());

                queryBuilder.Insert(joinStartIndex, '(');
                queryBuilder.Append(CreateInjectionLockUserQueryText());
            }

            // The WHERE clause is appended last, after every join has closed its parenthesis.
            queryBuilder.Append(predicateBuilder);

            // Logs the complete SQL text at debug level; parameter values appear only as their
            // braced indexes.
            s_InjectionQueryLogger.Debug("Query: " + queryBuilder);

            string queryString = queryBuilder.ToString();

            // Version item ids are grouped by parent item id, so each parent is handled once in
            // the loop below.
            var versionItemIdsByParentItemId = new Dictionary<Guid, List<Guid>>();

            var itemIds = new List<Guid>();

            // The timeout is the configured command timeout multiplied by TimeoutFactor, so a
            // timeout of 30 becomes 300. Each row is a map keyed by the two ResultColumns objects.
            foreach (IDictionary<DataColumn, object> versionColumnValues in CommandManager.Select(queryString, predicateParameters, ResultColumns, ConnectionManager.CommandTimeout * TimeoutFactor))
            {
                var versionId = (Guid)versionColumnValues[DatabaseSchema.VersionItemIdColumn];
                var parentItemId = (Guid)versionColumnValues[DatabaseSchema.VersionParentIdColumn];

                List<Guid> versionItemIds;
                if (!versionItemIdsByParentItemId.TryGetValue(parentItemId, out versionItemIds))
                {
                    versionItemIds = new List<Guid>();
                    versionItemIdsByParentItemId.Add(parentItemId, versionItemIds);
                }

                versionItemIds.Add(versionId);
                itemIds.Add(versionId);
            }

            foreach (KeyValuePair<Guid, List<Guid>> pair in versionItemIdsByParentItemId)
			{
				var sequenceItemId = pair.Key;
				var injectionVersionItemIds = pair.Value;

                // A parent with at least three matching versions is first loaded as a Sequence,
                // and its Injections property is read before the single lookups below. Parents
                // with fewer matches go straight to per-item lookups.
                if (injectionVersionItemIds.Count >= 3)
                {
                    var sequence = GetItem(sequenceItemId, DataItem.CurrentVersionTransactionNumber) as Sequence;
                    //use the injection list as cache
                    if (sequence != null)
                    {
                        // ReSharper disable UnusedVariable
                        var injections = sequence.Injections;
                        // ReSharper restore UnusedVariable
                    }
                }

                // Each version id is loaded at the current version. Items that are not an
                // Injection, or whose parent is not a Sequence, are skipped, so the result can be
                // shorter than the number of rows.
                foreach (Guid injectionVersionItemId in injectionVersionItemIds)
				{
                    var injection = GetItem(injectionVersionItemId, DataItem.CurrentVersionTransactionNumber) as Injection;
                    if (injection != null && injection.Parent is Sequence)
                    {
                        result.Add(injection);
                    }
				}
			}

            return result;
        }

        /// <summary>
        /// Creates the source code for the select condition result columns.
        /// </summary>
        private string CreateResultColumnText(string tableAlias, IList<DataColumn> columnList)
        {
            // Builds the quoted handle, a period and the quoted column for each column, separated
            // by ", " with nothing after the last one. An empty tableAlias falls back to the
            // column's own qualified table name. The last column is found by reference through
            // Last(), which throws on an empty list.
            var text = string.Empty;

            DataColumn lastColumn = columnList.Last();

            foreach (DataColumn column in columnList)
            {
                string tableHandle = string.IsNullOrEmpty(tableAlias) ? SyntaxHelper.GetQualifiedTableName(column.Table) : SyntaxHelper.GetQuotedIdentifier(tableAlias);

                if (column == lastColumn)
                {
                    text += string.Format("{0}.{1}", tableHandle, SyntaxHelper.GetQuotedColumnName(column));
                }
                else
                {
                    text += string.Format("{0}.{1}, ", tableHandle, SyntaxHelper.GetQuotedColumnName(column));
                }
            }

            return text;
        }

        /// <summary>
        /// Creates the query string for an injection query data model.
        /// </summary>
        /// <param name="ruleCollection">the model</param>
        /// <param name="builder">the string builder to be filled</param>
        /// <param name="injCustFieldInfo">info about the injection custom fields contained in the query</param>
        /// <param name="seqCustFieldInfo">info about the sequence custom fields contained in the query</param>
        /// <param name="expressions">expressions to be be filled</param>
        /// <param name="columns">parameters to be filled</param>
        /// <param name="parameterCounter">counter incrementing the index of the parameters</param>
        private void BuildQuery(InjectionQueryRuleCollection ruleCollection,
          StringBuilder builder, 
          Dictionary<string, CustomFieldData> injCustFieldInfo,
          Dictionary<string, CustomFieldData> seqCustFieldInfo,
          List<QueryExpression> expressions, 
          List<KeyValuePair<RuleType, DataColumn>> columns,
          ref int parameterCounter)
        {
            // The collection's operator description, uppercased, goes between sibling rules but
            // not after the last one. Rules with a CustomVariable go to BuildCustomFieldQuery and
            // all others to the rule overload, and both call back here for their children.
            var logicOperatorAsString = EnumHelper.GetEnumDescription(ruleCollection.LogicalOperator);

            foreach (IQueryRule rule in ruleCollection)
            {
                IInjectionQueryRule injectionQueryRule = rule as IInjectionQueryRule;
                if (injectionQueryRule.CustomVariable != null)
                {
                    BuildCustomFieldQuery(injectionQueryRule, builder,
                      injCustFieldInfo, seqCustFieldInfo, expressions, columns, ref parameterCounter);
                }
                else
                {
                    BuildQuery(injectionQueryRule, builder,
                      injCustFieldInfo, seqCustFieldInfo, expressions, columns, ref parameterCounter);
                }

                if (rule != ruleCollection.Last())
                {
                    builder.AppendFormat(" {0} ", logicOperatorAsString.ToUpper());
                }
            }
        }

        /// <summary>
        /// Creates the where clause for a rule based on the custom field.
        /// </summary>
        /// <param name="rule">the rule</param>
        /// <param name="builder">the string builder to be filled</param>
        /// <param name="injCustFieldInfo">info about the injection custom fields contained in the query</param>
        /// <param name="seqCustFieldInfo">info about the sequence custom fields contained in the query</param>
        /// <param name="expressions">expressions to be be filled</param>
        /// <param name="columns">parameters to be filled</param>
        /// <param name="parameterCounter">counter incrementing the index of the parameters</param>
        private void BuildCustomFieldQuery(IInjectionQueryRule rule, StringBuilder builder, 
          Dictionary<string, CustomFieldData> injCustFieldInfo,
          Dictionary<string, CustomFieldData> seqCustFieldInfo,
          List<QueryExpression> expressions, 
          List<KeyValuePair<RuleType, DataColumn>> columns,
          ref int parameterCounter)
        {
            // Callers check CustomVariable before calling. If it is null anyway, an error is
            // logged and nothing is written for this rule.
            if (rule.CustomVariable == null)
            {
                ItemMapper.Log.Error("The rule seems to be a custom variable rule, but the corresponding property contains a null reference");
                return;
            }

            ICustomFieldInfo customFieldInfo = rule.CustomVariable;

            // A rule with children is wrapped around its own expression and its children's. For
            // example, rule A with children B and C under Or yields (A OR B OR C), where OR comes
            // from the children's operator.
            if (rule.Children.Count > 0)
            {
                builder.Append("(");
            }

            // Aliases come from the dictionary of the rule's own type. The indexer throws
            // KeyNotFoundException if RetrieveCustomFieldInformation did not register this mapping
            // name first.
            IDictionary<string, CustomFieldData> customFieldDictionary = 
                rule.RuleType == RuleType.Injection ? injCustFieldInfo : seqCustFieldInfo;
                
            string valueTableAlias = customFieldDictionary[customFieldInfo.MappingName].ValueTableAlias;
            string fieldTableAlias = customFieldDictionary[customFieldInfo.MappingName].FieldTableAlias;

            InjectionQueryCustomFieldSqlHelper mapping = new InjectionQueryCustomFieldSqlHelper(CommandManager, rule);

            // parameterCounter is passed by ref, so any advance made by the helper carries on to
            // later rules. The kept expression is later asked for its command parameters in
            // RunQuery.
            QueryExpression expression = mapping.CreateQueryExpression(valueTableAlias, fieldTableAlias, ref parameterCounter);

            if (expression != null)
            {
                builder.AppendFormat(CultureInfo.CurrentCulture, "{0} ", expression.GetExpressionText());
                expressions.Add(expression);
            }
            else
            {
                // Without an expression a literal 0 is written, so the operand slot between
                // operators is still filled. The rule contributes no parameters.
                builder.AppendFormat(CultureInfo.CurrentCulture, "0");
                ItemMapper.Log.Warn("Couldn't create column expresssion");
            }

            if (rule.Children.Count > 0)
            {
                string logicOperatorAsString = EnumHelper.GetEnumDescription(rule.Children.LogicalOperator);
                builder.AppendFormat(" {0} ", logicOperatorAsString.ToUpper());
                BuildQuery(rule.Children, builder, 
                  injCustFieldInfo, seqCustFieldInfo,
                  expressions, columns, 
                  ref parameterCounter);

                builder.Append(")");
            }
        }

        /// <summary>
        /// Creates the where clause for a rule.
        /// </summary>
        /// <param name="rule">the rule model</param>
        /// <param name="builder">the string builder to be filled</param>
        /// <param name="injCustFieldInfo">info about the injection custom fields contained in the query</param>
        /// <param name="seqCustFieldInfo">info about the sequence custom fields contained in the query</param>
        /// <param name="expressions">expressions to be be filled</param>
        /// <param name="columns">parameters to be filled</param>
        /// <param name="parameterCounter">counter incrementing the index of the parameters</param>
        private void BuildQuery(IInjectionQueryRule rule, StringBuilder builder,
          Dictionary<string, CustomFieldData> injCustFieldInfo,
          Dictionary<string, CustomFieldData> seqCustFieldInfo,
          List<QueryExpression> expressions, 
          List<KeyValuePair<RuleType, DataColumn>> columns, 
          ref int parameterCounter)
        {
            // expression stays null when no binding matches the rule's Variable, which leads to
            // the 0 placeholder below.
            QueryExpression expression = null;

            string tableAlias = string.Empty;

            if (rule.Children.Count > 0)
            {
                builder.Append("(");
            }

            // Append Binding
            IEnumerable<SqlQueryProperty> bindings;
            string versionJoinAlias;

            // Any rule type other than Injection is treated as a sequence rule, both for the
            // binding list and for the version alias.
            if (rule.RuleType == RuleType.Injection)
            {
                bindings = s_InjectionBindings;
                versionJoinAlias = InjectionVersionJoinAlias;
            }
            else  //Sequence
            {
                bindings = s_SequenceBindings;
                versionJoinAlias = SequenceVersionJoinAlias;
            }
            
            // Bindings are matched on Identifier case-insensitively with the invariant culture,
            // and the first match is used.
            var selectedBinding = bindings.FirstOrDefault(prop => prop.Identifier.Equals(rule.Variable, StringComparison.InvariantCultureIgnoreCase));

            if (selectedBinding != null)
            {
                var currMapping = new InjectionQuerySqlHelper(CommandManager, rule, selectedBinding, PresentSchemaVersion);

                DataColumn column;
                // A column exists only if the binding defines one for the present schema version.
                // Only then is it recorded for RunQuery's join decisions and an alias chosen;
                // otherwise the expression is still built, with the empty alias.
                if (selectedBinding.TryGetColumn(PresentSchemaVersion, out column))
                {
                    columns.Add(new KeyValuePair<RuleType, DataColumn>(rule.RuleType, column));

                    DataTable table = column.Table;

                    // Version table columns take the version alias of the rule's type. Other
                    // tables take the alias of the join RunQuery adds for that identifier, so this
                    // switch and the join helpers must use the same constants.
                    if (table == DatabaseSchema.VersionTable)
                    {
                        tableAlias = versionJoinAlias;
                    }
                    else
                    {
                        // Identifiers not listed keep the empty alias. RunQuery joins the sample
                        // and sequence tables without an alias.
                        switch (selectedBinding.Identifier)
                        {
                            case "seqdefviewsett":
                                tableAlias = SequenceDefaultViewSettingsJoinAlias;
                                break;

                            case "seqprefreport":
                                tableAlias = SequencePreferredReportDefinitionJoinAlias;
                                break;

                            case "seqlastupdateoperator":
                                tableAlias = SequenceLastUpdateOperatorJoinAlias;
                                break;

                            case "seqlastupdate":
                                tableAlias = SequenceLastUpdateJoinAlias;
                                break;

                            case "seqcreateoperator":
                                tableAlias = SequenceCreationOperatorJoinAlias;
                                break;

                            case "seqcreatedate":
                                tableAlias = SequenceCreationJoinAlias;
                                break;

                            case "injprocmet":
                                tableAlias = LinkedItemProcessingMethodAlias;
                                break;

                            case "seqlocked":
                            case "seqfolder":
                                tableAlias = SequenceFolderJoinAlias;
                                break;

                            case "injinstmet":
                                tableAlias = LinkedItemInstrumentMethodAlias;
                                break;

                            case "seqsignstatus":
                                tableAlias = ElectronicSignatureJoinAlias;
                                break;

                            case "seqsubmituser":
                                tableAlias = SequenceSignSubmitIdentityJoinAlias;
                                break;

                            case "seqreviewuser":
                                tableAlias = SequenceSignReviewIdentityJoinAlias;
                                break;

                            case "seqapproveuser":
                                tableAlias = SequenceSignApproveIdentityJoinAlias;
                                break;

                            case "seqsubmitdate":
                                tableAlias = SequenceSignSubmitTransactionJoinAlias;
                                break;

                            case "seqreviewdate":
                                tableAlias = SequenceSignReviewTransactionJoinAlias;
                                break;

                            case "seqapprovedate":
                                tableAlias = SequenceSignApproveTransactionJoinAlias;
                                break;

                            case "injnumber":
                                tableAlias = InjectionOrderJoinAlias;
                                break;

                            case "injlockdate":
                                tableAlias = InjectionLockTransactionJoinAlias;
                                break;

                            case "injlockuser":
                                tableAlias = InjectionLockIdentityJoinAlias;
                                break;
                        }
                    }
                }

                // The helper builds the SQL for the rule against the chosen alias and may advance
                // parameterCounter through the ref argument.
                expression = currMapping.CreateQueryExpression(tableAlias, ref parameterCounter);
            }
            else
            {
                // An unmatched Variable only logs a warning. The 0 placeholder written below keeps
                // an operand in place.
                ItemMapper.Log.Warn("Failed to get a corresponding column binding");
            }

            if (expression != null)
            {
                builder.AppendFormat(CultureInfo.CurrentCulture, "{0} ", expression.GetExpressionText());

                expressions.Add(expression);
            }
            else
            {
                builder.AppendFormat(CultureInfo.CurrentCulture, "0");
                ItemMapper.Log.Warn("Couldn't create column expresssion");
            }
            
            // Children follow the parent's expression, joined by the children's own operator, and
            // close the parenthesis opened above.
            if (rule.Children.Count > 0)
            {
                string logicOperatorAsString = EnumHelper.GetEnumDescription(rule.Children.LogicalOperator);
                builder.AppendFormat(" {0} ", logicOperatorAsString.ToUpper());
                BuildQuery(rule.Children, builder,
                  injCustFieldInfo, seqCustFieldInfo,
                  expressions, columns,
                  ref parameterCounter);

                builder.Append(")");
            }
        }

        /// <summary>
        /// Small helper class storing the available information about custom fields.
        /// </summary>
        private class CustomFieldData
        {
            /// <summary>
            /// Alias of this field's custom value table, for example INJECTION_CUSTOMVALUE_1. It is
            /// used both in the join text and in the field's WHERE expression.
            /// </summary>
            public string ValueTableAlias
            {
                get;
                set;
            }

            /// <summary>
            /// Alias of the matching type definition row, for example INJECTION_CUSTOMFIELD_1.
            /// </summary>
            public string FieldTableAlias
            {
                get;
                set;
            }

            /// <summary>
            /// Field info from the first rule that registered this mapping name. Its
            /// TypeCollectionId is written into the join as a quoted literal.
            /// </summary>
            public ICustomFieldInfo Info
            {
                get;
                set;
            }
        }

        /// <summary>
        /// Create command parameter which matches the item version transaction number of the current version.
        /// </summary>
        /// <param name="parameterName">the name of the parameter to be created</param>
        /// <returns>the new parameter</returns>
        private CommandParameter CreateCurrentVersionTransactionNumberParameter(string parameterName)
        {
            // Binds DataItem.CurrentVersionTransactionNumber under the given name. RunQuery keeps
            // only rows whose invalidate transaction number is greater than this value.
            CommandTypeConverters converters = CommandManager.TypeConverters;
            CommandParameter result = new CommandParameter(converters, parameterName, DataItem.CurrentVersionTransactionNumber);

            return result;
        }

        #endregion

        #region Implementation of IInjectionQueryRun

        /// <summary>
        /// Runs an injection query defined by the passed item
        /// </summary>
        /// <param name="queryItem">the item defining the query</param>
        /// <returns>the list of found injections</returns>
        IEnumerable<IDataItem> IInjectionQueryRun.Execute(IInjectionQueryDataItem queryItem)
        {
            // Only the first parsed model is used; debugModel is discarded.
            IInjectionQueryDataModel model, debugModel;
            // The query is defined entirely by the XML stored in the item. RunQuery returns an
            // empty list when the model has no rules.
            InjectionQueryDataModel.LoadInjectionQueryFromXml(queryItem.XmlData, out model, out debugModel);

            return RunQuery(model);
        }

        /// <summary>
        /// Each join alias must be the same constant in the helper that declares the join and in
        /// BuildQuery's alias choice, or expressions refer to an alias the FROM clause lacks.
        /// </summary>
        private const string LinkedItemProcessingMethodAlias = "PMLINK";
        private const string LinkedItemInstrumentMethodAlias = "IMLINK";
        private const string InjectionItemJoinAlias = "INJECTION_ITEM";
        private const string SequenceItemJoinAlias = "SEQUENCE_ITEM";
        private const string InjectionVersionJoinAlias = "INJECTION_VERSION";
        private const string SequenceVersionJoinAlias = "SEQUENCE_VERSION";
        private const string SequenceCreationJoinAlias = "SEQUENCE_CREATION";
        private const string SequenceCreationOperatorJoinAlias = "SEQUENCE_CREATION_OPERATOR";
        private const string SequenceLastUpdateJoinAlias = "SEQUENCE_LAST_UPDATE";
        private const string SequenceLastUpdateOperatorJoinAlias = "SEQUENCE_LAST_UPDATE_OPERATOR";
        /// <summary>
        /// Names of the parameters for the filters RunQuery appends after the rule expressions.
        /// </summary>
        private const string SequenceInvalidationParameter = "SEQUENCE_INVALIDATION";
        private const string InjectionOrderInvalidationParameter = "INJECTION_ORDER_INVALIDATION";
        private const string InjectionItemTypeParameter = "INJECTION_ITEM_TYPE";
        private const string SequencePreferredReportDefinitionJoinAlias = "SEQUENCE_PREFERRED_REPORT";
        private const string SequenceDefaultViewSettingsJoinAlias = "SEQUENCE_DEFAULT_VIEW_SETTINGS";
        private const string InjectionInvalidationParameter = "INJECTION_INVALIDATION";
        private const string SequenceFolderJoinAlias = "SEQUENCE_CONTAINER";
        private const string InjectionOrderJoinAlias = "INJECTION_ORDER";
        private const string ElectronicSignatureJoinAlias = "ELECTRONIC_SIGNATURE";
        private const string SequenceSignSubmitTransactionJoinAlias = "SIGN_SUBMIT_TRANSACTION";
        private const string SequenceSignReviewTransactionJoinAlias = "SIGN_REVIEW_TRANSACTION";
        private const string SequenceSignApproveTransactionJoinAlias = "SIGN_APPROVE_TRANSACTION";
        private const string SequenceSignSubmitIdentityJoinAlias = "SIGN_SUBMIT_IDENTITY";
        private const string SequenceSignReviewIdentityJoinAlias = "SIGN_REVIEW_IDENTITY";
        private const string SequenceSignApproveIdentityJoinAlias = "SIGN_APPROVE_IDENTITY";
        private const string InjectionLockTransactionJoinAlias = "INJECTION_LOCK_TRANSACTION";
        private const string InjectionLockIdentityJoinAlias = "INJECTION_LOCK_IDENTITY";
        private const string CustomValueJoinAlias = "CUSTOMVALUE";
        private const string CustomFieldJoinAlias = "CUSTOMFIELD";
        /// <summary>
        /// Multiplier applied to ConnectionManager.CommandTimeout for the injection query select.
        /// </summary>
        private const int TimeoutFactor = 10;

        /// <summary>
        /// Binding lists are loaded once per queryable type and searched by Identifier in
        /// BuildQuery.
        /// </summary>
        private static readonly IEnumerable<SqlQueryProperty> s_SequenceBindings = SqlQueryUtilities.GetSqlQueryProperties(QueryableType.Sequence);
        private static readonly IEnumerable<SqlQueryProperty> s_InjectionBindings = SqlQueryUtilities.GetSqlQueryProperties(QueryableType.Injection);

        #endregion
    }
}
