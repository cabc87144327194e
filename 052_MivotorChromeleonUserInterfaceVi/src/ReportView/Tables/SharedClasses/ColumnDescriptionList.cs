using System;
using System.Collections.Generic;

namespace Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.ReportView.Tables.SharedClasses
{
    /// <summary>
    /// The column descriptions of a table, in their order.
    /// </summary>
    public class ColumnDescriptionList<T> : List<T> where T : ReportTableColumnHeader
    {
        public ColumnDescriptionList(IEnumerable<T> descriptions)
            : base(descriptions)
        {
        }
    }
}
