/*
 * Reads numbers and strings one after another from a byte array, moving a single shared cursor
 * forward after each read, so calls must follow the order in which the data was written. Numbers
 * are read with BitConverter, so they use the machine's byte order. Dates are stored as OLE
 * Automation doubles.
 */
using System;
using System.IO;
using System.Text;
using Mivotor.Chromeleon.Data.Chromeleon6DataAccess.Logging;

namespace Mivotor.Chromeleon.Data.Chromeleon6DataAccess.Mapping
{
    internal class BinaryDataReader
    {
        private int m_Position;
        private readonly byte[] m_Source;

        public BinaryDataReader(byte[] source)
        {
            if (source == null)
            {
                throw new ArgumentNullException("source");
            }
            m_Source = source;
        }

        public int ReadInt32()
        {
            int value = BitConverter.ToInt32(m_Source, m_Position);
            m_Position += 4;
            return value;
        }

        /// <summary>
        /// Negative values cause an InvalidDataException, but the four bytes have already been
        /// consumed when the check runs.
        /// </summary>
        public int ReadNonNegativeInt32()
        {
            int result = ReadInt32();
            if (result < 0)
            {
                throw new InvalidDataException();
            }
            return result;
        }

        public double ReadDouble()
        {
            double value = BitConverter.ToDouble(m_Source, m_Position);
            m_Position += 8;
            return value;
        }

        public DateTime ReadDateTime()
        {
            return DateTime.FromOADate(ReadDouble());
        }

        internal byte ReadByte()
        {
            byte value = m_Source[m_Position];
            ++m_Position;
            return value;
        }

        /// <summary>
        /// The 4-byte prefix counts bytes of UTF-16 text, not characters, so a prefix of 6 followed
        /// by six bytes gives a three-character string. A prefix of 0 returns an empty string and
        /// -1 returns null, and neither reads any further bytes.
        /// </summary>
        public string ReadString()
        {
            int bytecount = BitConverter.ToInt32(m_Source, m_Position);
            m_Position += 4;
            switch (bytecount)
            {
                case 0:
                    return String.Empty;
                case -1:
                    return null;
                default:
                    String result = Encoding.Unicode.GetString(m_Source, m_Position, bytecount);
                    m_Position += bytecount;
                    return result;
            }
        }

        public bool IsEndOfData
        {
            get { return m_Position >= m_Source.Length; }
        }
    }
}
