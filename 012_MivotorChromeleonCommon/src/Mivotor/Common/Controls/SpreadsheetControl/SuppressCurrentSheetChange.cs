using System;
using System.Collections.Generic;

namespace Mivotor.Common.Controls.SpreadsheetControl
{
    /// <summary>
    /// While it lives, changes of the workbook's current sheet raise no change events: a workbook asks
    /// <see cref="IsSuppressed"/> before it reports its current sheet changed. Scopes nest.
    /// </summary>
    public sealed class SuppressCurrentSheetChange : IDisposable
    {
        private static readonly Dictionary<IWorkbook, int> s_Suppressed = new Dictionary<IWorkbook, int>();
        private IWorkbook m_Workbook;

        public SuppressCurrentSheetChange(IWorkbook workbook)
        {
            if (workbook == null)
                throw new ArgumentNullException("workbook");
            m_Workbook = workbook;
            lock (s_Suppressed)
            {
                int count;
                s_Suppressed.TryGetValue(workbook, out count);
                s_Suppressed[workbook] = count + 1;
            }
        }

        /// <summary>Whether a scope suppresses the workbook's current sheet change events.</summary>
        public static bool IsSuppressed(IWorkbook workbook)
        {
            lock (s_Suppressed)
                return workbook != null && s_Suppressed.ContainsKey(workbook);
        }

        public void Dispose()
        {
            if (m_Workbook == null)
                return;
            lock (s_Suppressed)
            {
                int count = s_Suppressed[m_Workbook] - 1;
                if (count == 0)
                    s_Suppressed.Remove(m_Workbook);
                else
                    s_Suppressed[m_Workbook] = count;
            }
            m_Workbook = null;
        }
    }
}
