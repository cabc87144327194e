using System;
using System.Collections.Generic;
using Mivotor.Chromeleon.Common;
using Mivotor.Chromeleon.Data.Common.Properties;

namespace Mivotor.Chromeleon.Data.Common.Replication.Exceptions
{
  /// <summary>
  /// Duplicate data vault name exception.
  /// </summary>
  internal sealed class DuplicateDataVaultNameException : Exception
  {
    /// <summary>
    /// The m_message to build and identify uniq exception.
    /// </summary>
    private readonly string m_Message;

    /// <summary>
    /// Initializes a new instance of the <see cref="DuplicateDataVaultNameException"/> class.
    /// </summary>
    /// <param name="vaultServerInfo">The vault server info.</param>
    /// <param name="dataVaultInfo">The data vault info.</param>
    /// <param name="duplicateDataVaultNames">The duplicate data vault names.</param>
    public DuplicateDataVaultNameException(IDataItemInfo vaultServerInfo, IDataItemInfo dataVaultInfo, IEnumerable<IDataItemInfo> duplicateDataVaultNames)
    {
      // This uses the name-specific part-one text, but the same part-two text as the id exception.
      m_Message = string.Format(Resources.ERROR_MESSAGE_DUPLICATE_DATAVAULT_PART_ONE_NAME, dataVaultInfo.Name, vaultServerInfo.Name);

      foreach (IDataItemInfo dataItemInfo in duplicateDataVaultNames)
      {
        // Each entry found by name contributes its id and name.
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
