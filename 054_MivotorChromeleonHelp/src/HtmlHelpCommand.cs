using System;

namespace Mivotor.Chromeleon.Help
{
    /// <summary>
    /// Tasks that can be directed to the Help viewer.
    /// </summary>
    public enum HtmlHelpCommand
    {
        /// <summary>Open a topic.</summary>
        HH_DISPLAY_TOPIC = 0,
        /// <summary>Open to Contents tab.</summary>
        HH_DISPLAY_TOC = 1,
        /// <summary>Open to Index tab.</summary>
        HH_DISPLAY_INDEX = 2,
        /// <summary>Open to Searchtab.</summary>
        HH_DISPLAY_SEARCH = 3,
        /// <summary>Open a topic by its context number.</summary>
        HH_HELP_CONTEXT = 15,
    }
}
