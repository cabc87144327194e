/*
 * Lists the single-line and multi-line output formats; each Choice attribute pairs a formula
 * keyword with a resource key, and ChoiceConverter maps text to these values.
 */
using System.ComponentModel;
using Mivotor.Chromeleon.Evaluation.ReportCategories;
using Mivotor.Common.ReportFormula;
using Mivotor.Common.ReportFormula.Categories;

namespace Mivotor.Chromeleon.Evaluation.ReportCategories.MassDetection
{
    [TypeConverter(typeof(ChoiceConverter))]
    public enum OutputFormatOption
    {
        [Choice("SingleLine", "CHOICE_LIST_OUTPUTFORMAT_SINGLELINE", typeof(MassDetectionResources))]
        SingleLine,

        [Choice("MultiLine", "CHOICE_LIST_OUTPUTFORMAT_MULTILINE", typeof(MassDetectionResources))]
        MultiLine
    }
}
