using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;

namespace Talrelor.Acquity.Common
{
    /// <summary>
    /// Reads the header block that starts the raw data of a channel. Layout (little-endian):
    /// 0 UInt16 header type, 2 UInt16 header length (64), 4 YUnit (16 ASCII bytes), 20 XUnit
    /// (16 ASCII bytes), 36 float ZStart, 40 float ZEnd, 44 float ZSampling, 48 UInt16 number of Z
    /// samples, 50-63 reserved. Data follows as floats: one a point (2D); a time and the
    /// Z samples a spectrum (3D).
    /// </summary>
    public partial class RawDataHelper
    {
        public const int HeaderLength = 64;

        public enum HeaderType
        {
            Unknown = 0,
            PhotoDiodeArray = 1,
            UVSpec = 2,
            Type3DUniform = 3
        }

        public static Header2D Convert2DHeaderData(byte[] buffer)
        {
            if (buffer == null)
            {
                return null;
            }
            var header = new Header2D();
            Read(buffer, header);
            return header;
        }

        public static Header3D Convert3DHeaderData(byte[] buffer)
        {
            if (buffer == null)
            {
                return null;
            }
            var header = new Header3D();
            if (Read(buffer, header))
            {
                header.ZStart = BitConverter.ToSingle(buffer, 36);
                header.ZEnd = BitConverter.ToSingle(buffer, 40);
                header.ZSampling = BitConverter.ToSingle(buffer, 44);
                header.NumberOfZSamples = BitConverter.ToUInt16(buffer, 48);
                header.ZValues = new double[header.NumberOfZSamples];
                for (int i = 0; i < header.NumberOfZSamples; i++)
                {
                    header.ZValues[i] = header.ZStart + i * header.ZSampling;
                }
            }
            return header;
        }

        private static bool Read(byte[] buffer, Header2D header)
        {
            header.IsHeaderComplete = buffer.Length >= HeaderLength && BitConverter.ToUInt16(buffer, 2) == HeaderLength;
            if (!header.IsHeaderComplete)
            {
                return false;
            }
            header.Type = (HeaderType)BitConverter.ToUInt16(buffer, 0);
            header.YUnit = Encoding.ASCII.GetString(buffer, 4, 16).TrimEnd('\0', ' ');
            header.XUnit = Encoding.ASCII.GetString(buffer, 20, 16).TrimEnd('\0', ' ');
            return true;
        }
    }

    public class Header2D
    {
        public bool IsHeaderComplete { get; set; }

        public RawDataHelper.HeaderType Type { get; set; }

        public string YUnit { get; set; }

        public string XUnit { get; set; }

        public override string ToString()
        {
            return string.Format(CultureInfo.InvariantCulture, "Type={0} XUnit={1} YUnit={2}", Type, XUnit, YUnit);
        }
    }

    public class Header3D : Header2D
    {
        public double ZStart { get; set; }

        public double ZEnd { get; set; }

        public double ZSampling { get; set; }

        public int NumberOfZSamples { get; set; }

        public double[] ZValues { get; set; }

        public override string ToString()
        {
            return base.ToString() + string.Format(CultureInfo.InvariantCulture, " Z={0}..{1} step {2} ({3})", ZStart, ZEnd, ZSampling, NumberOfZSamples);
        }
    }

    /// <summary>Collects the raw bytes of a channel and hands them out in whole floats.</summary>
    public class DataBuffer
    {
        private readonly List<byte> m_Bytes = new List<byte>();
        private const int BytesPerFloat = 4;

        public void AddBytesToBuffer(int numBytes, byte[] bytes)
        {
            if (bytes == null || numBytes <= 0)
            {
                return;
            }
            for (int i = 0; i < Math.Min(numBytes, bytes.Length); i++)
            {
                m_Bytes.Add(bytes[i]);
            }
        }

        public int FloatsInBuffer
        {
            get { return m_Bytes.Count / BytesPerFloat; }
        }

        /// <summary>
        /// Takes the given number of whole floats (all for a negative count) out of the buffer:
        /// numberOfFloats tells how many came, bytes holds them (null when none, or fewer than the
        /// count are buffered: they stay for the next package).
        /// </summary>
        public void GetBytesInFloatChuncksFromBuffer(int count, out int numberOfFloats, out byte[] bytes)
        {
            numberOfFloats = count < 0 ? FloatsInBuffer : count <= FloatsInBuffer ? count : 0;
            if (numberOfFloats == 0)
            {
                bytes = null;
                return;
            }
            bytes = m_Bytes.GetRange(0, numberOfFloats * BytesPerFloat).ToArray();
            m_Bytes.RemoveRange(0, numberOfFloats * BytesPerFloat);
        }

        public void Reset()
        {
            m_Bytes.Clear();
        }
    }
}
