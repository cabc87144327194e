using Mivotor.Chromeleon.Data;
using Mivotor.Chromeleon.Evaluation.ReportCategories.Chromatogram;
using Mivotor.Common.ReportFormula;
using Mivotor.Common.ReportFormula.Categories;
using System;
using System.Collections.Generic;
using System.Globalization;
using Mivotor.Common.Plotting;
using Mivotor.Common.Serialization;

namespace Mivotor.Chromeleon.Evaluation.ReportCategories.MassSpectrometry
{
    /// <summary>
    /// Defines the options for finding the mass spectra that may look at the chromatogram peak or from peak parameters.
    /// </summary>
    [CmDataContract]
    public class MassSpectrumSelectionSettings
    {
        /// <summary>
        /// The selection type defaults to a retention time range, so a new instance without further
        /// setup selects by retention time from zero to zero.
        /// </summary>
        [CmDataMember(MemberName = "SelectionType")]
        private EnumSerializationAdapter<MassSpectrumSelectionType> m_SelectionType = new EnumSerializationAdapter<MassSpectrumSelectionType>(MassSpectrumSelectionType.RetentionTime);

        [CmDataMember(MemberName = "PeakParameters")]
        private SelectPeakParameters m_PeakParameters;

        [CmDataMember(MemberName = "RetentionTimeStart")]
        private double m_RetentionTimeStart;
        [CmDataMember(MemberName = "RetentionTimeEnd")]
        private double m_RetentionTimeEnd;

        [CmDataMember(MemberName = "ScanNumberStart")]
        private int m_ScanNumberStart;
        [CmDataMember(MemberName = "ScanNumberEnd")]
        private int m_ScanNumberEnd;

        /// <summary>
        /// Gets or sets the method of finding the mass spectrum.
        /// </summary>
        public MassSpectrumSelectionType SelectionType
        {
            get { return m_SelectionType.Value; }
            set
            {
                if (value != m_SelectionType.Value)
                {
                    m_SelectionType.Value = value;
                }
            }
        }

        /// <summary>
        /// Gets or sets the parameters used to find the peak that belongs to the mass spectra.
        /// </summary>
        public SelectPeakParameters PeakParameters
        {
            get { return m_PeakParameters; }
            set
            {
                if (value != m_PeakParameters)
                {
                    m_PeakParameters = value;
                }
            }
        }

        /// <summary>
        /// Gets or sets the start retention time that is used to find the mass spectrum.
        /// </summary>
        public double RetentionTimeStart
        {
            get { return m_RetentionTimeStart; }
            set
            {
                if (!Accuracy.EpsilonEquals(value, m_RetentionTimeStart))
                {
                    m_RetentionTimeStart = value;
                }
            }
        }

        /// <summary>
        /// Gets or sets the end retention time that is used to find the mass spectrum.
        /// </summary>
        public double RetentionTimeEnd
        {
            get { return m_RetentionTimeEnd; }
            set
            {
                if (!Accuracy.EpsilonEquals(value, m_RetentionTimeEnd))
                {
                    m_RetentionTimeEnd = value;
                }
            }
        }

        /// <summary>
        /// Gets or sets the start scan number that is used to find the mass spectrum.
        /// </summary>
        public int ScanNumberStart
        {
            get { return m_ScanNumberStart; }
            set
            {
                if (value != m_ScanNumberStart)
                {
                    m_ScanNumberStart = value;
                }
            }
        }

        /// <summary>
        /// Gets or sets the end scan number that is used to find the mass spectrum.
        /// </summary>
        public int ScanNumberEnd
        {
            get { return m_ScanNumberEnd; }
            set
            {
                if (value != m_ScanNumberEnd)
                {
                    m_ScanNumberEnd = value;
                }
            }
        }

        /// <summary>
        /// Initializes a new instance of the MassSpectrumSelectionSettings class.
        /// </summary>
        public MassSpectrumSelectionSettings()
        {
        }

        /// <summary>
        /// Initializes a new instance of the MassSpectrumSelectionSettings
        /// class based on an existing instance.
        /// </summary>
        /// <param name="other">Instance to be copied.</param>
        public MassSpectrumSelectionSettings(MassSpectrumSelectionSettings other)
        {
            if (other == null)
            {
                throw new ArgumentNullException("other");
            }

            // The adapter itself is not shared; only its enum value is copied into this instance's
            // own adapter.
            m_SelectionType.Value = other.m_SelectionType.Value;
            // A null peak parameter set stays null in the copy; otherwise the copy gets its own
            // instance so later edits do not reach the source.
            if (other.m_PeakParameters != null)
            {
                m_PeakParameters = CopyPeakParameters(other.m_PeakParameters);
            }

            m_RetentionTimeStart = other.m_RetentionTimeStart;
            m_RetentionTimeEnd = other.m_RetentionTimeEnd;

            m_ScanNumberStart = other.m_ScanNumberStart;
            m_ScanNumberEnd = other.m_ScanNumberEnd;
        }

        /// <summary>
        /// Select the peak of a chromatogram. It is expected that the peak source (named FILETYPE)
        /// is supported by the chromatogram.
        /// </summary>
        /// <param name="chromatogram">The source chromatogram from which the peak is chosen.</param>
        /// <param name="parameters">The peak properties used to determine the actual peak.</param>
        /// <param name="query">The injection's query object. May be null, if query properties are not required.</param>
        /// <param name="customFormulaSource">The custom formula source with custom formulas defined in Chromeleon.</param>
        /// <returns>The selected peak.</returns>
        public static IPeak SelectPeak(IChromatogram chromatogram, SelectPeakParameters parameters, IInjectionQueryDataItem query, ICustomFormulaSource customFormulaSource)
        {
            // Peak selection is delegated to the chromatogram report object, so the parameters are
            // first turned into the argument form that the report engine expects.
            ReportVariableArguments arguments = ToReportVariableArguments(parameters);
            return ChromatogramReportObject.SelectPeak(chromatogram, arguments, query, customFormulaSource);
        }

        /// <summary>
        /// Converts the a MassSpectrumSelectionSettings instance to a formula used in ReportFormula.
        /// </summary>
        /// <param name="settings">MassSpectrumSelectionSettings to be converted.</param>
        /// <param name="localization">The localization information.</param>
        /// <returns>The parameter list, use in the formula.</returns>
        public static IEnumerable<string> ToFormula(MassSpectrumSelectionSettings settings, IParserLocalization localization)
        {
            if (settings == null)
            {
                throw new ArgumentNullException("settings");
            }

            if (localization == null)
            {
                throw new ArgumentNullException("localization");
            }

            List<string> arguments = new List<string>();
            NumberFormatInfo format = localization.NumberFormat;

            // The first argument is always the quoted selection type, except for peak selection,
            // where the peak parameters supply every argument themselves. FromFormula relies on
            // this when it falls back to peak parsing.
            switch (settings.SelectionType)
            {
                case MassSpectrumSelectionType.Interactive:
                    arguments.Add(StringHelper.Quote(ChoiceHelper.ToFormulaString(settings.SelectionType)));
                    break;

                case MassSpectrumSelectionType.Peak:
                    // A Peak selection without peak parameters produces an empty argument list,
                    // which FromFormula reads back as null rather than as a Peak selection.
                    if (settings.PeakParameters != null)
                    {
                        arguments.AddRange(settings.PeakParameters.ToArgumentStrings(localization));
                    }
                    break;

                case MassSpectrumSelectionType.RetentionTime:
                    arguments.Add(StringHelper.Quote(ChoiceHelper.ToFormulaString(settings.SelectionType)));
                    arguments.Add(settings.RetentionTimeStart.ToString(format));

                    // The end is written only when it lies after the start, so a single point or a
                    // reversed range becomes one argument. For example, start 2.5 and end 2.5 give
                    // just "2.5", while start 2.5 and end 3.0 give "2.5" and "3".
                    if (settings.RetentionTimeEnd > settings.RetentionTimeStart)
                    {
                        arguments.Add(settings.RetentionTimeEnd.ToString(format));
                    }
                    break;

                case MassSpectrumSelectionType.ScanNumber:
                    arguments.Add(StringHelper.Quote(ChoiceHelper.ToFormulaString(settings.SelectionType)));
                    arguments.Add(settings.ScanNumberStart.ToString(format));

                    // As with retention time, the end scan is written only when it exceeds the
                    // start, so scans 10 to 10 are written as the single argument "10".
                    if (settings.ScanNumberEnd > settings.ScanNumberStart)
                    {
                        arguments.Add(settings.ScanNumberEnd.ToString(format));
                    }
                    break;
            }

            return arguments;
        }

        /// <summary>
        /// Populate the MassSpectrumSelectionSettings instance from an arguements list (obtained from formula).
        /// </summary>
        /// <param name="arguments">The arguments in a formula.</param>
        /// <param name="format">The number format used in the formula.</param>
        /// <param name="supportInteractivePeakSelection">Indicates whether to support interactive peak selection.</param>
        /// <returns>The MassSpectrumSelectionSettings instance.</returns>
        public static MassSpectrumSelectionSettings FromFormula(string[] arguments, NumberFormatInfo format, bool supportInteractivePeakSelection = true)
        {
            if (arguments == null)
            {
                throw new ArgumentNullException("arguments");
            }

            if (format == null)
            {
                throw new ArgumentNullException("format");
            }

            // An empty argument list yields null rather than default settings, so callers have to
            // handle a null result.
            if (arguments.Length <= 0)
            {
                return null;
            }

            MassSpectrumSelectionSettings settings = new MassSpectrumSelectionSettings();

            string argument = StringHelper.Unquote(arguments[0]);
            MassSpectrumSelectionType selectionType;
            // A first argument that names no selection type, in either the current or the legacy
            // spelling, is taken as the start of a peak selection.
            if (!ChoiceHelper.TryParse(argument, out selectionType) && !TryParseLegacySelectionType(argument, out selectionType))
            {
                // When interactive peak selection is not supported, peak-based selection is
                // rejected here with null, the same as Interactive further down.
                if (!supportInteractivePeakSelection)
                {
                    return null;
                }

                SelectPeakParameters peakParameters = new SelectPeakParameters();

                // The current peak syntax is parsed with the invariant localization, while the
                // legacy fallback uses the caller's number format.
                ParameterParseResult result = peakParameters.Parse(arguments, ReportFormula.InvariantParserLocalization);
                if (!result.IsSuccess && !TryParseLegacyPeakParameters(arguments, peakParameters, format))
                {
                    // If neither the current nor the legacy peak syntax parses, default settings
                    // (retention time) are returned rather than null. Note that peakParameters may
                    // already have been partly filled by the failed attempts.
                    return settings;
                }

                settings.SelectionType = MassSpectrumSelectionType.Peak;
                settings.PeakParameters = peakParameters;
            }
            else
            {
                // Without interactive support, only the retention time and scan number types are
                // accepted; Interactive and Peak both return null.
                if (!supportInteractivePeakSelection && selectionType != MassSpectrumSelectionType.RetentionTime && selectionType != MassSpectrumSelectionType.ScanNumber)
                {
                    return null;
                }

                settings.SelectionType = selectionType;

                // Each numeric argument that is missing or fails to parse leaves its default of
                // zero, and the other arguments are still read. A reversed or equal pair is stored
                // as given.
                switch (selectionType)
                {
                    case MassSpectrumSelectionType.RetentionTime:
                        if (arguments.Length > 1)
                        {
                            double startTime;
                            if (double.TryParse(arguments[1], NumberStyles.Float, format, out startTime))
                            {
                                settings.RetentionTimeStart = startTime;
                            }
                        }

                        if (arguments.Length > 2)
                        {
                            double endTime;
                            if (double.TryParse(arguments[2], NumberStyles.Float, format, out endTime))
                            {
                                settings.RetentionTimeEnd = endTime;
                            }
                        }
                        break;

                    case MassSpectrumSelectionType.ScanNumber:
                        if (arguments.Length > 1)
                        {
                            int startScanNumber;
                            if (int.TryParse(arguments[1], NumberStyles.Integer, format, out startScanNumber))
                            {
                                settings.ScanNumberStart = startScanNumber;
                            }
                        }

                        if (arguments.Length > 2)
                        {
                            int endScanNumber;
                            if (int.TryParse(arguments[2], NumberStyles.Integer, format, out endScanNumber))
                            {
                                settings.ScanNumberEnd = endScanNumber;
                            }
                        }
                        break;

                    // Interactive and Peak given as explicit type names carry no further
                    // arguments, so only the type is set. Peak is left with no peak parameters.
                    default:
                        break;
                }
            }
            return settings;
        }

        /// <summary>
        /// Try to parse the peak parameters in the arguments.
        /// </summary>
        /// <param name="arguments">The arguments to be parsed.</param>
        /// <param name="peakParameters">The peak parameters.</param>
        /// <param name="format">The parsing number format.</param>
        /// <returns>True if successful, false if not.</returns>
        private static bool TryParseLegacyPeakParameters(string[] arguments, SelectPeakParameters peakParameters, NumberFormatInfo format)
        {
            // The legacy names are compared in lower case using the current culture, unlike
            // TryParseLegacySelectionType, which uses the invariant culture.
            string argument = StringHelper.Unquote(arguments[0]).ToLower();

            switch (argument)
            {
                case "by peak name":
                    peakParameters.Mode = SelectPeakParameters.SelectPeakMode.ByName;
                    break;

                case "by peak height":
                    peakParameters.Mode = SelectPeakParameters.SelectPeakMode.ByGreatestHeight;
                    break;

                case "by peak area":
                    peakParameters.Mode = SelectPeakParameters.SelectPeakMode.ByGreatestArea;
                    break;

                case "by peak no":
                    peakParameters.Mode = SelectPeakParameters.SelectPeakMode.ByNumber;
                    break;

                case "by peak tab no":
                    peakParameters.Mode = SelectPeakParameters.SelectPeakMode.ByPeakTableNumber;
                    break;
            }

            bool supported = true;

            // This switch tests the mode even when no legacy name matched, so a mode already set
            // on the instance, including one from a failed Parse, can still count as supported.
            switch (peakParameters.Mode)
            {
                case SelectPeakParameters.SelectPeakMode.ByName:
                    if (arguments.Length > 1)
                    {
                        peakParameters.Name = StringHelper.Unquote(arguments[1]);
                    }
                    break;

                case SelectPeakParameters.SelectPeakMode.ByNumber:
                case SelectPeakParameters.SelectPeakMode.ByPeakTableNumber:
                case SelectPeakParameters.SelectPeakMode.ByGreatestArea:
                case SelectPeakParameters.SelectPeakMode.ByGreatestHeight:
                    // The legacy greatest-area and greatest-height forms accept a number in the
                    // same position as a peak number. A value that fails to parse leaves Number
                    // unchanged.
                    if (arguments.Length > 1)
                    {
                        int number;
                        if (int.TryParse(arguments[1], NumberStyles.Integer, format, out number))
                        {
                            peakParameters.Number = number;
                        }
                    }
                    break;

                default:
                    supported = false;
                    break;
            }

            return supported;
        }

        /// <summary>
        /// Copies a peak parameters object.
        /// </summary>
        /// <param name="peakParameters">The peak parameters to be copied.</param>
        /// <returns>The clone instance.</returns>
        private static SelectPeakParameters CopyPeakParameters(SelectPeakParameters peakParameters)
        {
            // This is a member-by-member copy, so any member added to SelectPeakParameters must
            // also be added here or it will be lost when settings are copied.
            return new SelectPeakParameters
            {
                ComponentMatch = peakParameters.ComponentMatch,
                Condition = peakParameters.Condition,
                Mode = peakParameters.Mode,
                Name = peakParameters.Name,
                Number = peakParameters.Number,
                ParameterString = peakParameters.ParameterString,
                RetentionTime = peakParameters.RetentionTime,
                Window = peakParameters.Window,
                WindowInterpretation = peakParameters.WindowInterpretation
            };
        }

        /// <summary>
        /// Convert the peak parameter to report variable arguments used 
        /// by the report calculation engine.
        /// </summary>
        /// <param name="peakParameters">The peak parameters.</param>
        /// <returns>The report variable argument instance.</returns>
        private static ReportVariableArguments ToReportVariableArguments(SelectPeakParameters peakParameters)
        {
            List<object> objects = new List<object>();
            objects.Add(ChoiceHelper.ToFormulaString(peakParameters.Mode));

            switch (peakParameters.Mode)
            {
                case SelectPeakParameters.SelectPeakMode.ByName:
                case SelectPeakParameters.SelectPeakMode.ByGroup:
                    objects.Add(peakParameters.Name);
                    break;

                case SelectPeakParameters.SelectPeakMode.ReferencePeak:
                case SelectPeakParameters.SelectPeakMode.ISTD:
                    // A Number of 1 is left out, so the report engine falls back to its own
                    // default for these modes. Any other value is passed explicitly.
                    if (peakParameters.Number != 1)
                    {
                        objects.Add(peakParameters.Number);
                    }
                    break;

                case SelectPeakParameters.SelectPeakMode.ByCondition:
                    objects.Add(peakParameters.Condition);
                    break;

                case SelectPeakParameters.SelectPeakMode.ByRetentionTime:
                    objects.Add(peakParameters.RetentionTime);
                    objects.Add(peakParameters.Window);
                    objects.Add(peakParameters.ParameterString);
                    break;

                case SelectPeakParameters.SelectPeakMode.ByNumber:
                case SelectPeakParameters.SelectPeakMode.ByPeakTableNumber:
                case SelectPeakParameters.SelectPeakMode.BySLSHit:
                case SelectPeakParameters.SelectPeakMode.ByGreatestArea:
                case SelectPeakParameters.SelectPeakMode.ByGreatestHeight:
                    objects.Add(peakParameters.Number);
                    break;
            }

            // Modes that are not listed here pass only the mode string, with no further arguments.
            return ReportVariableArguments.CreateFromObjects(objects.ToArray());
        }

        /// <summary>
        /// Try to parse the mass spectrum selection from the argument.
        /// </summary>
        /// <param name="argument">The argument to try to parse.</param>
        /// <param name="selectionType">The parse result.</param>
        /// <returns>True if successful, false if not.</returns>
        private static bool TryParseLegacySelectionType(string argument, out MassSpectrumSelectionType selectionType)
        {
            // Remove the spaces in the argument and make it lower case.
            string simpleArgument = argument.Replace(" ", string.Empty).ToLowerInvariant();

            // Spaces have already been removed, so both "By Ret. Time" and "byret.time" map to
            // RetentionTime.
            switch (simpleArgument)
            {
                case "byinteractive":
                    selectionType = MassSpectrumSelectionType.Interactive;
                    return true;

                case "bypeak":
                    selectionType = MassSpectrumSelectionType.Peak;
                    return true;

                case "byret.time":
                    selectionType = MassSpectrumSelectionType.RetentionTime;
                    return true;

                case "byscanno":
                    selectionType = MassSpectrumSelectionType.ScanNumber;
                    return true;
            }

            // Out parameters must be assigned on every path; the value here means nothing when the
            // method returns false.
            selectionType = MassSpectrumSelectionType.Interactive;
            return false;
        }
    }
}
