// Written from the callers in 038 (and 034): the column layout of a grid kept with the object it shows.
using System;
using System.Linq;
using Mivotor.Common.Serialization;
using Syncfusion.Windows.Forms.Grid.Grouping;

namespace Mivotor.Chromeleon.UserInterface.CommonControls.ColumnManager
{
    /// <summary>
    /// The column layout of a grid that shows a <typeparamref name="T"/>: its columns in order with
    /// their visibility and look, the number of frozen columns, the header and row heights and whether
    /// the statistics rows show. It is kept (serialized) with the object; <see cref="UpdateGrid"/> puts it
    /// on a grid.
    /// </summary>
    [CmDataContract]
    public abstract class ColumnManagement<T> : ICloneable, ICmSerializable
    {
        [CmDataMember(MemberName = "Columns", IsRequired = false)]
        private ColumnVisibilityManagement m_ColumnVisibilityManagement = new ColumnVisibilityManagement();

        [CmDataMember(MemberName = "FrozenColumns", IsRequired = false)]
        private int m_FrozenColumns;

        [CmDataMember(MemberName = "HeaderRowHeight", IsRequired = false)]
        private int m_HeaderRowHeight;

        [CmDataMember(MemberName = "TableRowHeight", IsRequired = false)]
        private int m_TableRowHeight;

        [CmDataMember(MemberName = "GlobalStatistics", IsRequired = false)]
        private bool m_GlobalStatistics;

        protected ColumnManagement()
        {
        }

        /// <summary>A copy of <paramref name="other"/> (its columns copied).</summary>
        protected ColumnManagement(ColumnManagement<T> other)
        {
            if (other == null)
                throw new ArgumentNullException("other");
            foreach (ColumnInfo info in other.ColumnVisibilityManagement)
                m_ColumnVisibilityManagement.Add((ColumnInfo)info.Clone());
            m_FrozenColumns = other.m_FrozenColumns;
            m_HeaderRowHeight = other.m_HeaderRowHeight;
            m_TableRowHeight = other.m_TableRowHeight;
            m_GlobalStatistics = other.m_GlobalStatistics;
        }

        /// <summary>The columns in their order.</summary>
        public ColumnVisibilityManagement ColumnVisibilityManagement
        {
            get { return m_ColumnVisibilityManagement ?? (m_ColumnVisibilityManagement = new ColumnVisibilityManagement()); }
        }

        /// <summary>How many of the first visible columns are frozen (0: none).</summary>
        public int FrozenColumns
        {
            get { return m_FrozenColumns; }
            set { m_FrozenColumns = value; }
        }

        public int HeaderRowHeight
        {
            get { return m_HeaderRowHeight; }
            set { m_HeaderRowHeight = value; }
        }

        public int TableRowHeight
        {
            get { return m_TableRowHeight; }
            set { m_TableRowHeight = value; }
        }

        /// <summary>Whether the statistics (summary) rows show.</summary>
        public bool GlobalStatistics
        {
            get { return m_GlobalStatistics; }
            set { m_GlobalStatistics = value; }
        }

        /// <summary>The column kept under <paramref name="originalName"/>, or null.</summary>
        public ColumnInfo this[string originalName]
        {
            get { return ColumnVisibilityManagement.FirstOrDefault(item => item.OriginalName == originalName); }
        }

        /// <summary>Puts the layout on <paramref name="gridCtrl"/>, which shows <paramref name="data"/>.</summary>
        public abstract void UpdateGrid(GridGroupingControl gridCtrl, T data);

        /// <summary>Refreshes the type information of <paramref name="colInfo"/> from <paramref name="data"/>.</summary>
        protected virtual void UpdateColumnInfoType(GridGroupingControl gridCtrl, T data, ColumnInfo colInfo)
        {
        }

        public abstract object Clone();

        /// <summary>
        /// Called by the reader after the stored members are read (by their attributes): columns the reader
        /// could not make (stored types it does not know) are dropped. A derived layout mends what it reads.
        /// </summary>
        public virtual void ReadFrom(ICmSerializationSource source)
        {
            ColumnVisibilityManagement.RemoveAll(column => column == null);
        }

        /// <summary>Called by the writer after the members are written (by their attributes); a column layout writes nothing besides them.</summary>
        public virtual void WriteTo(ICmSerializationTarget target)
        {
        }
    }
}
