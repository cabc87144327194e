// Written from the callers in 005 (InstanceController registers the host of a panel's address as a fixed host name)
// and named as 026's PanelList names it (a panel published in discovery, in this namespace): the address a panel
// is published under.
using System;

namespace Mivotor.Chromeleon.Discovery.Interfaces.Storage
{
    public class SinglePanelData
    {
        /// <summary>The scheme of the addresses of panels.</summary>
        public const string PanelScheme = "cm-panel";

        /// <summary>The host of the addresses of panels (no computer: a panel is published for the domain).</summary>
        public const string PanelHost = "panels";

        /// <summary>The address of the panel of the name (cm-panel://panels/name).</summary>
        public static string PanelAddress(string name)
        {
            return new UriBuilder(PanelScheme, PanelHost) { Path = name }.Uri.ToString();
        }
    }
}
