using System;
using System.Threading;

namespace Brimerel.TriPlusII.Utilities
{
    /// <summary>
    /// Starts named worker threads.
    /// </summary>
    public static class ThreadUtility
    {
        public delegate void ThreadMethod();

        /// <summary>
        /// Starts method on a new thread with the given name, background flag and apartment, and
        /// returns the running thread.
        /// </summary>
        public static Thread StartThread(string name, bool isBackground, ApartmentState apartmentState, ThreadMethod method)
        {
            Thread thread = new Thread(new ThreadStart(method));
            thread.Name = name;
            thread.IsBackground = isBackground;
            thread.SetApartmentState(apartmentState);
            thread.Start();
            return thread;
        }
    }
}
