using System.Xml;
using Mivotor.BackupRestore.Engine;

namespace Mivotor.BackupRestore.UI
{
/// <summary>
/// ReaderManagerV1.
/// </summary>
internal class ReaderManagerV1 : ReaderManagerBase
{
    /// <summary>
    /// Constructor
    /// </summary>
    /// <param name="headerDoc"></param>
    public ReaderManagerV1(XmlDocument headerDoc, string backupFilePath) : base(headerDoc)
    {
        // get the size of each file inside the chmbrunix
        ItemSizes = Restore.GetItemsSize(backupFilePath);
    }
}
}
