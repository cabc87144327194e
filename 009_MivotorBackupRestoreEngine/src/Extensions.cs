/*
 * Extension helpers for the restore engine that work on strings, URIs and XML nodes. The string
 * helper doubles braces for log message formatting. The URI helpers cut a URI's text at slash
 * positions. The XmlNode helpers read attributes of one element: required attributes throw
 * InvalidOperationException when absent, while optional ones yield null or false. The raw-data
 * lookup checks the node itself before searching its whole document by XPath.
 */
using System;
using System.Xml;

namespace Mivotor.BackupRestore.Engine
{
    public static class Extensions
    {
        /// <summary>
        /// Formatting any string with {} characters for use in log4net MessageFormatter.
        /// log4net can't handle the such character when generate the log message.
        /// </summary>
        public static string ClearCurlyBraces(this string input)
        {
            // Braces are doubled only when the first { comes before the first }; e.g. "x{0}"
            // becomes "x{{0}}", while "a}b{c" is returned unchanged.
            if (input.Contains("{") && input.Contains("}") &&
                input.IndexOf("{") < input.IndexOf("}"))
            {
                input = input.Replace("{", "{{");
                input = input.Replace("}", "}}");
            }
            return input;
        }	
		/// <summary>
        /// Take the path part of the data source
        /// </summary>
        public static string PathFromDataSource(this Uri url)
        {
            string Path;

            Path = url.ToString();
            Path = Path.Substring(Path.IndexOf("://", StringComparison.Ordinal) + 3);
            Path = Path.Substring(Path.IndexOf("/", StringComparison.Ordinal) + 1);
            return (Path);
        }

        /// <summary>
        /// Take the parent folder path of the data source.
        /// </summary>
        public static string GetRootUri(this Uri url)
		{
		    string Path = url.ToString();
		    Path = Path.Substring(0, Path.LastIndexOf("/", StringComparison.Ordinal) + 1);
		    return Path;
        }

        /// <summary>
        /// Name is required, so a missing attribute throws instead of returning null as the
        /// optional readers below do.
        /// </summary>
        public static string GetName(this XmlNode node)
        {
            if (node.Attributes["Name"] != null)
            {
                return node.Attributes["Name"].Value;
            }

            throw new InvalidOperationException("Xml node attribute \"Name\" is missing");
        }

        public static string GetFileName(this XmlNode node)
        {
            return node.Attributes["Filename"] == null ? null : node.Attributes["Filename"].Value;
        }

        public static string GetRawDataFileName(this XmlNode node)
        {
            return node.Attributes["RawDataFilename"] == null ? null : node.Attributes["RawDataFilename"].Value;
        }

        public static string GetRawDataFileId(this XmlNode node)
        {
            return node.Attributes["RawDataFileId"] == null ? null : node.Attributes["RawDataFileId"].Value;
        }

        public static string GetItemType(this XmlNode node)
        {
            return node.Attributes["ItemType"] == null ? null : node.Attributes["ItemType"].Value;
        }

        public static int GetId(this XmlNode node)
        {
            if (node.Attributes["Id"] != null)
            {
                // int.Parse throws FormatException or OverflowException when the Id is not a
                // number or does not fit in an int.
                return int.Parse(node.Attributes["Id"].Value);
            }

            throw new InvalidOperationException("Xml node attribute \"Id\" is missing");
        }

        /// <summary>
        /// The result only tells whether Url exists; a malformed value still makes the Uri
        /// constructor throw instead of returning false.
        /// </summary>
        public static bool TryGetUri(this XmlNode node, out Uri uri)
        {
            if (node.Attributes["Url"] != null)
            {
                uri = new Uri(node.Attributes["Url"].Value);
                return true;
            }

            uri = null;
            return false;
        }

        public static Uri GetUri(this XmlNode node)
        {
            if (node.Attributes["Url"] != null)
            {
                return new Uri(node.Attributes["Url"].Value);
            }

            throw new InvalidOperationException("Xml node attribute \"Url\" is missing");
        }

        public static bool IsHidden(this XmlNode node)
        {
            // Only the attribute's presence counts; its value, even "false", is never read.
            return node.Attributes["Hidden"] != null;
        }

        public static bool IsLinked(this XmlNode node)
        {
            return node.Attributes["LinkedObject"] != null;
        }

        public static XmlNode GetRawDataXmlNode(this XmlNode node, string fileId)
        {
            // A null fileId matches a node that has no RawDataFileId attribute. Otherwise the
            // XPath, starting with //, searches the whole owning document and not just this node's
            // subtree, and returns the first ChromeleonElement with that id, or null.
            if (node.GetRawDataFileId() == fileId)
            {
                return node;
            }

            string xpath = string.Format("//{0}[@{1}='{2}']", "ChromeleonElement", "RawDataFileId", fileId);
            return node.SelectSingleNode(xpath);
        }
    }
}
