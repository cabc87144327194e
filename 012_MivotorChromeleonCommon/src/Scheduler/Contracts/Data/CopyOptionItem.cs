/*
 * Turns a CopyOptions value into a localized label, looked up in the scheduler's resources
 * whenever the object is formatted as text.
 */
using System;
using System.Resources;

namespace Mivotor.Chromeleon.Common.Scheduler.Contracts.Data
{
    public class CopyOptionItem
    {
        private readonly CopyOptions m_CopyOption;

        public CopyOptionItem(CopyOptions copyOption)
        {
            m_CopyOption = copyOption;
        }

        public CopyOptions CopyOption
        {
            get { return m_CopyOption; }
        }

        public override string ToString()
        {
            var resourceManager = new ResourceManager("Mivotor.Chromeleon.Common.Scheduler.SchedulerResources", typeof(CopyOptions).Assembly);
            // The key is "CopyOption" plus the enum member name, e.g. DoNotTransfer gives
            // CopyOptionDoNotTransfer; GetString returns null when no such resource exists.
            String key = String.Format("CopyOption{0}", CopyOption);
            return resourceManager.GetString(key);
        }
    }
}
