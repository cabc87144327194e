/*
 * Response data holding one flag, serialized under its own name. A new instance has the flag
 * false.
 */
using Mivotor.Common.Serialization;

namespace Mivotor.Chromeleon.Common.Scheduler.Contracts.Data
{
    /// <summary>
    /// Response object of CheckApplyCm6User.
    /// </summary>
    [CmDataContract]
    public class CheckCm6UserAccountResponse
    {
        public CheckCm6UserAccountResponse() { }

        /// <summary>
        /// Gets or sets IsCm6UserModeDisabled.
        /// </summary>
        [CmDataMember(MemberName = "IsCm6UserModeDisabled")]
        public bool IsCm6UserModeDisabled { get; set; }
    }
}
