/*
 * Request data carrying credentials and a query file URI. The KnownTypes setting names
 * GetKnownTypes, which tells the serializer about CmCredentials.
 */
using System;
using System.Collections.Generic;

using Mivotor.Common.Serialization;

namespace Mivotor.Chromeleon.Common.Scheduler.Contracts.Data
{
    /// <summary>
    /// Request object of CheckCm6DataSources.
    /// </summary>
    [CmDataContract(KnownTypes = "GetKnownTypes")]
    public class CheckCm6DataSourcesRequest
    {
        public CheckCm6DataSourcesRequest() { }

        /// <summary>
        /// Gets or sets CmCredentials.
        /// </summary>
        [CmDataMember(MemberName = "CmCredentials")]
        public CmCredentials CmCredentials { get; set; }

        /// <summary>
        /// Gets or sets Cm6QueryFileUri.
        /// </summary>
        [CmDataMember(MemberName = "QueryFileUri")]
        public Uri QueryFileUri { get; set; }

        /// <summary>
        /// Lists CmCredentials for the serializer's known types; it is the one member type declared
        /// here besides Uri.
        /// </summary>
        private static IEnumerable<Type> GetKnownTypes()
        {
            return new List<Type> { typeof(CmCredentials) };
        }
    }
}
