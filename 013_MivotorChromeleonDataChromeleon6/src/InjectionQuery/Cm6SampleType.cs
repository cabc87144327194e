/*
 * Lists the sample types numbered 1 to 7, each paired with a resource key in Cm6SqlQueryResources,
 * with conversion routed through EnumDescriptionConverter.
 */
using System.ComponentModel;
using Mivotor.Common.Utilities;

namespace Mivotor.Chromeleon.Data.Chromeleon6DataAccess.InjectionQuery
{
    [TypeConverter(typeof(EnumDescriptionConverter))]
    public enum Cm6SampleType
    {
        /// <summary>
        /// Zero is the enum's default and marks a type that was never set. It has no
        /// ResourceDescription and is distinct from Unknown, which is 5.
        /// </summary>
        UnknownEnumValue = 0,
        [ResourceDescription("SampleTypeBlankRun", typeof(Cm6SqlQueryResources))]
        BlankRun = 1,
        [ResourceDescription("SampleTypeMatrixBlank", typeof(Cm6SqlQueryResources))]
        MatrixBlank = 2,
        [ResourceDescription("SampleTypeSpiked", typeof(Cm6SqlQueryResources))]
        Spiked = 3,
        [ResourceDescription("SampleTypeStandard", typeof(Cm6SqlQueryResources))]
        Standard = 4,
        [ResourceDescription("SampleTypeUnknown", typeof(Cm6SqlQueryResources))]
        Unknown = 5,
        [ResourceDescription("SampleTypeUnspiked", typeof(Cm6SqlQueryResources))]
        Unspiked = 6,
        [ResourceDescription("SampleTypeValidate", typeof(Cm6SqlQueryResources))]
        Validate = 7
    }
}
