/*
 * Decides whether a component is confirmed by running a query against the intact deconvolution
 * component results of the chromatogram's injection. Confirm returns true only when the query
 * provider returns a non-empty result. A missing injection or processing method adds a message to
 * ErrorDescriptions and returns false. A missing results table, a blank query, no query provider,
 * or any exception also returns false, but without adding a message.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Linq;

using Mivotor.Chromeleon.Common;
using Mivotor.Chromeleon.Common.DataTypes;
using Mivotor.Chromeleon.Data;
using Mivotor.Chromeleon.Functionality.DataItemUtilities.IntactDeconvolution;

namespace Mivotor.Chromeleon.Evaluation.ReportCategories.CompositeScoring
{
    internal class IntactDeconvScoring : IScoring
    {
        /// <summary>
        /// Messages are appended and never cleared, so an instance reused for several Confirm calls
        /// keeps the messages from earlier calls.
        /// </summary>
        private readonly List<string> m_ErrorDescriptions = new List<string>();

        public IEnumerable<string> ErrorDescriptions { get { return m_ErrorDescriptions; } }

        [SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes")]
        public bool Confirm(IChromatogram chromatogram, IComponent component, IEnumerable<IValue> parameters)
        {
            if (chromatogram == null)
                throw new ArgumentNullException("chromatogram");
            if (component == null)
                throw new ArgumentNullException("component");
            if (parameters == null)
                throw new ArgumentNullException("parameters");

            var injection = chromatogram.Injection;
            if (injection == null)
            {
                m_ErrorDescriptions.Add(CompositeScoringResources.ErrorNoInjection);
                return false;
            }
            // The processing method is only checked for null here; it is not used further on.
            var method = component.GetProcessingMethod();
            if (method == null)
            {
                m_ErrorDescriptions.Add(CompositeScoringResources.ErrorNoProcessingMethod);
                return false;
            }

            var ipdComponents = injection.GetIntactDeconvolutionComponentsTable();
            if (ipdComponents == null)
                return false;

            try
            {
                string query = parameters.GetIpdComponentQueryParams().Value;
                if (!string.IsNullOrWhiteSpace(query))
                {
                    var queryProvider = ServiceLocator.GetService<Mivotor.Chromeleon.Common.IQueryProvider>();
                    if (queryProvider != null)
                    {
                        var context = new Evaluation.ReportCategories.ReportContext.IntactDeconvScoringReportContext(injection, component);
                        var injectionId = injection.Id.ToString();
                        // For each deconvolution component, this picks the raw file result whose
                        // RawFileId equals the injection id as a string, and drops components that
                        // have none.
                        var selectedComponents = ipdComponents.
                            Select(item => item.RawFileResults.
                            FirstOrDefault(rawFile => rawFile.RawFileId == injectionId)).
                            Where(item => item != null);
                        // If any component has a result for this injection, the query runs over
                        // those results; otherwise it runs over the whole table. For example, with
                        // three components of which only one has a matching raw file, the query
                        // sees that single result.
                        var queryResult = (selectedComponents.Any()
                            ? queryProvider.ExecuteQuery<Brimerel.Chromeleon.IntactDeconvolutionData.Results.Component>(query, context, selectedComponents)
                            : queryProvider.ExecuteQuery<Brimerel.Chromeleon.IntactDeconvolutionData.Results.Component>(query, context, ipdComponents)
                            );

                        // A null result and an empty result both count as not confirmed.
                        return queryResult != null && queryResult.Any();
                    }
                }
            }
            catch (Exception)
            {
            }

            return false;
        }
    }
}
