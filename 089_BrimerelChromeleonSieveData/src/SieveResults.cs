using System;
using System.Collections.Generic;
using System.IO;
using Mivotor.Chromeleon.Data;
using Mivotor.Chromeleon.RawData;
using ProtoBuf;

namespace Brimerel.Chromeleon.SieveData
{
    /// <summary>
    /// What a component detection ("sieve") run over an injection's MS data found: its frames,
    /// the injection's total ion trace aligned to the reference injection and the reference's
    /// trace, and the key of the parameters it ran with. Stored as protocol buffers in a custom
    /// raw item of the injection. Written from its callers (020 stores, reads and shows them).
    /// </summary>
    [ProtoContract]
    public class SieveResults
    {
        private List<Frame> m_Frames = new List<Frame>();

        /// <summary>
        /// The version of the component detection that made the results.
        /// </summary>
        [ProtoMember(1)]
        public string Version { get; set; }

        /// <summary>
        /// <see cref="SieveParameters.CreateSignatureKey"/> of the parameters the results were made with.
        /// </summary>
        [ProtoMember(2)]
        public string ParameterKey { get; set; }

        [ProtoMember(3)]
        public List<Frame> Frames
        {
            get { return m_Frames; }
            set { m_Frames = value ?? new List<Frame>(); }
        }

        /// <summary>
        /// The injection's trace with its times moved onto the reference injection's time scale.
        /// </summary>
        [ProtoMember(4)]
        public SieveTrace AlignedTrace { get; set; }

        /// <summary>
        /// The reference injection's trace.
        /// </summary>
        [ProtoMember(5)]
        public SieveTrace ReferenceTrace { get; set; }

        /// <summary>
        /// The results as protocol buffers, in a stream positioned at its start.
        /// </summary>
        public static Stream SerializeUsingProtoBuf(SieveResults results)
        {
            if (results == null)
            {
                throw new ArgumentNullException(nameof(results));
            }
            var stream = new MemoryStream();
            Serializer.Serialize(stream, results);
            stream.Position = 0;
            return stream;
        }

        /// <summary>
        /// Reads results written by <see cref="SerializeUsingProtoBuf"/> from the start of
        /// <paramref name="stream"/> (where it can seek) to its end.
        /// </summary>
        public static SieveResults DeserializeUsingProtoBuf(Stream stream)
        {
            if (stream == null)
            {
                throw new ArgumentNullException(nameof(stream));
            }
            if (stream.CanSeek)
            {
                stream.Position = 0;
            }
            return Serializer.Deserialize<SieveResults>(stream);
        }

        /// <summary>
        /// A reader of the aligned trace, named after <paramref name="channel"/>; null when the
        /// results hold no aligned trace.
        /// </summary>
        public ISignalReader CreateSignalReader(IChannel channel)
        {
            return CreateReader(AlignedTrace, channel);
        }

        /// <summary>
        /// A reader of the reference injection's trace, named after <paramref name="channel"/>;
        /// null when the results hold no reference trace.
        /// </summary>
        public ISignalReader CreateReferenceSignalReader(IChannel channel)
        {
            return CreateReader(ReferenceTrace, channel);
        }

        private static ISignalReader CreateReader(SieveTrace trace, IChannel channel)
        {
            if (channel == null)
            {
                throw new ArgumentNullException(nameof(channel));
            }
            if (trace == null || trace.Times == null || trace.Times.Count == 0)
            {
                return null;
            }
            return new SieveTraceReader(trace, channel.ChannelName);
        }
    }

    /// <summary>
    /// A trace of the results: intensities at retention times (minutes), in ascending time.
    /// </summary>
    [ProtoContract]
    public class SieveTrace
    {
        [ProtoMember(1, IsPacked = true)]
        public List<double> Times { get; set; } = new List<double>();

        [ProtoMember(2, IsPacked = true)]
        public List<double> Intensities { get; set; } = new List<double>();

        /// <summary>
        /// The unit of the intensities, e.g. "counts".
        /// </summary>
        [ProtoMember(3)]
        public string Unit { get; set; }
    }

    /// <summary>
    /// Reads the points of a trace of the results as a signal.
    /// </summary>
    internal class SieveTraceReader : SignalReaderBaseWithPoints
    {
        public SieveTraceReader(SieveTrace trace, string channelName)
            : base(ToPoints(trace), new SignalCreationMetadata
            {
                TimeUnit = "min",
                SignalUnit = trace.Unit,
                ChannelName = channelName,
                ChromatogramLabel = channelName,
                SignalIsEvaluated = true,
                SignalIsContinuous = true,
            })
        {
        }

        private static DataPointList ToPoints(SieveTrace trace)
        {
            if (trace.Intensities == null || trace.Intensities.Count != trace.Times.Count)
            {
                throw new InvalidDataException("The trace holds another number of intensities than of times.");
            }
            var points = new DataPointList(trace.Times.Count);
            for (int i = 0; i < trace.Times.Count; i++)
            {
                points.Add(new DataPoint(trace.Times[i], trace.Intensities[i]));
            }
            return points;
        }
    }
}
