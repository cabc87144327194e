/*
 * Describes how one CLR type is stored: the database type name, whether it is the long variant,
 * the type placed in command parameters, and the precision, scale and size used to build the
 * type's DDL name. Instances are immutable and compare by value, with a hash code that agrees with
 * Equals.
 */
using System;

namespace Mivotor.Chromeleon.Data.Server
{
    /// <summary>
    /// This class stores mapping from a CLR type to database type.
    /// It is used when chooses the relevant ADO type to store the column value into the database.
    /// </summary>
    public class DatabaseTypeMapping
    {
        private readonly Type m_ApplicationType;
        private readonly string m_DatabaseTypeName;
        private readonly Type m_CommandType;
        private readonly bool m_IsLong;
		private readonly string m_CreateParameterFormat;

        /// <summary>
        /// The create parameters array of precision, scale and size to create the type.
        /// </summary>
        private readonly object[] m_CreateParameters;

		/// <summary>
		/// Short form for types written without arguments: an empty format and -1 for precision,
		/// scale and size, so CreateName is just the type name.
		/// </summary>
		public DatabaseTypeMapping(Type applicationType, bool isLong, string databaseTypeName, Type commandType)
			: this(applicationType, isLong, databaseTypeName, commandType, string.Empty, -1, -1, -1)
		{
		}

        #region constructors

		public DatabaseTypeMapping(Type applicationType, bool isLong, string databaseTypeName, Type commandType, string createParametersFormat, int precision, int scale, int size)
        {
            if (applicationType == null) throw new ArgumentNullException("applicationType");
			if (databaseTypeName == null) throw new ArgumentNullException("databaseTypeName");
            if (createParametersFormat == null) throw new ArgumentNullException("createParametersFormat");

            // Precision, scale and size are kept in this order because CreateName passes the array
            // straight to string.Format as arguments {0}, {1} and {2}.
            m_CreateParameters = new object[3];
            m_ApplicationType = applicationType;
            m_IsLong = isLong;
            m_DatabaseTypeName = databaseTypeName;
			m_CommandType = commandType;
			m_CreateParameterFormat = createParametersFormat;

            m_CreateParameters[0] = precision;
            m_CreateParameters[1] = scale;
            m_CreateParameters[2] = size;
        }
        #endregion

        #region properties

        public Type ApplicationType
        {
            get { return m_ApplicationType; }
        }

        public bool IsLong
        {
            get { return m_IsLong; }
        }

        public string DatabaseTypeName
        {
            get { return m_DatabaseTypeName; }
        }

        public Type CommandType
        {
            get { return m_CommandType; }
        }

        public string CreateParametersFormat
        {
            get { return m_CreateParameterFormat; }
        }

        public int Precision
        {
            get { return (int)m_CreateParameters[0]; }
        }

        public int Scale
        {
            get { return (int)m_CreateParameters[1]; }
        }

        public int Size
        {
            get { return (int)m_CreateParameters[2]; }
        }

        public string CreateName
        {
            // Examples: NUMBER with "({0}, {1})" and 10, 0, -1 gives "NUMBER(10, 0)"; RAW with
            // "({2})" and size 16 gives "RAW(16)"; an empty format leaves the name alone.
            get { return DatabaseTypeName + string.Format(CreateParametersFormat, m_CreateParameters); }
        }

        public override string ToString()
        {
            // For example, the Oracle long string mapping prints "long String:String:NCLOB".
            return string.Format("{0}{1}:{2}:{3}", IsLong ? "long " : "", ApplicationType.Name, CommandType.Name, CreateName);
        }

		public override int GetHashCode()
        {
            // Uses only part of the fields that Equals compares, which keeps equal mappings on
            // equal hash codes; the command type is mixed in only when it differs from the
            // application type.
            var hc = m_ApplicationType.GetHashCode() ^ m_DatabaseTypeName.GetHashCode() ^ m_IsLong.GetHashCode();

			if (m_CommandType != m_ApplicationType)
				hc ^= m_CommandType.GetHashCode();

            return hc;
        }

        public override bool Equals(object obj)
        {
            var mapping = obj as DatabaseTypeMapping;

            if (mapping == null)
                return false;

            // Database type names and formats are compared ordinally, so NUMBER and number are
            // different mappings.
            return (m_ApplicationType == mapping.m_ApplicationType) &&
                   (m_DatabaseTypeName == mapping.m_DatabaseTypeName) &&
                   (m_CommandType == mapping.m_CommandType) &&
                   (m_IsLong == mapping.m_IsLong) &&
				   (m_CreateParameterFormat == mapping.m_CreateParameterFormat) &&
                   (Precision == mapping.Precision) && 
				   (Scale == mapping.Scale) && 
				   (Size == mapping.Size);
        }
        #endregion
    }
}
