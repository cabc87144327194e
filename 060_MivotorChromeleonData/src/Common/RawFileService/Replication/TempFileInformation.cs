/*
 * Serializable description of a temporary file: its location, its length and an existence flag,
 * with an ExtensionData slot.
 */
namespace Mivotor.Chromeleon.Data.Common.RawFileService.Replication
{
    using System.Runtime.Serialization;

    using Mivotor.Chromeleon.Data.Exceptions;
    using Mivotor.Common.Serialization;

    [DataContract(Namespace = "http://www.vendor.example/namespaces/chromeleon")]
    public class TempFileInformation : ICmExtensibleDataObject
    {
        /// <summary>
        /// A null or empty location throws. The length is not checked, and Exists is left false.
        /// </summary>
        public TempFileInformation(string fileLocation, long fileLength)
        {
            if (string.IsNullOrEmpty(fileLocation))
            {
                throw new StringArgumentNullOrEmptyException("FileLocation");
            }

            FileLength = fileLength;
            FileLocation = fileLocation;
        }

        /// <summary>
        /// The defaults give an empty location and zero length rather than null.
        /// </summary>
        public TempFileInformation()
        {
            FileLength = 0;
            FileLocation = string.Empty;
        }

        [DataMember]
        public string FileLocation { get; set; }

        [DataMember]
        public long FileLength { get; set; }

        [DataMember]
        public bool Exists { get; set; }

        /// <summary>
        /// The text shows only location and length, not Exists.
        /// </summary>
        public override string ToString()
        {
            return string.Format("FileLocation: {0}, FileLength: {1}", FileLocation, FileLength);
        }

        public CmExtensionDataObject ExtensionData { get; set; }
    }
}
