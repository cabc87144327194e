/*
 * Holds the data-presentation state for a component-table wizard. It keeps lazily created channel,
 * peak, sample, sample-list and fraction context objects, plus a table of other data objects keyed
 * by string id. Each setter raises its change event only when a different reference is stored. The
 * default channel and sample contexts are built from the injection and channel given to the
 * constructor. GetOtherData lets OnMissingDataObject subscribers supply an absent data object and
 * keeps what they provide; SetOtherData copies in a new data object and raises
 * OnOtherDataObjectChanged.
 */
using Mivotor.Chromeleon.Data;
using System;
using System.Collections;
using Mivotor.Chromeleon.Functionality.DataItemUtilities.AuditTrail;
using Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.Frame.ContextData;
using Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.Frame.Navigator;

namespace Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.Frame.CompontTableWizard
{
    public class ComponentTableWizardEnvironmentContext : IDataPresentationContext
    {		
        /// <summary>
        /// Each context field stays null until its getter first runs or a setter or
        /// SetSampleAndSampleList assigns it.
        /// </summary>
        private ChannelContextData m_ChannelContextData;
        private PeakContextData m_PeakContextData;
        private SampleContextData m_SampleContextData;
        private SampleListContextData m_SampleListContextData;
        /// <summary>
        /// Kept only to seed the default SampleContextData and ChannelContextData; the channel and
        /// sample setters can later replace those defaults.
        /// </summary>
        private readonly IInjection m_OriginalSample;
        private readonly IChannel m_OriginalChannel;
        
		/// <summary>
		/// Maps an id string to its OtherContextData; it is created on first use through the
		/// ContextObjectList property.
		/// </summary>
		private Hashtable m_ContextObjectList;
        private FractionContextData m_FractionContextData;
		
		public ComponentTableWizardEnvironmentContext(IInjection originalSample, IChannel originalChannel)
		{
			m_OriginalSample = originalSample;
			m_OriginalChannel = originalChannel;
		}

        ChannelContextData IDataPresentationContext.ChannelContextData
        {
            get
            {
				// If the setter stored null, the next read builds a fresh default from
				// m_OriginalChannel, so this getter never returns null.
				return m_ChannelContextData ?? (m_ChannelContextData = new ChannelContextData(m_OriginalChannel));
            }
            set
            {
                // Reference comparison, so assigning the current instance again raises no event.
                if (m_ChannelContextData == value)
                {
                    return;
                }
                m_ChannelContextData = value;
                // Raised after the field is updated, so handlers that read ChannelContextData back
                // see the new value, or a fresh default if null was set.
                OnChannelChanged(new ChannelContextData.EventArgs(m_ChannelContextData));
            }
        }

        PeakContextData IDataPresentationContext.PeakContextData
        {
            get
            {
                // The default peak context gets a back-reference to this context, the same link
                // the setter adds below.
                return m_PeakContextData ?? (m_PeakContextData = new PeakContextData { DataPresentationContext = this });
            }
            set
            {
                if (m_PeakContextData == value)
                {
                    return;
                }
                m_PeakContextData = value;
                // Null is accepted and stored, and the event still fires with null data; only a
                // non-null value gets the back-reference.
                if (m_PeakContextData != null)
                {
                    m_PeakContextData.DataPresentationContext = this;
                }
                OnPeakChanged(new PeakContextData.EventArgs(m_PeakContextData));
            }
        }

        SampleContextData IDataPresentationContext.SampleContextData
        {
            get
            {
				// Built lazily from m_OriginalSample; a null stored by the setter is replaced on
				// the next read.
				return m_SampleContextData ?? (m_SampleContextData = new SampleContextData(m_OriginalSample));
            }
            set
            {
                if (m_SampleContextData == value)
                {
                    return;
                }
                m_SampleContextData = value;
                OnSampleChanged(new SampleContextData.EventArgs(m_SampleContextData));
            }
        }

        SampleListContextData IDataPresentationContext.SampleListContextData
        {
            get
            {
                return m_SampleListContextData ?? (m_SampleListContextData = new SampleListContextData());
            }
            set
            {
                if (m_SampleListContextData == value)
                {
                    return;
                }
                m_SampleListContextData = value;
                OnSampleListChanged(new SampleListContextData.EventArgs(m_SampleListContextData));
            }
        }

        FractionContextData IDataPresentationContext.FractionContextData
        {
            get
            {
                return m_FractionContextData ?? (m_FractionContextData = new FractionContextData());
            }
            set
            {
                if (m_FractionContextData == value)
                {
                    return;
                }
                m_FractionContextData = value;
                OnFractionChanged(new FractionContextData.EventArgs(m_FractionContextData));
            }
        }

        /// <summary>
        /// Plain auto-properties with no lazy default and no change event, so they start null and
        /// stay so until set.
        /// </summary>
        ChannelDataInformation IDataPresentationContext.ChannelDataInformationOfCurrentInjection { get; set; }
        FractionCollectionInformation IDataPresentationContext.FractionCollectionInformationOfCurrentInjection { get; set; }

        OtherContextData IDataPresentationContext.GetOtherData(string id)
        {
            // This lookup does not add an unknown id to the table, so a new object made here is
            // kept only if a DataObject is supplied below.
            var otherContextData = GetOtherContextData(id);
            if (otherContextData.DataObject == null)
            {
                var onMissingDataObjectEventArgs = new OtherContextData.EventArgs(otherContextData);
                // Gives subscribers a chance to fill in the missing data object; with no
                // subscribers nothing changes and an object with a null DataObject is returned.
                OnMissingDataObject(onMissingDataObjectEventArgs);
                if (onMissingDataObjectEventArgs.Data.DataObject != null)
                {
                    // Stored under the id held by the event args, followed by a change
                    // notification, so later lookups for that id find it without raising
                    // OnMissingDataObject again.
                    ContextObjectList[onMissingDataObjectEventArgs.Data.Id] = onMissingDataObjectEventArgs.Data;
                    OnOtherDataObjectChanged(onMissingDataObjectEventArgs);
                }
            }
            // Returns the instance obtained before the event was raised, not necessarily the one
            // held by the event args.
            return otherContextData;		
        }

        void IDataPresentationContext.SetOtherData(OtherContextData data)
        {
            // data must not be null, since its Id is read here; the stored instance is updated in
            // place rather than replaced by data.
            var otherContextData = GetOtherContextData(data.Id);

            // Compared with ==, so an unchanged DataObject raises no event; for a new id whose
            // fresh object already matches data.DataObject, nothing is stored either.
            if (otherContextData.DataObject == data.DataObject)
            {
                return;
            }
            otherContextData.DataObject = data.DataObject;
            // Needed because GetOtherContextData may have returned a new instance that the table
            // does not yet hold.
            ContextObjectList[otherContextData.Id] = otherContextData;
            var otherDataObjectChangedEventArgs = new OtherContextData.EventArgs(otherContextData);                

            OnOtherDataObjectChanged(otherDataObjectChangedEventArgs);        
        }

        /// <summary>
        /// Assigns both fields directly, with no equality check and no OnSampleChanged or
        /// OnSampleListChanged, so subscribers are not told of this switch.
        /// </summary>
        void IDataPresentationContext.SetSampleAndSampleList(SampleContextData sampleContextData, SampleListContextData sampleListContextData)
        {
            m_SampleContextData = sampleContextData;					
            m_SampleListContextData = sampleListContextData;
        }

        /// <summary>
        /// The interface events are routed to private event fields so the raise helpers below can
        /// invoke them.
        /// </summary>
        event EventHandler<ChannelContextData.EventArgs> IDataPresentationContext.OnChannelChanged
        {
            add
            {
                m_OnChannelChanged += value;
            }
            remove
            {
                m_OnChannelChanged -= value;
            }
        }

        event EventHandler<OtherContextData.EventArgs> IDataPresentationContext.OnMissingDataObject
        {
            add
            {
                m_OnMissingDataObject += value;
            }
            remove
            {
                m_OnMissingDataObject -= value;
            }
        }

        event EventHandler<OtherContextData.EventArgs> IDataPresentationContext.OnOtherDataObjectChanged
        {
            add
            {
                m_OnOtherDataObjectChanged += value;
            }
            remove
            {
                m_OnOtherDataObjectChanged -= value;
            }
        }

        event EventHandler<PeakContextData.EventArgs> IDataPresentationContext.OnPeakChanged
        {
            add
            {
                m_OnPeakChanged += value;
            }
            remove
            {
                m_OnPeakChanged -= value;
            }
        }

        event EventHandler<SampleContextData.EventArgs> IDataPresentationContext.OnSampleChanged
        {
            add
            {
                m_OnSampleChanged += value;
            }
            remove
            {
                m_OnSampleChanged -= value;
            }
        }

        event EventHandler<SampleListContextData.EventArgs> IDataPresentationContext.OnSampleListChanged
        {
            add
            {
                m_OnSampleListChanged += value;
            }
            remove
            {
                m_OnSampleListChanged -= value;
            }
        }

        event EventHandler<FractionContextData.EventArgs> IDataPresentationContext.OnFractionChanged
        {
            add
            {
                m_OnFractionChanged += value;
            }
            remove
            {
                m_OnFractionChanged -= value;
            }
        }

        private event EventHandler<ChannelContextData.EventArgs> m_OnChannelChanged;
        private event EventHandler<PeakContextData.EventArgs> m_OnPeakChanged;
        private event EventHandler<SampleContextData.EventArgs> m_OnSampleChanged;
        private event EventHandler<SampleListContextData.EventArgs> m_OnSampleListChanged;
        private event EventHandler<OtherContextData.EventArgs> m_OnMissingDataObject;        
        private event EventHandler<OtherContextData.EventArgs> m_OnOtherDataObjectChanged;
        private event EventHandler<FractionContextData.EventArgs> m_OnFractionChanged;

        private void OnChannelChanged(ChannelContextData.EventArgs e)
        {
            // The delegate is copied to a local first, so a handler removed by another thread
            // between the null check and the call cannot cause a null invocation.
            var handler = m_OnChannelChanged;
            if (handler == null)
            {
                return;
            }
            handler(this, e);
        }

        private void OnPeakChanged(PeakContextData.EventArgs e)
        {
            var handler = m_OnPeakChanged;
            if (handler == null)
            {
                return;
            }
            handler(this, e);
        }

        private void OnSampleChanged(SampleContextData.EventArgs e)
        {
            var handler = m_OnSampleChanged;
            if (handler == null)
            {
                return;
            }
            handler(this, e);
        }

        private void OnSampleListChanged(SampleListContextData.EventArgs e)
        {
            var handler = m_OnSampleListChanged;
            if (handler == null)
            {
                return;
            }
            handler(this, e);
        }

        private void OnMissingDataObject(OtherContextData.EventArgs e)
        {
            // Same copy-then-invoke pattern as OnChannelChanged, written with a positive null
            // check.
            var handler = m_OnMissingDataObject;
            if (handler != null)
            {
                handler(this, e);
            }
        }

        private void OnOtherDataObjectChanged(OtherContextData.EventArgs e)
        {
            var handler = m_OnOtherDataObjectChanged;
            if (handler != null)
            {
                handler(this, e);
            }
        }

        private void OnFractionChanged(FractionContextData.EventArgs e)
        {
            var handler = m_OnFractionChanged;
            if (handler != null)
            {
                handler(this, e);
            }
        }

        private Hashtable ContextObjectList
        {
            get
            {
                // Created on first access; entries are only added by GetOtherData and
                // SetOtherData.
                return m_ContextObjectList ?? (m_ContextObjectList = new Hashtable());
            }
        }

		private OtherContextData GetOtherContextData(string id)
        {
            OtherContextData otherContextData = null;
            // Hashtable.ContainsKey throws ArgumentNullException for a null key, so id must not be
            // null.
            if (ContextObjectList.ContainsKey(id))
            {
                // The as cast yields null for an entry that is not an OtherContextData, which then
                // falls through to a new instance.
                otherContextData = ContextObjectList[id] as OtherContextData;
            }
            // A new OtherContextData carrying only the id is returned to the caller but not added
            // to the table here.
            otherContextData = otherContextData ?? new OtherContextData(id);
            return otherContextData;
        }
    }
}
