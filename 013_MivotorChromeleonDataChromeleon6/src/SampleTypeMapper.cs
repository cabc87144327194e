using System;
using CM6SDKLib;
using Mivotor.Chromeleon.Data.Chromeleon6DataAccess.Mapping;

namespace Mivotor.Chromeleon.Data.Chromeleon6DataAccess
{
    /// <summary>
    /// This class maps Chromeleon 6 sample type values to Chromeleon 7 sample type values.
    /// </summary>
    public class SampleTypeMapper
    {
        /// <summary>
        /// Only the types listed in the constructor are mapped; the lookup behavior for others
        /// depends on EnumerationMapping.
        /// </summary>
        private readonly EnumerationMapping<CmSampleType, SampleType> m_SampleType = new EnumerationMapping<CmSampleType, SampleType>("sample.Type", null);

        /// <summary>
        /// Initializes a new instance of the <see cref="SampleTypeMapper"/> class.
        /// </summary>
        public SampleTypeMapper()
        {
            m_SampleType[CmSampleType.sample_type_unknown] = SampleType.Unknown;
            m_SampleType[CmSampleType.sample_type_QC] = SampleType.Qc;
            m_SampleType[CmSampleType.sample_type_audit] = SampleType.Audit;
            m_SampleType[CmSampleType.sample_type_blank] = SampleType.Blank;
            m_SampleType[CmSampleType.sample_type_wkenv] = SampleType.WorkingEnvironment;
            m_SampleType[CmSampleType.sample_type_ws] = SampleType.Ws;
            m_SampleType[CmSampleType.sample_type_system_suit] = SampleType.SystemSuitability;
        }

        internal SampleType GetChromeleon7SampleType(CmSampleType cm6SampleType)
        {
            return m_SampleType[cm6SampleType];
        }

        /// <summary>
        /// Returns the Chromeleon 7 sample type that corresponds to a Chromeleon 6 sample type.
        /// </summary>
        /// <param name="cm6SampleType">A value of the <see cref="CmSampleType"/> enumeration of the Chromeleon 6 SDK.</param>
        /// <returns>A value of the <see cref="SampleType"/> enumeration of the Chromeleon 7 Access Library.</returns>
        /// <remarks>If the specified <paramref name="cm6SampleType"/> is not supported, <see cref="SampleType.NoneOrUnknown"/> is returned.</remarks>
        public SampleType GetChromeleon7SampleType(int cm6SampleType)
        {
            // Undefined numbers are caught here so the public overload returns NoneOrUnknown
            // instead of reaching the mapping lookup.
            if (!Enum.IsDefined(typeof(CmSampleType), cm6SampleType))
            {
                return SampleType.NoneOrUnknown;
            }

            return GetChromeleon7SampleType((CmSampleType)cm6SampleType);
        }
    }
}
