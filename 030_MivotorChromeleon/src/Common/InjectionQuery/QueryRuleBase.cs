using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using Mivotor.Common.Utilities;
using Mivotor.Chromeleon.Evaluation.ReportCategories.ReportContext;
using System.Globalization;
using Mivotor.Chromeleon.Data;
using System.Linq;
using System.Text;
using System.ComponentModel;

namespace Mivotor.Chromeleon.Common.InjectionQuery
{
    /// <summary>
    /// Abstract class for performing common functions and maintaining commmon properties of query rule objects
    /// </summary>
    public abstract class QueryRuleBase : IQueryRule, INotifyPropertyChanged, IQueryParent
    {
        #region Properties
        public abstract RuleType RuleType { get; set; }

        /// <summary>
        /// Gets or Sets the variable 
        /// </summary>
        public abstract string Variable { get; set; }

        /// <summary>
        /// Gets or Sets the comparison operator
        /// </summary>
        public abstract ComparisonOperator Comparison { get; set; }

        /// <summary>
        /// Gets the values given by the user
        /// </summary>
        public abstract IQueryValueCollection Values { get; }

        /// <summary>
        /// Collection to maintain nested sub rules.
        /// </summary>
        public abstract IQueryRuleCollection ChildrenCollection { get; }

        /// <summary>
        /// Returns the Logical operator for the rule
        /// </summary>
        public virtual LogicalOperator LogicalOperator
        {
            get
            {
                // A rule never stores its own joining operator; it always takes the parent's, and
                // a detached rule reports None.
                return (Parent == null) ? LogicalOperator.None : Parent.LogicalOperator;
            }
        }

        /// <summary>
        /// Unique key for every rule object
        /// </summary>
        public string Key { get { return m_Key; } }
        /// <summary>
        /// Assigned once per instance and never compared in Equals, so equal rules keep distinct
        /// keys.
        /// </summary>
        private readonly string m_Key = Guid.NewGuid().ToString("N");

        /// <summary>
        /// Gets the report context
        /// </summary>
        public InjectionQueryReportContext ReportContext
        {
            // Resolved through the parent chain on every read, so a rule without a parent has no
            // report context.
            get { return (Parent != null) ? Parent.ReportContext : null; }
        }

        /// <summary>
        /// Specifies the supported comparisons for the particular rule
        /// </summary>
        public abstract IEnumerable<ComparisonOperator> SupportedComparisons { get; }

        /// <summary>
        /// Specifies list of variable to be displayed in case of unset variable.
        /// </summary>
        public abstract IEnumerable<DisplayVariable> VariableDisplayList { get; }

        /// <summary>
        /// Specifies Values contains support for Formula Values
        /// </summary>
        public abstract bool AllowFormulaValues { get; }

        #endregion

        #region Global variables

        /// <summary>
        /// Any and NotAny are the comparisons that take several values; IsMultiChoiceComparison
        /// tests against this list.
        /// </summary>
        private static readonly List<ComparisonOperator> s_MultiChoiceComparisons =
            new List<ComparisonOperator> { ComparisonOperator.Any, ComparisonOperator.NotAny };

        #endregion Global variables

        #region Comparison lists

        /// <summary>
        /// Numeric fields support ordering, range and multi-choice tests but no text matching.
        /// </summary>
        protected static readonly IEnumerable<ComparisonOperator> NumericComparisons = new List<ComparisonOperator>
        {
            ComparisonOperator.Equal,
            ComparisonOperator.NotEqual,
            ComparisonOperator.Less,
            ComparisonOperator.LessEqual,
            ComparisonOperator.Greater,
            ComparisonOperator.GreaterEqual,
            ComparisonOperator.Between,
            ComparisonOperator.NotBetween,
            ComparisonOperator.Any,
            ComparisonOperator.NotAny,
            ComparisonOperator.Empty,
            ComparisonOperator.NotEmpty
        };

        /// <summary>
        /// String fields support pattern and substring tests but no ordering or range.
        /// </summary>
        protected static readonly IEnumerable<ComparisonOperator> StringComparisons = new List<ComparisonOperator>
        {
            ComparisonOperator.Equal,
            ComparisonOperator.NotEqual,
            ComparisonOperator.Like,
            ComparisonOperator.NotLike,
            ComparisonOperator.Contains,
            ComparisonOperator.NotContain,
            ComparisonOperator.StartsWith,
            ComparisonOperator.NotStartWith,
            ComparisonOperator.EndsWith,
            ComparisonOperator.NotEndWith,
            ComparisonOperator.Any,
            ComparisonOperator.NotAny,
            ComparisonOperator.Empty,
            ComparisonOperator.NotEmpty
        };

        /// <summary>
        /// Time fields add relative-period tests and leave out the multi-choice Any and NotAny.
        /// </summary>
        protected static readonly IEnumerable<ComparisonOperator> TimeComparisons = new List<ComparisonOperator>
        {
            ComparisonOperator.Equal,
            ComparisonOperator.NotEqual,
            ComparisonOperator.Less,
            ComparisonOperator.LessEqual,
            ComparisonOperator.Greater,
            ComparisonOperator.GreaterEqual,
            ComparisonOperator.Between,
            ComparisonOperator.NotBetween,
            ComparisonOperator.DuringPrevious,
            ComparisonOperator.NotDuringPrevious,
            ComparisonOperator.Empty,
            ComparisonOperator.NotEmpty
        };

        #endregion Comparison lists

        #region IQueryRule


        /// <summary>
        /// For restricting UI notifications
        /// </summary>
        public bool SuppressChangeNotification
        {
            get;
            set;
        }

        /// <summary>
        /// Parent of the rule
        /// </summary>
        internal IQueryParent Parent
        {
            get;
            set;
        }

        /// <summary>
        /// Gets the data base object of the parent.
        /// </summary>
        public ISupportDataBaseQuery QueryDataSource
        {
            // Like ReportContext, this is inherited from the parent and is null until the rule is
            // attached.
            get { return (Parent != null) ? Parent.QueryDataSource : null; }
        }

        #endregion IQueryRule

        #region Property Notification

        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged
        {
            add
            {
                // Handlers are routed through the manager rather than a field-backed event, so
                // subscribe and unsubscribe both go through it.
                m_PropertyChangedManager.Add(value);
            }
            remove
            {
                m_PropertyChangedManager.Remove(value);
            }
        }
        private PropertyChangeManager m_PropertyChangedManager = new PropertyChangeManager();

        /// <summary>
        /// Notify UI event.
        /// </summary>
        /// <param name="propertyName">Property names to send notify for</param>
        internal void RaisePropertyChanged(string propertyName)
        {
            // Notifications are dropped while SuppressChangeNotification is set and are not queued
            // for later; a null or empty name is ignored rather than raised as an all-properties
            // change.
            if ((!SuppressChangeNotification) && (!string.IsNullOrEmpty(propertyName)))
            {
                m_PropertyChangedManager.RaiseEvent(new PropertyChangedEventArgs(propertyName), this);
            }
        }

        #endregion Property Notification

        #region Property Names Constants

        /// <summary>
        /// These names are what RaisePropertyChanged sends, so they must match the property names
        /// listeners bind to.
        /// </summary>
        public const string PropertyNameRuleType = "RuleType";
        public const string PropertyNameComparison = "Comparison";
        public const string PropertyNameValues = "Values";
        public const string PropertyNameVariable = "Variable";

        #endregion Property Names Constants

        /// <summary>
        /// Leaves Parent null, so LogicalOperator, ReportContext and QueryDataSource fall back to
        /// their defaults until a parent is set.
        /// </summary>
        public QueryRuleBase()
        {
            // Do nothing.
        }
        /// <summary>
        /// Constructor with the parent of the rule.
        /// </summary>
        internal QueryRuleBase(IQueryParent parent)
        {
            // Setting the parent here gives the rule its operator, context and data source from
            // the start.
            Parent = parent;
        }

        /// <summary>
        /// Returns Equal/Not Equal based on given object.
        /// </summary>
        public override bool Equals(object obj)
        {
            var test = obj as QueryRuleBase;
            // Equality ignores Key and Parent, compares Variable case-insensitively under the
            // current culture, and includes the inherited LogicalOperator, so two identical rules
            // under parents with different operators are unequal.
            return (test != null) && (RuleType == test.RuleType) &&
                   String.Equals(Variable, test.Variable, StringComparison.CurrentCultureIgnoreCase) &&
                   (Comparison == test.Comparison) && (LogicalOperator == test.LogicalOperator) &&
                   Values.Equals(test.Values) && ChildrenCollection.Equals(test.ChildrenCollection);
        }

        /// <summary>
        /// Returns Hash value.
        /// </summary>
        public override int GetHashCode()
        {
            // Built only from values that Equals compares, the variable without regard to case as
            // there, so two rules that Equals calls equal hash alike.
            int hashCode = RuleType.GetHashCode();
            if (Variable != null)
            {
                hashCode = hashCode ^ StringComparer.CurrentCultureIgnoreCase.GetHashCode(Variable);
            }
            return (hashCode ^ Comparison.GetHashCode());
        }

        /// <summary>
        /// Converts members into user understandable string.
        /// </summary>
        public override string ToString()
        {
            var retVal = new StringBuilder();
            // Formatted with the current culture and the enum description, so the text depends on
            // the user's locale and is meant for display.
            retVal.AppendFormat(CultureInfo.CurrentCulture, "{0}.{1} {2} {3}", RuleType, Variable, Comparison.GetEnumDescription(), Values.ToString());
            if (ChildrenCollection.Count > 0)
            {
                // With children, the whole expression is wrapped in parentheses so the child
                // operator binds only within this rule, e.g. "(A.x = 1 AND B.y > 2)".
                retVal.Insert(0, "(");
                // Uses the children collection's own operator, not this rule's LogicalOperator.
                retVal.AppendFormat(CultureInfo.CurrentCulture, " {0} {1})", ChildrenCollection.LogicalOperator.GetEnumDescription(), ChildrenCollection.ToString());
            }
            return (retVal.ToString());
        }

        /// <summary>
        /// Gets a value indicating whether comparison is multichoice type.
        /// </summary>
        /// <param name="comparison">comparison operator</param>
        public static bool IsMultiChoiceComparison(ComparisonOperator comparison)
        {
            return (s_MultiChoiceComparisons.Contains(comparison));
        }
    }
}
