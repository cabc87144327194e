namespace Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.ReportView.Tables.SharedClasses {

    /// <summary>
    /// Holds a custom column property (not a standard column header information, but additional information).
    /// </summary>
    internal class ColumnPropertyData<TValue> {

        /// <summary>
        /// Stores the values as given; none are checked for null.
        /// </summary>
        public ColumnPropertyData(DescriptionIndex columnIndex, TValue value, ColumnProperty type) {
            ColumnIndex = columnIndex;
            Value = value;
            Type = type;
        }


        /// <summary>
        /// Index of the column in the table
        /// </summary>
        public DescriptionIndex ColumnIndex { get; private set; }

        /// <summary>
        /// Value of the custom property
        /// </summary>
        public TValue Value { get; private set; }

        /// <summary>
        /// Type of the custom property
        /// </summary>
        public ColumnProperty Type { get; private set; }
	
    }

}
