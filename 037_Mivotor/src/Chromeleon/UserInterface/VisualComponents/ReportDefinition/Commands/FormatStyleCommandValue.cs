/*
 * Pairs a line format with a fill format as one read-only command value; both are fixed at
 * construction and returned unchanged by the two properties.
 */
namespace Mivotor.Chromeleon.UserInterface.VisualComponents.ReportDefinition.Commands
{
    using Mivotor.Common.Controls;

    public class FormatStyleCommandValue
    {
        private readonly LineFormat m_LineFormat;
        private readonly FillFormat m_FillFormat;

        public FormatStyleCommandValue(LineFormat lineFormat, FillFormat fillFormat)
        {
            m_LineFormat = lineFormat;
            m_FillFormat = fillFormat;
        }

        public LineFormat LineFormat { get { return m_LineFormat; } }

        public FillFormat FillFormat { get { return m_FillFormat; } }
    }
}
