using Mivotor.Chromeleon.CommonControls.FormulaManager;
using Mivotor.Chromeleon.SequenceEditorControl.Properties;
using Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.Frame.CustomFormulas;

namespace Mivotor.Chromeleon.SequenceEditorControl.DataPresentation
{
    /// <summary>
    /// A reference to a formula location in a SequenceEditor
    /// </summary>
    internal class SequenceEditorFormulaLocation : IFormulaLocation, IDataPresentationLocation
    {
        /// <summary>
        /// the column location
        /// </summary>
        public enum ColumnLocation
        {
            /// <summary>
            /// if location is a the formula (of a regular SequenceEditor column)
            /// </summary>
            Formula,

            /// <summary>
            /// if location is a the header (of a regular SequenceEditor column)
            /// </summary>
            Header,

            /// <summary>
            /// if location is a the unit (of a regular SequenceEditor column)
            /// </summary>
            Unit
        }

        // the display name of the location
        private readonly string m_LocationName;

        /// <summary>
        /// creates readon only instance
        /// </summary>
        /// <param name="columnIndex">column index</param>
        /// <param name="location">column location</param>
        public SequenceEditorFormulaLocation(int columnIndex, ColumnLocation location)
        {
            // Column keeps the zero-based index; only the display name below is shifted to
            // one-based.
            Column = columnIndex;
            Location = location;

            // The user sees column numbers starting at 1, so index 0 is shown as column 1 and
            // index 4 as column 5.
            var columnName = columnIndex + 1; // 1 based
            var locationName = string.Empty;

            // An enum value outside the three named cases leaves locationName empty, so the
            // formatted name then holds only the column number.
            switch (location)
            {
                case ColumnLocation.Formula:
                    locationName = Resources.SequenceEditor_ColumnLocation_Formula;
                    break;

                case ColumnLocation.Header:
                    locationName = Resources.SequenceEditor_ColumnLocation_Header;
                    break;

                case ColumnLocation.Unit:
                    locationName = Resources.SequenceEditor_ColumnLocation_Unit;
                    break;
            }

            // The display name is built once here and never rebuilt, so Column and Location cannot
            // drift from the text shown for them.
            m_LocationName = string.Format(Resources.SequenceEditorLocation, columnName, locationName);
        }

        /// <summary>
        /// gets the column
        /// </summary>
        public int Column { get; private set; }

        /// <summary>
        /// the column part
        /// </summary>
        public ColumnLocation Location { get; private set; }

        /// <summary>
        /// returns true if the Formula is readonly (can not be changed by the user) and false if the formula is writable.
        /// </summary>
        public bool IsReadOnly
        {
            // Every location of this type is read-only; the user can never change a sequence
            // editor formula through it.
            get { return true; }
        }

        /// <summary>
        /// gets the display name of the location
        /// </summary>
        public string LocationName
        {
            get { return m_LocationName; }
        }

        /// <summary>
        /// creates/returns a deep copy of the formula
        /// </summary>
        /// <returns>The deep copy as a new object</returns>
        public object Clone()
        {
            // Every field is an immutable value or string, so copying the three fields through the
            // private constructor gives an independent copy.
            return new SequenceEditorFormulaLocation(this);
        }

        /// <summary>
        /// gets the id of the object type
        /// </summary>
        public string ObjectTypeId //readonly
        {
            // This fixed id is the same for every instance, whatever column or part it refers to.
            get { return "sequenceeditor"; }
        }

        /// <summary>
        /// deep copy ctor
        /// </summary>
        /// <param name="other"></param>
        private SequenceEditorFormulaLocation(SequenceEditorFormulaLocation other)
        {
            // The stored display name is copied instead of rebuilt, so the clone does not read the
            // resources again.
            m_LocationName = other.LocationName;
            Column = other.Column;
            Location = other.Location;
        }
    }
}
