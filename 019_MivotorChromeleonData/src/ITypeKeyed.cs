namespace Mivotor.Chromeleon.Data
{
	/// <summary>
	/// Interface for a class with an associated type.
	/// </summary>
	public interface ITypeKeyed
	{
		/// <summary>
		/// Type info representing the type encapsulating the object
		/// </summary>
		System.Type Type { get; }
	}
}
