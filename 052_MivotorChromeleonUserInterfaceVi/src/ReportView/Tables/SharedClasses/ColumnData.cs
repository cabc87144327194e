/*
 * Pairs a column's description index with a private clone of its header and an optional saved
 * state. The constructor can also attach a custom formula source to the clone. WithSavedState
 * builds a new instance instead of changing the current one.
 */
using System;
using Mivotor.Chromeleon.Data;

namespace Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.ReportView.Tables.SharedClasses
{
    internal class ColumnData
    {
        public ColumnData(int index, ReportTableColumnHeader column)
            : this(new DescriptionIndex(index), column, null)
        {
        }

        public ColumnData(DescriptionIndex descriptionIndex, ReportTableColumnHeader column, object savedState = null,
            ICustomFormulaSource customFormulaSource = null)
        {
            if (column == null)
            {
                throw new System.ArgumentNullException("column");
            }

            DescriptionIndex = descriptionIndex;

            // The clone gets its ColumnId assigned explicitly, so it keeps the same id as the
            // header it was copied from.
            Column = column.Clone();
            Column.ColumnId = column.ColumnId;

            if (customFormulaSource != null)
            {
                Column.SetCustomFormulaSource(customFormulaSource);
            }

            SavedState = savedState;
        }

        public DescriptionIndex DescriptionIndex { get; private set; }

        public ReportTableColumnHeader Column { get; private set; }

        public object SavedState { get; private set; }

        /// <summary>
        /// Passes the already cloned Column to the constructor, which clones it again. No custom
        /// formula source is passed.
        /// </summary>
        public ColumnData WithSavedState(object savedState)
        {
            return new ColumnData(DescriptionIndex, Column, savedState);
        }
    }
}
