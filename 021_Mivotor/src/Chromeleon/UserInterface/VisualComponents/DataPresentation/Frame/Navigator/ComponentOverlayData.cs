using System;
using System.Collections.Generic;
using Mivotor.Chromeleon.Data;
using Mivotor.Chromeleon.Functionality.DataItemUtilities;
using Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.Frame.ContextData;
using Mivotor.Common.Serialization;
using System.Linq;

namespace Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.Frame.Navigator
{
    /// <summary>
    /// Manages the overlay data of a chromatogram view.
    /// Stores the components which are overlayed on this chromatogram view.
    /// </summary>
    [CmDataContract]
    public class ComponentOverlayData
    {
        #region Variables

        /// <summary>
        /// The overlayed components
        /// </summary>
        [CmDataMember(KnownType = typeof(OverlayComponent))]
        private List<OverlayComponent> m_OverlayComponents = new List<OverlayComponent>();

        #endregion

        #region Properties

        /// <summary>
        /// Gets or sets the overlayed components.
        /// </summary>
        public IList<OverlayComponent> OverlayComponents
        {
            get { return m_OverlayComponents; }
            // The list is copied, so later changes to the caller's collection do not alter the
            // stored overlay; a null value throws.
            set { m_OverlayComponents = new List<OverlayComponent>(value); }
        }

        #endregion

        #region Methods

        /// <summary>
        /// Fills the context with the Multi Peak selection that corresponds to the given overlay data.
        /// Sets the context to a null selection if overlay data is null.
        /// </summary>
        /// <param name="componentOverlayData">The source of the selection</param>
        /// <param name="context">The context to be filled</param>
        public static void SetComponentSelectionToContext(ComponentOverlayData componentOverlayData, DataPresentationContextHelper context)
        {
            // Stays null unless there is a sample, overlay data and a processing method, which
            // leads to a null selection below.
            List<IComponent> components = null;
            IProcessingMethod activeMethod = null;
            IInjection selectedSample = context.CurrentSample;
            if (selectedSample != null && componentOverlayData != null && componentOverlayData.OverlayComponents != null)
            {
                activeMethod = selectedSample.TryGetProcessingMethod();

                if (activeMethod != null)
                {
                    components = new List<IComponent>();

                    foreach (var overlayComponent in componentOverlayData.OverlayComponents)
                    {
                        // Overlay entries are matched by CopiedId, the same id stored by
                        // OverlayComponent, so a component deleted from the method is silently
                        // dropped.
                        var component = activeMethod.Components.FirstOrDefault(comp => Equals(comp.CopiedId, overlayComponent.ComponentId));

                        if (component != null)
                        {
                            components.Add(component);
                        }
                    }
                }
            }

            MultiPeakSelectionData multiPeakSelection = null;

            // An empty match list yields a null selection instead of an empty one, so a context
            // with no resolvable components is cleared.
            if (components != null && components.Any())
            {
                var overlayHints = new List<OverlayHint<PeakSelection>>();

                foreach (var component in components)
                {
                    // Every restored peak is marked permanent, which is the flag
                    // GetComponentSelectionFromContext filters on when saving.
                    overlayHints.Add(new OverlayHint<PeakSelection>(new PeakSelection(component), true));
                }

                multiPeakSelection = new MultiPeakSelectionData(overlayHints);
            }

            // Update the context
            context.CurrentMultiPeakSelection = multiPeakSelection;
        }

        /// <summary>
        /// Gets the overlay data for the given context.
        /// </summary>
        /// <param name="context">The context from which to get the overlay data.</param>
        /// <returns>The current overlay data of the property context.</returns>
        public static ComponentOverlayData GetComponentSelectionFromContext(DataPresentationContextHelper context)
        {
            // A null result means there is nothing to save; callers passing it back to
            // SetComponentSelectionToContext get a cleared selection.
            if (context == null)
            {
                return null;
            }

            var selectedSample = context.CurrentSample;
            if (selectedSample == null)
            {
                return null;
            }

            MultiPeakSelectionData currentPeakSelection = context.CurrentMultiPeakSelection;

            if (currentPeakSelection == null)
            {
                return null;
            }

            var overlayComponents = new List<OverlayComponent>();
            foreach (var overlayHint in currentPeakSelection.PeakSelectionList)
            {
                // Only permanent hints are saved; temporary overlays are not persisted.
                if (overlayHint.IsPermanent)
                {
                    var component = overlayHint.OverlayItem.FindComponent(selectedSample);

                    // Hints whose component cannot be found for the current sample are skipped.
                    if (component != null)
                    {
                        overlayComponents.Add(new OverlayComponent(component));
                    }
                }
            }

            return new ComponentOverlayData()
            {
                OverlayComponents = overlayComponents
            };
        }
        #endregion

        #region Embedded class

        /// <summary>
        /// ComponentOverlayData.OverlayComponent
        /// </summary>
        [CmDataContract]
        public class OverlayComponent
        {
            #region Variables

            /// <summary>
            /// Id of the component
            /// </summary>
            [CmDataMember(MemberName = "ComponentId")]
            private Guid m_ComponentId;

            #endregion

            #region Constructor

            /// <summary>
            /// CTOR
            /// </summary>
            public OverlayComponent()
            {
            }

            /// <summary>
            /// Initializes a new instance of the <see cref="OverlayComponent"/> class.
            /// </summary>
            /// <param name="component">The component.</param>
            public OverlayComponent(IComponent component)
            {
                // Stores CopiedId, not Id, so the saved overlay can be resolved against the
                // method's components by the same key on restore.
                m_ComponentId = component.CopiedId;
            }

            #endregion

            #region Properties

            /// <summary>
            /// Gets the component id.
            /// </summary>
            public Guid ComponentId
            {
                get
                {
                    return m_ComponentId;
                }
            }

            #endregion
        }

        #endregion
    }
}
