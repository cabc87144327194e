/*
 * Visits each tree node before its children, keeping a stack of child enumerators whose top holds
 * Current and whose next entry holds Parent. Subclasses supply the children and the visit. A visit
 * can call SkipCurrentSubtree to leave the current node's children unvisited.
 */
using System.Collections;
using System.Collections.Generic;
using Wintellect.PowerCollections;

namespace Mivotor.Chromeleon.Data.Server.Locking
{
  internal abstract class PreOrderTraversal<T> where T : class
  {
    private readonly T m_Root;
    private bool m_SkipChildren;

    protected PreOrderTraversal(T root)
    {
      m_Root = root;

      // set initial condition
      m_Stack.AddToFront(new List<T> {root}.GetEnumerator());
      // Advancing here makes the root Current before the first visit in Execute.
      CurrentEnumerator.MoveNext();
    }

    public void Execute()
    {
      do
      {
        VisitNode();
      } while (MoveNext());
    }

    private IEnumerator<T> CurrentEnumerator
    {
      get
      {
        if (m_Stack.Count > 0)
        {
          return m_Stack.GetAtFront();
        }

        return null;
      }
    }

    private bool MoveNext()
    {
      // A children enumerator is pushed only when it yields a node, so a leaf leaves nothing on
      // the stack; the skip flag covers a single node and is cleared here.
      if (!m_SkipChildren)
      {
        IEnumerator<T> enumerator = CreateChildrenEnumerator(Current).GetEnumerator();
        if (enumerator.MoveNext())
        {
          m_Stack.AddToFront(enumerator);
          return true;
        }
      }
      else
      {
        m_SkipChildren = false;
      }

      if (CurrentEnumerator.MoveNext())
      {
        return true;
      }

      // Pop finished levels until an ancestor level has a next sibling. For root A with children B
      // and C, after C both levels are popped and Current becomes null.
      do
      {
        m_Stack.RemoveFromFront();
      } while (CurrentEnumerator != null && !CurrentEnumerator.MoveNext());
      return Current != null;
    }

    protected abstract void VisitNode();
    protected abstract IEnumerable<T> CreateChildrenEnumerator(T node);

    internal T Current
    {
      get
      {
        if (CurrentEnumerator != null)
        {
          return CurrentEnumerator.Current;
        }

        return null;
      }
    }

    internal T Parent
    {
      get
      {
        if (m_Stack.Count > 1)
        {
          return m_Stack[1].Current;
        }

        return null;
      }
    }

    internal T Root
    {
      get { return m_Root; }
    }

    readonly Deque<IEnumerator<T>> m_Stack = new Deque<IEnumerator<T>>();

    /// <summary>
    /// use when test for subtree is already done, but the tree needs to be processed recursively (e.g. in the server)
    /// </summary>
    protected void SkipCurrentSubtree()
    {
      m_SkipChildren = true;
    }
  }
}
