using System;
using System.Collections.Generic;
using Mivotor.Chromeleon.Common;

namespace Mivotor.Chromeleon.Data.Common.Replication.Exceptions
{
  /// <summary>
  /// Its message lists the shared server id followed by each clashing entry's id and host name.
  /// </summary>
  internal sealed class DuplicateDataVaultServerIdException : Exception
  {
    private readonly string m_Message;

    /// <summary>
    /// Initializes a new instance of the <see cref="DuplicateDataVaultServerIdException"/> class.
    /// </summary>
    /// <param name="dataVaultServerInfo">The one vault server info.</param>
    /// <param name="duplicateServerIds">The duplicate server ids.</param>
    public DuplicateDataVaultServerIdException(IDataItemInfo dataVaultServerInfo, IEnumerable<IDataItemInfo> duplicateServerIds)
    {
      // The message text is a fixed English string, not taken from resources like the vault
      // exceptions.
      m_Message = string.Format("Duplicate Data Vault Server ID '{0}' - Duplicate Server IDs: ", dataVaultServerInfo.Id);
      foreach (IDataItemInfo dataItemInfo in duplicateServerIds)
      {
        m_Message += string.Format("[ID: {0} Host: {1}]", dataItemInfo.Id, dataItemInfo.Name);
      }
    }

    /// <summary>
    /// Gets a message that describes the current exception.
    /// </summary>
    public override string Message
    {
      get { return m_Message; }
    }
  }
}
