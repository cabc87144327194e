using System;

namespace Brimerel.AIAS1310.AIAS1310
{
    /// <summary>
    /// The range a register value may take (Min..Max, inclusive) and the factor between the user
    /// value and the register value.
    /// </summary>
    public class LimitUInt16Value
    {
        public UInt16 Factor { get; private set; }
        public UInt16 Min { get; private set; }
        public UInt16 Max { get; private set; }

        public LimitUInt16Value(UInt16 factor, UInt16 min, UInt16 max)
        {
            Factor = factor;
            Min = min;
            Max = max;
        }
    }
}
