/*
 * Maps a RuleType to a concrete rule. The sequence, injection, result and component types all
 * share InjectionQueryRule, which keeps the type. SpectraMatch and Frame each get their own class,
 * built without a rule type.
 */
using System;

using Mivotor.Chromeleon.Common.InjectionQuery.SpectraMatch;
using Mivotor.Chromeleon.Common.InjectionQuery.Sieve;

namespace Mivotor.Chromeleon.Common.InjectionQuery {
  public static class QueryRuleFactory {

    public static IQueryRule Create(RuleType ruleType, string variable, ComparisonOperator comparison) {
      switch (ruleType) {
        case RuleType.Sequence:
        case RuleType.Injection:
        case RuleType.Result:
        case RuleType.Component:
          return new InjectionQueryRule(ruleType, variable, comparison);
        case RuleType.SpectraMatch:
          return new SpectraMatchQueryRule(variable, comparison);
        case RuleType.Frame:
          return new FrameQueryRule(variable, comparison);
        default:
          // Any other value throws, using the enum value's name as the message.
          throw new InvalidOperationException(ruleType.ToString());
      }
    }
  }
}
