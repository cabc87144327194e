/*
 * Maps a rule type to the queryable data kind it queries. Injection and Result rules both target
 * injections.
 */
using System;
using Mivotor.Chromeleon.Data;

namespace Mivotor.Chromeleon.Common.InjectionQuery
{
    internal class InjectionQueryRuleHelper
    {
        public static QueryableType ConvertToQueryableType(RuleType ruleType)
        {
            switch (ruleType)
            {
                case RuleType.Injection:
                case RuleType.Result:
                    return QueryableType.Injection;
                case RuleType.Sequence:
                    return QueryableType.Sequence;
                case RuleType.Component:
                    return QueryableType.Component;
                default:
                    // Any unlisted rule type throws, with the enum name as the message.
                    throw new InvalidOperationException(ruleType.ToString());
            }
        }
    }
}
