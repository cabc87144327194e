/*
 * Models an organizational unit as a Guid id with a name and a description, serialized by protobuf
 * tags 1 to 3, by ICmSerializable key/value reads and writes, and as formatted properties. The
 * special common unit is recognized only by its id matching UserManagerConst.COMMON_ORG_UNIT_ID,
 * is exposed as one lazily created shared instance, and sorts first under DefaultSortComparer. The
 * Name and Description getters turn null into an empty string, but the fields themselves may hold
 * null after ReadFrom or the three-argument constructor, and Equals compares those raw fields.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using Mivotor.Common.Serialization;
using ProtoBuf;

namespace Mivotor.Chromeleon.Common.UserManagement.Data
{
#region Class OrgUnit

  [ProtoContract( UseProtoMembersOnly=true ), 
  CmDataContract( SerializeDataMember = false )]
  public class OrgUnit : ICmSerializable, ICmFormattedSerializable
  {
    #region Subclasses:
    /// <summary>
    /// Orders nulls first, then the common unit, then all other units by name.
    /// </summary>
    public class DefaultSortComparer : IComparer<OrgUnit>
    {
      public DefaultSortComparer( )
      {
      }

      /// <summary>
      /// Compare two OrgUnit objects.
      /// OrgUnit.CommonOrgUnit is equal to itself and less (lower) than all other OrgUnits.
      /// </summary>
      public int Compare( OrgUnit x, OrgUnit y )
      {
        if ( x == null && y == null )
        {
          return 0;
        }
        else if ( x == null )
        {
          return -1;
        }
        else if ( y == null )
        {
          return 1;
        }
        else if ( x.IsCommonOrgUnit && !y.IsCommonOrgUnit )
        {
          return -1;
        }
        else if ( !x.IsCommonOrgUnit && y.IsCommonOrgUnit )
        {
          return 1;
        }
        else
        {
          // Two common units, or two ordinary units, fall through to a case-insensitive
          // current-culture name compare, so "sales" and "Sales" return 0.
          string xName = x.Name ?? string.Empty;
          string yName = y.Name ?? string.Empty;
          return string.Compare( xName, yName, true, CultureInfo.CurrentCulture );
        }
      }
    }
#endregion

    #region Data:
    /// <summary>
    /// The ProtoMember numbers are the protobuf wire tags; stored data is matched by these numbers,
    /// so they must stay stable.
    /// </summary>
    [ProtoMember(1)]
    private Guid m_Id;

    [ProtoMember(2)]
    private string m_Name;

    [ProtoMember(3)]
    private string m_Description;
    #endregion

    #region Construction and Destruction:

    public OrgUnit( )
    {
      m_Id = Guid.Empty;
      m_Name = string.Empty;
      m_Description = string.Empty;
    }

    /// <summary>
    /// A null source gives the same state as the parameterless constructor.
    /// </summary>
    public OrgUnit( OrgUnit other )
    {
      if ( other == null )
      {
        m_Id = Guid.Empty;
        m_Name = string.Empty;
        m_Description = string.Empty;
      }
      else
      {
        m_Id = other.Id;
        // Name is read through its getter, so null becomes empty, while the description is copied
        // raw and may stay null.
        m_Name = other.Name;
        m_Description = other.m_Description;
      }
    }

    /// <summary>
    /// Ctor only for internal use,
    /// it is in general not clever to create an organization unit with a random id.
    /// </summary>
    public OrgUnit( Guid id, string name, string description )
    {
      // Stores the arguments as given, including null name or description.
      m_Id = id;
      m_Name = name;
      m_Description = description;
    }

    #endregion

    #region Public Properties:

    public Guid Id
    {
      get
      {
        return m_Id;
      }
      set
      {
        m_Id = value;
      }
    }

    public string Name
    {
      get
      {
        return m_Name ?? string.Empty;
      }
      set
      {
        m_Name = value;
      }
    }

    public string Description
    {
      get
      {
        return m_Description ?? string.Empty;
      }
      set
      {
        m_Description = value;
      }
    }

    public bool IsCommonOrgUnit
    {
      get
      {
        // Depends only on the id, so any unit carrying that id counts as common whatever its name.
        return m_Id == UserManagerConst.COMMON_ORG_UNIT_ID;
      }
    }

    /// <summary>
    /// Test if this OrgUnit has the given name.
    /// </summary>
    public bool HasName( string name )
    {
      // Null and empty are treated alike, so HasName(null) is true for a unit whose stored name is
      // empty.
      if ( string.IsNullOrEmpty( name ) && string.IsNullOrEmpty( m_Name ) )
      {
        return true;
      }
      else
      {
        // Uses the invariant culture, unlike the comparer's current culture; a null argument
        // against a non-empty name compares unequal, so the result is false.
        return string.Compare( m_Name, name, true, CultureInfo.InvariantCulture ) == 0;
      }
    }

    #endregion

    #region Public Methods:

    // ICmSerializable:
    public void ReadFrom( ICmSerializationSource source )
    {
      // When the Id key is absent the id is reset to Guid.Empty rather than left at the value
      // passed by ref.
      if ( !source.ReadGuid( "Id", ref m_Id, false ) )
      {
        m_Id = Guid.Empty;
      }

      if ( !source.ReadString( "Name", out m_Name, false ) )
      {
        // A missing name is stored as null; the Name getter still returns an empty string.
        m_Name = null;
      }

      if ( !source.ReadString( "Description", out m_Description, false ) )
      {
        m_Description = null;
      }
    }

    /// <summary>
    /// Empty values are skipped on write; ReadFrom turns the missing keys back into Guid.Empty and
    /// null.
    /// </summary>
    public void WriteTo( ICmSerializationTarget target )
    {
      // do not write an empty id, it is assigned as empty by default
      if ( m_Id != Guid.Empty )
      {
        target.WriteGuid( "Id", m_Id );
      }

      if ( !string.IsNullOrEmpty( m_Name ) )
      {
        target.WriteString( "Name", m_Name );
      }

      // no important XML information here, omit description entirely if empty
      if ( !string.IsNullOrEmpty( m_Description ) )
      {
        target.WriteString( "Description", m_Description );
      }
    }


    // ICmFormattedSerializable:
    public virtual void WriteTo( ICmFormattedSerializationTarget target, bool includeId )
    {
      if ( includeId )
      {
        // The single-argument overload passes false, so the id is written only on explicit
        // request.
        target.WriteProperty( "OrgUnitId", m_Id.ToString() );
      }
      target.WriteProperty( "OrgUnitName", this.Name );
      target.WriteProperty( "OrgUnitDescription", this.Description );
    }

    public virtual void WriteTo( ICmFormattedSerializationTarget target )
    {
      WriteTo( target, false );
    }


    // Overridings
    public override string ToString()
    {
      return Name ?? string.Empty;
    }

    public override int GetHashCode( )
    {
      // The hash uses only the id; Equals also requires equal ids, so equal objects always share a
      // hash code.
      return m_Id.GetHashCode( );
    }

    public override bool Equals( object obj )
    {
      OrgUnit other = obj as OrgUnit;
      if ( other == null )
      {
        return false;
      }
      // Compares raw fields with ordinal string equality, so a unit with a null name is not equal
      // to one with an empty name, and a case difference also makes units unequal.
      return ( m_Id == other.m_Id && m_Name == other.m_Name && m_Description == other.m_Description );
    }
    #endregion

    #region Public Static Properties
    /// <summary>
    /// Get an OrgUnit object representing the special Common OrgUnit.
    /// There is only one Common OrgUnit object created on demand.
    /// </summary>
    public static OrgUnit CommonOrgUnit
    {
      get
      {
        // Created from the resource strings on first access; afterwards the cached instance is
        // returned.
        if ( m_CommonOrgUnit == null )
        {
          // there is not needed to lock the "singleton instance", 
          // because even in case of thread collisions only irrelevant multiple instances will be created.

          m_CommonOrgUnit = new OrgUnit( UserManagerConst.COMMON_ORG_UNIT_ID,
            UserManagementResources.COMMON_ORG_UNIT_NAME,
            UserManagementResources.COMMON_ORG_UNIT_DESCRIPTION
             );
        }
        return m_CommonOrgUnit;
      }
    }
    #endregion

    #region Public Static Methods:

    /// <summary>
    /// Test if the given name is associated with the CommonOrgUnit,
    /// that is if it is null or empty while the common unit's name is empty, or matches its name case-insensitively.
    /// </summary>
    public static bool IsNameOfCommonOrgUnit( string name )
    {
      // Delegates to HasName on the shared common unit, so the case-insensitive and
      // null-equals-empty rules apply.
      return CommonOrgUnit.HasName( name );
    }

    /// <summary>
    /// Test if the given string can be used as a valid organizational unit name.
    /// Since an organizational unit conceptually at least roughly maps to a "directory" name,
    /// a valid name can not contain certain characters.
    /// </summary>
    public static bool IsValidOrgUnitName( string name )
    {
      // Null or empty names are rejected, and so are names containing a double quote, a single
      // quote or a backslash; for example "R&D" or "Lab/1" pass, "Lab\1" fails.
      if ( string.IsNullOrEmpty( name ) )
      {
        return false;
      }

      if ( name.IndexOf( '\"' ) >= 0 )
      {
        return false;
      }
      if ( name.IndexOf( '\'' ) >= 0 )
      {
        return false;
      }
      if ( name.IndexOf( '\\' ) >= 0 )
      {
        return false;
      }

      return true;
    }
    #endregion

    #region Data:
    // ReSharper disable InconsistentNaming
    private static OrgUnit m_CommonOrgUnit;
    // ReSharper restore InconsistentNaming
    #endregion
  }

#endregion
}
