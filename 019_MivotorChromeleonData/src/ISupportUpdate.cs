namespace Mivotor.Chromeleon.Data
{
	/// <summary>
	/// Interface to be used for updating a data object from another object
	/// </summary>
	public interface ISupportUpdate<T>
	{
		/// <summary>
		/// Updates this object to have the same values and settings as the given other.
		/// Other may be a different class, or a similar/same class from another data source
		/// </summary>
		/// <param name="other">object to update this</param>
		void Update(T other);
	}
}
