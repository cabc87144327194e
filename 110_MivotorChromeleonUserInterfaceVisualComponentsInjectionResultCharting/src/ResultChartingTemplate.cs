using Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.Frame;

namespace Mivotor.Chromeleon.UserInterface.VisualComponents.InjectionResultCharting
{
    /// <summary>A kind of result chart (data trending) a report sheet can show: its name and its plot type.</summary>
    public class ResultChartingTemplate
    {
        public ResultChartingTemplate(string name, string plotType)
        {
            Name = name;
            PlotType = plotType;
        }

        public string Name { get; private set; }

        /// <summary>The plot type of the charts made from the template (<see cref="PlotTypes"/>).</summary>
        public string PlotType { get; private set; }
    }
}
