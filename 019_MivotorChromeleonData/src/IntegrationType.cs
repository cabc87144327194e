namespace Mivotor.Chromeleon.Data
{
	/// <summary>
	/// Integration types
	/// </summary>
	public enum IntegrationType
	{
		/// <summary>
		/// The integration of the area
		/// </summary>
		Area = 1,

		/// <summary>
		/// The integration of the height
		/// </summary>
		Height = 2,

		/// <summary>
		/// The relative integration of the area
		/// </summary>
		RelativeArea = 3,

		/// <summary>
		/// The relative integration of the height
		/// </summary>
		RelativeHeight = 4,

		/// <summary>
		/// Customer's definition
		/// </summary>
		CEArea = 5,

		/// <summary>
		/// invalid
		/// </summary>
		UnknownEnumValue = 0,

		// Names the processing method objects use; where an existing value means the same, the name stands for it.
		Auto = 6,
		AutoSkim = 7,
		ProNtada = 8,
		Enhanced = 9,
		ForcedValley = 10,
		CollectedPeakArea = 11,
		AreadPerConcentration = 12
	};
}
