using System.ComponentModel;
using Mivotor.Common.Serialization;
using Mivotor.Chromeleon.Common.DataTypes;

namespace Mivotor.Chromeleon.Data
{
    /// <summary>
    /// Summary description for IMsBaselineCorrection.
    /// </summary>
    public interface IMsBaselineCorrection : INotifyPropertyChanged
    {
        /// <summary>
        /// how to compute baseline correction
        /// </summary>
        MsBaselineCorrectionMode Mode { get; set; }
        /// <summary>
        /// the number of points to consider around the left.
        /// </summary>
        INumericValue LeftRegionBunch { get; }
        /// <summary>
        /// the number of points to consider around the right
        /// </summary>
        INumericValue RightRegionBunch { get; }
        /// <summary>
        /// the fixed left range to consider for baseline correction
        /// </summary>
        INumericRange FixedFirstRange { get; }
        /// <summary>
        /// the fixed right range to consider for baseline corrrection
        /// </summary>
        INumericRange FixedSecondRange { get; }
    }
}
