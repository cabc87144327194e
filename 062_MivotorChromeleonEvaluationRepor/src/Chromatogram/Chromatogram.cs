/*
 * Defines two parameter containers for chromatogram report variables. One holds a variable name
 * and a condition expression for a conditional sum; the other holds a retention time and an
 * optional fluorescence filter. Attributes on each property set its position in the call, its
 * formula value type and quoting, its editor control, and its display name, which is looked up in
 * the resource base named on each class. The constructors set starting values so a new container
 * has defaults before any editing.
 */
using System;
using Mivotor.Chromeleon.Data;
using Mivotor.Chromeleon.Evaluation.ReportCategories.AutoDialog;
using Mivotor.Chromeleon.Evaluation.ReportCategories.Utilities;
using Mivotor.Chromeleon.RawData;
using Mivotor.Common.Globalization;
using Mivotor.Common.ReportFormula;
using Mivotor.Common.ReportFormula.Categories;

namespace Mivotor.Chromeleon.Evaluation.ReportCategories.Chromatogram
{
    [GlobalizedType(BaseName = "Mivotor.Chromeleon.Evaluation.ReportCategories.Chromatogram.ChromatogramVariableResources")]
    internal class SumIfParameters : ParameterContainer
    {
        /// <summary>
        /// Position 0 in the call, written into the formula as a quoted string.
        /// </summary>
        [Formula(ReportValue.ValueType.String, Quoted = true)]
        [Parameter(0)]
        [GlobalizedPropertyAttribute(DisplayNameId = "PARAMETER_SUM_IF_VARIABLE")]
        public string Variable { get; set; }

        /// <summary>
        /// The condition is typed as an expression, yet it is still quoted like the variable name.
        /// </summary>
        [GlobalizedPropertyAttribute(DisplayNameId = "PARAMETER_COMMON_CONDITION")]
        [Formula(ReportValue.ValueType.Expression, Quoted = true)]
        [Parameter(1)]
        public string Condition { get; set; }

        public SumIfParameters()
        {
            // Both starting values come from the resource class rather than from literals in code.
            Variable = ChromatogramVariableResources.SUM_IF_DEFAULT_VARIABLE;
            Condition = ChromatogramVariableResources.SUM_IF_DEFAULT_CONDITION;
        }
    }

    [GlobalizedType(BaseName = "Mivotor.Chromeleon.Evaluation.ReportCategories.Chromatogram.ChromatogramVariableResources")]
    internal class FLSpectrumParameters : ParameterContainer
    {
        [GlobalizedPropertyAttribute(DisplayNameId = "PARAMETER_COMMON_RETENTION_TIME")]
        [ParameterEditor(typeof(RetentionTimeControl))]
        [Parameter(0)]
        public double RetentionTime { get; set; }

        /// <summary>
        /// Because the filter is hidden when it equals its empty default, an unset filter is left
        /// out of the call.
        /// </summary>
        [Parameter(1, Default = "", HiddenIfDefault = true)]
        [ParameterEditor(typeof(FluorescenceFilterControl))]
        [GlobalizedPropertyAttribute(DisplayNameId = "PARAMETER_FL_SPECTRUM_FILTER")]
        public String Filter { get; set; }

        public FLSpectrumParameters()
        {
            // An empty string matches the declared Default, so a new container counts as default
            // and its filter stays hidden.
            Filter = String.Empty;
        }
    }
}
