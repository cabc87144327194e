using Mivotor.Chromeleon.Data.Utilities;
using Mivotor.Chromeleon.RawData;
using Mivotor.Common.Serialization;

namespace Mivotor.Chromeleon.Data
{
    /// <summary> Item Data class that holds information required for the Data Presentation Layout in Chromeleon iOQ Dynamic Module</summary>
    /// <level section="12.2.4">
    /// <phrase id="BlobData">Holds the information previously stored as a file ( Layout/DataPresentationLayout.xml) for Data Presentation Layout.</phrase>
    /// <phrase id="ChartXmlData">Holds the information previously stored as a file ( Layout/chart.xml) for Data Presentation Chart-Layout.</phrase>
    /// </level>
    [CmDataContract]
    public class DataPresentationLayoutData : ItemData
    {
        /// <summary> Holds information required for Data  Layout for Data Presentation Layout</summary>
        /// <remarks>
        /// level section="12.2.4"
        ///<phrase id="BlobData">Holds the information previously stored as a file( Layout/DataPresentationLayout.xml) for Data Presentation Layout.</phrase>
        ///<phrase id = "ChartXmlData" >Holds the information previously stored as a file (Layout/chart.xml) for Data Presentation Chart-Layout.</phrase></remarks>
        byte[] m_BlobData;
        /// <summary>
        /// Layout XML is held compressed in memory and written out uncompressed under this key.
        /// </summary>
        const string SerializationKey = "XmlData";

        #region Constructors

        /// <summary>
        /// Initializes an instance of the DataPresentationLayoutData class.
        /// </summary>
        /// <param name="item">DataItem containing this DataPresentationLayoutData.</param>
        public DataPresentationLayoutData(DataItem item)
            : base(item)
        {
            ExtensibleData = new CustomFormulasExtensibleItemData();
        }

        /// <summary>
        /// The blob array is shared with the source, not copied; the extensible data is copied.
        /// </summary>
        internal DataPresentationLayoutData(DataPresentationLayoutData data,
                                             DataItem item)
            : base(data,
                   item)
        {
            m_BlobData = data.m_BlobData;

            ExtensibleData = new CustomFormulasExtensibleItemData(data.ExtensibleDataPresentationLayoutData);
        }
        #endregion Constructors

        internal byte[] BlobData
        {
            get
            {
                return m_BlobData;
            }
            set
            {
                m_BlobData = value;
            }
        }

        /// <summary>
        /// The layout's XML as the mapper receives it from the row's XML column (older rows keep the layout there); an
        /// empty column (newer rows keep the compressed column, which LoadData reads) leaves the blob as it is.
        /// </summary>
        internal string XmlData
        {
            get
            {
                return m_BlobData == null ? null : XmlCompressor.Uncompress(m_BlobData);
            }
            set
            {
                if (!string.IsNullOrEmpty(value))
                {
                    m_BlobData = XmlCompressor.Compress(value);
                }
            }
        }

        /// <summary>
        /// Creates the extensible data on demand; the result is null if ExtensibleData holds
        /// another type.
        /// </summary>
        internal CustomFormulasExtensibleItemData ExtensibleDataPresentationLayoutData
        {
            get
            {
                if (ExtensibleData == null)
                {
                    ExtensibleData = new CustomFormulasExtensibleItemData();
                }

                return ExtensibleData as CustomFormulasExtensibleItemData;
            }
        }

        #region ItemData Members

        internal override ItemData Copy(DataItem newItem)
        {
            return new DataPresentationLayoutData(this,
                                       newItem);
        }

        #endregion

        #region CmSerializable

        public override void ReadFrom(ICmSerializationSource source)
        {
            base.ReadFrom(source);
            string xmlData;
            source.ReadString(SerializationKey, out xmlData, false);

            // When the key is absent the previous blob stays unchanged.
            if (xmlData != null)
            {
                m_BlobData = XmlCompressor.Compress(xmlData);
            }

            if (ExtensibleData is null)
            {
                ExtensibleData = new CustomFormulasExtensibleItemData();
            }
        }

        public override void WriteTo(ICmSerializationTarget target)
        {
            base.WriteTo(target);
            target.WriteString(SerializationKey, XmlCompressor.Uncompress(m_BlobData));
        }
        #endregion

    }
}
