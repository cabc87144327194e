/*
 * Mutable holder for one grid cell's report value and format string, both null until set;
 * VirtualRenderArea keeps these in its flat list and writes nothing for null values.
 */
using Mivotor.Common.ReportFormula;

namespace Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.ReportView.Tables
{
    public class VirtualRenderCell
    {
        private Mivotor.Common.ReportFormula.ReportValue m_Value;
        private string m_Format;

        public Mivotor.Common.ReportFormula.ReportValue Value { get { return m_Value; } set { m_Value = value; } }
        public string Format { get { return m_Format; } set { m_Format = value; } }
    }
}
