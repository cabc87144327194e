using System.Threading;

namespace Mivotor.Chromeleon.Instruments.Server
{
    /// <summary>
    /// A main thread of the instrument controller: the derived class starts Thread, whose body is Execute; it runs
    /// until a stop is requested (StopThread) and releases what it holds in PerformCleanup.
    /// </summary>
    internal abstract class MainThread
    {
        private volatile bool m_StopThread;
        private volatile bool m_ThreadHasTerminated;
        private volatile bool m_IsInitialised;

        protected MainThread(string name)
        {
            Thread = new Thread(Execute) { Name = name, IsBackground = true };
        }

        /// <summary>The thread; the derived class starts it once its fields are set.</summary>
        protected Thread Thread { get; private set; }

        /// <summary>Whether a stop was requested (the thread may also request it itself).</summary>
        internal bool StopThread
        {
            get { return m_StopThread; }
            private protected set { m_StopThread = value; }
        }

        /// <summary>Set once the thread was aborted, so that its last steps leave out what cannot run any more.</summary>
        protected bool ThreadHasTerminated
        {
            get { return m_ThreadHasTerminated; }
            set { m_ThreadHasTerminated = value; }
        }

        /// <summary>Whether the thread has made what it serves (its pipes, its data) and runs its loop.</summary>
        internal bool IsInitialised
        {
            get { return m_IsInitialised; }
            set { m_IsInitialised = value; }
        }

        public bool IsAlive
        {
            get { return Thread.IsAlive; }
        }

        /// <summary>Asks the thread to end its loop.</summary>
        public void RequestStop()
        {
            m_StopThread = true;
        }

        public void Abort()
        {
            Thread.Abort();
        }

        public void Join()
        {
            Thread.Join();
        }

        /// <summary>The body of the thread.</summary>
        protected abstract void Execute();

        /// <summary>Releases what the thread holds.</summary>
        protected abstract void PerformCleanup();
    }
}
