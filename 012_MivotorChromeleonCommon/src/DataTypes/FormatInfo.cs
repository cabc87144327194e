using System.Globalization;

namespace Mivotor.Chromeleon.Common.DataTypes
{
    /// <summary>
    /// How values are written and read in the current culture, with or without the unit of their type.
    /// </summary>
    public class FormatInfo : NumericFormatInfo
    {
        public FormatInfo(bool useUnits)
            : base(CultureInfo.CurrentCulture, useUnits)
        {
        }
    }
}
