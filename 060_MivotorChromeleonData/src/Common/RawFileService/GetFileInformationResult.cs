using Mivotor.Common.Serialization;
using System;
using System.ComponentModel;
using System.Linq;

namespace Mivotor.Chromeleon.Data.Common.RawFileService
{
  /// <summary>
  /// Field names match the wire names of FileInformation, so both map onto IFileInformation.
  /// </summary>
  [CmDataContract]
  public class GetFileInformationResult : IFileInformation
  {
    [CmDataMember( MemberName = "WhichFile" )]
    private FileIdentification m_WhichFile;

    [CmDataMember( MemberName = "FileExists" )]
    private bool m_FileExists;

    [CmDataMember( MemberName = "FileIntegrityCheckFailed" )]
    private bool m_FileIntegrityCheckFailed;

    /// <summary>
    /// We use a string here because the hash is only needed for
    /// info display purposes and this avoids byte[] serialization
    /// where there are no binary channels.
    /// </summary>
    [CmDataMember( MemberName = "RawFileHash" )]
    private string m_RawFileHash;

    [CmDataMember( MemberName = "Location" )]
    private string m_Location;

    [CmDataMember( MemberName = "FileSize" )]
    private long m_FileSize;

    /// <summary>
    /// -1 marks an unknown item count, also when an older sender omits the field.
    /// </summary>
    [CmDataMember( MemberName = "ItemCount" )]
    [DefaultValue(-1)]
    private int m_ItemCount = -1;

    public GetFileInformationResult()
    {
    }

    public FileIdentification WhichFile
    {
      get
      {
        return m_WhichFile;
      }
      set
      {
        m_WhichFile = value;
      }
    }

    public bool FileExists
    {
      get
      {
        return m_FileExists;
      }
      set
      {
        m_FileExists = value;
      }
    }

    public bool FileIntegrityCheckFailed
    {
      get
      {
        return m_FileIntegrityCheckFailed;
      }
      set
      {
        m_FileIntegrityCheckFailed = value;
      }
    }

    public byte[] RawFileHash
    {
      get
      {
        if ( !String.IsNullOrEmpty( m_RawFileHash ) )
        {
          // The stored text has two hex digits per byte, for example "0AFF" becomes {0x0A, 0xFF};
          // an odd trailing digit is dropped.
          return Enumerable.Range( 0, m_RawFileHash.Length / 2 )
                           .Select( x => Convert.ToByte( m_RawFileHash.Substring( x * 2, 2 ), 16 ) )
                           .ToArray();
        }
        else
        {
          return null;
        }
      }
      internal set
      {
        if ( value == null )
        {
          m_RawFileHash = null;
        }
        else
        {
          // BitConverter gives "0A-FF"; removing the dashes gives "0AFF", the form the getter
          // parses.
          m_RawFileHash = BitConverter.ToString( value ).Replace( "-", "" );
        }
      }
    }

    /// <summary>
    /// Indicates the storage location of the requested files.<br/>
    /// This member must not be used in many to many network scenario!
    /// </summary>
    public string Location
    {
      get 
      {
        return m_Location;
      }
      set
      {
        m_Location = value;
      }
    }
    
    /// <summary>
    /// Indicates the size of the requested file or item.<br/>
    /// If this information does not exist, the value is negative.
    /// </summary>
    public long FileSize
    {
      get 
      {
        return m_FileSize;
      }
      set
      {
        m_FileSize = value;
      }
    }

    #region IFileInformation interface members

    bool IFileInformation.Exists
    {
      get { return FileExists; }
    }

    bool IFileInformation.IntegrityCheckFailed
    {
      get { return FileIntegrityCheckFailed; }
    }

    byte[] IFileInformation.RawFileHash
    {
      get { return RawFileHash; }
    }

    long IFileInformation.Size
    {
      get { return FileSize; }
    }
    #endregion

    /// <summary>
    /// For pac and TQD files this value indicates the number of items contained in the file.<br/>
    /// The meaning of the value depends on file.
    /// For pac files it is the number of blocks, for TQD files the number of steps.
    /// Negative values indicate an invalid value.
    /// </summary>
    public int ItemCount
    {
      get
      {
        return m_ItemCount;
      }

      set
      {
        m_ItemCount = value;
      }
    }
  }
}
