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
        UnknownEnumValue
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
    }
}
