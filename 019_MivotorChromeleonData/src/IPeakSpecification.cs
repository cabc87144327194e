using System;
using System.Diagnostics.Contracts;

namespace Mivotor.Chromeleon.Data
{
    /// <summary>
    /// Mode chooses how the peak is specified: by Name, by Number, or by the minimum or maximum of
    /// ExtremizedProperty. ISupportUpdate lets one specification be updated from another.
    /// </summary>
    public interface IPeakSpecification : Mivotor.Chromeleon.Common.DataTypes.IValue, System.ComponentModel.INotifyPropertyChanged, IComparable, ICloneable, ISupportUpdate<IPeakSpecification>
    {
        /// <summary>
        /// the mode of this peak specification
        /// </summary>
        PeakSpecificationMode Mode { get; set; }

        /// <summary>
        /// the name defining the peak
        /// </summary>
        Mivotor.Chromeleon.Common.DataTypes.IStringValue Name { get; }

        /// <summary>
        /// the number defining the peak
        /// </summary>
        Mivotor.Chromeleon.Common.DataTypes.INumericValue Number { get; }

        /// <summary>
        /// the order-related property of peaks whose min/max values define the peak
        /// </summary>
        Common.DataTypes.IStringValue ExtremizedProperty { get; }
    }
}
