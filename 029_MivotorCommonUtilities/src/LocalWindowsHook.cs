#define CODE_ANALYSIS

using System;
using System.Runtime.InteropServices;
using System.Diagnostics.CodeAnalysis;

namespace Mivotor.Common.Utilities
{
    public class LocalWindowsHook : IDisposable
    {
        /// <summary>
        /// Kept in a field so the delegate given to SetWindowsHookEx stays reachable while the
        /// object lives; otherwise the garbage collector could free it while native code still
        /// calls it.
        /// </summary>
        NativeMethods.HookProc m_NativeHookProc;

        /// <summary>
        /// Initializes a new Hook instance.
        /// </summary>
        /// <param name="hookType">The type of hook to install</param>
        public LocalWindowsHook(HookType hookType)
                                : this(
                                     hookType,
                                     null)
        {
        }

        /// <summary>
        /// Initializes a new Hook instance.
        /// </summary>
        /// <param name="hookType">The type of hook to install</param>
        /// <param name="hookProc">The hook procedure responsible for notification</param>
        public LocalWindowsHook(HookType hookType, Func<int, IntPtr, IntPtr, int> hookProc)
        {
            // A zero handle means not installed; Enabled is derived from it.
            HookHandle = IntPtr.Zero;
            HookType = hookType;
            HookProc = hookProc;
            m_NativeHookProc = CoreHookProc;
        }

        /// <summary>The handle of this hook.</summary>
        protected IntPtr HookHandle
        {
            get; set;
        }

        /// <summary>Gets the application-defined hook routine this instance forwards to.</summary>
        /// <value>A <see cref="HookProc"/> value representing the application-defined hook routine this instance forwards to.</value>
        protected Func<int, IntPtr, IntPtr, int> HookProc
        {
            get; set;
        }

        /// <summary>The hook type.</summary>
        /// <value>A <see cref="HookType"/> enumeration representing the hook type.</value>
        protected HookType HookType
        {
            get; set;
        }

        /// <summary>
        /// Executes the hook.  Receives pre-notification of incoming Windows messages that this hook listens for, 
        /// and forwards them to the specified application-defined hook handler.
        /// </summary>
        protected virtual int CoreHookProc(int code, IntPtr wParam, IntPtr lParam)
        {
            // A negative code must go straight to the next hook without processing, and with no
            // callback every message is simply passed on.
            if( code >= 0 && HookProc != null )
            {
                // Exceptions are kept from escaping into the native caller; the message is still
                // passed on below.
                try
                {
                    HookProc( code, wParam, lParam );
                }
                catch( Exception )
                {
                }
            }

            // Always chained, so hooks installed earlier on this thread still see every message.
            return NativeMethods.CallNextHookEx( HookHandle, code, wParam, lParam );
        }


        /// <summary>Installs or removes this hook.</summary>
        /// <value><b>true</b> if this instance is enabled and receiving notifications; <b>false</b> if this instance is disabled and not receiving notifications.</value>
        public bool Enabled
        {
            get
            {
                return IntPtr.Zero != HookHandle;
            }

            set
            {
                // Acts only on a change, so enabling twice cannot install a second hook and
                // overwrite the first handle.
                if( value != Enabled )
                {
                    Action a = value ? new Action( Install ) : new Action( Uninstall );
                    a.Invoke();
                }
            }
        }

        /// <summary>Installs this hook.  The application-defined function will receive notifications before any other hooks in this thread.</summary>
        void Install()
        {
            // Hooks only the calling thread; on failure the handle stays zero and Enabled stays
            // false.
            HookHandle = NativeMethods.SetWindowsHookEx((int)HookType, m_NativeHookProc, IntPtr.Zero, NativeMethods.GetCurrentThreadId() );
            if (IntPtr.Zero == HookHandle)
            {
                Marshal.GetLastWin32Error();
            }
        }

        /// <summary>Removes this hook.</summary>
        void Uninstall()
        {
            bool success = NativeMethods.UnhookWindowsHookEx(HookHandle) != 0;
            if (success)
            {
                // Cleared only on success, so Enabled still reports true if the hook could not be
                // removed.
                HookHandle = IntPtr.Zero;
            }
            else
            {
                Marshal.GetLastWin32Error();
            }
            
        }

        #region IDisposable implementation

        /// <summary>Determines whether this instance has been disposed.</summary>
        protected bool Disposed
        {
            [SuppressMessage("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
            get
            {
                lock( this )
                {
                    return m_Disposed;
                }
            }
        }

        bool m_Disposed = false;

        /// <summary>Disposes of the resources, other than memory, used by this instance.</summary>
        [SuppressMessage("Microsoft.Design", "CA1063:ImplementIDisposableCorrectly",
        Justification="Cant compile if fxCop satisfied")]
        public void Dispose()
        {
            lock( this )
            {
                if( !m_Disposed )
                {
                    Dispose( true );

                    // Set after disposing, so a repeated Dispose does nothing.
                    m_Disposed = true;

                    GC.SuppressFinalize( this );
                }
            }
        }

        /// <summary>Disposes of the resources, other than memory, used by this instance.</summary>
        /// <param name="disposing">true to release both managed and unmanaged resources; false to release only unmanaged resources.</param>
        protected virtual void Dispose(bool disposing)
        {
            Enabled = false;
        }

        /// <summary>
        /// Removes a hook left installed when Dispose was never called.
        /// </summary>
        ~LocalWindowsHook()
        {
            Dispose( false );
        }

        /// <summary>
        /// Checks to see if this object has been disposed.
        /// </summary>
        [SuppressMessage("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        protected void CheckDisposed()
        {
            if( Disposed )
            {
                throw new ObjectDisposedException( ToString() );
            }
        }

        #endregion
    }
}
