using System.Transactions;

namespace Mivotor.Chromeleon.Data
{
    /// <summary>
    /// Every lockable item is also a parent item. SelfLocked tells a direct lock apart from one
    /// that follows from a relationship.
    /// </summary>
    public interface ILockableItem : IParentItem
    {
        /// <summary>
        /// Gets or sets the locked status. 
        /// </summary>
        bool Locked { get; set; }

		/// <summary>
		/// Gets a value indicating whether locking occurs because of a direct relationship  (a newly added sample or an issued template) or is a consequence of a relationship to that object (e.g. all children of a sequence).
		/// </summary>
        bool SelfLocked { get; }
    }
}
