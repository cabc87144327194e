using System;
using System.Collections.Generic;
using System.ComponentModel;

namespace Mivotor.Chromeleon.VisualComponents.Procedures
{
    /// <summary>
    /// The Preview finished event handle
    /// </summary>
    internal class WorkerFinishedEventArgs : EventArgs
    {
        /// <summary>
        /// The constructor for the <see cref="WorkerFinishedEventArgs"/> class.
        /// </summary>
        /// <param name="preview">The list with the preview data.</param>
        /// <param name="availablePositions">A list with the available positions.</param>
        /// <param name="needsStartPosition">Defines whether the start position needs to be updated.</param>
        public WorkerFinishedEventArgs(IBindingList preview, IList<string> availablePositions, bool needsStartPosition)
        {
            // Success case: no error is set.
            Preview = preview;
            Error = null;
            AvailablePositions = availablePositions;
            NeedsStartPositions = needsStartPosition;
        }

        /// <summary>
        /// The constructor for the <see cref="WorkerFinishedEventArgs"/> class.
        /// </summary>
        /// <param name="error">An eventual error.</param>
        public WorkerFinishedEventArgs(Exception error)
        {
            // Error case: no preview, an empty position list instead of null, and no start
            // position update, so handlers can read the positions without a null check.
            Preview = null;
            Error = error;
            AvailablePositions = new List<string>();
            NeedsStartPositions = false;
        }

        /// <summary>
        /// Gets the preview list.
        /// </summary>
        public IBindingList Preview { get; private set; }

        /// <summary>
        /// Gets any eventual error from the thread.
        /// </summary>
        public Exception Error { get; private set; }

        /// <summary>
        /// Gets the list with available positions.
        /// </summary>
        public IList<string> AvailablePositions { get; private set; }

        /// <summary>
        /// Gets a value indicating whether the start position has to be updated or not.
        /// </summary>
        public bool NeedsStartPositions { get; private set; }
        
    }
}
