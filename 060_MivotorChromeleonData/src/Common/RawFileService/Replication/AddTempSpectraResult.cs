/*
 * Serializable result contract that returns two file paths, one for spectra and one for their
 * index, with an ExtensionData slot.
 */
namespace Mivotor.Chromeleon.Data.Common.RawFileService.Replication
{
    using System.Runtime.Serialization;

    using Mivotor.Common.Serialization;

    [DataContract(Namespace = "http://www.vendor.example/namespaces/chromeleon")]
    public class AddTempSpectraResult : ICmExtensibleDataObject
    {
        /// <summary>
        /// Neither path is checked, so null or empty values are stored as given. The parameter
        /// names differ from the property names they fill.
        /// </summary>
        public AddTempSpectraResult(string spectrumFilePath, string indexFilePath)
        {
            TempSpectraFilePath = spectrumFilePath;
            TempIndexFilePath = indexFilePath;
        }

        [DataMember]
        public string TempSpectraFilePath { get; set; }

        [DataMember]
        public string TempIndexFilePath { get; set; }

        public CmExtensionDataObject ExtensionData { get; set; }
    }
}
