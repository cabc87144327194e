using System;
using System.Collections.Generic;
using Mivotor.Chromeleon.Common.DataTypes;
using Mivotor.Chromeleon.Data;
using Mivotor.Chromeleon.Evaluation.ReportCategories.Utilities;

namespace Mivotor.Chromeleon.Evaluation.ReportCategories.CompositeScoring
{
    /// <summary>
    /// Confirms the component by the ion ratios of its confirming traces: each confirming peak must
    /// have the ratio to the reference peak and the ion coelution its mass trace settings require.
    /// </summary>
    internal class ConfirmIonRatioScoring : IScoring
    {
        private readonly List<string> m_ErrorDescriptions = new List<string>();

        public IEnumerable<string> ErrorDescriptions
        {
            get { return m_ErrorDescriptions; }
        }

        public bool Confirm(IChromatogram chromatogram, IComponent component, IEnumerable<IValue> parameters)
        {
            if (chromatogram == null)
                throw new ArgumentNullException("chromatogram");
            if (component == null)
                throw new ArgumentNullException("component");

            var injection = chromatogram.Injection;
            if (injection == null)
            {
                m_ErrorDescriptions.Add(CompositeScoringResources.ErrorNoInjection);
                return false;
            }

            var result = MsConfirmationHelper.Confirm(injection, component);
            if (result.ConfirmationResult != MsConfirmationHelper.ConfirmationResult.Confirmed)
            {
                m_ErrorDescriptions.Add(result.ResultDetails);
                return false;
            }

            return true;
        }
    }
}
