namespace Mivotor.Chromeleon.Data
{
    using System.ComponentModel;
    using Mivotor.Chromeleon.Data.Interfaces.Resources;
    using Mivotor.Common.Utilities;

    /// <summary>
    /// Spectra match types (least square/correlation).
    /// </summary>
    [TypeConverter(typeof(EnumDescriptionConverter))]
    public enum SpectraMatchCriterion
    {
        ///<summary>
        ///Least square.
        ///</summary>
        [ResourceDescription("LeastSquare", typeof(Enums))]
        LeastSquare,

        ///<summary>
        ///WeightedLeastSquare.
        ///</summary>
        [ResourceDescription("WeightedLeastSquare", typeof(Enums))]
        WeightedLeastSquare,

        ///<summary>
        ///Correlation.
        ///</summary>
        [ResourceDescription("Correlation", typeof(Enums))]
        Correlation,

        ///<summary>
        ///Unknown value.
        ///</summary>
        UnknownEnumValue,

        // Names the processing method objects use; where an existing value means the same, the name stands for it.
        Relative = LeastSquare,
        Absolute = 4,
        Similarity = Correlation,
        Identical = 5,
        Difference = 6,
        AFactor = 7,
        Euclidean = 8,
        CityBlock = 9,
        MinMax = 10
    };

    /// <summary>
    /// Spectrum derivative (none, first deriv, second deriv...).
    /// </summary>
    [TypeConverter(typeof(EnumDescriptionConverter))]
    public enum SpectrumDerivative
    {
        ///<summary>
        ///None.
        ///</summary>
        [ResourceDescription("None", typeof(Enums))]
        None,

        ///<summary>
        ///First Derivative.
        ///</summary>
        [ResourceDescription("FirstDerivative", typeof(Enums))]
        FirstDerivative,

        ///<summary>
        ///Second Derivative.
        ///</summary>
        [ResourceDescription("SecondDerivative", typeof(Enums))]
        SecondDerivative,

        ///<summary>
        ///Unknown value.
        ///</summary>
        UnknownEnumValue,

        // Names the processing method objects use; where an existing value means the same, the name stands for it.
        Original = None,
        First = FirstDerivative,
        Second = SecondDerivative
    }
}
