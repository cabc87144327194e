using System;
using System.Collections;
using System.Collections.Generic;

namespace Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.ReportView.Tables.SharedClasses
{
    /// <summary>
    /// The order in which a table shows the instances of its column descriptions: the description id
    /// of each shown column, from left to right (a description expanded into several instances
    /// stands there as often).
    /// </summary>
    public class ColumnInstanceLayoutInfo : IEnumerable<Guid>
    {
        private readonly List<Guid> m_ColumnIds;

        public ColumnInstanceLayoutInfo(IEnumerable<Guid> columnIds)
        {
            if (columnIds == null)
            {
                throw new ArgumentNullException("columnIds");
            }
            m_ColumnIds = new List<Guid>(columnIds);
        }

        public IEnumerator<Guid> GetEnumerator()
        {
            return m_ColumnIds.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }
}
