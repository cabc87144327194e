/*
 * Serializable result contract wrapping a single TempFileInformation.
 */
namespace Mivotor.Chromeleon.Data.Common.RawFileService.Replication
{
    using System;
    using System.Runtime.Serialization;

    using Mivotor.Common.Serialization;

    [DataContract(Namespace = "http://www.vendor.example/namespaces/chromeleon")]
    public class GetTempFileInformationResult : ICmExtensibleDataObject
    {
        /// <summary>
        /// Rejects a null info, so a result built this way always holds an object.
        /// </summary>
        public GetTempFileInformationResult(TempFileInformation info)
        {
            if (info == null)
            {
                throw new ArgumentNullException("info");
            }

            Information = info;
        }

        /// <summary>
        /// Fills Information with a default TempFileInformation (empty location, length 0, Exists
        /// false) instead of leaving it null.
        /// </summary>
        public GetTempFileInformationResult()
        {
            Information = new TempFileInformation();
        }

        [DataMember]
        public TempFileInformation Information { get; set; }

        public CmExtensionDataObject ExtensionData { get; set; }
    }
}
