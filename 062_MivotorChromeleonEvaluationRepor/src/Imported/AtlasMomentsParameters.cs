/*
 * Describes the report parameter that picks which moment a moments variable reports, and builds
 * the column header from it. Mode is the only parameter and defaults to M0 in both its attribute
 * and the constructor. GetHeaderFormula appends the mode's name to the variable's default header.
 */
using System;
using System.ComponentModel;

using Mivotor.Common.Globalization;
using Mivotor.Common.ReportFormula.Categories;

namespace Mivotor.Chromeleon.Evaluation.ReportCategories.Imported {
    [GlobalizedType(BaseName = "Mivotor.Chromeleon.Evaluation.ReportCategories.Imported.ImportedVariableResources")]
    public class AtlasMomentsParameters : ParameterContainer {
        /// <summary>
        /// Choice keys used by the enum members below: each constant's value equals the name of the
        /// member it labels, while the resource ids count from M1.
        /// </summary>
        public const string Moment1 = "M0";
        public const string Moment2 = "M1";
        public const string Moment3 = "M2";
        public const string Moment4 = "M3";

        /// <summary>
        /// The moments mode to use.
        /// </summary>
        [Parameter(0, Default = ModeEnum.M0)]
        [GlobalizedProperty(DisplayNameId = "PARAMETER_MOMENT_MODE")]
        public ModeEnum Mode { get; set; }

        /// <summary>
        /// Standard c'tor
        /// </summary>
        public AtlasMomentsParameters()
            : base() {
            Mode = ModeEnum.M0;
        }

        /// <summary>
        /// Strips every double quote from the default header and wraps the result as one quoted
        /// formula string, since an enum formats as its member name. For example, a default header
        /// of Moments in quotes with Mode M2 yields Moments (M2) in quotes.
        /// </summary>
        public override string GetHeaderFormula(VariableCall call) {
            return string.Format("\"{0} ({1})\"", call.DefaultHeader.Replace("\"", string.Empty), this.Mode);
        }

        [TypeConverter(typeof(ChoiceConverter))]
        public enum ModeEnum {
            [Choice(Moment1, "CHOICE_MOMENT_M1", typeof(ImportedVariableResources))]
            M0,
            [Choice(Moment2, "CHOICE_MOMENT_M2", typeof(ImportedVariableResources))]
            M1,
            [Choice(Moment3, "CHOICE_MOMENT_M3", typeof(ImportedVariableResources))]
            M2,
            [Choice(Moment4, "CHOICE_MOMENT_M4", typeof(ImportedVariableResources))]
            M3
        }
    }
}
