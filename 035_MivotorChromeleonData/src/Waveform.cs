using System;
using System.Collections.Generic;

namespace Mivotor.Chromeleon.Data
{
    /// <summary>
    /// Defines a waveform
    /// </summary>
    public class Waveform
    {
        /// <summary>
        /// Steps keep the order in which they were supplied or parsed; Steps exposes this same list
        /// rather than a copy.
        /// </summary>
        private List<WaveformStep> m_Steps = new List<WaveformStep>();

        /// <summary>
        /// Gets the retention time at which waveform was added to the parent datafile
        /// </summary>
        public double RetentionTime { get; private set; }
        /// <summary>
        /// Gets an enumerable collection of waveform steps.
        /// </summary>
        public IEnumerable<WaveformStep> Steps
        {
            get
            {
                return m_Steps;
            }
        }

        /// <summary>
        /// Gets the number of steps.
        /// </summary>
        public int StepCount
        {
            get
            {
                return m_Steps.Count;
            }
        }

        /// <summary>
        /// Constructs a new Waveform instance.
        /// </summary>
        /// <param name="steps"></param>
        public Waveform(IEnumerable<WaveformStep> steps)
        {
            // Only null is rejected; an empty sequence gives a waveform with no steps and a
            // RetentionTime of 0.
            if (steps == null)
            {
                throw new ArgumentNullException("steps");
            }
            m_Steps.AddRange(steps);
        }

        /// <summary>
        /// Constructs a new Waveform instance.
        /// </summary>
        /// <param name="retentionTime"></param>
        /// <param name="metadata"></param>
        public Waveform(double retentionTime, string metadata)
        {
            // An empty string is rejected here as well as null, both with ArgumentNullException.
            if (string.IsNullOrEmpty(metadata))
            {
                throw new ArgumentNullException("metadata");
            }
            RetentionTime = retentionTime;
            // One step per line. Empty lines are dropped, so blank lines and a trailing newline
            // add no steps.
            string[] parts = metadata.Split("\n".ToCharArray(), StringSplitOptions.RemoveEmptyEntries);
            foreach (string part in parts)
            {
                // A line that cannot be parsed still adds a step, with time, voltage and flags all
                // 0.
                m_Steps.Add(new WaveformStep(part));
            }
        }
    }
}
