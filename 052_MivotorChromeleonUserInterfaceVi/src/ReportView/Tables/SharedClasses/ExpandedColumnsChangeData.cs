/*
 * Collects, for one change to expanded columns, the column header descriptions and stored column
 * data, each paired with its index, together with a required layout object. Callers append entries
 * with AddDescription and AddStoredFormat and read them back through the enumerable properties in
 * the order they were added; ColumnIds projects each description's header to its column ID.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.ReportView.Tables.SharedClasses
{
    internal class ExpandedColumnsChangeData
    {
        private readonly List<Pair<DescriptionIndex, ReportTableColumnHeader>> m_Descriptions;
        private readonly List<Pair<ColumnIndex, ColumnData>> m_StoredFormats;
        private readonly ColumnInstanceLayoutInfo m_LayoutInfo;

        public ExpandedColumnsChangeData( ColumnInstanceLayoutInfo layoutInfo )
        {
            // A null layout is rejected here, so LayoutInfo is never null once the object exists.
            if ( layoutInfo == null )
            {
                throw new ArgumentNullException( "layoutInfo" );
            }

            this.m_Descriptions = new List<Pair<DescriptionIndex, ReportTableColumnHeader>>();
            this.m_StoredFormats = new List<Pair<ColumnIndex, ColumnData>>();
            this.m_LayoutInfo = layoutInfo;
        }

        public IEnumerable<Pair<ColumnIndex, ColumnData>> StoredFormats
        {
            get { return m_StoredFormats; }
        }

        public IEnumerable<Pair<DescriptionIndex, ReportTableColumnHeader>> Descriptions
        {
            get { return m_Descriptions; }
        }

        public ColumnInstanceLayoutInfo LayoutInfo
        {
            get { return m_LayoutInfo; }
        }

        public void AddDescription( DescriptionIndex index, ReportTableColumnHeader header )
        {
            // Indexes are not checked for duplicates; adding the same index twice yields two
            // entries.
            m_Descriptions.Add( Pair.Create( index, header ) );
        }

        public void AddStoredFormat( ColumnIndex index, ColumnData state )
        {
            m_StoredFormats.Add( Pair.Create( index, state ) );
        }

        public IEnumerable<Guid> ColumnIds
        {
            // The projection is evaluated lazily, so descriptions added after reading this
            // property still appear when it is enumerated.
            get { return m_Descriptions.Select( s => s.Second.ColumnId ); }
        }
    }
}
