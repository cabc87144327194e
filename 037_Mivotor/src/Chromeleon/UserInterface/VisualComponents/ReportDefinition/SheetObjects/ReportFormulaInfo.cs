using Mivotor.Common.Controls;
using Mivotor.Common.Serialization;

namespace Mivotor.Chromeleon.UserInterface.VisualComponents.ReportDefinition.SheetObjects
{
    /// <summary>
    /// Identifying information for a formula in the report sheet.
    /// </summary>
    [CmDataContract(SerializeInherit = false, SerializeDataMember = false)]
    public class ReportFormulaInfo : ICmSerializable
    {
        #region ctor

        private string m_SheetName;
        private CellRange m_CellRange;
        private string m_Formula;

        /// <summary>
        /// For serialization.
        /// </summary>
        protected ReportFormulaInfo()
        { }

        /// <summary>
        /// Basic constructor that provides all formula information.
        /// </summary>
        /// <param name="sheetName"></param>
        /// <param name="cellRange"></param>
        /// <param name="formula"></param>
        public ReportFormulaInfo(string sheetName, CellRange cellRange, string formula)
        {
            m_SheetName = sheetName;
            m_CellRange = cellRange;
            m_Formula = formula;
        }

        /// <summary>
        /// Name of the sheet containing the formula.
        /// </summary>
        public string SheetName
        {
            get
            {
                return m_SheetName;
            }
        }

        /// <summary>
        /// Cell range of the cell object containing the formula.
        /// </summary>
        public CellRange CellRange
        {
            get
            {
                return m_CellRange;
            }
        }

        /// <summary>
        /// The expression contained in the formula.
        /// </summary>
        public string Formula
        {
            get
            {
                return m_Formula;
            }
        }
        #endregion

        #region ICmSerializable Members

        /// <summary>
        /// Deserialization.
        /// </summary>
        /// <param name="source"></param>
        public void ReadFrom(ICmSerializationSource source)
        {
            // All three entries are read with the same flag, so each is expected in the stored
            // data written by WriteTo.
            source.ReadString("SheetName", out m_SheetName, true);
            m_CellRange = source.ReadKnownObject<CellRange>("CellRange", true);
            source.ReadString("Formula", out m_Formula, true);
        }

        /// <summary>
        /// Serialization.
        /// </summary>
        /// <param name="target"></param>
        public void WriteTo(ICmSerializationTarget target)
        {
            // The entry names and their order match ReadFrom; renaming one makes stored formula
            // information unreadable.
            target.WriteString("SheetName", m_SheetName);
            target.WriteObject("CellRange", m_CellRange);
            target.WriteString("Formula", m_Formula);
        }
        #endregion
    }
}
