/*
 * Requests information about one file, optionally tied to a transaction and optionally asking for
 * raw file verification. The file is required and cannot be changed once the command is built.
 */
using Mivotor.Common.Serialization;
using System;
using System.Runtime.Serialization;

namespace Mivotor.Chromeleon.Data.Common.RawFileService
{
  [CmDataContract]
  public class GetFileInformationCommand
  {
    [CmDataMember( MemberName = "WhichFile" )]
    private FileIdentification m_WhichFile;
    
    /// <summary>
    /// This private constructor is only needed to
    /// let DataContractSerializer do its job
    /// </summary>
    private GetFileInformationCommand()
    {
    }

    public GetFileInformationCommand( FileIdentification whichFile, Guid transactionId, bool performRawFileVerification )
    {
      // A null file is rejected here, so WhichFile is non-null for every instance built through
      // this constructor.
      if ( whichFile == null )
      {
        throw new ArgumentNullException( "whichFile" );
      }

      m_WhichFile = whichFile;
      TransactionId = transactionId;
      PerformRawFileVerification = performRawFileVerification;
    }

    /// <summary>
    /// Both this member and the verification flag are not required, so a message without them
    /// leaves null and false respectively.
    /// </summary>
    [CmDataMember( MemberName = "TransactionId", IsRequired=false )]
    public Guid? TransactionId { get; set; }
    
    [CmDataMember( MemberName = "PerformRawFileVerification", IsRequired = false )]
    public bool PerformRawFileVerification { get; set; }
    
    public FileIdentification WhichFile
    {
      get
      {
        return m_WhichFile;
      }
    }
  }
}
