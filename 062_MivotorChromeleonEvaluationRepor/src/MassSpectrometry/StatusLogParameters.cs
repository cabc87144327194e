/*
 * Holds and converts the three arguments of a status log variable call: the log field, how the
 * entry is chosen (by status log number, retention time or component) and the selection value.
 * Parse resets every property and then fills them from exactly three argument strings.
 * ToArgumentStrings writes the same state back in the same order, with numbers in the current
 * culture. GetHeaderFormula turns that state into a quoted column header. Header and argument
 * output read only the selection property that matches StatusLogSelectionType and ignore the other
 * two.
 */
using Mivotor.Common.ReportFormula;
using Mivotor.Common.ReportFormula.Categories;

namespace Mivotor.Chromeleon.Evaluation.ReportCategories.MassSpectrometry
{
    /// <summary>
    /// Parameters of Status Log variable
    /// </summary>
    internal class StatusLogParameters : IParameterContainer
    {
        /// <summary>
        /// Selection type identifiers, compared after unquoting the second argument. Parse accepts
        /// the two Cm6 ones as synonyms, but ToArgumentStrings never writes them.
        /// </summary>
        public const string StatusLogNumberId = "By StatusLogNo";
        public const string Cm6ScanNumberId = "By ScanNo";
        public const string RetentionTimeId = "By Ret.Time";
        public const string ComponentId = "By Component";
        public const string Cm6PeakNameId = "By Peak";
        public const string SelectedComponentId = "Selected";

        #region Enum Settings

        public enum SelectionType
        {
            StatusLogNumber,
            RetentionTime,
            Component
        }

        #endregion

        /// <summary>
        /// Kept without quotes: Parse unquotes it, and ToArgumentStrings quotes it again.
        /// </summary>
        public string StatusLogField { get; set; }
        /// <summary>
        /// Decides which one of the three selection properties below is used.
        /// </summary>
        public SelectionType StatusLogSelectionType { get; set; }
        public string StatusLogSelectionPeak { get; set; }
        public int StatusLogSelectionScanNo { get; set; }
        public double StatusLogSelectionRetentionTime { get; set; }

        #region Construction

        public StatusLogParameters()
        {
            Reset();
        }

        /// <summary>
        /// Parse calls this first, so nothing from an earlier parse survives. The default selects
        /// status log number 1 with an empty field.
        /// </summary>
        private void Reset()
        {
            StatusLogField = string.Empty;
            StatusLogSelectionType = SelectionType.StatusLogNumber;
            StatusLogSelectionPeak = string.Empty;
            StatusLogSelectionScanNo = 1;
            StatusLogSelectionRetentionTime = 0.0;
        }

        #endregion

        #region IParameterContainer Implementation

        public string GetHeaderFormula(VariableCall call)
        {
            string selectionHeaderFormula;

            // Builds the part of the header that names the chosen entry. A retention time is
            // formatted by ReportUtilities and a number in the current culture.
            switch (StatusLogSelectionType)
            {
                case SelectionType.Component:
                    selectionHeaderFormula = MassSpectrometryVariableResources.FormulaHeaderComponentSubstring + " " +
                                         StatusLogSelectionPeak;
                    break;

                case SelectionType.RetentionTime:
                    selectionHeaderFormula = MassSpectrometryVariableResources.FormulaHeaderRetentionTimeSubstring + " " +
                                         Utilities.ReportUtilities.ToRetentionTimeString(StatusLogSelectionRetentionTime);
                    break;

                case SelectionType.StatusLogNumber:
                    selectionHeaderFormula = MassSpectrometryVariableResources.FormulaHeaderScanNoSubstring + " " +
                                         StatusLogSelectionScanNo.ToString(System.Globalization.CultureInfo.CurrentCulture);
                    break;

                default:
                    selectionHeaderFormula = string.Empty;
                    break;
            }

            // An empty field, or a selection type outside the enum, gives the default header
            // instead of a partly built one.
            if (string.IsNullOrEmpty(selectionHeaderFormula) || string.IsNullOrEmpty(StatusLogField))
            {
                return call.DefaultHeader;
            }

            // For field Pressure and component Caffeine, the suffix format is filled with the
            // component substring, a space and Caffeine. Pressure is prefixed and the whole header
            // is quoted once.
            selectionHeaderFormula = string.Format(MassSpectrometryVariableResources.StatusLog_HeaderSuffix, selectionHeaderFormula);

            string header = StatusLogField + selectionHeaderFormula;
            return StringHelper.Quote(header);
        }

        public string GetUnitFormula(VariableCall call)
        {
            return call.DefaultUnit;
        }

        public ParameterParseResult Parse(string[] arguments, IParserLocalization localization)
        {
            var result = new ParameterParseResult(this, arguments);
            Reset();

            // Any other argument count leaves the reset defaults and sets ERR_PARAMETER_COUNT. An
            // unrecognised selection type is not an error: the type stays StatusLogNumber with
            // scan number 1.
            if (arguments.Length == 3)
            {
                // 1: StatusLogField
                StatusLogField = StringHelper.Unquote(arguments[0]);

                // 2: Selection Type
                switch (StringHelper.Unquote(arguments[1]))
                {
                    //NOTE: legacy Chromeleon 6 format
                    case Cm6ScanNumberId:
                    case StatusLogNumberId:
                        StatusLogSelectionType = SelectionType.StatusLogNumber;
                        int number;
                        // A number that does not parse leaves the default 1 without an error, and
                        // a retention time likewise keeps 0.0. Both use the current culture, as
                        // ToArgumentStrings does.
                        if (int.TryParse(arguments[2], out number)) StatusLogSelectionScanNo = number;
                        break;

                    case RetentionTimeId:
                        StatusLogSelectionType = SelectionType.RetentionTime;
                        double rtNumber;
                        if (double.TryParse(arguments[2], out rtNumber)) StatusLogSelectionRetentionTime = rtNumber;
                        break;

                    case Cm6PeakNameId:
                    case ComponentId:
                        StatusLogSelectionType = SelectionType.Component;
                        // The peak name is stored unquoted, like the field.
                        StatusLogSelectionPeak = StringHelper.Unquote(arguments[2]);
                        break;
                }
            }
            else
            {
                result.Error = MassSpectrometryVariableResources.ERR_PARAMETER_COUNT;
            }

            return result;
        }

        public string[] ToArgumentStrings(IParserLocalization localization)
        {
            // 1: quoted status log field
            // 2: selection type
            // 3: selection
            string[] ret = new string[3];

            ret[0] = StringHelper.Quote(StatusLogField);

            // Always writes the current ids, so a legacy By ScanNo or By Peak call comes back as
            // By StatusLogNo or By Component. Only the peak name is quoted, not the numbers.
            switch (StatusLogSelectionType)
            {
                case SelectionType.StatusLogNumber:
                    ret[1] = StringHelper.Quote(StatusLogNumberId);
                    ret[2] = StatusLogSelectionScanNo.ToString(System.Globalization.CultureInfo.CurrentCulture);
                    break;

                case SelectionType.RetentionTime:
                    ret[1] = StringHelper.Quote(RetentionTimeId);
                    ret[2] = StatusLogSelectionRetentionTime.ToString(System.Globalization.CultureInfo.CurrentCulture);
                    break;

                case SelectionType.Component:
                    ret[1] = StringHelper.Quote(ComponentId);
                    ret[2] = StringHelper.Quote(StatusLogSelectionPeak);
                    break;
            }

            return ret;
        }

        #endregion
    }
}
