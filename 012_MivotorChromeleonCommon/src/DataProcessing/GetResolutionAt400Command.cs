/*
 * Serializable command carrying either an injection URI or a ResultId that refers to an earlier
 * result. The private parameterless constructor lets protobuf-net create instances when
 * deserializing.
 */
using System;
using ProtoBuf;

namespace Mivotor.Chromeleon.Common.DataProcessing
{
    [ProtoContract]
    public class GetResolutionAt400Command : DataProcessingCommand
    {
        private GetResolutionAt400Command()
        { }

        public GetResolutionAt400Command(Uri injectionUri)
        {
            InjectionUri = injectionUri;
        }

        public GetResolutionAt400Command(Guid resultId)
        {
            ResultId = resultId;
        }

        public GetResolutionAt400Command(GetResolutionAt400Command other)
        {
            InjectionUri = other.InjectionUri;
            ResultId = other.ResultId;
        }

        [ProtoMember(1)]
        public Uri InjectionUri { get; set; }
    }
}
