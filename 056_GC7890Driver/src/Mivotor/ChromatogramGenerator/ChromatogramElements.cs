/*
 * Generates simulated chromatogram signal shapes as a function of elapsed time. Each element spans
 * a Duration and is valid only up to it. Peak draws a raised-cosine hump scaled by its height,
 * shifted by its offset and optionally inverted, and Lorentz draws a Lorentzian centred in its
 * span. A peak can carry riders, smaller peaks placed inside it, whose values are added to its own
 * while the current time lies in their window.
 */
using System;
using System.Collections.Generic;

namespace Mivotor.ChromatogramGenerator
{
    internal class ChromatogramElement
    {
        /// <summary>
        /// Defaults to 10 minutes; both constructors overwrite it.
        /// </summary>
        private TimeSpan m_Duration = new TimeSpan(0, 0, 10, 0);
        private bool m_bIsWaterDip;

        public TimeSpan Duration
        {
            get { return m_Duration; }
            set { m_Duration = value; }
        }

        public bool IsWaterDip
        {
            get { return m_bIsWaterDip; }
            set { m_bIsWaterDip = value; }
        }

        public ChromatogramElement(TimeSpan Duration)
        {
            m_Duration = Duration;
            IsWaterDip = false;
        }

        public ChromatogramElement(TimeSpan Duration, bool bIsWaterDip)
        {
            m_Duration = Duration;
            IsWaterDip = bIsWaterDip;
        }

        public virtual double GetRelativeTime(TimeSpan CurrentTime)
        {
            // Fraction of the duration elapsed; for example, 2.5 s into a 10 s element gives 0.25,
            // and a zero duration yields infinity or NaN.
            return ((double)CurrentTime.TotalMilliseconds / (double)Duration.TotalMilliseconds);
        }

        public virtual bool Validate(TimeSpan CurrentTime, ref bool bValid)
        {
            // Only the upper bound is checked: a time exactly at Duration is still valid, and
            // negative times are not rejected.
            if (CurrentTime > Duration)
            {
                bValid = false;
            }
            else
            {
                bValid = true;
            }
            return bValid;

        }

        /// <summary>
        /// A base element contributes a flat zero and is always valid.
        /// </summary>
        public virtual double GetValue(TimeSpan CurrentTime, ref bool bValid)
        {
            bValid = true;
            return 0.0;
        }
    };

    internal class Peak : ChromatogramElement
    {
        protected double m_Offset = 0.0;
        protected double m_Height = 10.0;
        /// <summary>
        /// A value of -1.0 flips the shape below the offset.
        /// </summary>
        protected double m_InvertionFactor = 1.0;
        private TimeSpan m_RiderPosition;
        /// <summary>
        /// Riders are kept in insertion order and summed on each GetValue call.
        /// </summary>
        protected List<Peak> m_RiderList = new List<Peak>();
        
        public TimeSpan RiderPosition
        {
            get { return m_RiderPosition; }
            set { m_RiderPosition = value; }
        }
        
        public Peak(TimeSpan Duration,
                     double Offset,
                    double Height) : base(Duration)
        {
            m_Offset = Offset;
            m_Height = Height;
        }

        public Peak(TimeSpan Duration,
                                double Offset,
                                double Height,
                                bool bInverted,
                                bool bIsWaterDip) : base(Duration, bIsWaterDip)
        {
            m_Offset = Offset;
            m_Height = Height;
            m_InvertionFactor = (bInverted) ? -1.0 : 1.0;
        }

        protected double RiderSum(TimeSpan CurrentTime)
        {
            double Val = 0.0;
            foreach (Peak Rider in m_RiderList)
            {
                // Each rider covers its position plus or minus half its duration; for example, a 2
                // s rider at 4 s is active from 3 s to 5 s.
                if (CurrentTime.TotalMilliseconds >=
                    (Rider.RiderPosition.TotalMilliseconds - Rider.Duration.TotalMilliseconds / 2.0) &&
                    CurrentTime.TotalMilliseconds <=
                    (Rider.RiderPosition.TotalMilliseconds + Rider.Duration.TotalMilliseconds / 2.0))
                {

                    // The start of the rider's window, truncated to whole milliseconds, converts
                    // host time into rider-local time; at 4 s, the rider above is evaluated at 1
                    // s, its centre.
                    TimeSpan RiderTimeSpan = new TimeSpan(0,0,0,0,
                                                        (int)(Rider.RiderPosition.TotalMilliseconds -
                                                        Rider.Duration.TotalMilliseconds / 2.0));

                    bool bValid = false;
                    // The rider's validity flag is discarded.
                    double value = Rider.GetValue(CurrentTime - RiderTimeSpan, ref bValid);
                    
                    Val += value;
                }
            }

            return Val;
        }

        public override double GetValue(TimeSpan CurrentTime, ref bool bValid)
        {
            if (!base.Validate(CurrentTime, ref bValid))
            {
                return 0.0;
            }

            // Raised cosine that is 0 at both ends and 1 at the midpoint: at relative time 0.5, (1
            // - cos π)/2 = 1, so the value is Height + Offset, or -Height + Offset when inverted.
            double Val = (1.0 - (double)Math.Cos((double)GetRelativeTime(CurrentTime) * 2.0 * Math.PI)) / 2.0 * m_InvertionFactor;
            Val = Val * m_Height + m_Offset;

            return Val + RiderSum(CurrentTime);
        }

        public bool CreateRider(TimeSpan Duration,
            TimeSpan Position,
            double Height,
            bool bInverted)
        {
            // A rider must fit entirely inside this peak; on a 10 s host, a 2 s rider at 0.5 s
            // would start at -0.5 s and is rejected with false.
            if (((double)Position.TotalMilliseconds -
                (double)Duration.TotalMilliseconds / 2.0) < 0.0 ||
                ((double)Position.TotalMilliseconds +
                (double)Duration.TotalMilliseconds / 2.0) > (double)(this.Duration.TotalMilliseconds))
            {
                return false;
            }

            // Riders get zero offset, so they only add height on top of the host.
            Peak Rider = new Peak(Duration, 0.0, Height, bInverted, false);

            Rider.RiderPosition = Position;

            m_RiderList.Add(Rider);

            return true;
        }

        public bool CreateLorentzRider(TimeSpan Duration,
            TimeSpan Position,
            double Height,
            double Gamma,
            bool bInverted)
        {
            // Applies the same fit rule as CreateRider.
            if (((double)Position.TotalMilliseconds -
                (double)Duration.TotalMilliseconds / 2.0) < 0.0 ||
                ((double)Position.TotalMilliseconds +
                (double)Duration.TotalMilliseconds / 2.0) > (double)(this.Duration.TotalMilliseconds))
            {
                return false;
            }

            Lorentz Rider = new Lorentz(Duration, 0.0, Height, Gamma, bInverted, false);

            Rider.RiderPosition = Position;

            m_RiderList.Add(Rider);

            return true;
        }
    };

    internal class Lorentz : Peak
    {
        double m_Gamma;
        double m_x0;

        public Lorentz(TimeSpan Duration, double Offset, double Height, double Gamma, bool bInverted, bool bIsWaterDip)
            : base(Duration, Offset, Height, bInverted, bIsWaterDip)
        {
            m_Gamma = Gamma;
            // The centre is the middle of the span in milliseconds, so Gamma is also in
            // milliseconds.
            m_x0 = (double)Duration.TotalMilliseconds / 2.0;
        }

        public override double GetValue(TimeSpan CurrentTime, ref bool bValid)
        {
            if (!base.Validate(CurrentTime, ref bValid))
            {
                return 0.0;
            }
            double x = (double) CurrentTime.TotalMilliseconds;
            // Gamma is the full width at half height: with a 10 s span (centre at 5000 ms) and
            // Gamma 1000, the scaled distance at 5500 ms is 1 and Temp is 0.5.
            double xMx0 = (x - m_x0) / (m_Gamma / 2.0);
            double Temp = 1.0 / (1.0 + xMx0 * xMx0);

            // Unlike Peak, the curve is not zero at the span edges; beyond Duration, Validate cuts
            // it to 0.
            double Val = Temp * m_InvertionFactor * m_Height + m_Offset;

            return Val + RiderSum(CurrentTime);
        }
    };

}
