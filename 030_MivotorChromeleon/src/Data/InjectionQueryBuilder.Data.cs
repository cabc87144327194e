/*
 * Renders SQL predicates against a single column for an injection query.
 * ColumnOperatorEmptyExpression turns an Empty test, or any other operator as its negation, into
 * NULL and empty-string checks with no parameters, and it drops the empty-string check for
 * databases that treat an empty string as NULL. ColumnSignatureValueExpression converts the
 * requested SignatureStates values into a set of SignatureStatus integers in its constructor. It
 * then renders an IN or NOT IN list with one numbered placeholder per value and yields one
 * parameter per value in the same order, and a 0 in the set adds an IS NULL or IS NOT NULL test.
 */
using Mivotor.Chromeleon.Common.InjectionQuery;
using Mivotor.Chromeleon.Data.Common;
using Mivotor.Chromeleon.Data.Server;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;


namespace Mivotor.Chromeleon.Data
{

    internal class ColumnOperatorEmptyExpression : QueryExpression
    {
        public ColumnOperatorEmptyExpression(ConnectionMetadata metadata, string tableAlias, DataColumn column, ComparisonOperator queryOperator, int parameterOffset)
            : base(metadata, parameterOffset)
        {
            TableAlias = tableAlias;
            Column = column;
            QueryOperator = queryOperator;
        }

        public override string GetExpressionText()
        {
            // Any operator other than Empty is rendered as the not-empty test.
            if (QueryOperator == ComparisonOperator.Empty)
            {
                // When the database stores an empty string as NULL, the NULL test alone covers
                // both cases.
                if (Metadata.DatabaseAttributes.HandlesEmptyStringAsNull)
                {
                    return string.Format("({0} IS NULL)", GetQualifiedColumnName(TableAlias, Column));
                }
                else
                {
                    return string.Format("({0} IS NULL OR {0} = '')", GetQualifiedColumnName(TableAlias, Column));
                }
            }
            else
            {
                if (Metadata.DatabaseAttributes.HandlesEmptyStringAsNull)
                {
                    return string.Format("({0} IS NOT NULL)", GetQualifiedColumnName(TableAlias, Column));
                }
                else
                {
                    return string.Format("({0} IS NOT NULL AND {0} <> '')", GetQualifiedColumnName(TableAlias, Column));
                }
            }

        }

        public override IEnumerable<DataColumn> Columns
        {
            get
            {
                yield return Column;
            }
        }

        public override IEnumerable<CommandParameter> GetCommandParameters()
        {
            // The predicate is fixed text, so there is nothing to bind, matching ParameterCount 0.
            yield break;
        }

        public override int ParameterCount
        {
            get { return 0; }
        }

        public string TableAlias
        {
            get;
            private set;
        }

        public DataColumn Column
        {
            get;
            private set;
        }

        public ComparisonOperator QueryOperator
        {
            get;
            private set;
        }
    }

    internal class ColumnSignatureValueExpression : QueryExpression
    {
        public ColumnSignatureValueExpression(ConnectionMetadata metadata, DataColumn column, ComparisonOperator op, IEnumerable<object> values, int parameterOffset)
            : this(metadata, string.Empty, column, op, values, parameterOffset)
        {
        }

        public ColumnSignatureValueExpression(ConnectionMetadata metadata, string tableAlias, DataColumn column, ComparisonOperator op, IEnumerable<object> values, int parameterOffset)
            :base(metadata, parameterOffset)
        {
            if (tableAlias == null)
            {
                throw new ArgumentNullException("tableAlias");
            }
            if (column == null)
            {
                throw new ArgumentNullException("column");
            }
            if (values == null)
            {
                throw new ArgumentNullException("values");
            }

            TableAlias = tableAlias;
            Column = column;
            QueryOperator = op;

            // A set removes duplicates, so states that match the same status produce only one
            // placeholder.
            var signatures = new HashSet<object>();

            int ctr;
            SignatureStates states;
            foreach (object val in values)
            {
                // Values that are not defined in SignatureStates are skipped silently, and a value
                // that cannot be converted to an int throws.
                ctr = Convert.ToInt32(val);
                if (!Enum.IsDefined(typeof(SignatureStates), ctr))
                {
                    continue;
                }

                states = (SignatureStates)ctr;

                //Special case, generates a check on NULL value
                if (states == SignatureStates.None)
                {
                    // The 0 marker is what GetExpressionText turns into a NULL check.
                    signatures.Add(0);
                    continue;
                }

                foreach (SignatureStatus enumval in Enum.GetValues(typeof(SignatureStatus)))
                {
                    // A status is included when it has every bit of the requested state set. For
                    // example, with state bits 0110, a status with bits 0111 matches and a status
                    // with bits 0100 does not.
                    if (((int)enumval & (int)states) == (int)states)
                    {
                        signatures.Add((int)enumval);
                    }
                }

            }


            Values = signatures;
        }

        public override string GetExpressionText()
        {
            if (!Values.Any())
            {
                // When no values are left, Equal or Any matches nothing and every other operator
                // matches everything, and no parameters are produced.
                return QueryOperator == ComparisonOperator.Equal || QueryOperator == ComparisonOperator.Any ? "(1 = 0)" : "(1 = 1)";
            }
            var bld = new System.Text.StringBuilder();
            bld.AppendFormat("(");
            // With ParameterOffset 3 and three values, this builds "({3}, {4}, {5})".
            for (int i = Enumerable.Count(ParameterNames), index = 0; index < i;)
            {
                if (index > 0)
                {
                    bld.Append(", ");
                }
                //Formating like {0},{1},{2}
                bld.AppendFormat("{{{0}}}", index + ParameterOffset);
                //Icrementing the index.

                index += 1;
            }
            bld.AppendFormat(")");

            //Special case, generates a check on NULL value
            if (Values.Contains(0))
            {
                // For example, Equal gives "(col IN (...) OR col IS NULL)" and NotEqual gives
                // "(col NOT IN (...) AND col IS NOT NULL)". The 0 value itself still remains in
                // the list.
                bool positive = QueryOperator == ComparisonOperator.Equal || QueryOperator == ComparisonOperator.Any;
                string nullCheck = positive ? "IS NULL" : "IS NOT NULL";
                return string.Format("({0} {1} {2} {4} {0} {3})",
                       GetQualifiedColumnName(TableAlias, Column),
                       SqlQueryOperator, bld.ToString(), nullCheck, positive ? "OR" : "AND");
            }
            if (QueryOperator == ComparisonOperator.NotEqual || QueryOperator == ComparisonOperator.NotAny)
            {
                // NOT IN never matches NULL rows, because comparisons with NULL are unknown in
                // SQL, so those rows are added back explicitly.
                return string.Format("({0} {1} {2} OR {0} IS NULL)", GetQualifiedColumnName(TableAlias, Column), SqlQueryOperator, bld.ToString());
            }

            return string.Format(
                "{0} {1} {2}",
                GetQualifiedColumnName(TableAlias, Column),
                SqlQueryOperator,
                bld.ToString());
        }

        public override IEnumerable<CommandParameter> GetCommandParameters()
        {
            // Names and values are walked in step. Both come from Values, which is only set in the
            // constructor, so their counts and order line up with the placeholders in the text.
            var iter = ParameterNames.GetEnumerator();
            using (var iter_values = Values.GetEnumerator())
            {
                //This loop is for the IN statement of SQL
                while (iter_values.MoveNext())
                {
                    //This Code is for the IN statement to iterate and create many commandparameters to the corresponding query.
                    //Something like SignaturStatus in (@0, @1, @2)
                    object objValue = iter_values.Current;
                    iter.MoveNext();
                    string strName = iter.Current;
                    // Each value is bound with the column's data type, not with the type of the
                    // value.
                    yield return new CommandParameter(Metadata.CommandTypeConverters, strName, objValue, Column.DataType);
                }
            }
        }

        public string TableAlias
        {
            get;
            private set;
        }

        public DataColumn Column
        {
            get;
            private set;
        }

        public ComparisonOperator QueryOperator
        {
            get;
            private set;
        }

        private string SqlQueryOperator
        {
            get
            {
                // Equal and Any map to IN, and every other operator maps to NOT IN.
                return QueryOperator == ComparisonOperator.Equal || this.QueryOperator == ComparisonOperator.Any ? "IN" : "NOT IN";
            }
        }

        public IEnumerable<object> Values
        {
            get;
            private set;
        }

        public IEnumerable<string> ParameterNames
        {
            get
            {
                var index = 0;
                // The names run from ParameterOffset upward, one per distinct value, and are
                // recomputed on each enumeration.
                var count = Enumerable.Count(Values);
                while (index < count)
                {
                    yield return FormatParameterName(ParameterOffset + index);
                    index++;
                }
            }
        }

        public override IEnumerable<DataColumn> Columns
        {
            get
            {
                yield return Column;
            }
        }

        public override int ParameterCount
        {
            // This is zero when Values is empty, which matches the constant "(1 = 0)" or "(1 = 1)"
            // text.
            get { return Enumerable.Count(ParameterNames); }
        }
    }
}
