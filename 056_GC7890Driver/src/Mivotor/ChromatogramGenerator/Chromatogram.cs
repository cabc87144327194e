/*
 * Generates a synthetic detector trace by playing a list of timed elements one after another and
 * looping back to the first when the list ends. Each sample is the active element's value at the
 * offset into that element, plus random noise and a linear drift over the whole elapsed time.
 * Start fixes the start clock so GetValue can sample wall-clock time with a cursor that only moves
 * forward, while GetValueToRetentionTime resets the cursor and samples any time. Water-dip
 * elements play only on the first pass.
 */
using System;
using System.Collections.Generic;

namespace Mivotor.ChromatogramGenerator
{
    class Chromatogram
    {
        #region Data

        List<ChromatogramElement> m_List = new List<ChromatogramElement>();

        private DateTime m_StartTime;
        /// <summary>
        /// Cursor: m_TimeAccumulator is the elapsed time at which the element at m_index begins,
        /// counted across loops.
        /// </summary>
        private TimeSpan m_TimeAccumulator;
        private int m_index;

        private TimeSpan? m_LastRetentionTime = null;

        /// <summary>
        /// Completed passes over the list; once nonzero, water-dip elements are skipped.
        /// </summary>
        int m_LoopCount = 0;
        int m_NumberOfNoWaterDipElements = 0;

        int NumberOfNoWaterDipElements
        {
            get { return m_NumberOfNoWaterDipElements; }
            set { m_NumberOfNoWaterDipElements = value; }
        }

        /// <summary>
        /// A trace needs at least one element that is not a water dip; this also guarantees that
        /// the water-dip skipping loop finds an element to stop on.
        /// </summary>
        public bool IsValid()
        {
            if (NumberOfNoWaterDipElements == 0)
            {
                return false;
            }
            else
            {
                return true;
            }
        }

        Noise m_Noise = new Noise(0);
        internal Noise Noise
        {
            get { return m_Noise; }
            set { m_Noise = value; }
        }

        Drift m_Drift = new Drift(0, new TimeSpan(0,0,0));
        internal Drift Drift
        {
            get { return m_Drift; }
            set { m_Drift = value; }
        }

        internal int NoOfElements
        {
            get { return m_List.Count; }
        }
        #endregion

        #region Constructor

        public Chromatogram()
        { }

        public Chromatogram(Noise noise, Drift drift):this()
        {
            this.Noise = noise;
            this.Drift = drift;
        }
        #endregion

        #region Methods

        public void Add(ChromatogramElement Element)
        {
            m_List.Add(Element);

            if (!Element.IsWaterDip)
            {
                NumberOfNoWaterDipElements++;
            }
        }

        public void Start()
        {
            // An invalid trace is not started, and GetValue then returns 0 with bValid false.
            if (!IsValid())
            {
                return;
            }
            m_StartTime = DateTime.Now;
            m_TimeAccumulator = new TimeSpan(0, 0, 0, 0, 0);
            m_LastRetentionTime = null;
            m_index = 0;
            m_LoopCount = 0;
        }

        public double GetValue(out TimeSpan RetentionTime, out bool bValid)
        {
            bValid = false;

            if (!IsValid())
            {
                RetentionTime = new TimeSpan(0);
                return 0;
            }

            // The cursor never steps back, so this relies on Start having run and on each call
            // seeing a later clock time.
            RetentionTime = (DateTime.Now - m_StartTime);
            double Value = GetValueToRetentionTime_WhenInitialized(RetentionTime, out bValid);
            return Value;
        }

        public double GetValueToRetentionTime(TimeSpan RetentionTime, out bool bValid)
        {
            // Resetting the cursor lets the caller ask for any time, even an earlier one, at the
            // cost of walking from the first element on each call.
            m_index = 0;
            m_LoopCount = 0;
            m_TimeAccumulator = new TimeSpan(0, 0, 0, 0, 0);
            m_LastRetentionTime = null;
            return GetValueToRetentionTime_WhenInitialized(RetentionTime, out bValid);
        }

        private double GetValueToRetentionTime_WhenInitialized(TimeSpan RetentionTime, out bool bValid)
        {
            bValid = false;

            // Advances while the current element ends strictly before RetentionTime. With
            // CreateDemoChromatogram1 at 12 s: 0+5<12 moves to element 1 at 5 s, 5+5<12 moves to
            // element 2 at 10 s, 10+3 is not below 12, so element 2 is sampled 2 s in. At exactly
            // 5 s element 0 is kept and sampled at its end.
            while (m_TimeAccumulator + m_List[m_index].Duration < RetentionTime)
            {
                m_TimeAccumulator += m_List[m_index].Duration;
                m_index++;

                if (m_index == m_List.Count)
                {
                    m_LoopCount++;
                    m_index = 0;
                }

                if (m_LoopCount != 0)
                { 
                    // from second loop we skip water dips
                    while (m_List[m_index].IsWaterDip)
                    {
                        m_index++;

                        if (m_index == m_List.Count)
                        {
                            m_LoopCount++;
                            m_index = 0;
                        }
                    }
                }
            }

            TimeSpan SubRetentionTime = RetentionTime - m_TimeAccumulator;
            double Value = m_List[m_index].GetValue(SubRetentionTime, ref bValid);
            if (m_LastRetentionTime.HasValue && m_LastRetentionTime.Value == RetentionTime)
            {
                bValid = false; // we return same values more than ones now, indicate this to callee, so it can lock.
            }
            
            m_LastRetentionTime = RetentionTime;

            // Drift uses the full RetentionTime, so it keeps rising across loops; in
            // CreateDemoChromatogram1 it adds 0.5 at 30 s and 2 at 120 s.
            return (Value + this.Noise.GetNoise() + m_Drift.GetValue(RetentionTime));
        }

        /// <summary>
        /// Eleven elements lasting 111 s in total, with noise within ±0.05 and drift of 1 per
        /// minute; the fourth element is a peak carrying two riders.
        /// </summary>
        public static Chromatogram CreateDemoChromatogram1()
        {
            // create drift
            Drift Drift = new Drift(1, new TimeSpan(0, 1, 0));
            Chromatogram Chromatogram = new Chromatogram(new Noise(.05), Drift);

            Chromatogram.Add(new Ramp(new TimeSpan(0, 0, 0, 5), 0, 4));
            Chromatogram.Add(new ConstantValue(new TimeSpan(0, 0, 0, 5), 4));
            Chromatogram.Add(new Peak(new TimeSpan(0, 0, 0, 3), 4, 20, true, true));

            Peak Peak = new Peak(new TimeSpan(0, 0, 0, 10), 4, 150, false, false);
            Peak.CreateRider(new TimeSpan(0, 0, 0, 1), new TimeSpan(0, 0, 0, 2), 75, false);
            Peak.CreateRider(new TimeSpan(0, 0, 0, 2), new TimeSpan(0, 0, 0, 6), 50, true);
            Chromatogram.Add(Peak);

            Chromatogram.Add(new Ramp(new TimeSpan(0, 0, 0, 10), 4, 5));
            Chromatogram.Add(new Peak(new TimeSpan(0, 0, 0, 10), 5, 100));
            Chromatogram.Add(new Ramp(new TimeSpan(0, 0, 0, 5), 5, 0));
            Chromatogram.Add(new Peak(new TimeSpan(0, 0, 0, 3), 0, 180));
            Chromatogram.Add(new ConstantValue(new TimeSpan(0, 0, 0, 15), 0));
            Chromatogram.Add(new Peak(new TimeSpan(0, 0, 0, 15), 0, 20));
            Chromatogram.Add(new ConstantValue(new TimeSpan(0, 0, 0, 30), 0));
            return Chromatogram;
        }

        /// <summary>
        /// Stronger noise within ±1 and drift of 10 per minute; the polynomial element lasts 10000
        /// ms and evaluates its coefficients with time in milliseconds.
        /// </summary>
        public static Chromatogram CreateDemoChromatogram2()
        {
            // create drift
            Drift Drift = new Drift(10, new TimeSpan(0, 1, 0));
            Chromatogram Chromatogram = new Chromatogram(new Noise(1), Drift);

            Chromatogram.Add(new Ramp(new TimeSpan(0, 0, 0, 5), 0, 10));
            Chromatogram.Add(new ConstantValue(new TimeSpan(0, 0, 0, 5), 10));
            Chromatogram.Add(new Peak(new TimeSpan(0, 0, 0, 3), 10, 20, true, true));
            Chromatogram.Add(new Lorentz(new TimeSpan(0, 0, 0, 10), 10, 150, 2000, false, false));

            Lorentz Lorentz = new Lorentz(new TimeSpan(0, 0, 0, 10), 10, 150, 2000, false, false);
            Lorentz.CreateLorentzRider(new System.TimeSpan(0, 0, 0, 1), new TimeSpan(0, 0, 0, 2), 75, 200, false);
            Lorentz.CreateRider(new TimeSpan(0, 0, 0, 2), new TimeSpan(0,0,0,6), 50, true);
            Chromatogram.Add(Lorentz);

            TimeSpan Duration = new TimeSpan(0,0,0,0,10000);
            Array Coeffs = new double[] { 7.5524, -0.0313, 0.00006279, -0.0000000139, 0.000000000001098, -0.00000000000000002564 };
            Polynomial Polynomial = new Polynomial(Duration, Coeffs);
            Chromatogram.Add(Polynomial);

            Chromatogram.Add(new Ramp(new TimeSpan(0, 0, 0, 10), 10, 5));
            Chromatogram.Add(new Peak(new TimeSpan(0, 0, 0, 10), 5, 100));
            Chromatogram.Add(new Ramp(new TimeSpan(0, 0, 0, 15), 5, 0));
            
            return Chromatogram;
        }

        #endregion
    }
}
