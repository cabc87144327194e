/*
 * Converter for a CLR type that command parameters use unchanged: the same type is reported as
 * both application type and command type, and values pass through untouched. Null and DBNull are
 * swapped on the way in and out. The double and Oracle BLOB converters derive from it and add
 * checks or provider types.
 */
using System;
using System.Data;
using System.Diagnostics.CodeAnalysis;

namespace Mivotor.Chromeleon.Data.Server
{
    /// <summary>
    /// Converter for application types equal to command parameter types.
    /// </summary>
    [SuppressMessage("Microsoft.Design", "CA1063:ImplementIDisposableCorrectly",
        Justification = "Converters are not disposable.")]
    internal class CommandTypeEqualTypesConverter : CommandTypeConverter
    {
        private readonly Type m_Type;
        private readonly DbType m_DbType;

        #region constructors

        public CommandTypeEqualTypesConverter(Type type)
        {
            // Refusing a null type keeps ApplicationType and CommandType from ever being null.
            if (type == null)
                throw new ArgumentNullException("type");

            m_Type = type;
            // The DbType is worked out once here by the base class's GetDbType and reused for
            // every parameter.
            m_DbType = GetDbType(type);
        }

        #endregion

        #region CommandTypeConverter overrides

        public override Type ApplicationType
        {
            get { return m_Type; }
        }

        public override Type CommandType
        {
            get { return m_Type; }
        }

        public override DbType DbType
        {
            get { return m_DbType; }
        }

        public override object ConvertToDatabase(object value)
        {
            if (value == null)
                return DBNull.Value;

            return value;
        }

        public override object ConvertFromDatabase(object value)
        {
            if (value is DBNull)
                return null;

            return value;
        }

        #endregion
    }
}
