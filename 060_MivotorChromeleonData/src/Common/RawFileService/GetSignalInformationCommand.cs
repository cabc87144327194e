/*
 * Requests signal information for one file. It names the formats the caller can handle so the
 * receiver can agree on one, and carries a flag to force the original format, a transaction id and
 * a raw file verification flag. The public constructor sets all values once, and read-only
 * properties expose them. The serializer carries the private fields under their member names.
 */
using Mivotor.Chromeleon.Data.Common.RawFileService;
using Mivotor.Chromeleon.RawData;
using Mivotor.Common.Serialization;
using System;
using System.Runtime.Serialization;

namespace Mivotor.Chromeleon.Data.Common.RawFileService
{
  [CmDataContract]
  public class GetSignalInformationCommand
  {
    [CmDataMember( MemberName = "WhichFile" )]
    private readonly FileIdentification m_WhichFile;

    [CmDataMember( MemberName = "SupportedFormats" )]
    private SignalFormats m_SupportedFormats;

    [CmDataMember( MemberName = "ForceOriginal" )]
    private readonly bool m_ForceOriginal;

    /// <summary>
    /// Not required on the wire, so a message that lacks this member yields false.
    /// </summary>
    [CmDataMember( MemberName = "PerformRawFileVerification", IsRequired = false )]
    private readonly bool m_PerformRawFileVerification;

    [CmDataMember( MemberName = "TransactionId" )]
    private Guid m_TransactionId = Guid.Empty;

    /// <summary>
    /// This private constructor is only needed to
    /// let DataContractSerializer do its job
    /// </summary>
    private GetSignalInformationCommand()
    {
    }

    /// <summary>
    /// Stores each argument as given without checks, so a null file or a Guid.Empty transaction id
    /// is passed on unchanged.
    /// </summary>
    public GetSignalInformationCommand( FileIdentification fileId, SignalFormats codecInfo, bool forceOriginal, Guid transactionId, bool performRawFileVerification )
    {
      m_WhichFile = fileId;
      m_TransactionId = transactionId;
      m_ForceOriginal = forceOriginal;
      m_SupportedFormats = codecInfo;
      m_PerformRawFileVerification = performRawFileVerification;
    }

    public FileIdentification WhichFile
    {
      get
      {
        return m_WhichFile;
      }
    }

    public bool ForceOriginal
    {
      get
      {
        return m_ForceOriginal;
      }
    }
    
    public Guid TransactionId
    {
      get
      {
        return m_TransactionId;
      }
    }

    public SignalFormats SupportedFormats
    {
      get
      {
        return m_SupportedFormats;
      }
    }

    public bool PerformRawFileVerification
    {
      get
      {
        return m_PerformRawFileVerification;
      }
    }
  }
}
