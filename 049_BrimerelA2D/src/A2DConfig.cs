namespace Brimerel.A2D
{
    #region enum SharingModes
    /// <summary>Defines modes for sharing of A2D Driver</summary>
    internal enum SharingModes
    {
        /// <summary>
        /// Members take implicit values 0, 1 and 2 in declaration order, so inserting or reordering
        /// members changes any stored or cast numeric values.
        /// </summary>
        Instrument,
        Port,
        Disabled,
    }
    #endregion

    #region enum SimulationModes
    /// <summary>Defines modes for simulating A2D values</summary>
    internal enum SimulationModes
    {
        /// <remarks>Simulation currently inactive</remarks>
        None,
        /// <remarks>Generate simulated values from sine wave</remarks>
        SineWave,
        /// <remarks>Capture live values in recording file</remarks>
        Record,
        /// <remarks>Replay previously captured values from recording file</remarks>
        Replay,
    }
    #endregion

    #region enum SynchronisationModes
    /// <summary>Defines modes for synchronised sampling</summary>
    internal enum SynchronisationModes
    {
        /// <summary>
        /// As the first member, None is the value 0, so an unassigned field of this type reads as
        /// None.
        /// </summary>
        None,
        ControlledAs,
        UncontrolledAs,
    }
    #endregion
}
