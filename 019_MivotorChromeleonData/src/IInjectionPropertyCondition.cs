using System;
using System.ComponentModel;
using Mivotor.Chromeleon.Common.DataTypes;

namespace Mivotor.Chromeleon.Data
{
    /// <summary>
    /// Specifies a condition on one injection property in terms
    /// of a comparison operation and expected value.
    /// <para>
    /// Note that the comparison operator can depend on the value given
    /// and that value might be supposed to be compared as numeric
    /// or string values depending on the property evaluated.
    /// </para>
    /// </summary>
    public interface IInjectionPropertyCondition : INotifyPropertyChanged, ICloneable,
        ISupportUpdate<IInjectionPropertyCondition>
    {
        /// <summary>
        /// Gets the name of the injection property.
        /// </summary>
        IStringValue Property { get; }

        /// <summary>
        /// Gets or sets the injection comparison operator.
        /// </summary>
        InjectionPropertyComparisonOperator ComparisonOperator { get; set; }

        /// <summary>
        /// Gets the (culture variant) value constraint for the given injection
        /// property. The constraint is given as a string.
        /// </summary>
        /// <remarks>
        /// Must never be null. Use <see cref="ComparisonOperator"/> = None
        /// to declare an violation free condition. Never give an empty string 
        /// here, to avoid implementation flaws.
        /// </remarks>
        IInterpretedFormulaString CompareValueFormula { get; }
    }
}
