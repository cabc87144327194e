// Written from the callers in 038 (and 034).
using System.Collections.Generic;

namespace Mivotor.Chromeleon.UserInterface.CommonControls.ColumnManager
{
    /// <summary>The columns of a <see cref="ColumnManagement{T}"/> in their order.</summary>
    public class ColumnVisibilityManagement : List<ColumnInfo>
    {
        /// <summary>The start of the captions of columns that show custom variables (it tells them apart from the standard columns).</summary>
        public const string CustomColumnPrefix = "Custom_";
    }
}
