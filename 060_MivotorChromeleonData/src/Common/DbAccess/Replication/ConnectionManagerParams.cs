/*
 * Holds the data vault connection parameters together with the data vault name, and rejects null
 * arguments when it is constructed.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using Mivotor.Chromeleon.Data.Configuration;
using JetBrains.Annotations;


namespace Mivotor.Chromeleon.Data.Common.DbAccess.Replication
{
  [SuppressMessage( "Microsoft.Performance", "CA1812:AvoidUninstantiatedInternalClasses",
    Justification = "ConnectionManagerParams is instantiated by DataVaultUriConnectionResolver." )]
  public class ConnectionManagerParams
  {
    /// <summary>
    /// All three arguments must be non-null, and each failure throws ArgumentNullException naming
    /// the argument. schemaName is checked in the same way but is not kept in a field.
    /// </summary>
    public ConnectionManagerParams( [NotNull] Chromeleon7DataVaultConnectionParameters chromeleon7DataVaultConnectionParameters, [NotNull] string schemaName, [NotNull] string dataVaultName )
    {
      if ( chromeleon7DataVaultConnectionParameters == null )
      {
        throw new ArgumentNullException( "chromeleon7DataVaultConnectionParameters" );
      }

      if ( schemaName == null )
      {
        throw new ArgumentNullException( "schemaName" );
      }

      if ( dataVaultName == null )
      {
        throw new ArgumentNullException( "dataVaultName" );
      }

      m_Chromeleon7DataVaultConnectionParameters = chromeleon7DataVaultConnectionParameters;
      m_DataVaultName = dataVaultName;
    }


    public Chromeleon7DataVaultConnectionParameters Chromeleon7DataVaultConnectionParameters
    {
      get
      {
        return m_Chromeleon7DataVaultConnectionParameters;
      }
    }

    public string DataVaultName
    {
      get
      {
        return m_DataVaultName;
      }
    }


    /// <summary>
    /// Both fields are readonly and are set only in the constructor, so an instance never changes
    /// after construction.
    /// </summary>
    readonly Chromeleon7DataVaultConnectionParameters m_Chromeleon7DataVaultConnectionParameters;
    readonly string m_DataVaultName;
  }
}
