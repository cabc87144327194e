/*
 * Request data with no members; sending an instance is itself the request.
 */
using Mivotor.Common.Serialization;

namespace Mivotor.Chromeleon.Common.Scheduler.Contracts.Data
{
    /// <summary>
    /// Request object of CheckApplyCm6User.
    /// </summary>
    [CmDataContract]
    public class CheckCm6UserAccountRequest
    {
        public CheckCm6UserAccountRequest() { }
    }
}
