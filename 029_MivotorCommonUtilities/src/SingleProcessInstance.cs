using System;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Security.AccessControl;
using System.Security.Permissions;
using System.Security.Principal;
using System.Threading;

namespace Mivotor.Common.Utilities
{
	/// <summary>
	/// Enforces a single process instance and facilitates raising the application to foreground.
    /// Based on http://www.codeproject.com/KB/threads/winformsmultithreading.aspx
    /// WakeUp approach: http://www.codeproject.com/Articles/6032/How-to-Activate-a-Process.
    /// Also, see "Effective Process: Run One Process Instance Only and Secure It"
    /// http://msdn.microsoft.com/en-us/magazine/cc188773.aspx
	/// </summary>
    public class SingleProcessInstance : IDisposable
	{
        /// <summary>
        /// P/Invoke declarations for the two user32 calls used to register and broadcast the
        /// wake-up message.
        /// </summary>
        private class NativeMethods
        {
            [DllImport("user32.dll", CharSet = CharSet.Auto, SetLastError = true)]
            public static extern uint RegisterWindowMessage(string lpString);

            [DllImport("user32.dll", SetLastError = true)]
            public static extern bool PostMessage(IntPtr hWnd, uint Msg, IntPtr wParam, IntPtr lParam);
        }
        // Since we send the acivate signal to every window, send it to everyone.
        static IntPtr HWND_BROADCAST = (IntPtr)0xffff;

        ///<summary>
        ///Initializes a new instance of the <see cref="SingleProcessInstance" /> class.
        ///</summary>
        ///<exception cref="ArgumentNullException"><paramref name="identifier" /> is a null reference (Nothing in Visual Basic).</exception>
        ///<exception cref="ArgumentException">A mutex with the same <paramref name="identifier" /> already exists and you are unable to access it.-or-<paramref name="identifier" /> is an invalid name.<see cref="P:System.ArgumentException.Message" /> includes the name.</exception>
        public SingleProcessInstance(string identifier, string wakeUpMessageId)
        {
            // Both names are needed: the identifier names the mutex and the message id names the
            // window message.
            if (identifier == null)
            {
                throw new ArgumentNullException("identifier");
            }
            if (wakeUpMessageId == null)
            {
                throw new ArgumentNullException("wakeUpMessageId");
            }

            // Associate this app domain with the current executable assembly.
            m_ProcessSync = CreateMutex(Assembly.GetExecutingAssembly().GetName().Name + identifier, out m_Owned);
            // Every process that registers the same string gets the same message number, so a
            // sender and the running copy agree on it without sharing state.
            m_WakeUpMessage = NativeMethods.RegisterWindowMessage(wakeUpMessageId);
        }

        ///<summary>
        ///Releases unmanaged and - optionally - managed resources
        ///</summary>
        ///<filterpriority>2</filterpriority>
        ~SingleProcessInstance()
        {
            // Runs only if Dispose was not called. The finalizer thread does not own the mutex and
            // cannot release it, so only the handle is closed; the mutex ends with its last handle.
            m_ProcessSync?.Close();
        }

        /// <summary>
        /// Gets the identifier of the WakeUp message that should be handled in the windows procedure.
        /// </summary>
        public int WakeUpMessageId { get { return unchecked((int)m_WakeUpMessage); } }

        /// <summary>
        /// Creates the named mutex and asks for initial ownership; owned is true only when this
        /// call created it, so a second process gets false.
        /// </summary>
        private Mutex CreateMutex(string name, out bool owned)
        {
            // Create a Local\ Mutex. It's accessible in this Terminal Services session.

            // Let anyone open it, not just the administrator!
            // From: http://stackoverflow.com/questions/229565/what-is-a-good-pattern-for-using-a-global-mutex-in-c
            var identity = new SecurityIdentifier(WellKnownSidType.WorldSid, null);
            // An explicit access rule lets processes under other accounts open the mutex instead
            // of failing with access denied.
            var mutexSecurity = new MutexSecurity();

            // Synchronize and Modify are the rights needed to wait on and release the mutex.
            var rule = new MutexAccessRule(
                identity,
                MutexRights.Synchronize | MutexRights.Modify,
                AccessControlType.Allow);
            mutexSecurity.AddAccessRule(rule);

            // The name is the executing assembly name plus the identifier, so different programs
            // with the same identifier do not collide.
            var m = new Mutex(true, name, out owned, mutexSecurity);
            return m;
        }

        /// <summary>
        /// Gets whether the application is a single instance.
        /// </summary>
        public bool IsSingleInstance
        {
            // Reflects ownership at construction; it becomes false after Dispose releases the
            // mutex.
            get { return m_Owned; }
        }

        ///<summary>
        /// Broadcasts the wake-up message so that the running instance raises itself.
        ///</summary>
        public void RaiseOtherProcess(ProcessStartOption startOption)
        {
            // http://www.codeproject.com/Articles/6032/How-to-Activate-a-Process
            // Yeah, apparently this is how you broadcast a user-defined message in .NET.
            // http://msdn.microsoft.com/en-us/library/windows/desktop/ms644944(v=vs.85).aspx
            NativeMethods.PostMessage(HWND_BROADCAST, m_WakeUpMessage, new IntPtr((int)startOption), IntPtr.Zero);
        }

        ///<summary>
        /// Releases the mutex if this instance owns it.
        ///</summary>
        /// <filterpriority>2</filterpriority>
        private void Release()
        {
            // ReleaseMutex throws unless the calling thread owns the mutex, so it is only
            // attempted when ownership was taken, and the flag prevents a second release.
            if (m_Owned)
            {
                m_ProcessSync.ReleaseMutex();
                m_Owned = false;
            }
        }

        /// <summary>
        /// Performs application-defined tasks associated with freeing, releasing, or resetting unmanaged resources.
        /// </summary>
        public void Dispose()
        {
            // Release is idempotent, so a second Dispose does not release twice.
            Release();
            GC.SuppressFinalize(this);
        }

        private Mutex m_ProcessSync;
        private bool m_Owned;
        private uint m_WakeUpMessage;
    }
}
