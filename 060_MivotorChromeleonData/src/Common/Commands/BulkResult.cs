/*
 * Wraps several command results in one serialized message. The contract attribute names
 * GetKnownTypes so that the serializer can recognize the concrete result subclasses held in the
 * ResultBase list, which is sent under the member name ResultList.
 */
using System;
using System.Collections.Generic;
using Mivotor.Common.Serialization;

namespace Mivotor.Chromeleon.Data.Common.Commands
{
    [CmDataContract(KnownTypes = "GetKnownTypes")]
    public class BulkResult
    {
        /// <summary>
        /// Private parameterless constructor for the serializer. List stays null until it is
        /// deserialized or set.
        /// </summary>
        private BulkResult()
        {
        }

        public BulkResult(List<ResultBase> results)
        {
            List = results;
        }

        [CmDataMember(MemberName = "ResultList")]
        public List<ResultBase> List { get; set; }

        private static List<Type> m_KnownTypeList = null;
        /// <summary>
        /// Builds the type list on the first call and returns the same cached list afterwards. A
        /// result subclass left out here is not declared as a known type for this contract.
        /// </summary>
        static IEnumerable<Type> GetKnownTypes()
        {
            if (m_KnownTypeList == null)
            {
                m_KnownTypeList = new List<Type>();
                m_KnownTypeList.Add(typeof(AcquireLocksResult));
                m_KnownTypeList.Add(typeof(GetInfoResult));
                m_KnownTypeList.Add(typeof(HeartBeatResult));
                m_KnownTypeList.Add(typeof(ReleaseLocksResult));
                m_KnownTypeList.Add(typeof(RevokeLocksResult));
            }

            return m_KnownTypeList;
        }
    }
}
