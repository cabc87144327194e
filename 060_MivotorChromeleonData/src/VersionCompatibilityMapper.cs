/*
 * Moves compatibility rules between the database compatibility table and memory, storing each rule
 * as one row that holds its rule type and an XML definition. Load reads ApplicationToItem rules
 * and then SchemaToItem rules, deserializes each row's XML, and bundles both lists. Insert
 * serializes and writes the rules in the same order, and DeleteAll removes rows by rule type. Load
 * and Insert first check that the table and its two columns exist. When they don't, an error is
 * logged and Load returns nothing, while Insert writes nothing unless the check is skipped.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.Linq;
using System.Xml;
using Mivotor.Chromeleon.Data.Common;
using Mivotor.Chromeleon.Data.Server;
using Mivotor.Common.Serialization;
using log4net;

namespace Mivotor.Chromeleon.Data
{
	internal class VersionCompatibilityMapper
	{
		private const string SerializedRuleElementName = "Rule";

		/// <summary>
		/// Supplies the Select, Insert and Delete calls and the present database schema; the
		/// constructor rejects null.
		/// </summary>
		private readonly CommandManager m_CommandManager;

		private static readonly ILog s_Log = LogManager.GetLogger(LogNames.ShortName(typeof(VersionCompatibilityMapper)));

		private CommandManager CommandManager
		{
			get
			{
				return m_CommandManager;
			}
		}

		private static ILog Log
		{
			get
			{
				return s_Log;
			}
		}

		public VersionCompatibilityMapper(CommandManager commandManager)
		{
			if (commandManager == null)
			{
				throw new ArgumentNullException("commandManager");
			}
			m_CommandManager = commandManager;
		}

		public VersionCompatibilityRules Load()
		{
			IList<VersionCompatibilityRule> applicationToItemRules = Load(VersionCompatibilityRuleType.ApplicationToItem);
			IList<VersionCompatibilityRule> schemaToItemRules = Load(VersionCompatibilityRuleType.SchemaToItem);
			return new VersionCompatibilityRules(applicationToItemRules, schemaToItemRules);
		}

		public void Insert(VersionCompatibilityRules rules, bool skipSchemaCheck)
		{
			if (rules == null)
			{
				throw new ArgumentNullException("rules");
			}
			// ApplicationToItem rules are written first, so if the SchemaToItem set is then
			// rejected with NotSupportedException, the first set is already stored.
			Insert(VersionCompatibilityRuleType.ApplicationToItem, rules.ApplicationToItemRules, skipSchemaCheck);
			Insert(VersionCompatibilityRuleType.SchemaToItem, rules.SchemaToItemRules, skipSchemaCheck);
		}

		public void DeleteAll()
		{
			DeleteAll(VersionCompatibilityRuleType.ApplicationToItem);
			DeleteAll(VersionCompatibilityRuleType.SchemaToItem);
		}

		private IList<VersionCompatibilityRule> Load(VersionCompatibilityRuleType ruleType)
		{
			List<VersionCompatibilityRule> list = new List<VersionCompatibilityRule>();
			// A missing table or column is not raised to callers: it is logged and an empty list
			// is returned.
			if (!CheckRequiredSchemaAndLogError())
			{
				return list;
			}
			// The filter selects rows whose rule type column equals the enum's integer value, and
			// only the definition column is fetched.
			IDictionary<DataColumn, object> dictionary = new Dictionary<DataColumn, object>();
			dictionary.Add(DatabaseSchema.CompatibilityRuleTypeColumn, (int)ruleType);
			IList<DataColumn> list2 = new List<DataColumn>();
			list2.Add(DatabaseSchema.CompatibilityRuleDefinitionColumn);
			try
			{
				foreach (IDictionary<DataColumn, object> item in CommandManager.Select(dictionary, list2))
				{
					string xml = item[DatabaseSchema.CompatibilityRuleDefinitionColumn] as string;
					XmlDocument xmlDocument = new XmlDocument();
					xmlDocument.LoadXml(xml);
					CmDataReader cmDataReader = new CmDataReader(xmlDocument, Type.EmptyTypes);
					VersionCompatibilityRule object2 = new VersionCompatibilityRule();
					bool flag = cmDataReader.Source.ReadObject<VersionCompatibilityRule>("Rule", object2, false, ref object2);
					// A rule is kept only if the XML read succeeded and its type id, direction and
					// operation flags carry no unknown enum value; other rows are skipped without
					// logging.
					if (flag && object2.ItemTypeId != ItemTypeId.UnknownEnumValue && object2.Direction != VersionCompatibilityDirection.Unknown && (object2.Operations & VersionCompatibilityOperations.UnknownEnumValue) == VersionCompatibilityOperations.None)
					{
						list.Add(object2);
					}
				}
			}
			catch (Exception e)
			{
				// Any failure, such as malformed XML, ends the loop; rules read before it are
				// still returned and the exception is only logged.
				string arg = string.Format(CultureInfo.CurrentCulture, ErrorMessages.CannotLoadCompatibilityRule);
				Log.ErrorFormat("[{0}] {1}\r\n{2}", CommandManager.ConnectionManager.ConnectionId, arg, e.ExtendedMessage(Environment.StackTrace));
			}
			return list;
		}

		private void Insert(VersionCompatibilityRuleType ruleType, IEnumerable<VersionCompatibilityRule> rules, bool skipSchemaCheck)
		{
			var list = rules.ToList();
			// The whole batch is checked before anything is written. One ApplicationToItem rule
			// that grants Write without Hash for a reference version below
			// SchemaVersions.Version72SR0 rejects all of them with NotSupportedException.
			if (list.Any((VersionCompatibilityRule rule) => (rule.Operations & VersionCompatibilityOperations.Write) != 0 && (rule.Operations & VersionCompatibilityOperations.Hash) == 0 && (rule.ReferenceVersion < SchemaVersions.Version72SR0 && ruleType == VersionCompatibilityRuleType.ApplicationToItem)))
			{
				throw new NotSupportedException();
			}
			// When skipSchemaCheck is false and the schema is missing, this returns without
			// writing, leaving only the log entry.
			if (!skipSchemaCheck && !CheckRequiredSchemaAndLogError())
			{
				return;
			}
			IDictionary<DataColumn, object> dictionary = new Dictionary<DataColumn, object>();
			dictionary.Add(DatabaseSchema.CompatibilityRuleTypeColumn, (int)ruleType);
			// One dictionary is reused and its definition entry is overwritten for each rule, so
			// each rule becomes one inserted row.
			dictionary.Add(DatabaseSchema.CompatibilityRuleDefinitionColumn, null);
			foreach (VersionCompatibilityRule item in list)
			{
				CmDataWriter cmDataWriter = new CmDataWriter();
				cmDataWriter.Target.WriteObject("Rule", item);
				string xml = cmDataWriter.XmlDocument.OuterXml;
				dictionary[DatabaseSchema.CompatibilityRuleDefinitionColumn] = xml;
				CommandManager.Insert(dictionary);
			}
		}

		private void DeleteAll(VersionCompatibilityRuleType ruleType)
		{
			IDictionary<DataColumn, object> dictionary = new Dictionary<DataColumn, object>();
			dictionary.Add(DatabaseSchema.CompatibilityRuleTypeColumn, (int)ruleType);
			// Removes every row of this rule type; no schema check is made first.
			CommandManager.Delete(dictionary);
		}

		private bool CheckRequiredSchema()
		{
			// Requires the compatibility table plus both its rule type and definition columns.
			if (CommandManager.PresentDatabaseSchema.ContainsTable(DatabaseSchema.CompatibilityTable.TableName) && CommandManager.PresentDatabaseSchema.ContainsColumn(DatabaseSchema.CompatibilityTable.TableName, DatabaseSchema.CompatibilityRuleTypeColumn.ColumnName) && CommandManager.PresentDatabaseSchema.ContainsColumn(DatabaseSchema.CompatibilityTable.TableName, DatabaseSchema.CompatibilityRuleDefinitionColumn.ColumnName))
			{
				return true;
			}
			return false;
		}

		private bool CheckRequiredSchemaAndLogError()
		{
			bool flag = CheckRequiredSchema();
			if (!flag)
			{
				string message = string.Format(CultureInfo.CurrentCulture, ErrorMessages.CompatibilitySchemaObjectsNotFound, CommandManager.DataVaultName);
				Exception e = new DataAdapterException(message);
				Log.ErrorFormat("[{0}] Load\r\n{1}", CommandManager.ConnectionManager.ConnectionId, e.ExtendedMessage(Environment.StackTrace));
			}
			return flag;
		}
	}
}
