/*
 * Holds two optional strings kept with a data item: imported data, stored deflate-compressed in
 * memory, and a serialized CM6 history. ReadFrom and WriteTo move both through the custom
 * serializer under the names "ImportedID" and "Cm6History", writing only non-empty values. While
 * IsCm6ImportPending is set, GetImportedData throws, and every SetImportedData call clears that
 * flag, including the one ReadFrom makes. The nested CompressedString keeps the compressed bytes
 * but only a weak reference to the text, so the text is rebuilt whenever the collector has dropped
 * it.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Text;
using Mivotor.Chromeleon.Common;
using Mivotor.Common.Serialization;

namespace Mivotor.Chromeleon.Data
{
  [CmDataContract(KnownTypes = nameof(GetKnownTypes))]
  public class AdditionalItemData : ICmSerializable, ICmExtensibleDataObject, IHashable
  {
    private string m_Cm6History;
    private CompressedString m_CompressedImportedData;

    public AdditionalItemData()
    {
    }

    /// <summary>
    /// Shares other's CompressedString instance instead of recompressing; its fields are readonly
    /// and only its weak cache changes.
    /// </summary>
    public AdditionalItemData(AdditionalItemData other)
    {
      m_CompressedImportedData = other.m_CompressedImportedData;
      m_Cm6History = other.m_Cm6History;
    }

    private static List<Type> s_KnownTypeList;

    /// <summary>
    /// Returns one shared list, created empty on the first call.
    /// </summary>
    private static IEnumerable<Type> GetKnownTypes()
    {
      // This gets calls prior to constructing an instance so we can't 
      // record whether we have been called before in the instance.

      if (s_KnownTypeList == null)
      {
        s_KnownTypeList = new List<Type>();
      }

      return s_KnownTypeList;
    }

    public void ReadFrom(ICmSerializationSource source)
    {
      // Clearing before the read resets the pending flag and drops the old data, even if the read
      // then throws.
      SetImportedData(null);

      string importedData;
      source.ReadString("ImportedID", out importedData, false);
      SetImportedData(importedData);

      source.ReadString("Cm6History", out m_Cm6History, false);
    }

    public void WriteTo(ICmSerializationTarget target)
    {
      string importedData = GetImportedData();

      // Empty values are skipped; SetImportedData already turns empty text into null, so the
      // imported data loses nothing here.
      if (!string.IsNullOrEmpty(importedData))
      {
        target.WriteObject("ImportedID", importedData);
      }

      if (!string.IsNullOrEmpty(m_Cm6History))
      {
        target.WriteObject("Cm6History", m_Cm6History);
      }
    }

    public CmExtensionDataObject ExtensionData { get; set; }

    /// <summary>
    /// Hashes only the imported data, and only when either field is set; the history text is not
    /// written to the hash.
    /// </summary>
    public void AddToHash(IHashWriter writer)
    {
      if (IsSerializationToDatabaseRequired)
      {
        writer.WriteString(GetImportedData());
      }
    }

    internal bool IsSerializationToDatabaseRequired
    {
      get { return m_CompressedImportedData != null || !string.IsNullOrEmpty(Cm6History); }
    }

    /// <summary>
    /// Gets imported data from the reference to the imported file. 
    /// </summary>
    public string GetImportedData()
    {
      // Throws while the pending flag is set; SetImportedData or the property setter clears it.
      if (IsCm6ImportPending)
      {
        throw new InvalidOperationException();
      }

      return m_CompressedImportedData == null ? null : m_CompressedImportedData.ToString();
    }

    public void SetImportedData(string value)
    {
      IsCm6ImportPending = false;

      // Empty and null both give no holder, which keeps IsSerializationToDatabaseRequired false
      // for empty text.
      m_CompressedImportedData = string.IsNullOrEmpty(value) ? null : new CompressedString(value);
    }

    public bool IsCm6ImportPending
    {
      get; set;
    }

    public string Cm6History
    {
      get { return m_Cm6History; }
      set { m_Cm6History = value; }
    }

    private sealed class CompressedString
    {
      private readonly int m_BufferLength;
      private readonly byte[] m_Bytes;
      private readonly WeakReference<string> m_String;

      public CompressedString(string text)
      {
        if (text == null)
        {
          throw new ArgumentNullException(nameof(text));
        }

        // m_BufferLength records the UTF-8 byte count so that decompression can allocate the exact
        // buffer; for "héllo" it is 6, not 5.
        byte[] buffer = Encoding.UTF8.GetBytes(text);

        m_BufferLength = buffer.Length;

        var compressed = new MemoryStream();
        // Disposing the DeflateStream flushes the last compressed block into the MemoryStream
        // before ToArray is taken. ToArray still works on the closed MemoryStream.
        using (var deflate = new DeflateStream(compressed, CompressionLevel.Fastest))
        {
          deflate.Write(buffer, 0, buffer.Length);
        }

        //Store the compressed content.
        m_Bytes = compressed.ToArray();

        //Initialize with a reference to the original decompressed string to avoid re-decompressing imminently.
        m_String = new WeakReference<string>(text);
      }

      public override string ToString()
      {
        string text;

        if (!m_String.TryGetTarget(out text))
        {
          using (var source = new MemoryStream(m_Bytes))
          {
            var buffer = new byte[m_BufferLength];
            using (var deflate = new DeflateStream(source, CompressionMode.Decompress))
            {
              int offset = 0;
              int read;
              // Read may return fewer bytes than requested, so the loop continues until the buffer
              // holds all m_BufferLength bytes or the stream ends.
              while (offset < buffer.Length && (read = deflate.Read(buffer, offset, buffer.Length - offset)) > 0)
              {
                offset += read;
              }
            }

            text = Encoding.UTF8.GetString(buffer);
          }

          //Lazy "caching". The idea is to not have the compressed & the decompressed string in memory forever. 
          m_String.SetTarget(text);
        }

        return text;
      }
    }
  }
}
