using Mivotor.Chromeleon.Common;
using Mivotor.Common.Serialization;
using System;
using System.Linq;

namespace Mivotor.Chromeleon.Data.Common.RawFileService
{
  /// <summary>
  /// The hash travels as a base 64 string and is decoded into bytes only on first read.
  /// </summary>
  [CmDataContract]
  public class GetDataHashResult
  {
    [CmDataMember( MemberName = "WhichFile" )]
    private FileIdentification m_WhichFile;

    /// <summary>
    /// As we know that a base 64 string is always ASCII, 
    /// this saves a little calculation to UTF8 and vice versa.
    /// For the interface we provide, the byte[] one, two conversions between
    /// byte[] and characters are still necessary but this saves the one
    /// byte[] to/from UTF8.
    /// </summary>
    [CmDataMember( MemberName = "HashBase64" )]
    private string m_HashBase64;

    /// <summary>
    /// Caching for the raw hash value
    /// </summary>
    private byte[] m_Hash;

    [CmDataMember( MemberName = "NeededMethod" )]
    private readonly EnumSerializationAdapter<ItemHashMethod> m_HashMethod =
                                          new EnumSerializationAdapter<ItemHashMethod>();

    public GetDataHashResult()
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

    public byte[] Hash
    {
      get
      {
        // The decoded bytes are cached, so later reads return the same array instance.
        if ( m_Hash == null &&
             !String.IsNullOrEmpty( m_HashBase64 ) )
        {
          m_Hash = Convert.FromBase64String( m_HashBase64 );
        }
        return m_Hash;
      }
      set
      {
        // Both representations are reset together so the cache and the serialized string never
        // disagree; null clears both.
        m_Hash = value;
        m_HashBase64 = null;
        if (m_Hash != null)
        {
          m_HashBase64 = Convert.ToBase64String(m_Hash);
        }
      }
    }

    /// <summary>
    /// This field is for internal communication, is not generally supported although it is a public class
    /// </summary>
    public ItemHashMethod NeededMethod
    {
      get
      {
        ItemHashMethod itemHashMethod = m_HashMethod.Value;

        return itemHashMethod;
      }
      set
      {
        m_HashMethod.Value = value;
      }
    }
  }
}
