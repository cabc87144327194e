/*
 * Factory for report tables of one type id. Both methods build an IReportTable for an environment
 * and a caller-supplied guid; CreateDefaultTable builds the default variant.
 */
using System;
using Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.Frame;

namespace Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.ReportView
{
    /// <summary>
    /// Creator interface for report tables.
    /// </summary>
    public interface IReportTableCreator : IObjectWithTypeId
    {
        IReportTable CreateTable(IDataPresentationEnvironment environment, Guid guid);

        IReportTable CreateDefaultTable(IDataPresentationEnvironment environment, Guid guid);
    }
}
