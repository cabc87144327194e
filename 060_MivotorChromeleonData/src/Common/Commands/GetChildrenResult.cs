/*
 * Carries the child items of a data item as a serialized list and registers DataItemInfo as the
 * known type for the list's elements.
 */
using System;
using System.Collections.Generic;
using Mivotor.Common.Serialization;

namespace Mivotor.Chromeleon.Data.Common.Commands
{
    [CmDataContract(KnownTypes = "GetKnownTypes")]
    public class GetChildrenResult
    {
        public GetChildrenResult()
        {

        }

        public GetChildrenResult(List<DataItemInfo> list)
        {
            ChildrenList = list;
        }

        [CmDataMember]
        public List<DataItemInfo> ChildrenList { get; set; }

        private static List<Type> m_KnownTypeList = null;
        /// <summary>
        /// Builds the one-entry type list on the first call; later calls return the same list
        /// instance.
        /// </summary>
        static IEnumerable<Type> GetKnownTypes()
        {
            if (m_KnownTypeList == null)
            {
                m_KnownTypeList = new List<Type>();
                m_KnownTypeList.Add(typeof(DataItemInfo));
            }

            return m_KnownTypeList;
        }
    }
}
