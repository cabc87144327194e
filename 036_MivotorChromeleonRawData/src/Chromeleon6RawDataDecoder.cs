// Written for the build: the decoder Chromeleon6Codec reads data of the older release (encoding
// Chromeleon6) with. The byte layout of that older data is not in this tree, so this decoder
// cannot read it: moving to the first point throws NotSupportedException. Writing such data
// (Chromeleon6Codec.WrapCM6DataForCM7) does not need it.
using System;
using System.IO;

namespace Mivotor.Chromeleon.RawData
{
    public class Chromeleon6RawDataDecoder
    {
        private readonly BinaryReader m_Reader;
        private readonly long m_EndPosition;

        /// <summary>
        /// No format version of the older release is readable here, so none is supported: the
        /// version 6 data source (013) then takes the points its SDK decodes.
        /// </summary>
        public static bool IsSupportedFileFormatVersion(int fileFormatVersion)
        {
            return false;
        }

        /// <summary>Decodes the data up to the end of the stream.</summary>
        public Chromeleon6RawDataDecoder(BinaryReader reader)
            : this(reader, reader.BaseStream.Length)
        {
        }

        /// <summary>The number of points is not known before they are decoded.</summary>
        public int NumberOfPointsHint
        {
            get { return 0; }
        }

        public Chromeleon6RawDataDecoder(BinaryReader reader, long endPosition)
        {
            m_Reader = reader;
            m_EndPosition = endPosition;
        }

        public DataPoint CurrentPoint { get; private set; }

        public bool IsEndOfDataPoints
        {
            get { return m_Reader.BaseStream.Position >= m_EndPosition; }
        }

        public void MoveToFirstPoint()
        {
            throw new NotSupportedException("Data points of the older release's format cannot be decoded here.");
        }

        public void ReadNextPoint()
        {
            throw new NotSupportedException("Data points of the older release's format cannot be decoded here.");
        }
    }
}
