/*
 * Keeps a per-thread stack of resource contexts for raw file operations and lets scopes share it.
 * Current reads the top of the stack, and a scope built without a context reuses the top entry or
 * creates a fresh context.
 */
using System;
using System.Collections.Generic;

namespace Mivotor.Chromeleon.Data
{
    public class RawFileOperationContext : DisposableResourceContext
    {
        /// <summary>
        /// ThreadStatic gives each thread its own stack, and the field starts null on every thread,
        /// which is why Contexts creates it lazily.
        /// </summary>
        [ThreadStatic]
        private static Stack<DisposableResourceContext> s_Contexts;

        public RawFileOperationContext()
        { }

        public static RawFileOperationContext Current
        {
            get
            {
                if (Contexts.Count == 0)
                {
                    return null;
                }
                // Returns null when the top entry is some other kind of context, not only when the
                // stack is empty.
                return Contexts.Peek() as RawFileOperationContext;
            }
        }

        internal static Stack<DisposableResourceContext> Contexts
        {
            get
            {
                if (s_Contexts == null)
                {
                    s_Contexts = new Stack<DisposableResourceContext>();
                }

                return s_Contexts;
            }
        }
    }

    public class RawFileOperationScope : ResourceScope
    {
        public RawFileOperationScope() : this(GetCurrentOrNewContext())
        {
        }

        public RawFileOperationScope(RawFileOperationContext context)
            : base(context)
        {
        }

        protected override Stack<DisposableResourceContext> Contexts
        {
            get { return RawFileOperationContext.Contexts; }
        }

        private static RawFileOperationContext GetCurrentOrNewContext()
        {
            DisposableResourceContext context = null;
            if (RawFileOperationContext.Contexts.Count > 0)
            {
                context = RawFileOperationContext.Contexts.Peek();
            }

            if (context == null)
            {
                context = new RawFileOperationContext();
            }

            return context as RawFileOperationContext;
        }
    }
}
