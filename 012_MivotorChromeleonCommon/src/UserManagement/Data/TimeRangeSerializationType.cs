namespace Mivotor.Chromeleon.Common.UserManagement.Data
{
    /// <summary>
    /// The numbers a <see cref="TimeRange"/> unit is stored under; they must never change.
    /// </summary>
    internal enum TimeRangeSerializationType
    {
        UnknownEnumValue = 0,
        Milliseconds = 1,
        Seconds = 2,
        Minutes = 3,
        Days = 4,
        Weeks = 5,
        Months = 6,
        Years = 7,
        Unlimited = 8,
        Hours = 9
    }
}
