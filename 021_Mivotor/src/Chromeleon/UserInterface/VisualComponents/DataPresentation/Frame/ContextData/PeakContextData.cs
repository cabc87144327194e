using Mivotor.Chromeleon.Data;
using Mivotor.Chromeleon.Functionality.DataItemUtilities;

namespace Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.Frame.ContextData
{
    /// <summary>
    /// Context class for communicating Peak Selection. The information is kept in a PeakSelection object.
    /// </summary>
    public class PeakContextData : ContextDataBase
    {
        // Fields -------------------------------------------------------------
        PeakSelection m_PeakSelection;
        /// <summary>
        /// Null until the frame sets it; until then Peak, Component, UnidentifiedPeakGroup and
        /// PeakIdentification all return null.
        /// </summary>
        IDataPresentationContext m_DataPresentationContext;

        // Constructors -------------------------------------------------------
        public PeakContextData()
        {
            // An empty PeakSelection is created so the delegating getters never meet a null
            // selection.
            m_PeakSelection = new PeakSelection();
        }

        public PeakContextData(IPeak peak)
        {
            m_PeakSelection = new PeakSelection( peak );
        }

        public PeakContextData( IPeakIdentification peakIdentification )
        {
            m_PeakSelection = new PeakSelection( peakIdentification );
        }

        // Properties ---------------------------------------------------------

        public bool IsPeakSelected
        {
            get { return m_PeakSelection.IsPeakSelected; }
        }

        /// <summary>
        /// Name of the peak.
        /// </summary>
        public string PeakName
        {
            get { return m_PeakSelection.PeakName; }
        }

        /// <summary>
        /// Indicate if the relative component id is valid.
        /// </summary>
        public bool IsRelativeComponentIdValid
        {
            get { return m_PeakSelection.IsRelativeComponentIdValid; }
        }

        /// <summary>
        /// The peak component id.
        /// </summary>
        public int RelativeComponentId
        {
            get  { return m_PeakSelection.RelativeComponentId; }
        }

        /// <summary>
        /// Indicate if the relative unidentified peak group id is valid.
        /// </summary>
        public bool IsRelativeUnidentifiedPeakGroupIdValid
        {
            get { return m_PeakSelection.IsRelativeUnidentifiedPeakGroupIdValid; }
        }

        /// <summary>
        /// The peak unidentified peak group id.
        /// </summary>
        public int RelativeUnidentifiedPeakGroupId
        {
            get { return m_PeakSelection.RelativeUnidentifiedPeakGroupId; }
        }

        /// <summary>
        /// Indicate if the retention time is valid.
        /// </summary>
        public bool IsRetentionTimeValid
        {
            get { return m_PeakSelection.IsRetentionTimeValid; }
        }

        /// <summary>
        /// The peak retention time.
        /// </summary>
        public double RetentionTime
        {
            get  { return m_PeakSelection.RetentionTime; }
        }

        /// <summary>
        /// Method to set data presentation context by lazy inititalizing.
        /// </summary>
        internal IDataPresentationContext DataPresentationContext
        {
            get { return m_DataPresentationContext; }
            set { m_DataPresentationContext = value; } 
        }

        /// <summary>
        /// Act as convenience to try find a peak from current contexts.
        /// </summary>
        public IPeak Peak
        {
            get 
            {
                // Without a context there is no chromatogram to search.
                if ( m_DataPresentationContext == null )
                {
                    return null;
                }

                // The null second argument is passed as-is to FindCurrentPeakIn.
                return m_PeakSelection.FindCurrentPeakIn( CurrentChromatogram, null ); 
            }
        }

        /// <summary>
        /// Act as convenience to try find a component from current contexts.
        /// </summary>
        public IComponent Component
        {
            get
            {
                // Read once into a local so the null check and the lookup use the same injection.
                IInjection sample = CurrentInjection;
                if ( sample != null )
                {
                    return m_PeakSelection.FindComponent( sample );
                }
                
                return null;
            }
        }

        /// <summary>
        /// Act as convenience to try find a unidentified peak from current contexts.
        /// </summary>
        public IUnidentifiedPeakGroup UnidentifiedPeakGroup
        {
            get 
            {
                IInjection sample = CurrentInjection;
                if ( sample != null )
                {
                    return m_PeakSelection.FindUnidentifiedPeakGroup( sample );
                }

                return null;
            }
        }

        /// <summary>
        /// Act as convenience to try find a peak identification from current contexts.
        /// </summary>
        public IPeakIdentification PeakIdentification
        {
            get 
            {
                IInjection sample = CurrentInjection;
                if ( sample != null )
                {
                    return m_PeakSelection.FindPeakIdentification( sample );
                }

                return null;
            }
        }

        /// <summary>
        /// Act as convenience to access the PeakSelection info held by this object.
        /// </summary>
        public PeakSelection PeakSelection
        {
            get { return m_PeakSelection; }
        }

        // Helpers ..........................................

        /// <summary>
        /// Helper property to get current injection from DataPresentationContext.
        /// </summary>
        IInjection CurrentInjection
        {
            get
            {
                if (m_DataPresentationContext == null)
                {
                    return null;
                }

                // A context may have no sample selected; null is returned then, not an exception.
                if (m_DataPresentationContext.SampleContextData == null)
                {
                    return null;
                }

                return m_DataPresentationContext.SampleContextData.Sample;
            }
        }
        /// <summary>
        /// Helper property to get current channel from DataPresentationContext.
        /// </summary>
        IChannel CurrentChannel
        {
            get
            {
                if (m_DataPresentationContext == null)
                {
                    return null;
                }

                // Unlike CurrentInjection, there is no null check on ChannelContextData here.
                return m_DataPresentationContext.ChannelContextData.Channel;
            }
        }
        /// <summary>
        /// Helper property to get current chromatogram from DataPresentationContext. Value coould be null.
        /// </summary>
        IChromatogram CurrentChromatogram
        {
            get
            {
                if (m_DataPresentationContext == null)
                {
                    return null;
                }

                // CurrentInjection can be null while the context is set, in which case null is
                // returned.
                IInjection sample = CurrentInjection;
                if ( sample == null )
                {
                    return null;
                }

                return sample.TryGetChromatogram( CurrentChannel );
            }
        }
        // Methods ------------------------------------------------------------

        /// <summary>
        /// Act as convenience to try find the current peak in a specific chromatogram.
        /// </summary>
        /// <param name="chromatogram"></param>
        /// <returns></returns>
        public IPeak FindCurrentPeakIn( IChromatogram chromatogram )
        {
            return m_PeakSelection.FindCurrentPeakIn( chromatogram, null );
        }

        /// <summary>
        /// Act as convenience to try find the current component in a specific injection.
        /// </summary>
        /// <param name="injection"></param>
        /// <returns></returns>
        public IComponent FindComponentIn( IInjection injection )
        {
            return m_PeakSelection.FindComponent( injection );
        }

        /// <summary>
        /// Finds the peak with the specified component id in the chromatogram.
        /// Uses the component's relative id!
        /// </summary>
        /// <param name="chromatogram">The peaklist to look into.</param>
        /// <param name="componentId">The component relative id.</param>
        /// <returns></returns>
        internal static IPeak FindComponentPeak(IChromatogram chromatogram, int componentId)
        {
            // A null chromatogram or null peak list gives null, the same result as when no peak
            // matches.
            if (chromatogram == null)
            {
                return null;
            }

            var peaks = chromatogram.Peaks;
            if (peaks == null)
            {
                return null;
            }

            // Returns the first peak in list order whose assigned component has a matching
            // RelativeId; later matches are ignored.
            foreach (IPeak peak in peaks)
            {
                if (peak.AssignedComponent != null
                    && peak.AssignedComponent.RelativeId == componentId)
                    return peak;
            }

            return null;
        }

        /// <summary>
        /// Finds the peaks assigned to the specified uni peak group id int the chromatogram.
        /// Uses the group's relative id.
        /// </summary>
        /// <param name="chromatogram">The peaklist to look into.</param>
        /// <param name="unidentifiedPeakGroupId">The group relative id.</param>
        /// <returns></returns>
        internal static System.Collections.Generic.IList<IPeak> FindUnidentifiedPeakGroupPeaks(IChromatogram chromatogram, int unidentifiedPeakGroupId)
        {
            // The list is created first so every exit path returns a list, empty when nothing
            // matches, never null.
            var peaksInGroup = new System.Collections.Generic.List<IPeak>();

            if (chromatogram == null)
            {
                return peaksInGroup;
            }

            var peaks = chromatogram.Peaks;
            if (peaks == null)
            {
                return peaksInGroup;
            }

            foreach (IPeak peak in peaks)
            {
                // Matches on AssignedPeakIdentification.RelativeId, comparing the id of any
                // assigned identification and not only unidentified groups.
                if (peak.AssignedPeakIdentification != null
                    && peak.AssignedPeakIdentification.RelativeId == unidentifiedPeakGroupId)
                    peaksInGroup.Add(peak);
            }

            return peaksInGroup;
        }

        /// <summary>
        /// To conviniently pass info to log.
        /// </summary>
        /// <returns></returns>
        public override string ToString()
        {
            return m_PeakSelection.ToString();
        }

        // Subclasses ---------------------------------------------------------
        /// <summary>
        /// Peak context event.
        /// </summary>
        public new class EventArgs : ContextDataBase.ContextEventArgs
        {
            // Fields -------------------------------------------------------------
            private PeakContextData m_PeakData;

            // Properties ---------------------------------------------------------
            public PeakContextData PeakData
            {
                get { return m_PeakData; }
                set { m_PeakData = value; }
            }

            // Constructors -------------------------------------------------------
            public EventArgs( PeakContextData data )
            {
                PeakData = data;
            }
        }
    }
}
