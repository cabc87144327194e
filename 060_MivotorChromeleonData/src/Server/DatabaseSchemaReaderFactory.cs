using System;

namespace Mivotor.Chromeleon.Data.Server
{
	/// <summary>
	/// Provides a factory for database schema readers
	/// </summary>
	internal static class DatabaseSchemaReaderFactory
	{
		/// <summary>
		/// Creates the correct schema reader
		/// </summary>
		/// <param name="attributes">Instance of DatabaseAttributes</param>
		/// <returns>Instance of IDatabaseSchemaReader</returns>
		public static IDatabaseSchemaReader CreateSchemaReader(DatabaseAttributes attributes)
		{
			if (attributes == null)
			{
				throw new ArgumentNullException("attributes");
			}

			// The reader type is chosen only from the database system; any other value raises
			// NotSupportedException.
			switch (attributes.DatabaseSystem)
			{
				case DatabaseSystem.SqlServer:
					return new SqlServerOverSqlClientSchemaReader(attributes);
				case DatabaseSystem.Oracle:
					return new OracleOverOdpSchemaReader(attributes);
				default:
					throw new NotSupportedException();
			}
		}
	}
}
