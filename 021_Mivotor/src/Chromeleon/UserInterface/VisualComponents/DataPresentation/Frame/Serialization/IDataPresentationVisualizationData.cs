using System;
using Mivotor.Common.Serialization;
using System.Xml;

namespace Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.Frame.Serialization
{
    /// <summary>
    /// Base interface for serialization of view configurations.
    /// </summary>
    public interface IDataPresentationVisualizationData
    {
        /// <summary>
        /// Storage ids select where visualization data is read or written.
        /// </summary>
        ICmSerializationSource GetVisualizationDataSource(string storageId);

        /// <summary>
        /// Reads data stored under a separate storage id of its own.
        /// </summary>
        XmlNode GetCM6VisualizationData(string cm6StorageId);

        ICmSerializationTarget GetVisualizationDataTarget(string storageId);

        /// <summary>
        /// Loading and saving are expected to reset or update VisualizationModified.
        /// </summary>
        void LoadVisualization(ICmSerializationSource source);

        void SaveVisualization(ICmSerializationTarget target);

        /// <summary>
        /// Get or sets the visualization state.
        /// </summary>
        bool VisualizationModified { get; set; }

        /// <summary>
        /// This event is fired, if the modification state has changed.
        /// </summary>
        event EventHandler VisualizationModifiedChanged;
    }
}
