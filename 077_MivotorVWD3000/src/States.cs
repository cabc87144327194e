namespace Mivotor.VWD3000
{
    /// <summary>Values of the UV_Lamp property.</summary>
    internal enum UVLampState
    {
        Error = -2,
        Ignition = -1,
        Off = 0,
        On = 1
    }

    /// <summary>Values of the VIS_Lamp property.</summary>
    internal enum VISLampState
    {
        Error = -2,
        Ignition = -1,
        Off = 0,
        On = 1
    }

    /// <summary>Values of the WvlCalibStatus and FilterCalibration properties.</summary>
    internal enum WavelengthCalibrationQualification
    {
        Unknown = -2,
        Initialized = -1,
        Running = 0,
        Okay = 1,
        Error = 2
    }

    /// <summary>Attribute ids the main device gives itself (IAttributeDefinition).</summary>
    internal enum Attribute : short
    {
        CommunicationCommands = 1
    }

    /// <summary>What the sensor expansion board shows on its display (flags).</summary>
    internal class SEBDisplay
    {
        internal enum DisplayValue
        {
            pH = 1,
            Conductivity = 2
        }
    }
}
