namespace Mivotor.Chromeleon.Data.Chromeleon6DataAccess.InjectionQuery
{
    using System.ComponentModel;

    using Mivotor.Common.Utilities;
    
    /// <summary>
    /// Shown names come from resource strings; UnknownEnumValue has none, and 0 is reserved for
    /// values that are not known.
    /// </summary>
    [TypeConverter(typeof(EnumDescriptionConverter))]
    public enum Cm6SampleAutoPurificationType
    {
        /// <summary>
        /// The type is not known.
        /// </summary>
        UnknownEnumValue = 0,

        /// <summary>
        /// Analytic mode for auto-purification.
        /// </summary>
        [ResourceDescription("AutoPurificationTypeAnalytic", typeof(Cm6SqlQueryResources))]
        Analytic = 1,

        /// <summary>
        /// Preparatory fraction collection mode for auto-purification.
        /// </summary>
        [ResourceDescription("AutoPurificationTypeFraction", typeof(Cm6SqlQueryResources))]
        Fraction = 2,

        /// <summary>
        /// Preparatory injection mode for auto-purification.
        /// </summary>
        [ResourceDescription("AutoPurificationTypePreparation", typeof(Cm6SqlQueryResources))]
        Preparation = 3
    }
}
