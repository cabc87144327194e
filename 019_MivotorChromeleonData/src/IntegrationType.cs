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
	};
}
