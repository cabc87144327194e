using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Globalization;

namespace Mivotor.Chromeleon.Data.Server
{
    /// <summary>
    /// Identifies an application-side column type, with IsLong marking unbounded strings and byte
    /// arrays; two instances are equal when both the type and the flag match.
    /// </summary>
    class ApplicationDataType
    {
        #region Initialisation

        /// <summary>
        /// Creates a new instance of the <see cref="ApplicationDataType"/> class.
        /// </summary>
        /// <param name="type">
        /// The type of application data.
        /// </param>
        /// <param name="isLong">
        /// true if the data is a long string (BLOB) otherwise false.
        /// </param>
        /// <exception cref="ArgumentNullException">
        /// <paramref name="type"/> is a null reference.
        /// </exception>
        public ApplicationDataType( Type type, bool isLong )
        {
            if( type == null )
                throw new ArgumentNullException( "type" );

            m_Type = type;
            m_IsLong = isLong;
        }

        /// <summary>
        /// Creates a new instance of the ApplicationDataType class.
        /// </summary>
        /// <param name="column">
        /// The column with the application data.
        /// </param>
        /// <exception cref="ArgumentNullException">
        /// <paramref name="column"/> is a null reference.
        /// </exception>
        public ApplicationDataType( DataColumn column )
        {
            if( column == null )
                throw new ArgumentNullException( "column" );

            m_Type = column.DataType;
            m_IsLong = false;

            if( m_Type == typeof( string ) ||
                m_Type == typeof( byte[] ) )
            {
                // MaxLength -1 means the length is unlimited, so only unbounded string or binary
                // columns count as long.
                if( column.MaxLength == -1 )
                    m_IsLong = true;
            }
        }

        #endregion Initialisation

        #region Properties

        /// <summary>
        /// Gets the Type of the application data.
        /// </summary>
        public Type Type
        {
            get
            {
                return m_Type;
            }
        }

        /// <summary>
        /// Gets a flag that indicates whether the data is a long string (BLOB).
        /// </summary>
        public bool IsLong
        {
            get
            {
                return m_IsLong;
            }
        }

        #endregion Properties

        #region Methods

        /// <seealso cref="M:System.Object.Equals" />
        public override bool Equals( object obj )
        {
            ApplicationDataType other = obj as ApplicationDataType;
            return other != null
                && Type == other.Type
                && IsLong == other.IsLong;
        }

        /// <seealso cref="M:System.Object.GetHashCode" />
        public override int GetHashCode()
        {
            int hashCode = Type.GetHashCode();
            // Flipping bits keeps the long and short variants of one type from sharing a hash
            // code.
            if( IsLong )
                hashCode = hashCode ^ 0x5a5a5a5a;

            return hashCode;
        }

        /// <seealso cref="M:System.Object.ToString" />
        public override string ToString()
        {
            return string.Format( CultureInfo.InvariantCulture, "{0}{1}",
                IsLong ? "long " : string.Empty,
                Type
                );
        }

        #endregion Methods

        #region Fields

        private readonly Type m_Type;
        private readonly bool m_IsLong;

        #endregion
    }

    /// <summary>
    /// Base class for converters that translate values between an application type and the type
    /// passed to database commands.
    /// </summary>
    abstract class CommandTypeConverter : ICommandTypeConverter
    {
        #region Initialisation

        protected CommandTypeConverter()
        {
        }

        #endregion Initialisation

        #region Convert

        /// <summary>
        /// Converts an application object into the DB-object.
        /// </summary>
        /// <param name="value">
        /// The application object.
        /// </param>
        /// <returns>
        /// The DB-object
        /// </returns>
        /// <remarks>
        /// This method is called before executing SQL commands.
        /// It converts user values into DB-supported ones.
        /// </remarks>
        public abstract object ConvertToDatabase( object value );

        /// <summary>
        /// Converts a DB-object into the application object.
        /// </summary>
        /// <param name="value">
        /// The DB-object.
        /// <remarks>
        /// This method is called after execution of SQL commands.
        /// It converts DB-supported values back into user values.
        /// </remarks>
        /// </param>
        /// <returns>
        /// The application object
        /// </returns>
        public abstract object ConvertFromDatabase( object value );

        #endregion Convert

        #region Properties

        /// <summary>
        /// Gets the Type of application objects the converter handles.
        /// </summary>
        public abstract Type ApplicationType { get; }

        /// <summary>
        /// Gets the Type of DB-objects the converter handles.
        /// </summary>
        public abstract Type CommandType { get; }

        /// <summary>
        /// Gets the DbType for DB-objects.
        /// </summary>
        public abstract DbType DbType { get; }

        #endregion Properties

        #region Methods

        /// <seealso cref="M:System.Object.ToString" />
        public override string ToString()
        {
            return string.Format( CultureInfo.InvariantCulture,
                    "{0} Type:{1} CommandType:{2} DbType:{3}",
                    GetType().Name,
                    ApplicationType.Name,
                    CommandType.Name,
                    DbType
                    );
        }

        #endregion Methods

        #region Fields

        /// <summary>
        /// Command types a DbType can be derived from; any other command type makes GetDbType throw
        /// ArgumentException.
        /// </summary>
        private static readonly Dictionary<System.Type, DbType> s_DbTypes = new Dictionary<System.Type, DbType>
    {
      { typeof( bool ), DbType.Boolean  },
      { typeof( int ), DbType.Int32 },
      { typeof( long ), DbType.Int64 },
      { typeof( decimal ), DbType.Decimal },
      { typeof( double ), DbType.Double },
      { typeof( Guid ), DbType.Guid  },
      { typeof( string ), DbType.String },
      { typeof( DateTime ), DbType.DateTime },
      { typeof( byte[] ), DbType.Binary },
      };

        #endregion

        /// <summary>
        /// Does nothing by default; derived converters can override it to set a provider-specific
        /// type on the parameter.
        /// </summary>
        public virtual void SetProviderType( IDbDataParameter parameter ) { }


        /// <summary>
        /// Creates the converter for the given application and command types.
        /// </summary>
        public static CommandTypeConverter CreateConverter( ConnectionManager connection, Type applicationType, Type commandType, DatabaseAttributes attributes )
        {
            if( connection == null )
                throw new System.ArgumentNullException( "connection" );
            if( applicationType == null )
                throw new System.ArgumentNullException( "applicationType" );
            if( commandType == null )
                throw new System.ArgumentNullException( "commandType" );
            if( attributes == null )
                throw new System.ArgumentNullException( "attributes" );

            // both types are equal, so use an equal types commands converter:
            if( applicationType == commandType )
            {
                // use OraComConvert if both types are equal and string
                if( applicationType == typeof( string ) && attributes.DatabaseSystem == DatabaseSystem.Oracle )
                    return new CommandTypeOracleStringConverter( connection.ProviderHelper as OracleProviderHelper );

                // use OraComConvert if both types are equal and binary
                else if( applicationType == typeof( byte[] ) && attributes.DatabaseSystem == DatabaseSystem.Oracle )
                    return new CommandTypeOracleBlobConverter( connection.ProviderHelper as OracleProviderHelper );

                else if( applicationType == typeof( string ) && attributes.DatabaseSystem == DatabaseSystem.PostgreSql )
                    return new CommandTypePostgreSqlStringConverter( connection.ProviderHelper as PostgreSqlProviderHelper );

                else if( applicationType == typeof( DateTime ) )
                    return new CommandTypeDateTimeWithGranularityConverter( attributes.DateTimeResolution );

                // use Oracle or Default if type is double
                else if( applicationType == typeof( double ) && attributes.DatabaseSystem == DatabaseSystem.Oracle )
                    return new CommandTypeOracleDoubleConverter( connection.ProviderHelper as OracleProviderHelper );

                else if( applicationType == typeof( double ) )
                    return new CommandTypeDoubleConverter();
                else
                    return new CommandTypeEqualTypesConverter( applicationType );
            }

            if( applicationType == typeof( Guid ) && commandType == typeof( byte[] ) )
                return new CommandTypeGuidToBinaryConverter();

            // make an convertible types converter
            if( typeof( IConvertible ).IsAssignableFrom( applicationType )
              && typeof( IConvertible ).IsAssignableFrom( commandType ) )
            {
                return new CommandTypeConvertibleTypesConverter( applicationType, commandType );
            }

            throw new System.NotSupportedException();
        }

        protected static DbType GetDbType( Type commandType )
        {
            if( commandType == null )
                throw new System.ArgumentNullException( "commandType" );

            DbType value;
            if( !s_DbTypes.TryGetValue( commandType, out value ) )
                throw new System.ArgumentException();

            return value;
        }
    }

    /// <summary>
    /// Keeps one converter per application type, taken from the type mappings.
    /// </summary>
    class CommandTypeConverters
    {
        #region Initialisation

        public CommandTypeConverters( ConnectionManager connection, DatabaseTypeInformation typeInformation, DatabaseAttributes attributes )
        {
            if( connection == null )
                throw new System.ArgumentNullException( "connection" );

            if( typeInformation == null )
                throw new System.ArgumentNullException( "typeInformation" );

            if( attributes == null )
                throw new System.ArgumentNullException( "attributes" );

            Converters = new Dictionary<Type, CommandTypeConverter>();
            List<Type> handledTypes = new List<Type>();

            foreach( DatabaseTypeMapping iter in typeInformation.TypeMappings )
            {
                // Only the first mapping listed for an application type is used; later mappings
                // for that type are ignored.
                if( !handledTypes.Contains( iter.ApplicationType ) )
                {
                    CommandTypeConverter converter = CommandTypeConverter.CreateConverter( connection, iter.ApplicationType, iter.CommandType, attributes );
                    Converters.Add( iter.ApplicationType, converter );
                    handledTypes.Add( iter.ApplicationType );
                };
            }
        }

        #endregion Initialisation

        #region Methods

        /// <summary>
        /// Gets the converter for the given application type.
        /// </summary>
        /// <param name="applicationType">
        /// The type of application objects.
        /// </param>
        /// <returns>
        /// The CommandTypeConverter for the given application type
        /// </returns>
        /// <exception cref="ArgumentNullException">
        /// <paramref name="applicationType" /> is a null reference.
        /// </exception>
        /// <exception cref="ArgumentException">
        /// The converter for <paramref name="applicationType" /> isn't registered.
        /// </exception>
        public CommandTypeConverter GetConverter( Type applicationType )
        {
            if( applicationType == null )
                throw new System.ArgumentNullException( "applicationType" );

            CommandTypeConverter converter;
            if( !Converters.TryGetValue( applicationType, out converter ) )
                throw new System.ArgumentException();

            return converter;
        }

        #endregion Methods

        #region Properties

        IDictionary<Type, CommandTypeConverter> Converters { get; set; }

        #endregion
    }

    /// <summary>
    /// Converts between two IConvertible types with Convert.ChangeType in both directions. Null
    /// maps to DBNull and back, and an impossible or overflowing conversion throws.
    /// </summary>
    class CommandTypeConvertibleTypesConverter : CommandTypeConverter
    {
        #region Initialisation

        public CommandTypeConvertibleTypesConverter( Type applicationType, Type commandType )
        {
            if( applicationType == null )
                throw new System.ArgumentNullException( "applicationType" );

            if( commandType == null )
                throw new System.ArgumentNullException( "commandType" );

            if( !typeof( IConvertible ).IsAssignableFrom( applicationType ) )
                throw new System.ArgumentException();

            if( !typeof( IConvertible ).IsAssignableFrom( commandType ) )
                throw new System.ArgumentException();

            m_ApplicationType = applicationType;
            m_CommandType = commandType;
            // Throws ArgumentException for a command type that has no DbType entry, so such a
            // converter is never built.
            m_DbType = GetDbType( m_CommandType );
        }

        #endregion Initialisation

        #region Convert

        /// <seealso cref="CommandTypeConverter.ConvertToDatabase" />
        public override object ConvertToDatabase( object value )
        {
            if( value == null )
                return DBNull.Value;

            // ChangeType here uses the invariant culture, so converting text to or from numbers
            // does not depend on the thread's culture.
            return Convert.ChangeType( value, CommandType, CultureInfo.InvariantCulture );
        }

        /// <seealso cref="CommandTypeConverter.ConvertFromDatabase" />
        public override object ConvertFromDatabase( object value )
        {
            if( value is DBNull )
                return null;

            return Convert.ChangeType( value, ApplicationType, CultureInfo.InvariantCulture );
        }

        #endregion Convert

        #region Properties

        /// <seealso cref="CommandTypeConverter.ApplicationType" />
        public override Type ApplicationType
        {
            get
            {
                return m_ApplicationType;
            }
        }

        /// <seealso cref="CommandTypeConverter.CommandType" />
        public override Type CommandType
        {
            get
            {
                return m_CommandType;
            }
        }

        /// <seealso cref="CommandTypeConverter.DbType" />
        public override DbType DbType
        {
            get
            {
                return m_DbType;
            }
        }

        #endregion Properties

        #region Fields

        private readonly Type m_ApplicationType;
        private readonly Type m_CommandType;
        private readonly DbType m_DbType;

        #endregion
    }
}
