/*
 * Answers a signal information request with the file information, the agreed signal format and the
 * file's original format. A format negotiation result is also kept inside an
 * EnumSerializationAdapter.
 */
using Mivotor.Chromeleon.Data.Common.RawFileService;
using Mivotor.Chromeleon.RawData;
using Mivotor.Common.Serialization;

namespace Mivotor.Chromeleon.Data.Common.RawFileService
{
  [CmDataContract]
  public class GetSignalInformationResult
  {
    [CmDataMember( MemberName = "Result" )]
    private EnumSerializationAdapter<FormatNegotiationResult> m_Result
                                                   = new EnumSerializationAdapter<FormatNegotiationResult>();

    public GetSignalInformationResult()
    {
    }

    [CmDataMember]
    public FileInformation FileInformation
    {
      get;
      set;
    }

    [CmDataMember( MemberName = "CompatibleFormat" )]
    public SignalFormat AgreedSignalFormat
    {
      get;
      set;
    }

    [CmDataMember( MemberName = "OriginalFormat" )]
    public SignalFormat OriginalFormat
    {
      get;
      set;
    }

    public FormatNegotiationResult Result
    {
      get
      {
        // Both accessors recreate the adapter when the field is null, so Result never dereferences
        // null; a fresh adapter yields its default value.
        if ( m_Result == null )
        {
          m_Result = new EnumSerializationAdapter<FormatNegotiationResult>();
        }
        return m_Result.Value;
      }
      set
      {
        if ( m_Result == null )
        {
          m_Result = new EnumSerializationAdapter<FormatNegotiationResult>();
        }
        m_Result.Value = value;
      }
    }
  }
}
