/*
 * Holds the serialization source and target that visualization components load from and store
 * into, and tells the environment when loading or storing happens. LoadVisualization sets the
 * source, sends VisualizationDataLoaded, refreshes the active data processing category's link
 * status and clears the modified flag; handlers then fetch their data by storage id.
 * SaveVisualization sets the target before sending StoreVisualizationData so handlers can request
 * sub-targets, then FinishTargetData appends every source sub-source that got no sub-target.
 * ConvertToCm7Data separately turns an older XML document into the Cm7 layout.
 */
using System;
using Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.Frame.DataProcessing;
using Mivotor.Common.Serialization;

using System.Xml;

namespace Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.Frame.Serialization
{
    internal class SerializationDataDistributor : IDataPresentationVisualizationData
    {
        #region Constants

        /// <summary>
        /// Name of the sub-source that GetCM6VisualizationData reads and of the key
        /// ConvertToCm7Data writes the old data under.
        /// </summary>
        private const string CM6_DATA_NODE_NAME = "Cm6Data";
        /// <summary>
        /// An XPath evaluated from the document node, so it matches a MetData element under an RDF
        /// root element.
        /// </summary>
        private const string CM6_SOURCE_DATA_NODE_NAME = "RDF/MetData";

        #endregion
        #region Fields

        private ICmSerializationSource m_SerializationSource;
        private ICmSerializationTarget m_SerializationTarget;
        private IDataPresentationEnvironment m_Environment;
        /// <summary>
        /// Set by components to mark unsaved changes; LoadVisualization resets it to false.
        /// </summary>
        private bool m_VisualizationModified;

        #endregion

        #region Events

        /// <summary>
        /// Backing delegate for the explicitly implemented VisualizationModifiedChanged accessors
        /// below.
        /// </summary>
        event EventHandler m_VisualizationModifiedChanged;

        #endregion

        #region Properties

        /// <summary>
        /// The source is used to load the visualization items.
        /// </summary>
        public ICmSerializationSource SourceData
        {
            get { return m_SerializationSource; }
            protected set
            {
                if (m_SerializationSource == value)
                    return;

                m_SerializationSource = value;
            }
        }

        /// <summary>
        /// The target is used to store the visualization items.
        /// </summary>
        public ICmSerializationTarget TargetData
        {
            get { return m_SerializationTarget; }
            protected set { m_SerializationTarget = value; }
        }

        #endregion
        #region Ctors

        public SerializationDataDistributor(IDataPresentationEnvironment environment)
        {
            m_Environment = environment;
        }

        #endregion

        /// <summary>
        /// Scans the loaded source's sub-sources in order and returns the first whose Name equals
        /// storageId with ordinal string comparison; gives null before any LoadVisualization call
        /// or when nothing matches.
        /// </summary>
        public virtual ICmSerializationSource GetVisualizationDataSource(string storageId)
        {
            if (m_SerializationSource == null)
                return null;

            foreach (ICmSerializationSource subSource in m_SerializationSource.SubSources)
            {
                if (subSource.Name == storageId)
                {
                    return subSource;
                }
            }

            return null;
        }

        /// <summary>
        /// Reads the XML text stored under cm6StorageId in the Cm6Data sub-source and returns it
        /// wrapped in a new element named cm6StorageId; returns null when there is no source, no
        /// such sub-source, or the read fails.
        /// </summary>
        public virtual XmlNode GetCM6VisualizationData(string cm6StorageId)
        {
            if (m_SerializationSource == null)
                return null;

            ICmSerializationSource subSource = m_SerializationSource.GetSubSource(CM6_DATA_NODE_NAME, false);
            if (subSource == null)
                return null;

            string xmlData;
            if (subSource.ReadXmlData(cm6StorageId, out xmlData, false) == false)
                return null;

            // The element needs an owner document, and appending it makes it the document root so
            // the returned node is not detached.
            XmlDocument document = new XmlDocument();
            XmlNode result = document.CreateElement(cm6StorageId);
            document.AppendChild(result);
            // Parses xmlData as a fragment of child content, so malformed text raises
            // XmlException, just as CreateElement throws for a storageId that is not a valid XML
            // name.
            result.InnerXml = xmlData;

            return result;
        }

        public virtual ICmSerializationTarget GetVisualizationDataTarget(string storageId)
        {
            if (m_SerializationTarget == null)
                return null;

            // Creating or finding the sub-target is left to the target; null when no
            // SaveVisualization has set one.
            return m_SerializationTarget.GetSubTarget(storageId);
        }

        /// <summary>
        /// Needs both a loaded source and a set target, otherwise does nothing; sub-targets created
        /// by StoreVisualizationData handlers win over the source data of the same name.
        /// </summary>
        public void FinishTargetData()
        {
            if (m_SerializationSource == null)
                return;
            if (m_SerializationTarget == null)
                return;

            // Make sure that all source data is contained on the target
            foreach (ICmSerializationSource subSource in m_SerializationSource.SubSources)
            {
                if (m_SerializationTarget.FindSubTarget(subSource.Name) == null)
                    m_SerializationTarget.AppendSourceData(subSource);
            }
        }

        /// <summary>
        /// Static and independent of instance state; a null input gives null.
        /// </summary>
        public static XmlDocument ConvertToCm7Data(XmlDocument xmlDoc)
        {
            if (xmlDoc == null)
                return null;

            // Check whether its a new Cm7 document with folders already (everything else are Cm6 ones)
            XmlNode rootNode = xmlDoc.SelectSingleNode("CmData");
            if (rootNode != null)
                return xmlDoc;

            // Copy all the Cm6 data into a Cm7-Data document and return
            CmDataWriter writer = new CmDataWriter();

            // If the document has no RDF/MetData node, the returned document is a fresh writer
            // document with nothing written into it.
            XmlNode cm6Data = xmlDoc.SelectSingleNode(CM6_SOURCE_DATA_NODE_NAME);
            if (cm6Data != null)
            {
                writer.Target.WriteXmlData(CM6_DATA_NODE_NAME, cm6Data.InnerXml);
            }

            return writer.XmlDocument;
        }

        public virtual bool VisualizationModified
        {
            get { return m_VisualizationModified; }
            // Raises the change event only on a real transition, so setting false twice fires
            // once.
            set
            {
                if (m_VisualizationModified == value)
                    return;

                m_VisualizationModified = value;
                OnVisualizationModifiedChanged();
            }
        }

        public event EventHandler VisualizationModifiedChanged
        {
            add
            { m_VisualizationModifiedChanged += value; }
            remove
            { m_VisualizationModifiedChanged -= value; }
        }

        public virtual void LoadVisualization(ICmSerializationSource source)
        {
            // Source is set before the notification so handlers calling GetVisualizationDataSource
            // see the new data.
            this.SourceData = source;

            if (m_Environment != null)
            {
                m_Environment.SendNotification(new FrameNotification(FrameNotification.NotificationType.VisualizationDataLoaded));

                // Update the status
                DataProcessingCategory dpCategory = m_Environment.ActiveCategory as DataProcessingCategory;
                if (dpCategory != null)
                    dpCategory.NotifyLinkStatusChanged();
            }
            // Cleared last so modifications flagged by handlers during the load are discarded.
            this.VisualizationModified = false;
        }

        public virtual void SaveVisualization(ICmSerializationTarget target)
        {
            this.TargetData = target;

            if (m_Environment != null)
            {
                m_Environment.SendNotification(new FrameNotification(FrameNotification.NotificationType.StoreVisualizationData));
            }

            // Must run after the notification: only sub-sources that handlers did not store get
            // appended.
            FinishTargetData();
        }

        protected virtual void OnVisualizationModifiedChanged()
        {
            if (m_VisualizationModifiedChanged != null)
                m_VisualizationModifiedChanged(this, EventArgs.Empty);
        }
    }
}
