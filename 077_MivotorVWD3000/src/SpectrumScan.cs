/*
 * Collects one row per scanned wavelength in five parallel ArrayLists: wavelength, measurement
 * sum, reference sum, integration time and sample count. Index i means the same scan step in every
 * getter.
 */
namespace Mivotor.VWD3000
{
    using System;
    using System.Collections;
    
    internal class SpectrumScan
    {
        private ArrayList m_wvl;
        private ArrayList m_measmDataSum;
        private ArrayList m_refDataSum;
        private ArrayList m_intTime500us;
        private ArrayList m_nofSamples;
        public SpectrumScan()
        {
            this.m_wvl = new ArrayList();
            this.m_measmDataSum = new ArrayList();
            this.m_refDataSum = new ArrayList();
            this.m_intTime500us = new ArrayList();
            this.m_nofSamples = new ArrayList();
        }

        public void Clear()
        {
            this.m_wvl.Clear();
            this.m_measmDataSum.Clear();
            this.m_refDataSum.Clear();
            this.m_intTime500us.Clear();
            this.m_nofSamples.Clear();
        }

        /// <summary>
        /// Appends to all five lists together, which keeps them the same length; Count relies on
        /// this and reads only the wavelength list.
        /// </summary>
        public void Add(double wvl, int intTime500us, uint measmDataSum, uint refDataSum, uint nofSamples)
        {
            this.m_wvl.Add(wvl);
            this.m_measmDataSum.Add(measmDataSum );
            this.m_refDataSum.Add(refDataSum);
            this.m_intTime500us.Add(intTime500us);
            this.m_nofSamples.Add(nofSamples);
        }

        public int Count
        {
            get
            {
                return this.m_wvl.Count;
            }
        }

        /// <summary>
        /// Copies the wavelengths as boxed doubles; ArrayList.CopyTo throws if the target array is
        /// too short for Count items or its element type cannot hold a double.
        /// </summary>
        public void CopyLambdasTo(Array array)
        {
            this.m_wvl.CopyTo(array);
        }
        /// <summary>
        /// Each getter unboxes to the exact type that Add stored, and an index outside 0..Count-1
        /// throws ArgumentOutOfRangeException.
        /// </summary>
        public double Lambda(int index)
        {
            return (double)this.m_wvl[index];
        }
        public uint MeasmDataSum(int index)
        {
            return (uint) this.m_measmDataSum[index];
        }
        public uint RefDataSum(int index)
        {
            return (uint)this.m_refDataSum[index];
        }
        public int TIntValue(int index)
        {
            return (int)
                this.m_intTime500us[index];
        }
        public uint NofSamples(int index)
        {
            return (uint)this.m_nofSamples[index];
        }
    }
}
