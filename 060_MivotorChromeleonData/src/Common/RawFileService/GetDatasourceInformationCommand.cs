/*
 * Asks for information about one named datasource, with two flags that also request its open files
 * and its available drive space. The name is fixed at construction, while both flags start false
 * and can be set afterwards.
 */
using Mivotor.Common.Serialization;
using System.Runtime.Serialization;

namespace Mivotor.Chromeleon.Data.Common.RawFileService
{
  [CmDataContract]
  public class GetDatasourceInformationCommand
  {
    [CmDataMember( MemberName = "Datasource" )]
    private readonly string m_Datasource;

    /// <summary>
    /// Starts false, so a command built from the name alone requests neither the open files nor the
    /// drive space.
    /// </summary>
    [CmDataMember( MemberName = "IncludeOpenFiles" )]
    private bool m_IncludeOpenFiles;

    [CmDataMember( MemberName = "IncludeDriveSpace" )]
    private bool m_IncludeDriveSpace;

    /// <summary>
    /// This private constructor is only needed to
    /// let DataContractSerializer do its job
    /// </summary>
    private GetDatasourceInformationCommand()
    {
    }

    public GetDatasourceInformationCommand( string datasource )
    {
      m_Datasource = datasource;
    }

    public string Datasource
    {
      get 
      {
        return m_Datasource;
      }
    }

    public bool IncludeOpenFiles
    {
      get
      {
        return m_IncludeOpenFiles;
      }
      set
      {
        m_IncludeOpenFiles = value;
      }
    }

    public bool IncludeDriveSpace
    {
      get
      {
        return m_IncludeDriveSpace;
      }
      set
      {
        m_IncludeDriveSpace = value;
      }
    }
  }
}
