using System;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using Mivotor.Chromeleon.Data;
using Mivotor.Chromeleon.Data.Common;
using Mivotor.Common;
using LidorSystems.IntegralUI.Lists;
using NetPadding = System.Windows.Forms.Padding;

namespace Mivotor.BackupRestore.UI.Utils
{
    internal static class Helpers
    {
        /// <summary>
        ///     Formats a file size in bytes as a readable text (GB, MB, KB or bytes).
        /// </summary>
        /// <param name="fileSize"></param>
        /// <returns></returns>
        public static string FormatFileSize(long fileSize)
        {
            // Format the file size.
            if (fileSize > 1073741824L)
            {
                // Thresholds use '>', so exactly 1073741824 bytes falls to the MB branch and shows
                // "1024.00 MB".
                var size = fileSize/1073741824d;
                // "F" uses the current culture with two decimals, e.g. 1610612736 gives "1.50 GB".
                return size.ToString("F") + " GB";
            }
            if (fileSize > 1048576L)
            {
                var size = fileSize/1048576d;
                return size.ToString("F") + " MB";
            }
            if (fileSize > 1024L)
            {
                var size = fileSize/1024d;
                return size.ToString("F") + " KB";
            }
            if (fileSize > 0L)
            {
                return fileSize + " bytes";
            }
            // Zero shows as an empty cell; only negative sizes show "Size unavailable".
            if (fileSize == 0L)
            {
                return string.Empty;
            }
            return "Size unavailable";
        }

        /// <summary>
        /// A width of zero, as when no node is visible, keeps the current column width.
        /// </summary>
        public static void AutoSize(this TreeListViewColumn column)
        {
            if (column == null) return;

            var maxWidth = GetMaxColWidth(column);
            if (maxWidth > 0)
                column.Width = maxWidth;
        }

        /// <summary>
        /// gets the width of the widest visible node in the column
        /// </summary>
        /// <param name="column"></param>
        /// <returns></returns>
        private static int GetMaxColWidth(TreeListViewColumn column)
        {
            var maxWidth = 0;
            if (column != null)
            {
                var treeListView = column.TreeListView;
                var colIndex = treeListView.Columns.IndexOf(column);

                foreach (TreeListViewNode node in treeListView.FlatNodes)
                {
                    int metricWidth;
                    // A negative index means the column is not in its own list, so every node is
                    // skipped and zero is returned.
                    if (!node.Visible || colIndex < 0) 
                        continue;

                    var metricsIndex = colIndex;
                    // Nodes with fewer subitems than the column index are measured by their own
                    // text instead.
                    if (colIndex < node.SubItems.Count)
                        metricWidth = (int) (node.SubItems[metricsIndex].TextRect.X + node.SubItems[metricsIndex].TextSize.Width - node.SubItems[metricsIndex].Bounds.X);
                    else
                        metricWidth = (int) (node.TextRect.X + node.TextSize.Width - node.Bounds.X);

                    // add some padding for the end of the column
                    var padding = treeListView.NodeFormatStyle.Padding;
                    metricWidth += padding.Left + padding.Right;
                    if (maxWidth < metricWidth)
                        maxWidth = metricWidth;
                }
            }

            return maxWidth;
        }

        /// <summary>
        ///     Returns an image of the icon associated with the given extension
        /// </summary>
        /// <param name="extension">a file extension, e.g. ".cmethod" (including the leading '.')</param>
        /// <returns></returns>
        public static Image GetImageFromExtension(string extension)
        {
            // The icon is disposed after ToBitmap has copied it into a separate image.
            using (var icon = IconHelper.GetIconFromExtension(extension, false, false))
            {
                return icon.ToBitmap();
            }
        }

        public static string GetUriStringWithoutFileExtension(string uriString)
        {
            string uriWithoutExtension = null;
            if (!string.IsNullOrEmpty(uriString))
            {
                var extension = Path.GetExtension(uriString);
                // Only the last extension is cut, e.g. "a/b.tar.gz" gives "a/b.tar"; null or empty
                // input returns null.
                uriWithoutExtension = uriString.Substring(0, (uriString.Length - extension.Length));
            }
            return uriWithoutExtension;
        }
    }
}
