using Mivotor.Common.Serialization;

namespace Mivotor.Chromeleon.Data.Common.Commands
{
  /// <summary>
  /// Command used transfer locks state synchronization.
  /// </summary>
  [CmDataContract]
  public class AcquireLocksCommand: CommandBase
  {
    /// <summary>
    /// Serialized under "CommandTree". Peers read the value by this name, not by the field name.
    /// </summary>
    [CmDataMember(MemberName = "CommandTree")]
    private readonly AcquireCommandItem m_CommandTree;

    /// <summary>
    /// Serialized under "RevokeOwnLocks" and written through the setter after construction.
    /// </summary>
    [CmDataMember(MemberName = "RevokeOwnLocks")]
    private bool m_RevokeOwnLocks;

    /// <summary>
    /// Default ctor, needed for parameterless initialization.
    /// </summary>
    private AcquireLocksCommand()
    {
    }

    /// <summary>
    /// Ctor
    /// </summary>
    /// <param name="requester"></param>
    /// <param name="item">Tree of checked locks details, with the obtained locks.</param>
    /// <param name="revokeOwnLocks">true if all locks, owned by the same requester, belonging to the trees, will be revoked.</param>
    public AcquireLocksCommand(LockingIdentity requester, AcquireCommandItem item, bool revokeOwnLocks)
      : base(requester)
    {
      RevokeOwnLocks = revokeOwnLocks;

      // The tree is stored without a null check, so CommandTree may return null.
      m_CommandTree = item;
    }

    /// <summary>
    /// Ctor
    /// </summary>
    /// <param name="requester"></param>
    /// <param name="item">Tree of checked locks details, with the obtained locks.</param>
    public AcquireLocksCommand(LockingIdentity requester, AcquireCommandItem item)
      : this(requester, item, false)
    {
    }

    /// <summary>
    /// Returns CommandTree
    /// </summary>
    public AcquireCommandItem CommandTree
    {
      get { return m_CommandTree; }
    }

    /// <summary>
    /// Set/Returns
    /// </summary>
    public bool RevokeOwnLocks
    {
      set { m_RevokeOwnLocks = value; }
      get { return m_RevokeOwnLocks; }
    }
  }
}
