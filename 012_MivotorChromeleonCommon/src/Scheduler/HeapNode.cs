/*
 * A tree node for a heap: each node links to a parent, to one entry of its children's list, and to
 * left and right neighbours in a doubly linked sibling list. Rank counts the direct children.
 * AddChild either installs the first child or appends to the existing children's sibling list
 * through AddSibling. Remove detaches a node from its parent and neighbours but keeps its own
 * children. Keys are never compared here.
 */
using System;
using Mivotor.Chromeleon.Common.Scheduler.Exceptions;

namespace Mivotor.Chromeleon.Common.Scheduler
{
    public class HeapNode<T> where T : IComparable<T>
    {
        protected internal HeapNode<T> LeftSibling { get; set; }
        protected internal HeapNode<T> RightSibling { get; set; }
        protected internal int Rank { get; set; }
        protected internal HeapNode<T> Parent { get; set; }
        public T Key { get; set; }
        /// <summary>
        /// Points to one member of the children's list, not necessarily the leftmost, because
        /// Remove may repoint it to a left neighbour; use LeftMostSibling to reach the start.
        /// </summary>
        internal HeapNode<T> Children;

        public HeapNode()
        {
            Parent = null;
            Children = null;
            LeftSibling = null;
            RightSibling = null;
            Rank = 0;
        }

        public bool AddChild(HeapNode<T> heapNode)
        {
            if (Children != null)
            {
                // AddSibling gives the new node this node's Parent and increments its Rank, so
                // adding three children leaves Rank at 1, 2, then 3.
                Children.AddSibling(heapNode);
            }
            else
            {
                Children = heapNode;
                heapNode.Parent = this;
                // Rank is assigned rather than incremented, which is correct only because this
                // branch runs when there are no children.
                this.Rank = 1;
            }
            return true;
        }

        internal bool AddSibling(HeapNode<T> heapNode)
        {
            // The walk starts at this node, so on a single-element list the new node goes directly
            // to its right.
            HeapNode<T> rightMostChild = RightMostSibling();
            if (rightMostChild != null)
            {
                rightMostChild.RightSibling = heapNode;
                heapNode.LeftSibling = rightMostChild;
                heapNode.Parent = this.Parent;
                heapNode.RightSibling = null;
                if (this.Parent != null)
                {
                    this.Parent.Rank++;
                }
            }
            else
            {
                return false; // should never happen if a valid child was added beforehand
            }
            return true;
        }

        public bool Remove()
        {
            // take care of parent & children first
            if (Parent != null)
            {
                // The parent must be moved off this node to a remaining neighbour; otherwise
                // Children would still reach the detached node and lose the rest of the list.
                Parent.Rank--;
                if (this.LeftSibling != null)
                {
                    Parent.Children = LeftSibling;
                }
                else if (this.RightSibling != null)
                {
                    Parent.Children = RightSibling;
                }
                else
                {
                    Parent.Children = null;
                }
            }


            // take care of siblings
            if (this.LeftSibling != null)
            {
                this.LeftSibling.RightSibling = this.RightSibling;
            }
            if (this.RightSibling != null)
            {
                this.RightSibling.LeftSibling = this.LeftSibling;
            }
            // Clearing the links lets the node be inserted elsewhere as a standalone node; its
            // Children subtree stays attached.
            this.LeftSibling = null; this.RightSibling = null; this.Parent = null;

            return true;
        }

        private HeapNode<T> RightMostSibling()
        {
            HeapNode<T> heapNode = this;
            // The loop body is empty; the loop header walks right until the last sibling.
            for (; heapNode.RightSibling != null; heapNode = heapNode.RightSibling) ;

            return heapNode;
        }

        public HeapNode<T> LeftMostSibling()
        {
            HeapNode<T> heapNode = this;
            for (; heapNode.LeftSibling != null; heapNode = heapNode.LeftSibling) ;

            return heapNode;
        }
    }
}
