/*
 * List-like contract for an ordered set of query rules. Rules can be reached by position or by
 * string key, and the collection carries its own LogicalOperator.
 */
using System.Collections.Generic;

namespace Mivotor.Chromeleon.Common.InjectionQuery
{
    public interface IQueryRuleCollection : IEnumerable<IQueryRule>
    {
        IQueryRule this[int index] { get; }
        LogicalOperator LogicalOperator { get; }
        int Count { get; }

        void Add(IQueryRule item);
        void Insert(int index, IQueryRule item);
        bool Remove(IQueryRule item);
        void RemoveAt(int index);
        int IndexOf(IQueryRule item);
        int IndexOfKey(string key);
        bool Contains(IQueryRule item);
        bool ContainsKey(string key);
    }
}
