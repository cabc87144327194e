/*
 * Saves a Font under four fixed keys and rebuilds it from them. WriteTo stores the name, the size
 * as a double, and the unit and style as objects. ReadFrom reads the same keys and creates a new
 * Font, so the key constants must stay identical in both methods.
 */
using System.Drawing;

namespace Mivotor.Common.Serialization
{
	/// <summary>
	/// Stores a <see cref="System.Drawing.Font"/> by its family name, size, unit and style.
	/// </summary>
	public class FontSerializationAdapter : ICmSerializable
	{
		private const string NameId = "Name";
		private const string SizeId = "Size";
		private const string UnitId = "Unit";
		private const string StyleId = "Style";

		public FontSerializationAdapter()
		{
		}

		public FontSerializationAdapter(Font font)
		{
			Font = font;
		}

		public Font Font { get; set; }

		public void ReadFrom(ICmSerializationSource source)
		{
			string name;
			double size;
			source.ReadString(NameId, out name);
			// The size travels as a double and is narrowed back to float for the Font constructor.
			source.ReadDouble(SizeId, out size);
			var unit = source.ReadKnownObject<GraphicsUnit>(UnitId);
			var style = source.ReadKnownObject<FontStyle>(StyleId);
			// Every read replaces Font with a newly built instance; the object held before is not
			// reused.
			Font = new Font(name, (float)size, style, unit);
		}

		public void WriteTo(ICmSerializationTarget target)
		{
			target.WriteString(NameId, Font.Name);
			target.WriteDouble(SizeId, Font.Size);
			target.WriteObject(UnitId, Font.Unit);
			target.WriteObject(StyleId, Font.Style);
		}
	}
}
