/*
 * Produces uniform random noise in [-Range, Range) from a Random seeded with the current tick
 * count cast to int.
 */
using System;

namespace Mivotor.ChromatogramGenerator
{
    class Noise
    {
        private double m_Range;

        public double Range
        {
            get { return m_Range; }
            set { m_Range = value; }
        }

        Random m_Random = new Random((int)DateTime.Now.Ticks);

        public Noise()
        {
            Range = 0;
        }

        public Noise(double range)
        {
            Range = range;
        }

        /// <summary>
        /// Adds noise in range -Range ... Range
        /// </summary>
        /// <returns>Noise value</returns>
        public double GetNoise()
        {
            // NextDouble lies in [0, 1); with Range 0.05 a draw of 0.75 gives 0.25 × 0.1 = 0.025,
            // and Range 0 always gives 0.
            double Noise = (m_Random.NextDouble() - .5) * Range * 2;
            return Noise;
        }
    }
}
