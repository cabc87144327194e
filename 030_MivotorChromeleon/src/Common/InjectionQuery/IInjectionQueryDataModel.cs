/*
 * Extends IQueryDataModel to expose its rules as a concrete InjectionQueryRuleCollection.
 */
namespace Mivotor.Chromeleon.Common.InjectionQuery
{
    public interface IInjectionQueryDataModel : IQueryDataModel
    {
        InjectionQueryRuleCollection QueryRules { get; }
    }
}
