/*
 * Holds one of three injection-selection modes for integration report columns. It converts the
 * mode to and from its id string, matched case-insensitively, and to a localized display name.
 * GetReferenceChromatogramsForInjections widens one chromatogram reference to one per injection in
 * all-injections mode. SelectPeak picks a row's peak from the default chromatogram, or in
 * first-identified mode from the first of the row's injections with an integrated peak. Two
 * selections are equal when their modes are equal, and the hash code and operators follow that
 * rule.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.ReportView.Tables.SharedClasses;
using Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.ReportView.Properties;

namespace Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.ReportView.Tables.Integration
{
    /// <summary>
    /// Selects the injections to use integration report columns in ReportTables.
    /// </summary>
    internal class ColumnInjectionSelection
    {
        private readonly ColumnInjectionSelectionMode m_Mode;
        /// <summary>
        /// These ids are shared by TryParse and ToModeString. For example, "{ALL}" parses to
        /// AllInjections, which writes back as "{all}".
        /// </summary>
        public static readonly String AllInjectionsId = "{all}";
        public static readonly String SelectedInjectionId = "{selected}";
        public static readonly String FirstInjectionWithIdentifiedPeakId = "{first}";

        public ColumnInjectionSelection(ColumnInjectionSelectionMode mode)
        {
            m_Mode = mode;
        }

        public ColumnInjectionSelectionMode Mode
        {
            get { return m_Mode; }
        }

        /// <summary>
        /// Only all-injections mode can yield several columns, one per injection.
        /// </summary>
        public bool CanExpandToMultipleColumns
        {
            get { return m_Mode == ColumnInjectionSelectionMode.AllInjections; }
        }

        /// <summary>
        /// Returns null for any text that is not one of the three ids, including null text.
        /// </summary>
        public static ColumnInjectionSelection TryParse(String text)
        {
            if (IdEquals(text, AllInjectionsId))
            {
                return new ColumnInjectionSelection(ColumnInjectionSelectionMode.AllInjections);
            }

            if (IdEquals(text, SelectedInjectionId))
            {
                return new ColumnInjectionSelection(ColumnInjectionSelectionMode.SelectedInjection);
            }

            if (IdEquals(text, FirstInjectionWithIdentifiedPeakId))
            {
                return new ColumnInjectionSelection(ColumnInjectionSelectionMode.FirstInjectionWithIdentifiedPeak);
            }
            return null;
        }

        public string ToModeString()
        {
            switch (Mode)
            {
                case ColumnInjectionSelectionMode.AllInjections:
                    return AllInjectionsId;
                case ColumnInjectionSelectionMode.SelectedInjection:
                    return SelectedInjectionId;
                case ColumnInjectionSelectionMode.FirstInjectionWithIdentifiedPeak:
                    return FirstInjectionWithIdentifiedPeakId;
                default:
                    // Modes other than the three handled ones throw instead of producing an id.
                    throw Mivotor.Common.Utilities.EnumHelper.NotSupportedEnumerationValueException(Mode);
            }
        }

        private static bool IdEquals(String textA, String textB)
        {
            return String.Equals(textA, textB, StringComparison.InvariantCultureIgnoreCase);
        }

        /// <summary>
        /// Promotes a single chromatogram reference to a set of chromatogram references
        /// </summary>
        /// <param name="currentChromatogram">default reference when this is not a multi-chromatogram selection.</param>
        /// <param name="chromatograms">list of all reference available in that report</param>
        public IEnumerable<ChromatogramReference> GetReferenceChromatogramsForInjections( ChromatogramReference currentChromatogram, IEnumerable<ChromatogramReference> chromatograms )
        {
            if (currentChromatogram == null)
            {
                throw new ArgumentNullException("currentChromatogram");
            }

            if (chromatograms == null)
            {
                throw new ArgumentNullException("chromatograms");
            }

            switch (Mode)
            {
                case ColumnInjectionSelectionMode.AllInjections:
                    // For MS quantitation, the references use a channel named MS_Quantitation
                    // instead of the current chromatogram's channel.
                    if (!currentChromatogram.IsMsQuantitation)
                    {
                        return GetChromatogramReferencesForInjections(chromatograms, currentChromatogram.Channel);
                    }
                
                    return GetChromatogramReferencesForInjections(chromatograms, new Data.Channel("MS_Quantitation"));
                case ColumnInjectionSelectionMode.SelectedInjection:
                case ColumnInjectionSelectionMode.FirstInjectionWithIdentifiedPeak:
                    // These modes keep just the single current reference.
                    return new[] { currentChromatogram };
                default:
                    throw Mivotor.Common.Utilities.EnumHelper.NotSupportedEnumerationValueException(Mode);
            }
        }

        /// <summary>
        /// Keeps each distinct non-null injection once and pairs it with the given channel. For
        /// example, chromatograms A/ch1, A/ch2 and B/ch1 give two references, A and B, on that
        /// channel. The query is deferred, so chromatograms is enumerated each time the result is.
        /// </summary>
        private static IEnumerable<ChromatogramReference> GetChromatogramReferencesForInjections(IEnumerable<ChromatogramReference> chromatograms, Data.IChannel channel)
        {
            return chromatograms.Select(cr => cr.Injection).Where(inj => inj != null).Distinct().Select(inj => new ChromatogramReference(inj, channel));
        }

        public RowPeak SelectPeak(ColumnChannelSelection channelSelection, ChromatogramReference defaultChromatogram, IntegrationReportTableRow row)
        {
            // A missing default chromatogram or row gives no peak rather than an exception.
            if (defaultChromatogram == null || row == null)
            {
                return null;
            }

            switch (Mode)
            {
                case ColumnInjectionSelectionMode.AllInjections:
                case ColumnInjectionSelectionMode.SelectedInjection:
                    return channelSelection.SelectPeak(defaultChromatogram, row);
                case ColumnInjectionSelectionMode.FirstInjectionWithIdentifiedPeak:
                    return SearchFirstIdentifiedPeak(defaultChromatogram.Channel, row, channelSelection);
                default:
                    throw Mivotor.Common.Utilities.EnumHelper.NotSupportedEnumerationValueException(Mode);
            }
        }

        private static RowPeak SearchFirstIdentifiedPeak(Data.IChannel defaultChannel, IntegrationReportTableRow row, ColumnChannelSelection channelSelection)
        {
            // Tries the row's injections in order on the default channel and returns the first
            // result that carries an integrated peak. Results with a null Peak are passed over.
            foreach (var injection in row.TableInjections)
            {
                var cref = new ChromatogramReference(injection, defaultChannel);
                var peak = channelSelection.SelectPeak(cref, row);

                // this rows has integrated peak, expected result
                if (peak != null && peak.Peak != null)
                {
                    return peak;
                }
            }

            // all chromatograms are not identified, fallback to row identification table
            if (row.PeakIdentification != null)
            {
                return new RowPeak(row.PeakIdentification);
            }

            return null;
        }

        /// <summary>
        /// Unlike ToModeString, an unknown mode here gives a formatted fallback name instead of
        /// throwing.
        /// </summary>
        public String ToDisplayName()
        {
            switch (Mode)
            {
                case ColumnInjectionSelectionMode.AllInjections:
                    return Resources.INJECTION_SELECTION_DISPLAY_NAME_ALL_INJECTIONS;
                case ColumnInjectionSelectionMode.FirstInjectionWithIdentifiedPeak:
                    return Resources.INJECTION_SELECTION_DISPLAY_NAME_FIRST_INJECTION;
                case ColumnInjectionSelectionMode.SelectedInjection:
                    return Resources.INJECTION_SELECTION_DISPLAY_NAME_SELECTED_INJECTION;
                default:
                    // Unknown mode -> used as fallback.
                    return String.Format(Resources.UNKNOWN_MODE_1, Mode.ToString());
            }
        }

        /// <summary>
        /// Equality rests on Mode alone, so GetHashCode uses the mode's hash to keep equal
        /// selections hashing alike.
        /// </summary>
        public override bool Equals(object obj)
        {
            var selection = obj as ColumnInjectionSelection;
            return selection != null && selection.Mode == Mode;
        }

        public override int GetHashCode()
        {
            return Mode.GetHashCode();
        }

        /// <summary>
        /// Object.Equals returns true for two nulls and false when just one operand is null before
        /// it calls Equals, so both operators accept null operands.
        /// </summary>
        public static bool operator ==(ColumnInjectionSelection a, ColumnInjectionSelection b)
        {
            return Object.Equals(a, b);
        }

        public static bool operator !=(ColumnInjectionSelection a, ColumnInjectionSelection b)
        {
            return !Object.Equals(a, b);
        }
    }
}
