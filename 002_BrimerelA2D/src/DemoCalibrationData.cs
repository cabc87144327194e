/*
 * Builds a fixed calibration set in which every voltage range spans -10000 to 10000 with zero
 * noise, writes that one record six times into a byte buffer, and parses the buffer into
 * CalibrationData.
 */
namespace Brimerel.A2D
{

	public class DemoCalibrationData
	{
		public CalibrationData CalibrationData;

		public const int DataMax = 10000;
		public const int DataMin = -10000;

		public DemoCalibrationData()
		{
			DSCommCalibRange range = default(DSCommCalibRange);
			range.PosMax = DataMax;
			range.PosMin = DataMin;
			range.NegMax = range.PosMax;
			range.NegMin = range.PosMin;
			range.Noise = 0;

			DSCommCalibDetails calibDetails = default(DSCommCalibDetails);
			calibDetails.Range1V = range;
			calibDetails.Range2V = range;
			calibDetails.Range5V = range;
			calibDetails.Range10V = range;
			calibDetails.Date = 0;

			byte[] data = new byte[64 * 6];

			int offset = 0;
			// The offset is passed by ref, so each call writes right after the previous one into a
			// buffer sized for six 64-byte blocks.
			calibDetails.ToBytes(data, ref offset);
			calibDetails.ToBytes(data, ref offset);
			calibDetails.ToBytes(data, ref offset);
			calibDetails.ToBytes(data, ref offset);
			calibDetails.ToBytes(data, ref offset);
			calibDetails.ToBytes(data, ref offset);

			CalibrationData = new CalibrationData(data);
		}
	}
}
