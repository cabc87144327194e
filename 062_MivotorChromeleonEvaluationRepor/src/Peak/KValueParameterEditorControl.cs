using Mivotor.Chromeleon.Evaluation.ReportCategories.Utilities;

namespace Mivotor.Chromeleon.Evaluation.ReportCategories.Peak
{
    /// <summary>The dead time the k-value of a peak is computed with (optional).</summary>
    internal class KValueParameterEditorControl : OptionalTimeParameterEditorControl
    {
        public KValueParameterEditorControl()
            : base("Dead time")
        {
        }
    }
}
