using System;

namespace Mivotor.BackupRestore.Engine
{
    /// <summary>
    /// Progress updated event arguments.
    /// </summary>
    public class ProgressUpdatedEventArgs : EventArgs
    {
        public ProgressUpdatedEventArgs()
        {
            Progress = 0;
        }

        /// <summary>
        /// Clamps the value to the range 0 to 100; for example -5 gives 0 and 150 gives 100. NaN
        /// passes both checks unchanged.
        /// </summary>
        public ProgressUpdatedEventArgs(double val)
        {
            if (val < 0)
            {
                val = 0;
            }

            if (val > 100)
            {
                val = 100;
            }

            Progress = val;
        }

        /// <summary>
        /// The percentage of progress made during backup / restore
        /// Ranging from 0.0 to 100.0
        /// </summary>
        public double Progress { get; private set; }
    }
}
