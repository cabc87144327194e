/*
 * Describes where a formula lives in a report table. The base location records the sheet and the
 * table GUID. The column location adds a column GUID, section and object type id, plus a delegate
 * that resolves the location to an absolute cell range whenever asked. That range yields a
 * Sheet!Address name and a read-only flag taken from the sheet's protection. Equality compares
 * section, column, object type and then the base.
 */
namespace Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.ReportView.Tables
{
    using System;
    using System.Globalization;
    using Mivotor.Common.Controls;
    using Mivotor.Chromeleon.CommonControls.FormulaManager;
    using Integration;
    using UserInterface.VisualComponents.DataPresentation.Frame.CustomFormulas;

    internal class ReportTableFormulaLocation : FormulaLocationReportSheet
    {
        public Guid TableId { get; private set; }

        public ReportTableFormulaLocation(ISheet sheet, Guid tableId)
            : base(sheet)
        {
            TableId = tableId;
        }

        /// <summary>
        /// Copy constructor used by the derived class's copy constructor so the table GUID carries
        /// over.
        /// </summary>
        protected ReportTableFormulaLocation(ReportTableFormulaLocation other)
            : base(other)
        {
            TableId = other.TableId;
        }
    }

    internal class ReportTableColumnFormulaLocation : ReportTableFormulaLocation, IFormulaLocation, ICloneable, IDataPresentationLocation
    {
        public Guid ColumnId { get; private set; }

        public ReportTableColumnSection Section { get; private set; }

        public string ObjectTypeId { get; private set; }

        /// <summary>
        /// The range is resolved on every query rather than stored, so the name and protection
        /// follow the table's current layout.
        /// </summary>
        private Func<ReportTableColumnFormulaLocation, CellRange> GetAbsoluteCellRange { get; set; }

        private ISheet Sheet { get; set; }

        public ReportTableColumnFormulaLocation(ISheet sheet, Guid tableId, Guid columnId, 
            string objectTypeId, ReportTableColumnSection section,
            Func<ReportTableColumnFormulaLocation, CellRange> getAbsoluteCellRange)
            : base(sheet, tableId)
        {
            ColumnId = columnId;
            Section = section;
            GetAbsoluteCellRange = getAbsoluteCellRange;
            Sheet = sheet;
            ObjectTypeId = objectTypeId;
        }

        /// <summary>
        /// Only the identifying values are copied. The copy's Sheet and range delegate stay null,
        /// so a clone reports an empty LocationName and IsReadOnly as false.
        /// </summary>
        protected ReportTableColumnFormulaLocation(ReportTableColumnFormulaLocation other)
            : base(other)
        {
            ColumnId = other.ColumnId;
            Section = other.Section;
            ObjectTypeId = other.ObjectTypeId;
        }
        
        #region IFormulaLocation implementation

        /// <summary>
        /// Returns an empty string when the delegate, the sheet or the resolved range is missing.
        /// Otherwise it returns the sheet name and the range address joined by "!".
        /// </summary>
        public string LocationName
        {
            get
            {
                if (GetAbsoluteCellRange == null || Sheet == null)
                {
                    return String.Empty;
                }

                var absoluteCellRange = GetAbsoluteCellRange(this);
                if (absoluteCellRange == null)
                {
                    return String.Empty;
                }

                return String.Format(CultureInfo.CurrentCulture, "{0}!{1}", Sheet.Name, absoluteCellRange.Adress);
            }
        }

        /// <summary>
        /// Without a sheet this reports false. Otherwise it asks the sheet whether the freshly
        /// resolved range is protected.
        /// </summary>
        public bool IsReadOnly
        {
            get
            {
                if (Sheet == null)
                {
                    return false;
                }

                return Sheet.IsCellRangeProtected(GetAbsoluteCellRange(this));
            }
        }

        #endregion

        #region Equals and GetHashCode implementation

        /// <summary>
        /// The cheap field checks run first, and base equality decides last.
        /// </summary>
        public override bool Equals(object obj)
        {
            var other = obj as ReportTableColumnFormulaLocation;

            if (other == null)
            {
                return false;
            }

            if (Section != other.Section)
            {
                return false;
            }

            if (ColumnId != other.ColumnId)
            {
                return false;
            }

            if (ObjectTypeId != other.ObjectTypeId)
            {
                return false;
            }

            return base.Equals(obj);
        }

        /// <summary>
        /// XOR over the same values that Equals compares, so locations that are equal hash alike as
        /// long as the base hash is consistent with the base Equals.
        /// </summary>
        public override int GetHashCode()
        {
            return Section.GetHashCode() ^
                    ColumnId.GetHashCode() ^
                    ObjectTypeId.GetHashCode() ^
                    base.GetHashCode();
        }

        /// <summary>
        /// Produces a location with the same identity, built through the copy constructor.
        /// </summary>
        public object Clone()
        {
            return new ReportTableColumnFormulaLocation(this);
        }

        #endregion
    }
}
