/*
 * Base pre-order traversal over the lock tree that reads children straight from each item's keyed
 * collection; subclasses supply the visit logic.
 */
namespace Mivotor.Chromeleon.Data.Server.Locking
{
    using System.Collections.Generic;

    /// <summary>
    /// A lock tree traversal.
    /// </summary>
    internal abstract class LockTreeTraversal : PreOrderTraversal<LockItem>
    {
        public LockTreeTraversal(LockItem root) : base(root)
        {
        }

        protected override IEnumerable<LockItem> CreateChildrenEnumerator(LockItem node)
        {
            return node.Children;
        }
    }
}
