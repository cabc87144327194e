using Mivotor.Common.ReportFormula.Categories;

namespace Mivotor.Chromeleon.Evaluation.ReportCategories.AuditTrail
{
    /// <summary>
    /// Which audit trail entry a time selects: the last one before it or the first one after it. The choice
    /// names are what appears in formulas.
    /// </summary>
    [System.ComponentModel.TypeConverter(typeof(ChoiceConverter))]
    public enum AuditTrailSearchDirection
    {
        [Choice("backward", "SearchDirection_Backward", typeof(AuditTrailVariableResources))]
        Backward,

        [Choice("forward", "SearchDirection_Forward", typeof(AuditTrailVariableResources))]
        Forward
    }
}
