using System;

namespace Mivotor.Chromeleon.Common.DataTypes
{
    /// <summary>Which parts of a date and time value are shown.</summary>
    [Flags]
    public enum DateTimeFormatOptions
    {
        DateAndTime = 0,
        DateOnly = 1,
        TimeOnly = 2
    }
}
