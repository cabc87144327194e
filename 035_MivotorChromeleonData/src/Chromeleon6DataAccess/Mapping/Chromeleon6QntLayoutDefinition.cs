using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

using CM6SDKLib;


namespace Mivotor.Chromeleon.Data.Chromeleon6DataAccess.Mapping
{
    /// <summary>
    /// Class providing access to a Chromeleon 6 result network element's qnt layout.
    /// </summary>
    /// <remarks>
    /// While the result network element's qnt layout is stored in binary format,
    /// the parser does not support restoring/parsing the entire qnt layout.
    /// For purposes of the reader we only need to know
    ///   - about the visible elements in the qnt layout (panes, columns such as peak table),
    ///   - and what columns they contain.
    /// </remarks>
    internal class Chromeleon6QntLayoutDefinition
    {
        #region Chromeleon6QntLayoutDefinition Nested types

        /// <summary>
        /// Nested class for accessing information about each visible pane in the qnt layout.
        /// </summary>
        public class PaneInfo
        {
            #region Properties

            /// <summary>
            /// Qnt pane ID
            /// </summary>
            public CmQntPane Id { get; private set; }

            /// <summary>
            /// Pane title
            /// </summary>
            public string Title { get; private set; }

            /// <summary>
            /// Returns 'true' if the pane is visible
            /// </summary>
            public bool IsVisible { get; private set; }

            /// <summary>
            /// Number of freezable columns
            /// </summary>
            public int NumFixedColumns { get; private set; }

            /// <summary>
            /// Columns of the pane.
            /// </summary>
            /// <remarks>
            /// Panes without stored or default column definitions have an empty collection.
            /// </remarks>
            public IList<ColumnInfo> Columns { get; private set; }

            /// <summary>
            /// Gets a boolean indicating whether all columns of a peak table have been disabled
            /// </summary>
            public bool IsEmptyPeakTable
            {
                get
                {
                    // Covers both a peak table stored with no columns and no default set, and one
                    // whose default set came out empty.
                    return IsPeakTable && Columns.Count == 0;
                }
            }

            /// <summary>
            /// Gets a boolean indicating whether the qnt pane is on of the peak tables
            /// </summary>
            public bool IsPeakTable
            {
                get
                {
                    // These four panes count as peak tables; the integration, calibration and
                    // system suitability panes do not, even though they also have default columns.
                    return Id == CmQntPane.peak_table
                        || Id == CmQntPane.recalibration
                        || Id == CmQntPane.peak_component
                        || Id == CmQntPane.dispersion;
                }
            }

            #endregion

            #region Construction

            /// <summary>
            /// Constructor
            /// </summary>
            /// <param name="reader"></param>
            internal PaneInfo(BinaryDataReader reader)
            {
                // Fields are read in stored order: pane id, title, visibility byte, fixed column
                // count, column count. Reordering these reads misaligns every later pane.
                Id = (CmQntPane)reader.ReadInt32();
                Title = reader.ReadString();
                IsVisible = reader.ReadByte() != 0;
                NumFixedColumns = reader.ReadInt32();

                // Number of columns stored for the pane.
                var numColumns = reader.ReadNonNegativeInt32();

                // Zero stored columns is treated as nothing stored, so a pane saved with every
                // column turned off still receives defaults if its id has a default set.
                // IsEmptyPeakTable is true only for a peak table with no default set.
                if (numColumns > 0)
                {
                    ReadColumns(reader, numColumns);
                }
                else
                {
                    // Qnt methods saved from the quantification workspace might have
                    // no column definitions inside the qnt layout blob for some panes
                    // such as the peak pane, so default column definitions are used.
                    InitDefaultColumns();
                }
            }

            /// <summary>
            /// Reads the column collection.
            /// </summary>
            /// <param name="reader"></param>
            /// <param name="numColumns">
            /// Number of columns specified by the byte stream
            /// </param>
            private void ReadColumns(BinaryDataReader reader, int numColumns)
            {
                // Number of freezable columns encountered so far
                var numFrozenColumns = 0;

                // Read the peak table columns
                Columns = new ColumnInfo[numColumns];
                for (var i = 0; i < numColumns; i++)
                {
                    // The frozen flag is decided before this column's own width is counted, so
                    // freezing stops once the widths of earlier freezable columns reach
                    // NumFixedColumns. With NumFixedColumns 2 and a visible first column of
                    // NumColumns 3, only that first column is frozen.
                    var col = new ColumnInfo(reader, numFrozenColumns < NumFixedColumns);
                    if (col.IsFreezable)
                    {
                        // Only visible columns other than the index column count toward the frozen
                        // total, so hidden columns never use up the frozen allowance. A grouped
                        // column adds its whole NumColumns, not 1.
                        numFrozenColumns += col.NumColumns;
                    }

                    Columns[i] = col;
                }
            }

            #region Default Peak Tables

            /// <summary>
            /// Sets up default column definitions for each type of pane encountered
            /// </summary>
            /// <remarks>
            /// Default column definitions are based on original defaults set when 
            /// creating a Quantification Method in PeakView.
            /// </remarks>
            private void InitDefaultColumns()
            {
                switch (Id)
                {
                    case CmQntPane.integration:
                        CreateDefaultColumns(0,
                            CmQntDetectionSettingColumn.threshold,
                            CmQntDetectionSettingColumn.minimum_peak_area,
                            CmQntDetectionSettingColumn.minimum_peak_height,
                            CmQntDetectionSettingColumn.polarity);
                        break;
                    case CmQntPane.peak_component:
                        CreateDefaultColumns(2,
                            CmQntPeakTableColumn.component_number,
                            CmQntPeakTableColumn.component_name,
                            CmQntPeakTableColumn.retention_time,
                            CmQntPeakTableColumn.peak_height,
                            CmQntPeakTableColumn.area,
                            CmQntPeakTableColumn.amount,
                            CmQntPeakTableColumn.signal_to_noise,
                            CmQntPeakTableColumn.units);
                        break;
                    case CmQntPane.recalibration:
                        CreateDefaultColumns(2,
                            CmQntPeakTableColumn.component_number,
                            CmQntPeakTableColumn.component_name,
                            CmQntPeakTableColumn.run_in_progress_retention_time,
                            CmQntPeakTableColumn.run_in_progress_area,
                            CmQntPeakTableColumn.units);
                        break;
                    case CmQntPane.dispersion:
                        CreateDefaultColumns(2,
                            CmQntPeakTableColumn.component_number,
                            CmQntPeakTableColumn.component_name,
                            CmQntPeakTableColumn.retention_time,
                            CmQntPeakTableColumn.dispersion,
                            CmQntPeakTableColumn.units);
                        break;
                    case CmQntPane.calibration_table:
                        CreateDefaultColumns(2,
                            CmQntCalibrationColumn.component_number,
                            CmQntCalibrationColumn.component_name,
                            CmQntCalibrationColumn.equation_type,
                            CmQntCalibrationColumn.calibration_points,
                            CmQntCalibrationColumn.no_amount_points,
                            CmQntCalibrationColumn.units,
                            CmQntCalibrationColumn.origin,
                            CmQntCalibrationColumn.fit,
                            CmQntCalibrationColumn.levels,
                            CmQntCalibrationColumn.reference_component);
                        break;
                    case CmQntPane.component_sst:
                        CreateDefaultColumns(1,
                            CmQntSSTColumn.component_number,
                            CmQntSSTColumn.component_name,
                            CmQntSSTColumn.actual_retention_time,
                            CmQntSSTColumn.actual_peak_area,
                            CmQntSSTColumn.actual_plate_number,
                            CmQntSSTColumn.asymmetry_factor,
                            CmQntSSTColumn.capacity_factor,
                            CmQntSSTColumn.resolution,
                            CmQntSSTColumn.peak_width,
                            CmQntSSTColumn.peak_height,
                            CmQntSSTColumn.actual_number_plates_contributed,
                            CmQntSSTColumn.signal_to_noise);
                        break;
                    default:
                        // Panes with no default set get an empty column list and no frozen
                        // columns, overriding the count read from the stream, so Columns is never
                        // null after construction.
                        NumFixedColumns = 0;
                        Columns = new ColumnInfo[0];
                        break;
                }
            }

            /// <summary>
            /// Creates the default column collection given the column IDs specified.
            /// </summary>
            /// <typeparam name="T"></typeparam>
            /// <param name="numFixedColumns"></param>
            /// <param name="columns"></param>
            private void CreateDefaultColumns<T>(int numFixedColumns, params T[] columns)
            {
                // This replaces the fixed count read from the stream, because the stored count
                // described columns that are not there.
                NumFixedColumns = numFixedColumns;
           
                Columns = new ColumnInfo[columns.Length];
                for (int i = 0; i < columns.Length; i++)
                {
                    // Defaults are all visible and one wide, so the first numFixedColumns entries
                    // are frozen unless the id is 0, which IsFreezable never allows. Columns are
                    // given as enum values and kept only as their integer ids.
                    Columns[i] = new ColumnInfo(Convert.ToInt32(columns[i]),(i < NumFixedColumns));
                }
            }
            #endregion

            #region Find column

            /// <summary>
            /// Gets a column given its column ID.
            /// </summary>
            /// <param name="id"></param>
            /// <returns></returns>
            public ColumnInfo FindColumnInfoById(int id)
            {
                // Returns null when no column has the id; with grouped columns only the first
                // matching entry is returned.
                return Columns.FirstOrDefault(col => col.Id == id);
            }

            #endregion

            #endregion
        }


        /// <summary>
        /// Class for accessing each column in a binary blob of layout information
        /// </summary>
        public class ColumnInfo
        {
            #region Properties

            /// <summary>
            /// Column ID
            /// </summary>
            public int Id { get; private set; }

            /// <summary>
            /// Determines if the column is visible.
            /// </summary>
            public bool IsVisible { get; private set; }

            /// <summary>
            /// Header title.
            /// </summary>
            public string Name { get; private set; }

            /// <summary>
            /// For the user-defined columns, this is the name of the userdefined_<id> column 
            /// </summary>
            public string UserDefinedColumnName
            {
                get
                {
                    // Only names beginning with user_, in any letter case, are user-defined; the
                    // five-character prefix is cut off, so user_Area gives Area and any other name
                    // gives null.
                    if (!Name.StartsWith("user_", System.StringComparison.OrdinalIgnoreCase))
                    {
                        return null;
                    }

                    return Name.Substring(5);
                }
            }

            /// <summary>
            /// Number of columns represented by this column.
            /// </summary>
            /// <remarks>
            /// If this is a standard column the number of columns will always be 1.<br/>
            /// However, if this column ID signifies a group of columns (e.g. standard deviations column)
            /// then the value can be greater than 1.
            /// </remarks>
            public int NumColumns { get; private set; }

            /// <summary>
            /// Determines if the colum is frozen in place (cannot move when scrolling horizontally).
            /// </summary>
            /// <remarks>
            /// Applicable to Peak Table columns only.  The state of column frozen state is stored first 
            /// in the binary blob for qnt layout.
            /// </remarks>
            public bool IsFrozen { get; private set; }

            /// <summary>
            /// Gets a boolean indicating if the column can be frozen.
            /// </summary>
            /// <remarks>
            /// The 'Index' column can never be frozen.
            /// All other columns can beo frozen.
            /// </remarks>
            public bool IsFreezable
            {
                // Depends only on Id and visibility, so it can be evaluated from inside either
                // constructor once those two are set.
                get
                {
                    // Column with ID 0 (index) can never be frozen.
                    if (Id == 0)
                        return false;

                    return IsVisible;
                }
            }
            #endregion

            #region Construction

            internal ColumnInfo(BinaryDataReader reader, bool frozen)
            {
                Id = reader.ReadInt32();
                IsVisible = reader.ReadByte() != 0;
                Name = reader.ReadString();
                NumColumns = reader.ReadInt32();
                // The old header string still has to be consumed to keep the reader aligned on the
                // next column or pane, even though its value is dropped.
                reader.ReadString(); // old header, redundant, skip it
                // IsFreezable reads Id and IsVisible, so this must stay after both are read; a
                // hidden or index column is never frozen even if the caller asks for it.
                IsFrozen = frozen && IsFreezable;
            }

            internal ColumnInfo(int id, bool frozen)
            {
                Id = id;
                IsVisible = true;
                Name = string.Empty;
                NumColumns = 1;
                IsFrozen = frozen && IsFreezable;
            }
            #endregion
        }
        #endregion

        #region Data members

        private const string QntLayoutFormatVersion = "CM6 QntLayout V1.0";

        #endregion

        #region Properties

        public IList<PaneInfo> Panes { get; private set; }

        #endregion

        #region Construction and global functions

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="layoutBlob">
        /// Layout blob data stored with result.
        /// </param>
        public Chromeleon6QntLayoutDefinition(byte[] layoutBlob)
        {
            if (layoutBlob == null)
            {
                throw new ArgumentNullException("layoutBlob");
            }

            var reader = new BinaryDataReader(layoutBlob);
            // Get the layout version string
            var versionString = reader.ReadString();
            // The version check is ordinal and case-sensitive; any other header is rejected before
            // the pane data is read.
            if (!string.Equals(QntLayoutFormatVersion, versionString))
            {
                throw new InvalidDataException(
                        string.Format(Chromeleon6MappingResources.IncompatibleQntLayoutVersion
                                     ,versionString));
            }

            // Read the layout portion of the layout blob (QntLy)
            Panes = ReadAllPaneInfo(reader);
            
            // Make sure we have reached the end of the blob (i.e. no further information to read.).
            if (!reader.IsEndOfData)
            {
                // Bytes left after the last pane mean the layout did not match the expected
                // format, so the whole blob is rejected rather than partly used.
                throw new InvalidDataException();
            }
        }

        /// <summary>
        /// Reads the collection of panes defined in the layout blob.
        /// </summary>
        /// <param name="reader"></param>
        /// <returns></returns>
        static private PaneInfo[] ReadAllPaneInfo(BinaryDataReader reader)
        {
            // A negative count is taken to be rejected by ReadNonNegativeInt32 before the array is
            // sized; zero gives an empty pane list.
            var numPanes = reader.ReadNonNegativeInt32();
            var paneInfo = new PaneInfo[numPanes];
            for (int i = 0; i < numPanes; i++)
            {
                paneInfo[i] = new PaneInfo(reader);
            }
            return paneInfo;
        }

        #endregion

        #region Public methods

        /// <summary>
        /// Finds the PaneInfo object given the pane ID.
        /// </summary>
        /// <param name="paneId"></param>
        /// <returns></returns>
        /// <remarks>
        /// A null PaneInfo will be returned if no pane with the ID is stored in the QntLayout.
        /// </remarks>
        public PaneInfo FindPaneInfoById(CmQntPane paneId)
        {
            // The first pane with the id wins if the blob holds duplicates; null is returned when
            // none matches.
            return Panes.FirstOrDefault(panel => panel.Id == paneId);
        }

        /// <summary>
        /// Determines if the pane with the ID specified is visible
        /// </summary>
        /// <param name="paneId"></param>
        /// <returns></returns>
        public bool HasVisiblePane(CmQntPane paneId)
        {
            PaneInfo pane = FindPaneInfoById(paneId);
            // A pane that is not stored is reported as not visible, not as an error.
            return pane != null && pane.IsVisible;
        }
        #endregion
        
    }
}
