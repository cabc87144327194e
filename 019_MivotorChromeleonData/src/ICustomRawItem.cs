/*
 * A binary-serializable data item that reports whether it has a file.
 */
namespace Mivotor.Chromeleon.Data
{
	public interface ICustomRawItem : IDataItem, ISerializableBinaryData
	{
		bool HasFile { get; }
	}
}
