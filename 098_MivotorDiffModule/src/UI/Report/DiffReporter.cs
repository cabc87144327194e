using System.Linq;
using System.Xml.Linq;
using Mivotor.DiffModule.Engine;

namespace Mivotor.DiffModule.UI.Report
{
    /// <summary>Writes the differences of a document as XML (for reports).</summary>
    public static class DiffReporter
    {
        /// <summary>
        /// The document's unified tree as XML: an element a node with its name and state, and
        /// with <paramref name="withValues"/> its values in both versions. With
        /// <paramref name="onlyDifferences"/> unchanged nodes are left out.
        /// </summary>
        public static XElement GetXmlObject(IDiffDocument document, bool onlyDifferences, DiffOption diffOption, bool withValues)
        {
            return new XElement("Differences", new XAttribute("Comparison", document.ComparisonType), ToXml(document.Root, onlyDifferences, withValues));
        }

        private static XElement ToXml(DiffNode node, bool onlyDifferences, bool withValues)
        {
            var element = new XElement("Node", new XAttribute("Name", node.Name ?? string.Empty), new XAttribute("State", node.State));
            if (withValues)
            {
                if (node.OriginalValue != null)
                    element.Add(new XAttribute("Original", node.OriginalValue));
                if (node.ChangedValue != null)
                    element.Add(new XAttribute("Changed", node.ChangedValue));
            }
            element.Add(node.Children
                .Where(child => !onlyDifferences || child.State != DiffState.Unchanged)
                .Select(child => ToXml(child, onlyDifferences, withValues)));
            return element;
        }
    }
}
