/*
 * Shifts the relative cell references in a spreadsheet formula by a column and a row offset.
 * Relocate scans the text one character at a time. Outside quoted strings, and where no letter or
 * digit comes just before, it asks CellReference.TryParse for an A1-style reference. Each match is
 * shifted and written back in the same notation, and all other characters are copied unchanged.
 */
using System;
using System.Text;

namespace Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.ReportView.Tables.SharedClasses
{
    /// <summary />
    public static class FormulaRelocator
    {
        /// <summary />
        public class CellReference
        {
            /// <summary />
            public const int MaxRowNumber = 16383;
            /// <summary />
            public const int MaxColumnNumber = 255;

            /// <summary />
            public CellReference(bool colAbsolute, int column, bool rowAbsolute, int row)
            {
                // Out-of-range coordinates produce an invalid reference with the other properties
                // left at their defaults, and it renders as the error text; valid columns 0 to 255
                // read as A through IV and rows 0 to 16383 as 1 through 16384.
                if (IsValidColumnNumber(column) && IsValidRowNumber(row))
                {
                    IsColumnAbsolute = colAbsolute;
                    IsRowAbsolute = rowAbsolute;
                    Row = row;
                    Column = column;
                }
                else
                {
                    IsInvalid = true;
                }
            }

            private static bool IsValidColumnNumber(int number)
            {
                return number >= 0 && number <= MaxColumnNumber;
            }

            private static bool IsValidRowNumber(int number)
            {
                return number >= 0 && number <= MaxRowNumber;
            }

            /// <summary />
            public static readonly string InvalidReference = "#REF!";

            /// <summary />
            public bool IsInvalid { get; private set; }

            /// <summary />
            public bool IsColumnAbsolute { get; private set; }

            /// <summary />
            public bool IsRowAbsolute { get; private set; }

            /// <summary />
            public int Column { get; private set; }

            /// <summary />
            public int Row { get; private set; }

            /// <summary />
            public void AppendToStringBuilder(StringBuilder sb)
            {
                if (IsInvalid)
                {
                    sb.Append(InvalidReference);
                    return;
                }

                if (IsColumnAbsolute)
                    sb.Append("$");
                // Two letters encode Column / 26 - 1 and Column % 26; e.g. 26 gives AA and 255
                // gives IV, matching TryParse.
                if (Column >= 26)
                {
                    sb.Append(ToAlphabetLetter(Column / 26 - 1));
                    sb.Append(ToAlphabetLetter(Column % 26));
                }
                else
                {
                    sb.Append(ToAlphabetLetter(Column));
                }
                if (IsRowAbsolute)
                    sb.Append("$");
                // Rows are stored zero-based and written one-based.
                sb.Append(Row + 1);
            }

            private static string ToAlphabetLetter(int index)
            {
                return char.ConvertFromUtf32((int)'A' + (ushort)index);
            }

            /// <summary />
            public override string ToString()
            {
                StringBuilder sb = new StringBuilder();
                AppendToStringBuilder(sb);
                return sb.ToString();
            }

            /// <summary />
            public static CellReference TryParse(string text, int startPos, out int parsedChars)
            {
                int pos = startPos;
                parsedChars = 0;
                // A leading '$' marks an absolute column.
                var colAbsolute = SafeGetChar(text, pos) == '$';
                if (colAbsolute)
                    ++pos;
                var firstColumnChar = SafeGetChar(text, pos);
                if (!IsColumnLetter(firstColumnChar))
                    return null;

                pos++;
                var secondColumnChar = SafeGetChar(text, pos);

                int column;
                if (IsColumnLetter(secondColumnChar))
                {
                    // Two letters decode as (first + 1) * 26 + second; e.g. AB gives 27, and
                    // anything past IV, such as the SU of SUM at 514, is rejected below.
                    column = (1 + IndexInAlphabet(firstColumnChar)) * 26 + IndexInAlphabet(secondColumnChar);
                    pos++;
                }
                else
                {
                    column = IndexInAlphabet(firstColumnChar);
                }
                if (!IsValidColumnNumber(column))
                    return null;

                var rowAbsolute = SafeGetChar(text, pos) == '$';
                if (rowAbsolute)
                    ++pos;

                int numDigits = 0;

                int row =0;
                
                // At most six digits are read; with no digits the row becomes -1 and the text is
                // not a reference, which rejects names such as IF.
                while (Char.IsDigit(SafeGetChar(text, pos)) && numDigits <= 5)
                {
                    ++numDigits;
                    row = SafeGetChar(text, pos) - '0' + row * 10;
                    pos++;
                }
                row--;
                if (!IsValidRowNumber(row))
                    return null;

                // parsedChars is set only on success, so callers can skip exactly the consumed
                // text.
                parsedChars = pos - startPos;
                return new CellReference(colAbsolute, column, rowAbsolute, row);
            }

            private static bool IsColumnLetter(char c)
            {
                var uc = Char.ToUpperInvariant(c);
                return 'A' <= uc && uc <= 'Z';
            }

            private static int IndexInAlphabet(char letter)
            {
                var ui = (Char.ToUpperInvariant(letter) - 'A');
                return ui;
            }

            private static char SafeGetChar(string text, int pos)
            {
                // Returns '\0' past the end, which fails every letter, digit and '$' test and so
                // ends parsing.
                if (pos >= text.Length)
                    return '\0';
                return text[pos];
            }

            /// <summary />
            public CellReference Shift(int columnOffset, int rowOffset)
            {
                if (!IsInvalid)
                {
                    // Absolute parts stay fixed; a shift off the grid, e.g. A1 moved by -1
                    // columns, yields an invalid reference that is written as the error text.
                    var newRow = IsRowAbsolute ? Row : Row + rowOffset;
                    var newColumn = IsColumnAbsolute ? Column : Column + columnOffset;

                    return new CellReference(IsColumnAbsolute, newColumn, IsRowAbsolute, newRow);
                }
                // Invalid references come back unchanged.
                return this;
            }
        }

        /// <summary />
        public static string Relocate(string formula, int columnOffset, int rowOffset)
        {
            if (formula == null)
                throw new ArgumentNullException("formula");

            // checking for formulae that do not need relocation.
            if ((rowOffset == 0 && columnOffset == 0) || !formula.StartsWith("="))
                return formula;

            System.Text.StringBuilder sb = new System.Text.StringBuilder();
            int pos = 0;
            bool isInString = false;
            bool allowTokenStart = true;
            while (pos < formula.Length)
            {
                // A reference is looked for only outside quoted text and where the previously
                // copied character is not a letter or digit, so an identifier like ABC1 is copied
                // as it is.
                if (!isInString && allowTokenStart)
                {
                    int parsedChars;
                    var cellRef = CellReference.TryParse(formula, pos, out parsedChars);
                    if (cellRef != null)
                    {
                        var shifted = cellRef.Shift(columnOffset, rowOffset);
                        pos += parsedChars;
                        shifted.AppendToStringBuilder(sb);
                        continue;
                    }
                }
                
                // Each double quote toggles string mode, so text inside quotes is never relocated;
                // a doubled quote toggles twice and leaves the mode unchanged.
                if (formula[pos] == '"')
                    isInString = !isInString;
                allowTokenStart = !char.IsLetterOrDigit(formula[pos]);
                sb.Append(formula[pos]);
                ++pos;
            }

            return sb.ToString();
        }

    }
}
