using System.Linq;
using System.Xml;

namespace Mivotor.BackupRestore.UI
{
/// <summary>
/// ReaderManagerV2.
/// </summary>
internal class ReaderManagerV2 : ReaderManagerBase
{
    /// <summary>
    /// Constructor
    /// </summary>
    /// <param name="headerDoc"></param>
    public ReaderManagerV2(XmlDocument headerDoc) : base(headerDoc)
    {
    }

    /// <summary>
    /// Get the size of given xml node for v2 archives.
    /// Size is an attribute of this info <Item Type="Folder" Id="Folder3" Owner="" ContainingFolderId="" Size="0" />
    /// </summary>
    /// <param name="node"> handled node.</param>
    /// <returns>size of item.</returns>
    public override long GetItemSize(XmlNode node)
    {
        // A missing or non-numeric Size attribute counts as 0, since TryParse leaves 0 when it
        // fails.
        long nodeSize = 0;
        XmlAttribute sizeAttribute = node.Attributes["Size"];
        if (sizeAttribute != null)
        {
            string sizeString = sizeAttribute.Value;
            long.TryParse(sizeString, out nodeSize);
        }

        // Descendant sizes are added recursively, so Size="10" with children of 5 and 7 gives 22.
        nodeSize += node.ChildNodes.Cast<XmlNode>().Sum(child => GetItemSize(child));

        return nodeSize;
    }

}
}
