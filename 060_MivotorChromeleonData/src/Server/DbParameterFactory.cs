/*
 * Builds an IDbDataParameter for a CommandParameter. It finds the converter by the parameter's
 * exact Type, and the converter then supplies the DbType, the database value and any
 * provider-specific type.
 */
using System;
using System.Collections.Generic;
using System.Data;

namespace Mivotor.Chromeleon.Data.Server
{
	internal class DbParameterFactory
	{
		public DbParameterFactory(IReadOnlyDictionary<Type, ICommandTypeConverter> converters)
		{
			if (converters == null)
			{
				throw new ArgumentNullException(nameof(converters));
			}

			Converters = converters;
		}

		public IDbDataParameter CreateDataParameter(
		 IDbCommand command,
		 CommandParameter parameter,
		 int offset)
		{
			// Create a parameter

			if (command == null)
			{
				throw new ArgumentNullException(nameof(command));
			}
			if (parameter == null)
			{
				throw new ArgumentNullException(nameof(parameter));
			}

			ICommandTypeConverter converter;
			// A type with no registered converter cannot be sent, so NotSupportedException is
			// thrown.
			if (!Converters.TryGetValue(parameter.Type, out converter))
			{
				throw new NotSupportedException();
			}

			var dataParameter = command.CreateParameter();
			// The name has no marker prefix. The statement text adds that prefix separately.
			dataParameter.ParameterName = ParameterFormatter.FormatName(offset);
			dataParameter.DbType = converter.DbType;
			dataParameter.Value = converter.ConvertToDatabase(parameter.Value);

			// Runs after DbType and Value are set, so anything it sets is applied last.
			converter.SetProviderType(dataParameter);

			return dataParameter;
		}

		private IReadOnlyDictionary<Type, ICommandTypeConverter> Converters { get; set; }
	}
}
