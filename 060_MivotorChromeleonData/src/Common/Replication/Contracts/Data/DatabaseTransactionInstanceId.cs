/*
 * Identifies a database transaction instance by a Guid and a transaction number, which are
 * serialized as protobuf tags 1 and 2. ToString writes them as the Guid, an underscore, then the
 * number. CreateFromString parses that text back into a new instance.
 */
namespace Mivotor.Chromeleon.Data.Common.Replication.Contracts.Data
{
  using System;
  using System.Runtime.Serialization;
  using ProtoBuf;

  [ProtoContract]
  [DataContract]
  public class DatabaseTransactionInstanceId
  {
    [ProtoMember(1)]
    [DataMember]
    private readonly Guid m_TransactionId;

    [DataMember]
    [ProtoMember(2)]
    private readonly long m_TransactionNumber;

    /// <summary>
    /// With no arguments, the number defaults to long.MaxValue.
    /// </summary>
    public DatabaseTransactionInstanceId()
      : this(Guid.Empty, long.MaxValue)
    {
    }

    public DatabaseTransactionInstanceId(Guid transactionId, long currentTransactionNumber)
    {
      m_TransactionId = transactionId;
      m_TransactionNumber = currentTransactionNumber;
    }

    private static readonly char s_Delimiter = '_';

    public override string ToString()
    {
      // The Guid is written in its hyphenated form and contains no underscore, so the text holds
      // exactly one '_' and CreateFromString can split it again.
      return string.Format(@"{0}{1}{2}", m_TransactionId, s_Delimiter, m_TransactionNumber);
    }

    public static DatabaseTransactionInstanceId CreateFromString(string dbTransactionIdString)
    {
      // The split must give exactly two parts, so any extra underscore in the text is rejected
      // here.
      var dbTransactionIdStringParts = dbTransactionIdString.Split(s_Delimiter);
      if (dbTransactionIdStringParts.Length != 2)
      {
        throw new ArgumentException(@"Invalid number of transaction id parts.");
      }

      // A malformed Guid, or a number that is not numeric or overflows a long, is rethrown as an
      // ArgumentException that carries the input text and the parse error message.
      try
      {
        var transactionId = Guid.Parse(dbTransactionIdStringParts[0]);
        var transactionNumber = Int64.Parse(dbTransactionIdStringParts[1]);
        var dbCurrentTransactionId = new DatabaseTransactionInstanceId(transactionId, transactionNumber);

        return dbCurrentTransactionId;
      }
      catch (Exception ex)
      {
        throw new ArgumentException(
          string.Format(@"Given parameter [{0}] is not a valid transaction instance ID. Error: {1}", dbTransactionIdString, ex.Message));
      }
    }
  }
}
