using System.Collections.ObjectModel;

namespace Mivotor.Chromeleon.UserInterface.VisualComponents.InjectionResultCharting
{
    /// <summary>The result charting templates a report sheet can take a result chart from (searched by name).</summary>
    public class ResultChartingTemplateCollection : Collection<ResultChartingTemplate>
    {
    }
}
