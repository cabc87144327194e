/*
 * Requests information about the spectra stored in a spectra field file. One constructor takes the
 * file alone, leaving both detail flags false and the index range at -1. The other also asks for
 * retention times and spectrum sizes over a checked index range. Both reject a null file or a file
 * whose type is not SpectraField. Both store the transaction id, which stays settable afterwards.
 */
using Mivotor.Chromeleon.Data.Common.RawFileService;
using Mivotor.Chromeleon.RawData;
using Mivotor.Common.Serialization;
using System;
using System.ComponentModel;
using System.Runtime.Serialization;

namespace Mivotor.Chromeleon.Data.Common.RawFileService
{
  [CmDataContract]
  public class GetSpectraInformationCommand
  {
    [CmDataMember( MemberName = "WhichFile" )]
    private FileIdentification m_WhichFile;

    [CmDataMember( MemberName = "GetRetentionTimes" )]
    [DefaultValue( false )]
    private bool m_GetRetentionTimes;

    [CmDataMember( MemberName = "GetSpectraSizes" )]
    [DefaultValue( false )]
    private bool m_GetSpectraSizes;

    /// <summary>
    /// Here -1 means no range was given; only the range constructor replaces it, together with
    /// SpectrumIndexTo.
    /// </summary>
    [CmDataMember( MemberName = "SpectrumIndexFrom" )]
    [DefaultValue( -1 )]
    private int m_SpectrumIndexFrom = -1;

    [CmDataMember( MemberName = "SpectrumIndexTo" )]
    [DefaultValue( -1 )]
    private int m_SpectrumIndexTo = -1;

    /// <summary>
    /// Nullable, but both public constructors store a Guid, so it is null only through the private
    /// constructor or the setter.
    /// </summary>
    [CmDataMember(MemberName = "TransactionId")]
    private Guid? m_TransactionId = null;

    /// <summary>
    /// This private constructor is only needed to
    /// let DataContractSerializer do its job
    /// </summary>
    private GetSpectraInformationCommand()
    {
    }

    public GetSpectraInformationCommand( FileIdentification file, Guid transactionId )
    {
      if ( file == null )
      {
        throw new ArgumentNullException( "file" );
      }
      // The null check must come first, because reading file.Type on null would throw
      // NullReferenceException instead of the intended ArgumentNullException.
      if ( file.Type != FileIdentification.FileType.SpectraField )
      {
        throw new ArgumentException( string.Format( Properties.Resources.ERR_FILE_NO_SPECTRA_FIELD_1, file ) );
      }

      m_WhichFile = file;
      m_GetRetentionTimes = false;
      m_GetSpectraSizes = false;
      m_TransactionId = transactionId;
    }

    public GetSpectraInformationCommand( FileIdentification file, int indexFrom, int indexTo, Guid transactionId )
    {
      if ( file == null )
      {
        throw new ArgumentNullException( "file" );
      }
      if ( file.Type != FileIdentification.FileType.SpectraField )
      {
        throw new ArgumentException( string.Format( Properties.Resources.ERR_FILE_NO_SPECTRA_FIELD_1, file ) );
      }
      // indexFrom must be zero or more and indexTo must not be below it. For example, 3 to 3
      // passes, while 5 to 2 and -1 to 4 throw ArgumentException.
      if ( indexFrom < 0 || indexTo < indexFrom )
      {
        throw new ArgumentException( string.Format( Properties.Resources.ERR_INVALID_SPECTRA_INDEX_RANGE_2, indexFrom, indexTo ) );
      }

      m_WhichFile = file;
      // Only this constructor turns on retention times and spectrum sizes, so requesting a range
      // always requests both details.
      m_GetRetentionTimes = true;
      m_GetSpectraSizes = true;
      m_SpectrumIndexFrom = indexFrom;
      m_SpectrumIndexTo = indexTo;
      m_TransactionId = transactionId;
    }

    public FileIdentification WhichFile
    {
      get
      {
        return m_WhichFile;
      }
    }

    public bool GetRetentionTimes
    {
      get
      {
        return m_GetRetentionTimes;
      }
    }

    public bool GetSpectraSizes
    {
      get
      {
        return m_GetSpectraSizes;
      }
    }

    public int SpectrumIndexFrom
    {
      get
      {
        return m_SpectrumIndexFrom;
      }
    }

    public int SpectrumIndexTo
    {
      get
      {
        return m_SpectrumIndexTo;
      }
    }

    public Guid? TransactionId
    {
      get
      {
        return m_TransactionId;
      }
      set
      {
        m_TransactionId = value;
      }
    }

  }
}
