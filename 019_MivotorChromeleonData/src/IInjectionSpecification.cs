using System;
using System.ComponentModel;
using Mivotor.Chromeleon.Common.DataTypes;

namespace Mivotor.Chromeleon.Data
{
    /// <summary>
    /// Allows the user to specify a certain injection or a set of injections
    /// in terms of a type filter and additional criteria to apply.
    /// </summary>
    public interface IInjectionSpecification : IValue, INotifyPropertyChanged, IComparable, ICloneable,
        ISupportUpdate<IInjectionSpecification>
    {
        /// <summary>
        /// Gets or sets the mode with which to compare injections.
        /// </summary>
        InjectionSpecificationMode Mode { get; set; }

        /// <summary>
        /// Gets the injection property condition object.
        /// </summary>
        IInjectionPropertyCondition PropertyCondition { get; }

        /// <summary>
        /// Gets the custom condition object.
        /// </summary>
        IInterpretedFormulaString CustomCondition { get; }

        /// <summary>
        /// Gets or sets the Injection type to base this selection on
        /// </summary>
        SampleType InjectionType { get; set; }
    }
}
