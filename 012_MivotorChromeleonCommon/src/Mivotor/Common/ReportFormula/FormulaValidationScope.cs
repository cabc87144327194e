using System;

namespace Mivotor.Common.ReportFormula
{
    /// <summary>
    /// Marks the formulas evaluated on this thread while the scope is open as being checked, not
    /// computed for their values: report variables that would gather data give a value of the right
    /// kind at once.
    /// </summary>
    public sealed class FormulaValidationScope : IDisposable
    {
        [ThreadStatic]
        private static int s_Depth;

        private bool m_Disposed;

        public FormulaValidationScope()
        {
            s_Depth++;
        }

        public static bool IsValidating
        {
            get { return s_Depth > 0; }
        }

        public void Dispose()
        {
            if (!m_Disposed)
            {
                m_Disposed = true;
                s_Depth--;
            }
        }
    }
}
