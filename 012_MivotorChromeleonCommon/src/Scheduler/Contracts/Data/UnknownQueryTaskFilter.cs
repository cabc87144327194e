/*
 * Represents a task filter whose concrete type is not recognized, built either from a
 * serialization source or by wrapping an arbitrary object. Its name and string form come from
 * whichever of the two it was built from.
 */
using System;
using System.Linq;
using Mivotor.Common.Serialization;

namespace Mivotor.Chromeleon.Common.Scheduler.Contracts.Data
{
    public class UnknownQueryTaskFilter : IUnknownTaskFilter
    {
        private readonly string m_FilterType;
        private readonly object m_UnknownObject;
        private readonly string m_FilterTypeValue;

        public UnknownQueryTaskFilter(ICmSerializationSource source)
        {
            // The filter type is the name of the first sub-source, or null when there are none.
            m_FilterType = source.SubSources.Select(subSource => subSource.Name).FirstOrDefault();
            // The key is the TaskFilterType property, which at this point returns m_FilterType
            // because m_UnknownObject is still null, so that assignment must stay above this read.
            source.ReadString(TaskFilterType, out m_FilterTypeValue, true);
            m_UnknownObject = null;
        }

        public UnknownQueryTaskFilter(object unknownObject)
        {
            m_UnknownObject = unknownObject;
            m_FilterType = null;
        }

        public string TaskFilterType
        {
            get
            {
                // For a wrapped object whose type is named Sample, this yields "BySample".
                return m_UnknownObject != null
                    ? String.Format("By{0}", m_UnknownObject.GetType().Name)
                    : m_FilterType;
            }
        }

        public override string ToString()
        {
            return m_UnknownObject != null ? m_UnknownObject.ToString() : m_FilterTypeValue;
        }
    }
}
