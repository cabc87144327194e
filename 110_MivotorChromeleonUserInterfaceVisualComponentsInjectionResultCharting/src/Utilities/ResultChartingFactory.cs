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

        /// <summary>
        /// The templates of the result charts this factory makes: data trending over the injections and over the peaks,
        /// each named by its plot type.
        /// </summary>
        public ResultChartingTemplateCollection GetTemplateCollection()
        {
            var templates = new ResultChartingTemplateCollection();
            foreach (string plotType in new[] { PlotTypes.InjectionsResultCharting, PlotTypes.PeaksResultCharting })
            {
                templates.Add(new ResultChartingTemplate(plotType, plotType));
            }
            return templates;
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
