/*
 * Carries the outcome of several license requests as one serializable result. It holds a list of
 * RequestLicenseResult entries, either copied from the caller's sequence or left empty, and
 * exposes it read-only through BulkLicenseResult.
 */
using System;
using System.Collections.Generic;

using Mivotor.Common.Serialization;

namespace Mivotor.Chromeleon.Common.LicenseManagement.Commands
{
    [CmDataContract(KnownTypes = "GetKnownTypes")]
    class BulkRequestLicenseResult : ICmExtensibleDataObject
    {
        [CmDataMember(MemberName = "BulkLicenseResult")]
        readonly List<RequestLicenseResult> m_BulkLicenseResult;

        static List<Type> s_KnownTypeList;

        /// <summary>
        /// Copies results into a new list, so later changes to the caller's collection are not seen
        /// here. A null sequence throws ArgumentNullException.
        /// </summary>
        public BulkRequestLicenseResult(IEnumerable<RequestLicenseResult> results)
        {
            m_BulkLicenseResult = new List<RequestLicenseResult>(results);
        }

        BulkRequestLicenseResult()
        {
            m_BulkLicenseResult = new List<RequestLicenseResult>();
        }

        public IEnumerable<RequestLicenseResult> BulkLicenseResult
        {
            get
            {
                return m_BulkLicenseResult;
            }
        }

        /// <summary>
        /// The CmDataContract attribute names this method in its KnownTypes string, so renaming it
        /// breaks that link. It builds the list once and returns the same instance afterwards.
        /// </summary>
        static IEnumerable<Type> GetKnownTypes()
        {
            if (s_KnownTypeList == null)
            {
                s_KnownTypeList = new List<Type>
                {
                    typeof(RequestLicenseResult),
                };
            }

            return s_KnownTypeList;
        }

        #region ICmExtensibleDataObject Members
        public CmExtensionDataObject ExtensionData
        {
            get;
            set;
        }
        #endregion
    }
}
