// Written from the callers in 034, 038 and 039 (sampler positions where a sampler describes no trays).
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Mivotor.Chromeleon.Common.DataTypes;
using Mivotor.Chromeleon.Common.Symbols.Interfaces;
using Mivotor.Common.LogicUtil.TrayLayout;

namespace Mivotor.Chromeleon.Common.Symbols.Helper
{
    /// <summary>
    /// The positions a sampler takes, read from the type of its inject position property: the names of its
    /// values where the type names them, else the whole numbers of its range (where the range is bounded).
    /// </summary>
    public class PositionHelper
    {
        private readonly IDevice m_Device;

        public PositionHelper(IDevice device)
        {
            m_Device = device;
        }

        /// <summary>The numbered positions from <paramref name="first"/> to <paramref name="last"/>, as a sampler without a tray description numbers them.</summary>
        public static IEnumerator<RackPosition> GetDefaultPositionEnumerator(int first, int last)
        {
            return Enumerable.Range(first, System.Math.Max(0, last - first + 1))
                .Select(number => new RackPosition(string.Empty, number.ToString(CultureInfo.InvariantCulture)))
                .GetEnumerator();
        }

        /// <summary>Whether the sampler's position property gives any positions.</summary>
        public bool PositionsAvailables
        {
            get { return SamplerPositions().Any(); }
        }

        /// <summary>The positions in the order of the type's values (or from the lowest number on).</summary>
        public IEnumerable<RackPosition> SamplerPositions()
        {
            IProperty property = GenericSampler.GetInjectPositionProperty(m_Device);
            var type = property == null ? null : property.ValueType as ITypeNumeric;
            if (type == null)
            {
                return Enumerable.Empty<RackPosition>();
            }
            if (type.DiscreteValues.Count > 0)
            {
                return type.DiscreteValues.Select(value => new RackPosition(type.DiscreteValues.GetDisplayName(value))).ToList();
            }
            if (type.Range == null || type.Range.Minimum < int.MinValue || type.Range.Maximum > int.MaxValue)
            {
                return Enumerable.Empty<RackPosition>();
            }
            int first = (int)System.Math.Ceiling(type.Range.Minimum);
            int last = (int)System.Math.Floor(type.Range.Maximum);
            return last < first ? Enumerable.Empty<RackPosition>()
                : Enumerable.Range(first, last - first + 1).Select(number => new RackPosition(string.Empty, number.ToString(CultureInfo.InvariantCulture)));
        }
    }
}
