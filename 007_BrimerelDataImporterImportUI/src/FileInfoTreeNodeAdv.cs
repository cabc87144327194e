/*
 * Tree node that holds a FileInfo, shows the file's name as its text, and passes one fixed key and
 * the image list to its keyed base node.
 */
using System.IO;
using System.Windows.Forms;

namespace Brimerel.DataImporter.ImportUI
{
    internal class FileInfoTreeNodeAdv : SequenceArrangementKeyedTreeNodeAdv
    {
        private const string Key = "FileInfo";

        private readonly FileInfo m_FileInfo;

        public FileInfoTreeNodeAdv(FileInfo fileInfo, ImageList imageList)
            : base(imageList, Key)
        {
            m_FileInfo = fileInfo;
            // FileInfo.Name keeps the extension, unlike FileNode, which strips it for its text.
            Text = fileInfo.Name;
        }

        public FileInfo FileInfo
        {
            get { return m_FileInfo; }
        }
    }
}
