/*
 * Serializable result holding one resolution value and optional error messages, with a rough
 * payload size estimate.
 */
using System.Collections.Generic;
using System.Linq;
using System.Text;
using ProtoBuf;
using ProtoBuf.Meta;

namespace Mivotor.Chromeleon.Common.DataProcessing
{
    [ProtoContract]
    public class GetResolutionAt400Result : DataProcessingResult
    {
        public GetResolutionAt400Result()
        {
        }

        [ProtoMember(1)]
        public double ResolutionAt400 { get; set; }

        [ProtoMember(2)]
        public List<string> Errors { get; set; }

        public int Size
        {
            get
            {
                // Starts at 8 bytes for the double, then adds each error's UTF-16 byte count. For
                // example, errors "ab" and "c" give 8 + 4 + 2 = 14.
                var size = 8;
                if (Errors != null)
                {
                    size += Errors.Sum(error => System.Text.Encoding.Unicode.GetByteCount(error));
                }

                return size;
            }
        }
    }
}
