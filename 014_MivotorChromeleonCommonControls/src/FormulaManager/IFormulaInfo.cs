using System;

namespace Mivotor.Chromeleon.CommonControls.FormulaManager
{
    /// <summary>
    /// One formula together with where it lives and its validation error, if any.
    /// </summary>
    public interface IFormulaInfo
    {
        /// <summary>
        /// Formula
        /// </summary>
        string Formula { get; }

        /// <summary>
        /// Location - Header, column name, table trace, x-axis, 
        /// </summary>
        IFormulaLocation Location { get; set; }

        /// <summary>
        /// Covers common properties for Syntax and function validation errors
        /// It can also be null pointer
        /// </summary>
        IFormulaError Error { get; }

        /// <summary>
        /// Update information form another FormulaInfo
        /// </summary>
        void Update(IFormulaInfo formulaInfo);
    }

    /// <summary>
    /// Identifies where a formula is placed; cloneable so a location can be kept apart from the
    /// object that handed it out.
    /// </summary>
    public interface IFormulaLocation : ICloneable
    {
        string LocationName { get; }
        /// <summary>
        /// Read-only locations are not meant to be repaired or edited.
        /// </summary>
        bool IsReadOnly { get; }
    }
}
