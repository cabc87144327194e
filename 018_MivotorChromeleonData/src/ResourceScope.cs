using System;
using System.Collections.Generic;

namespace Mivotor.Chromeleon.Data
{
    /// <summary>
    /// ResourceScope provides a generic mechanism for regulating the disposal of nested ResourceScopes while managing
    /// the lifetime of DisposableResourceContexts. The scope's target resource context can be specified at construction.
    /// Each subsequent instantiation of a ResourceScope will either reuse the target resource context of the parent
    /// scope or create its own. DisposableResourceContexts are disposed only by the scopes that created them.
    /// </summary>
    /// <remarks>
    /// The most common use of ResourceScopes is with the C# "using" keyword, e.g. using (resourceScope) { ... }.
    /// </remarks>
    public abstract class ResourceScope : IDisposable
    {
        private bool m_Disposed;

        /// <summary>
        /// A stack representing each active ResourceScope in the current thread's context.
        /// </summary>
        protected abstract Stack<DisposableResourceContext> Contexts { get; }

        /// <summary>
        /// Instantiates a new ResourceScope instance.
        /// </summary>
        /// <param name="context">The resource context for this scope.</param>
        public ResourceScope(DisposableResourceContext context)
        {
            // Every scope pushes its context, even one an outer scope already pushed; Dispose
            // relies on these repeated entries to tell the owning scope from sharing ones. A null
            // context is allowed and makes this scope dispose nothing.
            Contexts.Push(context);
        }

        /// <summary>
        /// True if this resource scope has been disposed, false otherwise.
        /// </summary>
        protected bool Disposed { get { return m_Disposed; } set { m_Disposed = value; } }
        
        /// <summary>
        /// Disposes of this ResourceScope instance. If this resource scope is the last scope within the stack using
        /// the target resource context, that context is disposed. The next active resource scope (if there is one) is
        /// set as the active resource scope for the current thread's context.
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Disposes of this ResourceScope instance. If this resource scope is the last scope within the stack using
        /// the target resource context, that context is disposed. The next active resource scope (if there is one) is
        /// set as the active resource scope for the current thread's context.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (!Disposed)
            {
                if (disposing)
                {
                    // Dispose pops the top entry, whichever scope pushed it, so scopes must be
                    // disposed in reverse order of creation. An empty stack means more disposals
                    // than pushes.
                    if (Contexts.Count == 0)
                    {
                        throw new InvalidOperationException();
                    }
                    
                    // Remove the local resource scope.
                    DisposableResourceContext context = Contexts.Pop();

                    // Check if this was the owner of the resource context.
                    if (context != null)
                    {
                        // The same instance directly below means an outer scope still uses it.
                        // Pushes A, A, B: B is disposed at once, the next pop leaves A open, the
                        // last disposes A.
                        if (Contexts.Count == 0 || context != Contexts.Peek())
                        {
                            context.Dispose();
                        }
                    }
                }

                Disposed = true;
            }
        }
    }
}
