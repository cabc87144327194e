/*
 * Holds the settings for a signal-to-noise ratio variable: which injection supplies the noise, the
 * noise method, and how the noise interval is chosen. Parse resets every property to its defaults
 * and then walks the positional arguments with a small state machine. Each state consumes one
 * argument and picks the next state from what it read, so later arguments depend on earlier ones.
 * ToArgumentStrings writes the same sequence back but leaves out trailing parts that equal the
 * defaults. Parse restores those defaults because it stops without error at the optional noise
 * method and interval mode.
 */
using Mivotor.Common.ReportFormula;
using Mivotor.Common.ReportFormula.Categories;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.Linq;

namespace Mivotor.Chromeleon.Evaluation.ReportCategories.Peak
{
    internal class SignalToNoiseRatioParameters : IParameterContainer
    {
        [TypeConverter(typeof(ChoiceConverter))]
        public enum InjectionSelectionModeEnum
        {
            [Choice("Current", "CHOICE_SNR_CURRENT", typeof(PeakVariableResources))]
            Current,
            [Choice("Qnt", "CHOICE_SNR_QNT", typeof(PeakVariableResources))]
            Qnt,
            [Choice("Recent", "CHOICE_SNR_RECENT", typeof(PeakVariableResources))]
            Recent,
            [Choice("Fixed", "CHOICE_SNR_FIXED", typeof(PeakVariableResources))]
            Fixed
        }

        [TypeConverter(typeof(ChoiceConverter))]
        public enum NoiseMethodEnum
        {
            [Choice("peak-to-peak", "CHOICE_SNR_NOISE_METHOD_PEAK_TO_PEAK", typeof(PeakVariableResources))]
            PeakToPeak,
            [Choice("RMS", "CHOICE_SNR_NOISE_METHOD_RMS", typeof(PeakVariableResources))]
            Rms
        }

        [TypeConverter(typeof(ChoiceConverter))]
        public enum IntervalModeEnum
        {
            [Choice("XTimes", "CHOICE_SNR_INTERVAL_XTIMES", typeof(PeakVariableResources))]
            XTimes,
            [Choice("Fixed", "CHOICE_SNR_INTERVAL_FIXED", typeof(PeakVariableResources))]
            Fixed,
            [Choice("num-points-at-time", "CHOICE_SNR_INTERVAL_NUM_POINTS_AT_TIME", typeof(PeakVariableResources))]
            NumPointsAt,
            [Choice("min-noise-of-num-points", "CHOICE_SNR_INTERVAL_MIN_NOISE_OF_NUM_POINTS", typeof(PeakVariableResources))]
            MinPoints
        }

        /// <summary>
        /// Text identifiers equal to the Choice names declared on the enums above.
        /// </summary>
        public const string CurrentId = "Current";
        public const string QntId = "Qnt";
        public const string RecentId = "Recent";
        public const string FixedId = "Fixed";
        public const string XTimesId = "XTimes";
        public const string NumPointsAtId = "num-points-at-time";
        /// <remarks>
        /// Definition: The minimum noise found for the number of points written before is the noise
        /// for the peak window.
        /// </remarks>
        public const string MinNoiseOfNumPointsId = "min-noise-of-num-points";
        public const string PeakToPeakId = "peak-to-peak";
        public const string RmsId = "RMS";

        /// <summary>
        /// Parse positions in argument order; Mode is the starting point, Final ends the loop, and
        /// every other state consumes exactly one argument.
        /// </summary>
        private enum State
        {
            Mode,
            Uri,
            InjectionNumber,
            NoiseOrIntervalMode,
            IntervalMode,
            Factor,
            Width,
            Start,
            End,
            NumPoints,
            Time,
            Final
        }

        public InjectionSelectionModeEnum InjectionSelectionMode { get; set; }
        public string SequenceOrCompleteUri { get; set; }
        /// <summary>
        /// Settable only from inside the class: Parse fills it from an argument, or sets it to 0
        /// for chrom: addresses, where no number is read or written.
        /// </summary>
        public int InjectionNumber { get; private set; }
        public NoiseMethodEnum NoiseMethod { get; set; }
        public IntervalModeEnum IntervalMode { get; set; }
        public double Factor { get; set; }
        /// <summary>
        /// Kept as formula text rather than a number, and both read and written without quoting,
        /// such as the default peak.width(50).
        /// </summary>
        public string Width { get; set; }
        public double Start { get; set; }
        public double End { get; set; }
        public double Time { get; set; }
        public int NumPoints { get; set; }

        /// <summary>
        /// Called by the constructor and at the start of every Parse, so arguments left out of a
        /// formula fall back to these values rather than to earlier settings. ToArgumentStrings
        /// compares against the same noise method, interval mode, factor 20 and width text to
        /// decide what to omit.
        /// </summary>
        private void InitializeDefaults()
        {
            InjectionSelectionMode = InjectionSelectionModeEnum.Current;
            NoiseMethod = NoiseMethodEnum.PeakToPeak;
            IntervalMode = IntervalModeEnum.XTimes;
            Factor = 20.0;
            Width = "peak.width(50)";
            SequenceOrCompleteUri = "";
            InjectionNumber = 1;
            NumPoints = 50;
            Start = 0.0;
            Time = 0.0;
            End = 1.0;
        }

        public SignalToNoiseRatioParameters()
        {
            InitializeDefaults();
        }

        /// <summary>
        /// On failure this records an error and returns the 0 that TryParse leaves in value. The
        /// error stops the Parse loop, so that 0 is the last value assigned.
        /// </summary>
        private double TryGetNumeric(ParameterParseResult result, string argument, IParserLocalization localization)
        {
            double value;
            // The argument is parsed with the localization format, as ToArgumentStrings writes
            // numbers with it and the injection number invariantly.
            if (!double.TryParse(argument, NumberStyles.Float | NumberStyles.AllowThousands, localization.NumberFormat, out value))
            {
                result.Error = "numeric value expected";
            }

            return value;
        }

        public ParameterParseResult Parse(string[] arguments, IParserLocalization localization)
        {
            ParameterParseResult result = new ParameterParseResult(this, arguments);

            // Resetting first means an empty argument list yields all defaults and nothing from an
            // earlier parse survives.
            InitializeDefaults();

            if (arguments.Length > 0)
            {
                State state = State.Mode;
                int current = 0;
                // Runs until the Final state is reached or an error is recorded; arguments beyond
                // those the states consume are ignored.
                while (state != State.Final && result.Error == null)
                {
                    // Running out is only allowed before the noise method or interval mode;
                    // anywhere else it is an error naming the count read so far. For example,
                    // "Current", "XTimes" reaches Factor with nothing left and reports "missing
                    // argument 2".
                    if (current >= arguments.Length)
                    {
                        // Noise method and interval mode are optional.
                        if (state == State.IntervalMode || state == State.NoiseOrIntervalMode)
                        {
                            break;
                        }

                        result.Error = "missing argument " + current;
                        break;
                    }

                    string argument = arguments[current];
                    // The index advances before the switch, so the goto in the noise-method state
                    // reuses the same argument rather than taking a new one.
                    current++;

                    switch (state)
                    {
                        case State.Mode:
                            InjectionSelectionModeEnum injectionSelectionMode;
                            if (ChoiceHelper.TryParse(argument.Unquote(), out injectionSelectionMode))
                            {
                                InjectionSelectionMode = injectionSelectionMode;
                                // Only the Fixed mode is followed by an address; the other modes
                                // go straight to the optional noise method.
                                state = (InjectionSelectionMode == InjectionSelectionModeEnum.Fixed) ? State.Uri : State.NoiseOrIntervalMode;
                            }
                            else
                            {
                                result.Error = "invalid value " + argument;
                            }
                            break;
                        case State.Uri:
                            SequenceOrCompleteUri = argument.Unquote();
                            // don't need quantitation result and get injection number here
                            if (SequenceOrCompleteUri.StartsWith("chrom:", StringComparison.CurrentCultureIgnoreCase))
                            {
                                state = State.NoiseOrIntervalMode;
                                // The value 0 marks that the address carries no separate injection
                                // number; ToArgumentStrings uses the same chrom: prefix test to
                                // omit it.
                                InjectionNumber = 0;
                            }
                            else
                            {
                                state = State.InjectionNumber;
                            }
                            break;
                        case State.InjectionNumber:
                            // The cast truncates toward zero, so 3.7 becomes 3.
                            InjectionNumber = (int) TryGetNumeric(result, argument, localization);
                            state = State.NoiseOrIntervalMode;
                            break;

                        case State.NoiseOrIntervalMode:
                            NoiseMethodEnum noiseMethod;
                            if (ChoiceHelper.TryParse(argument.Unquote(), out noiseMethod))
                            {
                                NoiseMethod = noiseMethod;
                                state = State.IntervalMode;
                            }
                            else
                            {
                                // An argument that is not a noise method is not rejected here; it
                                // is parsed as the interval mode instead, which makes the noise
                                // method optional. For example, "Recent", "Fixed", "1", "3" takes
                                // "Fixed" as the interval mode, then Start 1 and End 3, and leaves
                                // NoiseMethod at peak-to-peak.
                                goto case State.IntervalMode;
                            }
                            break;

                        case State.IntervalMode:
                            IntervalModeEnum intervalMode;
                            if (ChoiceHelper.TryParse(argument.Unquote(), out intervalMode))
                            {
                                IntervalMode = intervalMode;
                                // Each interval mode sets how many numbers follow: Fixed reads
                                // start then end, NumPointsAt reads time then point count,
                                // MinPoints reads a point count only, and XTimes reads a factor
                                // then a width.
                                switch (IntervalMode)
                                {
                                    case IntervalModeEnum.Fixed:
                                        state = State.Start;
                                        break;
                                    case IntervalModeEnum.MinPoints:
                                        state = State.NumPoints;
                                        break;
                                    case IntervalModeEnum.NumPointsAt:
                                        state = State.Time;
                                        break;
                                    case IntervalModeEnum.XTimes:
                                        state = State.Factor;
                                        break;
                                }
                            }
                            else
                            {
                                result.Error = "invalid value " + argument;
                            }
                            break;
                        case State.Factor:
                            Factor = TryGetNumeric(result, argument, localization);
                            state = State.Width;
                            break;
                        case State.Width:
                            Width = argument;
                            state = State.Final;
                            break;
                        case State.Start:
                            Start = TryGetNumeric(result, argument, localization);
                            state = State.End;
                            break;
                        case State.End:
                            End = TryGetNumeric(result, argument, localization);
                            state = State.Final;
                            break;
                        case State.Time:
                            Time = TryGetNumeric(result, argument, localization);
                            state = State.NumPoints;
                            break;
                        // Reached either directly from MinPoints or after Time for NumPointsAt;
                        // either way it is the last argument.
                        case State.NumPoints:
                            NumPoints = (int) TryGetNumeric(result, argument, localization);
                            state = State.Final;
                            break;
                        default:
                            throw new NotSupportedException(state.ToString());
                    }
                }
            }

            return result;
        }

        public string[] ToArgumentStrings(IParserLocalization localization)
        {
            IList<string> arguments = new List<string>();
            arguments.Add(ChoiceHelper.ToFormulaString(InjectionSelectionMode).Quote());

            if (InjectionSelectionMode == InjectionSelectionModeEnum.Fixed)
            {
                arguments.Add(SequenceOrCompleteUri.Quote());
                // This is the same case-insensitive chrom: test as in Parse, so the injection
                // number is written only when Parse will expect one. It is written with the
                // invariant culture.
                if (!SequenceOrCompleteUri.StartsWith("chrom:", StringComparison.CurrentCultureIgnoreCase))
                {
                    arguments.Add(InjectionNumber.ToString(CultureInfo.InvariantCulture));
                }
            }

            // Peak-to-peak is the default, so it is left out; Parse then tries the next argument
            // as the interval mode and keeps peak-to-peak.
            if (NoiseMethod != NoiseMethodEnum.PeakToPeak)
            {
                arguments.Add(ChoiceHelper.ToFormulaString(NoiseMethod).Quote());
            }

            // The interval part is omitted only when it equals the defaults: XTimes, a factor
            // within 1e-12 of 20, and the exact width text. Any other mode is written with its
            // numbers, so Fixed with Start 0 and End 1 gives the mode followed by "0" and "1".
            if (IntervalMode != IntervalModeEnum.XTimes ||
                Math.Abs(Factor - 20) > 1.0E-12 ||
                !Width.Equals("peak.width(50)"))
            {
                arguments.Add(ChoiceHelper.ToFormulaString(IntervalMode).Quote());
                switch (IntervalMode)
                {
                    case IntervalModeEnum.Fixed:
                        arguments.Add(Start.ToString(localization.NumberFormat));
                        arguments.Add(End.ToString(localization.NumberFormat));
                        break;
                    case IntervalModeEnum.NumPointsAt:
                        arguments.Add(Time.ToString(localization.NumberFormat));
                        // Time comes before the point count because Parse reads Time first and
                        // then NumPoints.
                        arguments.Add(NumPoints.ToString(localization.NumberFormat));
                        break;
                    case IntervalModeEnum.XTimes:
                        arguments.Add(Factor.ToString(localization.NumberFormat));
                        arguments.Add(Width);
                        break;
                    case IntervalModeEnum.MinPoints:
                        arguments.Add(NumPoints.ToString(localization.NumberFormat));
                        break;
                }
            }

            return arguments.ToArray();
        }

        public string GetHeaderFormula(VariableCall call)
        {
            return call.DefaultHeader;
        }

        public string GetUnitFormula(VariableCall call)
        {
            return call.DefaultUnit;
        }
    }
}
