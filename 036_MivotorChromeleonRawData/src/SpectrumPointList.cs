using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.IO;
using Mivotor.Chromeleon.Common;
using Mivotor.Common.Serialization;

namespace Mivotor.Chromeleon.RawData
{
    /// <summary>Provides a List of spectrum points.</summary>
    [SuppressMessage("Microsoft.Naming", "CA1710:IdentifiersShouldHaveCorrectSuffix", Justification = "List is more appropriate than ...Collection because the class is derived from List.")]
    public class SpectrumPointList : DataPointList, ICmSerializable, IHashable
    {
        /// <summary>The estimated size of an encoded point list header.</summary>
        private const int EstimatedEncodedHeaderSize = 100;

        #region Construction

        /// <summary>Initializes a new instance of the SpectrumPointList class.</summary>
        public SpectrumPointList()
        {
        }

        /// <summary>Initializes a new instance of the SpectrumPointList
        /// class containing elements copied from the specified collection
        /// and has sufficient capacity to accommodate the number of elements
        /// copied.</summary>
        /// <param name="collection">The collection to copy.</param>
        public SpectrumPointList(IEnumerable<DataPoint> collection) : base(collection)
        {
            // Copied points must already be ascending; the list is not sorted here.
            VerifyPointsAreSortedAscending();
        }

        /// <summary>Initializes a new instance of the SpectrumPointList class
        /// that is empty and has the specified initial capacity.</summary>
        /// <param name="capacity">The number of elements that the new list is
        /// initially capable of storing.</param>
        public SpectrumPointList(int capacity) : base(capacity)
        {
        }

        /// <summary>Initializes a new instance of the SpectrumPointList
        /// class and fills the list by decoding the available data from
        /// the provided stream.</summary>
        /// <param name="spectrumPointStream">The stream from which data points
        /// can or shall be decoded.</param>
        /// <remarks>See <see cref="ReadFromStream(Stream)"/> for more
        /// information.</remarks>
        public SpectrumPointList(Stream spectrumPointStream)
        {
            ReadFromStream(spectrumPointStream);
        }

        /// <summary>Initializes a new instance of the SpectrumPointList
        /// class and fills the list by decoding the available data from
        /// the provided stream.
        /// </summary>
        /// <param name="encoding">The encoding of the points.</param>
        /// <param name="reader">The stream binary reader from which data
        /// points can or shall be decoded.</param>
        /// <remarks>See <see cref="ReadFromStream(DataPointEncoding,BinaryReader)"/>
        /// for more information.</remarks>
        public SpectrumPointList(DataPointEncoding encoding, BinaryReader reader)
        {
            ReadFromStream(encoding, reader);
        }

        /// <summary>Initializes a new instance of the SpectrumPointList
        /// class and fills the list by decoding the available data from
        /// the provided stream.
        /// </summary>
        /// <param name="encoding">The encoding of the points.</param>
        /// <param name="reader">The stream binary reader from which data
        /// points can or shall be decoded.</param>
        /// <param name="pointCount">Number of decoded points.</param>
        /// <remarks>See <see cref="ReadFromStream(DataPointEncoding,BinaryReader)"/>
        /// for more information.</remarks>
        public SpectrumPointList(
            DataPointEncoding encoding,
            BinaryReader reader,
            int pointCount) : base(pointCount)
        {
            // pointCount only sets the initial capacity; the number of points actually read comes
            // from the stream.
            ReadFromStream(encoding, reader);
        }


        #endregion Construction

        #region Public Methods

        /// <summary>Writes all data points to a <see cref="MemoryStream"/>.</summary>
        /// <param name="retentionTimeInMin">The retention time of the associate
        /// spectrum</param>
        /// <returns>A memory stream containing the encoded data points.</returns>
        /// <remarks><para>Performance is a major issue when writing very large data sets;
        /// therefore the stream is pre-allocated.</para></remarks>
        public MemoryStream WriteToStream(double retentionTimeInMin)
        {
            // The 100-byte header estimate plus 8 or 16 bytes per point presizes the buffer; for
            // example 1000 equidistant points give 8100 bytes.
            int estimatedLength = EstimatedEncodedHeaderSize;
            DataPointEncoding encoding;

            var statistic = ComputeStatisticalValuesAndCheckPoints();
            // Equal minimum and maximum steps mean equidistant X values, so X can be rebuilt from
            // start and step and only Y is stored.
            if (statistic.StepMin == statistic.StepMax)
            {
                encoding = DataPointEncoding.SignalValueAsPlainDouble;
                estimatedLength += (Count * 8);
            }
            else
            {
                encoding = DataPointEncoding.BothValuesAsPlainDouble;
                estimatedLength += (Count * 16);
            }
            var stream = new MemoryStream(estimatedLength);
            var writer = new BinaryWriter(stream);

            // Write the header
            using (var header = new SpectrumPointsHeader(writer, encoding, retentionTimeInMin))
            {
                header.WriteToStream();
                // Detaching stops disposing the header from closing the shared writer and stream,
                // which the point block still needs.
                header.DetachWriter();
            }

            // Write the data points
            if (encoding == DataPointEncoding.SignalValueAsPlainDouble)
            {
                // Custom case as spectra tend to be stored with equidistant scan axis points
                using (var codec = new PlainEquidistantDoubleCodec(
                                writer, statistic.XMin, statistic.StepMin, 1))
                {
                    codec.WriteBlockHeader();
                    foreach (var point in this)
                    {
                        codec.WritePoint(point.Y);
                    }
                    codec.FinishDataBlock();
                }
            }
            else
            {
                using (var dataPointCodec = new PlainDoubleDoubleCodec (writer))
                {
                    dataPointCodec.WriteBlockHeader();
                    foreach (var point in this)
                    {
                        dataPointCodec.WritePoint(point);
                    }
                    dataPointCodec.FinishDataBlock();
                }
            }
            // The stream's position is at the end, so callers must rewind it or use ToArray before
            // reading it.
            return stream;
        }

        /// <summary>Reads all data points from a <see cref="Stream"/>.</summary>
        /// <param name="spectrumPointStream">The stream, e.g. a <see cref="MemoryStream"/>.</param>
        /// <remarks><para>If necessary, the position of the stream is entirely changed
        /// (e.g. if the point header needs to be decompressed) and can not be assumed
        /// to be unchanged.</para>
        /// <para>To be performant, use <see cref="ReadFromStream(DataPointEncoding,BinaryReader)"/>
        /// instead where the encoding is known already.</para></remarks>
        public void ReadFromStream(Stream spectrumPointStream)
        {
            if (spectrumPointStream == null)
            {
                throw new ArgumentNullException("spectrumPointStream");
            }

            // Read the header
            BinaryReader reader;
            SpectrumPointsHeader header;
            using (header = new SpectrumPointsHeader(true, spectrumPointStream))
            {
                header.ReadFromStream();
                // The reader is taken over before the header is disposed, so the point block can
                // still be read from the same position.
                reader = header.DetachReader();
            }

            // Continue reading
            ReadFromStream(header.PointEncoding, reader);
            // Closing the reader also closes spectrumPointStream.
            reader.Close();
        }

        /// <summary>Reads all data points from a <see cref="BinaryReader"/>.</summary>
        /// <param name="encoding">The encoding as read from the header.</param>
        /// <param name="reader">The stream binary reader from which data
        /// points can or shall be decoded.</param>
        public void ReadFromStream(DataPointEncoding encoding, BinaryReader reader)
        {
            if (reader == null)
            {
                throw new ArgumentNullException("reader");
            }

            // Read the point data
            DataPointCodec dataCodec;
            using (dataCodec = DataPointCodecFactory.CreateDecoder(encoding, reader))
            {
                // Points are appended to the list's existing contents, not replacing them.
                dataCodec.ReadAndTransformAllPoints(this);
                dataCodec.DetachReader();
            }

            // Unsorted decoded data throws here, after the points have already been added.
            VerifyPointsAreSortedAscending();
        }

        #endregion Public Methods

        #region Serialization (ICmSerializable)

        /// <summary>Reads the content represented by the source.</summary>
        /// <param name="source">The source container that will be read.</param>
        public void ReadFrom(ICmSerializationSource source)
        {
            string encodedPointStreamString = null;

            // A missing "RawData" entry leaves the string null, and the list is then left
            // unchanged.
            source.ReadString("RawData", ref encodedPointStreamString, false);

            if (encodedPointStreamString != null)
            {
                ReadFromStream(new MemoryStream(Convert.FromBase64String(encodedPointStreamString)));
            }
        }

        /// <summary>Writes the content represented by the target.</summary>
        /// <param name="target">The target container in which to write information.</param>
        public void WriteTo(ICmSerializationTarget target)
        {
            // The retention time is fixed at 0.0 because only the points are persisted here, and
            // ReadFrom ignores the header time.
            MemoryStream stream = WriteToStream(0.0); // Encode the raw data
            target.WriteString( "RawData", Convert.ToBase64String( stream.ToArray() ) );
        }

        #endregion Serialization (ICmSerializable)

        #region Serialization (IHashable)

        /// <summary>
        /// Write unordered data points stored in this container to hashCode.
        /// </summary>
        /// <param name="writer">The target to which data points are written to.</param>
        public void AddToHash(IHashWriter writer)
        {
            // Points are hashed as unordered, so the hash does not depend on point order.
            writer.WriteUnsorted(this);
        }
        #endregion Serialization (IHashable)
    }
}
