using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Windows.Forms;
using Mivotor.Chromeleon.ConsoleFramework.Properties;
using Mivotor.Chromeleon.Data;

namespace Mivotor.Chromeleon.ConsoleFramework
{
    /// <summary>
    /// The client's command line arguments as the console hands them to its objects (e.g. the data view's
    /// "open in Studio" feature): the data items named by their URIs, the channel to show, and the arguments
    /// that were not recognized. Written from its callers (015's ConsoleProxy, 038's DataViewConsoleObject).
    /// </summary>
    public class ParsedCommandLineArguments
    {
        private readonly List<Uri> m_UriList = new List<Uri>();
        private readonly List<string> m_UnknownArgumentsList = new List<string>();

        /// <summary>Whether the named data items are to be opened in the Studio.</summary>
        public bool OpenStudio { get; set; }

        /// <summary>The data items named on the command line.</summary>
        public IList<Uri> UriList
        {
            get { return m_UriList; }
        }

        /// <summary>The channel the Studio shows (empty or null: the sequence's preferred one).</summary>
        public string ChannelName { get; set; }

        /// <summary>The arguments that were not recognized.</summary>
        public IList<string> UnknownArgumentsList
        {
            get { return m_UnknownArgumentsList; }
        }

        /// <summary>The usage text of the command line, shown with the arguments that were not recognized.</summary>
        public string Usage { get; set; }

        /// <summary>
        /// Shows one message naming every argument that was not recognized.
        /// </summary>
        public void ShowCommandLineArgumentsParseErrors(IWin32Window owner)
        {
            if (m_UnknownArgumentsList.Count == 0)
                return;

            var text = string.Join(Environment.NewLine, m_UnknownArgumentsList.Select(argument =>
                string.Format(CultureInfo.CurrentCulture, Resources.UnknownCommandLineArgumentText, argument, Usage)));
            MessageBox.Show(owner, text, Application.ProductName, MessageBoxButtons.OK, MessageBoxIcon.Error);
        }

        /// <summary>
        /// The data items of the URIs, in their order; an item that cannot be found throws.
        /// </summary>
        public static IList<IDataItem> GetDataItemsFromUris(IEnumerable<Uri> uris)
        {
            if (uris == null)
                throw new ArgumentNullException("uris");

            return uris.Select(uri => ItemCache.GetItem(uri)).ToList();
        }
    }
}
