/*
 * Visits each tree node after all of its children, keeping a stack of child enumerators instead of
 * recursing; subclasses supply the children and the visit.
 */
using System.Collections;
using System.Collections.Generic;
using Wintellect.PowerCollections;

namespace Mivotor.Chromeleon.Data.Server.Locking
{
  internal abstract class PostOrderTraversal<T> where T : class
  {
    protected PostOrderTraversal(T root)
    {
      // set initial condition
      m_Stack.AddToFront(new List<T> {root}.GetEnumerator() );
    }

    public void Execute()
    {
      while (MoveNext())
      {
        VisitNode();
      }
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
      // Descend along first unvisited children until a node has none. Popping the exhausted top
      // enumerator exposes the parent whose children are all done, and that parent becomes
      // Current. For root A with one child B, B is visited, then A, and the walk ends when A's
      // one-item list runs out.
      while (CurrentEnumerator.MoveNext())
      {
        IEnumerator<T> enumerator = CreateChildrenEnumerable(Current).GetEnumerator();
        m_Stack.AddToFront(enumerator);
      }

      m_Stack.RemoveFromFront();
      return Current != null;
    }

    protected abstract void VisitNode();
    protected abstract IEnumerable<T> CreateChildrenEnumerable(T node);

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

    readonly Deque<IEnumerator<T>> m_Stack = new Deque<IEnumerator<T>>();
  }
}
