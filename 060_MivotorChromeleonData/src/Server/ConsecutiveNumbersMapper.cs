/*
 * Keeps counters in one database table, one row per category, read and written through a
 * CommandManager. LockValue must run inside an open transaction. It issues an UPDATE that sets the
 * value column to itself, which does not change the value. It inserts the row with a start value
 * when none exists, then reads the current value back. Callers write the new value with
 * UpdateValue before the transaction ends. UpdateValue updates the row, or inserts it when no row
 * matched. GetValues reads several categories in one query and fills in a default for those with
 * no row.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;

using Mivotor.Chromeleon.Data.Exceptions;

namespace Mivotor.Chromeleon.Data.Server
{
    /// <summary>
    /// Provides a set of consecutive numbers.
    /// </summary>
    /// <remarks>
    /// Guarantees unique numbers even if multiple writers are used.
    /// </remarks>
    internal class ConsecutiveNumbersMapper
    {
        #region Initialization

        /// <summary>
        /// Creates a new instance of the <see cref="ConsecutiveNumbersMapper"/> class.
        /// </summary>
        /// <param name="commandManager">The <see cref="CommandManager"/> to use.</param>
        /// <exception cref="ArgumentNullException"><paramref name="commandManager"/> is <b>null</b>.</exception>
        public ConsecutiveNumbersMapper( CommandManager commandManager )
        {
            // Every method goes through this command manager, so a null value is rejected here
            // rather than on first use.
            if( commandManager == null )
                throw new ArgumentNullException( "commandManager" );

            m_CommandManager = commandManager;
        }

        #endregion

        /// <summary>
        /// Loops until the no-op update touches a row or the insert succeeds, then reads the stored
        /// value. A category seen for the first time therefore returns startValue; an existing one
        /// returns its stored value and ignores startValue.
        /// </summary>
        public long LockValue( string category, long startValue )
        {
            if( string.IsNullOrEmpty( category ) )
                throw new StringArgumentNullOrEmptyException( "category" );

            ConnectionManager connectionManager = CommandManager.ConnectionManager;
            // Checked before any SQL runs. The point of the no-op update is to keep the row held
            // until the surrounding transaction ends, so without a transaction there is nothing to
            // hold.
            if( !connectionManager.IsTransactionPending )
                throw new InvalidOperationException( "The value can't be locked without active transaction." );

            // The doubled braces survive this first format as a literal {0}, which
            // CommandManager.Execute later fills with the category parameter. Setting the column
            // to itself leaves the value unchanged but still counts the row as affected.
            string commandFormat = string.Format( "UPDATE {0} SET {1} = {1} WHERE {2} = {{0}}",
                CommandManager.SyntaxHelper.GetQualifiedTableName( DatabaseSchema.ConsecutiveNumberTable ),
                CommandManager.SyntaxHelper.GetQuotedColumnName( DatabaseSchema.ConsecutiveNumberLastValueColumn ),
                CommandManager.SyntaxHelper.GetQuotedColumnName( DatabaseSchema.ConsecutiveNumberCategoryColumn ) );

            CommandTypeConverters converters = CommandManager.TypeConverters;
            // The single parameter is built once and reused on every pass through the retry loop.
            IEnumerable<CommandParameter> parameters = new List<CommandParameter>
            {
                new CommandParameter( converters, DatabaseSchema.ConsecutiveNumberCategoryColumn.ColumnName, category ),
            };

            bool acquisitionDone = false;
            int attempts = 1;      // at most 2 attempts (in case of too many retries we want to prevent the process from hanging)
            while( !acquisitionDone )
            {
                // Try to update the category in place
                int rowsAffected = CommandManager.Execute( commandFormat, parameters, /* ignoreCurrentCommandTimeout */ -1 );
                // Zero affected rows means no row exists yet for this category.
                if( rowsAffected == 0 )
                {
                    // in case the update had no effect -> just insert the same value
                    try
                    {
                        // On success the new row holds startValue, so GetValue below returns
                        // startValue.
                        InsertValue( category, startValue );
                        acquisitionDone = true;
                    }
                    catch( Exception )
                    {
                        // its not exactly clear when or why this situation happens, but we leave
                        // this try-catch statement, so if anything goes wrong we just retry once again
                        // (which normally solves the problem)
                        acquisitionDone = false;
                        // Trace: attempts starts at 1. The first failure tests 1 against zero and
                        // leaves 0, so the update is tried again. A second failure tests 0, which
                        // matches, and rethrows the original exception.
                        if( attempts-- == 0 )
                            throw;
                    }
                }
                else
                {
                    // otherwise from now on we have exclusive access
                    acquisitionDone = true;
                }
            }

            // now we can select the current value
            return GetValue( category );
        }

        /// <summary>
        /// Needs no transaction of its own. Inside one, after LockValue, it replaces the value that
        /// LockValue returned.
        /// </summary>
        public void UpdateValue( string category, long value )
        {
            if( string.IsNullOrEmpty( category ) )
                throw new StringArgumentNullOrEmptyException( "category" );

            IDictionary<DataColumn, object> newValues = new Dictionary<DataColumn, object>();
            newValues.Add( DatabaseSchema.ConsecutiveNumberLastValueColumn, value );
            IDictionary<DataColumn, object> conditions = new Dictionary<DataColumn, object>();
            conditions.Add( DatabaseSchema.ConsecutiveNumberCategoryColumn, category );

            // The return value is the number of affected rows, so 0 means the category has no row
            // yet.
            if( CommandManager.Update( newValues, conditions, /* ignoreCurrentCommandTimeout */ -1 ) == 0 )
            {
                // Nothing has been updated -> category doesn't exist -> insert.
                InsertValue( category, value );
            }
        }

        /// <summary>
        /// Example: for categories {"A", "B"} with defaultValue 0, where only A has a stored value
        /// of 42, the result is {A: 42, B: 0}.
        /// </summary>
        public IDictionary<string, long> GetValues( IEnumerable<string> categories, long defaultValue )
        {
            if( categories == null )
                throw new ArgumentNullException( "categories" );

            // The list is built once because it is read twice: in the validation loop and for the
            // IN condition.
            List<string> categoriesList = categories.ToList();

            IDictionary<string, long> resultValues = new Dictionary<string, long>();
            foreach( string category in categoriesList )
            {
                // Null or empty entries throw before any query runs. A repeated category also
                // throws, from Dictionary.Add.
                if( String.IsNullOrEmpty( category ) )
                    throw new ArgumentException();

                resultValues.Add( category, defaultValue );
            }

            IList<QueryExpression> whereConditions = new List<QueryExpression>();
            whereConditions.Add( new ColumnOperatorInExpression(
                CommandManager.ConnectionMetadata, DatabaseSchema.ConsecutiveNumberCategoryColumn, "IN", categoriesList , 0) );

            IList<DataColumn> selectColumns = new List<DataColumn> { DatabaseSchema.ConsecutiveNumberCategoryColumn, DatabaseSchema.ConsecutiveNumberLastValueColumn };
            // Returns one row per stored category that matches the IN list; no ordering is
            // requested.
            foreach( var row in CommandManager.Select( whereConditions, selectColumns, new OrderColumn[] { } ) )
            {
                // Both column types are checked before the casts below, so a column of the wrong
                // type fails here instead of in the cast.
                CommandManager.CheckResultColumn( row, DatabaseSchema.ConsecutiveNumberCategoryColumn, typeof( string ) );
                CommandManager.CheckResultColumn( row, DatabaseSchema.ConsecutiveNumberLastValueColumn, typeof( long ) );

                string category = row[DatabaseSchema.ConsecutiveNumberCategoryColumn] as string;
                long value = (long)row[DatabaseSchema.ConsecutiveNumberLastValueColumn];
                // Replaces the default set earlier for this category with the stored value.
                resultValues[category] = value;
            }

            return resultValues;
        }

        /// <summary>
        /// Called only from LockValue, after the row is known to exist. The scalar is cast straight
        /// to long.
        /// </summary>
        private long GetValue( string category )
        {
            IDictionary<DataColumn, object> conditions = new Dictionary<DataColumn, object>();
            conditions.Add( DatabaseSchema.ConsecutiveNumberCategoryColumn, category );

            object scalarValue = CommandManager.SelectScalar( conditions, DatabaseSchema.ConsecutiveNumberLastValueColumn );
            return (long)scalarValue;
        }

        /// <summary>
        /// Writes a new row with both the category and its value. Any failure propagates to the
        /// caller, and in LockValue that starts the retry.
        /// </summary>
        private void InsertValue( string category, long value )
        {
            IDictionary<DataColumn, object> newValues = new Dictionary<DataColumn, object>();
            newValues.Add( DatabaseSchema.ConsecutiveNumberCategoryColumn, category );
            newValues.Add( DatabaseSchema.ConsecutiveNumberLastValueColumn, value );

            CommandManager.Insert( newValues );
        }

        #region Fields

        private CommandManager CommandManager
        {
            get
            {
                return m_CommandManager;
            }
        }

        private readonly CommandManager m_CommandManager;

        #endregion
    }
}
