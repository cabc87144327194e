/*
 * Pairs an integer retention value with a double sample, so the filter can replace the value while
 * keeping the retention of the input point.
 */
namespace Mivotor.VWD3000
{
    internal class DoubleDataPoint
    {
        private int m_retention;
        private double m_data;
        public DoubleDataPoint(int retention, double data)
        {
            m_retention= retention;
            m_data = data;
        }
        
        public int Retention
        {
            get
            {
                return m_retention;
            }
        }
        public double Data
        {
            get
            {
                return m_data;
            }
        }
    }
}
