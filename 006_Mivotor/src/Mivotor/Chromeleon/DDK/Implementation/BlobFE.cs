namespace Mivotor.Chromeleon.DDK.Implementation
{
  /// <summary>A keyed block of data the host hands a run (e.g. a method of an outside program).</summary>
  public class BlobFE
  {
    private readonly string m_Key;
    private readonly byte[] m_Data;

    public BlobFE(string key, byte[] data)
    {
      m_Key = key;
      m_Data = data;
    }

    public string Key()
    {
      return m_Key;
    }

    public byte[] Data()
    {
      return m_Data;
    }
  }
}
