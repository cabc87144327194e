/*
 * Describes how a formula picks one peak of a chromatogram, and converts that choice to and from
 * the argument list of a formula call. Parse reads the first argument as a mode, then reads a
 * name, number, condition or retention-time triple from the following arguments depending on that
 * mode. ToArgumentStrings writes the same values back in the same positions. The CmDataMember
 * attributes persist every setting, with enum values wrapped in serialization adapters. Window
 * interpretation and component match can also travel as a short letter code through
 * ParameterString.
 */
namespace Mivotor.Chromeleon.Evaluation.ReportCategories.Chromatogram
{
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Linq;
    using Mivotor.Chromeleon.Data;
    using Mivotor.Common.Globalization;
    using Mivotor.Common.ReportFormula.Categories;
    using Mivotor.Common.ReportFormula;
    using Mivotor.Common.Serialization;

    [CmDataContract]
    public class SelectPeakParameters : IParameterContainer
    {
        /// <summary>
        /// Each member's Choice attribute ties it to a resource key; Parse and ToArgumentStrings
        /// convert between these members and formula text through ChoiceHelper.
        /// </summary>
        [TypeConverter(typeof(ChoiceConverter))]
        public enum SelectPeakMode
        {
            [Choice("by name", "CHOICE_SELECT_PEAK_MODE_BY_NAME", typeof(ChromatogramVariableResources))]
            ByName = 0,

            [Choice("by number", "CHOICE_SELECT_PEAK_MODE_BY_NUMBER", typeof(ChromatogramVariableResources))]
            ByNumber = 1,

            [Choice("by tab.number", "CHOICE_SELECT_PEAK_MODE_BY_COMPONENT_NUMBER", typeof(ChromatogramVariableResources))]
            ByPeakTableNumber = 2,

            [Choice("by group", "CHOICE_SELECT_PEAK_MODE_BY_GROUP", typeof(ChromatogramVariableResources))]
            ByGroup = 3,

            [Choice("istd", "CHOICE_SELECT_PEAK_MODE_BY_ISTD", typeof(ChromatogramVariableResources))]
            ISTD = 4,

            [Choice("ref", "CHOICE_SELECT_PEAK_MODE_REFERENCE", typeof(ChromatogramVariableResources))]
            ReferencePeak = 5,

            [Choice("by sls hit", "CHOICE_SELECT_PEAK_MODE_SLSHIT", typeof(ChromatogramVariableResources))]
            BySLSHit = 6,

            [Choice("by condition", "CHOICE_SELECT_PEAK_MODE_CONDITION", typeof(ChromatogramVariableResources))]
            ByCondition = 7,

            [Choice("by retention time", "CHOICE_SELECT_PEAK_MODE_RETENTION_TIME", typeof(ChromatogramVariableResources))]
            ByRetentionTime = 8,

            [Choice("by greatest area", "CHOICE_SELECT_PEAK_MODE_GREATEST_AREA", typeof(ChromatogramVariableResources))]
            ByGreatestArea = 9,

            [Choice("by greatest height", "CHOICE_SELECT_PEAK_MODE_GREATEST_HEIGHT", typeof(ChromatogramVariableResources))]
            ByGreatestHeight = 10,

            /// <summary>
            /// Handled by neither switch. If parsed, only Mode changes and no further argument is
            /// read; when written, only the mode argument is emitted.
            /// </summary>
            [Choice("UnknownEnumValue", "CHOISE_SELECT_UNKNOWN_ENUM_VALUE", typeof(ChromatogramVariableResources))]
            UnknownEnumValue = 11
        }

        /// <summary>
        /// Serialized under the name Mode through an adapter rather than as the bare enum; the Mode
        /// property reads and writes the adapter's Value.
        /// </summary>
        [CmDataMember(MemberName = "Mode")]
        private EnumSerializationAdapter<SelectPeakMode> m_Mode = new EnumSerializationAdapter<SelectPeakMode>(SelectPeakMode.ByNumber);
        public SelectPeakMode Mode 
        { 
            get { return m_Mode.Value; } 
            set { m_Mode.Value = value; } 
        }

        [CmDataMember(MemberName = "Number")]
        public int Number { get; set; }

        [CmDataMember(MemberName = "Name")]
        public string Name { get; set; }

        [CmDataMember(MemberName = "Condition")]
        public string Condition { get; set; }

        [CmDataMember(MemberName = "RetentionTime")]
        public double RetentionTime { get; set; }

        [CmDataMember(MemberName = "Window")]
        public double Window { get; set; }

        /// <summary>
        /// Not stored on its own: the getter builds a letter code from WindowInterpretation and
        /// ComponentMatch, and the setter parses a code back into both. For example, setting "an"
        /// gives Absolute and Nearest, and the getter then returns "AN".
        /// </summary>
        [CmDataMember(MemberName = "ParameterString")]
        public string ParameterString
        {
            get { return GetParameterString(WindowInterpretation, ComponentMatch); }
            set
            {
                WindowInterpretation = GetWindowInterpretation(value);
                ComponentMatch = GetComponentMatch(value);
            }
        }

        /// <summary>
        /// Its initial First is overwritten by the constructor's ParameterString assignment.
        /// </summary>
        [CmDataMember(MemberName = "ComponentMatch")]
        private EnumSerializationAdapter<ComponentMatch> m_ComponentMatch = new EnumSerializationAdapter<ComponentMatch>(ComponentMatch.First);
        public ComponentMatch ComponentMatch 
        { 
            get { return m_ComponentMatch.Value; } 
            set { m_ComponentMatch.Value = value; } 
        }

        [CmDataMember(MemberName = "WindowInterpretation")]
        private EnumSerializationAdapter<WindowInterpretation> m_WindowInterpretation = new EnumSerializationAdapter<WindowInterpretation>(WindowInterpretation.Absolute);
        public WindowInterpretation WindowInterpretation 
        {
            get { return m_WindowInterpretation.Value; } 
            set { m_WindowInterpretation.Value = value; } 
        }

        /// <summary>
        /// The ParameterString "an" leaves WindowInterpretation at Absolute and switches
        /// ComponentMatch from its field initializer First to Nearest.
        /// </summary>
        public SelectPeakParameters()
        {
            // set fallback defaults
            Mode = SelectPeakMode.ByNumber;
            Number = 1;
            Name = "";
            Condition = "";
            RetentionTime = 0;
            Window = 0;
            ParameterString = "an";
        }

        /// <summary>
        /// Reads a number at the given argument index. Once an earlier step has failed it returns 0
        /// and leaves result untouched, so only the first error is recorded. A missing index sets
        /// "missing value" and an unparseable one sets "unexpected value"; both also list the given
        /// name as the next expected parameter. Callers that cast to int truncate the result, so
        /// 2.7 becomes 2.
        /// </summary>
        private double GetNumber(ParameterParseResult result, string mode, string[] argument, int index, IParserLocalization localization)
        {
            if (result.IsSuccess)
            {
                if (index >= argument.Length)
                {
                    result.Error = "missing value";
                    result.NextExpectedParameters.Add(mode);
                }
                else
                {
                    double val = 0;
                    // Uses localization.NumberFormat, matching ToArgumentStrings.
                    if (double.TryParse(argument[index], System.Globalization.NumberStyles.Float | System.Globalization.NumberStyles.AllowThousands,
                                        localization.NumberFormat, out val))
                    {
                        return val;
                    }
                    else
                    {
                        result.Error = "unexpected value";
                        result.NextExpectedParameters.Add(mode);
                    }
                }
            }
            return 0;
        }

        /// <summary>
        /// Reads and unquotes a string at the given index, with the same first-error-only rule as
        /// GetNumber. It returns string.Empty when the index is missing or a previous step has
        /// already failed.
        /// </summary>
        private string GetString(ParameterParseResult result, string mode, string[] argument, int index)
        {
            if (result.IsSuccess)
            {
                if (index >= argument.Length)
                {
                    result.Error = "missing value";
                    result.NextExpectedParameters.Add(mode);
                }
                else
                {
                    return StringHelper.Unquote(argument[index]);
                }
            }
            return string.Empty;
        }

        /// <summary>
        /// With no arguments, every property keeps its value and the result carries no error.
        /// Otherwise the first argument is unquoted and matched as a mode, and unknown text is
        /// reported as an invalid value.
        /// </summary>
        public ParameterParseResult Parse(string[] arguments, IParserLocalization localization)
        {
            ParameterParseResult result = new ParameterParseResult(this, arguments);
            if (arguments.Length > 0)
            {
                SelectPeakMode mode;
                if (ChoiceHelper.TryParse(StringHelper.Unquote(arguments[0]), out mode))
                {
                    // Only ISTD and ReferencePeak may stand alone. Any other mode given without a
                    // second argument is ignored: Mode keeps its old value and no error is set.
                    if (mode == SelectPeakMode.ISTD || mode == SelectPeakMode.ReferencePeak || arguments.Length >= 2)
                    {
                        Mode = mode;
                        switch (Mode)
                        {
                            case SelectPeakMode.ByName:
                            case SelectPeakMode.ByGroup:
                            {
                                Name = GetString(result, "Name", arguments, 1);
                            }
                            break;

                            case SelectPeakMode.ISTD:
                            case SelectPeakMode.ReferencePeak:
                            {
                                // A missing number means 1, which matches ToArgumentStrings
                                // omitting a Number of 1. So "istd" alone yields 1, while "istd"
                                // with "2" yields 2.
                                Number = arguments.Length > 1 ? (int)GetNumber(result, "Number", arguments, 1, localization) : 1;
                            }
                            break;

                            case SelectPeakMode.ByCondition:
                            {
                                Condition = GetString(result, "Condition", arguments, 1);
                            }
                            break;

                            case SelectPeakMode.ByRetentionTime:
                            {
                                // Reads retention time, window and letter code from indexes 1 to
                                // 3. After the first failure the later reads return defaults that
                                // are still assigned. For example, with only the time given,
                                // Window becomes 0 and ParameterString becomes "", which resolves
                                // to Absolute and Nearest.
                                RetentionTime = GetNumber(result, "RetentionTime", arguments, 1, localization);
                                Window = GetNumber(result, "RetentionTime", arguments, 2, localization);
                                ParameterString = GetString(result, "ParameterString", arguments, 3);
                            }
                            break;

                            case SelectPeakMode.ByNumber:
                            case SelectPeakMode.ByPeakTableNumber:
                            case SelectPeakMode.BySLSHit:
                            case SelectPeakMode.ByGreatestArea:
                            case SelectPeakMode.ByGreatestHeight:
                            {
                                // The int cast drops any fractional part of the parsed number.
                                Number = (int)GetNumber(result, "Number", arguments, 1, localization);
                            }
                            break;
                        }
                    }
                }
                else
                {
                    result.Error = "invalid value " + arguments[0];
                }
            }
            return result;
        }

        /// <summary>
        /// Writes the quoted mode first, followed by the mode's values at the same positions Parse
        /// reads them. Numbers use the same localization.NumberFormat that Parse uses.
        /// </summary>
        public string[] ToArgumentStrings(IParserLocalization localization)
        {
            IList<string> arguments = new List<string>();
            arguments.Add(StringHelper.Quote(ChoiceHelper.ToFormulaString(Mode)));
            switch (Mode)
            {
                case SelectPeakMode.ByName:
                case SelectPeakMode.ByGroup:
                {
                    arguments.Add(StringHelper.Quote(Name));
                }
                break;

                case SelectPeakMode.ISTD:
                case SelectPeakMode.ReferencePeak:
                {
                    // Leaving out the default 1 keeps the call short; Parse restores 1 when the
                    // number is absent.
                    if (Number != 1)
                    {
                        arguments.Add(Number.ToString(localization.NumberFormat));
                    }
                }
                break;

                case SelectPeakMode.ByCondition:
                {
                    arguments.Add(StringHelper.Quote(Condition));
                }
                break;

                case SelectPeakMode.ByRetentionTime:
                {
                    arguments.Add(RetentionTime.ToString(localization.NumberFormat));
                    arguments.Add(Window.ToString(localization.NumberFormat));
                    // Written as the letter code, for example "RG" for Relative with Greatest.
                    arguments.Add(StringHelper.Quote(ParameterString));
                }
                break;

                case SelectPeakMode.ByNumber:
                case SelectPeakMode.ByPeakTableNumber:
                case SelectPeakMode.BySLSHit:
                case SelectPeakMode.ByGreatestArea:
                case SelectPeakMode.ByGreatestHeight:
                {
                    arguments.Add(Number.ToString(localization.NumberFormat));
                }
                break;
            }

            return arguments.ToArray();
        }

        /// <summary>
        /// The selected peak does not change the column title; the call's default header is
        /// returned as is.
        /// </summary>
        public string GetHeaderFormula(VariableCall call)
        {
            return call.DefaultHeader;
        }

        public string GetUnitFormula(VariableCall call)
        {
            return call.DefaultUnit;

        }

        /// <summary>
        /// Builds one letter for the window setting followed by one for the match, so Relative and
        /// Nearest give "RN". A value outside the listed members adds no letter.
        /// </summary>
        public static string GetParameterString(WindowInterpretation interpretation, ComponentMatch match)
        {
            string parameters = "";
            switch (interpretation)
            {
                case WindowInterpretation.Absolute:
                    parameters += "A";
                    break;
                case WindowInterpretation.Relative:
                    parameters += "R";
                    break;
            }
            switch (match)
            {
                case ComponentMatch.First:
                    parameters += "F";
                    break;
                case ComponentMatch.Greatest:
                    parameters += "G";
                    break;
                case ComponentMatch.Nearest:
                    parameters += "N";
                    break;
            }
            return parameters;
        }

        /// <summary>
        /// Matches case-insensitively and scans every character; the last 'a' or 'r' wins, and any
        /// other character is ignored. "rga" gives Absolute, and a string with neither letter gives
        /// Absolute. value must not be null, because ToLower is called on it.
        /// </summary>
        public static WindowInterpretation GetWindowInterpretation(string value)
        {
            WindowInterpretation interpretation = WindowInterpretation.Absolute;
            string str = value.ToLower();
            foreach (char c in str)
            {
                switch (c)
                {
                    case 'a':
                        interpretation = WindowInterpretation.Absolute;
                        break;
                    case 'r':
                        interpretation = WindowInterpretation.Relative;
                        break;
                }
            }
            return interpretation;
        }

        /// <summary>
        /// Uses the same scan as GetWindowInterpretation: the last 'f', 'g' or 'n' wins and other
        /// letters are skipped. "AF" gives First, while "" or "A" falls back to Nearest.
        /// </summary>
        public static ComponentMatch GetComponentMatch(string value)
        {
            ComponentMatch match = ComponentMatch.Nearest;
            string str = value.ToLower();
            foreach (char c in str)
            {
                switch (c)
                {
                    case 'f':
                        match = ComponentMatch.First;
                        break;
                    case 'g':
                        match = ComponentMatch.Greatest;
                        break;
                    case 'n':
                        match = ComponentMatch.Nearest;
                        break;
                }
            }
            return match;
        }
    }
}
