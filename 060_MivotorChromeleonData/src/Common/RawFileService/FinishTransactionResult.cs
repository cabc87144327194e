/*
 * Reports the outcome of finishing a transaction: which transaction it was, and whether it was
 * committed or rolled back. The sender fills the settable properties, and the serializer carries
 * the three private fields under their member names.
 */
using Mivotor.Common.Serialization;
using System;

namespace Mivotor.Chromeleon.Data.Common.RawFileService
{
  [CmDataContract]
  public class FinishTransactionResult
  {
    [CmDataMember( MemberName = "Committed" )]
    private bool        m_Committed;

    [CmDataMember( MemberName = "RolledBack" )]
    private bool        m_RolledBack;

    /// <summary>
    /// Remains Guid.Empty until the TransactionId setter is called.
    /// </summary>
    [CmDataMember( MemberName = "TransactionId" )]
    private Guid m_TransactionId = Guid.Empty;

    public FinishTransactionResult()
    {
    }

    public Guid TransactionId
    {
      get
      {
        return m_TransactionId;
      }
      set
      {
        m_TransactionId = value;
      }
    }

    public bool Committed
    {
      get
      {
        return m_Committed;
      }
      set
      {
        m_Committed = value;
      }
    }

    public bool RolledBack
    {
      get
      {
        return m_RolledBack;
      }
      set
      {
        m_RolledBack = value;
      }
    }
  }
}
