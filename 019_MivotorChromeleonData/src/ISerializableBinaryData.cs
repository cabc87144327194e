using System.IO;

namespace Mivotor.Chromeleon.Data
{
	/// <summary> 
	/// An interface for serialziation of a class into an external xdat file.
	/// </summary>
	public interface ISerializableBinaryData
	{
		/// <summary>Called to serialize the object into xdat.</summary>
		/// <param name="writer">BinaryWriter to serialize to.</param>
		void WriteBinaryDataTo(BinaryWriter writer);

		/// <summary>Called to deserialize an object from xdat.</summary>
		/// <param name="reader">BinaryReader to deserialize from.</param>
		void ReadBinaryDataFrom(BinaryReader reader);
	}
}
