using System.ComponentModel;
using Mivotor.Common.Serialization;
using Mivotor.Chromeleon.Common.DataTypes;

namespace Mivotor.Chromeleon.Data
{
    /// <summary>
    /// Mass range for signal extraction.
    /// </summary>
    public interface IMsMassRange : INotifyPropertyChanged
    {
        /// <summary>
        /// The low end of mass range.
        /// </summary>
        double Low { get; set; }
        /// <summary>
        /// The high end of mass range.
        /// </summary>
        double High { get; set; }
    }
}
