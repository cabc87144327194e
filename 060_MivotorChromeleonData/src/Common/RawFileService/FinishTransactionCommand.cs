/*
 * Carries a request to close one transaction on a named datasource, identified by its Guid, with
 * separate commit and rollback flags. The serializer writes the four private fields under their
 * member names, and the receiving side reads them back through read-only properties.
 */
using Mivotor.Common.Serialization;
using System;
using System.Runtime.Serialization;

namespace Mivotor.Chromeleon.Data.Common.RawFileService
{
  [CmDataContract]
  public class FinishTransactionCommand
  {
    [CmDataMember( MemberName = "Datasource" )]
    private string           m_Datasource;
    [CmDataMember( MemberName = "Commit" )]
    private bool             m_Commit;
    [CmDataMember( MemberName = "Rollback" )]
    private bool             m_Rollback;
    /// <summary>
    /// Stays Guid.Empty only when the private constructor is used, since the public constructor
    /// stores whatever Guid it is given.
    /// </summary>
    [CmDataMember( MemberName = "TransactionId" )]
    private Guid             m_TransactionId = Guid.Empty;

    /// <summary>
    /// This private constructor is only needed to
    /// let DataContractSerializer do its job
    /// </summary>
    private FinishTransactionCommand()
    {
    }

    /// <summary>
    /// Stores the arguments without checks, so commit and rollback are independent: both or neither
    /// may be true.
    /// </summary>
    public FinishTransactionCommand( 
      string datasource, 
      Guid transactionId, 
      bool commit,
      bool rollback )
    {
      m_Datasource    = datasource;
      m_TransactionId = transactionId;
      m_Commit        = commit;
      m_Rollback      = rollback;
    }

    public string Datasource
    {
      get 
      {
        return m_Datasource;
      }
    }

    public Guid TransactionId
    {
      get 
      {
        return m_TransactionId;
      }
    }

    public bool Commit
    {
      get
      {
        return m_Commit;
      }
    }

    public bool Rollback
    {
      get
      {
        return m_Rollback;
      }
    }
  }
}
