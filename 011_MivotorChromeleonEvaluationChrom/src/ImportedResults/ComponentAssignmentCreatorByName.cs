using System;
using System.Collections.Generic;
using System.Linq;
using Mivotor.Chromeleon.Data;
using Mivotor.Chromeleon.Evaluation.Chromatogram.PeakMatching;

namespace Mivotor.Chromeleon.Evaluation.Chromatogram.ImportedResults
{
    /// <summary>
    /// Creates component assignment based on a peak name.
    /// </summary>
    internal class ComponentAssignmentCreatorByName : IComponentAssignmentCreator
    {
        private readonly ChromatogramModel m_ChromatogramModel;
        private IList<IComponent> m_AvailableComponents;

        /// <summary>
        /// Initializes a new instance of the <see cref="ComponentAssignmentCreatorByName"/> class.
        /// </summary>
        /// <param name="model">Chromatogram model instance.</param>
        public ComponentAssignmentCreatorByName(ChromatogramModel model)
        {
            if (model == null)
            {
                throw new ArgumentNullException("model");
            }

            m_ChromatogramModel = model;
        }

        /// <summary>
        /// Gets all available components for the channel the chromatogram is assigned to.
        /// </summary>
        protected IList<IComponent> AvailableComponents
        {
            get
            {
                // The list is built once on first access and cached, so later changes to the
                // processing method or channel are not seen by this instance.
                if (m_AvailableComponents == null)
                {
                    var processingMethod = m_ChromatogramModel.ProcessingMethod;
                    if (processingMethod != null)
                    {
                        m_AvailableComponents = processingMethod.Components.GetComponentsOfChannel(m_ChromatogramModel.ChannelName);
                    }
                    else
                    {
                        // Without a processing method every name lookup finds nothing, so peaks
                        // fall back to name-only manual assignments or unknown.
                        m_AvailableComponents = new List<IComponent>();
                    }
                }
                return m_AvailableComponents;
            }
        }

        /// <inheritdoc/>
        public virtual ComponentAssignment CreateComponentAssignment(IImportedPeak peak)
        {
            if (peak == null)
            {
                throw new ArgumentNullException("peak");
            }
            var peakDescription = peak.PeakDescription;

            var peakName = peakDescription.PeakName;
            var manualComponentName = peakDescription.ManualComponentName;
            var manualReferenceTime = peakDescription.ManualReferenceTime;

            // Manual identification is more stronger than automatic peak naming
            if (!String.IsNullOrEmpty(manualComponentName) && manualReferenceTime.HasValue)
            {
                var component = TryGetComponentByName(manualComponentName);
                if (component != null)
                {
                    // The manual assignment stores the component's CopiedId when the name
                    // resolves, and the raw name otherwise.
                    var manualAssignment = new ManualComponentAssignment(manualReferenceTime.Value, component.CopiedId);
                    var assignment = new ComponentAssignment(manualAssignment, component, null, false);
                    return assignment;
                }
                else
                {
                    // An unresolved manual name is still kept as a manual assignment, so the
                    // imported identification is not lost.
                    var manualAssignment = new ManualComponentAssignment(manualReferenceTime.Value, manualComponentName);
                    var assignment = new ComponentAssignment(manualAssignment, manualComponentName, false);
                    return assignment;
                }
            }
            // Identify by peak name
            else if (!String.IsNullOrEmpty(peakName))
            {
                var component = TryGetComponentByName(peakName);
                if (component != null)
                {
                    var assignment = new ComponentAssignment(component, (RetentionWindow)null, (Guid[])null);
                    return assignment;
                }
                else
                {
                    // A named peak with no matching component is turned into a manual assignment
                    // at its apex time, keeping the imported name.
                    var manualAssignment = new ManualComponentAssignment(peak.PeakDescription.ApexPoint.X, peakName);
                    var assignment = new ComponentAssignment(manualAssignment, peakName, false);
                    return assignment;
                }
            }

            // No peak name -> unknown
            return new ComponentAssignment(false);
        }

        /// <summary>
        /// Tries to get a component (peak identification) with the specified peak name.  
        /// </summary>
        /// <param name="peakName">Peak name to find.</param>
        /// <returns>
        /// Component with the specified name or null.
        /// </returns>
        protected IComponent TryGetComponentByName(string peakName)
        {
            if (String.IsNullOrEmpty(peakName))
            {
                return null;
            }
            // Matching is exact and case-sensitive, and with duplicate names the first component
            // in channel order wins.
            return AvailableComponents.FirstOrDefault(c => (string)c.Name == peakName);
        }
    }
}
