using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Xml;
using Mivotor.Common.Serialization;

namespace Mivotor.Chromeleon.Data
{
    /// <summary>
    /// Represents extensible data for a procedure.
    /// </summary>
    internal class ProcedureExtensibleData : ExtensibleItemData, ICmSerializable, INotifyPropertyChanged
    {
        #region Constants

        /// <summary>
        /// Property name for showing the description at launch.
        /// </summary>
        public const string PropertyShowDescriptionAtLaunch = "ShowDescriptionAtLaunch";

        /// <summary>
        /// Property name for the tags.
        /// </summary>
        public const string PropertyTags = "Tags";

        /// <summary>
        /// XML tag of the extensible data.
        /// </summary>
        protected const string ExtensibleDataXmlTag = "ExtensibleData";

        #endregion // Constants

        #region Private Variables

        /// <summary>
        /// Known types for deserialization.
        /// </summary>
        private static List<Type> s_KnownTypeList = null;

        /// <summary>
        /// The member name must match the name that ReadFrom and WriteTo use for the flag.
        /// </summary>
        [CmDataMember(MemberName = PropertyShowDescriptionAtLaunch)]
        private bool m_ShowDescriptionAtLaunch = false;

        /// <summary>
        /// The member name must match the name that ReadFrom and WriteTo use for the tags.
        /// </summary>
        [CmDataMember(MemberName = PropertyTags, SerializationType = typeof(List<String>))]
        private IList<string> m_Tags = new List<string>();

        #endregion // Private Variables

        #region Constructors Methods

        /// <summary>
        /// Initializes a new instance of the <see cref="ProcedureExtensibleData"/> class.
        /// </summary>
        public ProcedureExtensibleData()
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="ProcedureExtensibleData"/> class.
        /// </summary>
        /// <param name="extensibleDataBlob">the blob to be parsed</param>
        public ProcedureExtensibleData(byte[] extensibleDataBlob)
        {
            // These defaults remain when the blob is null.
            m_ShowDescriptionAtLaunch = false;
            m_Tags = new List<string>();

            // if the extensible data blob is NULL (this might be the case for projects < 7.0),
            // we cannot read the extensible data blob => so exit here
            if (extensibleDataBlob == null)
            {
                return;
            }

            // The blob holds GZip-compressed XML text. Corrupt data throws from the decompression
            // or from LoadXml.
            MemoryStream memoryStream = new MemoryStream(extensibleDataBlob);
            GZipStream decompressionStream = new GZipStream(memoryStream, CompressionMode.Decompress);
            StreamReader decompressionReader = new StreamReader(decompressionStream);
            string extensibleDataXml = decompressionReader.ReadToEnd();
            // Closing the reader also closes the GZip stream and the memory stream beneath it.
            decompressionReader.Close();

            XmlDocument doc = new XmlDocument();
            // With no resolver, DTDs or external entities referenced by the XML are not fetched.
            doc.XmlResolver = null;
            doc.LoadXml(extensibleDataXml);

            CmDataReader extensibleDataReader = new CmDataReader(doc, GetKnownTypes());
            // The blob holds a whole serialized ProcedureExtensibleData under the ExtensibleData
            // element. Only its tags and flag are taken over, so the base values of this instance
            // stay empty.
            ProcedureExtensibleData copiedExtensibleData = extensibleDataReader.Source.ReadKnownObject<ProcedureExtensibleData>(ExtensibleDataXmlTag, typeof(ProcedureExtensibleData), true);

            // The tags list is taken over by reference rather than copied, and the temporary
            // object is then dropped.
            this.m_Tags = copiedExtensibleData.Tags;
            this.m_ShowDescriptionAtLaunch = copiedExtensibleData.ShowDescriptionAtLaunch;
        }

        internal ProcedureExtensibleData(ProcedureExtensibleData other)
            : base(other)
        {
            this.m_ShowDescriptionAtLaunch = other.ShowDescriptionAtLaunch;
            // The tags list is copied so the clone and the original can be edited independently.
            // base(other) has already cloned the base values.
            this.m_Tags = new List<string>(other.Tags);
        }

        public override object Clone()
        {
            return new ProcedureExtensibleData(this);
        }

        #endregion // Constructors

        #region Public Properties

        /// <summary>
        /// Gets or sets a value indicating whether the description should be shown at launch.
        /// </summary>
        public bool ShowDescriptionAtLaunch
        {
            get
            {
                return this.m_ShowDescriptionAtLaunch;
            }

            set
            {
                // PropertyChanged is raised only when the value actually changes.
                if (value != this.m_ShowDescriptionAtLaunch)
                {
                    this.m_ShowDescriptionAtLaunch = value;
                    this.NotifyPropertyChanged(PropertyShowDescriptionAtLaunch);
                }
            }
        }

        /// <summary>
        /// Gets the user entered tags.
        /// </summary>
        public IList<string> Tags
        {
            // There is no setter, and edits to the list itself raise no PropertyChanged.
            get
            {
                return this.m_Tags;
            }
        }

        #endregion

        #region INotifyPropertyChanged Event

        /// <summary>
        /// Occurs when a property value changes.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// This method send an event to subscribers of PropertyChanged event and give some properties back according to the member changed
        /// </summary>
        /// <param name="info">a property changed</param>
        private void NotifyPropertyChanged(string info)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(info));
            }
        }
        #endregion

        #region Methods

        /// <summary>
        /// Retrieves the known types.
        /// </summary>
        /// <returns>A list of types</returns>
        private static IEnumerable<Type> GetKnownTypes()
        {
            // The list is created once and stays empty, so the reader gets no extra known types.
            if (s_KnownTypeList == null)
            {
                s_KnownTypeList = new List<Type>();
            }

            return s_KnownTypeList;
        }
        #endregion // Methods
        #region ICmSerializable Members

        /// <summary>
        /// Read extended properties data from a resource node.
        /// </summary>
        /// <param name="source">Reader to which read from.</param>
        public void ReadFrom(ICmSerializationSource source)
        {
            var subSources = source.SubSources.ToList();
            // Names match case-insensitively. A missing entry keeps the current value, so data
            // written without tags or without the flag still loads.
            bool existsTags = subSources.Any(ss => string.Equals(ss.Name, PropertyTags, StringComparison.OrdinalIgnoreCase));
            if (existsTags)
            {
                var tags = source.ReadKnownObject<List<string>>(PropertyTags);
                m_Tags = tags;
            }

            bool existsShowDescriptionAtLaunch = subSources.Any(ss => string.Equals(ss.Name, PropertyShowDescriptionAtLaunch, StringComparison.OrdinalIgnoreCase));
            if (existsShowDescriptionAtLaunch)
            {
                var showDescriptionAtLaunch = source.ReadKnownObject<bool>(PropertyShowDescriptionAtLaunch);
                m_ShowDescriptionAtLaunch = showDescriptionAtLaunch;
            }
        }

        /// <summary>
        /// Write extended properties data to a resource node.
        /// </summary>
        /// <param name="target">Writer on which to write.</param>
        public void WriteTo(ICmSerializationTarget target)
        {
            // These names must stay the ones that ReadFrom looks up.
            target.WriteObject(PropertyTags, this.m_Tags);
            target.WriteObject(PropertyShowDescriptionAtLaunch, this.m_ShowDescriptionAtLaunch);
        }

        #endregion
    }
}
