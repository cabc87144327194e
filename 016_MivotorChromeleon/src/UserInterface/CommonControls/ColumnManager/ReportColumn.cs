// Written from the callers in 038 (and 034): a column of a grid that shows the value a report formula gives
// for each injection.
using System;
using Mivotor.Common.Serialization;

namespace Mivotor.Chromeleon.UserInterface.CommonControls.ColumnManager
{
    /// <summary>
    /// A report column: its id (the grid column's name) and the report formula whose value it shows.
    /// Shell: the members its callers use beyond these are still to be written (see 038's report).
    /// </summary>
    [CmDataContract]
    public class ReportColumn
    {
        [CmDataMember(MemberName = "Id")]
        private string m_Id;

        [CmDataMember(MemberName = "Formula", IsRequired = false)]
        private string m_Formula;

        public ReportColumn()
        {
        }

        public ReportColumn(string id, string formula)
        {
            m_Id = id;
            m_Formula = formula;
        }

        public string Id
        {
            get { return m_Id; }
        }

        public string Formula
        {
            get { return m_Formula; }
        }
    }
}
