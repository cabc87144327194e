// Written for the build: the axis (range, unit, quantity) of a signal or spectrum, which the
// metadata classes, the spectrum and the headers of this part create and update.
using System;
using Mivotor.Chromeleon.Common;
using Mivotor.Common.Serialization;

namespace Mivotor.Chromeleon.RawData
{
    /// <summary>One axis of a signal or spectrum: its range, unit and the quantity it measures.</summary>
    [CmDataContract]
    public class Axis : IAxis, IHashable
    {
        [CmDataMember(MemberName = "Min")]
        private double m_Min;

        [CmDataMember(MemberName = "Max")]
        private double m_Max;

        [CmDataMember(MemberName = "Unit")]
        private string m_Unit;

        [CmDataMember(MemberName = "Quantity")]
        private string m_Quantity;

        public Axis()
        {
        }

        public Axis(string unit, string quantity)
        {
            m_Unit = unit;
            m_Quantity = quantity;
        }

        public Axis(double min, double max)
        {
            m_Min = min;
            m_Max = max;
        }

        /// <summary>An axis whose quantity is not named (the version 6 data source's axes, 013).</summary>
        public Axis(double min, double max, string unit)
            : this(min, max, unit, null)
        {
        }

        public Axis(double min, double max, string unit, string quantity)
            : this(unit, quantity)
        {
            m_Min = min;
            m_Max = max;
        }

        public Axis(IAxis source)
        {
            if (source == null)
            {
                throw new ArgumentNullException("source");
            }
            m_Min = source.Min;
            m_Max = source.Max;
            m_Unit = source.Unit;
            m_Quantity = source.Quantity;
        }

        public double Min
        {
            get { return m_Min; }
            set { m_Min = value; }
        }

        public double Max
        {
            get { return m_Max; }
            set { m_Max = value; }
        }

        public string Unit
        {
            get { return m_Unit; }
            set { m_Unit = value; }
        }

        public string Quantity
        {
            get { return m_Quantity; }
            set { m_Quantity = value; }
        }

        public object Clone()
        {
            return new Axis(this);
        }

        public void AddToHash(IHashWriter writer)
        {
            writer.WriteDouble(Min);
            writer.WriteDouble(Max);
            writer.WriteString(Unit);
            writer.WriteString(Quantity);
        }
    }
}
