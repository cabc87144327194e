/*
 * Looks up the last-update transaction number for a set of item ids and writes each id→number pair
 * into a dictionary supplied by the caller. Each call opens its own connection and closes it in
 * the finally block, even when a query throws. The ids are queried in chunks with an IN
 * expression, and each chunk makes one Select call. An id that is already in the dictionary keeps
 * its earlier value.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;

using Mivotor.Chromeleon.Data.Configuration;
using Mivotor.Chromeleon.Data.Server;

namespace Mivotor.Chromeleon.Data.Common.DbAccess
{
  public class LowLevelDataAccess : ILowLevelDataAccess
  {
    public void GetTransactionVersionNumbers( string name, Chromeleon7DataVaultConnectionParameters parameters, ICollection<Guid> identifiers, IDictionary<Guid, long> txnResult )
    {
      // With null or no ids it returns before opening a connection, and txnResult is left
      // unchanged.
      if ( identifiers == null || identifiers.Count == 0 ) return;

      ConnectionManager connectionManager = null;

      try
      {
        connectionManager = new ConnectionManager( parameters.AdoProvider, parameters.ConnectionString, name, parameters.Encrypted, parameters.SchemaName );
        connectionManager.Open( );

        ConnectionMetadata connectionMetadata = ConnectionMetadataCache.Instance.GetOrCreateMetadata( connectionManager );
        CommandManager commandManager = new CommandManager( connectionManager, connectionMetadata );

        List<DataColumn> dataColumns = new List<DataColumn>
                                           {
                                               DatabaseSchema.ItemIdColumn,
                                               DatabaseSchema.ItemLastItemUpdateTransactionNumberColumn
                                           };

        // Splitting the ids into chunks of 300 keeps each IN list at a bounded size, so a large id
        // set becomes several smaller queries.
        foreach ( IEnumerable<Guid> chunk in ChunkEnumerator.GetChunks( identifiers, 300 ) )
        {
          List<QueryExpression> queryExpressions = new List<QueryExpression>
                                                       {
                                                           new ColumnOperatorInExpression( connectionMetadata, DatabaseSchema.ItemIdColumn, "IN", chunk.Cast<object>( ), 0 )
                                                       };

          IEnumerable<IDictionary<DataColumn, object>> rows = commandManager.Select( queryExpressions, dataColumns, new OrderColumn[0] );

          foreach ( IDictionary<DataColumn, object> row in rows )
          {
            Guid itemId = (Guid) row[DatabaseSchema.ItemIdColumn];
            long txnNumber = (long) row[DatabaseSchema.ItemLastItemUpdateTransactionNumberColumn];
            // The first value seen for an id wins. This also keeps any entries the caller had
            // already put in the dictionary.
            if ( !txnResult.ContainsKey( itemId ) )
            {
              txnResult.Add( itemId, txnNumber );
            }
          }
        }
      }
      finally
      {
        // connectionManager is still null if its constructor threw, so there is nothing to close.
        if ( connectionManager != null )
        {
          connectionManager.Close( );
        }
      }
    }
  }
}
