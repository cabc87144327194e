/*
 * Holds a frame query as a logical operator plus a tree of FrameQueryRule objects, kept in a
 * FrameQueryRuleCollection whose parent is this model. The rule collection is created on first
 * access of QueryRuleCollection, or deep-copied by the copy constructor, and
 * EnsureDefaultQueryRuleExists seeds it with a single FrameId rule when it is empty. Both fields
 * are serialized through their CmDataMember attributes; ReadFrom only restores the collection's
 * parent link afterwards and WriteTo adds nothing. Data source, report context and formula values
 * are not supported: their getters return null or false and their setters throw
 * NotSupportedException.
 */
using System;
using System.Collections.Generic;
using Mivotor.Chromeleon.Data;
using Mivotor.Common.Serialization;
using Brimerel.Chromeleon.SieveData;

namespace Mivotor.Chromeleon.Common.InjectionQuery.Sieve
{
    [CmDataContract(KnownTypes = nameof(GetKnownTypes))]
    public class FrameQueryDataModel : IQueryDataModel, IQueryParent, ICmSerializable, ICmExtensibleDataObject
    {
        /// <summary>
        /// Leaves the rule collection null and the operator at its default of And.
        /// </summary>
        protected FrameQueryDataModel()
        {
        }

        public FrameQueryDataModel(LogicalOperator logicalOperator)
        {
            LogicalOperator = logicalOperator;
        }

        /// <summary>
        /// Deep copy: each rule is rebuilt with the new collection as parent, so edits to the copy
        /// do not reach the source; a source without rules leaves the copy's collection to be
        /// created lazily, and ExtensionData is not copied.
        /// </summary>
        public FrameQueryDataModel(FrameQueryDataModel queryModel)
        {
            if (queryModel == null)
            {
                throw new ArgumentNullException(nameof(queryModel));
            }

            LogicalOperator = queryModel.LogicalOperator;

            if (queryModel.m_QueryRules != null)
            {
                m_QueryRules = new FrameQueryRuleCollection(this, queryModel.m_QueryRules);
            }
        }

        public LogicalOperator LogicalOperator
        {
            get
            {
                return m_LogicalOperator.Value;
            }
            set
            {
                m_LogicalOperator.Value = value;
            }
        }

        public IQueryRuleCollection QueryRuleCollection
        {
            get
            {
                if (m_QueryRules == null)
                {
                    m_QueryRules = new FrameQueryRuleCollection(this);
                }
                return m_QueryRules;
            }
        }

        public ISupportDataBaseQuery QueryDataSource
        {
            get
            {
                return null;
            }
            set
            {
                throw new NotSupportedException();
            }
        }


        public Chromeleon.Evaluation.ReportCategories.ReportContext.InjectionQueryReportContext ReportContext
        {
            get
            {
                return null;
            }
        }

        public bool IsValid
        {
            get
            {
                return true;
            }
        }

        public bool AllowFormulaValues
        {
            get
            {
                return false;
            }
            set
            {
                throw new NotSupportedException();
            }
        }

        /// <summary>
        /// Seeds an empty collection with one rule, FrameId Equal 1, which FrameQueryExecution
        /// passes only for frames whose FrameId equals 1 within the EpsilonEquals tolerance; a
        /// collection that already has rules is left untouched.
        /// </summary>
        public void EnsureDefaultQueryRuleExists()
        {
            if (QueryRuleCollection.Count == 0)
            {
                var frameIdRule = QueryRuleFactory.Create(RuleType.Frame, FramePropertyInfo.FrameId, ComparisonOperator.Equal) as FrameQueryRule;
                frameIdRule.Values.AssignValues(1);
                QueryRuleCollection.Add(frameIdRule);
            }
        }

        public override string ToString()
        {
            return QueryRuleCollection.ToString();
        }

        public void ReadFrom(ICmSerializationSource source)
        {
            // we're not in charge of QueryRulesId; ensure the collection points to us
            if (m_QueryRules != null && m_QueryRules.Parent != this)
            {
                m_QueryRules.Parent = this;
            }
        }

        public void WriteTo(ICmSerializationTarget target)
        {
            // we're not in charge of QueryRulesId; handled by implicit method
        }

        public static IEnumerable<Type> GetKnownTypes()
        {
            yield return typeof(FrameQueryRuleCollection);
        }

        /// <summary>
        /// These strings are the member names in serialized data, so renaming them stops existing
        /// data from mapping onto these fields.
        /// </summary>
        private const string LogicalOperatorId = "LogicalOperator";
        private const string QueryRulesId = "QueryRules";

        // NOTE: matching data contract
        [CmDataMember(MemberName = QueryRulesId)]
        private FrameQueryRuleCollection m_QueryRules;
        [CmDataMember(MemberName = LogicalOperatorId)]
        private EnumSerializationAdapter<LogicalOperator> m_LogicalOperator = new EnumSerializationAdapter<LogicalOperator>(LogicalOperator.And);

        #region ICmExtensibleDataObject Members
        public CmExtensionDataObject ExtensionData { get; set; }
        #endregion
    }
}
