using System;

using Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.Frame;
using Mivotor.Common.Controls;
using Mivotor.Common.LogicUtil.Commands;

namespace Mivotor.Chromeleon.UserInterface.VisualComponents.ReportDefinition.Utilities
{
    /// <summary>
    /// Makes the user interface's report definition of a report definition data item (a report template or a
    /// sequence's report): its sheets, objects, print and export settings read from the item's data, bound to
    /// the environment whose injection it reports and to the workbook that renders it. A data item that holds no
    /// definition yet takes the sheets of the workbook.
    /// </summary>
    public static class ReportDefinitionFactory
    {
        /// <summary>A report definition of the item with no workbook (its settings only, e.g. to copy or print later).</summary>
        public static IReportDefinition CreateReportDefinition(Data.IReportDefinition reportDefinitionDataItem, IDataPresentationEnvironment environment)
        {
            return CreateReportDefinition(reportDefinitionDataItem, environment, null, null);
        }

        /// <summary>
        /// A report definition of the item, rendered by the workbook; its commands go to the undo list of
        /// <paramref name="undoRedoChangeCommandTarget"/> when one is given.
        /// </summary>
        public static IReportDefinition CreateReportDefinition(Data.IReportDefinition reportDefinitionDataItem, IDataPresentationEnvironment environment,
            IChangeCommandTarget undoRedoChangeCommandTarget, IWorkbook renderer)
        {
            if (reportDefinitionDataItem == null)
            {
                throw new ArgumentNullException("reportDefinitionDataItem");
            }
            return new ReportDefinition(reportDefinitionDataItem, environment, undoRedoChangeCommandTarget, renderer);
        }
    }
}
