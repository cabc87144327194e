using System.Collections.Generic;

namespace Mivotor.Chromeleon.Data
{
    /// <summary>
    /// Inject Selector interface
    /// </summary>
    public interface IInjectionSelector
    {
        /// <summary>
        /// Select injections
        /// </summary>
        /// <param name="unknownInjection">An unknown injection for which to select calibrations</param>
        IList<IInjection> SelectInjections(IInjection unknownInjection);
    }
}
