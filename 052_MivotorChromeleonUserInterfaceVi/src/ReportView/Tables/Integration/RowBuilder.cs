/*
 * Builds the rows of an integration report table in one of three modes chosen by Properties: one
 * row per fraction, one row per fraction tube, or peak rows. Peak rows are made per chromatogram
 * and merged across chromatograms by matching peak or peak identification, with MS quantitation
 * chromatograms (those with a TraceId) grouped per trace; additional fixed chromatograms only
 * attach peaks to existing rows and never open a row. Components and unidentified peak groups of
 * the processing methods that no row holds yet can be appended as rows without a peak. Rows are
 * then filtered by chromatogram linking against LinkTarget, and peak rows also by PeakFilter,
 * before a sort peak and, unless sorting by peak number, a sort value are computed. Properties,
 * ContextHelper, PeakFilter and ReportContext are read without null checks, so they must be set
 * before CreateRows runs; a null LinkTarget turns all linking filters off.
 */
using Mivotor.Chromeleon.Common.DataTypes;
using Mivotor.Chromeleon.Data;
using Mivotor.Chromeleon.Evaluation.ReportCategories.Fraction;
using Mivotor.Chromeleon.Functionality.DataItemUtilities;
using Mivotor.Chromeleon.Functionality.DataItemUtilities.AuditTrail;
using Mivotor.Chromeleon.RawData;
using Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.Frame;
using Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.ReportView.Tables.SharedClasses;
using Mivotor.Common.ReportFormula;
using System;
using System.Collections.Generic;
using System.Linq;
using Mivotor.Chromeleon.Evaluation.ReportCategories.Peak;
using Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.Frame.ContextData;
using Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.Frame.GroupingReportObjects;

namespace Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.ReportView.Tables.Integration
{
    /// <summary>
    /// Holds no state of its own beyond the properties below; each CreateRows call builds a fresh
    /// list of rows from them.
    /// </summary>
    internal class RowBuilder
    {
        /// <summary>
        /// Selects the table mode, the channel selection, the chromatogram link settings and the
        /// sort settings that CreateRows and its helpers read.
        /// </summary>
        public IntegrationReportTableProperties Properties { get; set; }

        public DataPresentationContextHelper ContextHelper { get; set; }

        /// <summary>
        /// Re-prepared with each row's SortPeak when sort values are computed, and the source of
        /// the injection used to resolve a fixed channel macro.
        /// </summary>
        public IntegrationReportTableContext ReportContext { get; set; }

        public Frame.IDataPresentationEnvironment Environment { get; set; }

        /// <summary>
        /// When null, each IsIncludedByChromatogramLinking overload returns true, so linking
        /// filters nothing.
        /// </summary>
        public ILinkTarget LinkTarget { get; set; }

        public PeakFilter PeakFilter { get; set; }

        /// <summary>
        /// Handed to every peak row and identification row created here; fraction and tube rows use
        /// a different constructor without it.
        /// </summary>
        public List<IInjection> TableInjections { get; set; }

        /// <summary>
        /// chmRef is the chromatogram for the main peak of tube rows and the reference for sort
        /// peak search; chromatograms supply the table peaks; additionalFixedChromatograms only
        /// ever add AdditionalPeaks to rows opened by the other chromatograms.
        /// </summary>
        public List<IntegrationReportTableRow> CreateRows(ChromatogramReference chmRef, IList<ChromatogramReference> chromatograms, IList<ChromatogramReference> additionalFixedChromatograms = null)
        {
            List<IntegrationReportTableRow> rows;
            // Fraction and tube tables skip the peak filter and all sorting steps below; their
            // rows keep the order in which they were built.
            if (Properties.IsFractionTable)
            {
                rows = BuildFractionRows(chromatograms, additionalFixedChromatograms);
                rows = FilterFractionRows(rows).ToList();
            }
            else if (Properties.IsTubeTable)
            {
                rows = BuildFractionTubeRows(chmRef, chromatograms, additionalFixedChromatograms);
                rows = FilterTubeRows(rows).ToList();
            }
            else
            {
                // Starts empty; outside integration table mode nothing is consolidated, so the
                // table then holds only the not-detected component and peak group rows added
                // below.
                rows = new List<IntegrationReportTableRow>();

                if (Properties.IsIntegrationTableMode)
                {
                    //Consolidate chromatograms that have MS quantitation chromatograms
                    var msQuantitationChromatograms = chromatograms.Where(chm => chm.Channel.TraceId.HasValue);
                    // Stays null when no additional chromatograms are given. Both Where sequences
                    // are lazy and are re-evaluated each time they are enumerated.
                    var additionalMsQuantitationChromatograms = additionalFixedChromatograms?.Where(chm => chm.Channel.TraceId.HasValue);

                    // MS quantitation chromatograms go first, so the non-MS chromatograms
                    // consolidated next can attach their peaks to rows started by an MS
                    // chromatogram.
                    if (msQuantitationChromatograms.Any())
                    {
                        ConsolidateAllMsQuantitationChromatograms(rows, msQuantitationChromatograms, addToTablePeaks: true);
                        // Additional MS chromatograms are only looked at when the main list had at
                        // least one MS chromatogram; with addToTablePeaks false they only add
                        // AdditionalPeaks to rows already present.
                        if (additionalMsQuantitationChromatograms != null && additionalMsQuantitationChromatograms.Any())
                        {
                            ConsolidateAllMsQuantitationChromatograms(rows, additionalMsQuantitationChromatograms, addToTablePeaks: false);
                        }
                    }

                    //Consolidate all chromatograms that do not have MS quantitation chromatograms
                    ConsolidateAll(rows, chromatograms.Except(msQuantitationChromatograms), addToTablePeaks: true);
                    // The Except below is only reached when additionalFixedChromatograms is
                    // non-null, in which case additionalMsQuantitationChromatograms is non-null as
                    // well.
                    if (additionalFixedChromatograms != null && additionalFixedChromatograms.Any())
                    {
                        ConsolidateAll(rows, additionalFixedChromatograms.Except(additionalMsQuantitationChromatograms), addToTablePeaks: false);
                    }
                }

                // Passing the current rows lets the helper skip every identification that already
                // appears in some row's table peaks.
                if (PeakFilter.IncludeComponentTable)
                {
                    rows.AddRange(GetNotDetectedComponentRows(rows, chromatograms));
                }

                // Runs after the component rows were added, so identifications from those rows
                // count as known too.
                if (PeakFilter.IncludeUnidentifiedPeakGroupTable)
                {
                    rows.AddRange(GetNotDetectedUnidentifiedPeakGroupRows(rows, chromatograms));
                }

                // FilterPeakRows returns new row objects, so the sort peak search and sort values
                // must come after it to land on the rows that are returned.
                rows = FilterPeakRows(rows).ToList();
                // ComputeSortValues reads the SortPeak set here, so this order is required.
                SearchSortPeaks(chmRef, rows);
                ComputeSortValues(rows);
            }

            return rows;
        }

        /// <summary>
        /// A tube survives when linking includes it and it lies within a relevant fraction;
        /// ShowTubesOutsideFractions lets tubes outside every fraction through as well.
        /// </summary>
        private IEnumerable<IntegrationReportTableRow> FilterTubeRows(IEnumerable<IntegrationReportTableRow> rows)
        {
            // Collected once, when enumeration starts, and then reused for every tube.
            var fractions = GetRelevantFractionInformations();
            foreach (var row in rows)
            {
                if (!IsIncludedByChromatogramLinking(row.FractionTube))
                    continue;

                if (!IsWithinFraction(row.FractionTube, fractions) && !Properties.ShowTubesOutsideFractions)
                    continue;

                yield return row;
            }
        }

        /// <summary>
        /// With overlay linking active and overlay data available, fractions come from each overlay
        /// item's injection and channel; in all other cases they come from the current injection.
        /// </summary>
        private IList<FractionInformation> GetRelevantFractionInformations()
        {
            var fractions = new List<FractionInformation>();

            bool isLinkingByOverlays = false;
            // Overlay fractions are only gathered when a link target exists and linking by
            // overlays is switched on.
            if (LinkTarget != null && Properties.ChromatogramLinkSettings.IsLinkingActivated && Properties.ChromatogramLinkSettings.LinkByChromatogramOverlays)
            {
                var overlayData = ContextHelper.GetCurrentChromatogramOverlays(LinkTarget);
                if (overlayData != null && overlayData.Items != null)
                {
                    // Set as soon as the overlay data has an item list, even if no item yields
                    // fractions, so the current-injection fallback below is then skipped and the
                    // result may be empty.
                    isLinkingByOverlays = true;
                    foreach (var itemHint in overlayData.Items)
                    {
                        // Items without a hint or overlay item contribute nothing.
                        if (itemHint == null || itemHint.OverlayItem == null)
                            continue;

                        // data region should be ignored
                        if (overlayData.HasFixedChannelSpecified && itemHint.OverlayItem.OverlayType == ChromatogramOverlayItemType.CurrentChromatogram)
                            continue;

                        // An overlay item without its own injection stands for the current sample.
                        // The current chromatogram item stands for the current channel.
                        var injection = itemHint.OverlayItem.Injection != null ? itemHint.OverlayItem.Injection : ContextHelper.CurrentSample;
                        string channelName = itemHint.OverlayItem.OverlayType == ChromatogramOverlayItemType.CurrentChromatogram ? ContextHelper.CurrentChannelName : itemHint.OverlayItem.ChannelName;
                        // A null result means this injection and channel have no fraction
                        // collection information and adds nothing.
                        FractionCollectionInformation information = AuditTrailUtilities.EvaluateFractionCollectionInformation(injection, channelName);
                        if (information != null)
                        {
                            fractions.AddRange(information.FractionInformations);
                        }
                    }
                }
            }

            // Fallback used when there is no link target, overlay linking is off, or no overlay
            // item list exists.
            if (!isLinkingByOverlays)
            {
                FractionCollectionInformation information = ContextHelper.GetFractionCollectionInformationOfCurrentInjection();
                if (information != null)
                {
                    fractions.AddRange(information.FractionInformations);
                }
            }
            return fractions;
        }

        /// <summary>
        /// Fractions only pass through the linking filter; there is no PeakFilter step for them.
        /// </summary>
        private IEnumerable<IntegrationReportTableRow> FilterFractionRows(IEnumerable<IntegrationReportTableRow> rows)
        {
            foreach (var row in rows)
            {
                if (!IsIncludedByChromatogramLinking(row.Fraction))
                    continue;

                yield return row;
            }
        }

        /// <summary>
        /// Linear scan; a null or empty fraction list returns false, so the tube counts as outside
        /// all fractions.
        /// </summary>
        private bool IsWithinFraction(FractionTubeInformation tube, IList<FractionInformation> fractions)
        {
            if (fractions == null || !fractions.Any())
                return false;

            foreach (var fraction in fractions)
            {
                if (fraction.ContainsFractionTube(tube))
                    return true;
            }

            return false;
        }

        /// <summary>
        /// The multiple peak selection check decides alone when it applies; the zoom area check
        /// only runs otherwise, and with neither active every tube passes.
        /// </summary>
        private bool IsIncludedByChromatogramLinking(FractionTubeInformation tube)
        {
            if (LinkTarget == null || !Properties.ChromatogramLinkSettings.IsLinkingActivated)
                return true;

            if (Properties.ChromatogramLinkSettings.LinkByMultiplePeakSelection && ContextHelper.HasMultipleSelectedPeaks())
            {
                var peaks = ContextHelper.CurrentMultiPeakSelection.GetSelectedPeaks(ContextHelper.CurrentChromatogram);
                // The current peak counts as selected too; null peaks are skipped by
                // FindPeaksOfTube.
                peaks.Add(ContextHelper.CurrentPeak);
                // The tube is kept as soon as one selected peak overlapping it passes the link
                // target's peak filter.
                var peaksOfTube = FindPeaksOfTube(peaks, tube);
                foreach (var peakOfTube in peaksOfTube)
                {
                    if (ContextHelper.IsPeakFiltered(peakOfTube, LinkTarget, true))
                    {
                        return true;
                    }
                }
                return false;
            }

            // A missing zoom area lets the tube through.
            if (Properties.ChromatogramLinkSettings.LinkByChromatogramZoomArea)
            {
                var zoomedArea = ContextHelper.GetCurrentChromatogramZoomArea(LinkTarget);
                if (zoomedArea != null)
                {
                    // Keeps tubes whose time range overlaps the zoom area. Example: zoom 2.0 to
                    // 3.0 and tube 2.8 to 3.4 gives 3.0 >= 2.8 and 2.0 <= 3.4, so the tube is
                    // kept; a tube lacking a start or end time is dropped whenever a zoom area
                    // exists.
                    if (!tube.FractionStartTime.HasValue || zoomedArea.RetTimeEnd < tube.FractionStartTime.Value ||
                        !tube.FractionEndTime.HasValue || zoomedArea.RetTimeStart > tube.FractionEndTime.Value)
                    {
                        return false;
                    }
                    return true;
                }
            }
            return true;
        }

        /// <summary>
        /// Same rules as the tube overload, applied to a whole fraction's time range.
        /// </summary>
        private bool IsIncludedByChromatogramLinking(FractionInformation fraction)
        {
            if (LinkTarget == null || !Properties.ChromatogramLinkSettings.IsLinkingActivated)
                return true;

            if (Properties.ChromatogramLinkSettings.LinkByMultiplePeakSelection && ContextHelper.HasMultipleSelectedPeaks())
            {
                var peaks = ContextHelper.CurrentMultiPeakSelection.GetSelectedPeaks(ContextHelper.CurrentChromatogram);
                peaks.Add(ContextHelper.CurrentPeak);
                var peaksOfFraction = FindPeaksOfFraction(peaks, fraction);
                foreach (var peakOfFraction in peaksOfFraction)
                {
                    if (ContextHelper.IsPeakFiltered(peakOfFraction, LinkTarget, true))
                    {
                        return true;
                    }
                }
                return false;
            }

            if (Properties.ChromatogramLinkSettings.LinkByChromatogramZoomArea)
            {
                var zoomedArea = ContextHelper.GetCurrentChromatogramZoomArea(LinkTarget);
                if (zoomedArea != null)
                {
                    // Example: zoom 5.0 to 6.0 and fraction 6.5 to 7.0 gives RetTimeEnd 6.0 < 6.5,
                    // so the fraction is excluded.
                    if (!fraction.FractionStartTime.HasValue || zoomedArea.RetTimeEnd < fraction.FractionStartTime.Value ||
                        !fraction.FractionEndTime.HasValue || zoomedArea.RetTimeStart > fraction.FractionEndTime.Value)
                    {
                        return false;
                    }
                    return true;
                }
            }
            return true;
        }

        /// <summary>
        /// Yields each non-null peak whose start-to-end X range overlaps the tube; a null peak list
        /// or tube yields nothing.
        /// </summary>
        private IEnumerable<IPeak> FindPeaksOfTube(IEnumerable<IPeak> peaks, FractionTubeInformation tube)
        {
            if (peaks != null && tube != null)
            {
                foreach (var peak in peaks)
                {
                    if (peak == null)
                        continue;
                    // The clauses cover a peak spanning the tube start, spanning the tube end, or
                    // lying inside the tube. Example: peak 1.0 to 1.5 and tube 1.2 to 2.0 spans
                    // the start. A null tube time makes each comparison with it false under lifted
                    // nullable operators.
                    if ((peak.StartPoint.X <= tube.FractionStartTime && peak.EndPoint.X >= tube.FractionStartTime) ||
                        (peak.StartPoint.X <= tube.FractionEndTime && peak.EndPoint.X >= tube.FractionEndTime) ||
                        (peak.StartPoint.X >= tube.FractionStartTime && peak.EndPoint.X <= tube.FractionEndTime))
                        yield return peak;
                }
            }
        }

        /// <summary>
        /// Same overlap test as FindPeaksOfTube, against a fraction's start and end times.
        /// </summary>
        private IEnumerable<IPeak> FindPeaksOfFraction(IEnumerable<IPeak> peaks, FractionInformation fraction)
        {
            if (peaks != null && fraction != null)
            {
                foreach (var peak in peaks)
                {
                    if (peak == null)
                        continue;
                    if ((peak.StartPoint.X <= fraction.FractionStartTime && peak.EndPoint.X >= fraction.FractionStartTime) ||
                        (peak.StartPoint.X <= fraction.FractionEndTime && peak.EndPoint.X >= fraction.FractionEndTime) ||
                        (peak.StartPoint.X >= fraction.FractionStartTime && peak.EndPoint.X <= fraction.FractionEndTime))
                        yield return peak;
                }
            }
        }

        /// <summary>
        /// Rebuilds each row from only those table peaks that pass both linking and PeakFilter; the
        /// first passing peak creates the new row and later ones are appended, and a row with no
        /// passing peak is dropped.
        /// </summary>
        private IEnumerable<IntegrationReportTableRow> FilterPeakRows(IEnumerable<IntegrationReportTableRow> rows)
        {
            //Filter peaks regarding chromatogram linking
            foreach (var row in rows)
            {
                // A new row is needed because its leading peak can differ from the original when
                // the original's first peak is filtered out.
                IntegrationReportTableRow newRow = null;
                foreach (var tablePeak in row.TablePeaks)
                {
                    if (IsIncludedByChromatogramLinking(tablePeak) && PeakFilter.IsIncluded(tablePeak))
                    {
                        if (newRow == null)
                        {
                            // The identification-row flag of the source row is kept.
                            newRow = new IntegrationReportTableRow(TableInjections, tablePeak, row.IsPeakIdentificationRow);
                        }
                        else
                        {
                            newRow.TablePeaks.Add(tablePeak);
                        }
                    }
                }

                if (newRow != null)
                {
                    // Additional peaks are copied without filtering.
                    newRow.AdditionalPeaks.AddRange(row.AdditionalPeaks);
                    yield return newRow;
                }
            }
        }

        /// <summary>
        /// A row peak with a peak is judged by that peak; otherwise one whose identification is an
        /// IComponent is judged by the component; anything else, or no link target, passes.
        /// </summary>
        private bool IsIncludedByChromatogramLinking(RowPeak rowPeak)
        {
            if (LinkTarget != null)
            {
                IPeak peak = rowPeak.Peak;
                IComponent component = rowPeak.Identification as IComponent;
                if (peak != null)
                {
                    return ContextHelper.IsPeakFiltered(peak, LinkTarget, true);
                }
                if (component != null)
                {
                    return ContextHelper.IsComponentFiltered(component, LinkTarget, true);
                }
            }
            return true;
        }

        /// <summary>
        /// Each chromatogram is matched against the target list as it grows, so the order of
        /// chromatograms matters: with an empty target the first chromatogram's rows all become new
        /// rows, and later ones attach to them.
        /// </summary>
        private void ConsolidateAll(List<IntegrationReportTableRow> target, IEnumerable<ChromatogramReference> chromatograms, bool addToTablePeaks)
        {
            if (chromatograms != null)
            {
                foreach (var chm in chromatograms)
                {
                    // GetPeakRows is lazy, so ToList fixes the source rows before Consolidate
                    // walks them twice.
                    var newRows = Consolidate(target, chm, GetPeakRows(chm.Chromatogram).ToList(), addToTablePeaks);
                    // With addToTablePeaks false Consolidate returns no new rows, so nothing is
                    // added either way.
                    if (addToTablePeaks)
                        target.AddRange(newRows);
                }
            }
        }

        /// <summary>
        /// Without addToTablePeaks every chromatogram only attaches its peaks to the existing rows.
        /// Otherwise the first chromatogram of each TraceId adds all its rows as they are. Later
        /// chromatograms of the same trace are matched only against that trace's rows. Their new
        /// rows are added to both lists, so the trace's row set stays complete.
        /// </summary>
        private void ConsolidateAllMsQuantitationChromatograms(List<IntegrationReportTableRow> target, IEnumerable<ChromatogramReference> chromatograms, bool addToTablePeaks)
        {
            if (chromatograms != null)
            {
                //Build groups of chromatograms by MS quantitation traces
                //To build the table properly we can handle it like multiple
                //processing methods.
                var processedChannels = new Dictionary<Guid, List<IntegrationReportTableRow>>();
                // Maps each TraceId to the rows of that trace seen so far.
                foreach (var chm in chromatograms)
                {
                    var rows = GetPeakRows(chm.Chromatogram).ToList();
                    // Value is read unchecked; CreateRows only passes chromatograms whose TraceId
                    // has a value.
                    Guid key = chm.Channel.TraceId.Value;
                    // Additional chromatograms are matched against the whole target list, not one
                    // trace's rows.
                    if (!addToTablePeaks)
                    {
                        ConsolidateMsQuantiationPeakRows(target, chm, rows, addToTablePeaks);
                    }
                    else if (!processedChannels.ContainsKey(key))
                    {
                        target.AddRange(rows);
                        // The same list object is stored, so rows appended to it later keep the
                        // trace's entry current.
                        processedChannels.Add(key, rows);
                    }
                    else
                    {
                        // Rows of other traces are not candidates, so equal identifications on
                        // different traces stay in separate rows.
                        var targetRows = processedChannels[key];
                        var newRows = ConsolidateMsQuantiationPeakRows(targetRows, chm, rows, addToTablePeaks);
                        if (addToTablePeaks)
                        {
                            target.AddRange(newRows);
                            targetRows.AddRange(newRows);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Gets the all the peak rows of the given chromatogram.
        /// </summary>
        private IEnumerable<IntegrationReportTableRow> GetPeakRows(IChromatogram chromatogram)
        {
            // A null chromatogram yields no rows.
            if (chromatogram != null)
            {
                // One reference is shared by all rows of this chromatogram.
                var chmRef = new ChromatogramReference(chromatogram);
                foreach (var peak in chromatogram.Peaks)
                {
                    // Each row starts from one peak with that peak's assigned identification and
                    // is never an identification-only row.
                    var row = new IntegrationReportTableRow(TableInjections, new RowPeak(chmRef, peak, peak.AssignedPeakIdentification), false);
                    yield return row;
                }
            }
        }

        /// <summary>
        /// First pass: each target row picks at most one source row; when several targets pick the
        /// same source row, the one whose apex lies nearest wins. Second pass: a matched source row
        /// gives its table peaks to the winning target, as table peaks or as additional peaks; an
        /// unmatched one becomes a new row only when addToTablePeaks is true, and is otherwise
        /// dropped. Targets that lose the contest receive nothing from this chromatogram.
        /// </summary>
        private static List<IntegrationReportTableRow> Consolidate(List<IntegrationReportTableRow> targetRows, ChromatogramReference chromatogram, List<IntegrationReportTableRow> sourceRows, bool addToTablePeaks)
        {
            var newRows = new List<IntegrationReportTableRow>();

            // Keyed by source row, valued by the target currently holding it.
            var alreadyGroupedTargets = new Dictionary<IntegrationReportTableRow, IntegrationReportTableRow>();
            foreach (var target in targetRows)
            {
                var match = FindMatchingRow(target, chromatogram, sourceRows);
                if (match != null)
                {
                    IntegrationReportTableRow groupedTarget;
                    // Example: targets A (apex 2.10) and B (apex 2.30) both match source S (apex
                    // 2.25); A takes S first, then B's distance 0.05 beats A's 0.15, so B keeps S.
                    if (alreadyGroupedTargets.TryGetValue(match, out groupedTarget))
                    {
                        //Only peak rows are grouped by time difference
                        if (groupedTarget.Peak != null && match.Peak != null && target.Peak != null)
                        {
                            // The distance test needs peaks on all three rows; if any is missing,
                            // the first target to claim the source row keeps it.
                            double diffOld = GetTimeDifference(groupedTarget, match);
                            double diffNew = GetTimeDifference(target, match);
                            // Strict comparison, so on equal distance the earlier target keeps the
                            // match.
                            if (diffNew < diffOld)
                            {
                                alreadyGroupedTargets[match] = target;
                            }
                        }
                    }
                    else
                    {
                        alreadyGroupedTargets[match] = target;
                    }
                }
            }

            foreach (var row in sourceRows)
            {
                IntegrationReportTableRow matchingTarget;
                if (alreadyGroupedTargets.TryGetValue(row, out matchingTarget))
                {
                    if (addToTablePeaks)
                    {
                        matchingTarget.TablePeaks.AddRange(row.TablePeaks);
                    }
                    else
                    {
                        // Additional chromatograms feed the matching target's AdditionalPeaks,
                        // which the peak filter later copies without filtering.
                        matchingTarget.AdditionalPeaks.AddRange(row.TablePeaks);
                    }
                }
                else if (addToTablePeaks)
                {
                    // Returned to the caller, who decides which lists the new rows join.
                    newRows.Add(row);
                }
            }

            return newRows;
        }

        /// <summary>
        /// Consolidates the MS quantiation chromatogram reference.
        /// Eventhough all processing methods are grouped separately, peaks are grouped on consolidation.
        /// This is done by time distance based. Only peaks in the nearest time distance are added.
        /// </summary>
        private static List<IntegrationReportTableRow> ConsolidateMsQuantiationPeakRows(List<IntegrationReportTableRow> targetRows, ChromatogramReference chromatogram, List<IntegrationReportTableRow> sourceRows, bool addToTablePeaks)
        {
            // Uses the same matching as any other chromatogram; the caller restricts targetRows to
            // one trace's rows.
            return Consolidate(targetRows, chromatogram, sourceRows, addToTablePeaks);
        }

        /// <summary>
        /// Computes the time distance between the two given rows.
        /// </summary>
        private static double GetTimeDifference(IntegrationReportTableRow rowA, IntegrationReportTableRow rowB)
        {
            // Both rows must have a Peak. Example: apexes at X 4.2 and 4.5 give about 0.3.
            var pointA = rowA.Peak.ApexPoint;
            return Math.Abs(pointA.X - rowB.Peak.ApexPoint.X);
        }

        /// <summary>
        /// Finds the source row that matches one target row; the first qualifying source row wins.
        /// </summary>
        private static IntegrationReportTableRow FindMatchingRow(IntegrationReportTableRow row, ChromatogramReference sourceChmRef, IEnumerable<IntegrationReportTableRow> source)
        {
            // Peak rows first try the peak search on the source chromatogram; identification-only
            // rows go straight to the identification match below.
            if (row.IsPeakIdentificationRow == false)
            {
                var searchedPeak = PeakSearch.SearchAssociatedPeakOnChromatogram(sourceChmRef, row.Peak, row.PeakIdentification);
                if (searchedPeak != null)
                {
                    // Interface equality here is reference equality; if the found peak has no
                    // source row, null is returned without trying the identification match.
                    return source.FirstOrDefault(r => r.Peak == searchedPeak.Peak);
                }

                // A null identification is not an IComponent either, so a peak row without an
                // identification can only match through the peak search.
                if (row.PeakIdentification is IComponent == false)
                {
                    return null; //If row.Peak and row.PeakIdentification do not match, there is no chance to find a coresponding row, because assigend compound doesn't match the peak
                }
            }

            return source.FirstOrDefault(r => RepresentSameIdentification(r.PeakIdentification, row.PeakIdentification));
        }

        /// <summary>
        /// Reverse direction: scans target rows for one matching a single source row under the same
        /// rules, returning the first hit or null.
        /// </summary>
        private static IntegrationReportTableRow FindMatchingRow(IEnumerable<IntegrationReportTableRow> targets, ChromatogramReference sourceChmRef, IntegrationReportTableRow source)
        {
            foreach (var target in targets)
            {
                if (target.IsPeakIdentificationRow == false)
                {
                    var searchedPeak = PeakSearch.SearchAssociatedPeakOnChromatogram(sourceChmRef, target.Peak, target.PeakIdentification);
                    if (searchedPeak != null && searchedPeak.Peak == source.Peak)
                    {
                        return target;
                    }

                    if (target.PeakIdentification is IComponent == false)
                    {
                        continue; //If row.Peak and row.PeakIdentification do not match, there is no chance to find a coresponding row, because assigend compound doesn't match the peak
                    }
                }

                // Reached for identification-only targets and for component-identified targets
                // whose peak search did not land on the source peak.
                if (RepresentSameIdentification(source.PeakIdentification, target.PeakIdentification))
                {
                    return target;
                }
            }
            return null;
        }

        /// <summary>
        /// Two nulls, or the same object, count as the same; otherwise both CopiedId and the name
        /// value must be equal, with the names compared ordinally and case-sensitively.
        /// </summary>
        private static bool RepresentSameIdentification(IPeakIdentification identification1, IPeakIdentification identification2)
        {
            if (ReferenceEquals(identification1, identification2))
                return true;
            if (identification1 == null || identification2 == null)
                return false;

            return identification1.CopiedId == identification2.CopiedId &&
                   string.Equals(identification1.Name.Value, identification2.Name.Value);
        }

        /// <summary>
        /// Yields one identification-only row for each component in the chromatograms' processing
        /// methods that no row holds yet and whose channel is relevant for the table.
        /// </summary>
        private IEnumerable<IntegrationReportTableRow> GetNotDetectedComponentRows(IEnumerable<IntegrationReportTableRow> rows, IEnumerable<ChromatogramReference> chromatograms)
        {
            var processingMethods = ChromatogramReference.GetProcessingMethods(chromatograms);
            // Built once, before the first row is yielded, from the table peaks of the rows passed
            // in.
            HashSet<Guid> knownPeakIdentifications = GetKnownPeakIdentificationIds(rows);

            foreach (var processingMethod in processingMethods)
            {
                foreach (var component in processingMethod.Components)
                {
                    if (!PeakFilter.IncludePeptideComponents && component.Charge.Value == null)
                        continue;
                    if (!IsChannelRelevantForTable(component.Channel))
                        continue;
                    // HashSet.Add returns false for a known Id, so a component already in the
                    // table, or one met again in a later processing method, yields no row.
                    if (!knownPeakIdentifications.Add(component.Id))
                        continue;

                    // Passed as an identification row, so consolidation matches it only by
                    // identification.
                    var row = new IntegrationReportTableRow(TableInjections, new RowPeak(component), true);
                    yield return row;
                }
            }
        }

        /// <summary>
        /// Same as the component rows, for unidentified peak groups, with no charge filter.
        /// </summary>
        private IEnumerable<IntegrationReportTableRow> GetNotDetectedUnidentifiedPeakGroupRows(IEnumerable<IntegrationReportTableRow> rows, IEnumerable<ChromatogramReference> chromatograms)
        {
            var processingMethods = ChromatogramReference.GetProcessingMethods(chromatograms);
            HashSet<Guid> knownPeakIdentifications = GetKnownPeakIdentificationIds(rows);

            foreach (var processingMethod in processingMethods)
            {
                foreach (var peakGroup in processingMethod.UnidentifiedPeakGroups)
                {
                    // A peak group without a channel is never relevant for the table.
                    if (!IsChannelRelevantForTable(peakGroup.Channel))
                        continue;
                    if (!knownPeakIdentifications.Add(peakGroup.Id))
                        continue;

                    var row = new IntegrationReportTableRow(TableInjections, new RowPeak(peakGroup), true);
                    yield return row;
                }
            }
        }

        /// <summary>
        /// Creates a hash set with all known peak identifications in the table.
        /// This is used to add not detected components/peak groups.
        /// </summary>
        private static HashSet<Guid> GetKnownPeakIdentificationIds(IEnumerable<IntegrationReportTableRow> rows)
        {
            // Only TablePeaks count, so an identification that appears only among AdditionalPeaks
            // still gets a not-detected row.
            var known = new HashSet<Guid>();
            foreach (var row in rows)
            {
                foreach (var peak in row.TablePeaks)
                {
                    var identification = peak.Identification;
                    if (identification != null)
                    {
                        known.Add(identification.Id);
                    }
                }
            }
            return known;
        }

        /// <summary>
        /// One row per tube of the current injection's fraction collection; no information or no
        /// tubes gives an empty list.
        /// </summary>
        private List<IntegrationReportTableRow> BuildFractionTubeRows(ChromatogramReference chmRef, IList<ChromatogramReference> chromatograms, IList<ChromatogramReference> additionalFixedChromatograms)
        {
            List<IntegrationReportTableRow> rows = new List<IntegrationReportTableRow>();

            FractionCollectionInformation information = ContextHelper.GetFractionCollectionInformationOfCurrentInjection();
            if (information == null || !information.HasAnyTubes)
                return rows;

            foreach (var tube in information.TubeInformations)
            {
                //row
                RowPeak rowPeak = CreateRowPeakForTube(tube, chmRef);
                // The main row peak is the peak nearest the tube on chmRef and may be null when
                // none is found.
                IntegrationReportTableRow row = new IntegrationReportTableRow(tube, null, rowPeak);

                //table peaks
                foreach (var chm in chromatograms)
                {
                    // Chromatograms without a nearest peak for this tube add no table peak.
                    rowPeak = CreateRowPeakForTube(tube, chm);
                    if (rowPeak != null)
                    {
                        row.TablePeaks.Add(rowPeak);
                    }
                }

                //additional peaks
                if (additionalFixedChromatograms != null)
                {
                    // Additional fixed chromatograms only add AdditionalPeaks.
                    foreach (var chm in additionalFixedChromatograms)
                    {
                        rowPeak = CreateRowPeakForTube(tube, chm);
                        if (rowPeak != null)
                        {
                            row.AdditionalPeaks.Add(rowPeak);
                        }
                    }
                }

                rows.Add(row);
            }
            return rows;
        }

        /// <summary>
        /// Chooses where fraction information comes from in this order: overlay linking, all
        /// channels, the fixed channel, then the current channel.
        /// </summary>
        private List<IntegrationReportTableRow> BuildFractionRows(IList<ChromatogramReference> chromatograms, IList<ChromatogramReference> additionalFixedChromatograms)
        {
            List<IntegrationReportTableRow> rows = new List<IntegrationReportTableRow>();

            // An absent Properties yields an empty list.
            if (Properties == null)
                return rows;

            List<FractionCollectionInformation> informations;
            if (Properties.ChromatogramLinkSettings.IsLinkingActivated && Properties.ChromatogramLinkSettings.LinkByChromatogramOverlays)
            {
                informations = GetFractionInformationOfChannelsShownInChromatogram();
            }
            else if (Properties.ChannelSelection.Mode == TableChannelSelectionMode.AllChannels)
            {
                informations = GetFractionInformationOfAllChannels();
            }
            else if (Properties.ChannelSelection.Mode == TableChannelSelectionMode.FixedChannel)
            {
                informations = GetFractionInformationOfFixedChannel();
            }
            else
            {
                informations = GetFractionInformationOfCurrentChannel();
            }

            // Example: if the overlay channels and the current channel both report a fraction with
            // the same FractionID, only the first row built for it is kept.
            foreach (var information in informations)
            {
                // Each information's channel is read on the current sample, and that reference
                // supplies the main row peak.
                var chmRef = new ChromatogramReference(ContextHelper.CurrentSample, information.ChannelName);
                foreach (var fraction in information.FractionInformations)
                {
                    //row
                    RowPeak rowPeak = CreateRowPeakForFraction(fraction, chmRef);
                    // The row points at the fraction's first tube, or null when it has none.
                    IntegrationReportTableRow row = new IntegrationReportTableRow(fraction.TubeInformations.FirstOrDefault(), fraction, rowPeak);

                    //table peaks
                    foreach (var chm in chromatograms)
                    {
                        rowPeak = CreateRowPeakForFraction(fraction, chm);
                        if (rowPeak != null)
                        {
                            row.TablePeaks.Add(rowPeak);
                        }
                    }

                    //additional peaks
                    if (additionalFixedChromatograms != null)
                    {
                        foreach (var chm in additionalFixedChromatograms)
                        {
                            rowPeak = CreateRowPeakForFraction(fraction, chm);
                            if (rowPeak != null)
                            {
                                row.AdditionalPeaks.Add(rowPeak);
                            }
                        }
                    }

                    //do not add duplicates to the table rows even if peaks are different since we just need one row 
                    if (!rows.Any(r => r.Fraction.FractionID.Equals((fraction).FractionID)))
                    {
                        // Each duplicate row is still fully built before this check discards it.
                        rows.Add(row);
                    }
                }
            }
            return rows;
        }

        /// <summary>
        /// Evaluates the configured fixed channel name on the current sample; an empty list means
        /// no fraction information.
        /// </summary>
        private List<FractionCollectionInformation> GetFractionInformationOfFixedChannel()
        {
            List<FractionCollectionInformation> informations = new List<FractionCollectionInformation>();
            FractionCollectionInformation information = AuditTrailUtilities.EvaluateFractionCollectionInformation(ContextHelper.CurrentSample, Properties.ChannelSelection.FixedChannel);
            if (information != null)
            {
                informations.Add(information);
            }
            return informations;
        }

        /// <summary>
        /// One entry for each channel of the current injection that has fraction collection
        /// information.
        /// </summary>
        private List<FractionCollectionInformation> GetFractionInformationOfAllChannels()
        {
            List<FractionCollectionInformation> informations = new List<FractionCollectionInformation>();
            var channels = ContextHelper.GetChannelListOfCurrentInjection();
            foreach (var channel in channels)
            {
                FractionCollectionInformation information = AuditTrailUtilities.EvaluateFractionCollectionInformation(ContextHelper.CurrentSample, channel.ChannelName);
                if (information != null)
                {
                    informations.Add(information);
                }
            }
            return informations;
        }

        /// <summary>
        /// Evaluates each overlay item's channel on the current sample, then always appends the
        /// current channel's information; overlaps are removed later by FractionID in
        /// BuildFractionRows.
        /// </summary>
        private List<FractionCollectionInformation> GetFractionInformationOfChannelsShownInChromatogram()
        {
            var overlayData = ContextHelper.GetCurrentChromatogramOverlays(LinkTarget);
            if (overlayData != null)
            {
                List<FractionCollectionInformation> informations = new List<FractionCollectionInformation>();
                foreach (var overlayItemHint in overlayData.Items)
                {
                    var information = AuditTrailUtilities.EvaluateFractionCollectionInformation(ContextHelper.CurrentSample, overlayItemHint.OverlayItem.ChannelName);
                    if (information != null)
                    {
                        informations.Add(information);
                    }
                }
                informations.AddRange(GetFractionInformationOfCurrentChannel());
                return informations;
            }
            // Without overlay data only the current channel is used.
            return GetFractionInformationOfCurrentChannel();
        }

        /// <summary>
        /// Holds at most one entry, from the current injection.
        /// </summary>
        private List<FractionCollectionInformation> GetFractionInformationOfCurrentChannel()
        {
            List<FractionCollectionInformation> informations = new List<FractionCollectionInformation>();
            FractionCollectionInformation information = ContextHelper.GetFractionCollectionInformationOfCurrentInjection();
            if (information != null)
            {
                informations.Add(information);
            }
            return informations;
        }

        /// <summary>
        /// Wraps the tube in a report object for the given chromatogram, with no further context.
        /// </summary>
        private RowPeak CreateRowPeakForTube(FractionTubeInformation tube, ChromatogramReference chmRef)
        {
            var tubeRContext = new FractionTubeReportObject(tube, chmRef.Chromatogram, null, null);
            return GetRowPeak(tubeRContext, chmRef);
        }

        /// <summary>
        /// Wraps the fraction in a report object for the given chromatogram, with no further
        /// context.
        /// </summary>
        private RowPeak CreateRowPeakForFraction(FractionInformation fraction, ChromatogramReference chmRef)
        {
            var fractionRContext = new FractionReportObject(fraction, chmRef.Chromatogram, null, null);
            return GetRowPeak(fractionRContext, chmRef);
        }

        /// <summary>
        /// Evaluates the report variable "peak" with the argument "Nearest" on the tube or
        /// fraction; an error result gives null, which callers skip.
        /// </summary>
        private RowPeak GetRowPeak(IReportObject reportContext, ChromatogramReference chmRef)
        {
            var peakValue = reportContext.GetValue("peak", ReportVariableArguments.CreateFromObjects("Nearest"));
            if (!peakValue.IsError)
            {
                var peakReportObject = peakValue.Value as PeakReportObject;
                // The row peak carries no identification.
                return new RowPeak(chmRef, peakReportObject.Peak, null);
            }
            return null;
        }

        /// <summary>
        /// Names are compared case-insensitively in the current culture. In integration table mode,
        /// items on "All_Channels" count for all modes except AllChannels, which accepts
        /// everything, and the default, which accepts nothing.
        /// </summary>
        internal bool IsChannelRelevantForTable(string chlName)
        {
            var channelSelection = Properties.ChannelSelection;
            switch (channelSelection.Mode)
            {
                case TableChannelSelectionMode.AllChannels:
                    return true;
                case TableChannelSelectionMode.SelectedChannel:
                case TableChannelSelectionMode.AllQuantitationChannels:
                    // Example: in SelectedChannel mode with current channel "Channel_A", an item
                    // on "channel_a" counts as relevant.
                    return (Properties.IsIntegrationTableMode && NameEquals(chlName, "All_Channels")) ||
                            NameEquals(chlName, ContextHelper.CurrentChannelName);
                case TableChannelSelectionMode.FixedChannel:
                    // The fixed channel may hold a macro, resolved against the report context's
                    // injection before comparing.
                    string resolvedChannel = InjectionExtensions.TryResolveMacro(ReportContext.Injection, channelSelection.FixedChannel);
                    return (Properties.IsIntegrationTableMode && NameEquals(chlName, "All_Channels")) ||
                            NameEquals(chlName, resolvedChannel);
                case TableChannelSelectionMode.MultipleFixedChannels:
                    // Relevant when any one of the fixed channels matches.
                    return (Properties.IsIntegrationTableMode && NameEquals(chlName, "All_Channels")) ||
                            channelSelection.FixedChannels.Any(c => NameEquals(chlName, c));
                default: return false;
            }
        }

        /// <summary>
        /// A null StringValue means no channel and is never relevant.
        /// </summary>
        internal bool IsChannelRelevantForTable(StringValue channel)
        {
            return channel != null && IsChannelRelevantForTable(channel.Value);
        }

        private static bool NameEquals(string nameA, string nameB)
        {
            return string.Equals(nameA, nameB, StringComparison.CurrentCultureIgnoreCase);
        }

        /// <summary>
        /// The formula is parsed once and evaluated per row; ReportContext is shared, so it holds
        /// the last row's preparation afterwards.
        /// </summary>
        private void ComputeSortValues(IEnumerable<IntegrationReportTableRow> rows)
        {
            if (!Properties.SortByPeakNumber)
            {
                var sortFormula = new ReportFormula(Properties.SortFormula);
                foreach (var row in rows)
                {
                    // Needs the SortPeak set by SearchSortPeaks.
                    ReportContext.Prepare(row.SortPeak);
                    row.SortResult = sortFormula.ComputeResult(ReportContext);
                }
            }
        }

        /// <summary>
        /// Gives each row its SortPeak on the reference chromatogram: in integration table mode
        /// through the sort channel and injection selection, otherwise by searching the row's
        /// identification.
        /// </summary>
        private void SearchSortPeaks(ChromatogramReference referenceChromatogram, IEnumerable<IntegrationReportTableRow> rows)
        {
            if (Properties.IsIntegrationTableMode)
            {
                var sortChannelSelection = Properties.CreateSortChannelSelection();
                var sortInjectionSelection = Properties.SortInjectionSelection;
                foreach (var row in rows)
                {
                    // The sort chromatogram is derived from the reference chromatogram through the
                    // sort channel selection.
                    var sortChannelChmRef = sortChannelSelection.GetColumnChromatogram(referenceChromatogram);
                    row.SortPeak = sortInjectionSelection.SelectPeak(sortChannelSelection, sortChannelChmRef, row);
                }
            }
            else
            {
                //Find peak via match of ASSIGNED COMPOUND (or other peak identification, perhaps without peak)
                foreach (var row in rows)
                {
                    var sortPeak = PeakSearch.SearchAssociatedPeakOnChromatogram(referenceChromatogram, null, row.PeakIdentification);
                    // A found peak is accepted only when its identification is the very same
                    // object as the row's.
                    if (sortPeak != null && ReferenceEquals(sortPeak.Identification, row.PeakIdentification))
                    {
                        row.SortPeak = sortPeak;
                    }
                    else
                    {
                        // Fallback with no peak but the row's identification, so every row gets a
                        // non-null SortPeak here.
                        row.SortPeak = new RowPeak(referenceChromatogram, null, row.PeakIdentification);
                    }
                }
            }
        }
    }
}
