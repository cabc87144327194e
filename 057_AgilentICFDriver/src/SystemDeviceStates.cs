namespace Agilent.ICF.Driver
{
    /// <summary>Values of the system device's yes/no state properties (IsInitializedForRun, IsReadyForInjection).</summary>
    internal enum ToggleState
    {
        No = 0,
        Yes = 1
    }

    /// <summary>Values of the Overlapping property: whether the next sample is prepared during a run.</summary>
    internal enum Overlapping
    {
        Disabled = 0,
        Enabled = 1
    }

    /// <summary>Values of the VolumeSpecification property: where the injection volume comes from.</summary>
    internal enum VolumeSpecification
    {
        VolumeAsMethod = 0,
        VolumeFromInjectionList = 1
    }
}

namespace Mivotor.Chromeleon.SharedInterop
{
    /// <summary>Whether a switched function of the instrument runs; Off is 0.</summary>
    internal enum FlowControl
    {
        Off = 0,
        On = 1
    }
}
