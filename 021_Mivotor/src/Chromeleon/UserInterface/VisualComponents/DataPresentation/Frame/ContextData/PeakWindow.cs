/*
 * Describes how far around a retention time a peak search may look and which peak in that range
 * wins. Width, Interpretation and PeakMatch are kept in serialization-attributed fields whose
 * member names are the Property constants. GetSearchWindow turns them into a range, and
 * PeakSelection.FindPeakByRetentionTime uses that range to filter peaks.
 */
using System;

using Mivotor.Chromeleon.Common.DataTypes;
using Mivotor.Chromeleon.Data;

using Mivotor.Common.Serialization;

namespace Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.Frame.ContextData
{
    [CmDataContract]
    public class PeakWindow
    {
        /// <summary>
        /// Default width; under the default Relative interpretation it means 2.5 percent of the
        /// retention time.
        /// </summary>
        private const double RelativeDefaultWidth = 2.5;

        public const string PropertyWidth = "Width";
        public const string PropertyInterpretation = "Interpretation";
        public const string PropertyPeakMatch = "PeakMatch";

        [CmDataMember(MemberName = PropertyWidth)]
        private double m_Width = RelativeDefaultWidth;

        [CmDataMember(MemberName = PropertyInterpretation)]
        private EnumSerializationAdapter<WindowInterpretation> m_Interpretation
            = new EnumSerializationAdapter<WindowInterpretation>(WindowInterpretation.Relative);

        [CmDataMember(MemberName = PropertyPeakMatch)]
        private EnumSerializationAdapter<PeakMatch> m_PeakMatch
            = new EnumSerializationAdapter<PeakMatch>(PeakMatch.Nearest);

        public PeakWindow()
        {
        }

        public double Width
        {
            get { return m_Width; }

            set
            {
                // A change no larger than PeakSelection.Epsilon is ignored, so the stored width
                // stays as it was.
                if (Math.Abs(value - m_Width) > PeakSelection.Epsilon)
                {
                    m_Width = value;
                }
            }
        }

        public WindowInterpretation Interpretation
        {
            get { return m_Interpretation.Value; }

            set
            {
                if (value != m_Interpretation.Value)
                {
                    m_Interpretation.Value = value;
                }
            }
        }

        public PeakMatch PeakMatch
        {
            get { return m_PeakMatch.Value; }

            set
            {
                if (value != m_PeakMatch.Value)
                {
                    m_PeakMatch.Value = value;
                }
            }
        }

        /// <summary>
        /// Absolute widens the time by Width on each side: time 10 and width 0.5 give 9.5 to 10.5.
        /// Relative treats Width as a percent of the time: time 10 and width 2.5 give 0.25, so 9.75
        /// to 10.25. Math.Abs keeps the minimum below the maximum when the product is negative. Any
        /// other interpretation gives null.
        /// </summary>
        public Range<double> GetSearchWindow(double retentionTime)
        {
            switch (Interpretation)
            {
                case WindowInterpretation.Absolute:
                    return new Range<double>(retentionTime - Width, retentionTime + Width);
                case WindowInterpretation.Relative:
                    double absoluteWindow = Math.Abs((retentionTime * Width) / 100.0);
                    return new Range<double>(retentionTime - absoluteWindow, retentionTime + absoluteWindow);
            }
            return null;
        }
    }
}
