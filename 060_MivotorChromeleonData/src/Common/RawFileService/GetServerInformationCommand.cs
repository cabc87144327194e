/*
 * Asks a server to describe itself, with one flag, false by default, that also requests the list
 * of installed datasources.
 */
using Mivotor.Common.Serialization;

namespace Mivotor.Chromeleon.Data.Common.RawFileService
{
  [CmDataContract]
  public class GetServerInformationCommand
  {
    [CmDataMember( MemberName = "IncludeDatasourceList" )]
    private bool m_IncludeDatasourceList;

    public GetServerInformationCommand()
    {
    }

    public bool IncludeDatasourceList
    {
      get
      {
        return m_IncludeDatasourceList;
      }
      set
      {
        m_IncludeDatasourceList = value;
      }
    }
  }
}
