// Stands in for the instrument vendor's LC system interface library (Talrelor.ACQUITY.IInstrumentSystem):
// the types the system client's calls take and give. It loads with the client; the driver checks the
// version of both (at least 1.5).
[assembly: System.Reflection.AssemblyVersion("1.5.0.0")]

namespace Talrelor.ACQUITY
{
    /// <summary>State of the LC system, by the names the driver maps to its own states.</summary>
    public enum SystemState
    {
        Unknown,
        Ready,
        Acquiring
    }

    public enum PrintFormat
    {
        text,
        html
    }
}
