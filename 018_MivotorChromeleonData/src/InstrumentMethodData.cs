using System;
using System.Xml;
using Mivotor.Chromeleon.Data.DataItems;
using Mivotor.Chromeleon.Data.Properties;
using Mivotor.Chromeleon.Data.Utilities;
using Mivotor.Common.Serialization;
using Mivotor.Chromeleon.InstrumentMethod.Interfaces;
using Mivotor.Chromeleon.InstrumentMethod.Implementation;

namespace Mivotor.Chromeleon.Data
{
    /// <summary>
    /// Item Data Class that holds information about Chromeleon Instrument methods
    /// </summary>
    [CmDataContract]
    public class InstrumentMethodData : ItemData
    {
        private const string XmlDataMemberName = "XmlData";
        private const string StructuredXmlDataMemberName = "StructuredXmlData";

        [CmDataMember(MemberName = "Title")]
        private string m_Title = string.Empty;
        [CmDataMember(MemberName = "Instrument")]
        private string m_Instrument = string.Empty;
        [CmDataMember(MemberName = "Server")]
        private string m_Server = string.Empty;

        private byte[] m_Blob;

        private IMethod m_Method;

        /// <summary>
        /// Initializes an instance of the InstrumentMethodData class
        /// </summary>
        /// <param name="item">DataItem containing this</param>
        public InstrumentMethodData(DataItem item)
            : base(item)
        {
        }

        /// <summary>
        /// The blob array is shared with the source; the deserialized method object is not carried
        /// over to the copy.
        /// </summary>
        internal InstrumentMethodData(InstrumentMethodData data,
                                      DataItem item)
            : base(data,
                   item)
        {
            m_Title = data.m_Title;
            m_Instrument = data.m_Instrument;
            m_Server = data.m_Server;
            m_Blob = data.m_Blob;
        }

        internal String Title
        {
            get { return m_Title; }
            set { m_Title = value; }
        }

        internal String Instrument
        {
            get { return m_Instrument; }
            set { m_Instrument = value; }
        }

        internal String Server
        {
            get { return m_Server; }
            set { m_Server = value; }
        }

        internal byte[] BlobData
        {
            get
            {
                return m_Blob;
            }
            set
            {
                m_Blob = value;
            }
        }

        public IMethod Method
        {
            get { return m_Method; }
            set { m_Method = value; }
        }

        internal override ItemData Copy(DataItem newItem)
        {
            // A modified method stored in m_Method is serialized before it is copied,
            // so that the copy holds the current state of the method.
            if(m_Method != null && m_Method.Modified)
                SerializeMethod();

            return new InstrumentMethodData(this,
                                            newItem);
        }

        /// <summary>
        /// Rebuilds the method object from the compressed XML; a null blob and an empty blob throw
        /// different exceptions.
        /// </summary>
        internal void DeserializeMethod()
        {
            if (m_Blob == null)
            {
                throw new InvalidOperationException("No Xml Data available. Cannot deserialize method.");
            }

            if (!m_Blob.IsStringEmpty())
            {
                XmlDocument xmlData = m_Blob.UncompresstoXml();

                CmDataReader cmDataReader = new CmDataReader(xmlData, null);

                m_Method = MethodFactory.Deserialize(cmDataReader, SerializationOptions.AsTemplate);
            }
            else
            {
                throw new InstrumentMethodDataException(InstrumentMethodResources.ErrorUnableRunReimportCm6Method);
            }
        }
        
        /// <summary>
        /// Does nothing when no method is loaded, leaving the existing blob in place.
        /// </summary>
        internal void SerializeMethod()
        {
            if (m_Method != null)
            {
                CmDataWriter cmDataWriter = MethodFactory.Serialize(m_Method, SerializationOptions.AsTemplate);

                this.m_Blob = cmDataWriter.XmlDocument.Compress();
            }
        }
        #region CmSerializable

        public override void ReadFrom(ICmSerializationSource source)
        {
            base.ReadFrom(source);
            string xmlData;
            // try reading the structured data
            source.ReadXmlData(StructuredXmlDataMemberName, out xmlData, false);

            // if the xml data is null we fall back to old data.
            if (xmlData == null)
            {
                source.ReadString(XmlDataMemberName, out xmlData, false);
            }

            // Stores whichever form was found, the structured one taking precedence over the flat
            // string.
            m_Blob = XmlCompressor.Compress(xmlData);
        }

        public override void WriteTo(ICmSerializationTarget target)
        {
            base.WriteTo(target);

            string xmlData = XmlCompressor.Uncompress(m_Blob);

            // Versions below 7.1 do only know the old flat structure and throw an exception during serialization or 
            // deserialization after clicking on the instrument method values.
            // With XML CDATA block we can prevent this error
            
            if (Item.DataSource == null || Item.DataSource.PresentSchemaVersion > new Version(7, 1, 0, 898))
            {
                target.WriteXmlData(StructuredXmlDataMemberName, xmlData);
                target.WriteString(XmlDataMemberName, "<InvalidCmData>Invalid Data Version. Import with a newer Chromeleon Version.</InvalidCmData>");
            }
            else
            {
                target.WriteString(XmlDataMemberName, xmlData);
            }
        }
        #endregion
    }
}
