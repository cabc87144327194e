using System.IO;
using System.Windows.Forms;
using Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.Frame;
using Mivotor.Chromeleon.UserInterface.VisualComponents.ReportDefinition.SheetObjects;

namespace Mivotor.Chromeleon.UserInterface.VisualComponents.PrinterLayout.Views
{
    /// <summary>
    /// The dialog that inserts a result chart into the report template (the insertion tab opens it): the
    /// plot insertion form for the result charts of the default result chart templates and the user's.
    /// </summary>
    internal class InsertResultChartForm : InsertPlotForm
    {
        /// <summary>
        /// Resolved against the executable folder, as the default plots file is.
        /// </summary>
        public static readonly string DefaultResultChartPath = Path.Combine(Application.StartupPath, @"ReportDefinitionTemplates/DefaultResultCharts.cmbx");

        public InsertResultChartForm(IDataPresentationEnvironment env)
            : base(env, DefaultResultChartPath, PlotSelectionControl.PreviewOptions.OnlyResultCharts)
        {
        }

        /// <summary>The result chart picked in the preview (null while none is).</summary>
        public IResultChartObject SelectedResultChartObject
        {
            get { return SelectedPlotObject as IResultChartObject; }
        }
    }
}
