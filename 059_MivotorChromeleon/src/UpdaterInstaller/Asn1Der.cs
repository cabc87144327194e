/*
 * Parses one DER-encoded ASN.1 element from a byte array, or from a reader positioned at its
 * start. The element is a one-byte tag, a length, and that many content bytes. Sequence and set
 * contents are parsed recursively into child elements that share one reader over the parent's
 * content. Each child leaves that reader just past itself, so the next child starts there. Bit
 * strings are unwrapped to their payload, and every other type keeps its raw content bytes as the
 * body.
 */
using System;
using System.Collections.Generic;
using System.IO;

namespace Mivotor.Chromeleon.UpdaterInstaller
{
    public class Asn1Der
    {
        #region API

        /// <summary>
        /// Wraps the whole array in a reader and parses only the first element; any bytes after it
        /// are not read.
        /// </summary>
        public Asn1Der(byte[] dataBytes)
        {
            BinaryReader bytesReader = new BinaryReader(new MemoryStream(dataBytes));

            Read(bytesReader);
        }

        /// <summary>
        /// Reads from the reader's current position and leaves it right after the element, which
        /// BodySequence relies on to walk sibling elements.
        /// </summary>
        public Asn1Der(BinaryReader dataByteStream)
        {
            Read(dataByteStream);
        }

        public TypeTag Type => _typeTag;

        /// <summary>
        /// Tag and length bytes followed by the content, i.e. the element's complete encoding.
        /// </summary>
        public byte[] AllBytes => _allBytes;

        public byte[] DataBytes => _dataBytes;

        public object Body => _body;

        #endregion API

        #region Implementation

        private void Read(BinaryReader byteStream)
        {
            // Maintain this position to being able returning to it later
            long initPos = byteStream.BaseStream.Position;

            _typeTag = ReadTypeTag(byteStream);
            int dataByteCount = ReadLength(byteStream);
            long rawBockStartPos = byteStream.BaseStream.Position;

            // Header size; e.g. for 30 82 01 0A the tag and length take 4 bytes, so offset is 4
            // and dataByteCount is 0x010A = 266.
            long offset = rawBockStartPos - initPos;
            // Rewinds to the tag so AllBytes captures header plus content: 266 + 4 = 270 bytes in
            // the example.
            byteStream.BaseStream.Seek(-offset, SeekOrigin.Current);
            _allBytes = byteStream.ReadBytes((int)(dataByteCount + offset));

            // Jumps back past the header to read only the content; this also leaves the reader at
            // the element's end again.
            byteStream.BaseStream.Seek(rawBockStartPos, SeekOrigin.Begin);
            _dataBytes = byteStream.ReadBytes(dataByteCount);

            // Tags 0x10 and 0x30 and the set tag are all decoded as nested element lists; callers
            // tell the cases apart by Body's runtime type.
            switch (_typeTag)
            {
                case TypeTag.Sequence10:
                case TypeTag.Sequence30:
                case TypeTag.Set:
                    _body = new BodySequence(_dataBytes);
                    break;
                case TypeTag.BitString:
                    _body = new BodyBitString(_dataBytes);
                    break;
                default:
                    _body = _dataBytes;
                    break;
            }
        }

        private TypeTag ReadTypeTag(BinaryReader byteStream)
        {
            return (TypeTag)byteStream.ReadByte();
        }

        /// <summary>
        /// Handles the short form, where a first byte below 0x80 is the length itself, and the long
        /// forms with one (0x81) or two (0x82) following length bytes.
        /// </summary>
        private int ReadLength(BinaryReader byteStream)
        {
            int length = 0;
            byte b = byteStream.ReadByte();

            // 129 means next byte holds length
            if (b == 0x81)
            {
                length = byteStream.ReadByte();
            }
            // 130 next 2 bytes holds length
            else if (b == 0x82)
            {
                length = ReadInt16BE(byteStream);
            }
            // Less than 128, the length is in first byte
            else
            {
                length = b;
            }

            return length;
        }

        /// <summary>
        /// DER stores multi-byte lengths big-endian; reversing the pair lets BitConverter read them
        /// on a little-endian host, e.g. 01 0A becomes 0A 01 and yields 266.
        /// </summary>
        private short ReadInt16BE(BinaryReader byteStream)
        {
            byte[] bytes = byteStream.ReadBytes(2);
            Array.Reverse(bytes);
            return BitConverter.ToInt16(bytes, 0);
        }

        public enum TypeTag : int
        {
            EndOfContent = 0x00,
            Boolean = 0x01,
            Integer = 0x02,
            BitString = 0x03,
            OctetString = 0x04,
            NullValue = 0x05,
            ObjectId = 0x06,
            ObjectDescriptor = 0x07,
            External = 0x08,
            Real = 0x09,
            Enumerated = 0x0A,
            EmbeddedPdv = 0x0B,
            Utf8string = 0x0C,
            RelativeOid = 0x0D,
            Sequence10 = 0x10,
            PrintableString = 0x13,
            Ia5string = 0x16,
            Sequence30 = 0x30,
            Set = 0x31
        }

        public class BodySequence
        {
            #region API

            public BodySequence(byte[] dataBytes)
            {
                BinaryReader bytesReader = new BinaryReader(new MemoryStream(dataBytes));

                Read(bytesReader);
            }

            public List<Asn1Der> Entries => _entries;

            #endregion API

            #region Implementation

            /// <summary>
            /// Each Asn1Der constructor consumes exactly one child, so the loop ends when the
            /// parent's content is used up; empty content gives an empty list.
            /// </summary>
            private void Read(BinaryReader byteStream)
            {
                _entries = new List<Asn1Der>();

                while (byteStream.BaseStream.Position != byteStream.BaseStream.Length)
                {
                    Asn1Der item = new Asn1Der(byteStream);
                    _entries.Add(item);
                }
            }

            private List<Asn1Der> _entries;

            #endregion Implementation
        }

        public class BodyBitString
        {
            #region API

            public BodyBitString(byte[] dataBytes)
            {
                BinaryReader bytesReader = new BinaryReader(new MemoryStream(dataBytes));

                Read(bytesReader);
            }

            public byte[] SignatureBytes => _signatureBytes;

            #endregion API

            #region Implementation

            /// <summary>
            /// The first content byte of a DER bit string counts the unused bits in its last byte.
            /// Only whole-byte payloads are accepted, and all remaining bytes are returned as they
            /// are.
            /// </summary>
            private void Read(BinaryReader byteStream)
            {
                byte bitsToIgnore = byteStream.ReadByte();

                if (bitsToIgnore != 0x00)
                    throw new InvalidOperationException("Bits to ignore in a BIT SIGNATURE must be 0");

                int signatureSize = (int)(byteStream.BaseStream.Length - byteStream.BaseStream.Position);
                _signatureBytes = byteStream.ReadBytes(signatureSize);
            }

            private byte[] _signatureBytes;

            #endregion Implementation
        }
        #endregion Implementation

        #region Data items

        private TypeTag _typeTag;
        private byte[] _allBytes;
        private byte[] _dataBytes;
        private object _body;

        #endregion Data items
    }
}
