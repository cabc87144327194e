/*
 * Represents one row of an integration report table: the injections the table covers, the peaks
 * shown in the row, a second list of additional peaks, and optionally a fraction tube and its
 * fraction. Every constructor runs through the internal one, which checks the injection list and
 * stores the identification-row flag. The public constructors then add at most one peak. The first
 * entry of TablePeaks supplies Peak and PeakIdentification. The Contains methods let callers find
 * the row that shows a given peak, identification, component, name, tube or fraction, and
 * RepresentsSameRow compares two rows member by member.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.ReportView.Tables.SharedClasses;
using Mivotor.Chromeleon.Data;
using Mivotor.Chromeleon.Functionality.DataItemUtilities.AuditTrail;

namespace Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.ReportView.Tables.Integration
{
    internal class IntegrationReportTableRow : CompareableTableRow
    {
        /// <summary>
        /// The chained constructor runs first, so a null tableInjections throws before rowPeak is
        /// checked. Unlike the fraction constructor, this one requires a peak.
        /// </summary>
        public IntegrationReportTableRow(List<IInjection> tableInjections, RowPeak rowPeak, bool isPeakIdentificationRow)
            : this(tableInjections, isPeakIdentificationRow)
        {
            if (rowPeak == null)
            {
                throw new ArgumentNullException("rowPeak");
            }
            m_TablePeaks.Add(rowPeak);
        }

        /// <summary>
        /// Builds a row for a fraction tube whose injection list holds only the tube's injection,
        /// and which is never an identification row. The peak is optional here: without one,
        /// TablePeaks stays empty, and Peak and PeakIdentification return null.
        /// </summary>
        public IntegrationReportTableRow(FractionTubeInformation tube, FractionInformation fraction, RowPeak rowPeak)
            : this(new List<IInjection> { tube.Injection }, false)
        {
            if (tube == null)
            {
                throw new ArgumentNullException("tube");
            }

            m_FractionTube = tube;
            m_Fraction = fraction;

            if (rowPeak != null)
            {
                m_TablePeaks.Add(rowPeak);
            }
        }


        private readonly bool m_IsPeakIdentificationRow;
        /// <summary>
        /// The getter hands out this same list, so peaks added by callers become part of the row.
        /// Element 0 is the row's main peak.
        /// </summary>
        private readonly List<RowPeak> m_TablePeaks = new List<RowPeak>();
        /// <summary>
        /// Starts empty and is filled only by callers through AdditionalPeaks. The Contains lookups
        /// ignore it, but RepresentsSameRow compares it.
        /// </summary>
        private readonly List<RowPeak> m_AdditionalPeaks = new List<RowPeak>();
        private readonly List<IInjection> m_TableInjections;
        private readonly FractionTubeInformation m_FractionTube;
        private readonly FractionInformation m_Fraction;


        internal IntegrationReportTableRow(List<IInjection> tableInjections, bool isPeakIdentificationRow)
        {
            if (tableInjections == null)
            {
                throw new ArgumentNullException("tableInjections");
            }

            m_IsPeakIdentificationRow = isPeakIdentificationRow;
            m_TableInjections = tableInjections;
        }

        public List<RowPeak> TablePeaks
        {
            get { return m_TablePeaks; }
        }

        public List<RowPeak> AdditionalPeaks
        {
            get { return m_AdditionalPeaks; }
        }

        public FractionTubeInformation FractionTube
        {
            get { return m_FractionTube; }
        }

        public FractionInformation Fraction
        {
            get { return m_Fraction; }
        }

        public IPeak Peak
        {
            get
            {
                // An empty peak list yields null rather than throwing.
                if (m_TablePeaks.Count > 0)
                {
                    return m_TablePeaks[0].Peak;
                }

                return null;
            }
        }

        public IPeakIdentification PeakIdentification
        {
            get
            {
                if (m_TablePeaks.Count > 0)
                {
                    return m_TablePeaks[0].Identification;
                }

                return null;
            }
        }

        public bool IsPeakIdentificationRow { get { return m_IsPeakIdentificationRow; } }

        public RowPeak SortPeak { get; set; }

        public List<IInjection> TableInjections
        {
            get { return m_TableInjections; }
        }


        public bool ContainsPeak(IPeak peak)
        {
            // Peaks are matched by reference, and a null peak never matches.
            return (peak != null) && m_TablePeaks.Any(r => r.Peak == peak);
        }

        public bool ContainsTube(FractionTubeInformation tube)
        {
            // If both the argument and the stored tube are null, the result is false, so a row
            // without a tube never matches.
            return tube != null && m_FractionTube != null && m_FractionTube == tube;
        }

        public bool ContainsFraction(FractionInformation fraction)
        {
            return fraction != null && m_Fraction != null && m_Fraction == fraction;
        }

        public bool ContainsPeakIdentification(IPeakIdentification identification)
        {
            return identification != null && m_TablePeaks.Any(r => r.Identification == identification);
        }

        public bool ContainsPeakWithName(string name)
        {
            // The names are compared ignoring case in the invariant culture, so "Peak A" matches
            // "peak a". A null or empty name never matches, and peaks that are null are skipped.
            return !string.IsNullOrEmpty(name) && m_TablePeaks.Any(r => r.Peak != null && string.Equals(r.Peak.Name, name, StringComparison.InvariantCultureIgnoreCase));
        }

        public bool ContainsPeakWithSameComponentAs(IPeak peak)
        {
            bool result = false;
            if (peak != null)
            {
                result = ContainsPeakWithComponent(peak.AssignedComponent);
            }

            return result;
        }

        /// <summary>
        /// Components are matched by RelativeId rather than by reference. Peaks with no assigned
        /// component are skipped, and the loop stops at the first match.
        /// </summary>
        public bool ContainsPeakWithComponent(IComponent component)
        {
            bool result = false;
            if (component != null)
            {
                int findRelId = component.RelativeId;

                foreach (RowPeak rowPeak in m_TablePeaks)
                {
                    IPeak peak = rowPeak.Peak;
                    if (peak != null)
                    {
                        IComponent pC = peak.AssignedComponent;
                        if (pC != null && pC.RelativeId == findRelId)
                        {
                            result = true;
                            break;
                        }
                    }
                }
            }

            return result;
        }

        public bool RepresentsSameRow(IntegrationReportTableRow other)
        {
            if (other == null)
            {
                return false;
            }

            // SequenceEqual compares elements in order using their default equality, so the same
            // peaks in a different order count as a different row.
            return TablePeaks.SequenceEqual(other.TablePeaks)
                   && AdditionalPeaks.SequenceEqual(other.AdditionalPeaks)
                   && Fraction == other.Fraction
                   && FractionTube == other.FractionTube
                   && TableInjections.SequenceEqual(other.TableInjections)
                   && IsPeakIdentificationRow == other.IsPeakIdentificationRow;
        }
    }
}
