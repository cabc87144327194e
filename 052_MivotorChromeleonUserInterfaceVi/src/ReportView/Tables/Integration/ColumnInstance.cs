using System;
using Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.ReportView.Tables.SharedClasses;

namespace Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.ReportView.Tables.Integration
{
    /// <summary>
    /// One shown copy of an <see cref="IntegrationReportTableColumn"/>.
    /// </summary>
    internal class ColumnInstance : IColumnInstance<ColumnInstance>
    {
        public Guid DescriptionId { get; private set; }

        public ColumnInstance AsEllipsis()
        {
            return this;
        }
    }
}
