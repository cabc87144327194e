namespace Brimerel.GCMS.IO
{
  /// <summary>
  /// Instrument input/output channel: open, send and receive raw data, close.
  /// </summary>
  public interface IInstIO
  {
    bool IsConnected { get; }

    void Open();

    void Close();

    bool Send(byte[] data);

    byte[] Receive(int size);
  }
}
