/*
 * Requests a hash over a file's data. The request names the file, the hash algorithm, method and
 * options, whether it is a verification, the submitting server's version and the file's content
 * type. Each enum value travels inside an EnumSerializationAdapter and is read back through that
 * adapter's Value. The version travels as a string and is parsed again on read.
 */
using Mivotor.Chromeleon.Common;
using Mivotor.Common.Serialization;
using System;
using System.Runtime.Serialization;

namespace Mivotor.Chromeleon.Data.Common.RawFileService
{
  [CmDataContract]
  public class GetDataHashCommand
  {
    [CmDataMember( MemberName = "WhichFile" )]
    private readonly FileIdentification m_WhichFile;

    [CmDataMember( MemberName = "HashMethod" )]
    private readonly EnumSerializationAdapter<ItemHashMethod> m_HashMethod =
                                          new EnumSerializationAdapter<ItemHashMethod>();

    [CmDataMember( MemberName = "HashAlgorithm" )]
    private readonly EnumSerializationAdapter<ItemHashAlgorithm> m_HashAlgorithm =
                                          new EnumSerializationAdapter<ItemHashAlgorithm>();

    [CmDataMember( MemberName = "HashOptions" )]
    private readonly EnumSerializationAdapter<ItemHashOptions> m_HashOptions =
                                          new EnumSerializationAdapter<ItemHashOptions>();

    [CmDataMember( MemberName = "IsVerifiying" )]
    private readonly bool m_IsVerifying;

    /// <summary>
    /// Holds the Version's string form so it serializes as plain text; it is null when the
    /// constructor received no version.
    /// </summary>
    [CmDataMember( MemberName = "StoredSubmitServerVersion" )]
    private readonly string m_StoredSubmitServerVersion;

    [CmDataMember(MemberName = "RawFileContentType")]
    private readonly EnumSerializationAdapter<RawFileContentType> m_RawFileContentType =
                                          new EnumSerializationAdapter<RawFileContentType>();

    /// <summary>
    /// This private constructor is only needed to
    /// let DataContractSerializer do its job
    /// </summary>
    private GetDataHashCommand()
    {
    }

    /// <summary>
    /// Sets only the file. Algorithm, method, options and content type keep the defaults of freshly
    /// created adapters, IsVerifying is false and SubmitServerVersion returns null.
    /// </summary>
    public GetDataHashCommand( FileIdentification fileId )
    {
      m_WhichFile = fileId;
    }

    public GetDataHashCommand( FileIdentification fileId, ItemHashAlgorithm algorithm, ItemHashMethod method, ItemHashOptions options, Version submitServerVersion, bool isVerifying, RawFileContentType rawFileContentType )
    {
      m_WhichFile = fileId;

      m_IsVerifying = isVerifying;

      m_HashAlgorithm.Value = algorithm;
      m_HashMethod.Value = method;
      m_HashOptions.Value = options;

      // A null version leaves the stored string null, which SubmitServerVersion turns back into
      // null.
      if (submitServerVersion != null)
      {
        m_StoredSubmitServerVersion = submitServerVersion.ToString();
      }
      m_RawFileContentType.Value = rawFileContentType;
    }

    public ItemHashMethod HashMethod
    {
      get
      {
        return m_HashMethod.Value;
      }
    }

    public ItemHashOptions HashOptions
    {
      get
      {
        return m_HashOptions.Value;
      }
    }

    public ItemHashAlgorithm HashAlgorithm
    {
      get
      {
        return m_HashAlgorithm.Value;
      }
    }

    public FileIdentification WhichFile
    {
      get
      {
        return m_WhichFile;
      }
    }

    public RawFileContentType FileContentType
    {
      get
      {
        RawFileContentType contentType = m_RawFileContentType.Value;
        if ( contentType == RawFileContentType.UnknownEnumValue )
        {
          // Backward Compatibility - Older clients do not support this value and always expect the
          // result to be Binary if no type was indicated.
          // Since text format did not exist yet, a "missing" type can be interpreted as binary.
          contentType = RawFileContentType.Binary;
        }

        return contentType;
      }
    }
    
    public bool IsVerifying
    {
      get
      {
        return m_IsVerifying;
      }
    }

    public Version SubmitServerVersion
    {
      get
      {
        if (String.IsNullOrEmpty(m_StoredSubmitServerVersion))
        {
          return null;
        }
        return new Version(m_StoredSubmitServerVersion);
      }
    }
  }
}
