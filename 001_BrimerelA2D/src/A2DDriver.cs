/*
 * Declares the enums for per-channel acquisition state and for channel sharing, synchronisation
 * and simulation modes.
 */
using Mivotor.Chromeleon.DDK;
using Mivotor.Chromeleon.Symbols;

namespace Brimerel.A2D
{
    /// <summary>
    /// Declaration order matters: the device-wide state is taken as the larger integer value of the
    /// two channel states.
    /// </summary>
    internal enum State
    {
        Idle,
        Monitoring,
        WaitInject,
        WaitSolvent,
        WaitNext,
        Acquiring,
        PortAcquiring,
    }

    internal enum SharingModes
    {
        Instrument,
        Port,
        Disabled
    }

    internal enum SynchronisationModes
    {
        None,
        ControlledAs,
        UncontrolledAs
    }

    internal enum SimulationModes
    {
        None,
        SineWave,
        Record,
        Replay
    }
}
