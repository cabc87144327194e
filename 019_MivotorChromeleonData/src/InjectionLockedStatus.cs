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
		LockedForEditing = 2,
		/// <summary>
		/// The data vault keeps no lock status (a schema before the single injection workflow).
		/// </summary>
		NoneAtAll = 3,
		/// <summary>
		/// undefined (unknown) value
		/// </summary>
		UnknownEnumValue = 0x40000000
	}
}
