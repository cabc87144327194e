namespace Mivotor.Chromeleon.Instruments.Server
{
    using System;
    using System.Threading;
    using Mivotor.Chromeleon.Data.Common;
    using Mivotor.Chromeleon.Data.Exceptions;
    using Mivotor.Chromeleon.Instruments.Server.Properties;
    using log4net;

    /// <summary>
    /// Background thread that communicates with the Server's Standard Device Driver
    /// relying upon pipes for inter-thread and interprocess communications
    /// </summary>
    /// <remarks>
    /// This thread holds the events pipe connection open,
    /// monitors the <see cref="PipeMessageDispatcher.Pipe"/> at a fairly fast rate
    /// (currently, every 21 milliseconds), reboots that pipe connection as necessary,
    /// and closes it when the program terminates. Every pass through this thread's
    /// <see cref="Execute"/> method also checks to see when <see cref="MainThread.StopThread"/>
    /// has been set; if that property is set to true, <see cref="Execute"/> exits.
    /// Any other event detected by the publisher causes this thread to terminate abruptly;
    /// <see cref="PerformCleanup"/> and <see cref="Terminate"/> are called automatically,
    /// and the event is logged when that is possible.
    /// </remarks>
    internal class EventPublisherThread : MainThread
    {
        private const int ExecuteSleepDuration = 21;
        private const string ThreadName = "Event Publisher Thread";
        private static readonly ILog sm_Log = LogManager.GetLogger(Chromeleon.Data.Common.LogNames.ShortName(typeof(EventPublisherThread)));
        private EventMessageDispatcher m_Dispatcher;
        private string m_PipeId;

        /// <summary>
        /// Initializes a new instance of the <see cref="EventPublisherThread"/> class
        /// bound to the pipe named "Events"
        /// </summary>
        /// <remarks>
        /// This constructor immediately starts the thread it creates, and returns without waiting
        /// for the thread to start running. The thread performs all of its work within the
        /// <see cref="Execute"/> method.
        /// </remarks>
        public EventPublisherThread()
            : this("Events")
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="EventPublisherThread"/> class
        /// bound to the pipe named <paramref name="pipeId"/>
        /// </summary>
        /// <param name="pipeId">The interprocess communication pipe identifier</param>
        /// <remarks>
        /// This constructor ensures that the <paramref name="pipeId" /> is a non-empty string,
        /// creates the new thread, starts it, then returns (the calling thread does not wait for the
        /// new thread to begin running). The thread performs all of its work within the <see cref="Execute" />
        /// method.
        /// </remarks>
        /// <exception cref="StringArgumentNullOrEmptyException">
        /// Thrown when <paramref name="pipeId" /> is a null reference or an empty string
        /// </exception>
        public EventPublisherThread(string pipeId)
            : base(ThreadName)
        {
            if (string.IsNullOrEmpty(pipeId))
            {
                throw new StringArgumentNullOrEmptyException("pipeId");
            }

            this.m_PipeId = pipeId;
            // The pipe id is stored before the thread starts, because Initialise reads it on the
            // new thread.
            this.Thread.Start();
        }

        /// <summary>
        /// This method performs the thread's actual work
        /// </summary>
        /// <remarks>
        /// This method is run asynchronously on this class's <see cref="System.Threading.Thread"></see>.
        /// Note that exceptions may be thrown from it, but the calling thread cannot catch them
        /// </remarks>
        /// <exception cref="Exception">
        /// Unhandled exceptions are rethrown after logging is attempted.
        /// </exception>
        protected override void Execute()
        {
            try
            {
                this.Initialise();
                // The dispatcher is polled about every 21 ms until StopThread is set.
                while (!this.StopThread)
                {
                    this.m_Dispatcher.DispatchMessages();
                    // The sleep is skipped when a stop was requested, so the thread exits without
                    // delay.
                    if (!this.StopThread)
                    {
                        Thread.Sleep(ExecuteSleepDuration);
                    }
                }
            }
            catch (ThreadAbortException threadEx)
            {
                this.ThreadHasTerminated = true;
                sm_Log.Error(threadEx.Message, threadEx);
            }
            catch (Exception ex)
            {
                string message = Resources.ErrorAbortedEventPublisherThread;
                InstrumentServerException wrex = new InstrumentServerException(message, ex);
                if (this.m_Dispatcher.Pipe.IsOpen)
                {
                    // The abort is reported through the pipe while it is open. The one-second
                    // sleep gives that message time before the thread ends.
                    this.m_Dispatcher.LogAbortError(null, wrex);
                    if (this.IsAlive)
                    {
                        Thread.Sleep(1000);
                    }
                }
                else
                {
                    sm_Log.Fatal(message, ex);
                }

                // The exception is rethrown after logging, so the thread still ends abnormally.
                throw;
            }
            finally
            {
                // Cleanup runs on every exit path, normal or not.
                this.Terminate();
            }
        }

        /// <summary>
        /// Called from this class's termination method to release any thread-specific instance resources
        /// </summary>
        /// <exception cref="Exception">
        /// Ignoring ThreadAbortException, suitable fatal exceptions are logged, and rethrown.
        /// </exception>
        protected override void PerformCleanup()
        {
            try
            {
                if (this.m_Dispatcher != null)
                {
                    this.m_Dispatcher.Dispose();
                    // Setting the field to null makes a repeated cleanup a no-op.
                    this.m_Dispatcher = null;
                }
            }
            catch (ThreadAbortException threadEx)
            {
                this.ThreadHasTerminated = true;
                sm_Log.Error(Resources.ErrorAbortedEventPublisherThread, threadEx);
            }
            catch (Exception ex)
            {
                sm_Log.Fatal(Resources.ErrorAbortedEventPublisherThread, ex);
                throw;
            }
        }

        /// <summary>
        /// Performs instance startup initialization
        /// </summary>
        /// <exception cref="InstrumentServerException">
        /// If the interprocess pipe cannot be created, this method
        /// passes through the <see cref="InstrumentServerException" /> thrown by
        /// the <see cref="EventMessageDispatcher.CreatePipe" /> method.
        /// </exception>
        private void Initialise()
        {
            this.m_Dispatcher = new EventMessageDispatcher(this.m_PipeId);
            this.m_Dispatcher.CreatePipe();
            // The id is needed only to create the dispatcher, so it is released afterwards.
            this.m_PipeId = null;
            this.IsInitialised = true;
        }

        /// <summary>
        /// Permits the thread to finalize itself
        /// </summary>
        /// <remarks>
        /// This method is called when the Execute method of this class's thread of execution ends.
        /// It delegates instance cleanup to the <see cref="PerformCleanup" /> method.
        /// </remarks>
        private void Terminate()
        {
            this.PerformCleanup();
        }
    }
}
