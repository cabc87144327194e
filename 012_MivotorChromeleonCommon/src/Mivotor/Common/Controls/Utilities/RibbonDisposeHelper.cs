using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;

namespace Mivotor.Common.Controls.Utilities
{
    /// <summary>
    /// Remembers which tool strips and items a ribbon panel holds, so that exactly these can be disposed
    /// later, after the panel's strips were merged into (and may still stand in) another ribbon.
    /// </summary>
    public static class RibbonDisposeHelper
    {
        /// <summary>The tool strips of a panel and the items of each, as they stood when remembered.</summary>
        public class RibbonTabDescription
        {
            internal RibbonTabDescription(IEnumerable<KeyValuePair<ToolStrip, ToolStripItem[]>> strips)
            {
                Strips = strips.ToList();
            }

            internal IList<KeyValuePair<ToolStrip, ToolStripItem[]>> Strips { get; private set; }
        }

        /// <summary>Remembers the tool strips of a panel and their items.</summary>
        public static RibbonTabDescription MemorizeRibbonTabStructure(Control panel)
        {
            var strips = new List<KeyValuePair<ToolStrip, ToolStripItem[]>>();
            if (panel != null)
            {
                foreach (ToolStrip strip in panel.Controls.OfType<ToolStrip>())
                    strips.Add(new KeyValuePair<ToolStrip, ToolStripItem[]>(strip, strip.Items.Cast<ToolStripItem>().ToArray()));
            }
            return new RibbonTabDescription(strips);
        }

        /// <summary>Disposes the remembered items and strips, wherever they stand now.</summary>
        public static void DisposeRibbonItems(RibbonTabDescription description)
        {
            if (description == null)
                return;
            foreach (var strip in description.Strips)
            {
                foreach (ToolStripItem item in strip.Value)
                    item.Dispose();
                strip.Key.Dispose();
            }
        }
    }
}
