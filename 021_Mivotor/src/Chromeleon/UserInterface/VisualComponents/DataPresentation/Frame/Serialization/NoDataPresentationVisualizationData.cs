using Mivotor.Common.Serialization;
using System;
using System.Linq;
using System.Xml;

namespace Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.Frame.Serialization
{
    /// <summary>
    /// Empty placeholder visualization: it provides no sources or targets, loads and saves nothing,
    /// and never reports a modification.
    /// </summary>
    public class NoDataPresentationVisualizationData : IDataPresentationVisualizationData
    {
        #region IDataPresentationVisualizationData Implementation

        /// <summary>
        /// Gets the default CmSerializationSource for this visualization data object. There
        /// is no CmSerializationSource for this visualization data object, so returns null.
        /// </summary>
        /// <param name="storageId">target argument identifier of the underlying item.</param>
        /// <returns>default Cm serialization source</returns>
        ICmSerializationSource IDataPresentationVisualizationData.GetVisualizationDataSource(string storageId)
        {
            return null;
        }

        /// <summary>
        /// Gets the default Cm 6-style XML data from this visualization data object. There
        /// is no such data for this visualization data object, so returns null.
        /// </summary>
        /// <param name="cm6StorageId">target argument XML file name to return XML data from.</param>
        /// <returns>default Cm 6-style XML data</returns>
        XmlNode IDataPresentationVisualizationData.GetCM6VisualizationData(string cm6StorageId)
        {
            return null;
        }

        /// <summary>
        /// Gets the default CmSerializationTarget for this visualization data object. There
        /// is no CmSerializationTarget for this visualization data object, so returns null.
        /// </summary>
        /// <param name="storageId">target argument identifier of the underlying item.</param>
        /// <returns>default Cm serialization target</returns>
        ICmSerializationTarget IDataPresentationVisualizationData.GetVisualizationDataTarget(string storageId)
        {
            return null;
        }

        /// <summary>
        /// This is called when a load action is performed on this visualization data object.
        /// Nothing is loaded.
        /// </summary>
        /// <param name="source">source argument used during deserialization to assign values from
        /// an underlying item to serializable properties of an object.</param>
        void IDataPresentationVisualizationData.LoadVisualization(ICmSerializationSource source)
        {
        }

        /// <summary>
        /// This is called when a save action is performed on this visualization data object.
        /// Nothing is saved.
        /// </summary>
        /// <param name="target">target argument used during serialization to assign serializable
        /// properties of an object to values in an underlying item.</param>
        void IDataPresentationVisualizationData.SaveVisualization(ICmSerializationTarget target)
        {
        }

        /// <summary>
        /// This visualization data object is never modified, so this property always returns false.
        /// </summary>
        bool IDataPresentationVisualizationData.VisualizationModified
        {
            get { return false; }
            // Assignments are ignored so the property can never become true.
            set { }
        }

        /// <summary>
        /// This event notifies the DataPresentationManager that there has been a change
        /// in the VisualizationModified property.
        /// </summary>
        event EventHandler IDataPresentationVisualizationData.VisualizationModifiedChanged
        {
            // Handlers are dropped at once; since the value never changes, the event is never
            // raised.
            add { }
            remove { }
        }

        #endregion // IDataPresentationVisualizationData Implementation
    }
}
