/*
 * Tree node for one folder of the file system: it keeps the DirectoryInfo for later use, shows the
 * folder's name as its text, and gives its base the image list with the fixed key "Folder".
 */
using System.IO;
using System.Windows.Forms;

namespace Brimerel.DataImporter.ImportUI
{
    /// <summary>
    /// A folder in the sequence arrangement dialog's list of available files.
    /// </summary>
    internal class DirectoryInfoTreeNodeAdv : SequenceArrangementKeyedTreeNodeAdv
    {
        private const string Key = "Folder";

        private readonly DirectoryInfo m_DirectoryInfo;

        public DirectoryInfoTreeNodeAdv(DirectoryInfo directoryInfo, ImageList imageList)
            : base(imageList, Key)
        {
            m_DirectoryInfo = directoryInfo;
            Text = directoryInfo.Name;
        }

        public DirectoryInfo DirectoryInfo
        {
            get { return m_DirectoryInfo; }
        }
    }
}
