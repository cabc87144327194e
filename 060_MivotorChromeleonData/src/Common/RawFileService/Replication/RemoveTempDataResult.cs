/*
 * Serializable result contract that reports, with one flag, whether the removal succeeded.
 */
namespace Mivotor.Chromeleon.Data.Common.RawFileService.Replication
{
    using System.Runtime.Serialization;

    using Mivotor.Common.Serialization;

    [DataContract(Namespace = "http://www.vendor.example/namespaces/chromeleon")]
    public class RemoveTempDataResult : ICmExtensibleDataObject
    {
        public RemoveTempDataResult(bool successful)
        {
            Successful = successful;
        }

        /// <summary>
        /// The parameterless form reports failure, so a result whose flag is never set reads as
        /// unsuccessful.
        /// </summary>
        public RemoveTempDataResult()
        {
            Successful = false;
        }

        [DataMember]
        public bool Successful { get; set; }

        public CmExtensionDataObject ExtensionData { get; set; }
    }
}
