/*
 * Lists the signing states of a sequence, numbered 1 to 7, each paired with a resource key in
 * Cm6SqlQueryResources and converted through EnumDescriptionConverter.
 */
using System.ComponentModel;
using Mivotor.Common.Utilities;

namespace Mivotor.Chromeleon.Data.Chromeleon6DataAccess.InjectionQuery
{
    [TypeConverter(typeof(EnumDescriptionConverter))]
    public enum Cm6SequenceSignStatus
    {
        /// <summary>
        /// Zero is the enum's default, so a sign status that was never assigned reads as this
        /// value. It has no ResourceDescription and is not the same as NotSigned, which is 2.
        /// </summary>
        UnknownEnumValue = 0,
        [ResourceDescription("SignStatusApproved", typeof(Cm6SqlQueryResources))]
        Approved = 1,
        [ResourceDescription("SignStatusNotSigned", typeof(Cm6SqlQueryResources))]
        NotSigned = 2,
        [ResourceDescription("SignStatusReviewed", typeof(Cm6SqlQueryResources))]
        Reviewed = 3,
        [ResourceDescription("SignStatusSubmitted", typeof(Cm6SqlQueryResources))]
        Submitted = 4,
        [ResourceDescription("SignStatusWaitingForApproval", typeof(Cm6SqlQueryResources))]
        WaitingForApproval = 5,
        [ResourceDescription("SignStatusWaitingForReview", typeof(Cm6SqlQueryResources))]
        WaitingForReview = 6,
        [ResourceDescription("SignStatusWaitingForSubmit", typeof(Cm6SqlQueryResources))]
        WaitingForSubmit = 7
    }
}
