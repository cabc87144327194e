/*
 * Holds the request state for a background preview thread. The constructor creates a background
 * thread with below-normal priority that runs RunPreviewWorker, and starts it only outside design
 * mode. Each StartWorker overload stores one request and then signals an auto-reset event for that
 * thread. A request names either a procedure URL or a serialized layout with its id, and the
 * overload clears the other source. Listeners subscribe to WorkerFinished through a
 * SafeEventManager.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using Mivotor.Common.LogicUtil.TrayLayout;
using Mivotor.Common.Utilities;

namespace Mivotor.Chromeleon.VisualComponents.Procedures
{
    /// <summary>
    /// A class that handles the generation of the sequence preview.
    /// </summary>
    internal partial class PreviewSequenceWorker
    {
        private readonly Thread m_PreviewWorker;
        /// <summary>
        /// Each Set releases a single wait and then resets, so several Set calls made before a wait
        /// count only once.
        /// </summary>
        private readonly AutoResetEvent m_PreviewEvent = new AutoResetEvent(false);
        private Uri m_ProcedureUrl;

        private readonly SafeEventManager<WorkerFinishedHandler, WorkerFinishedEventArgs> m_EventManager;
        private int m_NumberOfSamples;
        private string m_StartPosition;
        private string m_SerializedLayout = string.Empty;
        private string m_SerializationId = string.Empty;
        private IList<RackPosition> m_RackPositions;

        public PreviewSequenceWorker(bool isInDesignMode)
        {
            IsRunning = false;
            m_EventManager =
                new SafeEventManager<WorkerFinishedHandler, WorkerFinishedEventArgs>(Convert);

            m_PreviewWorker = new Thread(RunPreviewWorker)
            {
                Name = "RunPreviewWorker",
                IsBackground = true,
                Priority = ThreadPriority.BelowNormal,
            };
            // In design mode the thread is created but not started.
            if (!isInDesignMode)
                m_PreviewWorker.Start();
        }

        /// <summary>
        /// Adapts a WorkerFinishedHandler to the EventHandler form the SafeEventManager works with,
        /// by passing on its Invoke method.
        /// </summary>
        private static EventHandler<WorkerFinishedEventArgs> Convert(WorkerFinishedHandler handler)
        {
            return handler.Invoke;
        }

        public event WorkerFinishedHandler WorkerFinished
        {
            add
            {
                m_EventManager.Add(value);
            }
            remove
            {
                m_EventManager.Remove(value);
            }
        }

        public bool IsRunning
        {
            get; private set;
        }

        public void StartWorker(Uri procedureUrl, int numberOfSample, IList<RackPosition> rackPositions, string startPosition)
        {
            // A request made while IsRunning is true is refused with NotSupportedException, and
            // only this class can change IsRunning.
            if (IsRunning)
                throw new NotSupportedException();

            m_NumberOfSamples = numberOfSample;
            // Null layout and id mark this request as one that comes from a procedure URL.
            m_SerializedLayout = null;
            m_SerializationId = null;
            m_ProcedureUrl = procedureUrl;
            m_RackPositions = rackPositions;
            m_StartPosition = startPosition;

            // The event is set after every value of the request is stored, so the worker reads
            // this request's values.
            m_PreviewEvent.Set();
        }

        public void StartWorker(string serializedLayout, string id, int numberOfSample, IList<RackPosition> rackPositions, string startPosition)
        {
            if (IsRunning)
                throw new NotSupportedException();

            m_NumberOfSamples = numberOfSample;
            // A null URL marks this request as one that comes from a serialized layout and its id.
            m_ProcedureUrl = null;
            m_SerializationId = id;
            m_SerializedLayout = serializedLayout;
            m_RackPositions = rackPositions;
            m_StartPosition = startPosition;

            m_PreviewEvent.Set();
        }
    }
}
