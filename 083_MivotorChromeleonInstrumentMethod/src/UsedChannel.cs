// Written from the callers in 034 and 039 (the eWorkflow editor's and the sequence wizard's preferred channel lists).
using Mivotor.Chromeleon.Common.Symbols.Interfaces;

namespace Mivotor.Chromeleon.InstrumentMethod.Interfaces
{
    /// <summary>A channel an instrument method acquires on: its device in the method's symbol table.</summary>
    public class UsedChannel
    {
        /// <summary>The name of the 3D field channel device (the one whose data are spectra, not a signal).</summary>
        public const string ThreeDFieldName = "3DFIELD";

        public UsedChannel(IDevice device)
        {
            Device = device;
        }

        public IDevice Device { get; private set; }

        /// <summary>The channel's name (its device's).</summary>
        public string Name
        {
            get { return Device.Name; }
        }

        /// <summary>Whether the channel records a 3D field (its device is the 3D field device) rather than a signal.</summary>
        public bool Is3DChannel
        {
            get { return Name != null && Name.EndsWith(ThreeDFieldName, System.StringComparison.OrdinalIgnoreCase); }
        }
    }
}
