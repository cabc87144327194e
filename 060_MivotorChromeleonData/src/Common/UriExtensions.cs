// URL helpers of the data layer that no file declared (DataVaultUriDiscovery imports them with
// "using static UriExtensions" from this namespace).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace Mivotor.Chromeleon.Data.Common
{
    /// <summary>Item URL helpers of the data layer.</summary>
    public static class UriExtensions
    {
        /// <summary>The unescaped last path segment of the item URI, e.g. "Seq 1" for "cmdv://h/v/f/Seq%201".</summary>
        public static string ItemName(this Uri uri)
        {
            if (uri == null)
                throw new ArgumentNullException("uri");

            string last = uri.Segments.LastOrDefault() ?? string.Empty;
            return Uri.UnescapeDataString(last.TrimEnd('/'));
        }

        /// <summary>The URL of the data vault an item URL points into: scheme, host and first path segment, e.g. "cmdv://h/Vault" for "cmdv://h/Vault/F/Seq".</summary>
        public static Uri GetDataVaultUrl(this Uri itemUri)
        {
            if (itemUri == null)
                throw new ArgumentNullException("itemUri");

            string authority = itemUri.GetLeftPart(UriPartial.Authority);
            if (itemUri.Segments.Length < 2)
                return new Uri(authority);
            return new Uri(authority + "/" + itemUri.Segments[1].TrimEnd('/'));
        }

        /// <summary>
        /// The segments of an item URL, e.g. "chrom://h/Vault/F/Seq%201.seq/3.smp?42" gives
        /// h:DataSourceHost, Vault:DataSource, F:SubFolder, "Seq 1":Sequence, 3:Injection and
        /// transaction number 42 (the current version when the URL has no query; "?transaction=42" gives the same). A name keeps
        /// its extension and counts as a subfolder when no item type carries that extension.
        /// </summary>
        public static ItemUriComponents GetItemUriComponents(this Uri uri)
        {
            if (uri == null)
                throw new ArgumentNullException("uri");

            // the root's "chrom:" names no host: no segments
            var segments = new List<ItemUriSegment>();
            if (uri.Host.Length > 0)
                segments.Add(new ItemUriSegment(uri.Host, ItemTypeId.DataSourceHost));
            foreach (var segment in uri.Segments.Skip(1))
            {
                string name = Uri.UnescapeDataString(segment.TrimEnd('/'));
                var type = segments.Count == 1 ? ItemTypeId.DataSource : ItemTypeId.SubFolder;
                int dot = name.LastIndexOf('.');
                var info = segments.Count > 1 && dot >= 0 ? ItemTypeInfoCollection.Types.FromExtension(name.Substring(dot + 1)) : null;
                if (info != null)
                {
                    type = info.TypeId;
                    name = name.Substring(0, dot);
                }
                segments.Add(new ItemUriSegment(name, type));
            }

            // "?42", or "?transaction=42" as an old version's Url and the audit trail write it
            string query = uri.Query.TrimStart('?');
            query = query.Substring(query.IndexOf('=') + 1);
            return query.Length == 0
                ? new ItemUriComponents(segments)
                : new ItemUriComponents(segments, long.Parse(query, NumberStyles.Integer, CultureInfo.InvariantCulture));
        }

        /// <summary>The name of the data vault an item URL points into: its unescaped first path segment, e.g. "Vault" for "cmdv://h/Vault/F/Seq" (empty without path).</summary>
        public static string DataVaultName(this Uri itemUri)
        {
            if (itemUri == null)
                throw new ArgumentNullException("itemUri");

            return itemUri.Segments.Length < 2 ? string.Empty : Uri.UnescapeDataString(itemUri.Segments[1].TrimEnd('/'));
        }

        /// <summary>The unescaped last path segment with its extension, e.g. "Seq 1.seq" for "cmdv://h/v/f/Seq%201.seq".</summary>
        public static string ItemNameWithExtension(this Uri uri)
        {
            if (uri == null)
                throw new ArgumentNullException("uri");

            string last = uri.Segments.LastOrDefault() ?? string.Empty;
            return Uri.UnescapeDataString(last.TrimEnd('/'));
        }

        /// <summary>The URL of the parent item: the URL without its last path segment and query; null for a URL without path.</summary>
        public static Uri ParentUri(this Uri uri)
        {
            if (uri == null)
                throw new ArgumentNullException("uri");

            if (uri.Segments.Length < 2)
                return null;
            string path = string.Concat(uri.Segments.Take(uri.Segments.Length - 1)).TrimEnd('/');
            return new Uri(uri.GetLeftPart(UriPartial.Authority) + path);
        }

        /// <summary>The URL of a child item of the given name (with extension) below the URL, the name escaped as item URLs escape it.</summary>
        public static Uri CreateChildUri(this Uri uri, string childNameWithExtension)
        {
            if (uri == null)
                throw new ArgumentNullException("uri");
            if (childNameWithExtension == null)
                throw new ArgumentNullException("childNameWithExtension");

            string parent = uri.GetLeftPart(UriPartial.Path).TrimEnd('/');
            return new Uri(parent + "/" + Uri.EscapeDataString(childNameWithExtension));
        }

        /// <summary>
        /// The item name escaped for use as one path segment: '%' and the characters that would
        /// end or split a segment ('/', '\', '?', '#') are percent-encoded, everything else stays.
        /// </summary>
        public static string GetFriendlyEscapedItemName(string itemName)
        {
            if (itemName == null)
                throw new ArgumentNullException("itemName");

            return itemName.Replace("%", "%25").Replace("/", "%2F").Replace("\\", "%5C").Replace("?", "%3F").Replace("#", "%23");
        }
    }
}
