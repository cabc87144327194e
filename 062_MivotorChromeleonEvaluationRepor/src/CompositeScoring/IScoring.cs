using System.Collections.Generic;
using Mivotor.Chromeleon.Common.DataTypes;
using Mivotor.Chromeleon.Data;

namespace Mivotor.Chromeleon.Evaluation.ReportCategories.CompositeScoring
{
    /// <summary>
    /// One scoring method of the composite scoring: it confirms a component's peak in a chromatogram or gives the
    /// reasons it does not.
    /// </summary>
    internal interface IScoring
    {
        /// <summary>
        /// The reasons of the last <see cref="Confirm"/> that failed.
        /// </summary>
        IEnumerable<string> ErrorDescriptions { get; }

        /// <summary>
        /// Confirms the component's peak in the chromatogram with the method's parameters.
        /// </summary>
        bool Confirm(IChromatogram chromatogram, IComponent component, IEnumerable<IValue> parameters);
    }
}
