/*
 * Holds a retention time and a half-width, both set once in the constructor and exposed through
 * read-only properties.
 */
namespace Mivotor.Chromeleon.Evaluation.Chromatogram.PeakMatching
{
    public class RetentionWindow
    {
        private readonly double m_Time;
        private readonly double m_HalfWidth;

        public RetentionWindow(double time, double halfWidth)
        {
            m_Time = time;
            m_HalfWidth = halfWidth;
        }

        public double Time
        {
            get { return m_Time; }
        }

        public double HalfWidth
        {
            get { return m_HalfWidth; }
        }
    }
}
