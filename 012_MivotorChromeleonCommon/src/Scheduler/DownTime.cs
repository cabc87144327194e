/*
 * A maintenance window between two times. CacheData counts a moment as inside it only when the
 * moment lies strictly between StartBoundry and EndBoundry.
 */
using System;

namespace Mivotor.Chromeleon.Common.Scheduler
{
    public class DownTime
    {
        public DownTime() { }

        public DateTime StartBoundry { get; set; }
        public DateTime EndBoundry { get; set; }
    }
}
