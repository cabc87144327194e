/*
 * Exposes one chromatography fraction to report formulas. GetValue dispatches a case-insensitive
 * variable identifier to a value computed from the fraction's start and end times, its collection
 * tubes and their positions and volumes, and the peaks of the chromatogram it was built with. Some
 * identifiers return nested report objects (tube, detection channel, peak), and these receive the
 * same chromatogram, injection query and formula source. Tube names for the logical list come from
 * a rack layout that is parsed from an audit trail when first needed and cached once found. Peak
 * counting and peak selection both use FindPeakWithinFraction to decide which peaks overlap the
 * fraction's time window.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using Mivotor.Chromeleon.Common.DataTypes;
using Mivotor.Chromeleon.Data;
using Mivotor.Chromeleon.Evaluation.ReportCategories.Peak;
using Mivotor.Chromeleon.Evaluation.ReportCategories.Utilities;
using Mivotor.Chromeleon.Functionality.DataItemUtilities.AuditTrail;
using Mivotor.Chromeleon.RawData;
using Mivotor.Common.LogicUtil.TrayLayout;
using Mivotor.Common.ReportFormula;
using Mivotor.Common.ReportFormula.Categories;

namespace Mivotor.Chromeleon.Evaluation.ReportCategories.Fraction
{
    public class FractionReportObject : ReportObjectBase
    {
        /// <summary>
        /// Cached result of FractionTray. It stays null until a non-empty tray description has been
        /// found, so a failed lookup is repeated on the next access rather than cached.
        /// </summary>
        private RackDescription m_FractionTray;

        /// <summary>
        /// All four references are stored as given and none is checked here. A null fraction is
        /// reported later, when a value is requested, and a null chromatogram only fails the
        /// identifiers that need one.
        /// </summary>
        public FractionReportObject(FractionInformation fraction, IChromatogram chromatogram, IInjectionQueryDataItem query, ICustomFormulaSource customFormulaSource)
        {
            Fraction = fraction;
            Chromatogram = chromatogram;
            InjectionQuery = query;
            CustomFormulaSource = customFormulaSource;
        }

        private FractionInformation Fraction { get; set; }

        private IChromatogram Chromatogram { get; set; }

        private IInjectionQueryDataItem InjectionQuery { get; set; }

        private ICustomFormulaSource CustomFormulaSource { get; set; }

        /// <summary>
        /// Lazily builds the fraction rack layout. The tray description is read from the audit
        /// trail of the first tube's injection when there is one, and otherwise from the
        /// chromatogram. Null is returned when neither source gives a description.
        /// </summary>
        private RackDescription FractionTray
        {
            get
            {
                if (m_FractionTray == null)
                {
                    var trayDescription = string.Empty;
                    // The first tube's injection is preferred. The chromatogram is used only when
                    // there is no fraction, no tube, or no injection on the first tube.
                    if (Fraction != null && Fraction.TubeInformations.Any() && Fraction.TubeInformations.First().Injection != null)
                    {
                        trayDescription = AuditTrailUtilities.GetFractionTrayDescription(Fraction.TubeInformations.First().Injection.AuditTrail);
                    }
                    else if (Chromatogram != null)
                    {
                        trayDescription = AuditTrailUtilities.GetFractionTrayDescription(Chromatogram);
                    }

                    // An empty description leaves the cache null, so later calls try again instead
                    // of building a RackDescription from an empty string.
                    if (!string.IsNullOrEmpty(trayDescription))
                    {
                        m_FractionTray = new RackDescription(trayDescription);
                    }
                }

                return m_FractionTray;
            }
        }

        /// <summary>
        /// Returns the shared neutral category instance, which also supplies identifier
        /// normalization in GetValue.
        /// </summary>
        public override IReportObjectDescription Description
        {
            get { return FractionReportCategory.NeutralInstance; }
        }

        /// <summary>
        /// With no variable named, a fraction reports its number, evaluated with no arguments.
        /// </summary>
        public override ReportValue GetDefaultValue()
        {
            return GetValue("number", ReportVariableArguments.Empty);
        }

        /// <summary>
        /// Every identifier first needs a fraction; without one, an error value is returned for
        /// every identifier instead of throwing.
        /// </summary>
        public override ReportValue GetValue(string identifier, IReportVariableArguments arguments)
        {
            if (Fraction == null)
            {
                return new ReportValue(new FormulaEvaluationException(FractionVariableResources.ERR_NO_INJECTION));
            }

            // If the shared instance is not a FractionReportCategory, the identifier cannot be
            // normalized and a can't-compute error is returned.
            var category = FractionReportCategory.NeutralInstance as FractionReportCategory;
            if (category == null)
            {
                return ReportUtilities.CantComputeError(identifier);
            }

            // GetIdCaseInsensitively maps the caller's spelling onto the canonical identifier, so
            // the case labels below must match the category's own spelling exactly, including
            // mixed case such as "nTubes".
            switch (category.GetIdCaseInsensitively(identifier))
            {
                case "number":
                    // Assigning to double? converts the fraction ID so it passes through the same
                    // numeric report-value helper as other optional numbers.
                    double? number = Fraction.FractionID;
                    return ReportUtilities.CreateReportValue(number, this, identifier);
                case "start_time":
                    // The start and end times are wrapped in a NumericValue so that the shared
                    // helper formats them in the same way as other numeric report values.
                    var startTimeVal =  new NumericValue()
                    {
                        Value = Fraction.FractionStartTime
                    };
                    return ReportUtilities.CreateReportValueFromNumericValue(startTimeVal, this, identifier);
                case "end_time":
                    var endTimeVal = new NumericValue()
                    {
                        Value = Fraction.FractionEndTime
                    };
                    return ReportUtilities.CreateReportValueFromNumericValue(endTimeVal, this, identifier);
                case "nTubes":
                    // The count of tube entries is taken directly; it is zero for a fraction
                    // without tubes.
                    return new ReportValue(Fraction.TubeInformations.Count);
                case "tube":
                    return GetFractionTubeCategory(arguments);
                case "tubeList":
                    // "tubeList" takes a format and an optional separator, while "tubePositions"
                    // always lists raw positions and takes only a separator.
                    return CalculateCm6TubeList(arguments);
                case "tubePositions":
                    return CalculateTubeList(arguments);
                case "volume":
                    return CalculateFractionVolume();
                case "channel":
                    return GetFractionDetectionParameterCategory(arguments);
                case "nPeaks":
                    return CalculateNumberOfPeaks(arguments);
                case "peak":
                    return GetPeakResultsCategory(arguments);
                case "tubePositionRange":
                    return CalculateTubePositionRange();
                default:
                    return new ReportValue(ReportUtilities.UnknownVariableException(FractionVariableResources.NAME_FRACTION_CATEGORY, identifier));
            }
        }

        /// <summary>
        /// Sums the volumes of all tubes, skipping tubes whose volume is null. Example: tubes
        /// holding 1.5, null and 2.0 give 3.5. With no tubes, or only null volumes, the result is 0
        /// and no error is raised.
        /// </summary>
        private ReportValue CalculateFractionVolume()
        {
            if (Fraction == null)
            {
                return new ReportValue(new FormulaEvaluationException(FractionVariableResources.ERR_NO_INJECTION));
            }
            
            var tubeInformations = Fraction.TubeInformations;
            double volume = 0;

            foreach (FractionTubeInformation information in tubeInformations)
            {
                if (information.FractionVolume != null)
                {
                    volume += information.FractionVolume.Value;
                }
            }

            return new ReportValue(volume);
        }

        /// <summary>
        /// Reports the positions covered by the fraction: an error for no tubes, the single
        /// position for one tube, and otherwise the first and last positions inserted into the
        /// resource pattern.
        /// </summary>
        private ReportValue CalculateTubePositionRange()
        {
            if (Fraction == null)
            {
                return new ReportValue(new FormulaEvaluationException(FractionVariableResources.ERR_NO_INJECTION));
            }

            var tubeInformations = Fraction.TubeInformations;

            int count = tubeInformations.Count;

            if (count == 0)
            {
                return ReportUtilities.Error(FractionVariableResources.ERR_NO_TUBE);;
            }

            if (count == 1)
            {
                return new ReportValue(tubeInformations.First().FractionPosition);
            }

            // First and last follow the order of the tube list, not any sorting of positions. With
            // tubes at A1, A2 and A3, the pattern receives A1 and A3, and A2 does not appear.
            return new ReportValue(string.Format(FractionVariableResources.FRACTION_POSITIONRANGEPATTERN, tubeInformations.First().FractionPosition, tubeInformations.Last().FractionPosition));
        }

        /// <summary>
        /// Selects one tube and wraps it in a FractionTubeReportObject that shares this object's
        /// chromatogram, query and formula source. Exactly one argument is required: a 1-based
        /// index, "First" or "Last".
        /// </summary>
        private ReportValue GetFractionTubeCategory(IReportVariableArguments arguments)
        {
            if (Fraction == null)
            {
                return new ReportValue(new FormulaEvaluationException(FractionVariableResources.ERR_NO_INJECTION));
            }

            if (arguments.Count != 1)
            {
                return ReportUtilities.Error(FractionVariableResources.ERR_PARAMETER_COUNT);
            }

            FractionTubeInformation tube;

            if (arguments[0].IsNumeric)
            {
                // The numeric argument is cast to int, so a fractional index is truncated toward
                // zero. For example, 2.7 selects tube 2, and 0.5 becomes 0 and fails the range
                // check.
                var index = (int)arguments[0].NumericValue;
                if (index < 1 || index > Fraction.TubeInformations.Count)
                {
                    return ReportUtilities.CantComputeError(FractionVariableResources.ERR_TUBE_NOT_EXIST);
                }

                // The formula index is 1-based, while the list is 0-based.
                tube = Fraction.TubeInformations[index - 1];
            }
            else if (string.Equals(arguments[0].StringValue, "Last", StringComparison.InvariantCultureIgnoreCase))
            {
                tube = Fraction.TubeInformations.Last();
            }
            else if (string.Equals(arguments[0].StringValue, "First", StringComparison.InvariantCultureIgnoreCase))
            {
                tube = Fraction.TubeInformations.First();
            }
            else
            {
                return ReportUtilities.Error(FractionVariableResources.ERR_PARAMETER_UNKNOWNVALUE);
            }

            return new ReportValue(new FractionTubeReportObject(tube, Chromatogram, InjectionQuery, CustomFormulaSource));
        }

        /// <summary>
        /// Joins the raw tube positions in list order. With no argument the separator is the
        /// environment newline; otherwise the single argument must be the string "," or ";".
        /// </summary>
        private ReportValue CalculateTubeList(IReportVariableArguments arguments)
        {
            if (Fraction == null)
            {
                return new ReportValue(new FormulaEvaluationException(FractionVariableResources.ERR_NO_INJECTION));
            }

            if (arguments.Count > 1)
            {
                return ReportUtilities.Error(FractionVariableResources.ERR_PARAMETER_COUNT);
            }

            var sb = new StringBuilder();
            string separator;

            //no paramater default use new line
            if (arguments.Count == 0)
            {
                separator = Environment.NewLine;
            }
            else
            {
                if (!arguments[0].IsString)
                {
                    return ReportUtilities.Error(FractionVariableResources.ERR_PARAMETER_WRONG_TYPE);
                }

                if (string.Equals(arguments[0].StringValue, ",", StringComparison.InvariantCultureIgnoreCase))
                {
                    separator = ",";
                }
                else if (string.Equals(arguments[0].StringValue, ";", StringComparison.InvariantCultureIgnoreCase))
                {
                    separator = ";";
                }
                else
                {
                    return ReportUtilities.Error(FractionVariableResources.ERR_PARAMETER_UNKNOWNVALUE);
                }
            }

            // A separator is appended after every position, and the trailing one is removed below.
            foreach (FractionTubeInformation tubeInformation in Fraction.TubeInformations)
            {
                    sb.Append(tubeInformation.FractionPosition);
                    sb.Append(separator);
            }

            // Drops the final separator. Example: positions A1 and A2 with "," build "A1,A2," and
            // become "A1,A2". With no tubes the builder is empty, the length check fails, and an
            // empty string is returned.
            if (sb.Length >= separator.Length)
            {
                sb.Remove(sb.Length - separator.Length, separator.Length);
            }

            return new ReportValue(sb.ToString());
        }

        /// <summary>
        /// Builds a tube list in the format named by the first argument, joined by the separator
        /// named by the second. The separator is the newline unless a second argument of "," or ";"
        /// is given, so a single argument selects only the format. With no arguments, the format is
        /// "Logical".
        /// </summary>
        private ReportValue CalculateCm6TubeList(IReportVariableArguments arguments)
        {
            #region First argument is detection type
            if (Fraction == null)
            {
                return new ReportValue(new FormulaEvaluationException(FractionVariableResources.ERR_NO_INJECTION));
            }

            if (arguments.Count > 2)
            {
                return ReportUtilities.Error(FractionVariableResources.ERR_PARAMETER_COUNT);
            }

            var sb = new StringBuilder();
            string separator;

            //no parameter default use new line
            if (arguments.Count == 0 || arguments.Count == 1)
            {
                // With one argument, that argument is the format, so the separator still falls
                // back to newline.
                separator = Environment.NewLine;
            }
            else
            {
                if (!arguments[1].IsString)
                {
                    return ReportUtilities.Error(FractionVariableResources.ERR_PARAMETER_WRONG_TYPE);
                }

                if (string.Equals(arguments[1].StringValue, ",", StringComparison.InvariantCultureIgnoreCase))
                {
                    separator = ",";
                }
                else if (string.Equals(arguments[1].StringValue, ";", StringComparison.InvariantCultureIgnoreCase))
                {
                    separator = ";";
                }
                else
                {
                    return ReportUtilities.Error(FractionVariableResources.ERR_PARAMETER_UNKNOWNVALUE);
                }
            }

            bool isLogicFormat = true;
            if (arguments.Count > 0)
            {
                if (!arguments[0].IsString)
                {
                    return ReportUtilities.Error(FractionVariableResources.ERR_PARAMETER_WRONG_TYPE);
                }

                // Set to false first so that every non-logical format fills the builder here, and
                // the logical loop below does not also run for them.
                isLogicFormat = false;
                if (string.Equals(arguments[0].StringValue, "Logical", StringComparison.InvariantCultureIgnoreCase))
                {
                    isLogicFormat = true;
                }
                else if (string.Equals(arguments[0].StringValue, "Inject", StringComparison.InvariantCultureIgnoreCase))
                {
                    // "Inject" and "Tray" both append each tube's full position unchanged.
                    foreach (FractionTubeInformation tubeInformation in Fraction.TubeInformations)
                    {
                        sb.Append(tubeInformation.FractionPosition);
                        sb.Append(separator);
                    }
                }
                else if (string.Equals(arguments[0].StringValue, "Tray Name", StringComparison.InvariantCultureIgnoreCase))
                {
                    foreach (FractionTubeInformation tubeInformation in Fraction.TubeInformations)
                    {
                        // SplitPosition parts are used by index: element 0 for "Tray Name" and
                        // element 1 for "Tray Position".
                        string[] trayPosition = tubeInformation.FractionPosition.SplitPosition();

                        sb.Append(trayPosition[0]);

                        sb.Append(separator);
                    }
                }
                else if (string.Equals(arguments[0].StringValue, "Tray Position", StringComparison.InvariantCultureIgnoreCase))
                {
                    foreach (FractionTubeInformation tubeInformation in Fraction.TubeInformations)
                    {
                        string[] trayPosition = tubeInformation.FractionPosition.SplitPosition();

                        sb.Append(trayPosition[1]);
                        sb.Append(separator);
                    }
                }
                else if (string.Equals(arguments[0].StringValue, "Tray", StringComparison.InvariantCultureIgnoreCase))
                {
                    foreach (FractionTubeInformation tubeInformation in Fraction.TubeInformations)
                    {
                        sb.Append(tubeInformation.FractionPosition);
                        sb.Append(separator);
                    }
                }
                else
                {
                    return ReportUtilities.Error(FractionVariableResources.ERR_PARAMETER_UNKNOWNVALUE);
                }
            }
            #endregion

            // The logical format replaces each position with the tube name found in the rack
            // layout. A tube whose position is not found, or every tube when there is no layout,
            // keeps its raw position, so the list always has one entry per tube.
            if (isLogicFormat)
            {
                foreach (FractionTubeInformation tubeInformation in Fraction.TubeInformations)
                {
                    var trayPosition = tubeInformation.FractionPosition.SplitPosition();
                    TubeDescription foundTube = null;
                    if (FractionTray != null)
                    {
                        // The lookup is tried with the third argument true first and only then
                        // with false. The result of the true lookup wins when both would match.
                        foundTube = FractionTray.FindTube(trayPosition[0], trayPosition[1], true);
                        if (foundTube == null)
                            foundTube = FractionTray.FindTube(trayPosition[0], trayPosition[1], false);
                    }


                    if (foundTube != null)
                    {
                        sb.Append(foundTube.Name);
                        sb.Append(separator);
                    }
                    else
                    {
                        sb.Append(tubeInformation.FractionPosition);
                        sb.Append(separator);
                    }
                }
            }

            // Same trailing-separator removal as in CalculateTubeList. For example, two tubes
            // joined by newline lose only the final newline.
            if (sb.Length >= separator.Length)
            {
                sb.Remove(sb.Length - separator.Length, separator.Length);
            }

            return new ReportValue(sb.ToString());
        }

        /// <summary>
        /// Resolves the detection parameters for one channel and wraps them in a report object. The
        /// parameter list is evaluated from the audit trail messages of the last tube's injection,
        /// so a fraction needs at least one tube.
        /// </summary>
        private ReportValue GetFractionDetectionParameterCategory(IReportVariableArguments arguments)
        {
            if (arguments.Count > 1)
            {
                return ReportUtilities.Error(FractionVariableResources.ERR_PARAMETER_COUNT);
            }

            if (!Fraction.TubeInformations.Any())
            {
                return ReportUtilities.Error(FractionVariableResources.ERR_NO_TUBE);
            }

            FractionDetectionParameters detectionParameters = null;
            FractionTubeInformation tubeInformation = Fraction.TubeInformations.Last();
            var detectionParametersList = AuditTrailUtilities.EvaluateFractionDetectionParameters(tubeInformation.Injection.AuditTrail.Messages);

            // Without an argument, the channel is the one of the chromatogram this object was
            // built with, and channel names are compared case-insensitively.
            if (arguments.Count == 0)
            {
                //No arguments, find the fraction which 
                //fractionDetectionParameters.ChannelName == this.chromatogram.Channel.ChannelName
                if (Chromatogram == null)
                {
                    return ReportUtilities.Error(FractionVariableResources.ERR_NO_CHROMATOGRAM);
                }

                detectionParameters = detectionParametersList.FirstOrDefault(item => string.Equals(item.ChannelName, Chromatogram.Channel.ChannelName, StringComparison.InvariantCultureIgnoreCase));
            }
            else
            {
                if (arguments[0].IsString)
                {
                    //by channel name
                    ISignal signal;
                    // A string argument is looked up as a signal of the last tube's injection. If
                    // the signal is not found, detectionParameters stays null.
                    if (tubeInformation.Injection.Signals.TryGetValue(arguments[0].StringValue, out signal))
                    {
                        detectionParameters = detectionParametersList.FirstOrDefault(item => string.Equals(item.ChannelName, signal.Chromatogram.Channel.ChannelName, StringComparison.InvariantCultureIgnoreCase));
                    }
                }
                else if (arguments[0].IsNumeric)
                {
                    //by channel index
                    foreach (FractionDetectionParameters item in detectionParametersList)
                    {
                        // A numeric argument matches the first entry whose DetectionChannel ends
                        // with the number's invariant text. For example, 2 becomes "2" and matches
                        // a channel text that ends in "2".
                        if (item.DetectionChannel.EndsWith(arguments[0].NumericValue.ToString(CultureInfo.InvariantCulture), StringComparison.InvariantCultureIgnoreCase))
                        {
                            detectionParameters = item;
                            break;
                        }
                    }
                }
                else
                {
                    return ReportUtilities.Error(FractionVariableResources.ERR_PARAMETER_WRONG_TYPE);
                }
            }

            // When no entry matches, the report object is created with null parameters and no
            // error is returned.
            return new ReportValue(new FractionDetectionParameterReportObject(detectionParameters));
        }

        /// <summary>
        /// Counts the chromatogram's peaks that fall within the fraction under the chosen
        /// criterion. The optional argument is "By Intersection", which is also the default, or "By
        /// Maximum".
        /// </summary>
        private ReportValue CalculateNumberOfPeaks(IReportVariableArguments arguments)
        {
            if (Fraction == null)
            {
                return new ReportValue(new FormulaEvaluationException(FractionVariableResources.ERR_NO_INJECTION));
            }

            if(Chromatogram==null)
            {
                return ReportUtilities.Error(FractionVariableResources.ERR_NO_CHROMATOGRAM);     
            }

            if (arguments.Count > 1)
            {
                return ReportUtilities.Error(FractionVariableResources.ERR_PARAMETER_COUNT);
            }

            if (arguments.Count == 1 && (!arguments[0].IsString))
            {
                return ReportUtilities.Error(FractionVariableResources.ERR_PARAMETER_WRONG_TYPE);
            }

            NPeaksParameters.CountCriteria countCriteria;
            // The short-circuit on Count == 0 keeps arguments[0] from being read when there is no
            // argument.
            if (arguments.Count == 0 || string.Equals(arguments[0].StringValue, "By Intersection", StringComparison.InvariantCultureIgnoreCase))
            {
                countCriteria = NPeaksParameters.CountCriteria.Intersection;
            }
            else if (string.Equals(arguments[0].StringValue, "By Maximum", StringComparison.InvariantCultureIgnoreCase))
            {
                countCriteria = NPeaksParameters.CountCriteria.Maximum;
            }
            else
            {
                return ReportUtilities.Error(FractionVariableResources.ERR_PARAMETER_UNKNOWNVALUE);
            }

            var peakList = FindPeakWithinFraction(Chromatogram.Peaks, countCriteria);

            return new ReportValue(peakList.Count);
        }

        /// <summary>
        /// Filters peaks against the fraction's time window. "Maximum" keeps peaks whose apex X
        /// lies between start and end, inclusive. "Intersection" keeps peaks whose range touches
        /// the window. If a fraction time is null, lifted comparisons involving it are false, so
        /// the tests that use it cannot pass.
        /// </summary>
        private List<IPeak> FindPeakWithinFraction(IEnumerable<IPeak> peakList, NPeaksParameters.CountCriteria countCriteria)
        {
            var peakListWithinFraction = new List<IPeak>();
            foreach (IPeak peak in peakList)
            {
                if (countCriteria == NPeaksParameters.CountCriteria.Maximum)
                {
                    if (peak.ApexPoint.X >= Fraction.FractionStartTime
                        &&
                        peak.ApexPoint.X <= Fraction.FractionEndTime
                        )
                    {
                        peakListWithinFraction.Add(peak);
                    }
                }
                else
                {
                    // by intersection
                    if ((peak.StartPoint.X <= Fraction.FractionStartTime && peak.EndPoint.X >= Fraction.FractionStartTime)
                        || (peak.StartPoint.X <= Fraction.FractionEndTime && peak.EndPoint.X >= Fraction.FractionEndTime)
                        || (peak.StartPoint.X >= Fraction.FractionStartTime && peak.EndPoint.X <= Fraction.FractionEndTime)
                        )
                    {
                        // exist intersection.
                        peakListWithinFraction.Add(peak);
                    }
                }
            }

            return peakListWithinFraction;
        }

        /// <summary>
        /// Selects one peak of the fraction and wraps it in a PeakReportObject. The first argument
        /// names the selection rule. An optional second argument names the channel; without it, the
        /// chromatogram this object was built with is used. Zero arguments, or more than two, give
        /// a parameter-count error.
        /// </summary>
        private ReportValue GetPeakResultsCategory(IReportVariableArguments arguments)
        {
            if (Chromatogram == null)
                return ReportUtilities.Error(FractionVariableResources.ERR_NO_CHROMATOGRAM);

            //Check if first argument is a string, which determines the peak.
            if (arguments.Count > 0 && !arguments[0].IsString)
                return ReportUtilities.Error(FractionVariableResources.ERR_PARAMETER_WRONG_TYPE);

            string channelName;
            PeakParameters.PeakSelection? selection;

            if (arguments.Count == 1)
            {
                channelName = null;

                try
                {
                    // ParsePeakSelection signals an unknown name by throwing ArgumentException,
                    // which is turned into an unknown-value error here and in the two-argument
                    // branch.
                    selection = ParsePeakSelection(arguments[0].StringValue);
                }
                catch (ArgumentException)
                {
                    return ReportUtilities.Error(FractionVariableResources.ERR_PARAMETER_UNKNOWNVALUE);
                }
            }
            else if (arguments.Count == 2)
            {
                if (!arguments[1].IsString)
                {
                    return ReportUtilities.Error(FractionVariableResources.ERR_PARAMETER_WRONG_TYPE);
                }

                channelName = arguments[1].StringValue;

                try
                {
                    selection = ParsePeakSelection(arguments[0].StringValue);
                }
                catch (ArgumentException)
                {
                    return ReportUtilities.Error(FractionVariableResources.ERR_PARAMETER_UNKNOWNVALUE);
                }
            }
            else
            {
                return ReportUtilities.Error(FractionVariableResources.ERR_PARAMETER_COUNT);
            }

            // A channel name that is not found among the first tube's signals gives a
            // can't-compute error instead of a fallback to the current chromatogram.
            var chromatogram = FindChromatogram(channelName);
            if (chromatogram == null)
            {
                return ReportUtilities.CantComputeError("peak");
            }

            // The peak may be null when nothing qualifies; it is still wrapped and returned
            // without an error.
            var peak = FindPeak(selection, chromatogram);

            return new ReportValue(new Chromeleon.Evaluation.ReportCategories.Peak.PeakReportObject(peak, InjectionQuery, CustomFormulaSource));
        }

        /// <summary>
        /// Maps a selection name to a PeakSelection, comparing names case-insensitively. "Nearest"
        /// maps to null, which FindPeak treats as selecting the peak closest to the fraction
        /// center. Any other unlisted name throws.
        /// </summary>
        private PeakParameters.PeakSelection? ParsePeakSelection(string selection)
        {
            if (string.Equals(selection, "Nearest", StringComparison.InvariantCultureIgnoreCase))
            {
                return null;
            }
            
            if (string.Equals(selection, "By Width", StringComparison.InvariantCultureIgnoreCase))
            {
                return PeakParameters.PeakSelection.Width;
            }

            if (string.Equals(selection, "By Width 5%", StringComparison.InvariantCultureIgnoreCase))
            {
                return PeakParameters.PeakSelection.Width5;
            }

            if (string.Equals(selection, "By Width 10%", StringComparison.InvariantCultureIgnoreCase))
            {
                return PeakParameters.PeakSelection.Width10;
            }

            if (string.Equals(selection, "By Width 50%", StringComparison.InvariantCultureIgnoreCase))
            {
                return PeakParameters.PeakSelection.Width50;
            }

            if (string.Equals(selection, "By Height", StringComparison.InvariantCultureIgnoreCase))
            {
                return PeakParameters.PeakSelection.Height;
            }

            if (string.Equals(selection, "By Area", StringComparison.InvariantCultureIgnoreCase))
            {
                return PeakParameters.PeakSelection.Area;
            }

            throw new ArgumentException();
        }

        /// <summary>
        /// A null or empty name selects the current chromatogram. Other names are looked up among
        /// the signals of the first tube's injection, and null is returned when there is no
        /// fraction, no tube or no such signal.
        /// </summary>
        private IChromatogram FindChromatogram(string channelName)
        {
            // channelName is null or empty, return current chromatogram.
            if (string.IsNullOrEmpty(channelName))
            {
                return Chromatogram;
            }

            if (Fraction == null || !Fraction.TubeInformations.Any())
            {
                return null;
            }

            ISignal signal;
            if (Fraction.TubeInformations[0].Injection.Signals.TryGetValue(channelName, out signal))
            {
                return signal.Chromatogram;
            }

            return null;
        }

        /// <summary>
        /// Candidates are always the peaks that intersect the fraction window, whatever selection
        /// is used. With no candidates the result is null.
        /// </summary>
        private IPeak FindPeak(PeakParameters.PeakSelection? selection, IChromatogram chromatogram)
        {
            if (Fraction == null)
            {
                return null;
            }

            var peakList =  FindPeakWithinFraction(chromatogram.Peaks, NPeaksParameters.CountCriteria.Intersection);
            if (!peakList.Any())
            {
                return null;
            }

            if (selection == null)
            {
                // The nearest rule needs both times to compute a center, so a missing time gives
                // null.
                if(Fraction.FractionStartTime == null || Fraction.FractionEndTime == null)
                {
                    return null;
                }

                // Example: a fraction from 2.0 to 3.0 has center 2.5. An apex at 2.4 (distance
                // 0.1) is then chosen over one at 2.7 (distance 0.2).
                double fractionCenter = (Fraction.FractionStartTime.Value + Fraction.FractionEndTime.Value)/2;
                return FindNearestPeak(peakList,fractionCenter);
            }

            switch (selection.Value)
            {
                case PeakParameters.PeakSelection.Width:
                    return FindPeakWithGreatestWidth(peakList);
                case PeakParameters.PeakSelection.Width5:
                    return FindPeakWithGreatestWidth5(peakList);
                case PeakParameters.PeakSelection.Width10:
                    return FindPeakWithGreatestWidth10(peakList);
                case PeakParameters.PeakSelection.Width50:
                    return FindPeakWithGreatestWidth50(peakList);
                case PeakParameters.PeakSelection.Height:
                    return FindPeakWithGreatestHeight(peakList);
                case PeakParameters.PeakSelection.Area:
                    return FindPeakWithGreatestArea(peakList);
                default:
                    return null;
            }
        }

        /// <summary>
        /// Returns the peak whose apex X is closest to the center. Because the comparison is
        /// strict, the earlier peak is kept on a tie, and null is returned only for an empty list.
        /// </summary>
        private IPeak FindNearestPeak(IEnumerable<IPeak> peaks, double fractionCenter)
        {
            IPeak foundPeak = null;
            double distance = double.MaxValue;
            foreach (IPeak peak in peaks)
            {
                var currentDistance = Math.Abs(peak.ApexPoint.X - fractionCenter);
                if (currentDistance < distance)
                {
                    distance = currentDistance;
                    foundPeak = peak;
                }
            }

            return foundPeak;
        }

        /// <summary>
        /// Width is the absolute distance between the peak's start and end X. The running maximum
        /// starts at 0 and grows only on a strict increase, so zero-width peaks are never chosen,
        /// the first peak wins ties, and null is returned when no width exceeds 0.
        /// </summary>
        private IPeak FindPeakWithGreatestWidth(IEnumerable<IPeak> peaks)
        {
            IPeak foundPeak = null;
            double greatestWidth = 0d;
            double currentWidth;

            foreach (IPeak peak in peaks)
            {
                currentWidth = Math.Abs(peak.StartPoint.X - peak.EndPoint.X);

                if (currentWidth > greatestWidth)
                {
                    greatestWidth = currentWidth;
                    foundPeak = peak;
                }
            }

            return foundPeak;
        }

        /// <summary>
        /// Same maximum search on the width between the 5% points. Peaks missing either point are
        /// skipped, so the result can be null even when candidates exist.
        /// </summary>
        private IPeak FindPeakWithGreatestWidth5(IEnumerable<IPeak> peaks)
        {
            IPeak foundPeak = null;
            double greatestWidth = 0d;
            double currentWidth;

            foreach (IPeak peak in peaks)
            {
                if (peak.Left5PercentPoint != null && peak.Right5PercentPoint !=null)
                {
                    currentWidth = Math.Abs(peak.Left5PercentPoint.Value.X - peak.Right5PercentPoint.Value.X);

                    if (currentWidth > greatestWidth)
                    {
                        greatestWidth = currentWidth;
                        foundPeak = peak;
                    }
                }
            }

            return foundPeak;
        }

        /// <summary>
        /// Same search using the 10% points; peaks without both points are ignored.
        /// </summary>
        private IPeak FindPeakWithGreatestWidth10(IEnumerable<IPeak> peaks)
        {
            IPeak foundPeak = null;
            double greatestWidth = 0d;
            double currentWidth;

            foreach (IPeak peak in peaks)
            {
                if(peak.Left10PercentPoint != null && peak.Right10PercentPoint !=null)
                {
                    currentWidth = Math.Abs(peak.Left10PercentPoint.Value.X - peak.Right10PercentPoint.Value.X);

                    if (currentWidth > greatestWidth)
                    {
                        greatestWidth = currentWidth;
                        foundPeak = peak;
                    }
                }
            }

            return foundPeak;
        }

        /// <summary>
        /// Same search using the 50% points; peaks without both points are ignored.
        /// </summary>
        private IPeak FindPeakWithGreatestWidth50(IEnumerable<IPeak> peaks)
        {
            IPeak foundPeak = null;
            double greatestWidth = 0d;
            double currentWidth;

            foreach (IPeak peak in peaks)
            {
                if(peak.Left50PercentPoint != null && peak.Right50PercentPoint !=null)
                {
                    currentWidth = Math.Abs(peak.Left50PercentPoint.Value.X - peak.Right50PercentPoint.Value.X);

                    if (currentWidth > greatestWidth)
                    {
                        greatestWidth = currentWidth;
                        foundPeak = peak;
                    }
                }
            }

            return foundPeak;
        }

        /// <summary>
        /// Picks the tallest peak by strict comparison, starting from 0. Peaks with height 0 or
        /// below are never selected, and the first peak wins ties.
        /// </summary>
        private IPeak FindPeakWithGreatestHeight(IEnumerable<IPeak> peaks)
        {
            IPeak foundPeak = null;
            double greatestHeight = 0d;

            foreach (IPeak peak in peaks)
            {
                if (peak.Height > greatestHeight)
                {
                    greatestHeight = peak.Height;
                    foundPeak = peak;
                }
            }

            return foundPeak;
        }

        /// <summary>
        /// Picks the peak with the largest area by the same rule. If every area is 0 or negative,
        /// null is returned.
        /// </summary>
        private IPeak FindPeakWithGreatestArea(IEnumerable<IPeak> peaks)
        {
            IPeak foundPeak = null;
            double greatestArea = 0d;

            foreach (IPeak peak in peaks)
            {
                if (peak.Area > greatestArea)
                {
                    greatestArea = peak.Area;
                    foundPeak = peak;
                }
            }

            return foundPeak;
        }

    }
}
