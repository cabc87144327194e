using System;

namespace Mivotor.Chromeleon.RawData
{
    /// <summary>
    /// Arguments for the point append event.
    /// </summary>
    public class AppendedPointEventArgs : EventArgs
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="AppendedPointEventArgs"/> class.
        /// </summary>
        public AppendedPointEventArgs(DataPoint point)
        {
            // The point is kept as given. The event argument only carries the point that was
            // appended.
            m_Point = point;
        }

        /// <summary>
        /// Contains the appended point.
        /// </summary>
        public DataPoint Point
        {
            get { return m_Point; }
        }

        /// <summary>
        /// The point that was appended to the signal.
        /// </summary>
        private DataPoint m_Point;
    }
}
