/*
 * Defines the mode argument of a scan value variable: the absolute minimum, the absolute maximum,
 * or one of five relative maxima. The chosen mode also decides the column header text.
 */
using System.ComponentModel;
using Mivotor.Chromeleon.Evaluation.ReportCategories.Utilities;
using Mivotor.Common.Globalization;
using Mivotor.Common.ReportFormula.Categories;

namespace Mivotor.Chromeleon.Evaluation.ReportCategories.Spectrum
{
    [GlobalizedType(BaseName = "Mivotor.Chromeleon.Evaluation.ReportCategories.Spectrum.SpectrumVariableResources")]
    class ScanValueParameters : ParameterContainer
    {
        /// <summary>
        /// Each member's Choice attribute pairs a formula token, such as "relMax2", with a resource
        /// id for its display text.
        /// </summary>
        [TypeConverter(typeof(ChoiceConverter))]
        public enum ScanValueMode
        {
            [Choice("absMin", "CHOICE_SCAN_VALUE_MODE_ABSMIN", typeof(SpectrumVariableResources))]
            AbsMin,
            [Choice("absMax", "CHOICE_SCAN_VALUE_MODE_ABSMAX", typeof(SpectrumVariableResources))]
            AbsMax,
            [Choice("relMax1", "CHOICE_SCAN_VALUE_MODE_RELMAX1", typeof(SpectrumVariableResources))]
            RelMax1,
            [Choice("relMax2", "CHOICE_SCAN_VALUE_MODE_RELMAX2", typeof(SpectrumVariableResources))]
            RelMax2,
            [Choice("relMax3", "CHOICE_SCAN_VALUE_MODE_RELMAX3", typeof(SpectrumVariableResources))]
            RelMax3,
            [Choice("relMax4", "CHOICE_SCAN_VALUE_MODE_RELMAX4", typeof(SpectrumVariableResources))]
            RelMax4,
            [Choice("relMax5", "CHOICE_SCAN_VALUE_MODE_RELMAX5", typeof(SpectrumVariableResources))]
            RelMax5,
        };

        /// <summary>
        /// AbsMax is both the declared default and the constructor value, and HiddenIfDefault is
        /// false, so the mode is not hidden when it equals AbsMax.
        /// </summary>
        [GlobalizedProperty(DisplayNameId = "PARAMETER_SCAN_VALUE_MODE")]
        [Parameter(0, Default = ScanValueMode.AbsMax, HiddenIfDefault = false)]
        public ScanValueMode Mode { get; set; }

        public ScanValueParameters()
        {
            Mode = ScanValueMode.AbsMax;
        }

        public override string GetHeaderFormula(VariableCall call)
        {
            switch (Mode)
            {
                case ScanValueMode.AbsMin:  return SpectrumVariableResources.SCAN_VALUE_HEADER_ABS_MIN;
                case ScanValueMode.AbsMax:  return SpectrumVariableResources.SCAN_VALUE_HEADER_ABS_MAX;
                // All five relative maxima share one header, so the header cannot tell them apart.
                // A value outside the enum falls through to the base header.
                case ScanValueMode.RelMax1:
                case ScanValueMode.RelMax2:
                case ScanValueMode.RelMax3:
                case ScanValueMode.RelMax4:
                case ScanValueMode.RelMax5: return SpectrumVariableResources.SCAN_VALUE_HEADER_REL_MAX;
                default:               return base.GetHeaderFormula(call);
            }
        }
    }
}
