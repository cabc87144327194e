/*
 * Describes the answering server by its host name, current time and operating system version, plus
 * optionally its installed datasources. The constructor fills the first three from the machine it
 * runs on.
 */
using Mivotor.Common.Serialization;
using System;
using System.Collections.Generic;
using System.Net;
using System.Runtime.Serialization;

namespace Mivotor.Chromeleon.Data.Common.RawFileService
{
  [CmDataContract]
  public class GetServerInformationResult
  {
    [CmDataMember( MemberName = "MachineName" )]
    private string m_MachineName;

    [CmDataMember( MemberName = "ServerTime" )]
    private DateTime m_ServerTime;

    [CmDataMember( MemberName = "OSVersion" )]
    private string m_OSVersion;

    [CmDataMember( MemberName = "InstalledDatasources", KnownType = typeof( DatasourceDiscoveryInformation ))]
    private List<DatasourceDiscoveryInformation> m_InstalledDatasources;

    /// <summary>
    /// The values describe whichever machine constructs the object. ServerTime comes from
    /// DateTime.Now, so it is local time, not UTC.
    /// </summary>
    public GetServerInformationResult()
    {
      m_MachineName = Dns.GetHostName();
      m_OSVersion = Environment.OSVersion.VersionString;
      m_ServerTime = DateTime.Now;
    }

    public string MachineName
    {
      get
      {
        return m_MachineName;
      }
      set
      {
        m_MachineName = value;
      }
    }

    public DateTime ServerTime
    {
      get
      {
        return m_ServerTime;
      }
      set
      {
        m_ServerTime = value;
      }
    }

    public string OSVersion
    {
      get
      {
        return m_OSVersion;
      }
      set
      {
        m_OSVersion = value;
      }
    }

    public IEnumerable<DatasourceDiscoveryInformation> InstalledDatasources
    {
      get
      {
        return m_InstalledDatasources;
      }
      // Copies the sequence into a new list; a null value makes the List constructor throw
      // ArgumentNullException.
      set
      {
        m_InstalledDatasources = new List<DatasourceDiscoveryInformation>( value );
      }
    }
  }
}
