/*
 * Holds report and spreadsheet formulas with their place and their error, and gives each of these
 * value equality. A FormulaInfo holds a formula text, an IFormulaLocation and an optional
 * IFormulaError. Its Equals and GetHashCode combine those of the location and the error, so the
 * location and error classes here must agree with them. A location is a sheet id in the base
 * class, plus a cell range in the cell class. Each error class turns its ErrorType into localized
 * resource texts.
 */
using Mivotor.Common.ReportFormula;
using System;

namespace Mivotor.Chromeleon.CommonControls.FormulaManager
{
    /// <summary>
    /// Info object that contains the formula as a string and a (potentially immutable)
    /// location object. This class shall be used for formulae.
    /// </summary>
    public abstract class FormulaInfo : IFormulaInfo
    {
        private string m_Formula;
        private IFormulaLocation m_Location;
        /// <summary>
        /// Null means the formula has no error; only the three-argument constructor and Update set
        /// it.
        /// </summary>
        private IFormulaError m_Error;

        public FormulaInfo(string formula, IFormulaLocation location)
        {
            m_Formula = formula;
            m_Location = location;
        }

        public FormulaInfo(string formula, IFormulaLocation location, IFormulaError error)
            : this(formula, location)
        {
            m_Error = error;
        }

        /// <summary>
        /// Equals and GetHashCode read the formula through this property, so an override changes
        /// how instances compare.
        /// </summary>
        public virtual string Formula
        {
            get { return m_Formula; }
        }

        public IFormulaLocation Location
        {
            get { return m_Location; }
            // Equals and GetHashCode use Location, so setting it changes both. An instance kept in
            // a hash-based collection must come out before its location changes.
            set { m_Location = value; }
        }

        /// <summary>
        /// Error object describes the error that can occur using this formula.
        /// </summary>
        public IFormulaError Error
        {
            get { return m_Error; }
        }

        /// <summary>
        /// Updates the formula string, the location and the Error of this FormulaInfo
        /// object.
        /// </summary>
        public virtual void Update(IFormulaInfo formulaInfo)
        {
            // All three values are taken over, a null Error too, so an update without an error
            // clears the previous one.
            m_Formula = formulaInfo.Formula;
            m_Location = formulaInfo.Location;
            m_Error = formulaInfo.Error;
        }

        public override bool Equals(object obj)
        {
            // Any subclass of FormulaInfo can equal any other; the runtime types are not compared.
            var other = obj as FormulaInfo;

            if (other == null)
                return false;

            // Ordinal comparison: "Sum" and "SUM" are different formulas.
            if (!string.Equals(Formula, other.Formula, StringComparison.Ordinal))
                return false;

            if (!Location.Equals(other.Location))
                return false;

            // Two null errors count as equal; a null error never equals a non-null one.
            if ((Error == null && other.Error != null) ||
                (Error != null && other.Error == null))
                return false;

            // When both errors exist, the error's own Equals decides (type and details for the
            // error classes below).
            if (Error != null && other.Error != null && (!Error.Equals(other.Error)))
                return false;

            return true;
        }

        public override int GetHashCode()
        {
            // A null Error adds 0 to the XOR, in line with Equals treating two null errors as
            // equal.
            return Formula.GetHashCode() ^ Location.GetHashCode() ^ (Error != null ? Error.GetHashCode() : 0);
        }
    }

    /// <summary>
    /// Holds location specific information about a shape located in a report sheet.
    /// In difference to the report cell this location object do not hold a range.
    /// Thus the struct fits best for formulas, that are not bound to a cell in the
    /// spreadsheet.
    /// </summary>
    public abstract class FormulaLocationReportSheet
    {
        /// <summary>
        /// Only the sheet's id is kept here, so equality of sheet locations never touches the sheet
        /// object.
        /// </summary>
        public string SheetId { get; private set; }

        protected FormulaLocationReportSheet(global::Mivotor.Common.Controls.ISheet sheet)
        {
            SheetId = sheet.Id;
        }

        protected FormulaLocationReportSheet(FormulaLocationReportSheet other)
        {
            // A copy takes only the id; no sheet is needed.
            SheetId = other.SheetId;
        }

        public override bool Equals(object obj)
        {
            FormulaLocationReportSheet sheet = obj as FormulaLocationReportSheet;
            // An argument with a null or empty SheetId never counts as equal, even to an instance
            // with the same empty id.
            if (sheet == null || string.IsNullOrEmpty(sheet.SheetId))
                return false;
            // The != operator on strings compares ordinally.
            if (SheetId != sheet.SheetId)
                return false;

            return true;
        }

        public override int GetHashCode()
        {
            return SheetId.GetHashCode();
        }
    }

    /// <summary>
    /// Holds location specific information about a shape located in a report sheet.
    /// For example used as formula location.
    /// </summary>
    public class FormulaLocationReportCell : FormulaLocationReportSheet, IFormulaLocation, ICloneable
    {
        public global::Mivotor.Common.Controls.CellRange Range { get; private set; }

        /// <summary>
        /// Only the sheet constructor sets this; LocationName and IsReadOnly need it.
        /// </summary>
        private global::Mivotor.Common.Controls.ISheet Sheet { get; set; }

        public FormulaLocationReportCell(global::Mivotor.Common.Controls.ISheet sheet, global::Mivotor.Common.Controls.CellRange range)
            : base(sheet)
        {
            Range = range;
            Sheet = sheet;
        }

        protected FormulaLocationReportCell(FormulaLocationReportCell other)
            : base(other)
        {
            // Sheet is not copied, so a copy returns an empty LocationName and an IsReadOnly of
            // false.
            Range = other.Range;
        }

        public string LocationName
        {
            get
            {
                if (Sheet == null)
                    return string.Empty;

                // Sheet name and range address joined by "!": a sheet "Results" with range address
                // "B2" gives "Results!B2".
                return string.Format(System.Globalization.CultureInfo.CurrentCulture, "{0}!{1}", Sheet.Name, Range.Adress);
            }
        }

        public bool IsReadOnly
        {
            get
            {
                // Without a sheet there is no protection to check, so the cell counts as writable.
                if (Sheet == null)
                    return false;

                return Sheet.IsCellRangeProtected(Range);
            }
        }

        public override bool Equals(object obj)
        {
            FormulaLocationReportCell cellLoc = obj as FormulaLocationReportCell;

            // A plain FormulaLocationReportSheet never equals a cell location, because the cast
            // fails.
            if (cellLoc == null)
                return false;

            if (!Range.Equals(cellLoc.Range))
                return false;

            // The range is checked first, then the base class compares the sheet ids.
            return base.Equals(obj);
        }

        public override int GetHashCode()
        {
            // Combines the range's and the sheet id's hashes, in line with Equals, which needs
            // both to match.
            return Range.GetHashCode() ^ base.GetHashCode();
        }

        /// <summary>
        /// Deep copy of this object.
        /// </summary>
        public object Clone()
        {
            return new FormulaLocationReportCell(this);
        }
    }

    /// <summary>
    /// Error information that can occur with a report formula.
    /// </summary>
    public class ReportFormulaError : IFormulaError
    {
        public enum ErrorType
        {
            UnknownFormula,
            WrongFormulaParameter,
            UndefinedCustomFormula,
        }

        private ErrorType m_ErrorType;
        private string m_ErrorDetails;

        public ReportFormulaError(ErrorType errorType, string errorDetails)
        {
            m_ErrorType = errorType;
            m_ErrorDetails = errorDetails;
        }

        public string ErrorCategory
        { 
            get 
            {
                // Each known type has its own resource text. A value outside the enum, for example
                // a cast integer, gets the unknown-error text.
                switch (m_ErrorType)
                {
                    case ErrorType.UnknownFormula:
                        return Properties.Resources.ReportFormulaError_UnknownFormula;

                    case ErrorType.WrongFormulaParameter:
                        return Properties.Resources.ReportFormulaError_WrongFormulaParameter;

                    case ErrorType.UndefinedCustomFormula:
                        return Properties.Resources.ReportFormulaError_UndefinedCustomFormula;

                    default:
                        return Properties.Resources.ReportFormulaError_UnknownError;
                }
            } 
        }

        public string ErrorDetails 
        {
            get { return m_ErrorDetails; }
        }

        public override bool Equals(object obj)
        {
            ReportFormulaError error = obj as ReportFormulaError;
            if (error == null)
                return false;

            // The type and the details (ordinal comparison) must both match.
            if (this.m_ErrorType != error.m_ErrorType)
                return false;
            if (!this.ErrorDetails.Equals(error.ErrorDetails, StringComparison.Ordinal))
                return false;

            return true;
        }

        public override int GetHashCode()
        {
            // Combines the hashes of the same two values Equals compares.
            return m_ErrorType.GetHashCode() ^ ErrorDetails.GetHashCode();
        }
    }

    /// <summary>
    /// No details are given to this error from outside; its category and details both come from its
    /// ErrorType.
    /// </summary>
    public class SpreadsheetFormulaError : IFormulaError
    {
        public enum ErrorType
        {
            FormulaReferenceError,
            WrongFormulaParameter,
            DivideByZero,
            NoValueAvailable,
            NumberProblem,
            UndefinedName,
        }

        private ErrorType m_ErrorType;

        public SpreadsheetFormulaError(ErrorType errorType)
        {
            m_ErrorType = errorType;
        }

        public string ErrorCategory
        {
            get
            {
                switch (m_ErrorType)
                {
                    case ErrorType.FormulaReferenceError:
                        return Properties.Resources.SpreadsheetFormulaError_ReferenceError;

                    case ErrorType.WrongFormulaParameter:
                        return Properties.Resources.SpreadsheetFormulaError_WrongParameter;

                    case ErrorType.DivideByZero:
                        return Properties.Resources.SpreadsheetFormulaError_DivideByNull;

                    case ErrorType.NoValueAvailable:
                        return Properties.Resources.SpreadsheetFormulaError_NoValueAvailable;

                    case ErrorType.NumberProblem:
                        return Properties.Resources.SpreadsheetFormulaError_NumberProblem;

                    case ErrorType.UndefinedName:
                        return Properties.Resources.SpreadsheetFormulaError_UndefinedName;

                    default:
                        return Properties.Resources.SpreadsheetFormulaError_UnknownError;
                }
            }
        }

        public string ErrorDetails
        {
            get
            {
                // Each known type maps to a details resource; an unknown type gives an empty
                // string, not a resource text.
                switch (m_ErrorType)
                {
                    case ErrorType.FormulaReferenceError:
                        return Properties.Resources.SpreadsheetFormulaError_ReferenceError_Details;

                    case ErrorType.WrongFormulaParameter:
                        return Properties.Resources.SpreadsheetFormulaError_WrongParameter_Details;

                    case ErrorType.DivideByZero:
                        return Properties.Resources.SpreadsheetFormulaError_DivideByNull_Details;

                    case ErrorType.NoValueAvailable:
                        return Properties.Resources.SpreadsheetFormulaError_NoValueAvailable_Details;

                    case ErrorType.NumberProblem:
                        return Properties.Resources.SpreadsheetFormulaError_NumberProblem_Details;

                    case ErrorType.UndefinedName:
                        return Properties.Resources.SpreadsheetFormulaError_UndefinedName_Details;

                    default:
                        return string.Empty;
                }
            }
        }

        public override bool Equals(object obj)
        {
            SpreadsheetFormulaError error = obj as SpreadsheetFormulaError;
            if (error == null)
                return false;

            if (this.m_ErrorType != error.m_ErrorType)
                return false;
            // The details follow from the type, so for equal types this compares two texts read
            // from the same resource.
            if (!this.ErrorDetails.Equals(error.ErrorDetails, StringComparison.Ordinal))
                return false;

            return true;
        }

        public override int GetHashCode()
        {
            // The type and its derived details are hashed, matching the two values Equals
            // compares.
            return m_ErrorType.GetHashCode() ^ ErrorDetails.GetHashCode();
        }
    }
}
