using System;

namespace Mivotor.Common.LogicUtil.Commands
{
    /// <summary>
    /// Tells the new status of something that changed it.
    /// </summary>
    public class StatusChangedEventArgs : EventArgs
    {
        public StatusChangedEventArgs(string status)
        {
            Status = status;
        }

        public string Status { get; private set; }

        /// <summary>The id of the status that changed (the name its other callers give <see cref="Status"/>).</summary>
        public string StatusId
        {
            get { return Status; }
        }
    }
}
