/*
 * Serializable command describing a spectrum request: an injection URI, a centroid flag, and
 * StartRt and EndRt bounds. Alternatively it carries only a ResultId from an earlier run. Protobuf
 * fields 1 to 4 hold these properties, while ResultId and Version are serialized by the base
 * class.
 */
using System;
using ProtoBuf;

namespace Mivotor.Chromeleon.Common.DataProcessing
{
    /// <summary>
    /// Command that creates serializes a spectrum into a byte array
    /// </summary>
    [ProtoContract]
    public class GetSourceSpectrumCommand : DataProcessingCommand
    {
        #region Constructors

        /// <summary>
        /// Private; protobuf-net uses it to create an empty instance before filling in the
        /// properties.
        /// </summary>
        private GetSourceSpectrumCommand()
        { }

        public GetSourceSpectrumCommand(Uri injectionUri, bool isCentroid, double startRt, double endRt)
        {
            InjectionUri = injectionUri;
            IsCentroid = isCentroid;
            StartRt = startRt;
            EndRt = endRt;
        }

        /// <summary>
        /// This constructor leaves InjectionUri null and the flag and bounds at their defaults.
        /// </summary>
        public GetSourceSpectrumCommand(Guid resultId)
        {
            ResultId = resultId;
        }

        public GetSourceSpectrumCommand(GetSourceSpectrumCommand other)
        {
            InjectionUri = other.InjectionUri;
            IsCentroid = other.IsCentroid;
            StartRt = other.StartRt;
            EndRt = other.EndRt;
            ResultId = other.ResultId;
        }

        #endregion

        #region SerializationProperties

        [ProtoMember(1)]
        public Uri InjectionUri { get; set; }

        [ProtoMember(2)]
        public bool IsCentroid { get; set; }

        [ProtoMember(3)]
        public double StartRt { get; set; }

        [ProtoMember(4)]
        public double EndRt { get; set; }

        #endregion
    }
}
