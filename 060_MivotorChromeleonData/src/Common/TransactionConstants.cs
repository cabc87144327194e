using System;

namespace Mivotor.Chromeleon.Data.Common
{
  /// <summary>
  /// Semantic constants used across various Transaction DataLayer entities.
  /// </summary>
  /// <seealso cref="ITransactionTimeSeries"     />
  /// <seealso cref="TransactionLogEntry"        />
  /// <seealso cref="TransactionLogManager"      />
  /// <seealso cref="Data.History.HistoryData"   />
  /// <seealso cref="Data.History.HistoryManager"/>
  public static class TransactionConstants 
  {
    // DO NOT TOUCH, MOVE, DELETE - here for backwards compatibility support
    public static readonly DateTimeOffset FirstTransactionTimestamp = new DateTimeOffset(2000, 01, 01, 0, 0, 0, TimeSpan.Zero);
    /// <summary>
    /// Transaction numbers are UTC ticks counted from the first transaction timestamp. A time one
    /// tick after it is number 1, which matches FirstTransactionNumber.
    /// </summary>
    public static readonly long TransactionNumberOffset = FirstTransactionTimestamp.UtcTicks;
    public static readonly DateTimeOffset FinalTransactionTimestamp = DateTimeOffset.MaxValue;
    public static readonly long FirstTransactionNumber = 1;
    /// <summary>
    /// Ticks of the maximum timestamp minus the offset, so this is the largest number that any
    /// timestamp can produce.
    /// </summary>
    public static readonly long FinalTransactionNumber = FinalTransactionTimestamp.Ticks - TransactionNumberOffset;
    /// <summary>
    /// Reserved number at the start of the final day before the maximum timestamp, used to mark the
    /// current version; real timestamps must stay below it.
    /// </summary>
    public static readonly long CurrentVersionTransactionNumber = (FinalTransactionTimestamp - TimeSpan.FromDays(1)).Ticks + 1 - TransactionNumberOffset;

    public static readonly Guid NullTransactionId = new Guid("{00000000-4A98-4AEC-9EF7-E66B064FEBAB}");
    public static readonly Guid FirstTransactionId = new Guid("{ADD511FE-C215-4DCD-BE2C-2BEFF6CAC4A2}");
    public static readonly Guid FinalTransactionId = new Guid("{DEADBEEF-1F0C-4377-ACDA-96AD42820E39}");
  }
}
