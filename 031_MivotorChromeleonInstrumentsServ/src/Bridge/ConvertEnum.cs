// The bridge to the real-time kernel: the controller's values as the kernel's codes and back. The kernel takes
// the numbers of the controller's enumerations as they are.
namespace Mivotor.Chromeleon.Instruments.Server.Bridge
{
    using Mivotor.Chromeleon.Common.LicenseManagement;
    using Mivotor.Chromeleon.Common.Symbols.Interfaces;
    using Mivotor.Chromeleon.Data;
    using Mivotor.Chromeleon.RawData;
    using Mivotor.InstrumentServerInterfaces;

    public static class ConvertEnum
    {
        /// <summary>The kernel's code of an audit level.</summary>
        public static int ToChromeleon6(this AuditLevel level)
        {
            return (int)level;
        }

        /// <summary>The audit level of the kernel's code.</summary>
        public static AuditLevel ToChromeleon7(this int level)
        {
            return (AuditLevel)level;
        }

        public static int ToChromeleon6(this SampleType type)
        {
            return (int)type;
        }

        public static int ToChromeleon6(this InjectionStatus status)
        {
            return (int)status;
        }

        public static int ToChromeleon6(this LicenseMode mode)
        {
            return (int)mode;
        }

        public static int ToUnmanagedValue(this ProgramKind kind)
        {
            return (int)kind;
        }

        public static ProgramKind ToManagedProgramKind(int kind)
        {
            return (ProgramKind)kind;
        }

        public static int ToUnmanagedValue(this PropertyDataType type)
        {
            return (int)type;
        }

        public static PropertyDataType ToManagedValue(this int type)
        {
            return (PropertyDataType)type;
        }

        /// <summary>The detector type of the kernel's code of a spectral detector.</summary>
        public static DetectorType ToChromeleon7DetectorType(int detectorType)
        {
            return (DetectorType)detectorType;
        }
    }
}
