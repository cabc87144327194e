/*
 * Re-parses escaped markup held in text nodes into real XML nodes, and converts between the
 * XmlDocument and LINQ to XML models. ConvertTextNodes walks the tree recursively, and
 * ReplacementManager records each text node with a parsed fragment, applying every swap only after
 * the walk, since replacing children mid-loop would alter the ChildNodes collection being
 * enumerated. The conversion methods stream through an XmlWriter or XmlReader.
 */
namespace Mivotor.Common.Utilities
{
    using System;
    using System.Collections.Generic;
    using System.Xml;
    using System.Xml.Linq;

    public static class XmlHelper
    {
        public static void ConvertTextNodes( this  XmlDocument doc)
        {
            if (doc == null)
                throw new ArgumentNullException("doc");

            ReplacementManager replacementManager = new ReplacementManager(doc);
            // The document node is never a text node, so the null parent never reaches
            // NodeReplacement.
            ConvertTextNodes(null, doc, replacementManager);
            replacementManager.ReplaceAll();
        }

        private static void ConvertTextNodes(XmlNode parent, XmlNode node, ReplacementManager replacementManager)
        {
            if (node.NodeType == XmlNodeType.Text)
            {
                replacementManager.CreateReplacement(parent, node);
                return;
            }
            if (node.HasChildNodes)
            {
                foreach (XmlNode child in node.ChildNodes)
                {
                    ConvertTextNodes(node, child, replacementManager);
                }
            }
        }

        public static XDocument ToXDocument(this XmlNode node)
        {
            XDocument doc = new XDocument();
            // Disposing the writer before returning flushes the written node into doc.
            using (XmlWriter writer = doc.CreateWriter())
            {
                node.WriteTo(writer);
            }
            return doc;
        }

        public static XElement ToXElement(this XmlNode node)
        {
            // Root is null when the node wrote no element, such as a lone comment.
            return node.ToXDocument().Root;
        }

        public static XmlDocument ToXmlDocument(this XElement element)
        {
            using (XmlReader xmlReader = element.CreateReader())
            {
                XmlDocument xmlDocument = new XmlDocument();
                // Load consumes the reader as a whole document, so the element becomes its root.
                xmlDocument.Load(xmlReader);
                return xmlDocument;
            }
        }

        public static XmlDocument ToXmlDocument(this XDocument xDocument)
        {
            XmlDocument xmlDocument = new XmlDocument();
            using (XmlReader reader = xDocument.CreateReader())
            {
                xmlDocument.Load(reader);
            }
            return xmlDocument;
        }


        private class NodeReplacement
        {
            public NodeReplacement(XmlNode parent, XmlNode child, XmlNode replacement)
            {
                if (parent == null)
                    throw new ArgumentNullException("parent");
                if (child == null)
                    throw new ArgumentNullException("child");
                if (replacement == null)
                    throw new ArgumentNullException("replacement");

                Parent = parent;
                Child = child;
                Replacement = replacement;
            }

            public XmlNode Parent { get; set; }

            public XmlNode Child { get; set; }

            public XmlNode Replacement { get; set; }

            public void Replace()
            {
                Parent.ReplaceChild(Replacement, Child);
            }
        }

        private class ReplacementManager
        {
            /// <summary>
            /// Held in order of discovery, which is document order; ReplaceAll applies them in that
            /// order.
            /// </summary>
            private List<NodeReplacement> m_Replacements = new List<NodeReplacement>();

            public ReplacementManager(XmlDocument doc)
            {
                if (doc == null)
                    throw new ArgumentNullException("doc");

                Doc = doc;
            }

            public XmlDocument Doc { get; set; }

            public void CreateReplacement(XmlNode parent, XmlNode child)
            {
                // A node whose text is not well-formed markup, such as "a < b", throws
                // XmlException and is left unchanged with no replacement recorded.
                try
                {
                    // The fragment is created from the owning document because ReplaceChild
                    // rejects nodes from another document.
                    XmlDocumentFragment xmlDocumentFragment = Doc.CreateDocumentFragment();
                    // InnerText is unescaped text, so parsing it turns escaped tags into elements;
                    // plain text such as hello parses to an equal text node.
                    xmlDocumentFragment.InnerXml = child.InnerText;
                    m_Replacements.Add(new NodeReplacement(parent, child, xmlDocumentFragment));
                }
                catch (XmlException)
                {
                }
            }

            public void ReplaceAll()
            {
                // Each text node is swapped for its parsed fragment, so "&lt;b&gt;x&lt;/b&gt;"
                // becomes a real b element holding "x".
                m_Replacements.ForEach(item => item.Parent.ReplaceChild(item.Replacement, item.Child));
            }
        }
    }
}
