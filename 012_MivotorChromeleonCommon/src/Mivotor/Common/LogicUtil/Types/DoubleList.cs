using System.Collections.Generic;

namespace Mivotor.Common.LogicUtil.Types
{
    /// <summary>
    /// A list of numbers.
    /// </summary>
    public class DoubleList : List<double>
    {
        public DoubleList()
        {
        }

        public DoubleList(IEnumerable<double> values)
            : base(values)
        {
        }
    }
}
