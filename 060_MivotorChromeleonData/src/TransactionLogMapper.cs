/*
 * Loads transaction log entries by id or by number: each call asks CachedTransactionLogStorage for
 * the raw TransactionLogData rows, passing the schema version the version provider reports at that
 * moment, then turns each row into a TransactionLogEntry with TransactionLogDataMapper. The
 * storage, the data mapper and its IdentityMapper are created once in the constructor over the
 * same CommandManager. Static members expose the transaction constants, convert a time to a
 * transaction number and supply one shared final transaction entry.
 */
using System;
using System.Collections.Generic;
using System.Transactions;

namespace Mivotor.Chromeleon.Data
{
  /// <summary>
  /// This class is the main interface to loading and storing TransactionLogEntry objects.
  /// </summary>
  /// <remarks>
  /// Most clients do not instantiate objects of this class.  Instead they use the
  /// Transaction class and the unit of work model.  Only specialized clients use TransactionLogMapper instances.
  /// </remarks>
  /// <seealso cref="TransactionLogEntry"            />
  /// <seealso cref="TransactionLogDataMapper"    />
  /// <seealso cref="TransactionLogManager"        />
  class TransactionLogMapper
  {
    public TransactionLogMapper(Server.CommandManager commandManager, IDatabaseSchemaVersionProvider versionProvider)
    {
      if (commandManager == null)
      {
        throw new ArgumentNullException("commandManager");
      }
      if (versionProvider == null)
      {
        throw new ArgumentNullException("versionProvider");
      }

      var identityMapper = new IdentityMapper(commandManager);

      m_LogStorage = new Server.CachedTransactionLogStorage(commandManager);
      m_LogMapper = new TransactionLogDataMapper(identityMapper);
      VersionProvider = versionProvider;
    }

    /// <summary>
    /// Throws KeyNotFoundException when storage returns no entry for the id, since the result is
    /// read straight from the dictionary indexer.
    /// </summary>
    public TransactionLogEntry Load(Guid entryId)
    {
      IDictionary<Guid, TransactionLogEntry> loadedEntries = Load(new Guid[] { entryId });
      return loadedEntries[entryId];
    }

    public TransactionLogEntry Load(long number)
    {
      IDictionary<long, TransactionLogEntry> loadedEntries = Load(new long[] { number });
      return loadedEntries[number];
    }

    /// <summary>
    /// Unlike Load by number, keeps every entry returned for the number instead of one per key.
    /// </summary>
    public IEnumerable<TransactionLogEntry> LoadAllByNumber(long number)
    {
      IList<Common.TransactionLogData> datas = LogStorage.Get(new[] { number }, SchemaVersion);

      var transactions = new List<TransactionLogEntry>();
      foreach (Common.TransactionLogData data in datas)
      {
        TransactionLogEntry transaction = LogMapper.TransferToObject(data);
        transactions.Add(transaction);
      }

      return transactions;
    }

    public IDictionary<long, TransactionLogEntry> Load(IEnumerable<long> numbers)
    {
      IList<Common.TransactionLogData> datas = LogStorage.Get(numbers, SchemaVersion);

      var loadedDict = new Dictionary<long, TransactionLogEntry>();
      foreach (Common.TransactionLogData data in datas)
      {
        TransactionLogEntry transaction = LogMapper.TransferToObject(data);
        // Keyed by the entry's own Number; if storage returns several entries with the same
        // number, the last one overwrites the others.
        loadedDict[transaction.Number] = transaction;
      }

      return loadedDict;
    }

    public IDictionary<Guid, TransactionLogEntry> Load(IEnumerable<Guid> ids)
    {
      IList<Common.TransactionLogData> datas = LogStorage.Get(ids, SchemaVersion);

      var loadedDict = new Dictionary<Guid, TransactionLogEntry>();
      foreach (Common.TransactionLogData data in datas)
      {
        TransactionLogEntry transaction = LogMapper.TransferToObject(data);
        // Keyed by the entry's own Id, so ids with no stored entry are simply absent from the
        // result.
        loadedDict[transaction.Id] = transaction;
      }

      return loadedDict;
    }

    public static readonly long TransactionNumberOffset          = Common.TransactionConstants.TransactionNumberOffset;
    public static readonly DateTimeOffset FinalTransactionTimestamp = Common.TransactionConstants.FinalTransactionTimestamp;
    public static readonly long FinalTransactionNumber           = Common.TransactionConstants.FinalTransactionNumber;
    public static readonly Guid FinalTransactionId               = Common.TransactionConstants.FinalTransactionId;

    public static long GetTransactionNumberFromTime(DateTimeOffset time)
    {
      // For example, the first transaction timestamp gives 0, one tick later gives 1, and one
      // second later gives 10,000,000; using UtcTicks makes the offset of the input irrelevant.
      long number = time.UtcTicks - TransactionNumberOffset;
      return number;
    }

    public static ITransactionLogEntry FinalTransaction
    {
      get
      {
        // The lock makes the lazy creation happen once, so every caller gets the same instance
        // with the null user, empty computer name, zero duration and the final timestamp.
        lock (s_SyncRoot)
        {
          if (s_FinalTransaction == null)
          {
            var nullUser = IdentityMapper.NullUser;
            s_FinalTransaction = new TransactionLogEntry(FinalTransactionId, FinalTransactionNumber, string.Empty, nullUser, "THIS IS THE END MY FRIEND.")
            {
              ClientComputer = string.Empty,
              Duration       = TimeSpan.Zero        ,
              StartTime      = FinalTransactionTimestamp
            };
          }

          return s_FinalTransaction;
        }
      }
    }


    static TransactionLogEntry s_FinalTransaction;

    static readonly object s_SyncRoot = new object();


    private Server.CachedTransactionLogStorage LogStorage
    {
      get
      {
        return m_LogStorage;
      }
    }

    private TransactionLogDataMapper LogMapper
    {
      get
      {
        return m_LogMapper;
      }
    }

    private readonly Server.CachedTransactionLogStorage m_LogStorage;
    private readonly TransactionLogDataMapper m_LogMapper;

    private IDatabaseSchemaVersionProvider VersionProvider { get; set; }

    private System.Version SchemaVersion
    {
      get
      {
        // Read on every call, so a schema version change in the provider affects the next load.
        return this.VersionProvider.PresentSchemaVersion;
      }
    }
  }
}
