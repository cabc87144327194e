// Written from the callers in 044 (the eWorkflow manager's grid): the cell type of a [Flags] enumeration value,
// shown as the names of the flags it holds.
using System;
using System.Linq;
using System.Runtime.Serialization;
using global::Syncfusion.Windows.Forms.Grid;

namespace Mivotor.Common.GridExtensions.Syncfusion
{
    [Serializable]
    public class GridFlaggedEnumCellModel : GridStaticCellModel
    {
        public GridFlaggedEnumCellModel(GridModel grid)
            : base(grid)
        {
        }

        protected GridFlaggedEnumCellModel(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }

        /// <summary>The names of the flags the value holds, separated by commas; other values as the style formats them.</summary>
        public override string GetFormattedText(GridStyleInfo style, object value, int textInfo)
        {
            var flags = value as Enum;
            if (flags == null || !flags.GetType().IsDefined(typeof(FlagsAttribute), false))
                return base.GetFormattedText(style, value, textInfo);
            long bits = Convert.ToInt64(flags);
            var names = Enum.GetValues(flags.GetType()).Cast<Enum>()
                .Where(flag => Convert.ToInt64(flag) != 0 && (bits & Convert.ToInt64(flag)) == Convert.ToInt64(flag))
                .Select(flag => flag.ToString());
            return string.Join(", ", names);
        }
    }
}
