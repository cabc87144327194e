/*
 * Keeps an ordered list of query rules of one rule type, joined by a single logical operator, and
 * links it into a tree of query parents. The collection takes its operator, data source, report
 * context and formula permission from its parent, so it needs a parent before anything can be
 * added. Lookups and membership tests match rules by key, ignoring case, while equality compares
 * the rules in order. Each add or insert hands the new rule to the derived class through
 * AdoptQueryRule.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using Mivotor.Common.Utilities;
using Mivotor.Chromeleon.Data;
using Mivotor.Chromeleon.Evaluation.ReportCategories.ReportContext;

namespace Mivotor.Chromeleon.Common.InjectionQuery
{
    public abstract class QueryRuleCollectionBase<T> : IQueryRuleCollection, IQueryParent where T : class, IQueryRule
    {
        #region Private Members

        /// <summary>
        /// Backing list. Count, lookups, equality and ToString read this field directly rather than
        /// going through QueryRules.
        /// </summary>
        private List<T> m_QueryRules = new List<T>();

        #endregion

        #region Private Properties
        /// <summary>
        /// Gives derived classes the list itself, not a copy. The getter replaces a null field with
        /// a new empty list, so a null assigned through the setter reads back as empty here.
        /// </summary>
        protected List<T> QueryRules
        {
            get
            {
                if (m_QueryRules == null)
                {
                    m_QueryRules = new List<T>();
                }
                return m_QueryRules;
            }
            set
            {
                m_QueryRules = value;
            }
        }
        #endregion

        #region Public Properties

        /// <summary>
        /// Read-only positional access typed as the interface. GetItem checks the bounds, so an
        /// index outside 0..Count-1 throws ArgumentOutOfRangeException.
        /// </summary>
        public IQueryRule this[int index]
        {
            get { return GetItem(index); }
        }

        /// <summary>
        /// The operator is never stored here; it is worked out from the parent on each read.
        /// Without a parent it is None.
        /// </summary>
        public LogicalOperator LogicalOperator
        {
            get
            {
                LogicalOperator logicalOperator = LogicalOperator.None;
                if (Parent != null)
                {
                    // Directly under the data model the collection uses the model's operator.
                    // Deeper down it uses the opposite of its parent's, so nested levels
                    // alternate; for example, a parent reporting And gives this collection Or.
                    logicalOperator = Parent is IQueryDataModel
                                      ? Parent.LogicalOperator
                                      : GetChildrenLogicalOperator(Parent.LogicalOperator);
                }

                return logicalOperator;
            }
        }

        public int Count
        {
            get { return m_QueryRules.Count; }
        }

        /// <summary>
        /// Set by the internal constructor or by owning code. Everything inherited from the parent
        /// (operator, data source, report context, formula permission) is read through it.
        /// </summary>
        internal IQueryParent Parent { get; set; }

        /// <summary>
        /// Forwarded from the parent; null when the collection has no parent.
        /// </summary>
        public virtual ISupportDataBaseQuery QueryDataSource
        {
            get
            {
                if (Parent == null) return null;

                return Parent.QueryDataSource;
            }
        }

        /// <summary>
        /// Forwarded from the parent; null when the collection has no parent.
        /// </summary>
        public virtual InjectionQueryReportContext ReportContext
        {
            get
            {
                if (Parent == null) return null;

                return Parent.ReportContext;
            }
        }

        /// <summary>
        /// Formula values are refused (false) when there is no parent to allow them.
        /// </summary>
        public virtual bool AllowFormulaValues
        {
            get
            {
                if (Parent == null) return false;

                return Parent.AllowFormulaValues;
            }
        }
        #endregion

        #region Constructor

        /// <summary>
        /// A collection built this way has no parent, so its operator is None and Add or Insert
        /// throw until Parent is set.
        /// </summary>
        public QueryRuleCollectionBase()
        {
        }

        internal QueryRuleCollectionBase(IQueryParent parent)
        {
            Parent = parent;
        }
        #endregion

        #region Public Methods
        /// <summary>
        /// Called after each Add or Insert, with the rule already in the list, so the derived class
        /// can link the rule to this collection.
        /// </summary>
        protected abstract void AdoptQueryRule(T queryRule);

        public T GetItem(int index)
        {
            if (index < 0 || index >= m_QueryRules.Count)
            {
                throw new ArgumentOutOfRangeException("index");
            }

            return m_QueryRules[index];
        }

        /// <summary>
        /// Checks run in order: null, wrong rule type, no operator, then the rule being this
        /// collection's own parent. Any failure leaves the list unchanged. A rule whose key is
        /// already present is not rejected, so keys can repeat, and IndexOf and Remove then find
        /// the first match.
        /// </summary>
        public void Add(IQueryRule item)
        {
            if (item == null)
            {
                throw new ArgumentNullException("item");
            }

            T queryRule = item as T;
            if (queryRule == null)
            {
                throw new ArgumentException("item");
            }

            if (this.LogicalOperator == LogicalOperator.None)
            {
                throw new InvalidOperationException("Logical operator must be set before new items can be added.");
            }

            // Reference comparison: adding the parent would make it a child of its own collection.
            if (queryRule == Parent)
            {
                throw new InvalidOperationException("Item cannot be parent.");
            }

            m_QueryRules.Add(queryRule);

            AdoptQueryRule(queryRule);
        }

        /// <summary>
        /// Runs the same checks as Add. An index past the last item appends instead of throwing;
        /// with 2 rules, index 2 or 10 both add at the end. A negative index reaches List.Insert,
        /// which throws ArgumentOutOfRangeException.
        /// </summary>
        public void Insert(int index, IQueryRule item)
        {
            if (item == null)
            {
                throw new ArgumentNullException("item");
            }

            T queryRule = item as T;
            if (queryRule == null)
            {
                throw new ArgumentException("item");
            }

            if (this.LogicalOperator == LogicalOperator.None)
            {
                throw new InvalidOperationException("Logical operator must be set before new items can be inserted.");
            }

            if (item != null && item == Parent)
            {
                throw new InvalidOperationException("Item cannot be parent.");
            }

            if (index > m_QueryRules.Count - 1)
            {
                m_QueryRules.Add(queryRule);
            }
            else
            {
                m_QueryRules.Insert(index, queryRule);
            }

            AdoptQueryRule(queryRule);
        }

        /// <summary>
        /// Finds the rule by key, not by reference, so it removes the first rule whose key matches
        /// (ignoring case) and returns false when none does.
        /// </summary>
        public bool Remove(IQueryRule item)
        {
            if (item == null)
            {
                throw new ArgumentNullException("item");
            }

            T queryRule = item as T;
            if (queryRule == null)
            {
                throw new ArgumentException("item");
            }

            int index = this.IndexOf(queryRule);
            if (index >= 0 && index < this.Count)
            {
                this.RemoveAt(index);
                return true;
            }

            return false;
        }

        /// <summary>
        /// Removes only the list entry; nothing is called on the derived class or on the removed
        /// rule.
        /// </summary>
        public void RemoveAt(int index)
        {
            if (index < 0 || index >= Count)
            {
                throw new ArgumentOutOfRangeException("index");
            }

            m_QueryRules.RemoveAt(index);
        }

        /// <summary>
        /// A different rule object with the same key, ignoring case, gives the same index. A rule
        /// with a null or empty key makes IndexOfKey throw ArgumentNullException.
        /// </summary>
        public int IndexOf(IQueryRule item)
        {
            if (item == null)
            {
                throw new ArgumentNullException("item");
            }

            T queryRule = item as T;
            if (queryRule == null)
            {
                throw new ArgumentException("item");
            }

            return IndexOfKey(queryRule.Key);
        }

        /// <summary>
        /// Returns -1 when no key matches. The comparison is ordinal and ignores case, so "abc" and
        /// "ABC" match.
        /// </summary>
        public int IndexOfKey(string key)
        {
            if (string.IsNullOrEmpty(key))
            {
                throw new ArgumentNullException("key");
            }

            return m_QueryRules.FindIndex(item => string.Equals(item.Key, key, StringComparison.OrdinalIgnoreCase));
        }

        /// <summary>
        /// Uses the key like IndexOf, so it returns true for any rule that shares the key.
        /// </summary>
        public bool Contains(IQueryRule item)
        {
            if (item == null)
            {
                throw new ArgumentNullException("item");
            }

            T queryRule = item as T;
            if (queryRule == null)
            {
                throw new ArgumentException("item");
            }

            return this.ContainsKey(queryRule.Key);
        }

        public bool ContainsKey(string key)
        {
            if (string.IsNullOrEmpty(key))
            {
                throw new ArgumentNullException("key");
            }

            return m_QueryRules.Exists(item => string.Equals(item.Key, key, StringComparison.OrdinalIgnoreCase));
        }

        #endregion

        public System.Collections.Generic.IEnumerator<IQueryRule> GetEnumerator()
        {
            return m_QueryRules.OfType<IQueryRule>().GetEnumerator();
        }

        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }

        /// <summary>
        /// Two collections are equal when their operators match and they hold the same rules in the
        /// same order, compared with each rule's Equals. Two collections without parents both have
        /// None, so only their rules decide.
        /// </summary>
        public override bool Equals(object obj)
        {
            QueryRuleCollectionBase<T> other = obj as QueryRuleCollectionBase<T>;

            return other != null && LogicalOperator == other.LogicalOperator && m_QueryRules.SequenceEqual(other.m_QueryRules);
        }

        public override int GetHashCode()
        {
            // The hash combines the operator and the rules, so collections that compare equal
            // return the same hash code.
            int hashCode = LogicalOperator.GetHashCode();
            foreach (T ruleCollection in m_QueryRules)
            {
                hashCode ^= ruleCollection.GetHashCode();
            }

            return hashCode;
        }

        /// <summary>
        /// Puts the operator's enum description between rule texts. Three rules A, B, C give "A op
        /// B op C", one rule gives just its text, and an empty collection gives an empty string.
        /// </summary>
        public override string ToString()
        {
            StringBuilder stringBuilder = new StringBuilder();
            if (this.Count > 0)
            {
                if (this.Count > 1)
                {
                    string operatorText = EnumHelper.GetEnumDescription(LogicalOperator);
                    foreach (T ruleCollection in m_QueryRules.Take(this.Count - 1))
                    {
                        stringBuilder.AppendFormat(CultureInfo.CurrentCulture, "{0} {1} ", ruleCollection.ToString(), operatorText);
                    }
                }

                // The last rule is appended without an operator after it, so none trails the text.
                stringBuilder.AppendFormat(CultureInfo.CurrentCulture, "{0}", m_QueryRules.Last().ToString());
            }

            return stringBuilder.ToString();
        }

        #region Private Methods

        /// <summary>
        /// Only And maps to Or; Or and None both map to And.
        /// </summary>
        private static LogicalOperator GetChildrenLogicalOperator(LogicalOperator logicalOperator)
        {
            return logicalOperator == LogicalOperator.And ? LogicalOperator.Or : LogicalOperator.And;
        }
        #endregion
    }
}
