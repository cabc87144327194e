using System;
using System.Collections.Generic;
using Mivotor.Chromeleon.Common;

namespace Mivotor.Chromeleon.Data.Common.Replication.Exceptions
{
  /// <summary>
  /// Duplicate data vault server name exception.
  /// </summary>
  internal sealed class DuplicateDataVaultServerNameException : Exception
  {
    /// <summary>
    /// The m_message to build and identify uniq exception.
    /// </summary>
    private readonly string m_Message;

    /// <summary>
    /// Initializes a new instance of the <see cref="DuplicateDataVaultServerNameException"/> class.
    /// </summary>
    /// <param name="dataVaultServerInfo">The vault server info.</param>
    /// <param name="duplicateServerNames">The duplicate server names.</param>
    public DuplicateDataVaultServerNameException(IDataItemInfo dataVaultServerInfo, IEnumerable<IDataItemInfo> duplicateServerNames)
    {
      // The message names the shared server name, then each clashing entry's id and host name.
      m_Message = string.Format("Duplicate Data Vault Server Name '{0}' - Duplicate Server Names: ", dataVaultServerInfo.Name);
      foreach (IDataItemInfo dataItemInfo in duplicateServerNames)
      {
        // With no clashing entries, the message ends after the header.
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
