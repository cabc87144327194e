namespace Mivotor.Common.Serialization
{
	/// <summary>
	/// An object that writes itself to a <see cref="ICmSerializationTarget"/> and reads itself back from a
	/// <see cref="ICmSerializationSource"/>, instead of having its data members written by reflection.
	/// </summary>
	public interface ICmSerializable
	{
		void ReadFrom(ICmSerializationSource source);

		void WriteTo(ICmSerializationTarget target);
	}

	/// <summary>
	/// An object that writes a readable (displayed) form of itself to a <see cref="ICmFormattedSerializationTarget"/>.
	/// </summary>
	public interface ICmFormattedSerializable
	{
		void WriteTo(ICmFormattedSerializationTarget target);
	}

	/// <summary>
	/// A data contract object that keeps the members a reader did not know, so that writing it again
	/// does not lose them.
	/// </summary>
	public interface ICmExtensibleDataObject
	{
		CmExtensionDataObject ExtensionData { get; set; }
	}
}
