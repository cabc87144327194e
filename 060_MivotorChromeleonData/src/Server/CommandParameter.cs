/*
 * Holds one named command parameter and converts it to database form when it is built. A
 * CommandTypeConverter is chosen from the declared type, enum values are first reduced to their
 * underlying number, and the converted value, command type and DbType are stored.
 * CreateDataParameter later copies these onto a new provider parameter made by the given command
 * and lets the converter set its provider-specific type.
 */
using System;
using System.Data;
using System.Data.Common;
using System.Globalization;


namespace Mivotor.Chromeleon.Data.Server
{
    class CommandParameter
    {
        /// <summary>
        /// Infers the parameter type from the runtime type of value, so a null value throws
        /// ArgumentNullException here; a null value needs the four-argument constructor with an
        /// explicit type.
        /// </summary>
        public CommandParameter(CommandTypeConverters converters, string name, object value)
            : this(converters, name, value, GetTypeFromValue(value))
        {
        }

        public CommandParameter(CommandTypeConverters converters, string name, object value, Type type)
        {
            if (converters == null)
            {
                throw new ArgumentNullException("converters");
            }
            if (string.IsNullOrEmpty(name))
            {
                throw new Exceptions.StringArgumentNullOrEmptyException("name");
            }
            if (type == null)
            {
                throw new ArgumentNullException("type");
            }

            // Set the stored members
            Name  = name;
            Value = value;
            Type  = type;

            // Use the converters to map the members to database format
            Converter = converters.GetConverter(type);
            // An enumeration value is written as its number: SqlClient does that itself, other
            // providers (Npgsql) refuse an enum object for a number column.
            object databaseValue = Value;
            // For example, an enum member backed by int with value 3 becomes the boxed int 3
            // before the converter sees it, while Value and Type still keep the enum.
            if (databaseValue is Enum)
            {
                databaseValue = Convert.ChangeType(databaseValue, Enum.GetUnderlyingType(databaseValue.GetType()), CultureInfo.InvariantCulture);
            }
            CommandValue = Converter.ConvertToDatabase(databaseValue);
            CommandType = Converter.CommandType;
            DbType = Converter.DbType;
        }

        public string Name { get; private set; }

        public object Value { get; private set; }

        public Type Type { get; private set; }

        public object CommandValue { get; private set; }

        public Type CommandType { get; private set; }

        public DbType DbType { get; private set; }

        public IDbDataParameter CreateDataParameter(IDbCommand command)
        {
            IDbDataParameter parameter = command.CreateParameter();

            parameter.ParameterName = this.Name;
            parameter.DbType = this.DbType;
            parameter.Value = this.CommandValue;

            // Runs after DbType and Value are assigned, so whatever provider-specific type the
            // converter applies is set on top of the generic DbType.
            this.Converter.SetProviderType(parameter);

            return parameter;
        }

        /// <summary>
        /// Reports the original Value and Type, not the converted CommandValue, so the text shows
        /// what the caller passed in.
        /// </summary>
        public override string ToString()
        {
            return string.Format(
                       CultureInfo.InvariantCulture,
                       "Name=\"{0}\" Value=\"{1}\" Type=\"{2}\"",
                       this.Name,
                       this.Value,
                       this.Type);
        }

        CommandTypeConverter Converter { get; set; }

        static Type GetTypeFromValue(object value)
        {
            if (value == null)
            {
                throw new ArgumentNullException("value");
            }

            return value.GetType();
        }
    }
}
