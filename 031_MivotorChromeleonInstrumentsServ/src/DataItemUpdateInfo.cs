namespace Mivotor.Chromeleon.Instruments.Server
{
  using System;
  using Mivotor.Chromeleon.Data;

  /// <summary>
  /// Update information for a data item.
  /// </summary>
  internal class DataItemUpdateInfo
  {
    /// <summary>
    /// The ID of the data item.
    /// </summary>
    private Guid m_Id;

    /// <summary>
    /// The ID of the last transaction log entry for the data item.
    /// </summary>
    private Guid m_LastTransaction;

    /// <summary>
    /// Initializes a new instance of the <see cref="DataItemUpdateInfo"/> class.
    /// </summary>
    /// <param name="dataItem">The data item.</param>
    /// <exception cref="System.ArgumentNullException">The data item is invalid.</exception>
    public DataItemUpdateInfo(IDataItem dataItem)
    {
      if (dataItem == null)
      {
        throw new ArgumentNullException("dataItem");
      }

      m_Id = dataItem.Id;

      if (dataItem.LastUpdateLogEntry != null)
      {
        // A data item with no update log entry is recorded with Guid.Empty as its last
        // transaction.
        m_LastTransaction = dataItem.LastUpdateLogEntry.Id;
      }
      else
      {
        m_LastTransaction = Guid.Empty;
      }
    }

    /// <summary>
    /// Gets the id of the data item.
    /// </summary>
    /// <value>The id.</value>
    public Guid Id
    {
      get
      {
        return m_Id;
      }
    }

    /// <summary>
    /// Gets the id of the last transaction log entry.
    /// </summary>
    /// <value>The last transaction.</value>
    public Guid LastTransaction
    {
      get
      {
        return m_LastTransaction;
      }
    }

    /// <summary>
    /// Returns a <see cref="T:System.String"/> that represents this instance.
    /// </summary>
    /// <returns>
    /// A <see cref="T:System.String"/> that represents this instance.
    /// </returns>
    public override string ToString()
    {
      // Used for diagnostics only; the format is "ID: <guid>, Last Transaction: <guid>".
      return "ID: " + m_Id.ToString() + ", Last Transaction: " + m_LastTransaction.ToString();
    }
  }
}
