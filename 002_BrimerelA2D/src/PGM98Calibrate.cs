/*
 * Converts the device's calibration memory between raw bytes and structured values and derives a
 * correction from one calibration range. DSCommCalibRange reads and writes five signed 24-bit
 * fields (15 bytes). DSCommCalibDetails holds four ranges plus a 32-bit date in a 64-byte page.
 * CalibrationData splits a whole buffer into pages and a 64-byte journal. CalculatedCalibration
 * maps raw readings onto plus or minus full scale with separate positive and negative lines.
 */
using System;
using System.Windows.Forms;

namespace Brimerel.A2D
{
    /// <summary>
    /// Represents a single calibration range within a calibration page sent by the device.
    /// </summary>
    public struct DSCommCalibRange
    {
        /// <summary>
        /// Each field takes three bytes, so the five fields at offsets 0, 3, 6, 9 and 12 fill 15
        /// bytes, the same as RIF2_CALIBRATION_RANGESIZE.
        /// </summary>
        internal const int DATASIZE = 3;

        internal const int POSMAX = 0;
        internal const int POSMIN = 3;
        internal const int NEGMAX = 6;
        internal const int NEGMIN = 9;
        internal const int NOISE = 12;

        public int PosMax;
        public int PosMin;
        public int NegMax;
        public int NegMin;
        public int Noise;

        /// <summary>
        /// Reads from offset onward without moving the caller's position; the buffer must hold at
        /// least offset + 15 bytes.
        /// </summary>
        public DSCommCalibRange(byte[] deviceData, int offset)
        {
            this.PosMax = DSCommCalibRange.DeviceToIntel(deviceData, offset + DSCommCalibRange.POSMAX);
            this.PosMin = DSCommCalibRange.DeviceToIntel(deviceData, offset + DSCommCalibRange.POSMIN);
            this.NegMax = DSCommCalibRange.DeviceToIntel(deviceData, offset + DSCommCalibRange.NEGMAX);
            this.NegMin = DSCommCalibRange.DeviceToIntel(deviceData, offset + DSCommCalibRange.NEGMIN);
            this.Noise = DSCommCalibRange.DeviceToIntel(deviceData, offset + DSCommCalibRange.NOISE);
        }

        public DSCommCalibRange(int posMax, int posMin, int negMax, int negMin, int noise)
        {
            this.PosMax = posMax;
            this.PosMin = posMin;
            this.NegMax = negMax;
            this.NegMin = negMin;
            this.Noise = noise;
        }

        /// <summary>
        /// Writes the fields in the order the reading constructor expects and advances offset by
        /// 15, so consecutive calls lay ranges end to end.
        /// </summary>
        public void ToBytes(byte[] deviceData, ref int offset)
        {
            DSCommCalibRange.IntelToDevice(this.PosMax, deviceData, ref offset);
            DSCommCalibRange.IntelToDevice(this.PosMin, deviceData, ref offset);
            DSCommCalibRange.IntelToDevice(this.NegMax, deviceData, ref offset);
            DSCommCalibRange.IntelToDevice(this.NegMin, deviceData, ref offset);
            DSCommCalibRange.IntelToDevice(this.Noise, deviceData, ref offset);
        }

        /// <summary>
        /// Reads a signed 24-bit value stored by the device.
        /// </summary>
        private static int DeviceToIntel(byte[] deviceData, int offset)
        {
            // The lowest byte comes first and lands in bits 8-15, with the top byte in bits 24-31,
            // so the arithmetic shift right by 8 sign-extends. For example, bytes FF FF FF give -1
            // and bytes 00 00 80 give -8388608.
            int result = 0;
            result |= deviceData[offset + 2] << 24;
            result |= deviceData[offset + 1] << 16;
            result |= deviceData[offset] << 8;
            return result >> 8;
        }

        /// <summary>
        /// Writes a signed 24-bit value in the device's byte order.
        /// </summary>
        private static void IntelToDevice(int value, byte[] deviceData, ref int offset)
        {
            // Multiplying by 256 moves the low 24 bits into bits 8-31 so each mask picks one byte,
            // written lowest first. Higher bits are dropped: -1 writes FF FF FF, while 8388608
            // writes 00 00 80 and reads back as -8388608.
            int shifted = value * 256;
            deviceData[offset++] = (byte)((shifted & 0x0000ff00) >> 8);
            deviceData[offset++] = (byte)((shifted & 0x00ff0000) >> 16);
            deviceData[offset++] = (byte)((shifted & 0xff000000L) >> 24);
        }
    }

    /// <summary>
    /// Represents a calibration page sent by the device.
    /// </summary>
    public struct DSCommCalibDetails
    {
        /// <summary>
        /// One page is 64 bytes: four 15-byte ranges at offsets 0, 15, 30 and 45, then a 4-byte
        /// date at offset 60.
        /// </summary>
        public const int RIF2_CALIBRATION_SETSIZE = 64;

        internal const int RIF2_CALIBRATION_RANGESIZE = 15;
        internal const int RIF2_CALIBRATION_RANGES = 4;
        internal const int RIF2_CALIBRATION_1VRANGEINDEX = 0;
        internal const int RIF2_CALIBRATION_2VRANGEINDEX = 15;
        internal const int RIF2_CALIBRATION_5VRANGEINDEX = 30;
        internal const int RIF2_CALIBRATION_10VRANGEINDEX = 45;
        internal const int RIF2_CALIBRATION_DATEINDEX = 60;
        internal const int RIF2_CALIBRATION_STRMAXSIZE = 128;
        internal const int RIF2_CALIBRATION_ENTRIES = 5;
        internal const int RIF2_CALIBRATION_ENTRIES2 = 7;
        internal const int RIF2_CALIBRATION_JOURNAL = 4;
        /// <summary>
        /// 320 is five 64-byte blocks and 448 is seven; CalibrationData reads the two extra pages
        /// only when the buffer reaches the larger size.
        /// </summary>
        internal const int RIF2_CALIBRATION_TOTALSIZE = 320;
        internal const int RIF2_CALIBRATION_TOTALSIZE2 = 448;

        internal const int RIF2_CALIBRATION_VALIDBYTES = 1;
        internal const int RIF2_CALIBRATION_JOURNALBLOCKS = 4;
        internal const int RIF2_CALIBRATION_JOURNALSIZE = 16;


        public DSCommCalibRange Range1V;
        public DSCommCalibRange Range2V;
        public DSCommCalibRange Range5V;
        public DSCommCalibRange Range10V;
        public UInt32 Date;

        /// <summary>
        /// offset is passed by value, so the caller's position stays put; the date is read lowest
        /// byte first from page bytes 60 to 63.
        /// </summary>
        public DSCommCalibDetails(byte[] deviceData, int offset)
        {
            this.Range1V = new DSCommCalibRange(deviceData, offset);
            this.Range2V = new DSCommCalibRange(deviceData, offset + DSCommCalibDetails.RIF2_CALIBRATION_RANGESIZE);
            this.Range5V = new DSCommCalibRange(deviceData, offset + DSCommCalibDetails.RIF2_CALIBRATION_5VRANGEINDEX);
            this.Range10V = new DSCommCalibRange(deviceData, offset + DSCommCalibDetails.RIF2_CALIBRATION_10VRANGEINDEX);
            offset += DSCommCalibDetails.RIF2_CALIBRATION_DATEINDEX;
            this.Date = deviceData[offset++];
            this.Date |= (UInt32)(deviceData[offset++]) << 8;
            // RIF2_CALIBRATION_JOURNALSIZE is 16, so the third byte goes into bits 16-23.
            this.Date |= (UInt32)(deviceData[offset++]) << DSCommCalibDetails.RIF2_CALIBRATION_JOURNALSIZE;
            this.Date |= (UInt32)(deviceData[offset]) << 24;
        }

        public void ToBytes(byte[] deviceData, ref int offset)
        {
            this.Range1V.ToBytes(deviceData, ref offset);
            this.Range2V.ToBytes(deviceData, ref offset);
            this.Range5V.ToBytes(deviceData, ref offset);
            this.Range10V.ToBytes(deviceData, ref offset);
            deviceData[offset++] = (byte)((this.Date & 0x000000ff) >> 0);
            deviceData[offset++] = (byte)((this.Date & 0x0000ff00) >> 8);
            deviceData[offset++] = (byte)((this.Date & 0x00ff0000) >> DSCommCalibDetails.RIF2_CALIBRATION_JOURNALSIZE);
            deviceData[offset++] = (byte)((this.Date & 0xff000000) >> 24);
        }
    }

    /// <summary>
    /// Represents all the calibration pages sent by A2D devices.
    /// </summary>
    public struct CalibrationData
    {
        public DSCommCalibDetails Page1;
        public DSCommCalibDetails Page2;
        public DSCommCalibDetails Page3;
        public DSCommCalibDetails Page4;
        public DSCommCalibDetails Page5;
        public DSCommCalibDetails Page6;

        public readonly byte[] JournalData;

        /// <summary>
        /// Constructor, which parses the device data.
        /// </summary>
        /// <param name="deviceData"></param>
        public CalibrationData(byte[] deviceData)
        {
            // Pages 1-4 take bytes 0-255 and the journal bytes 256-319, so a buffer shorter than
            // 320 bytes makes the copy loop throw IndexOutOfRangeException.
            this.Page1 = new DSCommCalibDetails(deviceData, 0);
            this.Page2 = new DSCommCalibDetails(deviceData, DSCommCalibDetails.RIF2_CALIBRATION_SETSIZE);
            this.Page3 = new DSCommCalibDetails(deviceData, DSCommCalibDetails.RIF2_CALIBRATION_SETSIZE * 2);
            this.Page4 = new DSCommCalibDetails(deviceData, DSCommCalibDetails.RIF2_CALIBRATION_SETSIZE * 3);
            this.JournalData = new byte[DSCommCalibDetails.RIF2_CALIBRATION_SETSIZE];
            int offset = DSCommCalibDetails.RIF2_CALIBRATION_SETSIZE * 4;
            for (int i = 0; i < this.JournalData.Length; i++)
            {
                this.JournalData[i] = deviceData[offset];
                offset++;
            }

            // Pages 5 and 6 sit after the journal, at 320 and 384, and are read only from a buffer
            // of 448 bytes or more.
            if (deviceData.Length >= DSCommCalibDetails.RIF2_CALIBRATION_TOTALSIZE2)
            {
                this.Page5 = new DSCommCalibDetails(deviceData, DSCommCalibDetails.RIF2_CALIBRATION_SETSIZE * 5);
                this.Page6 = new DSCommCalibDetails(deviceData, DSCommCalibDetails.RIF2_CALIBRATION_SETSIZE * 6);
            }
            else
            {
                // Some older RIF2 versions do not support Hi/Lo gain,
                // so spoof the current calibration data
                this.Page5 = this.Page3;
                this.Page6 = this.Page4;
            }
        }

        /// <summary>
        /// Gets the calibration page details for a particular page number.
        /// </summary>
        /// <param name="pageNumber"></param>
        /// <returns></returns>
        public DSCommCalibDetails GetPage(int pageNumber)
        {
            // Numbers 1 to 6 select a page; any other value, including 0 or a negative number,
            // falls back to Page1.
            switch (pageNumber)
            {
                case 1:
                    return this.Page1;
                case 2:
                    return this.Page2;
                case 3:
                    return this.Page3;
                case 4:
                    return this.Page4;
                case 5:
                    return this.Page5;
                case 6:
                    return this.Page6;
                default:
                    return this.Page1;
            }
        }
    }

    /// <summary>
    /// Used internally when calculating the calibrated data points.
    /// </summary>
    internal struct CalculatedCalibration
    {
        private readonly double m_PosFactor;
        private readonly double m_NegFactor;
        private readonly int m_PosOffset;
        private readonly int m_NegOffset;
        private readonly int m_NegPosBoundary;

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="FSDmV"></param>
        /// <param name="posMax"></param>
        /// <param name="posMin"></param>
        /// <param name="negMax"></param>
        /// <param name="negMin"></param>
        public CalculatedCalibration(double FSDmV, int posMax, int posMin, int negMax, int negMin)
        {
            // Chosen so posMax maps to +FSDmV and posMin to -FSDmV. For example, posMax 1100,
            // posMin -900 and FSDmV 2000 give factor 2 and offset -100, so 1100 becomes 2000. The
            // offset cast truncates toward zero.
            this.m_PosFactor = (2.0 * FSDmV) / (posMax - posMin);
            this.m_PosOffset = (int)(-0.5 * ((double)posMax + (double)posMin));
            double posBoundary = this.m_PosOffset * this.m_PosFactor;

            this.m_NegFactor = (2.0 * FSDmV) / (negMax - negMin);
            this.m_NegOffset = (int)(-0.5 * ((double)negMax + (double)negMin));
            double negBoundary = this.m_NegOffset * this.m_NegFactor;

            // The lines meet where x × posFactor + posBoundary equals x × negFactor + negBoundary,
            // which gives the division below. When the factors are equal within
            // ThresholdTolerance, min(negMin, posMin) avoids a near-zero divisor.
            if (Math.Abs(this.m_PosFactor - this.m_NegFactor) < CalculatedCalibration.ThresholdTolerance)
                this.m_NegPosBoundary = Math.Min(negMin, posMin);
            else
                this.m_NegPosBoundary = (int)((negBoundary - posBoundary) / (this.m_PosFactor - this.m_NegFactor));
        }

        private const double ThresholdTolerance = 0.000001;

        /// <summary>
        /// Calibrates a particular data point, using the current calibration page.
        /// </summary>
        /// <param name="dataPoint"></param>
        /// <returns></returns>
        public double CalibrateDataPointOffsetAndScale(int dataPoint)
        {
            // Example: posFactor 2, posOffset 0, negFactor 2.2 and negOffset 50 put the boundary
            // at 110 / -0.2 = -550. At -550 both lines give -1100, so switching there leaves no
            // jump.
            if (dataPoint >= this.m_NegPosBoundary)
                return (dataPoint + this.m_PosOffset) * this.m_PosFactor;
            else
                return (dataPoint + this.m_NegOffset) * this.m_NegFactor;
        }
    }
}
