/*
 * Holds up to two border-and-format pairs as one read-only value that a border command can carry.
 * Each pair is set once by a constructor and afterwards only read through the four properties.
 */
namespace Mivotor.Chromeleon.UserInterface.VisualComponents.ReportDefinition.Commands
{
    using Mivotor.Common.Controls;

    /// <summary>
    /// Carries one or two border/format pairs for a border command.
    /// </summary>
    public class CellBorderCommandValue
    {
        /// <summary>
        /// The A fields and the B fields form two separate pairs, each matching a border with the
        /// format applied to it.
        /// </summary>
        private readonly CellBorder m_CellBorderA;
        private readonly CellBorderFormat m_CellBorderFormatA;
        private readonly CellBorder m_CellBorderB;
        private readonly CellBorderFormat m_CellBorderFormatB;

        /// <summary>
        /// Each pair is passed format first, then border, which is the reverse of the order of the
        /// fields and properties.
        /// </summary>
        public CellBorderCommandValue(CellBorderFormat cellBorderFormatA, CellBorder cellBorderA, CellBorderFormat cellBorderFormatB, CellBorder cellBorderB)
        {
            m_CellBorderFormatA = cellBorderFormatA;
            m_CellBorderFormatB = cellBorderFormatB;
            m_CellBorderA = cellBorderA;
            m_CellBorderB = cellBorderB;
        }

        /// <summary>
        /// With this constructor the B border and format stay at their default values.
        /// </summary>
        public CellBorderCommandValue(CellBorderFormat cellBorderFormat, CellBorder cellBorder)
        {
            m_CellBorderFormatA = cellBorderFormat;
            m_CellBorderA = cellBorder;
        }

        public CellBorder CellBorderA
        { get { return m_CellBorderA; } }

        public CellBorder CellBorderB
        { get { return m_CellBorderB; } }

        public CellBorderFormat CellBorderFormatA
        { get { return m_CellBorderFormatA; } }

        public CellBorderFormat CellBorderFormatB
        { get { return m_CellBorderFormatB; } }
    }
}
