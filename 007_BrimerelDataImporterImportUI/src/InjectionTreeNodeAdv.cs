using System;
using System.IO;
using System.Windows.Forms;
using System.Windows.Forms.Design;

namespace Brimerel.DataImporter.ImportUI
{
	/// <summary>
	/// Class <see cref="InjectionTreeNodeAdv"/> holds an individual sample.
	/// </summary>
	internal class InjectionTreeNodeAdv : SequenceArrangementKeyedTreeNodeAdv
	{
		/// <summary>
		/// Passed to the base as the node key, so every injection node shares the same key value.
		/// </summary>
		private const string Key = "Injection";

		/// <summary>
		/// Initializes a new instance of the <see cref="InjectionTreeNodeAdv"/> class.
		/// </summary>
		/// <param name="fileInfoTreeNode"> the <see cref="FileInfoTreeNodeAdv"/> node</param>
		/// <param name="imageList"> the <see cref="ImageList"/> containing the icons for the node</param>
		public InjectionTreeNodeAdv(FileInfoTreeNodeAdv fileInfoTreeNode, ImageList imageList) : this(fileInfoTreeNode.FileInfo, imageList)
		{
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="InjectionTreeNodeAdv"/> class.
		/// </summary>
		/// <param name="fileInfo"> the <see cref="FileInfo"/> file info</param>
		/// <param name="imageList"> the <see cref="ImageList"/> containing the icons for the node</param>
		public InjectionTreeNodeAdv(FileInfo fileInfo, ImageList imageList) : base(imageList, Key)
		{
			// The file info is held as given and never refreshed, so the label reflects the name
			// at construction time.
			m_FileInfo = fileInfo;

			string fileName = m_FileInfo.Name;
			// Only the extension is stripped, so "A1.cdf" shows as "A1"; a name with several dots
			// keeps all but the last part.
			string name = Path.GetFileNameWithoutExtension(fileName);

			Text = name;
		}

		/// <summary>
		/// Gets the <see cref="FileInfo"/>.
		/// </summary>
		public FileInfo FileInfo
		{
			get
			{
				return m_FileInfo;
			}
		}

		/// <summary>
		/// Gets or sets the Grouping Index.
		/// </summary>
		public int GroupingIndex { get; set; }

		private readonly FileInfo m_FileInfo;
	}
}
