/*
 * Serializable record holding three LicenseFlagAssignments sets (requested, granted fixed and
 * granted floating) together with a process id, computer name, provider id, serial number and
 * active flag. Each field is written under the member name given in its CmDataMember attribute.
 * The contract finds its extra known types by calling GetKnownTypes, which the class attribute
 * names as a string. All three license sets start as empty instances, so they are never null
 * unless a caller sets them to null.
 */
#region Using Directives

using System;
using System.Collections.Generic;

using Mivotor.Common.Serialization;

#endregion

namespace Mivotor.Chromeleon.Common.LicenseManagement
{
  [CmDataContract(KnownTypes = "GetKnownTypes")]
  public class LicenseSessionInformation
  {
    #region Private Fields

    [CmDataMember(MemberName = "RequestedLicenses")]
    private LicenseFlagAssignments m_RequestedLicenses = new LicenseFlagAssignments();

    [CmDataMember(MemberName = "GrantedFixedLicenses")]
    private LicenseFlagAssignments m_GrantedFixedLicenses = new LicenseFlagAssignments();

    [CmDataMember(MemberName = "GrantedFloatingLicenses")]
    private LicenseFlagAssignments m_GrantedFloatingLicenses = new LicenseFlagAssignments();

    [CmDataMember(MemberName = "ProcessId")]
    private int m_ProcessId;

    /// <summary>
    /// A new instance counts as active until Active is set to false.
    /// </summary>
    [CmDataMember(MemberName = "Active")]
    private bool m_Active = true;

    [CmDataMember(MemberName = "ComputerName")]
    private string m_ComputerName;

    [CmDataMember(MemberName = "LicenseProviderId")]
    private LicenseUserIdentification m_LicenseProviderId;

    [CmDataMember(MemberName = "SerialNumber")]
    private long m_SerialNumber;

    /// <summary>
    /// Filled lazily by GetKnownTypes and shared by all instances.
    /// </summary>
    private static List<Type> s_KnownTypeList;

    #endregion Private Fields

    #region Public Constructors

    public LicenseSessionInformation()
    {
    }

    #endregion Public Constructors    

    #region Public Properties

    public long SerialNumber
    {
      get
      {
        return m_SerialNumber;
      }
      set
      {
        m_SerialNumber = value;
      }
    }

    public LicenseFlagAssignments RequestedLicenses
    {
      get
      {
        return m_RequestedLicenses;
      }
      set
      {
        m_RequestedLicenses = value;
      }
    }

    public LicenseFlagAssignments GrantedFixedLicenses
    {
      get
      {
        return m_GrantedFixedLicenses;
      }
      set
      {
        m_GrantedFixedLicenses = value;
      }
    }

    public LicenseFlagAssignments GrantedFloatingLicenses
    {
      get
      {
        return m_GrantedFloatingLicenses;
      }
      set
      {
        m_GrantedFloatingLicenses = value;
      }
    }

    /// <summary>
    /// Built anew on each get from the floating and fixed sets, in that order. It has no field of
    /// its own and so carries no CmDataMember.
    /// </summary>
    public LicenseFlagAssignments GrantedLicenses
    {
      get
      {
        return new LicenseFlagAssignments(m_GrantedFloatingLicenses, m_GrantedFixedLicenses);
      }
    }

    public string ComputerName
    {
      get
      {
        return m_ComputerName;
      }
      set
      {
        m_ComputerName = value;
      }
    }

    public int ProcessId
    {
      get
      {
        return m_ProcessId;
      }
      set
      {
        m_ProcessId = value;
      }
    }

    public bool Active
    {
      get
      {
        return m_Active;
      }
      set
      {
        m_Active = value;
      }
    }

    public LicenseUserIdentification LicenseProviderId
    {
      get
      {
        return m_LicenseProviderId;
      }
      set
      {
        m_LicenseProviderId = value;
      }
    }

    #endregion  Public Properties

    #region Private Methods

    /// <summary>
    /// Builds the list on the first call and returns the same list afterwards, so the serializer
    /// sees LicenseFlagAssignments as a known type.
    /// </summary>
    private static IEnumerable<Type> GetKnownTypes()
    {
      // Must meet serialization method return value's type.
      if (s_KnownTypeList == null)
      {
        s_KnownTypeList = new List<Type>
        {
          typeof (LicenseFlagAssignments)
        };
      }

      return s_KnownTypeList;
    }

    #endregion Private Methods
  }
}
