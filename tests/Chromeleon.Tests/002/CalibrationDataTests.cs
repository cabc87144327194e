/*
 * Checks that calibration ranges survive a write and read through the byte layout with their sign,
 * and that data in which only page three is written gives page three's values for page five and
 * zeros for page six.
 */
using Xunit;

namespace Brimerel.A2D.Tests
{
    /// <summary>Calibration pages as the A2D box stores them (24-bit signed values, 64-byte pages).</summary>
    public class CalibrationDataTests
    {
        [Fact]
        public void RangesRoundTripThroughTheDeviceLayoutWithTheirSign()
        {
            // The first two values are the 24-bit extremes, 2^23 − 1 and −2^23, and −1 has every
            // bit set, so a lost sign extension or a wrong width changes the read-back values.
            var range = new DSCommCalibRange(8388607, -8388608, -1, 123456, 0);
            var bytes = new byte[15];
            int offset = 0;
            range.ToBytes(bytes, ref offset);

            var read = new DSCommCalibRange(bytes, 0);
            // Five values of three bytes each move the offset from 0 to 15.
            Assert.Equal(15, offset);
            Assert.Equal(new[] { 8388607, -8388608, -1, 123456, 0 }, new[] { read.PosMax, read.PosMin, read.NegMax, read.NegMin, read.Noise });
        }

        [Fact]
        public void ShortCalibrationDataReusesPagesThreeAndFourForFiveAndSix()
        {
            var details = new DSCommCalibDetails { Range2V = new DSCommCalibRange(1, 2, 3, 4, 5), Date = 0x04030201 };
            var data = new byte[6 * DSCommCalibDetails.RIF2_CALIBRATION_SETSIZE];
            // Pages are numbered from one here, so an offset of two set sizes writes page three;
            // pages four to six stay zero.
            int offset = 2 * DSCommCalibDetails.RIF2_CALIBRATION_SETSIZE;
            details.ToBytes(data, ref offset);

            var calibration = new CalibrationData(data);
            Assert.Equal(3, calibration.GetPage(3).Range2V.NegMax);
            Assert.Equal(0x04030201u, calibration.GetPage(5).Date);
            Assert.Equal(0, calibration.GetPage(6).Range2V.NegMax);
        }
    }
}
