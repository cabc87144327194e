namespace Mivotor.Chromeleon.Instruments.Server.Bridge
{
    using Mivotor.Chromeleon.Common.Symbols.Interfaces;

    /// <summary>Converts the controller's values to the kernel's codes and back (placeholder, filled below).</summary>
    public static class ConvertEnum
    {
        public static int ToChromeleon6(AuditLevel level) { return (int)level; }
        public static AuditLevel ToChromeleon7(this int level) { return (AuditLevel)level; }
        public static int ToUnmanagedValue(ProgramKind kind) { return (int)kind; }
        public static ProgramKind ToManagedProgramKind(int kind) { return (ProgramKind)kind; }
    }
}
