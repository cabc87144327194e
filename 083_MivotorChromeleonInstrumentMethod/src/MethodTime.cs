using System;
using System.Globalization;

namespace Mivotor.Chromeleon.InstrumentMethod.Interfaces
{
    /// <summary>
    /// The time of a step of a method, in ticks of a millisecond from the start of the run (negative before it),
    /// or the initial time: the steps that run before the first timed step.
    /// </summary>
    public struct MethodTime : IComparable<MethodTime>
    {
        /// <summary>Ticks in a minute.</summary>
        public const int TicksPerMinute = 60000;

        private readonly int m_Ticks;
        private readonly bool m_IsInitial;

        private MethodTime(int ticks, bool isInitial)
        {
            m_Ticks = ticks;
            m_IsInitial = isInitial;
        }

        /// <summary>The time before the first timed step.</summary>
        public static MethodTime Initial { get { return new MethodTime(int.MinValue, true); } }

        public static MethodTime FromMinutes(double minutes)
        {
            return new MethodTime(checked((int)Math.Round(minutes * TicksPerMinute)), false);
        }

        public bool IsInitial { get { return m_IsInitial; } }

        public int Ticks { get { return m_Ticks; } }

        public double Minutes { get { return m_IsInitial ? double.NegativeInfinity : (double)m_Ticks / TicksPerMinute; } }

        public int CompareTo(MethodTime other)
        {
            return m_Ticks.CompareTo(other.m_Ticks);
        }

        public override string ToString()
        {
            return m_IsInitial ? "Initial" : Minutes.ToString("0.000", CultureInfo.InvariantCulture);
        }
    }
}
