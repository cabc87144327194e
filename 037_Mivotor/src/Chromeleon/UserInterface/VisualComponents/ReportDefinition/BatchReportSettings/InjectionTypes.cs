using System;
using Mivotor.Chromeleon.Data;

namespace Mivotor.Chromeleon.UserInterface.VisualComponents.ReportDefinition.BatchReportSettings
{    
    /// <summary>
    /// Flags for injections types
    /// </summary>
    /// <remarks>
    /// Has the advantage over <see cref="Mivotor.Chromeleon.Data.InjectionType"/> to be flagged, i.e. injections types
    /// can simulaneously be selected. These flags are mapped with <see cref="InjectionType" />
    /// </remarks>
    [Flags]
    public enum InjectionTypes
    {
        /// <summary>
        /// Sample is not of the type of any kind of pre-defined types, but should be integrated
        /// </summary>
        None = 0,

        /// <summary>
        /// Sample is of type blank
        /// </summary>
        BlankInjection = 0x01,

        /// <summary>
        /// Sample is of type matrix
        /// </summary>
        MatrixInjection = 0x02,

        /// <summary>
        /// Sample is of type spiked
        /// </summary>
        SpikedInjection = 0x04,

        /// <summary>
        /// Sample is of type unspiked
        /// </summary>
        UnspikedInjection = 0x08,

        /// <summary>
        /// Sample is of type standard
        /// </summary>
        StandardInjection = 0x10,

        /// <summary>
        /// Sample is of type validate
        /// </summary>
        ValidateInjection = 0x20,

        /// <summary>
        /// Sample is of type unknown
        /// </summary>
        UnknownInjection = 0x40,

        /// <summary>
        /// Sample is of all types
        /// </summary>
        All = BlankInjection | MatrixInjection | SpikedInjection | UnspikedInjection | StandardInjection | ValidateInjection | UnknownInjection,

        /// <summary>
        /// Unknown enum value, to be used as return value for "impossible" enum-result
        /// </summary>
        UnknownEnumValue = 0xffff
    }
}
