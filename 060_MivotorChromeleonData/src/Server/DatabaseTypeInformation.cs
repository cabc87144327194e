using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.Linq;
using Mivotor.Chromeleon.Data.Common;



namespace Mivotor.Chromeleon.Data.Server
{
	/// <summary>
	/// This class describes how to map application types to
	/// database-specific types. It will be created through the
	/// SchemaManager instance which is unique for each connection.
	/// The SchemaManager, when given an application type, must
	/// be able to produce a database-specific type to produce a column.
	/// </summary>
	/// <remarks>
	/// This class is at the moment informed with information from the database,
	/// in a simplistic way.
	/// <para>
	/// Note that there are way more application than database types which
	/// is why this class maps from an a small number of application types
	/// to a larger number of database types.
	/// </para>
	/// </remarks>
	internal class DatabaseTypeInformation
	{
		#region Construction
		/// <summary>
		/// Initializes the instance, making it ready to return connection-specific type information.
		/// </summary>
		/// <param name="attributes">The database attributes.</param>
		/// <param name="schema">The database schema.</param>
		/// <remarks>To construct this type, the schema must already be loaded with the database schema.</remarks>
		public DatabaseTypeInformation(DatabaseAttributes attributes, Schema schema)
		{
			if (attributes == null)
				throw new ArgumentNullException("attributes");
			
			if (schema == null)
				throw new ArgumentNullException("schema");
		
			Initialize(attributes, schema);
		}
		#endregion

		#region Public Methods
		public IEnumerable<DatabaseTypeMapping> TypeMappings
		{
			get { return TypeDictionary.Values; }
		}

		public DatabaseTypeMapping GetTypeMapping(DataColumn column)
		{
			if (column == null)
				throw new ArgumentNullException("column");

			ApplicationDataType type = new ApplicationDataType(column);
			return GetTypeMapping(type);
		}
		#endregion Public Methods

		#region Private Properties

		private IDictionary<ApplicationDataType, DatabaseTypeMapping> TypeDictionary
		{
			get { return m_TypeDictionary; }
		}


		#endregion Private Properties
		#region Private Methods

		// Name of the extended column property holding the database column type.
		private const string ColumnTypePropertyName = "ColumnType";

		// Dictionary of example columns per ApplicationDataType (this is used when there are more than one mapping per type)
		private static readonly Dictionary<ApplicationDataType, DataColumn> s_ExampleColumns =
			new Dictionary<ApplicationDataType, DataColumn>
				{{new ApplicationDataType(typeof(DateTime), false), DatabaseSchema.TransactionStartTimeColumn},
				 {new ApplicationDataType(typeof(string), true), DatabaseSchema.ItemQueryXmlDataColumn},
				 {new ApplicationDataType(typeof(byte[]), true), DatabaseSchema.VersionDisplaySettingsColumn}};

		// List of required type-mappings to create a type mapping dictionary
		private static readonly List<ApplicationDataType> s_RequiredTypes =
			new List<ApplicationDataType>
				{
					new ApplicationDataType (typeof(int), false),
					new ApplicationDataType (typeof(long), false),
					new ApplicationDataType (typeof(string), false),
					new ApplicationDataType (typeof(string), true),
					new ApplicationDataType (typeof(Guid), false),
					new ApplicationDataType (typeof(bool), false),
					new ApplicationDataType (typeof(double), false),
					new ApplicationDataType (typeof(DateTime), false),
					new ApplicationDataType (typeof(byte[]), true)
				};
		// The list of required types
		public static IList<ApplicationDataType> RequiredTypes
		{
			get { return s_RequiredTypes; }
		}

		/// <summary>
		/// Every required type must have at least one supported mapping, otherwise mappings[0]
		/// throws. Add throws on duplicate required types.
		/// </summary>
		private void Initialize(DatabaseAttributes attributes, Schema schema)
		{
			foreach (ApplicationDataType dbType in RequiredTypes)
			{
				List<DatabaseTypeMapping> mappings =
					attributes.SupportedTypeMappings.Where(
						mapping =>
						mapping.ApplicationType == dbType.Type &&
						mapping.IsLong == dbType.IsLong).ToList();
				
				// With several candidates and an example column, the type already used by that
				// column in the existing database wins, so new columns match old ones.
				if (mappings.Count > 1)
				{
					// We have multiple choises, see if we find one from the first column we match
					DataColumn exampleColumn;
					if (ExampleColumns.TryGetValue(dbType, out exampleColumn))
					{
						// We have an example column
						DatabaseTypeMapping mapping = FindUsedTypeMapping(dbType, exampleColumn, mappings, schema);
						TypeDictionary.Add(dbType, mapping);						
						continue;
					}
				}
				
				TypeDictionary.Add(dbType, mappings[0]);
			}
		}

		private static DatabaseTypeMapping FindUsedTypeMapping(ApplicationDataType applicationType, DataColumn referenceColumn, IList<DatabaseTypeMapping> supportedMappings, Schema schema)
		{
			// If the example table is not in the schema yet, e.g. a new database, the first
			// supported mapping is used.
			if (schema.DataSet.Tables.Contains(referenceColumn.Table.TableName))
			{
				DataTable existingTable = schema.DataSet.Tables[referenceColumn.Table.TableName];
				// The column is assumed present once its table exists; a missing column would make
				// the next line throw.
				DataColumn existingColumn = existingTable.Columns[referenceColumn.ColumnName];
				string typeName = existingColumn.ExtendedProperties[ColumnTypePropertyName] as string;
				// Can return null when the stored type name matches none of the candidates, and
				// that null is then stored in the dictionary.
				DatabaseTypeMapping usedMapping = supportedMappings.FirstOrDefault(
					mapping =>
					mapping.ApplicationType == applicationType.Type &&
					mapping.IsLong == applicationType.IsLong &&
					0 == String.Compare(mapping.DatabaseTypeName, typeName, StringComparison.OrdinalIgnoreCase));
				return usedMapping;
			}
			
			return supportedMappings[0];
		}

		// Gets database type to use in the connection associated with the schema manager by the
		// given application type.
		private DatabaseTypeMapping GetTypeMapping(ApplicationDataType type)
		{
			DatabaseTypeMapping mapping;
			bool isMapped = TypeDictionary.TryGetValue(type, out mapping);
			if(isMapped)
				return mapping;

			// The message adds the long-type note when the requested type is long.
			throw new ArgumentException(String.Format(CultureInfo.CurrentCulture, ErrorMessages.TypeNotSupportedInDatabase, type.Type.Name, (type.IsLong ? ErrorMessages.LongTypeAnnotation : String.Empty)));	
		}
		#endregion

		#region Private Fields

		private readonly Dictionary<ApplicationDataType, DatabaseTypeMapping> m_TypeDictionary = new Dictionary<ApplicationDataType, DatabaseTypeMapping>();

		private Dictionary<ApplicationDataType, DataColumn> ExampleColumns
		{
			get { return s_ExampleColumns; }
		}

		#endregion
	}
}
