namespace Brimerel.GCMS.IO
{
  /// <summary>
  /// Direction of an <see cref="ObfuscatedStream"/>: Read decrypts/decompresses, Write encrypts/compresses.
  /// </summary>
  public enum ObfuscatedStreamMode
  {
    Read,
    Write,
  }
}
