/*
 * Holds one ImageList shared by the import tree, preloaded with file, folder and group images
 * under the three key constants, and adds one icon per file extension on demand.
 */
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using Brimerel.DataImport.Utilities;
using Brimerel.DataImporter.Properties;

namespace Brimerel.DataImporter.ImportUI
{
	internal static class ImportControlImageList
	{
		public const string GroupKey = "Group";
		public const string FileKey = "File";
		public const string FolderKey = "Folder";
		private static readonly ImageList ImageList;
		private static readonly IDictionary<string, Icon> Icons;

		static ImportControlImageList()
		{
			Icons = new Dictionary<string, Icon>();

			ImageList = new ImageList();
			ImageList.Images.Add(FileKey, Resources.File16);
			ImageList.Images.Add(FolderKey, Resources.Directory16);
			ImageList.Images.Add(GroupKey, Resources.Sequence16);
		}

		public static ImageList Instance
		{
			get
			{
				return ImageList;
			}
		}

		public static void AddIcon(string path)
		{
			var extension = Path.GetExtension(path);

			if (null == extension)
			{
				return;
			}

			// Keys are upper-cased so .csv and .CSV share one cached icon; Icons and the ImageList
			// always gain the same key together.
			extension = extension.ToUpperInvariant();
			Icon icon;

			if (!Icons.TryGetValue(extension, out icon))
			{
				icon = NativeCode.GetSmallIcon(path);

				// A null icon is not cached, so a later call for the same extension tries again.
				if (null != icon)
				{
					Icons.Add(extension, icon);
					ImageList.Images.Add(extension, icon);
				}
			}
		}
	}
}
