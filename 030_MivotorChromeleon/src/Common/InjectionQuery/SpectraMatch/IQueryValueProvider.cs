/*
 * Supplies the possible values for a named variable, as strings.
 */
using System.Collections.Generic;

namespace Mivotor.Chromeleon.Common.InjectionQuery.SpectraMatch
{
    public interface IQueryValueProvider
    {
        IEnumerable<string> GetPossibleValues(string variable);
    }
}
