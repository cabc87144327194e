namespace Mivotor.Chromeleon.Data {
	/// <summary>
	/// Indicates the type of the noise
	/// </summary>
	public enum IcisNoiseType {
		/// <summary>
		/// computed from constant values 
		/// </summary>
		Incos = 0,
		/// <summary>
		/// cyclical noise
		/// </summary>
		Repetitive = 1,
		/// <summary>
		/// undefined (unknown) value
		/// </summary>
		UnknownEnumValue = 2
	}
}
