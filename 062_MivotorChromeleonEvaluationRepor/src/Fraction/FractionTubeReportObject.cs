/*
 * Exposes one fraction tube to the report formula engine as a set of named variables, each
 * computed on request. GetValue turns the identifier into a canonical name and dispatches to a
 * calculator that reads the tube's position, times and volumes, the injection chromatogram, or the
 * tray description built from the audit trail and cached on first success. The peak variables
 * first filter a chromatogram's peaks down to those touching the tube's time window. They then
 * either count the survivors or pick one by a criterion and wrap it in a PeakReportObject that
 * shares this object's injection query and formula source. Errors are returned as ReportValues
 * instead of being thrown.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Resources;
using Mivotor.Chromeleon.Evaluation.ReportCategories.Utilities;
using Mivotor.Chromeleon.Functionality.DataItemUtilities.AuditTrail;
using Mivotor.Chromeleon.RawData;
using Mivotor.Common.LogicUtil.TrayLayout;
using Mivotor.Common.ReportFormula;
using Mivotor.Common.ReportFormula.Categories;
using Mivotor.InstrumentServerInterfaces;
using BrimerelFisher.CommonCore.Data;
using Mivotor.Chromeleon.Data;

namespace Mivotor.Chromeleon.Evaluation.ReportCategories.Fraction
{
    public class FractionTubeReportObject : ReportObjectBase
    {

        /// <summary>
        /// Cache for the FractionTray property; it stays null while no description can be found, so
        /// the audit trail lookup is repeated on every access until one succeeds.
        /// </summary>
        private RackDescription m_FractionTray;
        /// <summary>
        /// Stores the arguments without validating them; each calculator tests FractionTube or
        /// Chromatogram for null itself and reports an error value instead.
        /// </summary>
        public FractionTubeReportObject(FractionTubeInformation fraction, IChromatogram chromatogram, IInjectionQueryDataItem injectionQuery, ICustomFormulaSource customFormulaSource)
        {
            FractionTube = fraction;
            Chromatogram = chromatogram;
            InjectionQuery = injectionQuery;
            CustomFormulaSource = customFormulaSource;
        }

        public FractionTubeInformation FractionTube
        {
            get;
            private set;
        }

        /// <summary>
        /// The injection chromatogram, used for peak counting and for peak selection when no
        /// channel name is given.
        /// </summary>
        private IChromatogram Chromatogram
        {
            get;
            set;
        }

        private IInjectionQueryDataItem InjectionQuery
        {
            get;
            set;
        }

        private ICustomFormulaSource CustomFormulaSource
        {
            get;
            set;
        }
        private RackDescription FractionTray
        {
            get
            {
                // The audit trail of the tube's injection is preferred; the chromatogram is
                // consulted only when there is no tube or no injection.
                if (m_FractionTray is null )
                {
                    string Descr = string.Empty;
                    if (FractionTube != null && FractionTube.Injection != null)
                    {
                        Descr = AuditTrailUtilities.GetFractionTrayDescription(FractionTube.Injection.AuditTrail);
                    }
                    else if (Chromatogram != null)
                    {
                        Descr = AuditTrailUtilities.GetFractionTrayDescription(Chromatogram);
                    }
                    // An empty or null description leaves the cache null, and callers then fall
                    // back to the raw fraction position.
                    if (!string.IsNullOrEmpty(Descr))
                    {
                        m_FractionTray = new RackDescription(Descr);
                    }
                }
                return m_FractionTray;
            }
        }
        public override IReportObjectDescription Description
        {
            // Every instance reports the same shared category description.
            get { return FractionTubeReportCategory.NeutralInstance; }
        }

        public override ReportValue GetDefaultValue()
        {
            // The default value is the raw fraction position, the same result as the
            // "trayPosition" variable.
            return GetValue("trayPosition", ReportVariableArguments.Empty);
        }

        public override ReportValue GetValue(string identifier, IReportVariableArguments arguments)
        {
            // If the shared description is not a FractionTubeReportCategory, every identifier
            // yields a can't-compute error.
            var self = FractionTubeReportCategory.NeutralInstance as FractionTubeReportCategory;
            if (self == null)
            {
                return ReportUtilities.CantComputeError(identifier);
            }

            // The case labels are compared exactly, so the string returned by
            // GetIdCaseInsensitively must match one of these spellings for a variable to resolve.
            switch (self.GetIdCaseInsensitively(identifier))
            {
                case "position":
                    return CalculateCm6Position(arguments);

                case "trayPosition":
                    return CalculatePosition();

                case "start_time":
                    return CalculateStartTime();

                case "end_time":
                    return CalculateEndTime();

                case "volume":
                    return CalculateVolume();

                case "maxVolume":
                    return CalculateMaxVolume();

                case "nPeaks":
                    return CalculateNumberOfPeaks(arguments);

                case "peak":
                    return GetPeakResultsCategory(arguments);

                // Unknown identifiers produce a ReportValue wrapping the exception, so formula
                // evaluation continues and reports the error in place.
                default:
                    return new ReportValue(ReportUtilities.UnknownVariableException(
                        FractionVariableResources.NAME_FRACTION_TUBE_CATEGORY,
                        identifier
                        ));
            }
        }

        /// <summary>
        /// Accepts zero or one string argument, matched case-insensitively. "Inject" and "Tray"
        /// both return the raw position, "Tray Name" and "Tray Position" return the first and
        /// second parts of the split position, and no argument resolves the position to a tube name
        /// through the tray description.
        /// </summary>
        private ReportValue CalculateCm6Position(IReportVariableArguments arguments)
        {
            if (FractionTube == null)
            {
                return new ReportValue(new FormulaEvaluationException(FractionVariableResources.ERR_NO_INJECTION));
            }

            if (arguments.Count > 1)
            {
                return ReportUtilities.Error(FractionVariableResources.ERR_PARAMETER_COUNT);
            }

            if (arguments.Count == 1)
            {
                if (!arguments[0].IsString)
                {
                    return ReportUtilities.Error(FractionVariableResources.ERR_PARAMETER_WRONG_TYPE);
                }

                if (String.Equals(arguments[0].StringValue, "Inject", StringComparison.InvariantCultureIgnoreCase))
                {
                    return new ReportValue(FractionTube.FractionPosition);
                }

                if (String.Equals(arguments[0].StringValue, "Tray Name", StringComparison.InvariantCultureIgnoreCase))
                {
                    // Parts[0] is used as the tray part and Parts[1] as the position part, the
                    // same split the no-argument branch passes to FindTube.
                    string[] Parts = FractionTube.FractionPosition.SplitPosition();
                    return new ReportValue(Parts[0]);
                }

                if (String.Equals(arguments[0].StringValue, "Tray Position", StringComparison.InvariantCultureIgnoreCase))
                {
                    string[] Parts = FractionTube.FractionPosition.SplitPosition();
                    return new ReportValue(Parts[1]);
                }

                if (String.Equals(arguments[0].StringValue, "Tray", StringComparison.InvariantCultureIgnoreCase))
                {
                    return new ReportValue(FractionTube.FractionPosition);
                }

                return ReportUtilities.Error(FractionVariableResources.ERR_PARAMETER_UNKNOWNVALUE);
            }
            else
            {
                // The tube name is looked up with the flag set to true first, and the lookup is
                // repeated with false only when that finds nothing. If there is no tray
                // description or both lookups fail, the raw position is returned unchanged.
                string[] Parts = FractionTube.FractionPosition.SplitPosition();
                if (FractionTray != null)
                {
                    var Tube = FractionTray.FindTube(Parts[0], Parts[1], true);
                    if (Tube == null)
                    {
                        Tube = FractionTray.FindTube(Parts[0], Parts[1], false);
                    }
                    if (Tube != null)
                    {
                        return new ReportValue(Tube.Name);
                    }
                }
                return new ReportValue(FractionTube.FractionPosition);
            }

        }
        /// <summary>
        /// Reads an integer version from the first InstrumentSetup audit message whose device is
        /// "System" and whose property is "Version", all matched case-insensitively. The first
        /// element of that message's PropertyValue is converted to a string and parsed; for example
        /// "7" gives 7, while "7.2" fails int.TryParse and gives -1. A null tube and a missing
        /// message also give -1.
        /// </summary>
        internal static int GetChromeleonMajorVersion(FractionTubeInformation tube)
        {
            if (tube == null)
            {
                return -1;
            }
            var Messages = tube.Injection.AuditTrail.Messages.Where((AuditTrailMessage item) => 
                {
                    return (item.Category == AuditTrailMessageCategory.InstrumentSetup)
                           && (String.Equals(item.Device, "System", StringComparison.InvariantCultureIgnoreCase))
                           && (String.Equals(item.PropertyName, "Version", StringComparison.InvariantCultureIgnoreCase));
                }).ToList();

            if (Messages.Any())
            {
                string Version = Messages.First().PropertyValue.First().ToString(CultureInfo.CurrentCulture);
                int Result;
                if (int.TryParse(Version, out Result))
                {
                    return Result;
                }
            }
            return -1;
        }
        /// <summary>
        /// No null check on FractionPosition is needed here because the value is wrapped as it is.
        /// </summary>
        private ReportValue CalculatePosition()
        {
            if (FractionTube == null)
            {
                return new ReportValue(new FormulaEvaluationException(FractionVariableResources.ERR_NO_INJECTION));
            }

            return new ReportValue(FractionTube.FractionPosition);
        }

        private ReportValue CalculateStartTime()
        {
            if (FractionTube == null)
            {
                return new ReportValue(new FormulaEvaluationException(FractionVariableResources.ERR_NO_INJECTION));
            }

            // A missing start time becomes a can't-compute error named after the variable, not a
            // zero time; end time and volume below follow the same rule.
            if (FractionTube.FractionStartTime == null)
            {
                return ReportUtilities.CantComputeError("start_time");
            }

            return new ReportValue(FractionTube.FractionStartTime.Value);
        }

        private ReportValue CalculateEndTime()
        {
            if (FractionTube == null)
            {
                return new ReportValue(new FormulaEvaluationException(FractionVariableResources.ERR_NO_INJECTION));
            }

            if (FractionTube.FractionEndTime == null)
            {
                return ReportUtilities.CantComputeError("end_time");
            }

            return new ReportValue(FractionTube.FractionEndTime.Value);
        }

        private ReportValue CalculateVolume()
        {
            if (FractionTube == null)
            {
                return new ReportValue(new FormulaEvaluationException(FractionVariableResources.ERR_NO_INJECTION));
            }

            if (FractionTube.FractionVolume == null)
            {
                return ReportUtilities.CantComputeError("volume");
            }

            return new ReportValue(FractionTube.FractionVolume.Value);
        }

        private ReportValue CalculateMaxVolume()
        {
            if (FractionTube == null)
            {
                return new ReportValue(new FormulaEvaluationException(FractionVariableResources.ERR_NO_INJECTION));
            }

            // Unlike the other values, a missing maximum volume is not an error: it means no
            // limit, and the MAXVOLUME_UNLIMITED resource value is returned instead of a number.
            if (FractionTube.MaximumVolume == null)
            {
                return new ReportValue(FractionVariableResources.MAXVOLUME_UNLIMITED);
            }
            return new ReportValue(FractionTube.MaximumVolume.Value);
        }

        /// <summary>
        /// Counts the chromatogram's peaks that fall in the tube's time window. With no argument or
        /// "By Intersection", a peak counts when its span overlaps the window. With "By Maximum",
        /// only its apex must lie in the window.
        /// </summary>
        private ReportValue CalculateNumberOfPeaks(IReportVariableArguments arguments)
        {
            if (FractionTube == null)
            {
                return new ReportValue(new FormulaEvaluationException(FractionVariableResources.ERR_NO_INJECTION));
            }

            if (Chromatogram == null)
            {
                return ReportUtilities.Error(FractionVariableResources.ERR_NO_CHROMATOGRAM);
            }

            if (arguments.Count > 1)
            {
                return ReportUtilities.Error(FractionVariableResources.ERR_PARAMETER_COUNT);
            }

            if (arguments.Count == 1 && !arguments[0].IsString)
            {
                return ReportUtilities.Error(FractionVariableResources.ERR_PARAMETER_WRONG_TYPE);
            }

            NPeaksParameters.CountCriteria CountType;
            // When Count is 0, the short-circuit keeps arguments[0] from being read.
            if (arguments.Count == 0 || String.Equals(arguments[0].StringValue, "By Intersection", StringComparison.InvariantCultureIgnoreCase))
            {
                CountType = NPeaksParameters.CountCriteria.Intersection;
            }
            else if (String.Equals(arguments[0].StringValue, "By Maximum", StringComparison.InvariantCultureIgnoreCase))
            {
                CountType = NPeaksParameters.CountCriteria.Maximum;
            }
            else
            {
                return ReportUtilities.Error(FractionVariableResources.ERR_PARAMETER_UNKNOWNVALUE);
            }

            // Only the injection chromatogram is counted here; a channel choice exists only for
            // the "peak" variable.
            List<IPeak> tempList = FindPeakWithinFractionTube(Chromatogram.Peaks, CountType);

            return new ReportValue(tempList.Count);
        }

        // Keeps only the peaks that lie within the time window of the fraction tube.
        private List<IPeak> FindPeakWithinFractionTube(IEnumerable<IPeak> peakList, NPeaksParameters.CountCriteria countCriteria)
        {
            // Peaks keep their chromatogram order. The window times are nullable, so any
            // comparison against a missing time is false: in Maximum mode a missing start or end
            // time yields no peaks at all.
            List<IPeak> tempList = new List<IPeak>();
            foreach (IPeak peak in peakList)
            {
                // Example with a window of 2.0 to 3.0: a peak spanning 1.5 to 2.2 with apex 1.9 is
                // kept by Intersection but dropped by Maximum, since its apex lies before 2.0.
                if (countCriteria == NPeaksParameters.CountCriteria.Maximum)
                {
                    if (peak.ApexPoint.X >= FractionTube.FractionStartTime &&
                        peak.ApexPoint.X <= FractionTube.FractionEndTime)
                    {
                        tempList.Add(peak);
                    }
                }
                else
                {
                    // The three clauses mean the peak spans the window start, spans the window
                    // end, or lies wholly inside. When both times are present, together they
                    // accept any overlap, and an edge that only touches the window counts because
                    // the comparisons are inclusive.
                    if ((peak.StartPoint.X <= FractionTube.FractionStartTime && peak.EndPoint.X >= FractionTube.FractionStartTime) ||
                        (peak.StartPoint.X <= FractionTube.FractionEndTime && peak.EndPoint.X >= FractionTube.FractionEndTime) ||
                        (peak.StartPoint.X >= FractionTube.FractionStartTime && peak.EndPoint.X <= FractionTube.FractionEndTime))
                    {
                        tempList.Add(peak);
                    }
                }
            }
            return tempList;
        }

        /// <summary>
        /// Takes either a selection alone, applied to the injection chromatogram, or a channel name
        /// followed by a selection. Zero arguments or more than two give a parameter-count error;
        /// the type check just below passes with zero arguments, and the final else catches that
        /// case.
        /// </summary>
        private ReportValue GetPeakResultsCategory(IReportVariableArguments arguments)
        {
            if (Chromatogram == null)
            {
                return ReportUtilities.Error(FractionVariableResources.ERR_NO_CHROMATOGRAM);
            }

            if (arguments.Count > 0 && !arguments[0].IsString)
            {
                return ReportUtilities.Error(FractionVariableResources.ERR_PARAMETER_WRONG_TYPE);
            }

            string ChannelName;
            PeakParameters.PeakSelection? Selection;

            if (arguments.Count == 1)
            {
                ChannelName = null;

                // The first argument has to be the peak selection type.
                try
                {
                    // ParsePeakSelection reports unknown text by throwing ArgumentException, which
                    // is turned into an unknown-value error here. A null result is valid and means
                    // "Nearest".
                    Selection = this.ParsePeakSelection(arguments[0].StringValue);
                }
                catch (ArgumentException)
                {
                    return ReportUtilities.Error(FractionVariableResources.ERR_PARAMETER_UNKNOWNVALUE);
                }
            }
            else if (arguments.Count == 2)
            {
                // We were given both the channel name and the peak selection type
                // Check the second argument type.
                if (!arguments[1].IsString)
                {
                    return ReportUtilities.Error(FractionVariableResources.ERR_PARAMETER_WRONG_TYPE);
                }
                // The channel name's type was already checked before this branching, so only the
                // second argument needs checking here.
                ChannelName = arguments[0].StringValue;

                try
                {
                    Selection = this.ParsePeakSelection(arguments[1].StringValue);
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

            // An empty channel name selects the injection chromatogram, the same as passing only a
            // selection.
            IChromatogram ChromatogramToUse = FindChromatogram(ChannelName);
            if (ChromatogramToUse == null)
            {
                return ReportUtilities.CantComputeError("peak");
            }

            // FindPeak may return null when no peak qualifies, and that null is wrapped unchanged
            // in the PeakReportObject.
            IPeak PeakToUse = FindPeak(Selection, ChromatogramToUse);
            return new ReportValue(new Peak.PeakReportObject(PeakToUse, InjectionQuery, CustomFormulaSource));
        }

        /// <summary>
        /// Maps the selection text, compared case-insensitively, to a criterion. "Nearest" returns
        /// null, which FindPeak reads as "closest to the window centre", and any other unlisted
        /// text throws ArgumentException for the caller to catch.
        /// </summary>
        private PeakParameters.PeakSelection? ParsePeakSelection(string selection)
        {
            if (String.Equals(selection, "Nearest", StringComparison.InvariantCultureIgnoreCase))
            {
                return null;
            }

            if (String.Equals(selection, "By Width", StringComparison.InvariantCultureIgnoreCase))
            {
                return PeakParameters.PeakSelection.Width;
            }

            if (String.Equals(selection, "By Width 5%", StringComparison.InvariantCultureIgnoreCase))
            {
                return PeakParameters.PeakSelection.Width5;
            }

            if (String.Equals(selection, "By Width 10%", StringComparison.InvariantCultureIgnoreCase))
            {
                return PeakParameters.PeakSelection.Width10;
            }

            if (String.Equals(selection, "By Width 50%", StringComparison.InvariantCultureIgnoreCase))
            {
                return PeakParameters.PeakSelection.Width50;
            }

            if (String.Equals(selection, "By Height", StringComparison.InvariantCultureIgnoreCase))
            {
                return PeakParameters.PeakSelection.Height;
            }

            if (String.Equals(selection, "By Area", StringComparison.InvariantCultureIgnoreCase))
            {
                return PeakParameters.PeakSelection.Area;
            }

            // Not supported
            throw new ArgumentException();
        }

        /// <summary>
        /// A named channel is looked up in the injection's Signals by that name, and its
        /// chromatogram is used. An unknown name returns null, which the caller reports as can't
        /// compute "peak".
        /// </summary>
        private IChromatogram FindChromatogram(string channelName)
        {
            if (string.IsNullOrEmpty(channelName))
            {
                return Chromatogram; // The first argument is null, we use the injection chromatogram
            }

            if (FractionTube == null)
            {
                return null;
            }

            ISignal Signal;
            if (FractionTube.Injection.Signals.TryGetValue(channelName, out Signal))
            {
                return Signal.Chromatogram;
            }

            return null;
        }

        /// <summary>
        /// Candidates are always filtered by Intersection, whatever the selection, so a peak that
        /// only partly overlaps the window can still be chosen.
        /// </summary>
        private IPeak FindPeak(PeakParameters.PeakSelection? selection, IChromatogram chromatogram)
        {
            if (FractionTube == null)
            {
                return null;
            }

            List<IPeak> PeakInRange = this.FindPeakWithinFractionTube(chromatogram.Peaks, NPeaksParameters.CountCriteria.Intersection);

            if (!PeakInRange.Any())
            {
                return null;
            }

            double MiddleOfTheWindow;
            if (selection == null)
            {
                // The centre cannot be computed without both times, so the nearest-peak case
                // returns null when either one is missing.
                if (FractionTube.FractionStartTime == null || FractionTube.FractionEndTime == null)
                {
                    return null;
                }

                // We didn't specify any peak selection criteria. We search in the middle of the window.
                MiddleOfTheWindow = (FractionTube.FractionStartTime.Value + FractionTube.FractionEndTime.Value) / 2;
                // Example: with a window of 2.0 to 3.0 the centre is 2.5, so a peak with its apex
                // at 2.4 is chosen over one at 2.7.
                return FindNearestPeak(PeakInRange, MiddleOfTheWindow);
            }

            switch (selection.Value)
            {
                case PeakParameters.PeakSelection.Width:
                    return FindPeakWithGreatestWidth(PeakInRange);
                case PeakParameters.PeakSelection.Width5:
                    return FindPeakWithGreatestWidth5(PeakInRange);
                case PeakParameters.PeakSelection.Width10:
                    return FindPeakWithGreatestWidth10(PeakInRange);
                case PeakParameters.PeakSelection.Width50:
                    return FindPeakWithGreatestWidth50(PeakInRange);
                case PeakParameters.PeakSelection.Height:
                    return FindPeakWithGreatestHeight(PeakInRange);
                case PeakParameters.PeakSelection.Area:
                    return FindPeakWithGreatestArea(PeakInRange);
            }

            // Reached only for an enum value that has no case above.
            return null;
        }

        /// <summary>
        /// Uses a linear scan by apex distance. The strict comparison means a tie keeps the earlier
        /// peak, and an empty sequence returns null.
        /// </summary>
        private IPeak FindNearestPeak(IEnumerable<IPeak> peaks, double fractionCenter)
        {
            IPeak Result = null;
            double MinimunDistance = Double.MaxValue;
            double Distance;

            // Here we use direct search because our problem size is not going to be that large
            foreach (IPeak peak in peaks)
            {
                Distance = Math.Abs(peak.ApexPoint.X - fractionCenter);
                if (Distance < MinimunDistance)
                {
                    MinimunDistance = Distance;
                    Result = peak;
                }
            }
            return Result;
        }

        /// <summary>
        /// Width is the absolute distance between start and end. The running maximum starts at 0.0
        /// and uses a strict comparison, so zero-width peaks are never chosen, a tie keeps the
        /// earlier peak, and a set of only zero widths returns null.
        /// </summary>
        private IPeak FindPeakWithGreatestWidth(IEnumerable<IPeak> peaks)
        {
            IPeak Result = null;
            double CurrentMax = 0.0;
            double Width;

            foreach (IPeak peak in peaks)
            {
                Width = Math.Abs(peak.StartPoint.X - peak.EndPoint.X);
                if (Width > CurrentMax)
                {
                    CurrentMax = Width;
                    Result = peak;
                }
            }
            return Result;
        }

        private IPeak FindPeakWithGreatestWidth5(IEnumerable<IPeak> peaks)
        {
            IPeak Result = null;
            double CurrentMax = 0.0;
            double Width;

            foreach (IPeak peak in peaks)
            {
                // Peaks lacking either 5% point are skipped, so if none has both, the result is
                // null.
                if (peak.Left5PercentPoint != null && peak.Right5PercentPoint != null)
                {
                    Width = Math.Abs(peak.Left5PercentPoint.Value.X - peak.Right5PercentPoint.Value.X);
                    if (Width > CurrentMax)
                    {
                        CurrentMax = Width;
                        Result = peak;
                    }
                }
            }
            return Result;
        }

        private IPeak FindPeakWithGreatestWidth10(IEnumerable<IPeak> peaks)
        {
            IPeak Result = null;
            double CurrentMax = 0.0;
            double Width;

            foreach (IPeak peak in peaks)
            {
                // Peaks lacking either 10% point are skipped, and the first of equally wide peaks
                // wins.
                if (peak.Left10PercentPoint != null && peak.Right10PercentPoint != null)
                {
                    Width = Math.Abs(peak.Left10PercentPoint.Value.X - peak.Right10PercentPoint.Value.X);
                    if (Width > CurrentMax)
                    {
                        CurrentMax = Width;
                        Result = peak;
                    }
                }
            }
            return Result;
        }

        private IPeak FindPeakWithGreatestWidth50(IEnumerable<IPeak> peaks)
        {
            IPeak Result = null;
            double CurrentMax = 0.0;
            double Width;

            foreach (IPeak peak in peaks)
            {
                // Peaks lacking either 50% point are skipped, and the first of equally wide peaks
                // wins.
                if (peak.Left50PercentPoint != null && peak.Right50PercentPoint != null)
                {
                    Width = Math.Abs(peak.Left50PercentPoint.Value.X - peak.Right50PercentPoint.Value.X);
                    if (Width > CurrentMax)
                    {
                        CurrentMax = Width;
                        Result = peak;
                    }
                }
            }
            return Result;
        }

        /// <summary>
        /// Only a height above zero can be selected, so if every candidate's height is zero or
        /// negative, the result is null.
        /// </summary>
        private IPeak FindPeakWithGreatestHeight(IEnumerable<IPeak> peaks)
        {
            IPeak Result = null;
            double CurrentMax = 0.0;

            foreach (IPeak peak in peaks)
            {
                if (peak.Height > CurrentMax)
                {
                    CurrentMax = peak.Height;
                    Result = peak;
                }
            }
            return Result;
        }

        /// <summary>
        /// Only an area above zero can be selected, so a set of zero or negative areas returns
        /// null, and a tie keeps the earlier peak.
        /// </summary>
        private IPeak FindPeakWithGreatestArea(IEnumerable<IPeak> peaks)
        {
            IPeak Result = null;
            double CurrentMax = 0.0;

            foreach (IPeak peak in peaks)
            {
                if (peak.Area > CurrentMax)
                {
                    CurrentMax = peak.Area;
                    Result = peak;
                }
            }
            return Result;
        }
    }
}
