/*
 * Holds the serialized state behind an injection query item: its query XML, its preferred channel,
 * its preferred report definition and data presentation layout names, and an extensible-data
 * container for custom formulas. The owning InjectionQueryDataItem reads and writes these fields
 * through the internal properties. Copy uses the copy constructor to duplicate the state for a new
 * item. Both ReadFrom and the ExtensibleInjectionQueryDataItemData getter make sure the
 * custom-formula container exists before it is used.
 */
using CmDataContractAttribute = Mivotor.Common.Serialization.CmDataContractAttribute;
using CmDataMemberAttribute = Mivotor.Common.Serialization.CmDataMemberAttribute;
using ICmSerializationSource = Mivotor.Common.Serialization.ICmSerializationSource;

namespace Mivotor.Chromeleon.Data
{
    /// <summary>
    ///   Contains the data for a <see cref="InjectionQueryDataItem"/>.
    /// </summary>
    [CmDataContract]
    public class InjectionQueryDataItemData : ItemData
    {
        /// <summary>
        /// Has no initializer, so it stays null until it is set; the owning item treats null as not
        /// yet loaded and calls LoadData(XmlDataCategory).
        /// </summary>
        [CmDataMemberAttribute(MemberName = "XmlData")]
        private string m_XmlData;

        [CmDataMemberAttribute(MemberName = "PreferredChannel")]
        private string m_PreferredChannel;

        [CmDataMemberAttribute(MemberName = "PreferredReportDefinitionName")]
        private string m_PreferredReportDefinitionName;

        [CmDataMemberAttribute(MemberName = "PreferredDataPresentationLayoutName")]
        private string m_PreferredDataPresentationLayoutName;

        /// <summary>
        /// Initializes a new instance of the <see cref="InjectionQueryDataItemData"/> class.
        /// </summary>
        /// <param name="item">Item containing this ItemData</param>
        public InjectionQueryDataItemData(DataItem item)
            : base(item)
        {
            // Starting these at empty rather than null matters because the owning item compares
            // the preferred names to string.Empty and picks its type version from
            // IsNullOrEmpty(PreferredChannel).
            m_PreferredChannel          = string.Empty;
            m_PreferredReportDefinitionName = string.Empty;
            m_PreferredDataPresentationLayoutName = string.Empty;

            ExtensibleData = new CustomFormulasExtensibleItemData();
        }

        internal InjectionQueryDataItemData(InjectionQueryDataItemData data, DataItem item)
            : base(data, item)
        {
            m_XmlData = data.m_XmlData;
            m_PreferredChannel          = data.m_PreferredChannel;
            m_PreferredReportDefinitionName = data.m_PreferredReportDefinitionName;
            m_PreferredDataPresentationLayoutName = data.m_PreferredDataPresentationLayoutName;

            // Gives the copy its own CustomFormulasExtensibleItemData instance, built from the
            // source's, instead of sharing the source's container object.
            ExtensibleData = new CustomFormulasExtensibleItemData(data.ExtensibleInjectionQueryDataItemData);
        }

        //XPath: /InjectionQueryDataItemData/XmlData
        internal string XmlData
        {
            get
            {
                return m_XmlData;
            }
            set
            {
                m_XmlData = value;
            }
        }
        
        //XPath: /InjectionQueryDataItemData/PreferredChannel
        internal string PreferredChannel
        {
            get
            {
                return m_PreferredChannel;
            }
            set
            {
                m_PreferredChannel = value;
            }
        }

        internal string PreferredReportDefinitionName
        {
            get
            {
                return m_PreferredReportDefinitionName;
            }
            set
            {
                m_PreferredReportDefinitionName = value;
            }
        }

        internal string PreferredDataPresentationLayoutName
        {
            get
            {
                return m_PreferredDataPresentationLayoutName;
            }
            set
            {
                m_PreferredDataPresentationLayoutName = value;
            }
        }

        internal CustomFormulasExtensibleItemData ExtensibleInjectionQueryDataItemData
        {
            get
            {
                // Lazily creates an empty container when ExtensibleData is still null.
                if (ExtensibleData == null)
                {
                    ExtensibleData = new CustomFormulasExtensibleItemData();
                }

                // The as cast yields null if ExtensibleData holds some other ItemData extension
                // type.
                return ExtensibleData as CustomFormulasExtensibleItemData;
            }
        }

        internal override ItemData Copy(DataItem newItem)
        {
            return new InjectionQueryDataItemData(this, newItem);
        }

        public override void ReadFrom(ICmSerializationSource source)
        {
            base.ReadFrom(source);

            // If base.ReadFrom left ExtensibleData null, an empty container is created so that the
            // item's custom-formula methods find one.
            if (ExtensibleData == null)
            {
                ExtensibleData = new CustomFormulasExtensibleItemData();
            }
        }
    }
}
