namespace Mivotor.Chromeleon.Data
{
	/// <summary>
	/// Integration options for an area calculation.
	/// </summary>
	public enum IntegrationOption
	{
		/// <summary>
		/// Integrate all peaks
		/// </summary>
		AllPeaks = 1,

		/// <summary>
		/// Integrate identified peaks only
		/// </summary>
		IdentifiedPeaksOnly = 2,

		/// <summary>
		/// Invalid value.
		/// </summary>
		UnknownEnumValue = 0,
	}
}
