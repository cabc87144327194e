using System;
using System.Windows.Forms;

namespace Mivotor.Common.Controls
{
    /// <summary>
    /// Shows the wait cursor until it is disposed, then the cursor shown before.
    /// </summary>
    public sealed class WaitCursor : IDisposable
    {
        private readonly Cursor m_Previous;
        private bool m_Disposed;

        public WaitCursor()
        {
            m_Previous = Cursor.Current;
            Cursor.Current = Cursors.WaitCursor;
        }

        public void Dispose()
        {
            if (!m_Disposed)
            {
                m_Disposed = true;
                Cursor.Current = m_Previous;
            }
        }
    }
}
