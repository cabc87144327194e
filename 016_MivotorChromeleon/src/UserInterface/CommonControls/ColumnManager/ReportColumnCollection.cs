// Written from the callers in 038 (and 034).
using System.Collections.Generic;
using System.Linq;
using Mivotor.Common.Serialization;

namespace Mivotor.Chromeleon.UserInterface.CommonControls.ColumnManager
{
    /// <summary>
    /// The report columns of a layout, by id. Shell: the members its callers use beyond these are still
    /// to be written (see 038's report).
    /// </summary>
    [CmDataContract]
    public class ReportColumnCollection : List<ReportColumn>
    {
        /// <summary>The column with <paramref name="id"/>, or null.</summary>
        public ReportColumn this[string id]
        {
            get { return this.FirstOrDefault(column => column.Id == id); }
        }

        public bool Contains(string id)
        {
            return this[id] != null;
        }
    }
}
