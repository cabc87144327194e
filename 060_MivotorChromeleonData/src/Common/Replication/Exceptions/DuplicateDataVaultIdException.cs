using System;
using System.Collections.Generic;
using Mivotor.Chromeleon.Common;
using Mivotor.Chromeleon.Data.Common.Properties;

namespace Mivotor.Chromeleon.Data.Common.Replication.Exceptions
{
  /// <summary>
  /// Duplicate data vault id exception.
  /// </summary>
  internal sealed class DuplicateDataVaultIdException : Exception
  {
    /// <summary>
    /// The m_message to build and identify uniq exception.
    /// </summary>
    private readonly string m_Message;

    /// <summary>
    /// Initializes a new instance of the <see cref="DuplicateDataVaultIdException"/> class.
    /// </summary>
    /// <param name="vaultServerInfo">The vault server info.</param>
    /// <param name="dataVaultInfo">The data vault info.</param>
    /// <param name="duplicateDataVaultIds">The duplicate data vault ids.</param>
    public DuplicateDataVaultIdException(IDataItemInfo vaultServerInfo, IDataItemInfo dataVaultInfo, IEnumerable<IDataItemInfo> duplicateDataVaultIds)
    {
      // Part one names the vault id and host, and each clashing entry is appended using the
      // part-two format.
      m_Message = string.Format(Resources.ERROR_MESSAGE_DUPLICATE_DATAVAULT_PART_ONE, dataVaultInfo.Id, vaultServerInfo.Name);

      foreach (IDataItemInfo dataItemInfo in duplicateDataVaultIds)
      {
        // With no clashing entries, the message is only part one.
        m_Message += string.Format(Resources.ERROR_MESSAGE_DUPLICATE_DATAVAULT_PART_TWO, dataItemInfo.Id, dataItemInfo.Name);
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
