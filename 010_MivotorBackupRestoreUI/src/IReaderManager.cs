using System.Xml;

namespace Mivotor.BackupRestore.UI
{
    public interface IReaderManager
    {
        /// <summary>
        ///     Obtains the Description and Date String from the HeaderInfo of the target file.
        /// </summary>
        /// <param name="commentFull">Description field of the given header info</param>
        /// <param name="description">Description field of the header info without the appended original location</param>
        /// <param name="date">Date portion of the Description; empty if not accessible</param>
        void GetDescriptionAndDate(
            out string commentFull, out string description, out string date,
            out string generatorVersion, out string containerVersion,
            out bool validOriginalLocation);

        /// <summary>
        /// Header document read from the target file, from which the description and date are
        /// taken.
        /// </summary>
        XmlDocument HeaderDoc { get; }

        /// <summary>
        /// Returns the size recorded for one item node of the header.
        /// </summary>
        long GetItemSize(XmlNode itemNode);
    }
}
