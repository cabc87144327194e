/*
 * Extends IQueryRule with a typed child collection, quick-search properties, a custom field and a
 * validity flag for the chosen variable.
 */
using System.Collections.Generic;
using Mivotor.Chromeleon.Data;

namespace Mivotor.Chromeleon.Common.InjectionQuery
{
    public interface IInjectionQueryRule : IQueryRule
    {
        InjectionQueryRuleCollection Children { get; }
        IEnumerable<ISqlQueryProperty> QuickSearchVariables { get; }
        ICustomFieldInfo CustomVariable { get; }
        bool IsValidVariable { get; }
    }
}
