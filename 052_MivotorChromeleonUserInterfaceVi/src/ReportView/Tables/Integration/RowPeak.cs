/*
 * Holds one table row's chromatogram reference, peak and peak identification as an unchangeable
 * value, with equality and hashing over all three so rows can be compared and used as keys.
 * Injection and Chromatogram are read through the reference and come back null when there is none.
 * CreateCurrent builds a row from the context helper's current selection, and
 * WithDefaultIdentification fills in a missing identification by building a new row.
 */
using System;
using Mivotor.Chromeleon.Data;
using Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.Frame;
using Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.ReportView.Tables.SharedClasses;

namespace Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.ReportView.Tables.Integration
{
    public class RowPeak
    {
        /// <summary>
        /// Null only for rows built by the identification-only constructor.
        /// </summary>
        private readonly ChromatogramReference m_ChmRef;

        private readonly IPeak m_Peak;
        private readonly IPeakIdentification m_Identification;

        /// <summary>
        /// Only chmRef is checked; peak and identification may be null.
        /// </summary>
        public RowPeak(ChromatogramReference chmRef, IPeak peak, IPeakIdentification identification)
        {
            if (chmRef == null)
            {
                throw new ArgumentNullException("chmRef");
            }

            m_ChmRef = chmRef;
            m_Peak = peak;
            m_Identification = identification;
        }

        /// <summary>
        /// A reference to the chromatogram alone, with no peak: its cells stay empty.
        /// </summary>
        public RowPeak(ChromatogramReference chmRef)
            : this(chmRef, null, null)
        {
        }

        /// <summary>
        /// The only way to build a row without a chromatogram reference, so its peak is always null
        /// too.
        /// </summary>
        public RowPeak(IPeakIdentification identification)
        {
            m_ChmRef = null;
            m_Peak = null;
            m_Identification = identification;
        }

        public IPeak Peak
        {
            get { return m_Peak; }
        }

        public IPeakIdentification Identification
        {
            get { return m_Identification; }
        }

        public ChromatogramReference ChromatogramReference
        {
            get { return m_ChmRef; }
        }

        public IInjection Injection
        {
            get
            {
                if (m_ChmRef == null)
                {
                    return null;
                }

                return m_ChmRef.Injection;
            }
        }

        public IChromatogram Chromatogram
        {
            get
            {
                if (m_ChmRef == null)
                {
                    return null;
                }
                else
                {
                    // The identification is passed only when it is also an IComponent; otherwise
                    // the `as` cast hands TryGetChromatogram a null.
                    return m_ChmRef.TryGetChromatogram(Identification as IComponent);
                }
            }
        }

        public override String ToString()
        {
            return String.Format("RowPeak(Chm='{0}'; Peak='{1}'; Identification='{2}')",
                ChromatogramReference, Peak, Identification);
        }

        public override Boolean Equals(Object obj)
        {
            RowPeak rp = obj as RowPeak;
            // Object.Equals treats two nulls as equal, so two rows with only a null identification
            // are equal.
            return rp != null &&
                Object.Equals(rp.Peak, Peak) &&
                Object.Equals(rp.Identification, Identification) &&
                Object.Equals(rp.ChromatogramReference, ChromatogramReference);
        }

        public override int GetHashCode()
        {
            // Null parts add 0, so equal rows give equal hashes; a row with only an identification
            // hashes the same as that identification.
            return GetHashCode(Peak) ^ GetHashCode(Identification) ^ GetHashCode(ChromatogramReference);
        }

        private static int GetHashCode(Object obj)
        {
            if (obj != null)
            {
                return obj.GetHashCode();
            }
            else
            {
                return 0;
            }
        }

        /// <summary>
        /// Keeps this instance when an identification is present; otherwise copies the reference
        /// and peak into a new row.
        /// </summary>
        public RowPeak WithDefaultIdentification(IPeakIdentification defaultIdentification)
        {
            if (Identification != null)
            {
                return this;
            }
            else
            {
                return ChromatogramReference == null
                    ? new RowPeak(defaultIdentification)
                    : new RowPeak(ChromatogramReference, Peak, defaultIdentification);
            }
        }

        public static RowPeak CreateCurrent(DataPresentationContextHelper contextHelper)
        {
            if (contextHelper != null)
            {
                IPeakIdentification identification = contextHelper.CurrentPeakIdentification;
                IPeak peak = contextHelper.CurrentPeak;
                
                // If ChromatogramReference.CreateCurrent returns null, this constructor throws
                // ArgumentNullException.
                return new RowPeak(ChromatogramReference.CreateCurrent(contextHelper), peak, identification);
            }
            else
            {
                // The cast picks the identification-only constructor; a bare null would be
                // ambiguous, and the reference overload throws on null.
                return new RowPeak((IPeakIdentification)null);
            }
        }
    }
}
