/*
 * Exposes a single flag saying whether formula values are permitted.
 */
namespace Mivotor.Chromeleon.Common.InjectionQuery
{
    public interface IQueryValueOwner
    {
        bool AllowFormulaValues { get; }
    }
}
