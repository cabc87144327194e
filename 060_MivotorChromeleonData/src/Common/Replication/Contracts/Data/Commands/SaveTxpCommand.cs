namespace Mivotor.Chromeleon.Data.Common.Replication.Contracts.Data.Commands
{
  using global::System.Runtime.Serialization;
  using ProtoBuf;

  /// <summary>
  /// Save Txp command.
  /// </summary>
  [DataContract]
  [ProtoContract]
  public class SaveTxpCommand : CommandHeaderBase
  {
    /// <summary>
    /// Initializes a new instance of the <see cref="SaveTxpCommand"/> class.
    /// </summary>
    public SaveTxpCommand()
    {
    }
  }
}
