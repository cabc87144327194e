using System.Collections.Generic;
using System.Xml;

namespace Mivotor.Common.Serialization
{
	/// <summary>
	/// A node of the readable tree a formatted writer builds: an object (see <see cref="IObjectNode"/>)
	/// or a property with a <see cref="Value"/>.
	/// </summary>
	public interface IBaseNode
	{
		/// <summary>The shown name; localizing the tree replaces it.</summary>
		string DisplayName { get; set; }

		/// <summary>The identifier the writer gave (object id or property id); null when none.</summary>
		string Id { get; }

		/// <summary>The text of a property; null for an object, which takes no other value.</summary>
		string Value { get; set; }

		IEnumerable<IBaseNode> ChildNodes { get; }

		/// <summary>Appends <paramref name="child"/> (a copy of it when it belongs to another tree).</summary>
		void AppendChild(IBaseNode child);
	}

	/// <summary>A node written for an object (a sub-object of a formatted target).</summary>
	public interface IObjectNode : IBaseNode
	{
		string ObjectType { get; }
	}

	/// <summary>The readable form of an object before (original) and after (changed) an operation.</summary>
	public interface IDetailsPair
	{
		IBaseNode OriginalVersion { get; }

		IBaseNode ChangedVersion { get; }
	}

	/// <summary>A writer that builds the readable form of objects written to its <see cref="Target"/>.</summary>
	public interface ICmFormattedDataWriter
	{
		ICmFormattedSerializationTarget Target { get; }

		ICmSerializationConditions Conditions { get; }

		/// <summary>The written tree as XML.</summary>
		XmlDocument GetXmlDocument();
	}

	/// <summary>The readable form of an object as written to a formatted target, read back for printing.</summary>
	public interface ICmFormattedSerializationSource
	{
		string DisplayName { get; }

		IEnumerable<IObjectProperty> Properties { get; }

		IEnumerable<ICmFormattedSerializationSource> SubSources { get; }
	}

	/// <summary>A property of a <see cref="ICmFormattedSerializationSource"/>.</summary>
	public interface IObjectProperty
	{
		/// <summary>The property id the writer gave, else the display name.</summary>
		string Name { get; }

		string DisplayName { get; }

		string Value { get; }
	}

	/// <summary>Gives the text of a localizable key; null when it knows none.</summary>
	public interface IBaseNodeTextLocalizer
	{
		string GetText(string key);
	}

	/// <summary>Creates the formatted writers.</summary>
	public static class CmFormattedDataWriterFactory
	{
		public static ICmFormattedDataWriter GetFormattedDataWriter()
		{
			return new Implementation.CmUnifiedDataWriter();
		}

		/// <summary>A writer whose tree is read as XML (<see cref="ICmFormattedDataWriter.GetXmlDocument"/>).</summary>
		public static ICmFormattedDataWriter GetXmlBasedFormattedDataWriter()
		{
			return new Implementation.CmUnifiedDataWriter();
		}
	}
}
