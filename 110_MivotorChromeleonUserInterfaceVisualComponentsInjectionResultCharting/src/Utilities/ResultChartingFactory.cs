using System;

using Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.Frame;

namespace Mivotor.Chromeleon.UserInterface.VisualComponents.InjectionResultCharting.Utilities
{
    /// <summary>Makes the result charts of report sheets: from a template, or the plain injection and peak charts.</summary>
    public sealed class ResultChartingFactory
    {
        private static readonly ResultChartingFactory s_Instance = new ResultChartingFactory();

        private ResultChartingFactory()
        {
        }

        public static ResultChartingFactory Instance
        {
            get { return s_Instance; }
        }

        public IPrinterLayoutPresentationPlot CreatePrinterLayoutResultChart(ResultChartingTemplate template)
        {
            if (template == null)
            {
                throw new ArgumentNullException("template");
            }
            return new ResultChart(template.PlotType, template.Name);
        }

        public IPrinterLayoutPresentationPlot CreatePrinterLayoutInjectionChart()
        {
            return new ResultChart(PlotTypes.InjectionsResultCharting, PlotTypes.InjectionsResultCharting);
        }

        public IPrinterLayoutPresentationPlot CreatePrinterLayoutPeakChart()
        {
            return new ResultChart(PlotTypes.PeaksResultCharting, PlotTypes.PeaksResultCharting);
        }
    }
}
