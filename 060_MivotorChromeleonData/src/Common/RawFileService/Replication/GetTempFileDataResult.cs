/*
 * Wraps a byte array as a serializable data-contract result; both constructors leave Data
 * non-null, though the public setter can still change it.
 */
namespace Mivotor.Chromeleon.Data.Common.RawFileService.Replication
{
    using System;
    using System.Runtime.Serialization;

    [DataContract(Namespace = "http://www.mivotor.com/namespaces/chromeleon")]
    public class GetTempFileDataResult
    {
        public GetTempFileDataResult(byte[] data)
        {
            if (data == null)
            {
                throw new ArgumentNullException("data");
            }

            // The caller's array is stored as given, not copied.
            this.Data = data;
        }

        public GetTempFileDataResult()
        {
            this.Data = new byte[0];
        }

        [DataMember]
        public byte[] Data { get; set; }
    }
}
