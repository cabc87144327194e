using System;

namespace Mivotor.Chromeleon.Data.Server
{
	/// <summary>
	/// Provides factories for command type converters.
	/// </summary>
	internal static class CommandTypeConverterFactories
	{
		/// <summary>
		/// Returns the factory for command type converters that fit to a specific ADO.NET provider
		/// </summary>
		/// <param name="adoProvider">ADO.NET provider</param>
		/// <returns>Command type converter factory that fits to <paramref name="adoProvider"/></returns>
		public static ICommandTypeConverterFactory GetFactory(string adoProvider)
		{
			// The provider name must match one of the cases exactly, including case; anything else
			// raises NotSupportedException.
			if (adoProvider == null)
			{
				throw new ArgumentNullException("adoProvider");
			}

			switch (adoProvider)
			{
				case "System.Data.SqlClient":
					return new SqlServerCommandTypeConverterFactory();
				// The managed and unmanaged Oracle providers get separate factories because their
				// string converters and reflection helpers differ.
				case "Oracle.ManagedDataAccess.Client":
					return new ManagedOracleCommandTypeConverterFactory();
				case "Oracle.DataAccess.Client":
					return new UnmanagedOracleCommandTypeConverterFactory();
				default:
					// If you get an exception here please update this code.
					throw new NotSupportedException();
			}
		}
	}
}
