/*
 * Chooses a SQL Server command type converter for each application type. Most types pass through
 * unchanged, while double and DateTime get their own converters.
 */
using System;

namespace Mivotor.Chromeleon.Data.Server
{
	/// <summary>
	/// Provides a factory for SQL server command type converters
	/// </summary>
	internal class SqlServerCommandTypeConverterFactory : ICommandTypeConverterFactory
	{
		private static readonly DatabaseAttributes s_Attributes = new SqlServerOverSqlClientAttributes();

		#region ICommandTypeConverterFactory Members

		public ICommandTypeConverter CreateConverter(Type applicationType)
		{
			// These six types are handed to the command as the same type.
			if (applicationType == typeof(int) || applicationType == typeof(long) ||
				applicationType == typeof(string) || applicationType == typeof(Guid) ||
				applicationType == typeof(bool) || applicationType == typeof(byte[]))
			{
				return new CommandTypeEqualTypesConverter(applicationType);
			}

			if (applicationType == typeof(double))
			{
				return new CommandTypeDoubleConverter();
			}

			if (applicationType == typeof(DateTime))
			{
				// DateTime values are held to the resolution reported by the SQL Server
				// attributes.
				return new CommandTypeDateTimeWithGranularityConverter(s_Attributes.DateTimeResolution);
			}

			throw new System.NotSupportedException();
		}

		#endregion
	}
}
