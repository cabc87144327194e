/*
 * Holds the ordered FrameQueryRule list of a query model or of a parent rule, and makes itself the
 * Parent of every rule passed to AdoptQueryRule or read back in ReadFrom. Serialization is written
 * by hand: WriteTo stores the rule list under QueryRules and ReadFrom restores it.
 */
using System;
using System.Collections.Generic;
using Mivotor.Common.Serialization;

namespace Mivotor.Chromeleon.Common.InjectionQuery.Sieve
{
    [CmDataContract(KnownTypes = nameof(GetKnownTypes))]
    public class FrameQueryRuleCollection : QueryRuleCollectionBase<FrameQueryRule>, ICmSerializable, ICmExtensibleDataObject
    {
        private static readonly string s_QueryRulesId = "QueryRules";

        protected FrameQueryRuleCollection()
        {
        }

        internal FrameQueryRuleCollection(IQueryParent parent) : base(parent)
        {
        }

        /// <summary>
        /// Deep copy: each source rule is cloned with this collection as its parent.
        /// </summary>
        internal FrameQueryRuleCollection(IQueryParent parent, FrameQueryRuleCollection queryRules) : base(parent)
        {
            foreach (FrameQueryRule queryRule in queryRules)
            {
                Add(new FrameQueryRule(this, queryRule));
            }
        }

        /// <summary>
        /// Null rules are passed over without change.
        /// </summary>
        protected override void AdoptQueryRule(FrameQueryRule queryRule)
        {
            if (queryRule != null)
            {
                queryRule.Parent = this;
            }
        }

        public static IEnumerable<Type> GetKnownTypes()
        {
            yield return typeof(FrameQueryRule);
        }

        #region ICmSerializable

        public void ReadFrom(ICmSerializationSource source)
        {
            // A missing list is replaced by an empty one, so QueryRules is not left null after
            // reading.
            QueryRules = source.ReadKnownObject<List<FrameQueryRule>>(s_QueryRulesId, false) ?? new List<FrameQueryRule>();
            foreach (var queryRule in QueryRules)
            {
                queryRule.Parent = this;
            }
        }

        public void WriteTo(ICmSerializationTarget target)
        {
            target.WriteObject(s_QueryRulesId, QueryRules);
        }

        #endregion

        #region ICmExtensibleDataObject Members
        public CmExtensionDataObject ExtensionData { get; set; }
        #endregion
    }
}
