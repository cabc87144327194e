using System;
using System.Collections.Generic;
using Mivotor.Chromeleon.Data;

namespace Mivotor.Chromeleon.UserInterface.CommonControls.ContainedObjects
{
    /// <summary>
    /// The report column values computed for injections (the sequence editor's report columns),
    /// kept per injection and column until the injection's data changes. The members that compute
    /// and read the values come with the sequence editor (038); the Studio drops an injection's
    /// values when its data is reloaded.
    /// </summary>
    public static class ReportColumnCache
    {
        /// <summary>The values of each injection, by the column (and channel) they were computed for.</summary>
        private static readonly Dictionary<Uri, Dictionary<string, object>> s_Values = new Dictionary<Uri, Dictionary<string, object>>();

        /// <summary>
        /// Removes all cached report values of the specified injections; they are computed again
        /// when they are next asked for.
        /// </summary>
        public static void RemoveReportValues(IEnumerable<IInjection> injections)
        {
            if (injections == null)
            {
                throw new ArgumentNullException("injections");
            }
            lock (s_Values)
            {
                foreach (IInjection injection in injections)
                {
                    if (injection != null && injection.Url != null)
                    {
                        s_Values.Remove(injection.Url);
                    }
                }
            }
        }
    }
}
