using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using Mivotor.Chromeleon.Data;
using Mivotor.Chromeleon.Data.Common;
using Brimerel.DataImport.Utilities.Properties;

namespace Brimerel.DataImport.Utilities
{
    /// <summary>
    /// Shared static helpers for import plugins. The two events are static, so every subscriber
    /// hears every plugin's renames and progress reports.
    /// </summary>
    internal static class ImportHelper
    {
        internal static event EventHandler<ImportEventArgs> ImportEvent;
        internal static event EventHandler<ProgressChangedEventArgs> ProgressEvent;

        public static IEnumerable<KeyValuePair<string, IEnumerable<FileInfo>>> GetAsIndividualFiles(IEnumerable<FileInfo> allFiles)
        {
            // return one file per KeyValuePair...I.E., no grouping
            return allFiles.Select(fileInfo =>
            {
                // The key is always null here, so callers must not rely on a group name when files
                // are handed over one at a time.
                return new KeyValuePair<string, IEnumerable<FileInfo>>(null, new[] { fileInfo });
            }).ToList();
        }

        public static IEnumerable<KeyValuePair<string, IEnumerable<FileInfo>>> GroupByFolder(IEnumerable<FileInfo> allFiles)
        {
            IDictionary<string, IList<FileInfo>> groups = new Dictionary<string, IList<FileInfo>>();

            foreach (FileInfo f in allFiles)
            {
                DirectoryInfo d = f.Directory;
                // enumerate through our files and get a dictionary of
                // directory name / list of files within that directory
                if (d != null)
                {
                    // The key is the upper-cased full folder path, so folders whose names differ
                    // only by case share one group. A root folder keeps its name as is, because it
                    // has no parent to combine with.
                    string key = d.Parent != null ? Path.Combine(d.Parent.FullName, d.Name).ToUpperInvariant() : d.Name;

                    IList<FileInfo> group;
                    // The first file in a folder creates its list, and later files in the same
                    // folder are added to it.
                    if (!groups.TryGetValue(key, out group))
                        groups[key] = group = new List<FileInfo>();

                    group.Add(f);
                }
            }

            // now go through each group
            foreach (KeyValuePair<string, IList<FileInfo>> pair in groups)
            {
                IList<FileInfo> files = pair.Value;
                // This is a guard only, since every list is created together with its first file.
                if (files.Count < 1)
                    continue;

                // The group is labelled with the directory of its first file. Every file in the
                // group shares that folder, apart from letter case.
                DirectoryInfo d = files[0].Directory;
                // and yield a grouping
                yield return new KeyValuePair<string, IEnumerable<FileInfo>>(d.FullName, files);
            }
        }

        public static IEnumerable<FileInfo> SortByDate(this IEnumerable<FileInfo> files,
                                                       Func<FileInfo, DateTime> getDateTime)
        {
            // The input is copied to a list so it is enumerated once and can be sorted in place.
            var sortedFiles = files.ToList();

            IDictionary<string, DateTime> dates = new Dictionary<string, DateTime>();
            foreach (FileInfo f in sortedFiles)
            {
                // Dates are keyed by the upper-cased full path, so the same file listed twice is
                // dated only once, by its first entry.
                string name = f.FullName.ToUpperInvariant();
                try
                {
                    DateTime date = getDateTime(f);
                    if (!dates.ContainsKey(name))
                        dates.Add(name, date);
                }
                catch
                {
                    // A file whose date cannot be read gets DateTime.MaxValue, so it sorts after
                    // every dated file instead of stopping the sort.
                    if (!dates.ContainsKey(name))
                        dates.Add(name, DateTime.MaxValue);
                }
            }

            sortedFiles.Sort(delegate(FileInfo a, FileInfo b)
            {
                int result = 0;
                string aName = a.FullName.ToUpperInvariant();
                string bName = b.FullName.ToUpperInvariant();

                DateTime aDT;
                DateTime bDT;

                if (dates.TryGetValue(aName, out aDT) && dates.TryGetValue(bName, out bDT))
                {
                    result = aDT.CompareTo(bDT);
                }

                // Equal dates are ordered by ordinal path, which gives a stable and repeatable
                // order. For example, two MaxValue files end up in path order.
                if (result == 0)
                    result = string.CompareOrdinal(aName, bName);

                return result;
            });

            return sortedFiles;
        }

        public static string GetLogFileName(DateTime logTime, string extension)
        {
            // return "path" name for our log file
            string formatted = logTime.ToString("yyyy-MM-dd-HH-mm-ss-FFF");
            // FFF drops trailing zero fractions, so the name can be shorter at some times. Using
            // one log time per run keeps names unique down to the millisecond.
            return string.Format("import-{0}.{1}", formatted, extension);
        }

        /// <summary>
        /// Finds a folder instance.  If it doesn't exist, the method will attempt
        /// to create the whole chain from the root
        /// </summary>
        public static IParentItem GetOrCreateParent(Uri parent)
        {
            // When the folder is missing, its parent is resolved first, recursively up to an
            // existing ancestor, and then each missing level is created top-down.
            if (!ItemCache.Exists(parent))
            {
                // A host (the URL has no segment left) is not created: asked for, it gives its own error.
                if (parent.Segments.Length < 2)
                    return ItemCache.GetHost(parent.Host);
                // it doesn't exist yet, so get it's parent and create it
                string parentUrl = parent.AbsoluteUri;
                string parentName = parent.Segments[parent.Segments.Length - 1];
                // The last occurrence of the last segment is removed from the URL.
                string parentPath = parentUrl.Remove(parentUrl.LastIndexOf(parentName, StringComparison.InvariantCulture), parentName.Length);
                Uri parentUri = new Uri(parentPath);

                IParentItem grandParentFolder = GetOrCreateParent(parentUri);

                // Segments keep their trailing slash and URL escaping, so both are stripped to
                // recover the display name.
                string folderName = Uri.UnescapeDataString(parentName.Trim('/'));
                IFolder f = new SubFolder(folderName, grandParentFolder);
                return f;
            }
            return ItemCache.GetItem(parent) as IParentItem;
        }

        public static string GetValidName(ItemTypeId typeId, IParentItem parent, string name)
        {
            int i = 1;
            // The name is sanitised once. Later candidates are built from the sanitised name
            // plus a counter.
            string generatedName = DataItemArgumentTester.SanitiseItemName(name, typeId, string.Empty);
            string baseName = generatedName;
            Uri uri = GetDestinationUri(parent, generatedName, typeId);

            IDataItem foundItem;
            // The counter goes up until no cached item has the same URL. For example, if "Run" is
            // taken, the names tried are Run with counter 1, then 2, and so on, using the resource
            // format.
            while (ItemCache.TryGetItem(uri, out foundItem))
            {
                generatedName = string.Format(Resources.ImportHelper_NameFormat, baseName, i++);
                uri = GetDestinationUri(parent, generatedName, typeId);
            }

            return generatedName;
        }

        internal static Uri GetDestinationUri(IParentItem parentItem, string name, ItemTypeId typeId)
        {
            // Despite the variable name, this is the file name: the item name plus the type's
            // extension.
            string extension = string.Format("{0}.{1}", name, ItemTypeInfoCollection.Types[typeId].Extension);
            string path = Path.Combine(parentItem.Url.AbsoluteUri, extension);
            return new Uri(path);
        }

        internal static string CreateFilter(IEnumerable<IImportPluginInfo> plugins, bool showAllTypes)
        {
            string filter = string.Empty;
            string allSupportedFormats = string.Format("{0}|", Resources.ImportHelper_AllSupportedTypes);

            foreach (IImportPluginInfo plugin in plugins)
            {
                string[] supportedExtensions = plugin.Extensions.ToArray();
                if (supportedExtensions.Length < 1)
                    continue;

                string ext = string.Empty;
                foreach (string pattern in supportedExtensions)
                {
                    string e = string.Format("{0};", pattern);
                    // add it to the "filter" this plugin supports
                    ext += e;
                    // and the combined string of all supported types
                    allSupportedFormats += e;
                }
                ext = ext.TrimEnd(';');
                // Each entry is "Name (*.a;*.b)|*.a;*.b|", which is the file-dialog filter syntax
                // of a description followed by patterns.
                string f = string.Format("{0} ({1})|{1}|", plugin.Name, ext);
                filter += f;
            }

            // we end up with filter = "format1 (*.ext1)|*.ext1|format2 (*.ext2)|*.ext2|"
            // and allSupportedFormats = "All supported formats|*.ext1;*.ext2;"
            // so we need to get rid of the last - or - and cat allSupportedFormats on the passed in filter
            allSupportedFormats = allSupportedFormats.TrimEnd(';');
            // A plugin with no extensions is skipped. If none contributes, the "all" entry is just
            // the label and a bar.
            allSupportedFormats += '|';
            filter = filter.TrimEnd('|');

            if (showAllTypes)
                filter = allSupportedFormats + filter;
            // and we get filter = "All supported formats|*.ext1;*.ext2|format1 (*.ext1)|*.ext1|format2 (*.ext2)|*.ext2"
            return filter;
        }

        internal static IEnumerable<IImportPluginInfo> GetPluginsForExtension(this IEnumerable<IImportPluginInfo> plugins, string extension)
        {
            // Matching is a case-insensitive suffix test. A plugin appears once for each extension
            // that matches, so results can repeat.
            return from plugin in plugins
                   from ext in plugin.Extensions
                   where ext.EndsWith(extension, StringComparison.InvariantCultureIgnoreCase)
                   select new { plugin, ext } into a
                   select a.plugin;
        }

        public static void RaiseImportEvent(object sender, ImportEventArgs e)
        {
            // The handler is copied to a local so a subscriber removed on another thread between
            // the null check and the call cannot cause a null invocation.
            var importEvent = ImportEvent;
            if (importEvent != null)
                importEvent(sender, e);
        }

        public static void RaiseProgressUpdateEvent(object sender, ProgressChangedEventArgs e)
        {
            // This uses the same local copy pattern as for the import event.
            var progressEvent = ProgressEvent;
            if (progressEvent != null)
                progressEvent(sender, e);
        }
    }
}
