/*
 * Holds and converts the arguments of a tune data variable call: the field, an optional ionization
 * mode, a value number and a data set number, with both numbers defaulting to 1. Parse resets the
 * state, then tells the arguments apart by their count and by whether they read as integers.
 * ToArgumentStrings writes the shortest list that Parse reads back the same way. GetHeaderFormula
 * builds a quoted header from the field, the value number and the data set number. The field is
 * kept exactly as given, quotes included, so its default is a quoted empty string.
 */
using Mivotor.Chromeleon.Evaluation.ReportCategories.MassSpectrometry;

namespace Mivotor.Chromeleon.Evaluation.ReportCategories.MassSpectrometry
{
    /// <summary>
    /// Parameters of Tune Data variable
    /// </summary>
    internal class TuneDataParameters : Mivotor.Common.ReportFormula.Categories.IParameterContainer
    {
        private const int DefaultSetNumber = 1;
        private const int DefaultValueNumber = 1;
        /// <summary>
        /// Two quote characters, meaning a quoted empty field. GetHeaderFormula treats it like an
        /// empty field.
        /// </summary>
        private const string DefaultField = "\"\"";

        public string TuneDataField { get; set; }
        public string IonizationMode { get; set; }        
        public int DataSetNumber { get; set; }
        public int ValueNumber { get; set; }

        #region Construction
        public TuneDataParameters()
        {
            Reset();
        }

        private void Reset()
        {
            TuneDataField = DefaultField;
            IonizationMode = string.Empty;
            DataSetNumber = DefaultSetNumber;
            ValueNumber = DefaultValueNumber;
        }
        #endregion

        #region IParameterContainer Implementation
        public string GetHeaderFormula(Mivotor.Common.ReportFormula.Categories.VariableCall call)
        {
            // A missing or default field gives the default header. The comparison ignores case.
            if (string.IsNullOrEmpty(TuneDataField) || string.Equals(TuneDataField, DefaultField, System.StringComparison.InvariantCultureIgnoreCase))
            {
                return call.DefaultHeader;
            }

            // The ionization mode is not part of the header. With value number 2 and data set 3,
            // the format is filled with 2 and with the data set substring, a space and 3.
            var suffix = string.Format(MassSpectrometryVariableResources.TuneData_HeaderSuffix,
                ValueNumber.ToString(System.Globalization.CultureInfo.CurrentCulture),
                MassSpectrometryVariableResources.FormulaHeaderDataSetSubstring + " " + DataSetNumber);

            // The stored field may carry quotes, so it is unquoted here to keep the result quoted
            // only once.
            string header = Mivotor.Common.ReportFormula.StringHelper.Unquote(TuneDataField) + suffix;
            return Mivotor.Common.ReportFormula.StringHelper.Quote(header);
        }

        public string GetUnitFormula(Mivotor.Common.ReportFormula.Categories.VariableCall call)
        {
            return call.DefaultUnit;
        }

        public Mivotor.Common.ReportFormula.Categories.ParameterParseResult Parse(string[] arguments, Mivotor.Common.ReportFormula.IParserLocalization localization)
        {
            var result = new Mivotor.Common.ReportFormula.Categories.ParameterParseResult(this, arguments);
            Reset();

            // Zero or more than three arguments keep the reset defaults and set
            // ERR_PARAMETER_COUNT.
            if (arguments.Length == 1)
            {
                //this must be the Field parameter
                TuneDataField = arguments[0];
            }
            else if (arguments.Length == 2)
            {
                //this must be the Field and either the Data Set Number or the Ionization Mode parameter
                TuneDataField = arguments[0];               
                int number;
                // An integer is read as the data set number and anything else as the ionization
                // mode. A mode plus a data set number therefore needs the three-argument form.
                if (int.TryParse(arguments[1], out number))
                {
                    DataSetNumber = number;
                }
                else
                {
                    IonizationMode = arguments[1];
                }
            }
            else if (arguments.Length == 3)
            {
                // this must be the Field, Value Number or Ionization Mode, Data Set Number parameter
                TuneDataField = arguments[0];               
                int number;

                // Here an integer is the value number and anything else the ionization mode, so
                // one call never carries both.
                if (int.TryParse(arguments[1], out number))
                {
                    ValueNumber = number;
                }
                else
                {
                    IonizationMode = arguments[1];
                }
                
                if (int.TryParse(arguments[2], out number))
                {
                    DataSetNumber = number;
                }
                else
                {
                    // The field and the second argument are already stored when this error is set.
                    result.Error = MassSpectrometryVariableResources.ERR_PARAMETER_TYPE;
                }
            }
            else
            {
                //unexpected parameter count
                result.Error = MassSpectrometryVariableResources.ERR_PARAMETER_COUNT;
            }

            return result;
        }

        public string[] ToArgumentStrings(Mivotor.Common.ReportFormula.IParserLocalization localization)
        {
            string[] ret;
            // Writes the shortest form that Parse reads back to the same numbers. With both
            // numbers at their defaults and no ionization mode, only the field is written.
            if (!string.IsNullOrEmpty(IonizationMode))
            {
                // The value number is dropped, since Parse cannot read it alongside a mode. The
                // data set number is added only when it differs from 1.
                ret = DataSetNumber == DefaultSetNumber
                    ? new string[] { TuneDataField, IonizationMode }
                    : new string[] { TuneDataField, IonizationMode, DataSetNumber.ToString(System.Globalization.CultureInfo.CurrentCulture) };
                return ret;
            }

            if (DataSetNumber == DefaultSetNumber && ValueNumber == DefaultValueNumber)
            {
                ret = new string[] { TuneDataField };
                return ret;
            }

            // Only the data set number differs here. Two arguments suffice, because Parse reads an
            // integer second argument as the data set number.
            if (DataSetNumber != 1 && ValueNumber == DefaultValueNumber)
            {
                ret = new string[] { TuneDataField, DataSetNumber.ToString(System.Globalization.CultureInfo.CurrentCulture) };
                return ret;
            }

            // Here the value number differs, so both numbers are written. For example, value 2 and
            // data set 1 gives field, 2, 1, because a lone 2 would be read back as a data set
            // number.
            ret = new string[] { TuneDataField, ValueNumber.ToString(System.Globalization.CultureInfo.CurrentCulture), DataSetNumber.ToString(System.Globalization.CultureInfo.CurrentCulture) };

            return ret;
        }
        #endregion
    }
}
