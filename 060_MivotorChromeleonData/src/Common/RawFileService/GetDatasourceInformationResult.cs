/*
 * Answers a datasource information request with the datasource name, whether it is installed, its
 * discovery information, its open files and the available drive space. The sender fills the
 * properties, and the serializer carries the private fields.
 */
using Mivotor.Common.Serialization;
using System.Collections.Generic;

namespace Mivotor.Chromeleon.Data.Common.RawFileService
{
  [CmDataContract]
  public class GetDatasourceInformationResult
  {
    [CmDataMember( MemberName = "Datasource" )]
    private string m_Datasource;

    [CmDataMember( MemberName = "DatasourceIsInstalled" )]
    private bool  m_DatasourceIsInstalled;

    /// <summary>
    /// Stays null until OpenFiles is set, so the getter returns null when no list was filled in.
    /// </summary>
    [CmDataMember( MemberName = "OpenFiles" )]
    private List<OpenFileInformation> m_OpenFiles;

    [CmDataMember( MemberName = "DiscoveryInformation" )]
    private DatasourceDiscoveryInformation m_DiscoveryInformation;

    [CmDataMember( MemberName = "AvailableDriveSpace" )]
    private long m_AvailableDriveSpace;

    public GetDatasourceInformationResult()
    {
    }

    public string Datasource
    {
      get
      {
        return m_Datasource;
      }
      set
      {
        m_Datasource = value;
      }
    }

    public bool DatasourceIsInstalled
    {
      get
      {
        return m_DatasourceIsInstalled;
      }
      set
      {
        m_DatasourceIsInstalled = value;
      }
    }

    public DatasourceDiscoveryInformation DiscoveryInformation
    {
      get
      {
        return m_DiscoveryInformation;
      }
      set
      {
        m_DiscoveryInformation = value;
      }
    }

    public IEnumerable<OpenFileInformation> OpenFiles
    {
      get
      {
        return m_OpenFiles;
      }
      // Copies the given sequence into a new list, so later changes to the caller's collection do
      // not show up here. A null value makes the List constructor throw ArgumentNullException.
      set
      {
        m_OpenFiles = new List<OpenFileInformation>( value );
      }
    }

    public long AvailableDriveSpace
    {
      get
      {
        return m_AvailableDriveSpace;
      }
      set
      {
        m_AvailableDriveSpace = value;
      }
    }
  }
}
