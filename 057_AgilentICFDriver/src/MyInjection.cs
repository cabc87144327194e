/*
 * Plain mutable injection parameters with helpers that copy field values.
 */
using Agilent.InstrumentControl.Interface;

namespace Agilent.ICF.Driver
{
    internal class MyInjection : IICInjection
    {
        private string m_injectionLocation;
        private double m_volume;
        private bool m_volumeSpecified;

        public string InjectionLocation
        {
            get { return m_injectionLocation; }
            set { m_injectionLocation = value; }
        }

        public double Volume
        {
            get { return m_volume; }
            set { m_volume = value; }
        }

        /// <summary>
        /// Flags whether Volume carries a real value; Volume alone cannot show this, since it
        /// defaults to 0.
        /// </summary>
        public bool VolumeSpecified
        {
            get { return m_volumeSpecified; }
            set { m_volumeSpecified = value; }
        }

        /// <summary>
        /// Clone returns a new object and Copy overwrites this one, each with all three fields.
        /// Every field is a value or an immutable string, so later edits to one object never show
        /// in the other.
        /// </summary>
        public MyInjection Clone()
        {
            return new MyInjection() { m_injectionLocation = m_injectionLocation, m_volume = m_volume, m_volumeSpecified = m_volumeSpecified };
        }

        public void Copy(MyInjection source)
        {
            m_injectionLocation = source.m_injectionLocation;
            m_volume = source.m_volume;
            m_volumeSpecified = source.m_volumeSpecified;
        }
    }
}
