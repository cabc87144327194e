namespace Mivotor.Chromeleon.Data
{
    /// <summary>
    /// Spectra matching window interpretation.
    /// </summary>
    public enum WindowInterpretation
    {
        /// <summary>
        /// Zero is the default, so an unset interpretation is unknown rather than absolute.
        /// </summary>
        UnknownEnumValue = 0,
        ///<summary>
        ///Absolute.
        ///</summary>
        Absolute = 1,

        ///<summary>
        ///Relative.
        ///</summary>
        Relative = 2,

        // Names the processing method objects use; where an existing value means the same, the name stands for it.
        RetentionTimeUnits = Absolute,
        Percent = Relative,
        UnitInMass = 3,
        AutoAlgorithm = 4,
        // The peak starts on or after the expected time (068's ChemStation import).
        OnOrAfter = 5
    }
}
