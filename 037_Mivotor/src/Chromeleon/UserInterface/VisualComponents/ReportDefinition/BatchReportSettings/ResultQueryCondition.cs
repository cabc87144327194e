using System;
using Mivotor.Chromeleon.Common.InjectionQuery;
using Mivotor.Common.Serialization;

namespace Mivotor.Chromeleon.UserInterface.VisualComponents.ReportDefinition.BatchReportSettings
{
    /// <summary>
    /// Represents a condition on the results in connection with the printing of reports.
    /// </summary>
    [CmDataContract()]
    public class ResultQueryCondition : ICloneable, ICmSerializable
    {
        private IInjectionQueryDataModel m_ResultQuery;

        /// <summary>
        /// Creates a new ResultCondition.
        /// </summary>
        /// <param name="resultQuery">The query for applying the condition.</param>
        public ResultQueryCondition(IInjectionQueryDataModel resultQuery)
        {
            m_ResultQuery = resultQuery;
            // Formula values are enabled on every query held by a condition, whether it comes from
            // the constructor or from deserialization.
            if (m_ResultQuery != null)
            {
                m_ResultQuery.AllowFormulaValues = true;
            }
        }

        /// <summary>
        /// For serialization.
        /// </summary>
        private ResultQueryCondition()
        {
        }

        /// <summary>
        /// Gets the query for applying the condition.
        /// </summary>
        public IInjectionQueryDataModel ResultQuery
        {
            get
            {
                return m_ResultQuery;
            }
        }

        /// <summary>
        /// Clones the current object.
        /// </summary>
        /// <returns>The cloned object.</returns>
        public object Clone()
        {
            // Cloning goes through a full write and read round trip, so the copy shares no query
            // instance with this condition and has formula values enabled again by ReadFrom.
            CmDataWriter writer = new CmDataWriter();
            writer.Target.WriteObject(typeof(ResultQueryCondition).Name, this);
            CmDataReader reader = new CmDataReader(writer.XmlDocument, new [] { typeof(IInjectionQueryDataModel) });
            ResultQueryCondition result = reader.Source.ReadKnownObject<ResultQueryCondition>(typeof(ResultQueryCondition).Name, true);
            return result;
        }

        #region ICmSerializable Members

        void ICmSerializable.ReadFrom(ICmSerializationSource source)
        {
            // Reads the concrete InjectionQueryDataModel type; a missing entry is allowed and
            // leaves the query null.
            m_ResultQuery = source.ReadKnownObject<InjectionQueryDataModel>("ResultQuery", false);
            if (m_ResultQuery != null)
            {
                m_ResultQuery.AllowFormulaValues = true;
            }
        }

        void ICmSerializable.WriteTo(ICmSerializationTarget target)
        {
            // A null query is written as no entry at all, which ReadFrom turns back into null.
            if (m_ResultQuery != null)
            {
                target.WriteObject("ResultQuery", m_ResultQuery);
            }
        }

        #endregion
    }
}
