/*
 * Serializable result contract holding an array of FileSpectrumData.
 */
namespace Mivotor.Chromeleon.Data.Common.RawFileService.Replication
{
    using System;
    using System.Runtime.Serialization;

    [DataContract(Namespace = "http://www.vendor.example/namespaces/chromeleon")]
    public class GetTempSpectraResult
    {
        /// <summary>
        /// A null array throws and an empty one is allowed. The parameterless constructor below
        /// also sets an empty array, so Data is not null after either constructor.
        /// </summary>
        public GetTempSpectraResult(FileSpectrumData[] data)
        {
            if (data == null)
            {
                throw new ArgumentNullException("data");
            }

            Data = data;
        }

        public GetTempSpectraResult()
        {
            Data = new FileSpectrumData[0];
        }

        [DataMember]
        public FileSpectrumData[] Data { get; set; }
    }
}
