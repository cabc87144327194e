/*
 * Serializable result carrying a spectrum already serialized to bytes, a filter string and error
 * messages, with Size estimating the payload in bytes.
 */
using System.Collections.Generic;
using System.Linq;
using System.Text;
using ProtoBuf;

namespace Mivotor.Chromeleon.Common.DataProcessing
{
    [ProtoContract]
    public class GetSourceSpectrumResult : DataProcessingResult
    {
        public GetSourceSpectrumResult()
        { }

        [ProtoMember(1)]
        public byte[] SerializedSpectrum { get; set; }

        [ProtoMember(2)]
        public string Filter { get; set; }

        [ProtoMember(3)]
        public List<string> Errors { get; set; }

        public int Size
        {
            get
            {
                // Sums the raw spectrum bytes, the UTF-16 byte count of Filter (skipped when
                // blank) and that of each error. For example, 100 spectrum bytes, filter "ms" and
                // no errors give 104.
                var size = 0;
                if (SerializedSpectrum != null)
                {
                    size += SerializedSpectrum.Length;
                }

                if (false == string.IsNullOrWhiteSpace(Filter))
                {
                    size += Encoding.Unicode.GetByteCount(Filter);
                }

                if (Errors != null)
                {
                    size += Errors.Sum(error => Encoding.Unicode.GetByteCount(error));
                }

                return size;
            }
        }
    }
}
