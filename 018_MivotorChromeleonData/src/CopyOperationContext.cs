using System;

namespace Mivotor.Chromeleon.Data
{
    /// <summary>
    /// The options of the copy operation running on the current thread, as the innermost
    /// <see cref="CopyOperationScope"/> set them.
    /// </summary>
    internal class CopyOperationContext
    {
        [ThreadStatic]
        private static CopyOperationContext s_Current;

        /// <summary>
        /// The context of the current thread (created on first use, with no options).
        /// </summary>
        internal static CopyOperationContext Current
        {
            get { return s_Current ?? (s_Current = new CopyOperationContext()); }
        }

        internal CopyOptions Options { get; set; }
    }
}
