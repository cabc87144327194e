using Mivotor.Common.Controls;
using Mivotor.Common.Controls.SpreadsheetControl;
using Mivotor.Common.ReportFormula;
using System;
using System.Collections.Generic;

namespace Mivotor.Chromeleon.CommonControls.FormulaManager
{
    public static class WorkbookExtensions
    {
        /// <summary>
        /// Gets all incorrect formulas in this workbook. <see cref="GetIncorrectFormulas(ISheet)"/>
        /// </summary>
        public static IEnumerable<IFormulaInfo> GetIncorrectFormulas(this IWorkbook workbook)
        {
            List<IFormulaInfo> formulas = new List<IFormulaInfo>();

            // Save location of current sheet for restore later.
            ISheet beforeSheet;
            using (new SuppressCurrentSheetChange(workbook))
            {
                beforeSheet = workbook.CurrentSheet;
                foreach (ISheet sheet in workbook.Sheets)
                {
                    workbook.CurrentSheetIndex = sheet.SheetIndex;
                    formulas.AddRange(sheet.GetIncorrectFormulas());
                }
                // Restore current sheet.
                // No change events triggered!
                workbook.CurrentSheetIndex = beforeSheet.SheetIndex;
            }

            return formulas;
        }

        /// <summary>
        /// Get all incorrect formulas in this sheet.
        /// </summary>
        public static IEnumerable<IFormulaInfo> GetIncorrectFormulas(this ISheet sheet)
        {
            // Scans from A1 to the last used column and row; Math.Max keeps a negative last index
            // from producing an inverted range on an empty sheet.
            return GetFormulas(sheet, new CellRange(0, 0, Math.Max(sheet.LastColumn, 0), Math.Max(sheet.LastRow, 0)), true);
        }

        /// <summary>
        /// Get all formulas in this sheet.
        /// </summary>
        public static IEnumerable<IFormulaInfo> GetFormulas(this ISheet sheet)
        {
            return GetFormulas(sheet, new CellRange(0, 0, Math.Max(sheet.LastColumn, 0), Math.Max(sheet.LastRow, 0)));
        }

        /// <summary>
        /// Get all formulas in the range specified in <paramref name="cellRange"/>.
        /// </summary>
        /// <param name="sheet">Sheet containing formula</param>
        /// <param name="cellRange">Range containing formulas</param>
        public static IEnumerable<IFormulaInfo> GetFormulas(this ISheet sheet, CellRange cellRange)
        {
            return GetFormulas(sheet, cellRange, false);
        }

        /// <summary>
        /// Get all incorrect formulas in this sheet.
        /// </summary>
        public static IEnumerable<IFormulaInfo> GetIncorrectFormulas(this ICellRenderer cellRenderer)
        {
            return cellRenderer.Sheet.GetIncorrectFormulas();
        }

        /// <summary>
        /// Get all formulas in this sheet.
        /// </summary>
        public static IEnumerable<IFormulaInfo> GetFormulas(this ICellRenderer cellRenderer)
        {
            return cellRenderer.Sheet.GetFormulas();
        }

        /// <summary>
        /// Get all formulas in the range specified in <paramref name="cellRange"/>.
        /// </summary>
        /// <param name="cellRange">Range containing formulas</param>
        public static IEnumerable<IFormulaInfo> GetFormulas(this ICellRenderer cellRenderer, CellRange cellRange)
        {
            return cellRenderer.Sheet.GetFormulas(cellRange);
        }

        /// <summary>
        /// Get all formulas in the range specified in <paramref name="cellRange"/>.
        /// </summary>
        /// <param name="sheet">Sheet containing formula</param>
        /// <param name="cellRange">Range containing formulas</param>
        /// <param name="onlyIncorrectFormulas">If set to true only incorrect formulas are returned. All formulas otherwise.</param>
        private static IEnumerable<IFormulaInfo> GetFormulas(this ISheet sheet, CellRange cellRange, bool onlyIncorrectFormulas)
        {
            List<IFormulaInfo> foundFormulas = new List<IFormulaInfo>();

            if (cellRange == null)
                return foundFormulas;

            // A range may be made of several blocks; each one is walked column by column, then row
            // by row.
            foreach (CellRange range in cellRange.ConvertToList())
            {
                for (int col = range.Left; col <= range.Right; col++)
                {
                    for (int row = range.Top; row <= range.Bottom; row++)
                    {
                        SpreadsheetFormulaInfo info = sheet.GetFormula(row, col);
                        if (info != null)
                        {
                            // A formula counts as incorrect only when its displayed cell text is
                            // one of the known spreadsheet error values.
                            if (info.Error != null || !onlyIncorrectFormulas)
                            {
                                foundFormulas.Add(info);
                            }
                        }
                    }
                }
            }

            return foundFormulas;
        }

        /// <summary>
        /// Returns the formula of the cell at row and col index, null if there is none.
        /// </summary>
        public static SpreadsheetFormulaInfo GetFormula(this ISheet sheet, int row, int col)
        {
            SpreadsheetFormulaInfo formula = null;
            // Cells without formula text yield null, so plain values are never reported.
            string formulaString = sheet.CellRenderer.GetFormulaLocalized(row, col);
            if (!string.IsNullOrEmpty(formulaString))
            {
                formula = new SpreadsheetFormulaInfo(formulaString, new FormulaLocationReportCell(sheet, 
                    (new CellRange(col, row))), sheet.ValidateFormula(row, col));
            }

            return formula;
        }

        /// <summary>
        /// Returns the formula of the cell at row and col index, null if there is none.
        /// </summary>
        public static SpreadsheetFormulaInfo GetFormulaInfo(this ICellRenderer cellRenderer, int row, int col)
        {
            return cellRenderer.Sheet.GetFormula(row, col);
        }

        /// <summary>
        /// Returns the formula location for the cell at row and col index in the current sheet.
        /// </summary>
        public static IFormulaLocation CreateFormulaLocation(this ISheet sheet, int row, int col)
        {
            return new FormulaLocationReportCell(sheet, new CellRange(col, row));
        }

        /// <summary>
        /// Returns the formula location for the cell at row and col index in the current sheet.
        /// </summary>
        public static IFormulaLocation CreateFormulaLocation(this ICellRenderer cellRenderer, int row, int col)
        {
            return new FormulaLocationReportCell(cellRenderer.Sheet, new CellRange(col, row));
        }

        /// <summary>
        /// Validates the given formula value.
        /// </summary>
        private static SpreadsheetFormulaError ValidateFormulaValue(this ISheet sheet, string formulaValue)
        {
            if (string.IsNullOrEmpty(formulaValue))
                return null;

            SpreadsheetFormulaError error = null;

            if (string.Equals(formulaValue, "#REF!"))
            {
                error = new SpreadsheetFormulaError(SpreadsheetFormulaError.ErrorType.FormulaReferenceError);
            }
            else if (string.Equals(formulaValue, "#VALUE!"))
            {
                error = new SpreadsheetFormulaError(SpreadsheetFormulaError.ErrorType.WrongFormulaParameter);
            }
            else if (string.Equals(formulaValue, "#DIV/0!"))
            {
                error = new SpreadsheetFormulaError(SpreadsheetFormulaError.ErrorType.DivideByZero);
            }
            else if (string.Equals(formulaValue, "#N/A"))
            {
                error = new SpreadsheetFormulaError(SpreadsheetFormulaError.ErrorType.NoValueAvailable);
            }
            else if (string.Equals(formulaValue, "#NUM!"))
            {
                error = new SpreadsheetFormulaError(SpreadsheetFormulaError.ErrorType.NumberProblem);
            }
            else if (string.Equals(formulaValue, "#NAME?"))
            {
                error = new SpreadsheetFormulaError(SpreadsheetFormulaError.ErrorType.UndefinedName);
            }

            return error;
        }

        /// <summary>
        /// Validates the cell at row and col index in the current sheet.
        /// </summary>
        public static SpreadsheetFormulaError ValidateFormula(this ISheet sheet, int row, int col)
        {
            string cellText = sheet.CellRenderer.GetText(row, col);
            return sheet.ValidateFormulaValue(cellText);
        }

        /// <summary>
        /// Returns a create formula info object. Null if formula could not be created.
        /// </summary>
        public static SpreadsheetFormulaInfo CreateFormulaInfo(this ISheet sheet, CellRange range, string entry)
        {
            SpreadsheetFormulaInfo formula = null;

            if (!string.IsNullOrEmpty(entry) && entry.StartsWith("=", StringComparison.Ordinal))
            {
                var cval = Convert.ToString(FormatUtilities.ComputeFormula(entry), System.Globalization.CultureInfo.CurrentCulture);
                formula = new SpreadsheetFormulaInfo(entry, new FormulaLocationReportCell(sheet, range), sheet.ValidateFormulaValue(cval));
            }

            return formula;
        }

        /// <summary>
        /// Returns a create formula info object. Null if formula could not be created.
        /// </summary>
        public static SpreadsheetFormulaInfo CreateFormulaInfo(this ICellRenderer cellRenderer, CellRange range, string entry)
        {
            return cellRenderer.Sheet.CreateFormulaInfo(range, entry);
        }

        /// <summary>
        /// Gets whether the given range of this sheet is protected.
        /// </summary>
        public static bool IsCellRangeProtected(this ISheet sheet, CellRange range)
        {
            // An unprotected sheet needs no check and leaves the workbook's current sheet and
            // selection untouched.
            if (!sheet.Protected)
                return false;

            // Protection can only be read for the active cell, so the sheet and selection are
            // switched to the range and then restored in reverse order, with change events
            // suppressed.
            ISheet beforeSheet = sheet.Workbook.CurrentSheet;
            CellRange beforeSelection = sheet.CellRenderer.Selection;
            bool isProtected = false;
            using (new SuppressCurrentSheetChange(sheet.Workbook))
            {
                sheet.Workbook.CurrentSheetIndex = sheet.SheetIndex;
                sheet.CellRenderer.Selection = range;
                isProtected = sheet.CellRenderer.IsActiveCellProtected;
                sheet.Workbook.CurrentSheetIndex = beforeSheet.SheetIndex;
                sheet.CellRenderer.Selection = beforeSelection;
            }

            return isProtected;
        }
    }
}
