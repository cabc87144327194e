/*
 * Lists the sample states an injection query can report, numbered 1 to 8. Each one is paired with
 * a resource key and the Cm6SqlQueryResources type, and the TypeConverter attribute routes
 * conversion of these values through EnumDescriptionConverter.
 */
using System.ComponentModel;
using Mivotor.Common.Utilities;

namespace Mivotor.Chromeleon.Data.Chromeleon6DataAccess.InjectionQuery
{
    [TypeConverter(typeof(EnumDescriptionConverter))]
    public enum Cm6SampleStatus
    {
        /// <summary>
        /// Zero is what default(Cm6SampleStatus) yields, so a status that was never assigned reads
        /// as this value. Unlike the others, it has no ResourceDescription.
        /// </summary>
        UnknownEnumValue = 0,
        [ResourceDescription("SampleStatusFinished", typeof(Cm6SqlQueryResources))]
        Finished = 1,
        [ResourceDescription("SampleStatusInterrupted", typeof(Cm6SqlQueryResources))]
        Interrupted = 2,
        [ResourceDescription("SampleStatusMultiple", typeof(Cm6SqlQueryResources))]
        Multiple = 3,
        [ResourceDescription("SampleStatusPreparingMultiple", typeof(Cm6SqlQueryResources))]
        PreparingMultiple = 4,
        [ResourceDescription("SampleStatusPreparingSingle", typeof(Cm6SqlQueryResources))]
        PreparingSingle = 5,
        [ResourceDescription("SampleStatusRunningMultiple", typeof(Cm6SqlQueryResources))]
        RunningMultiple = 6,
        [ResourceDescription("SampleStatusRunningSingle", typeof(Cm6SqlQueryResources))]
        RunningSingle = 7,
        [ResourceDescription("SampleStatusSingle", typeof(Cm6SqlQueryResources))]
        Single = 8
    }
}
