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
    }
}
