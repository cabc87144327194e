/*
 * Declares two enums: the public context a custom variable belongs to, and the internal kind of
 * value it holds. Each member carries a ResourceDescription attribute that names a key in
 * Properties.Resources, keeping its text outside the code.
 */
#region References
using System.Collections.Generic;

using Mivotor.Common.Utilities;
#endregion References

namespace Mivotor.Chromeleon.CustomVariableManager
{
    /// <summary>
    /// Identify the context a custom variable belongs to.
    /// </summary>
    public enum CustomFieldContext
    {
        /// <summary>
        /// Member order sets the underlying integers, from Injection = 0 up to InjectionQuery = 6.
        /// Reordering or inserting members changes which number each name maps to.
        /// </summary>
        [ResourceDescription("CustomFieldContextInjection", typeof(Properties.Resources))]
        Injection,
        [ResourceDescription("CustomFieldContextSequence", typeof(Properties.Resources))]
        Sequence,
        [ResourceDescription("CustomFieldContextComponent", typeof(Properties.Resources))]
        Component,
        [ResourceDescription("CustomFieldContextReportDefinition", typeof(Properties.Resources))]
        ReportDefinition,
        [ResourceDescription("CustomFieldContextGlobal", typeof(Properties.Resources))]
        Global,
        [ResourceDescription("CustomFieldContextProcessingMethod", typeof(Properties.Resources))]
        ProcessingMethod,
        [ResourceDescription("CustomFieldContextInjectionQuery", typeof(Properties.Resources))]
        InjectionQuery
    }

    /// <summary>
    /// Internal, unlike CustomFieldContext, so only code in this assembly can use it.
    /// </summary>
    internal enum CustomFieldValueType
    {
        [ResourceDescription("TextValueType", typeof(Properties.Resources))]
        Text,
        [ResourceDescription("NumericValueType", typeof(Properties.Resources))]
        Numeric,
        [ResourceDescription("ListValueType", typeof(Properties.Resources))]
        List,
        [ResourceDescription("TimeDateValueType", typeof(Properties.Resources))]
        TimeDate,
        [ResourceDescription("FormulaValueType", typeof(Properties.Resources))]
        Formula
    }
}
