/*
 * Defines two parameter containers for report variables. The first selects a chromatogram by
 * channel name and offers a component parameter that is tied to the channel being the MS
 * quantitation channel. The second holds a signed injection offset and adds that offset to the
 * header formula of the variable call.
 */
using System;
using Mivotor.Chromeleon.Data;
using Mivotor.Common.Globalization;
using Mivotor.Common.ReportFormula;
using Mivotor.Common.ReportFormula.Categories;

namespace Mivotor.Chromeleon.Evaluation.ReportCategories.Injection
{
    internal class SelectChromatogramParameters : ParameterContainer
    {
        public SelectChromatogramParameters()
        {
            Channel = string.Empty;
            Component = string.Empty;
        }

        [Parameter(0, Default = "", HiddenIfDefault = true)]
        public string Channel { get; set; }

        /// <summary>
        /// The match ignores case under the invariant culture, so "ms_quantitation" also matches,
        /// while a null channel does not.
        /// </summary>
        public static bool IsMsQuantitationChannelName(string channel)
        {
            return string.Equals("MS_Quantitation", channel, StringComparison.InvariantCultureIgnoreCase);
        }

        public bool IsMsQuantitationChannel
        {
            get
            {
                return IsMsQuantitationChannelName(Channel);
            }
        }

        /// <summary>
        /// The Condition attribute links this parameter to IsMsQuantitationChannel being true.
        /// </summary>
        [Parameter(1, Default = "")]
        [Condition("IsMsQuantitationChannel",true)]
        public string Component { get; set; }
    }

    [GlobalizedType(BaseName = "Mivotor.Chromeleon.Evaluation.ReportCategories.Injection.InjectionVariableResources")]
    internal class RelativePositionParameters : ParameterContainer
    {
        /// <summary>
        /// Relative injection position. -1 means previous and 1 means next injection.
        /// </summary>
        [Parameter(0)]
        [GlobalizedProperty(DisplayNameId = "PARAMETER_RELATIVE_POSITION")]
        [Numeric(-9999, 9999)]
        public int RelativePosition { get; set; }

        public override string GetHeaderFormula(VariableCall call)
        {
            var firstParameterFormula = base.GetHeaderFormula(call);
            // The base header is unquoted, the offset is appended in parentheses and the result is
            // quoted again. For example, a base header of "\"inj\"" with RelativePosition -1
            // becomes "\"inj(-1)\"".
            return string.Format("\"{0}({1})\"", firstParameterFormula.Unquote(), RelativePosition);
        }
    }
}
