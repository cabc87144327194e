/*
 * Bundles the six page margins that a margins command applies. They are set once in the
 * constructor and read through matching properties, and a static comparison decides whether two
 * such sets hold the same values.
 */
namespace Mivotor.Chromeleon.UserInterface.VisualComponents.ReportDefinition.Commands
{
    using System;

    /// <summary>
    /// Immutable set of six page margin values passed to a margins command.
    /// </summary>
    public class MarginsCommandValue
    {
        private readonly double m_LeftMargin;
        private readonly double m_TopMargin;
        private readonly double m_RightMargin;
        private readonly double m_BottomMargin;
        private readonly double m_HeaderMargin;
        private readonly double m_FooterMargin;

        /// <summary>
        /// Margins are taken in the order left, top, right, bottom, header, footer. No range check
        /// is made, so negative or NaN values are stored as given.
        /// </summary>
        public MarginsCommandValue(double leftMargin, double topMargin, double rightMargin, double bottomMargin, double headerMargin, double footerMargin)
        {
            m_LeftMargin = leftMargin;
            m_TopMargin = topMargin;
            m_RightMargin = rightMargin;
            m_BottomMargin = bottomMargin;
            m_HeaderMargin = headerMargin;
            m_FooterMargin = footerMargin;
        }

        public double LeftMargin
        { get { return m_LeftMargin; } }

        public double TopMargin
        { get { return m_TopMargin; } }

        public double RightMargin
        { get { return m_RightMargin; } }

        public double BottomMargin
        { get { return m_BottomMargin; } }

        public double HeaderMargin
        { get { return m_HeaderMargin; } }

        public double FooterMargin
        { get { return m_FooterMargin; } }

        /// <summary>
        /// Compares all six margins with exact double equality, so values differing only by
        /// rounding count as different; null arguments throw rather than compare equal.
        /// </summary>
        public static bool Equals(MarginsCommandValue marginsA, MarginsCommandValue marginsB)
        {
            // Here == compares references, since the class declares no equality operator, so this
            // check does not call back into Equals.
            if (marginsA == null)
                throw new ArgumentNullException("marginsA");

            if (marginsB == null)
                throw new ArgumentNullException("marginsB");

            // Because == on double is false for NaN, a set with any NaN margin never compares
            // equal, not even to itself, while 0.0 and -0.0 do compare equal.
            if (marginsA.LeftMargin == marginsB.LeftMargin &&
                marginsA.TopMargin == marginsB.TopMargin &&
                marginsA.RightMargin == marginsB.RightMargin &&
                marginsA.BottomMargin == marginsB.BottomMargin &&
                marginsA.HeaderMargin == marginsB.HeaderMargin &&
                marginsA.FooterMargin == marginsB.FooterMargin)
                return true;
            else
                return false;
        }
    }
}
