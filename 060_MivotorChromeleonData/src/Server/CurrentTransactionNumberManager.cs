using System;
using System.Collections.Generic;
using System.Data;
using System.Diagnostics;
using System.Linq;
using Mivotor.Chromeleon.Data.Exceptions;

namespace Mivotor.Chromeleon.Data.Server
{
    /// <summary>
    /// Hands out rising transaction numbers derived from elapsed time and stored in counter rows,
    /// keeping every new number at least MinimumNextNumberGap above any number already known.
    /// </summary>
    internal class CurrentTransactionNumberManager
    {
        #region Initialization

        public const long DefaultValue = 0;
        /// <summary>
        /// GetCommittedNumber returns this when the committed number cannot be confirmed, so it
        /// must be distinguishable from an untouched counter.
        /// </summary>
        public const long ErrorValue = -1;   // Must be different from the default value!
        public const string ReservedTransactionCounterCategory = "Transaction";
        public const string ReservedNewTransactionCounterCategory = "LastTransaction";
        public const string ReservedOldTransactionCounterCategory = "TransactionCopy";
        public const string CommittedTransactionCounterCategory = "CommittedTransaction";

        private const int MinimumNextNumberGap = 5000;
        private const int MaximumNextNumberGap = 15000;
        private const int LogReaderCommandTimeout = 3;

        ///<summary>
        /// Creates an instance of a CurrentTransactionNumberManager implementation.
        /// </summary>
        /// <param name="commandManager">
        /// The CommandManager to use.
        /// </param>
        /// <exception cref="ArgumentNullException">
        /// <paramref name="commandManager"/> is a null reference.
        /// </exception>
        public CurrentTransactionNumberManager( CommandManager commandManager )
        {
            if( commandManager == null )
                throw new ArgumentNullException( "commandManager" );

            m_ConnectionManager = commandManager.ConnectionManager;
            m_CommandManager = commandManager;

            // The stopwatch offset anchors numbers to UTC ticks at construction; later numbers
            // advance with the monotonic stopwatch, so a wall-clock change does not move them
            // backwards.
            m_CurrentTimeWatchOffset = DateTimeOffset.Now.UtcTicks - TransactionLogMapper.TransactionNumberOffset;
            CurrentTimeWatch.Start();
            m_ConsecutiveNumbersMapper = new ConsecutiveNumbersMapper( commandManager );
        }

        #endregion Initialization

        #region Methods

        /// <summary>
        /// Runs in its own transaction so both counter rows stay locked until the new number is
        /// committed; any failure rolls back and leaves the counters unchanged.
        /// </summary>
        public long GetNextNumber( long greatestKnownTransactionNumber )
        {
            if( ConnectionManager.IsTransactionPending )
                throw new InvalidOperationException( Common.ErrorMessages.CannotBeUsedWithActiveTransaction );

            ConnectionManager.BeginTransaction();
            try
            {
                long value = GetNextNumberImplementation( greatestKnownTransactionNumber );

                ConnectionManager.Commit();
                return value;
            }
            catch( Exception )
            {
                ConnectionManager.Rollback();
                throw;
            }
        }

        /// <summary>
        /// Both counter rows are locked before reading so concurrent callers are serialised and
        /// cannot produce the same number.
        /// </summary>
        private long GetNextNumberImplementation( long greatestKnownTransactionNumber )
        {
            long maximumKnownTransactionNumber = ConsecutiveNumbersMapper.LockValue( ReservedTransactionCounterCategory, DefaultValue );
            long newTransactionNumber = ConsecutiveNumbersMapper.LockValue( ReservedNewTransactionCounterCategory, DefaultValue );
            // Transaction greater than LastTransaction means an earlier number was written by the
            // single-counter path; that value is copied to TransactionCopy before both are
            // overwritten.
            if( maximumKnownTransactionNumber > newTransactionNumber )
                ConsecutiveNumbersMapper.UpdateValue( ReservedOldTransactionCounterCategory, maximumKnownTransactionNumber );

            long transactionNumberFromCurrentTime = GetTransactionNumberFromCurrentTime();

            greatestKnownTransactionNumber = Math.Max( greatestKnownTransactionNumber, maximumKnownTransactionNumber );
            // If the clock-based number is not more than 5,000 above the greatest known number, a
            // random gap is used instead. For example, known 1,000,000 and gap 7,321 give
            // 1,007,321. Random.Next excludes its upper bound, so the gap is 5,000 to 14,999.
            if( transactionNumberFromCurrentTime <= greatestKnownTransactionNumber + MinimumNextNumberGap )
            {
                // Gap must be at least 5,000!  Never go back!!!!
                int gap = NextNumberGapRandom.Next( MinimumNextNumberGap, MaximumNextNumberGap );
                transactionNumberFromCurrentTime = greatestKnownTransactionNumber + gap;
            }
            // Both counters receive the same value, so equal counters signal that the last number
            // came from this path.
            ConsecutiveNumbersMapper.UpdateValue( ReservedTransactionCounterCategory, transactionNumberFromCurrentTime );
            ConsecutiveNumbersMapper.UpdateValue( ReservedNewTransactionCounterCategory, transactionNumberFromCurrentTime );

            return transactionNumberFromCurrentTime;
        }

        ///<summary>
        /// Generates a new number for a list of entries that are written at the same time as unit.
        /// </summary>
        /// <param name="greatestKnownTransactionNumber">
        /// The greatest known number the new generated number must be bigger
        /// </param>
        /// <returns>
        /// The newly generated number.
        /// </returns>
        /// <exception cref="InvalidOperationException">
        /// This method is called while a transaction is pending.
        /// </exception>
        /// <remarks>
        /// The generated numbers are not guaranteed to be consecutive (or any other constraint) but unique and type of <seealso cref="DefaultValue" />
        /// </remarks>
        public long GetNextNumberOld( long greatestKnownTransactionNumber )
        {
            if( ConnectionManager.IsTransactionPending )
                throw new InvalidOperationException( Common.ErrorMessages.CannotBeUsedWithActiveTransaction );

            ConnectionManager.BeginTransaction();
            try
            {
                long maximumKnownTransactionNumber = ConsecutiveNumbersMapper.LockValue( ReservedTransactionCounterCategory, DefaultValue );

                long transactionNumberFromCurrentTime = GetTransactionNumberFromCurrentTime();
                greatestKnownTransactionNumber = Math.Max( greatestKnownTransactionNumber, maximumKnownTransactionNumber );
                if( transactionNumberFromCurrentTime <= greatestKnownTransactionNumber + MinimumNextNumberGap )
                {
                    // Gap must be at least 5,000!  Never go back!!!!
                    int gap = NextNumberGapRandom.Next( MinimumNextNumberGap, MaximumNextNumberGap );
                    transactionNumberFromCurrentTime = greatestKnownTransactionNumber + gap;
                }
                ConsecutiveNumbersMapper.UpdateValue( ReservedTransactionCounterCategory, transactionNumberFromCurrentTime );

                ConnectionManager.Commit();

                return transactionNumberFromCurrentTime;
            }
            catch( Exception )
            {
                ConnectionManager.Rollback();
                throw;
            }
        }

        private ConsecutiveNumbersMapper ConsecutiveNumbersMapper
        {
            get
            {
                return m_ConsecutiveNumbersMapper;
            }
        }

        private readonly ConsecutiveNumbersMapper m_ConsecutiveNumbersMapper;

        ///<summary>
        /// Sets the committed transaction number. If a greater number has already been committed,
        /// a new transaction number is generated and set instead.
        /// </summary>
        ///<param name="value">
        /// The value that is set as committed number.
        /// </param>
        ///<returns>
        /// The number that has actually been set as committed number.
        ///</returns>
        /// <exception cref="InvalidOperationException">
        /// This method is called while no transaction is pending.
        /// </exception>
        public long SetCommittedNumber( long value )
        {
            if( !ConnectionManager.IsTransactionPending )
                throw new InvalidOperationException( "The value can't be set when no transaction is active." );

            long lastValue = ConsecutiveNumbersMapper.LockValue( CommittedTransactionCounterCategory, 0 );
            // A smaller value than the one already committed would make the committed number go
            // back, so a fresh number above it is generated and stored instead.
            if( lastValue > value )
                value = GetNextNumberImplementation( value );

            ConsecutiveNumbersMapper.UpdateValue( CommittedTransactionCounterCategory, value );

            return value;
        }


        /// <summary>
        /// Gets the currently committed transaction number.
        /// </summary>
        /// <returns>
        /// Returns the currently committed transaction number, or <see cref="ErrorValue"/> if it can't be confirmed.
        /// </returns>
        public long GetCommittedNumber()
        {
            KeyValuePair<long, bool> numberOut = GetCommittedNumberFromCounters();
            if( numberOut.Value )
                return numberOut.Key;

            int logEntries;
            if( TryGetNumberOfLogEntries( numberOut.Key, out logEntries ) )
            {
                if( logEntries == 0 )
                    return ErrorValue;

                return numberOut.Key;
            }

            return ErrorValue;
        }

        #endregion

        #region Utility methods

        private ConnectionManager ConnectionManager
        {
            get
            {
                return m_ConnectionManager;
            }
        }

        private CommandManager CommandManager
        {
            get
            {
                return m_CommandManager;
            }
        }

        /// <summary>
        /// Ticks since construction plus the UTC-based offset.
        /// </summary>
        private long GetTransactionNumberFromCurrentTime()
        {
            return CurrentTimeWatch.Elapsed.Ticks + CurrentTimeWatchOffset;
        }

        private Stopwatch CurrentTimeWatch
        {
            get
            {
                return m_Watch;
            }
        }

        private long CurrentTimeWatchOffset
        {
            get
            {
                return m_CurrentTimeWatchOffset;
            }
        }

        private System.Random NextNumberGapRandom
        {
            get
            {
                return m_NextNumberGapRandom;
            }
        }

        /// <summary>
        /// The flag is true only when the committed counter is ahead of TransactionCopy.
        /// Transaction ahead of LastTransaction returns Transaction unconfirmed; otherwise
        /// TransactionCopy is returned unconfirmed. Missing rows count as DefaultValue.
        /// </summary>
        private KeyValuePair<long, bool> GetCommittedNumberFromCounters()
        {
            string[] categories = new String[] {
        ReservedTransactionCounterCategory, ReservedNewTransactionCounterCategory, ReservedOldTransactionCounterCategory, CommittedTransactionCounterCategory
      };

            IDictionary<string, long> valueOfAllPossibilities = ConsecutiveNumbersMapper.GetValues( categories, DefaultValue );

            long maximumKnownTransactionNumber = valueOfAllPossibilities[ReservedTransactionCounterCategory];
            long newTransactionNumber = valueOfAllPossibilities[ReservedNewTransactionCounterCategory];
            long oldTransactionNumber = valueOfAllPossibilities[ReservedOldTransactionCounterCategory];
            long committedTransactionNumber = valueOfAllPossibilities[CommittedTransactionCounterCategory];

            if( maximumKnownTransactionNumber > newTransactionNumber )
            {
                return new KeyValuePair<long, bool>( maximumKnownTransactionNumber, false );
            }
            else if( committedTransactionNumber > oldTransactionNumber )
            {
                return new KeyValuePair<long, bool>( committedTransactionNumber, true );
            }

            return new KeyValuePair<long, bool>( oldTransactionNumber, false );
        }

        /// <summary>
        /// Counts the transaction log entries that carry the given transaction number.
        /// </summary>
        /// <param name="transactionNumber">The transaction number to look for.</param>
        /// <param name="logEntries">The number of log entries found.</param>
        /// <returns><b>true</b> if the entries could be counted; otherwise <b>false</b>.</returns>
        private bool TryGetNumberOfLogEntries( long transactionNumber, out int logEntries )
        {
            IList<DataColumn> columns = new List<DataColumn> { DatabaseSchema.TransactionNumberColumn };
            IDictionary<DataColumn, object> conditions = new Dictionary<DataColumn, object>
      {
        { DatabaseSchema.TransactionNumberColumn, transactionNumber },
      };

            // A short timeout keeps the lookup from blocking for long; the previous timeout is
            // always restored in finally, even when the select throws.
            int currentCommandTimeout = ConnectionManager.CommandTimeout;
            ConnectionManager.CommandTimeout = LogReaderCommandTimeout;

            try
            {
                logEntries = CommandManager.Select( conditions, columns ).Count();
                return true;
            }
            catch( Exception )
            {
                logEntries = 0;
                return false;
            }
            finally
            {
                ConnectionManager.CommandTimeout = currentCommandTimeout;
            }
        }

        #endregion

        private readonly Stopwatch m_Watch = new Stopwatch();
        private readonly ConnectionManager m_ConnectionManager;
        private readonly CommandManager m_CommandManager;
        private readonly System.Random m_NextNumberGapRandom = new System.Random();
        private readonly long m_CurrentTimeWatchOffset;
    }
}
