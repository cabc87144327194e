/*
 * Decides, for one column of an integration report table, which chromatogram channel the column
 * reads and which peak each row cell shows. A selection is a read-only pair of a mode and a fixed
 * channel name. It is built by the constructors or parsed from text by TryParse, and named again
 * by ToDisplayName. Expand turns a row's reference chromatogram into the references the column
 * spans, and GetColumnChromatogram picks the one a cell reads. SelectPeak then finds that cell's
 * RowPeak, branching into a quantitation search, peak-identification rows or per-mode selection.
 * GetChannelDisplayName supplies the header text for each resulting column.
 */
#region Imports
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Mivotor.Chromeleon.Data;
using Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.ReportView.Properties;
using Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.ReportView.Tables.SharedClasses;
#endregion
namespace Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.ReportView.Tables.Integration
{
    /// <summary>
    /// Equality is by value (mode plus fixed channel name), so two separately parsed selections
    /// compare equal with == as well as with Equals.
    /// </summary>
    internal class ColumnChannelSelection
    {
        // these ids are not specified in Brimerel.Chromeleon.Common because they are
        // specific for a integration report table only
        public const string FirstChannelId = "{first}";
        public const string AllChannelsId = "{all}";
        public const string ConsolidatedChannelId = "{consolidated}";
        public const string ConsolidatedChannelPerDetectorId = "{consolidated_per_detector}";
        public const string QuantitationChannelId = "{quantification}";

        /// <summary>
        /// Every constructor keeps this rule: m_FixedChannel is never null and is non-empty only
        /// when m_Mode is FixedChannel. A FixedChannel request without a name falls back to
        /// SelectedChannel.
        /// </summary>
        private readonly ColumnChannelSelectionMode m_Mode;
        private readonly string m_FixedChannel;

        public ColumnChannelSelection() : this(ColumnChannelSelectionMode.SelectedChannel) { }

        public ColumnChannelSelection(string fixedChannel)
        {
            // Example: new ColumnChannelSelection("UV_VIS_1") gives FixedChannel with that name,
            // while null or "" gives SelectedChannel with an empty name.
            m_Mode = string.IsNullOrEmpty(fixedChannel) ? ColumnChannelSelectionMode.SelectedChannel : ColumnChannelSelectionMode.FixedChannel;
            m_FixedChannel = fixedChannel ?? string.Empty;
        }

        public ColumnChannelSelection(ColumnChannelSelectionMode mode)
        {
            m_Mode = mode;
            // FixedChannel cannot be honoured without a channel name, so it is downgraded to
            // SelectedChannel.
            if (m_Mode == ColumnChannelSelectionMode.FixedChannel) 
                m_Mode = ColumnChannelSelectionMode.SelectedChannel;
            m_FixedChannel = string.Empty;
        }

        public ColumnChannelSelection(ColumnChannelSelectionMode mode, string fixedValue)
        {
            m_Mode = mode;
            if (mode == ColumnChannelSelectionMode.FixedChannel && string.IsNullOrEmpty(fixedValue))
                m_Mode = ColumnChannelSelectionMode.SelectedChannel;
            // The name is kept only for FixedChannel. Passing a name with another mode, e.g.
            // (AllChannels, "UV"), discards it, so that selection equals a plain (AllChannels)
            // one.
            m_FixedChannel = (m_Mode == ColumnChannelSelectionMode.FixedChannel) ? fixedValue : string.Empty;
        }

        public ColumnChannelSelectionMode Mode
        {
            get
            {
                return m_Mode;
            }
        }

        public string FixedChannel
        {
            get
            {
                return m_FixedChannel;
            }
        }

        /// <summary>
        /// Gets if the selection object requests exactly one channel per row. If this property is <code>false</code>
        /// the column may span multiple rows and can even have multiple chromatogram references per row.
        /// </summary>
        public bool HasConstantChannelForAllRows
        {
            get
            {
                // SelectPeakForPeakIdentificationRow uses this together with the mode to blank
                // peak-identification cells whose channel differs from the column's channel, which
                // happens in FixedChannel and AllChannels modes.
                return Mode==ColumnChannelSelectionMode.SelectedChannel
                       || Mode==ColumnChannelSelectionMode.FixedChannel
                       || Mode==ColumnChannelSelectionMode.AllChannels;
            }
        }

        /// <summary>
        /// Gets if the column selection can generate multiple chromatogram references for a single row. For example
        /// for <see cref="ColumnChannelSelectionMode.AllChannels"/> there are as many chromatogram references per row as there are
        /// channels available for the row.
        /// </summary>
        public bool CanExpandToMultipleColumns
        {
            get
            {
                // These are the two modes whose Expand branch can return more than one reference.
                return Mode==ColumnChannelSelectionMode.AllChannels
                       || Mode==ColumnChannelSelectionMode.ConsolidatedChannelOfDetector;
            }
        }

        /// <summary>
        /// Never returns null and never throws: empty text yields SelectedChannel, the exact ids
        /// map to their modes, and anything else becomes a fixed channel. The comparison is ordinal
        /// and case-sensitive, so "{ALL}" becomes a fixed channel literally named "{ALL}".
        /// </summary>
        public static ColumnChannelSelection TryParse(string text)
        {
            if (string.IsNullOrEmpty(text))
                return new ColumnChannelSelection(ColumnChannelSelectionMode.SelectedChannel);

            if (string.Equals(text, FirstChannelId))
                return new ColumnChannelSelection(ColumnChannelSelectionMode.FirstChannel);
            if (string.Equals(text, AllChannelsId))
                return new ColumnChannelSelection(ColumnChannelSelectionMode.AllChannels);
            if (string.Equals(text, ConsolidatedChannelId))
                return new ColumnChannelSelection(ColumnChannelSelectionMode.ConsolidatedChannel);
            if (string.Equals(text, ConsolidatedChannelPerDetectorId))
                return new ColumnChannelSelection(ColumnChannelSelectionMode.ConsolidatedChannelOfDetector);
            if (string.Equals(text, QuantitationChannelId))
                return new ColumnChannelSelection(ColumnChannelSelectionMode.QuantitationChannel);
            // The text is non-empty here, so the string constructor yields FixedChannel with this
            // name.
            return new ColumnChannelSelection(text);
        }

        /// <summary>
        /// Returns the chromatogram references this column covers for a row whose own chromatogram
        /// is refChromatogram. Only the per-detector and all-channels modes read the candidate set
        /// in chromatograms; single-channel modes return the row's reference unchanged.
        /// </summary>
        internal IEnumerable<ChromatogramReference> Expand(ChromatogramReference refChromatogram, IEnumerable<ChromatogramReference> chromatograms)
        {
            switch(Mode)
            {
            case ColumnChannelSelectionMode.FirstChannel:
            case ColumnChannelSelectionMode.SelectedChannel:
            case ColumnChannelSelectionMode.ConsolidatedChannel:
            case ColumnChannelSelectionMode.QuantitationChannel:
                return new[] { refChromatogram };
            case ColumnChannelSelectionMode.ConsolidatedChannelOfDetector:
                return ExpandConsolidatedChannelForEachDetector(refChromatogram, chromatograms);
            case ColumnChannelSelectionMode.FixedChannel:
                // Builds a reference by channel name on the row's injection; whether that channel
                // exists there is not checked.
                return new [] { new ChromatogramReference(refChromatogram.Injection, FixedChannel) };
            case ColumnChannelSelectionMode.AllChannels:
                // ExpandAllChannels is an iterator, so chromatograms is read only when the result
                // is enumerated, and again on each enumeration.
                return ExpandAllChannels(refChromatogram, chromatograms);
            default:
                // Mode values outside the listed cases give an empty sequence, so the column
                // contributes no references.
                return new ChromatogramReference[0];
            }
        }

        /// <summary>
        /// Maps a row's reference chromatogram to the one the cell reads. Only FixedChannel changes
        /// it, switching to the fixed channel on the same injection. Throws on null and returns
        /// null for mode values outside the listed cases.
        /// </summary>
        internal ChromatogramReference GetColumnChromatogram(ChromatogramReference referenceChromatogram)
        {
            if (referenceChromatogram == null)
                throw new ArgumentNullException("referenceChromatogram");

            switch (Mode)
            {
            case ColumnChannelSelectionMode.SelectedChannel:
                return referenceChromatogram;
            case ColumnChannelSelectionMode.FirstChannel:
            case ColumnChannelSelectionMode.AllChannels:
            case ColumnChannelSelectionMode.ConsolidatedChannel:
            case ColumnChannelSelectionMode.ConsolidatedChannelOfDetector:
            case ColumnChannelSelectionMode.QuantitationChannel:
                return referenceChromatogram;
            case ColumnChannelSelectionMode.FixedChannel:
                return referenceChromatogram.GetSignalOnSameInjection(FixedChannel);
            }

            return null;
        }

        /// <summary>
        /// Picks one chromatogram per detector device, the first one seen for each name, with names
        /// compared case-insensitively in the invariant culture. Chromatograms without a detector
        /// are skipped. Example: detectors "UV", "ms", "uv" give two entries ordered "ms" then
        /// "UV", the latter being the first UV chromatogram. When no chromatogram names a detector,
        /// the row's own reference is returned alone.
        /// </summary>
        private static IEnumerable<ChromatogramReference> ExpandConsolidatedChannelForEachDetector(ChromatogramReference refChromatogram, IEnumerable<ChromatogramReference> chromatograms)
        {
            StringComparer comparer = StringComparer.InvariantCultureIgnoreCase;
            var detectorSignals = new Dictionary<string, ChromatogramReference>(comparer);
            foreach (var chm in chromatograms)
            {
                var detector = chm.DetectorDevice;
                if (detector!=null && !detectorSignals.ContainsKey(detector))
                {
                    detectorSignals.Add(detector, chm);
                }
            }
            if (detectorSignals.Count>0)
                return detectorSignals.OrderBy(kvp => kvp.Key, comparer).Select(kvp => kvp.Value);
            return new [] { refChromatogram };
        }

        /// <summary>
        /// Yields every candidate whose channel has no ComponentCopiedId as it is. All candidates
        /// that have one are replaced by a single "MS_Quantitation" reference on the row's
        /// injection, placed where the first of them occurred. Example: A, q1, B, q2 yields A,
        /// MS_Quantitation, B.
        /// </summary>
        private static IEnumerable<ChromatogramReference> ExpandAllChannels(ChromatogramReference refChromatogram, IEnumerable<ChromatogramReference> chromatograms)
        {
            bool quantitationAdded = false;
            bool hasChannels = false;
            foreach (var chm in chromatograms)
            {
                if ( chm.Channel.ComponentCopiedId != null )
                {
                    // we only want to add the quantitation column once, so compare the flag
                    if (!quantitationAdded)
                    {
                        yield return new ChromatogramReference(refChromatogram.Injection, "MS_Quantitation");
                        quantitationAdded = true;
                    }
                }
                else
                {
                    yield return chm;
                }
                // Set for quantitation candidates too, so the fallback below fires only when the
                // candidate set is empty.
                hasChannels = true;
            }
            if (!hasChannels)
                yield return refChromatogram;
        }

        /// <summary>
        /// Entry point for a cell; both arguments must be non-null. QuantitationChannel mode
        /// searches the quantitation channel for the row's identification and falls back to an
        /// injection-only RowPeak. All other modes split into peak-identification rows and ordinary
        /// rows.
        /// </summary>
        internal RowPeak SelectPeak(ChromatogramReference columnChromatogram, IntegrationReportTableRow row)
        {
            if (columnChromatogram == null)
                throw new ArgumentNullException("columnChromatogram");
            if (row == null)
                throw new ArgumentNullException("row");

            if (Mode == ColumnChannelSelectionMode.QuantitationChannel)
                return PeakSearch.SearchAssociatedPeakOnQuantitationChannel(columnChromatogram, row.PeakIdentification, false) ?? CreateInjectionReference(columnChromatogram);
            else if (row.IsPeakIdentificationRow)
                return SelectPeakForPeakIdentificationRow(columnChromatogram, row);
            else
                return SelectRowPeakForMode(columnChromatogram, row);
        }

        /// <summary>
        /// Builds a RowPeak that keeps only the injection and has no channel; several modes use it
        /// as the cell content when no peak was found.
        /// </summary>
        private static RowPeak CreateInjectionReference(ChromatogramReference chmReference)
        {
            return new RowPeak(new ChromatogramReference(chmReference.Injection, (IChannel)null));
        }

        /// <summary>
        /// Keeps peaks on the same injection as chmRef plus those that carry no injection; the
        /// filter is evaluated lazily.
        /// </summary>
        private static IEnumerable<RowPeak> GetPeaksOnSameInjection(ChromatogramReference chmRef, IEnumerable<RowPeak> source)
        {
            return source.Where(p => p.Injection == null || p.Injection == chmRef.Injection);
        }

        /// <summary>
        /// Handles ordinary rows. When nothing is found, SelectedChannel and FixedChannel return an
        /// empty RowPeak that keeps the channel, while the other modes return an injection-only
        /// RowPeak. QuantitationChannel is not listed and yields null here, because SelectPeak
        /// handles that mode before calling.
        /// </summary>
        private RowPeak SelectRowPeakForMode(ChromatogramReference columnChromatogram, IntegrationReportTableRow row)
        {
            switch (Mode)
            {
            case ColumnChannelSelectionMode.FixedChannel:
                var fixedChmReference = columnChromatogram.GetSignalOnSameInjection(FixedChannel);
                // When no peak matches, the empty RowPeak still carries the fixed channel's
                // reference.
                return SelectRowPeakForChromatogramReference(row, fixedChmReference) ?? new RowPeak(fixedChmReference);
            case ColumnChannelSelectionMode.ConsolidatedChannelOfDetector:
                // Takes the highest peak among the row's peaks on this injection whose
                // chromatogram belongs to the column's detector.
                var rowPeaks = GetRowPeaksOfDetector(GetPeaksOnSameInjection(columnChromatogram, row.TablePeaks), columnChromatogram.DetectorDevice);
                return GetRowPeakWithMaxResponse(rowPeaks) ?? CreateInjectionReference(columnChromatogram);
            case ColumnChannelSelectionMode.FirstChannel:
                // Takes the first table peak of the row on this injection, in the row's own order,
                // whatever its channel.
                var first = GetPeaksOnSameInjection(columnChromatogram, row.TablePeaks).FirstOrDefault();
                return first ?? CreateInjectionReference(columnChromatogram);
            case ColumnChannelSelectionMode.SelectedChannel:
                return SelectRowPeakForChromatogramReference(row, columnChromatogram) ?? new RowPeak(columnChromatogram);
            case ColumnChannelSelectionMode.AllChannels:
                return SelectRowPeakForChromatogramReference(row, columnChromatogram) ?? CreateInjectionReference(columnChromatogram);
            case ColumnChannelSelectionMode.ConsolidatedChannel:
                // Works like the detector case but across all detectors: the row's table peak with
                // the greatest height on this injection wins.
                return GetRowPeakWithMaxResponse(GetPeaksOnSameInjection(columnChromatogram, row.TablePeaks)) ?? CreateInjectionReference(columnChromatogram);
            }

            return null;
        }

        /// <summary>
        /// Handles rows driven by a peak identification and relies on row.PeakIdentification and
        /// its Channel being non-null. Channel names are compared with IdEquals, and "All_Channels"
        /// marks an identification that applies to every channel.
        /// </summary>
        private RowPeak SelectPeakForPeakIdentificationRow(ChromatogramReference columnChromatogram, IntegrationReportTableRow row)
        {
            var peakIdentification = row.PeakIdentification;
            var peakIdChannel = peakIdentification.Channel.Value;
            // This check only applies in FixedChannel and AllChannels modes. Example: an
            // identification on "UV_1" leaves the cell of an AllChannels column for "UV_2" empty,
            // though the RowPeak still references that column's chromatogram.
            if (Mode!=ColumnChannelSelectionMode.SelectedChannel
                && HasConstantChannelForAllRows &&
                !IdEquals(peakIdChannel, "All_Channels") &&
                !IdEquals(peakIdChannel, columnChromatogram.ChannelName))
            {
                // in the peak id row, only show peaks that are on the same channel
                // all other cells are empty
                return new RowPeak(columnChromatogram);
            }

            ChromatogramReference peakChmRef;
            // Per-detector columns show a channel-bound identification only in the column whose
            // detector matches the identification's channel.
            if (Mode == ColumnChannelSelectionMode.ConsolidatedChannelOfDetector)
            {
                if (IdEquals(peakIdChannel, "All_Channels"))
                {
                    peakChmRef = GetChromatogramReference(columnChromatogram, peakIdentification);
                    return CreateRowPeak(peakChmRef, peakIdentification);
                }

                ChromatogramReference peakIdChm;
                // For the quantitation channel, the detector comes from the component's resolved
                // chromatogram; other channels are looked up by name on the column's injection.
                if (IdEquals(peakIdChannel, "MS_Quantitation"))
                {
                    peakIdChm = GetChromatogramReference(columnChromatogram, peakIdentification);
                }
                else
                {
                    peakIdChm = new ChromatogramReference(columnChromatogram.Injection, peakIdChannel);
                }
                // When the detectors match, the peak is searched on the column's chromatogram
                // rather than on peakIdChm.
                if (columnChromatogram.HasSameDetectorAs(peakIdChm))
                    return CreateRowPeak(columnChromatogram, peakIdentification);
                return new RowPeak(columnChromatogram); // the peaks for all other channels are empty
            }

            // Reached by SelectedChannel, FirstChannel, ConsolidatedChannel, and FixedChannel or
            // AllChannels cells whose channel matched. These resolve where a component is
            // integrated and build the cell from there.
            peakChmRef = GetChromatogramReference(columnChromatogram, peakIdentification);
            return CreateRowPeak(peakChmRef, peakIdentification);
        }

        /// <summary>
        /// For components, redirects to the chromatogram TryGetChromatogram returns, or to an
        /// injection-only reference when it returns null. Other identifications keep current.
        /// </summary>
        private static ChromatogramReference GetChromatogramReference(ChromatogramReference current, IPeakIdentification peakIdentification)
        {
            var component = peakIdentification as IComponent;
            if (component!=null)
            {
                var chm = current.TryGetChromatogram(component);
                // for component table, the identified peak may be on a different chromatogram than where the component is integrated
                // null means that the channel of the component peak id is not integrated at all in this injection
                return (chm==null) ? new ChromatogramReference(current.Injection, (IChannel)null) : new ChromatogramReference(chm);
            }
            return current;
        }

        /// <summary>
        /// Takes the first peak assigned to the component on the chromatogram. When the
        /// chromatogram is missing or the identification is not a component, the RowPeak carries no
        /// peak but still keeps the reference and the identification.
        /// </summary>
        private static RowPeak CreateRowPeak(ChromatogramReference chmRef, IPeakIdentification peakIdentification)
        {
            var chrom = chmRef.Chromatogram;
            IPeak peak = null;
            if (chrom!=null)
            {
                var component = peakIdentification as IComponent;
                if (component != null)
                    peak = chrom.Peaks.FirstOrDefault(p => p.AssignedComponent==component);
            }
            return new RowPeak(chmRef, peak, peakIdentification);
        }

        /// <summary>
        /// Searches for the row's peak on chmRef in this order: the quantitation search for MS
        /// quantitation references, then TablePeaks, then AdditionalPeaks, then the identification
        /// found on chmRef. May return null, and every caller replaces that with its own fallback.
        /// </summary>
        private static RowPeak SelectRowPeakForChromatogramReference(IntegrationReportTableRow row, ChromatogramReference chmRef)
        {
            if (chmRef.IsMsQuantitation)
                return PeakSearch.SearchAssociatedPeakOnQuantitationChannel(chmRef, row.PeakIdentification, true) ?? CreateInjectionReference(chmRef);

            RowPeak result = row.TablePeaks.FirstOrDefault(p => p.ChromatogramReference == chmRef);
            if (result == null)
                result = row.AdditionalPeaks.FirstOrDefault(p => p.ChromatogramReference == chmRef);

            // helps in case the peak was identified but not integrated. In this case chromatogram is null but we have the chm reference
            if (result == null && row.PeakIdentification != null)
            {
                var peakIdentification = PeakSearch.FindPeakIdentification(chmRef, row.PeakIdentification);
                if (peakIdentification != null)
                    result = (chmRef.Chromatogram != null) ?
                                        new RowPeak(chmRef, null, peakIdentification) :
                                        new RowPeak(peakIdentification);
            }

            return result;
        }

        /// <summary>
        /// Culture-aware, case-insensitive comparison for channel and detector names. Note that it
        /// differs from the invariant comparer in ExpandConsolidatedChannelForEachDetector and from
        /// the ordinal one in Equals.
        /// </summary>
        private static bool IdEquals(string left, string right)
        {
            return string.Equals(left, right, StringComparison.CurrentCultureIgnoreCase);
        }

        /// <summary>
        /// FirstChannel shows no name and FixedChannel its own name, while the consolidated and
        /// quantitation modes show resource labels. SelectedChannel and AllChannels show the
        /// reference's channel name, or "n.a." when the reference or its name is null.
        /// </summary>
        public string GetChannelDisplayName(ChromatogramReference chmReference)
        {
            switch (Mode)
            {
            case ColumnChannelSelectionMode.FirstChannel:
                return string.Empty;
            case ColumnChannelSelectionMode.FixedChannel:
                return m_FixedChannel;
            case ColumnChannelSelectionMode.ConsolidatedChannel:
                return Resources.CHANNEL_NAME_MAX_RESPONSE;
            case ColumnChannelSelectionMode.ConsolidatedChannelOfDetector:
                // Needs a non-null chmReference; a missing detector name is shown as "n.a.".
                return string.Format(CultureInfo.CurrentCulture, Resources.CHANNEL_NAME_MAX_RESPONSE_OF_DETECTOR, chmReference.DetectorDevice ?? "n.a.");
            case ColumnChannelSelectionMode.QuantitationChannel:
                return Resources.CHANNEL_NAME_QUANTIFICATION_CHANNEL;
            default:
                if (chmReference != null)
                    if (chmReference.ChannelName != null)
                        return chmReference.ChannelName;
                return "n.a.";
            }
        }

        /// <summary>
        /// Lazily yields row peaks whose Peak comes from a chromatogram whose signal reader reports
        /// the given detector; row peaks without a Peak are skipped.
        /// </summary>
        private static IEnumerable<RowPeak> GetRowPeaksOfDetector(IEnumerable<RowPeak> rowPeaks, string detector)
        {
            foreach (var rowPeak in rowPeaks)
            {
                var peak = rowPeak.Peak;
                if (peak!=null && IdEquals(peak.Chromatogram.SignalReader.DetectorDevice, detector))
                    yield return rowPeak;
            }
        }

        /// <summary>
        /// Returns the row peak with the greatest height, or null when none has a height. The
        /// strict comparison keeps the first of equal heights: heights 5, none, 8, 8 select the
        /// third entry.
        /// </summary>
        private static RowPeak GetRowPeakWithMaxResponse(IEnumerable<RowPeak> rowPeaks)
        {
            double? maxResponse = null;
            RowPeak result = null;
            foreach (var rowPeak in rowPeaks)
            {
                var response = GetResponse(rowPeak);
                if (response.HasValue)
                {
                    if (!maxResponse.HasValue || maxResponse.Value < response.Value)
                    {
                        result = rowPeak;
                        maxResponse = response;
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// The response is the peak height; a missing row peak or peak gives null, so
        /// GetRowPeakWithMaxResponse ignores it.
        /// </summary>
        private static double? GetResponse(RowPeak rowPeak)
        {
            if (rowPeak == null || rowPeak.Peak == null)
                return null;
            return rowPeak.Peak.Height;
        }

        /// <summary>
        /// Names the selection itself rather than a channel. FirstChannel returns its id and
        /// FixedChannel its bare name, which TryParse reads back to an equal selection unless that
        /// name is one of the ids.
        /// </summary>
        public string ToDisplayName()
        {
            switch (Mode)
            {
            case ColumnChannelSelectionMode.SelectedChannel: 
                return Resources.CHANNEL_SELECTION_DISPLAY_NAME_SELECTED_CHANNEL;
            case ColumnChannelSelectionMode.AllChannels:
                return Resources.CHANNEL_SELECTION_DISPLAY_NAME_ALL_CHANNELS;
            case ColumnChannelSelectionMode.ConsolidatedChannel:
                return Resources.CHANNEL_SELECTION_DISPLAY_NAME_HIGHEST_RESPONSE;
            case ColumnChannelSelectionMode.ConsolidatedChannelOfDetector:
                return Resources.CHANNEL_SELECTION_DISPLAY_NAME_HIGHEST_RESPONSE_PER_DETECTOR;
            case ColumnChannelSelectionMode.QuantitationChannel:
                return Resources.CHANNEL_SELECTION_DISPLAY_NAME_QUANTIFICATION_CHANNEL;
            case ColumnChannelSelectionMode.FirstChannel:
                return FirstChannelId;
            case ColumnChannelSelectionMode.FixedChannel:
                return FixedChannel;
            default:
                // Unknown values are formatted into the resource text using the current culture.
                return string.Format(Resources.UNKNOWN_MODE_1, Mode);
            }
        }

        /// <summary>
        /// Modes must match, and fixed names are compared ordinally ignoring case, so fixed
        /// channels "uv" and "UV" compare equal.
        /// </summary>
        public override bool Equals(object obj)
        {
            var other = obj as ColumnChannelSelection;
            return other!=null 
                && Mode==other.Mode
                && string.Equals(FixedChannel, other.FixedChannel, StringComparison.OrdinalIgnoreCase);
        }

        public override int GetHashCode()
        {
            return Mode.GetHashCode() ^ ((FixedChannel!=null) ? FixedChannel.GetHashCode() : 0);
        }
        /// <summary>
        /// object.Equals treats two nulls as equal and one null as unequal; otherwise the Equals
        /// override decides.
        /// </summary>
        public static bool operator ==(ColumnChannelSelection left, ColumnChannelSelection right)
        {
            return object.Equals(left, right);
        }
        public static bool operator !=(ColumnChannelSelection left, ColumnChannelSelection right)
        {
            return !object.Equals(left, right);
        }
    }
}
