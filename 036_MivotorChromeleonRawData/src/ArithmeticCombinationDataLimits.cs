namespace Mivotor.Chromeleon.RawData
{
	public static class ArithmeticCombinationDataLimits
	{
		/// <summary>
		/// Magnitudes below this count as zero; they are used as divisor thresholds.
		/// </summary>
		public static double MinValue = 1e-20; // Minimum numerical acceptance value when calculation subtract results in nearly 0 and it get divided by 0 later. The number is true unintentional 0 if it is less than given MinValue. Absolute value less than MinValue from 0 is not acceptable.

		/// <summary>
		/// The clamp bound for combined results; ±1e20 stands for infinity.
		/// </summary>
		public static double MaxValue = 1e20; // Maximum value at which any calculation flagged to be infinite
	}
}
