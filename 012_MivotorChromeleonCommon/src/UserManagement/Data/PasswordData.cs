/*
 * Holds a user's password state: current and older stored hashes, last change time, change
 * interval, lock and change flags, an LDAP flag and a wrong-try counter. The fields carry fixed
 * member names and protobuf tags and are serialized directly, so the properties are views. Derived
 * properties let CantBeChanged override both the must-change flag and expiry. Static helpers build
 * hash strings, with a two-letter type code and a colon in front for the derived form, read that
 * code back, and rehash entries whose code marks plain text. The formatted WriteTo writes a
 * numeric hash of the stored hash, never the hash text.
 */
using System;
using System.Linq;
using System.Text;
using Mivotor.Common.Serialization;
using System.ComponentModel;
using System.Security.Cryptography;
using ProtoBuf;

namespace Mivotor.Chromeleon.Common.UserManagement.Data
{
  /// <summary>
  /// SkipConstructor=true means protobuf deserialization runs neither constructors nor field
  /// initializers, so absent string or TimeRange fields stay null; the property getters replace
  /// those nulls on first read.
  /// </summary>
  [CmDataContract, ProtoContract(UseProtoMembersOnly=true, SkipConstructor=true)]
  public class PasswordData : ICmFormattedSerializable
  {
    /// <summary>
    /// Type codes are exactly two characters because GetPasswordHashTypeCode looks for the colon at
    /// index 2.
    /// </summary>
    public const string PASSWORDHASH_TYPECODE_PBKDF2 = "P2";
    public const string PASSWORDHASH_TYPECODE_PLAINTEXT = "PT";
    public const string INVALID_PASSWORD = "XX:invalidPwd";
    #region Data:
    // don't change these values: these names match the attribute names in the backing store (xml/protocol files),
    // they are used by *reflective* serialization and also 
    // in XmlPropertiesStore.NATIVE_PROPERTY_STORE and TemplatePropertiesStore.NATIVE_PROPERTY_STORE 
#pragma warning disable 0414        
    [ ProtoMember( 1 ), CmDataMember( MemberName = "LastChanged" )]
    private DateTime m_LastChangeTime = DateTime.MinValue; 

    [ ProtoMember( 2 ), CmDataMember( MemberName = "Password" )]
    private string m_PasswordHashOld = string.Empty;    

    [ ProtoMember( 3 ), CmDataMember( MemberName = "PasswordHash" )]
    private string m_PasswordHash = string.Empty;

    [ ProtoMember( 4 ), CmDataMember( MemberName = "ChangeInterval" )]
    private TimeRange m_ChangeInterval;

    [ ProtoMember( 5 ), CmDataMember( MemberName = "IsLocked" )]
    private bool m_IsLocked;

    [ ProtoMember( 6 ), DefaultValue(false), CmDataMember( MemberName = "CantBeChanged" )]
    private bool m_CantBeChanged;

    [ ProtoMember( 7 ), CmDataMember( MemberName = "MustBeChanged" )]
    private bool m_MustBeChanged;

    [ CmDataMember( MemberName = "DontUseLDAP" ), ProtoMember( 8 ) ]
    private bool m_DontUseLDAP;

    [ ProtoMember( 9 ), DefaultValue( 0 ), CmDataMember( MemberName = "WrongTries" )]
    private int m_WrongTries;
#pragma warning restore 0414        
    #endregion

    #region Construction and Destruction:

    public PasswordData()
    {
    }

    /// <summary>
    /// The source must not be null because its fields are read directly; reading
    /// other.ChangeInterval may also create a TimeRange on the source.
    /// </summary>
    public PasswordData( PasswordData other )
    {
      m_LastChangeTime = other.m_LastChangeTime;
      m_PasswordHash = other.m_PasswordHash;
      m_PasswordHashOld = other.m_PasswordHashOld;

      m_ChangeInterval = other.ChangeInterval;
      m_IsLocked = other.IsLocked;
      m_CantBeChanged = other.m_CantBeChanged;
      m_MustBeChanged = other.MustBeChanged;
      m_WrongTries = other.WrongTries;
      m_DontUseLDAP = other.m_DontUseLDAP;
    }

    #endregion

    #region Public Properties:

    /// <summary>
    /// Time when the password was last changed.
    /// </summary>
    public DateTime LastChangeTime
    {
      get
      {
        return m_LastChangeTime;
      }
      set
      {
        m_LastChangeTime = value;
      }
    }

    /// <summary>
    /// Returns the hash value of the password (only special users).
    /// public for serialisation purposes
    /// </summary>
    public string PasswordHashOld
    {
      get
      {
        // Replaces a null field with an empty string on read, so callers never see null.
        if ( m_PasswordHashOld == null )
        {
          m_PasswordHashOld = string.Empty;
        }
        return m_PasswordHashOld;
      }

      set
      {
        m_PasswordHashOld = value;
      }
    }

    /// <summary>
    /// Assigns the hash value of the password (clear text, due to backwards compatibility).
    /// public for serialisation purposes
    /// </summary>
    public string PasswordHash
    {
      get
      {
        if ( m_PasswordHash == null )
        {
          m_PasswordHash = string.Empty;
        }
        return m_PasswordHash;
      }
      set
      {
        m_PasswordHash = value;
      }
    }

    /// <summary>
    /// Gets the "no time" value for password change times (Minimum DateTime value).
    /// </summary>
    public static DateTime NoPasswordChangeTime
    {
      get
      {
        return DateTime.MinValue;
      }
    }

    /// <summary>
    /// Time interval after which the passwort must be changed.
    /// </summary>
    public TimeRange ChangeInterval
    {
      get
      {
        // Creates a TimeRange on first read, so ExpireTime and WriteTo always have an interval to
        // work with.
        if ( m_ChangeInterval == null )
        {
          m_ChangeInterval = new TimeRange();
        }
        return m_ChangeInterval;
      }
      set
      {
        m_ChangeInterval = value;
      }
    }
    
    /// <summary>
    /// True if the user account is locked.
    /// </summary>
    public bool IsLocked
    {
      get
      {
        return m_IsLocked;
      }
      set
      {
        m_IsLocked = value;
      }
    }

    /// <summary>
    /// True if the password must be changed at next logon.
    /// </summary>
    public bool MustBeChanged
    {
      get
      {
        // CantBeChanged takes precedence, so the stored flag is reported only while the password
        // may be changed.
        if ( CantBeChanged )
        {
          return false;
        }
        else
        {
          return m_MustBeChanged;
        }
      }
      set
      {
        m_MustBeChanged = value;
      }
    }

    /// <summary>
    /// True if the password can not be changed by the user.
    /// </summary>
    public bool CantBeChanged
    {
      get
      {
        return m_CantBeChanged;
      }
      set
      {
        m_CantBeChanged = value;
      }
    }

    /// <summary>
    /// True if an expire / change interval is specified.
    /// </summary>
    public bool PasswordMayExpire
    {
      get
      {
        if ( CantBeChanged )
        {
          return false;
        }
        else
        {
          return ChangeInterval.Type != TimeRangeType.Unlimited;
        }
      }
    }

    /// <summary>
    /// Time when the password expires, if applicable, or infinity (DateTime.MaxValue) if it does both not apply.
    /// </summary>
    public DateTime ExpireTime
    {
      get
      {
        // MaxValue means the password never expires, either because it cannot be changed or
        // because the interval is unlimited.
        if ( CantBeChanged || ChangeInterval.Type == TimeRangeType.Unlimited )
        {
          return DateTime.MaxValue;
        }
        else
        {
          return ChangeInterval.AddTo( LastChangeTime );
        }
      }
    }

    /// <summary>
    /// True if the password has expired according to the password change policy.
    /// </summary>
    public bool IsExpired
    {
      get
      {
        if ( !PasswordMayExpire )
        {
          return false;
        }
        else
        {
          // Compares with local DateTime.Now, so LastChangeTime is treated as a local time.
          return ExpireTime < DateTime.Now;
        }
      }
    }

    /// <summary>
    /// Number of consecutive wrong login attempts since last valid login.
    /// </summary>
    public int WrongTries
    {
      get
      {
        return m_WrongTries;
      }
      set
      {
        m_WrongTries = value;
      }
    }

    public bool UseLDAP
    {
      get
      {
        // Stored inverted, so the default false field means LDAP is used unless turned off.
        return !m_DontUseLDAP;
      }
      set
      {
        m_DontUseLDAP = !value;
      }
    }

    #endregion

    public static string ComputePasswordHashOld( string password )
    {
      MD5CryptoServiceProvider md5ServiceProvider = new MD5CryptoServiceProvider();

      // Encoding.Default is the machine's default code page, so non-ASCII passwords can hash
      // differently across machines; the 16-byte digest becomes 32 uppercase hex characters with
      // no type code.
      byte[] bytePassword = System.Text.Encoding.Default.GetBytes( password );
      byte[] bytePasswordHash = md5ServiceProvider.ComputeHash( bytePassword );

      System.Text.StringBuilder sbPasswordHash = new System.Text.StringBuilder();
      for ( int i = 0; i < bytePasswordHash.Length; i++ )
      {
        sbPasswordHash.Append( bytePasswordHash[i].ToString( "X2" ) );
      }

      return sbPasswordHash.ToString();
    }

    public static string ComputePasswordHash( string password, Guid salt )
    {
      // The Guid's 16 bytes serve as the salt, so verifying a password needs the same Guid.
      byte[] saltBytes = salt.ToByteArray();
      int workFactor = 1000;

      // Null is hashed as the empty string, so both inputs give the same result.
      if ( password == null )
      {
        password = string.Empty;
      }

      using ( Rfc2898DeriveBytes derivedBytes = new Rfc2898DeriveBytes( password, saltBytes, workFactor ) )
      {
        // 32 derived bytes become 64 hex characters, so the result is "P2:" plus 64 characters, 67
        // in all.
        byte[] derived = derivedBytes.GetBytes( 32 );
        System.Text.StringBuilder builder = new System.Text.StringBuilder();
        for ( int i = 0; i < derived.Length; i++ )
        {
          builder.Append( derived[i].ToString( "X2" ) );
        }
        return PASSWORDHASH_TYPECODE_PBKDF2 + ":" + builder.ToString();
      }
    }

    public static string GetPasswordHashTypeCode( string passwordHash )
    {
      string rest;
      return GetPasswordHashTypeCode(passwordHash ,out rest);
    }

    public static string GetPasswordHashTypeCode( string passwordHash, out string rest)
    {
      // rest starts as the whole input, so it is returned unchanged whenever no type code is
      // found.
      rest = passwordHash;
      if( string.IsNullOrEmpty( passwordHash ) )
      {
        return string.Empty;
      }
      if( passwordHash.Length< 3)
      {
        return string.Empty;
      }
      // For example "PT:secret" returns "PT" with rest "secret", while "abc", or a 32-character
      // hex hash with no colon at index 2, returns an empty code.
      if( passwordHash[2] != ':' )
      {
        return string.Empty;
      }
      rest = passwordHash.Substring( 3 );
      return passwordHash.Substring( 0, 2 );
    }

    /// <summary>
    /// Ensures that the password hash is secure. If it is not, it will re-hash using the supplied GUID.
    /// </summary>
    /// <param name="passwordHash">The current (possibly insecure) password.</param>
    /// <param name="salt">A salt to apply in the new (hopefully) secure hash.</param>
    /// <returns>The secure hash.</returns>
    public static string UpdatePasswordHash(string passwordHash, Guid salt)
    {
      string tmp;

      string typeCode = GetPasswordHashTypeCode( passwordHash, out tmp );
      // Anything not coded as plain text, including empty input, derived hashes and
      // INVALID_PASSWORD, is returned unchanged.
      if ( typeCode != PASSWORDHASH_TYPECODE_PLAINTEXT )
      {
        return passwordHash;
      }
      // Hashes only the text after the prefix, so "PT:secret" becomes
      // ComputePasswordHash("secret", salt).
      return ComputePasswordHash( tmp, salt );
    }
    
    #region Serialization

    public void WriteTo( ICmFormattedSerializationTarget target )
    {
      // adding this if because when the password is no longer valid due to domain changes
      // we want to inspire a hash collision and write a valid xml, and get a bogus password when we read
      if ( m_PasswordHash != INVALID_PASSWORD ) // don't serialize a bogus password
      {
        // Prefers the current hash over the older one and writes 0 when both are empty; the value
        // is string.GetHashCode of the stored text.
        long hash = 0;
        if ( !string.IsNullOrEmpty( m_PasswordHash ) )
        {
          hash = m_PasswordHash.GetHashCode();
        }
        else if ( !string.IsNullOrEmpty( m_PasswordHashOld ) )
        {
          hash = m_PasswordHashOld.GetHashCode();
        }

        target.WriteHashValue( "Password", hash );
      }
      // The remaining properties are written even when the password entry itself is skipped.
      target.WriteProperty( "ChangeInterval", ChangeInterval.ToString() );
      target.WriteYesNo( "IsLocked", IsLocked );
      target.WriteYesNo( "CantBeChanged", CantBeChanged );
      // Written through the property, so it is "no" whenever CantBeChanged is true, whatever the
      // stored flag says.
      target.WriteYesNo( "MustBeChanged", MustBeChanged );
      // Writes the inverse of UseLDAP, matching the stored field's meaning.
      target.WriteYesNo( "DontUseLDAP", !UseLDAP );
      // The key here is "WrongAttempts", while the stored member name is "WrongTries".
      target.WriteProperty( "WrongAttempts", WrongTries.ToString() );
    }

    #endregion
  }
}
