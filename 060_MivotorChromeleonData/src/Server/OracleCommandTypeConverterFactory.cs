/*
 * Maps each application type to an Oracle command type converter. Subclasses supply only the
 * reflection helper and the string converter, so the managed and unmanaged providers share every
 * other mapping.
 */
using System;

namespace Mivotor.Chromeleon.Data.Server
{
	/// <summary>
	/// Base class for command type converter factories for Oracle
	/// </summary>
	internal abstract class OracleCommandTypeConverterFactory : ICommandTypeConverterFactory
	{
		protected abstract OracleReflectionHelper Helper { get; }

		protected abstract ICommandTypeConverter CreateStringConverter();

		/// <summary>
		/// Shared by all instances of every subclass; only its date-time resolution is read.
		/// </summary>
		private static readonly DatabaseAttributes s_Attributes = new OracleOverOdpAttributes();

		public ICommandTypeConverter CreateConverter(System.Type applicationType)
		{
			// Integer and boolean values are all paired with decimal as the command-side type.
			if (applicationType == typeof(int) || applicationType == typeof(long) || applicationType == typeof(bool))
			{
				return new CommandTypeConvertibleTypesConverter(applicationType, typeof(decimal));
			}

			if (applicationType == typeof(string))
			{
				return CreateStringConverter();
			}

			if (applicationType == typeof(byte[]))
			{
				return new CommandTypeOracleBlobConverter(Helper);
			}

			if (applicationType == typeof(double))
			{
				return new CommandTypeOracleDoubleConverter(Helper);
			}

			if (applicationType == typeof(Guid))
			{
				return new CommandTypeGuidToBinaryConverter();
			}

			if (applicationType == typeof(DateTime))
			{
				return new CommandTypeDateTimeWithGranularityConverter(s_Attributes.DateTimeResolution);
			}

			// Any type outside these six checks, for example float, ends here.
			throw new NotSupportedException();
		}
	}
}
