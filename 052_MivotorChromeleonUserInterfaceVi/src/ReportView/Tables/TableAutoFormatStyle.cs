/*
 * Builds named table auto-format styles from XML. Each style holds a name, a preview image and up
 * to nine area styles: header, body and footer, each with a general, first-column and
 * second-to-last-column variant. GetDefaultAutoFormatStyles loads the style file that sits next to
 * the executing assembly and passes every AutoFormatStyle element to CreateFromXmlNode.
 * CreateFromXmlNode reads the attributes, resolves the image through GetImage and hands each known
 * child element to TableAutoFormatAreaStyle.CreateFromXmlNode. A style that fails to parse is left
 * out, and its error messages are collected for the caller.
 */
#region using Directives

using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Globalization;
using System.Reflection;
using System.Xml;

using Mivotor.Common.Serialization.Cm6Legacy;

using Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.ReportView.Properties;

#endregion

namespace Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.ReportView.Tables
{
    /// <summary>
    ///     This class represents one table auto format style.
    /// </summary>
    public class TableAutoFormatStyle
    {
        #region private members

        /// <summary>
        /// Display name, taken from the "name" attribute in CreateFromXmlNode.
        /// </summary>
        private string m_Name;
        /// <summary>
        /// Preview image. After CreateFromXmlNode it is never null, because GetImage falls back to
        /// the built-in default resource.
        /// </summary>
        private Image m_Image;

        /// <summary>
        /// These nine area styles are filled only from child elements whose names match. An area
        /// with no such element stays null, so code reading these properties must allow for null.
        /// </summary>
        private TableAutoFormatAreaStyle m_HeaderStyle;
        private TableAutoFormatAreaStyle m_HeaderFirstColumnStyle;
        private TableAutoFormatAreaStyle m_HeaderSecondToLastColumnStyle;

        private TableAutoFormatAreaStyle m_BodyStyle;
        private TableAutoFormatAreaStyle m_BodyFirstColumnStyle;
        private TableAutoFormatAreaStyle m_BodySecondToLastColumnStyle;

        private TableAutoFormatAreaStyle m_FooterStyle;
        private TableAutoFormatAreaStyle m_FooterFirstColumnStyle;
        private TableAutoFormatAreaStyle m_FooterSecondToLastColumnStyle;

        #endregion

        #region public properties

        public string Name
        {
            get { return m_Name; }
            set { m_Name = value; }
        }

        public Image Image
        {
            get { return m_Image; }
            set { m_Image = value; }
        }

        internal TableAutoFormatAreaStyle HeaderStyle
        {
            get { return m_HeaderStyle; }
            set { m_HeaderStyle = value; }
        }

        internal TableAutoFormatAreaStyle HeaderFirstColumnStyle
        {
            get { return m_HeaderFirstColumnStyle; }
            set { m_HeaderFirstColumnStyle = value; }
        }

        internal TableAutoFormatAreaStyle HeaderSecondToLastColumnStyle
        {
            get { return m_HeaderSecondToLastColumnStyle; }
            set { m_HeaderSecondToLastColumnStyle = value; }
        }

        internal TableAutoFormatAreaStyle BodyStyle
        {
            get { return m_BodyStyle; }
            set { m_BodyStyle = value; }
        }

        internal TableAutoFormatAreaStyle BodyFirstColumnStyle
        {
            get { return m_BodyFirstColumnStyle; }
            set { m_BodyFirstColumnStyle = value; }
        }

        internal TableAutoFormatAreaStyle BodySecondToLastColumnStyle
        {
            get { return m_BodySecondToLastColumnStyle; }
            set { m_BodySecondToLastColumnStyle = value; }
        }

        internal TableAutoFormatAreaStyle FooterStyle
        {
            get { return m_FooterStyle; }
            set { m_FooterStyle = value; }
        }

        internal TableAutoFormatAreaStyle FooterFirstColumnStyle
        {
            get { return m_FooterFirstColumnStyle; }
            set { m_FooterFirstColumnStyle = value; }
        }

        internal TableAutoFormatAreaStyle FooterSecondToLastColumnStyle
        {
            get { return m_FooterSecondToLastColumnStyle; }
            set { m_FooterSecondToLastColumnStyle = value; }
        }

        #endregion

        #region private methods

        /// <summary>
        /// Resolves a preview image by name in a fixed order: first &lt;name&gt;.png and then
        /// &lt;name&gt;.bmp in the Images folder beside the executing assembly, then a resource of
        /// that name for the current UI culture. For example, "Blue" tries Images\Blue.png, then
        /// Images\Blue.bmp, then the resource "Blue". A null or empty name, a lookup that finds
        /// nothing, or any exception yields the default resource instead.
        /// </summary>
        private static Image GetImage(string name)
        {
            if (string.IsNullOrEmpty(name))
                return Properties.Resources.TableAutoFormat_01_Teal_FDG;
            
            // The catch below swallows every exception, so a missing folder, a damaged file or a
            // resource that is not an Image (the cast fails) only falls back to the default image.
            try
            {
                var installDir = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
                
                var imageDir = Path.Combine(installDir, "Images");
                
                var pngFile = Path.Combine(imageDir, name + ".png");
                // PNG is checked before BMP, so when both files exist the PNG is used.
                if (File.Exists(pngFile))
                    return Image.FromFile(pngFile);

                var bmpFile = Path.Combine(imageDir, name + ".bmp");
                if (File.Exists(bmpFile))
                    return Image.FromFile(bmpFile);
                
                // The resource lookup comes last, so a file in Images takes precedence over a
                // compiled-in image with the same name.
                var imageObj = Properties.Resources.ResourceManager.GetObject(name, CultureInfo.CurrentUICulture);
                if (imageObj != null)
                    return (Image)imageObj;
            }
            catch (Exception)
            {
            }

            return Properties.Resources.TableAutoFormat_01_Teal_FDG;
        }

        #endregion

        /// <summary>
        ///     Create a table auto format sytle from the provided xmlNode object.
        /// </summary>
        /// <param name="node">the xmlNode to read the table auto format style</param>
        /// <returns>the TableAutoFormatStyle stored in the xml node</returns>
        public static TableAutoFormatStyle CreateFromXmlNode(XmlNode node)
        {
            if (node == null)
                throw new ArgumentNullException("node");

            var tableAutoFormatStyle = new TableAutoFormatStyle();

            tableAutoFormatStyle.m_Name = ReadXmlUtilities.GetString(node, "name");
            // The image is resolved at once while parsing, so file and resource lookups happen for
            // every style that is read.
            tableAutoFormatStyle.m_Image = GetImage(ReadXmlUtilities.GetString(node, "image"));
            
            // Child elements are matched by exact, case-sensitive name, and any other node is
            // ignored. If a name appears twice, the later element overwrites the area style read
            // from the earlier one.
            foreach (XmlNode subNode in node)
            {
                switch (subNode.Name)
                {
                    case "Header":
                        tableAutoFormatStyle.m_HeaderStyle = TableAutoFormatAreaStyle.CreateFromXmlNode(subNode);
                        break;
                    case "HeaderFirstColumn":
                        tableAutoFormatStyle.m_HeaderFirstColumnStyle =
                            TableAutoFormatAreaStyle.CreateFromXmlNode(subNode);
                        break;
                    case "HeaderSecondToLastColumn":
                        tableAutoFormatStyle.m_HeaderSecondToLastColumnStyle =
                            TableAutoFormatAreaStyle.CreateFromXmlNode(subNode);
                        break;
                    case "Body":
                        tableAutoFormatStyle.m_BodyStyle = TableAutoFormatAreaStyle.CreateFromXmlNode(subNode);
                        break;
                    case "BodyFirstColumn":
                        tableAutoFormatStyle.m_BodyFirstColumnStyle = TableAutoFormatAreaStyle.CreateFromXmlNode(subNode);
                        break;
                    case "BodySecondToLastColumn":
                        tableAutoFormatStyle.m_BodySecondToLastColumnStyle =
                            TableAutoFormatAreaStyle.CreateFromXmlNode(subNode);
                        break;
                    case "Footer":
                        tableAutoFormatStyle.m_FooterStyle = TableAutoFormatAreaStyle.CreateFromXmlNode(subNode);
                        break;
                    case "FooterFirstColumn":
                        tableAutoFormatStyle.m_FooterFirstColumnStyle =
                            TableAutoFormatAreaStyle.CreateFromXmlNode(subNode);
                        break;
                    case "FooterSecondToLastColumn":
                        tableAutoFormatStyle.m_FooterSecondToLastColumnStyle =
                            TableAutoFormatAreaStyle.CreateFromXmlNode(subNode);
                        break;
                }
            }

            return tableAutoFormatStyle;
        }

        /// <summary>
        ///     Create a collection of default auto format styles from the installtion directory.
        /// </summary>
        /// <param name="error">a string describing any occuring errors, when styles are read</param>
        /// <returns>the created collection of default auto format styles</returns>
        public static IEnumerable<TableAutoFormatStyle> GetDefaultAutoFormatStyles(out string error)
        {
            var defaultAutoFormatStyles = new List<TableAutoFormatStyle>();

            var doc = new XmlDocument();
            var installDir = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
            // The file is loaded outside any try block, so a missing or malformed
            // ReportTables.AutoFormat file throws to the caller instead of being reported through
            // error.
            doc.Load(Path.Combine(installDir, "ReportTables.AutoFormat"));
            // Matches only a document element named AutoFormatStyles. Without one, an empty list
            // and an empty error string are returned.
            var root = doc.SelectSingleNode("AutoFormatStyles");
            error = string.Empty;
            if (root != null)
            {
                foreach (XmlNode rootNode in root)
                {
                    if (rootNode.Name == "AutoFormatStyle")
                    {
                        // A style that throws is skipped and the loop continues, so one bad entry
                        // does not drop the others.
                        try
                        {
                            var style = CreateFromXmlNode(rootNode);
                            defaultAutoFormatStyles.Add(style);
                        }
                        catch (Exception ex)
                        {
                            // Appends the outer message and then each nested inner message, each
                            // indented four spaces and ending in a newline. For example, an outer
                            // "A" with inner "B" adds "A\n    B\n".
                            error += ex.Message + "\n";
                            while (ex.InnerException != null)
                            {
                                ex = ex.InnerException;
                                error += "    " + ex.Message + "\n";
                            }
                        }
                    }
                }
            }

            return defaultAutoFormatStyles;
        }
    }
}
