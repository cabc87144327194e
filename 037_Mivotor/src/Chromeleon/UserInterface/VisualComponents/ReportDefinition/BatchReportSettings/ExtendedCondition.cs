using System;

namespace Mivotor.Chromeleon.UserInterface.VisualComponents.ReportDefinition.BatchReportSettings
{
    /// <summary>
    /// Flags for optional extended conditions for filtering injections
    /// </summary>
    [Flags]
    public enum ExtendedCondition
    {
        /// <summary>
        /// Injection does not have an extended type
        /// </summary>
        None = 0,

        /// <summary>
        /// Injection is at index 0 for the sequence (ignoring interspersed bracketing injections)
        /// </summary>
        FirstInjection = 0x01,

        /// <summary>
        /// Injection is the last sequence injection
        /// </summary>
        LastInjection = 0x02,

        /// <summary>
        /// Injection is the last repetitive standard injection before one or more interspersed bracketing injections (only applicable OnlineBatch Reports)
        /// </summary>
        LastStandardInjection = 0x04,

        /// <summary>
        /// Unknown enum value, to be used as return value for "impossible" enum-result
        /// </summary>
        UnknownEnumValue = 0xffff
    }
}
