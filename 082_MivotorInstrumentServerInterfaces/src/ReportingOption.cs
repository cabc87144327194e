// Written from the callers in 063 (the report manager reads the option of a sequence and the one its instrument
// enforces). The values are those of the instrument views' own ReportingOption (044), whose report setup combo
// box lists them by index.
namespace Mivotor.InstrumentServerInterfaces
{
    /// <summary>When the reports of a queued sequence are made.</summary>
    public enum ReportingOption
    {
        /// <summary>After each injection.</summary>
        EndOfInjection,

        /// <summary>Once the sequence is done.</summary>
        EndOfSequence,

        /// <summary>Once the queue is done.</summary>
        EndOfQueue,

        UnknownEnumValue
    }
}
