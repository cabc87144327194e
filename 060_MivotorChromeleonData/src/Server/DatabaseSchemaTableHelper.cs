using System;
using System.Data;
using System.Globalization;
using Mivotor.Chromeleon.Data.Common;



namespace Mivotor.Chromeleon.Data.Server
{
	/// <summary>
	/// Helps to produce information about a connection by using the DatabaseSchemaTable.
	/// </summary>
	internal class DatabaseSchemaTableHelper
	{
		#region Construction
		/// <summary>
		/// The information table is read once, here; later calls return values from this snapshot.
		/// </summary>
		public DatabaseSchemaTableHelper(ConnectionManager connection)
		{
			if(connection == null)
				throw new ArgumentNullException("connection");
			
			m_InfoTable = connection.GetSchema(DataSourceInformationSchemaName);
		}
		#endregion

		#region Private Constants

		private const string DataSourceInformationSchemaName = "DataSourceInformation";

		private const string DataSourceProductNameColumnName      = "DataSourceProductName";
		private const string DataSourceProductVersionColumnName   = "DataSourceProductVersion";
		private const string DataSourceProductVersionNormalizedColumnName = "DataSourceProductVersionNormalized";

		#endregion

		#region Public Methods
	
		/// <summary>
		/// Gets the product name from the database for this connection.
		/// </summary>
		/// <returns>The database's product name.</returns>
		public string GetProductName()
		{
			return GetInformationString(InfoTable, DataSourceProductNameColumnName);
		}

		/// <summary>
		/// Gets the product version from the database for this database connection.
		/// </summary>
		/// <returns>The database's product version.</returns>
		public string GetProductVersion()
		{
			return GetInformationString(InfoTable, DataSourceProductVersionColumnName);
		}

		/// <summary>
		/// Gets the product version normalized from the database for this database connection.
		/// </summary>
		/// <returns>The database's product version normalized.</returns>
		public string GetProductVersionNormalized()
		{
			return GetInformationString(InfoTable, DataSourceProductVersionNormalizedColumnName);
		}

		#endregion

		#region Private Properties
		private DataTable InfoTable
		{
			get { return m_InfoTable; }
		}
		#endregion

		#region Private Methods
		private static object GetInformationObject(DataTable infoTable, string columnName)
		{
			if(!infoTable.Columns.Contains(columnName))
				throw new InvalidOperationException(
					String.Format(CultureInfo.CurrentCulture, ErrorMessages.CannotGetPieceOfDatabaseInformation, columnName));
			
			// Reads only the first row; an empty table throws here instead of giving an empty
			// value.
			return infoTable.Rows[0][columnName];
		}

		private static string GetInformationString(DataTable infoTable, string columnName)
		{
			object information = GetInformationObject(infoTable, columnName);
			// A DBNull value comes back as an empty string, so callers never receive null.
			if(information is DBNull)
			{
				information = String.Empty;
			}

			// Any other non-string value throws with the column and actual type named in the
			// message.
			if(!(information is string))
				throw new InvalidOperationException(
					String.Format(CultureInfo.CurrentCulture, ErrorMessages.DatabaseInformationUnexpectedType, columnName, information.GetType().Name, typeof(string).Name));
			
			return (string)information;
		}
		#endregion

		#region Private Fields

		private readonly DataTable m_InfoTable;

		#endregion
	}
}
