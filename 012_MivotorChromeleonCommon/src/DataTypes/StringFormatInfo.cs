using Mivotor.Common.Serialization;

namespace Mivotor.Chromeleon.Common.DataTypes
{
    /// <summary>
    /// How texts are written and read: the culture, and whether names stand for values.
    /// </summary>
    [CmDataContract]
    public class StringFormatInfo : FormatInfo
    {
    }
}
