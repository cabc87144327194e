/*
 * Holds the navigation state that DataProcessingNavigationView saves and restores: fixed, relative
 * and component overlay data, the ids of collapsed groups, three filter strings, and two component
 * display flags. The view fills it through UpdateNavigationData and reads it back through
 * UpdateFromNavigationData. ReadFrom and WriteTo move it to and from a serialization store under
 * fixed keys, while the formatted WriteTo emits only the fixed overlays. The extension data object
 * is stored and returned only through the explicit interface property.
 */
using System;
using System.Collections.Generic;
using Mivotor.Common.Serialization;

namespace Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.Frame.DataProcessing
    {
    /// <summary>
    /// A <see cref="DataProcessingNavigationData"/> stores the data for the navigation inside
    /// the <see cref="DataProcessingNavigationView"/>.
    /// </summary>
    [CmDataContractAttribute(SerializeDataMember = false)]
    internal class DataProcessingNavigationData : ICmSerializable, ICmFormattedSerializable, ICmExtensibleDataObject
        {
        private CmExtensionDataObject m_ExtensionData;

        private Navigator.FixedOverlayData m_FixedOverlays;
        private Navigator.RelativeOverlayData m_RelativeOverlays;
        private Navigator.ComponentOverlayData m_ComponentOverlays;
        /// <summary>
        /// Starts as an empty list, so ReadFrom can read into it and the view can call Clear and
        /// Contains without assigning it first.
        /// </summary>
        private List<string> m_ListOfCollapsedItems = new List<string>();

        private string m_InjectionsFilter;
        private string m_ChannelsFilter;
        private string m_ComponentsFilter;

        private bool m_ShowAllComponents;
        /// <summary>
        /// Defaults to true, matching the fallback ReadFrom uses when the key is missing;
        /// ShowAllComponents defaults to false the same way.
        /// </summary>
        private bool m_EvaluateIdentificationStatus = true;

        /// <summary>
        /// Gets the fixed overlay data.
        /// </summary>
        /// <value>The fixed overlay data.</value>
        public Navigator.FixedOverlayData FixedOverlays
            {
            get
                {
                // Each overlay getter creates an empty object on demand, so after the setter
                // stores null, the next read returns a fresh empty instance instead of null.
                if (m_FixedOverlays == null)
                    m_FixedOverlays = new Navigator.FixedOverlayData();

                return m_FixedOverlays;
                }
            set
                {
                m_FixedOverlays = value;
                }
            }

        /// <summary>
        /// Gets the relative overlay data.
        /// </summary>
        /// <value>The relative overlay data.</value>
        public Navigator.RelativeOverlayData RelativeOverlays
            {
            get
                {
                if (m_RelativeOverlays == null)
                    m_RelativeOverlays = new Navigator.RelativeOverlayData();

                return m_RelativeOverlays;
                }
            set
                {
                m_RelativeOverlays = value;
                }
            }

        /// <summary>
        /// Gets the component overlay data.
        /// </summary>
        /// <value>The component overlay data.</value>
        public Navigator.ComponentOverlayData ComponentOverlays
            {
            get
                {
                if (m_ComponentOverlays == null)
                    m_ComponentOverlays = new Navigator.ComponentOverlayData();

                return m_ComponentOverlays;
                }
            set
                {
                m_ComponentOverlays = value;
                }
            }

        /// <summary>
        /// Gets or sets the list of collapsed items.
        /// </summary>
        /// <value>The list of collapsed items.</value>
        public List<string> ListOfCollapsedItems
            {
            get
                {
                return m_ListOfCollapsedItems;
                }
            set
                {
                m_ListOfCollapsedItems = value;
                }
            }

        /// <summary>
        /// Gets or sets the injections filter.
        /// </summary>
        /// <value>The injections filter.</value>
        public String InjectionsFilter
            {
            get
                {
                return m_InjectionsFilter;
                }
            set
                {
                m_InjectionsFilter = value;
                }
            }

        /// <summary>
        /// Gets or sets the channels filter.
        /// </summary>
        /// <value>The channels filter.</value>
        public String ChannelsFilter
            {
            get
                {
                return m_ChannelsFilter;
                }
            set
                {
                m_ChannelsFilter = value;
                }
            }

        /// <summary>
        /// Gets or sets the components filter.
        /// </summary>
        /// <value>The components filter.</value>
        public String ComponentsFilter
            {
            get
                {
                return m_ComponentsFilter;
                }
            set
                {
                m_ComponentsFilter = value;
                }
            }

        /// <summary>
        /// Gets or sets a value indicating whether [show all components].
        /// </summary>
        /// <value><c>true</c> if [show all components]; otherwise, <c>false</c>.</value>
        public bool ShowAllComponents
            {
            get
                {
                return m_ShowAllComponents;
                }
            set
                {
                m_ShowAllComponents = value;
                }
            }

        /// <summary>
        /// Gets or sets a value indicating whether to evaluate identification status of component.
        /// </summary>
        /// <value><c>true</c> if evaluate; otherwise, <c>false</c>.</value>
        public bool EvaluateIdentificationStatus
            {
            get
                {
                return m_EvaluateIdentificationStatus;
                }
            set
                {
                m_EvaluateIdentificationStatus = value;
                }
            }

        #region ICmSerializable Members

        /// <summary>
        /// The three overlay objects are replaced with new instances before being passed to
        /// ReadObject, so contents from an earlier state are not kept in these fields.
        /// </summary>
        public void ReadFrom(ICmSerializationSource source)
            {
            m_FixedOverlays = new Navigator.FixedOverlayData();
            source.ReadObject<Navigator.FixedOverlayData>("Overlays", m_FixedOverlays);
            // The loaded fixed overlays are passed through RemoveOverlaysWithRelativeUrl right
            // after reading, before any caller sees them.
            m_FixedOverlays.RemoveOverlaysWithRelativeUrl();

            m_RelativeOverlays = new Navigator.RelativeOverlayData();
            source.ReadObject<Navigator.RelativeOverlayData>("RelativeOverlays", m_RelativeOverlays);

            m_ComponentOverlays = new Navigator.ComponentOverlayData();
            source.ReadObject<Navigator.ComponentOverlayData>("ComponentOverlays", m_ComponentOverlays);

            source.ReadObject<List<string>>("CollapsedItems", m_ListOfCollapsedItems);

            // The out parameters overwrite all three filter fields with whatever ReadString
            // yields.
            source.ReadString("InjectionsFilter", out m_InjectionsFilter);
            source.ReadString("ChannelsFilter", out m_ChannelsFilter);
            source.ReadString("ComponentsFilter", out m_ComponentsFilter);

            // When ReadBoolean reports failure, for example because the key is absent, the flags
            // are reset to their field defaults: false for ShowAllComponents and true for
            // EvaluateIdentificationStatus.
            if (!source.ReadBoolean("ShowAllComponents", ref m_ShowAllComponents))
                m_ShowAllComponents = false;

            if (!source.ReadBoolean("EvaluateIdentificationStatus", ref m_EvaluateIdentificationStatus))
                m_EvaluateIdentificationStatus = true; // default
            }

        /// <summary>
        /// Uses the same keys as ReadFrom. Fixed and component overlays are written through their
        /// getters, so they are never null. RelativeOverlays is written from the field, so it is
        /// null unless it was read, assigned or fetched through its getter beforehand.
        /// </summary>
        public void WriteTo(ICmSerializationTarget target)
            {
            target.WriteObject("Overlays", FixedOverlays);
            target.WriteObject("RelativeOverlays", m_RelativeOverlays);
            target.WriteObject("ComponentOverlays", ComponentOverlays);
            target.WriteObject("CollapsedItems", ListOfCollapsedItems);

            target.WriteString("InjectionsFilter", InjectionsFilter);
            target.WriteString("ChannelsFilter", ChannelsFilter);
            target.WriteString("ComponentsFilter", ComponentsFilter);

            target.WriteBoolean("ShowAllComponents", m_ShowAllComponents);
            target.WriteBoolean("EvaluateIdentificationStatus", m_EvaluateIdentificationStatus);
            }

        #endregion ICmSerializable Members

        #region ICmFormattedSerializable Members

        /// <summary>
        /// The formatted output contains only the fixed overlays, written under a caption taken
        /// from the resources.
        /// </summary>
        public void WriteTo(ICmFormattedSerializationTarget target)
            {
            target.WriteObject(Properties.Resources.FORMATTED_DATA_PROCESSING_OVERLAYS, FixedOverlays);
            }

        #endregion ICmFormattedSerializable Members

        #region ICmExtensibleDataObject Members

        /// <summary>
        /// Reachable only through ICmExtensibleDataObject; the value is stored and returned without
        /// any processing.
        /// </summary>
        CmExtensionDataObject ICmExtensibleDataObject.ExtensionData
            {
            get
                {
                return m_ExtensionData;
                }
            set
                {
                m_ExtensionData = value;
                }
            }

        #endregion ICmExtensibleDataObject Members
        }
    }
