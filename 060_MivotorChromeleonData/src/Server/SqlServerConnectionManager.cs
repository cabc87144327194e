using System.Data.SqlClient;

namespace Mivotor.Chromeleon.Data.Server
{
	/// <summary>
	/// Shared connection manager for SQL Server implementations
	/// </summary>
	internal class SqlServerConnectionManager : ConnectionManager
	{
		#region Constructors

		/// <summary>
		/// Initializes a new instance of the <see cref="SqlServerConnectionManager"/> class
		/// </summary>
		/// <param name="connectionString">Connection string</param>
		/// <param name="tag">Tag to identify log entries created by the connection</param>
		public SqlServerConnectionManager(string connectionString, string tag)
			: base("System.Data.SqlClient", connectionString, tag)
		{
		}

		#endregion

		#region ConnectionManager

		/// <summary>
		/// Gets the ADO.NET provider identifier
		/// </summary>
		public override string AdoProvider
		{
			// Must match the provider string passed to the base constructor and checked by the
			// connection string filters.
			get
			{ return "System.Data.SqlClient"; }
		}

		/// <summary>
		/// Clears the connection pool
		/// </summary>
		protected override void ClearPoolImplementation()
		{
			// The cast gives null when Connection is not a SqlConnection, and ClearPool is then
			// called with null.
			var sqlConnection = Connection as SqlConnection;
			SqlConnection.ClearPool(sqlConnection);
		}

		#endregion
	}
}
