namespace Mivotor.Chromeleon.Data {
	/// <summary>
	/// Indicates whether someone has locked the injection
	/// </summary>
	public enum InjectionLockedStatus {
		/// <summary>
		/// injection not locked 
		/// </summary>
		Unlocked = 0,
		/// <summary>
		/// injection locked 
		/// </summary>
		Locked = 1,
		/// <summary>
		/// undefined (unknown) value
		/// </summary>
		UnknownEnumValue = 0x40000000
	}
}
