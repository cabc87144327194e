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

		// Names the processing method objects use; where an existing value means the same, the name stands for it.
		Events = 3,
		UseBaseline = 4
	}
}
