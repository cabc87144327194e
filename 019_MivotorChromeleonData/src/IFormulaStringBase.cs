using System;
using System.ComponentModel;

namespace Mivotor.Chromeleon.Data
{
    /// <summary>
    /// Base interface for all flavour of formula strings supporting "access by property".
    /// </summary>
    public interface IFormulaStringBase : ICloneable, INotifyPropertyChanged
    {
        /// <summary>
        /// Gets or sets the formula given in the system's local language.
        /// </summary>
        string LocalizedFormula { get; set; }

        /// <summary>
        /// Gets or sets the formula in a culture invariant way (e.g. decimal point stands for "." in any culture).
        /// </summary>
        string CultureInvariantFormula { get; set; }

        /// <summary>
        /// Gets a value that indicates whether the formula is a numeric constant.
        /// </summary>
        bool IsNumericConstant { get; }
    }
}
