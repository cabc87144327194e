using Mivotor.Chromeleon.Evaluation.ReportCategories.Utilities;

namespace Mivotor.Chromeleon.Evaluation.ReportCategories.Chromatogram
{
    /// <summary>The retention time at which a value of the curvature based detection is taken (optional).</summary>
    internal class CobraOptionalTimeParameterEditorControl : OptionalTimeParameterEditorControl
    {
    }
}
