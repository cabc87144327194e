/*
 * Builds an HTML report as a tree of nodes and then writes it out as one string or one file.
 * HtmlGenerator is the root html element, and every node created through the Add methods takes the
 * same generator, whose ConvertHtmlText escapes text for markup. There are three kinds of node:
 * elements with a name, attributes and children; text-only nodes with no name; and raw nodes whose
 * value is pasted into the output as it stands, used for styles, bars and charts. Callers build
 * the tree from the top down, then call Save or AddHtmlTo, which walks it depth-first in insertion
 * order and decides how each node is written.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml;
using System.Text;


namespace Mivotor.Chromeleon.Common.Report
{
    /// <summary>
    /// One node of the report tree; the root HtmlGenerator derives from it, so the same Add methods
    /// work at every level.
    /// </summary>
    public class HtmlNode
    {
        /// <summary>
        /// Shared escaper for text and attribute values; children copy it from their parent's
        /// Generator when they are created.
        /// </summary>
        HtmlGenerator m_HtmlGenerator;
        /// <summary>
        /// Tag name; null or empty marks a text-only node, which renders as escaped text with no
        /// tag.
        /// </summary>
        string m_Name;
        /// <summary>
        /// When true, m_Value is raw markup written unchanged and the name, attributes and children
        /// are ignored at render time.
        /// </summary>
        bool m_HtmlCode;
        string m_Value;
        /// <summary>
        /// Created lazily on the first accepted attribute, so null means no attributes, which
        /// AddHtmlTo uses in its empty-node test.
        /// </summary>
        Dictionary<string,string> m_Attributes;
        /// <summary>
        /// Created lazily by AddNode(HtmlNode); null and empty both mean no children.
        /// </summary>
        List<HtmlNode> m_SubNodes;

        /// <summary>
        /// Floor in pixels for bar heights in AddBarChart, so the smallest value still shows a
        /// visible bar instead of zero height.
        /// </summary>
        double m_MinimumHeight = 1;

        /// <summary>
        /// Leaves the generator null; it is used for the root and for raw nodes, whose rendering
        /// returns before Generator is needed, so a raw node must keep m_HtmlCode set.
        /// </summary>
        internal HtmlNode(string name)
        {
            m_Name = name;
        }

        /// <summary>
        /// Children must have a generator, because rendering them as text or attributes calls
        /// Generator.ConvertHtmlText.
        /// </summary>
        internal HtmlNode(string name, HtmlGenerator generator)
        {
            if (generator == null)
                throw new ArgumentNullException("generator");
            m_Name = name;
            m_HtmlGenerator = generator;
        }
        /// <summary>
        /// The additional argument is not stored; the result is the same as the two-argument
        /// constructor.
        /// </summary>
        internal HtmlNode(string name, string additional, HtmlGenerator generator)
        {
            if (generator == null)
                throw new ArgumentNullException("generator");
            m_Name = name;
            m_HtmlGenerator = generator;
        }

        public virtual HtmlGenerator Generator
        {
            get
            {
                return m_HtmlGenerator;
            }
        }

        public string Name
        {
            get
            {
                return m_Name;
            }
        }
        public string Value
        {
            get
            {
                return m_Value;
            }
            set
            {
                m_Value = value;
            }
        }
        public bool IsHtmlNode
        {
            get
            {
                return m_HtmlCode;
            }
        }
        /// <summary>
        /// Text-only nodes are made by AddTextNode, which passes a null name.
        /// </summary>
        public bool IsOnlyTextNode
        {
            get
            {
                return string.IsNullOrEmpty(m_Name);
            }
        }
        /// <summary>
        /// Reports 0 while the list has not been created, so callers need not check for null.
        /// </summary>
        public int SubNodeCount
        {
            get
            {
                return m_SubNodes == null ? 0 : m_SubNodes.Count;
            }
        }

        /// <summary>
        /// ConvertHtmlText escapes markup characters, and the added quote replacement keeps a value
        /// from closing the double-quoted attribute it is written into.
        /// </summary>
        private string EncodeAttributeText(string s)
        {
            return Generator.ConvertHtmlText(s).Replace("\"", "&quot;");
        }

        /// <summary>
        /// Appends a prebuilt child; the public AddNode overloads create the child first and then
        /// call this, so child order is output order.
        /// </summary>
        private void AddNode(HtmlNode node)
        {
            if (m_SubNodes == null)
                m_SubNodes = new List<HtmlNode>();
            m_SubNodes.Add(node);
        }

        /// <summary>
        /// Adds only line breaks to the output; block tags get one newline before them and headings
        /// h1 to h4 get two, which leaves a blank line above each heading.
        /// </summary>
        private void AddNewlineBeforeTag(StringBuilder html)
        {
            if (IsOnlyTextNode)
                return;
            switch (m_Name)
            {
                case "head":
                case "body":
                case "p":
                case "table":
                    html.Append("\n");
                    break;
                case "h1":
                case "h2":
                case "h3":
                case "h4":
                    html.Append("\n\n");
                    break;
            }
        }

        /// <summary>
        /// Puts a newline after the closing or self-closing tag of block and table elements; inline
        /// tags such as b, i and a get none.
        /// </summary>
        private void AddNewlineAfterTag(StringBuilder html)
        {
            if (IsOnlyTextNode)
                return;
            switch (m_Name)
            {
                case "head":
                case "title":
                case "style":
                case "body":
                case "br":
                case "p":
                case "table":
                case "tr":
                case "td":
                case "h1":
                case "h2":
                case "h3":
                case "h4":
                    html.Append("\n");
                    break;
            }
        }

        /// <summary>
        /// Names tags that are dropped entirely when they have no value, attributes or children,
        /// for example an empty b made by AddLabelAndValue with an empty string.
        /// </summary>
        private bool SkipThisNodeIfEmpty()
        {
            if (IsOnlyTextNode)
                return true;
            switch (m_Name)
            {
                case "b":
                case "i":
                case "u":
                case "title":
                case "style":
                case "ul":
                    return true;
            }
            return false;
        }


        /// <summary>
        /// Text-only nodes and empty names are ignored; a repeated name replaces the earlier value,
        /// so an element never carries the same attribute twice.
        /// </summary>
        public void AddAttribute(string name, string value)
        {
            if (IsOnlyTextNode)
                return;
            if (string.IsNullOrEmpty(name))
                return;
            if (m_Attributes == null)
                m_Attributes = new Dictionary<string, string>();
            m_Attributes[name] = value;
        }

        /// <summary>
        /// Formats with the invariant culture so numeric attributes such as border or colspan never
        /// pick up culture-specific characters.
        /// </summary>
        public void AddAttribute(string name, int value)
        {
            AddAttribute(name, value.ToString(System.Globalization.CultureInfo.InvariantCulture));
        }


        /// <summary>
        /// A br with no value and no children renders self-closed as &lt;br/&gt; followed by a
        /// newline.
        /// </summary>
        public void AddNewLine()
        {
            AddNode("br");
        }

        /// <summary>
        /// Creates a child that shares this node's generator and returns it, so callers can keep
        /// adding content below it.
        /// </summary>
        public HtmlNode AddNode(string name, string text)
        {
            HtmlNode node = new HtmlNode(name, Generator);
            node.Value = text;
            AddNode(node);
            return node;
        }
        /// <summary>
        /// The number becomes the node's text using the current culture, unlike AddAttribute(int),
        /// which uses the invariant culture.
        /// </summary>
        public HtmlNode AddNode(string name, int value)
        {
            HtmlNode node = new HtmlNode(name, Generator);
            node.Value = value.ToString(System.Globalization.CultureInfo.CurrentCulture);
            AddNode(node);
            return node;
        }

        public HtmlNode AddNode(string name)
        {
            return AddNode(name, null);
        }

        public HtmlNode AddNodeWithAttribute(string name, string text, string attributeName, string attributeValue)
        {
            HtmlNode node = new HtmlNode(name, Generator);
            node.Value = text;
            node.AddAttribute(attributeName, attributeValue);
            AddNode(node);
            return node;
        }

        /// <summary>
        /// Creates an empty text node with a null name; it can be filled later through its Value
        /// property.
        /// </summary>
        public HtmlNode AddTextNode()
        {
            return AddNode(null, null);
        }

        public HtmlNode AddTextNode(string text)
        {
            return AddNode(null, text);
        }

        /// <summary>
        /// Adds the localized yes or no word as plain text; GetValue_YesNo chooses the same word.
        /// </summary>
        internal void AddTextNode_YesNo(bool value)
        {
            string str = value ? ReportResources.Yes : ReportResources.No;
            AddTextNode(str);
        }

        public HtmlNode AddTable()
        {
            HtmlNode node = new HtmlNode("table", Generator);
            AddNode(node);
            return node;
        }

        /// <summary>
        /// Attaches the border attribute after the table is added; the order does not matter,
        /// because attributes are read only at render time.
        /// </summary>
        public HtmlNode AddTable(int border)
        {
            HtmlNode node = new HtmlNode("table", Generator);
            AddNode(node);
            node.AddAttribute("border", border);
            return node;
        }

        public HtmlNode AddTableRow()
        {
            HtmlNode node = new HtmlNode("tr", Generator);
            AddNode(node);
            return node;
        }
        /// <summary>
        /// Fills a row with a single cell that spans columnsCount columns and holds the no-data
        /// resource text, for example spanning 4 columns in a table with 4 headers.
        /// </summary>
        public static void AddTableRowNoData(HtmlNode table, int columnsCount)
        {
            HtmlNode row = table.AddTableRow();
            row.AddTableCell(ReportResources.HTML_NONE_DOT, columnsCount, 1);
        }

        public HtmlNode AddTableHeaderCell()
        {
            HtmlNode node = new HtmlNode("th", Generator);
            AddNode(node);
            return node;
        }

        public HtmlNode AddTableHeaderCell(string content)
        {
            HtmlNode node = new HtmlNode("th", Generator);
            AddNode(node);
            node.AddTextNode(content);
            return node;
        }

        /// <summary>
        /// Spans of 1 or less add no attribute, because 1 is the HTML default; content is added as
        /// an escaped text child.
        /// </summary>
        public HtmlNode AddTableHeaderCell(string content, int colspan, int rowspan)
        {
            HtmlNode node = new HtmlNode("th", Generator);
            AddNode(node);
            if (colspan > 1)
                node.AddAttribute("colspan", colspan);
            if (rowspan > 1)
                node.AddAttribute("rowspan", rowspan);
            node.AddTextNode(content);
            return node;
        }

        public HtmlNode AddTableCell()
        {
            HtmlNode node = new HtmlNode("td", Generator);
            AddNode(node);
            return node;
        }

        /// <summary>
        /// Any align other than the empty string is written as an attribute.
        /// </summary>
        public HtmlNode AddTableCell(string content, string align)
        {
            HtmlNode node = AddTableCell(content);
            if (align != String.Empty)
            {
                node.AddAttribute("align", align);
            }
            return node;
        }

        /// <summary>
        /// Empty content leaves a childless td, which renders self-closed as &lt;td/&gt; because td
        /// is not in the skip-if-empty list.
        /// </summary>
        public HtmlNode AddTableCell(string content)
        {
            HtmlNode node = new HtmlNode("td", Generator);
            AddNode(node);
            if (!String.IsNullOrEmpty(content))
            {
                node.AddTextNode(content);
            }
            return node;
        }

        /// <summary>
        /// The cell holds one link whose href is '#' plus the given value, pointing to an anchor in
        /// the same page; the link text is added only when content is not empty.
        /// </summary>
        public HtmlNode AddTableCellWithHref(string content, string attributeValue)
        {
            HtmlNode link = new HtmlNode("a", Generator);
            link.AddAttribute("href", '#' + attributeValue);

            HtmlNode node = new HtmlNode("td", Generator);
            AddNode(node);

            node.AddNode(link);

            if (!String.IsNullOrEmpty(content))
            {
                link.AddTextNode(content);
            }
            return node;
        }

        /// <summary>
        /// Follows the same span rules as the header-cell overload, but creates td and omits the
        /// text child when content is empty.
        /// </summary>
        public HtmlNode AddTableCell(string content, int colspan, int rowspan)
        {
            HtmlNode node = new HtmlNode("td", Generator);
            AddNode(node);
            if (colspan > 1)
                node.AddAttribute("colspan", colspan);
            if (rowspan > 1)
                node.AddAttribute("rowspan", rowspan);
            if (!String.IsNullOrEmpty(content))
                node.AddTextNode(content);
            return node;
        }

        /// <summary>
        /// Both parts use the current culture, giving the short date, a comma and the long time.
        /// </summary>
        public HtmlNode AddTableCell(DateTime time)
        {
            return AddTableCell(time.ToShortDateString()+", "+ time.ToLongTimeString());
        }
        /// <summary>
        /// A missing time gives an empty cell instead of a formatted value.
        /// </summary>
        public HtmlNode AddTableCell(DateTime? time)
        {
            if (!time.HasValue)
                return AddTableCell();
            return AddTableCell(time.Value);
        }

        /// <summary>
        /// Builds a header cell as raw markup, so it bypasses the element renderer; the tip text is
        /// escaped for the title attribute and the displayed text is escaped as content.
        /// </summary>
        public HtmlNode AddTableCellWithTip(string displayedValue, string tipValue)
        {
            HtmlNode node = new HtmlNode("");
            node.m_HtmlCode = true;
            node.m_Value = "<th>";
            if (!String.IsNullOrEmpty(tipValue))
                node.m_Value += "<div width=\"8\" align=\"center\" title=\"" + EncodeAttributeText(tipValue) + "\">";
            if (!String.IsNullOrEmpty(displayedValue))
                node.m_Value += Generator.ConvertHtmlText(displayedValue);
            node.m_Value += "</th>";
            AddNode(node);
            return node;
        }

        public void AddLabel(string label)
        {
            AddLabel(label, true);
        }
        /// <summary>
        /// Writes "label: " as text with no value after it; a null label adds nothing but the
        /// optional line break.
        /// </summary>
        public void AddLabel(string label, bool newLine)
        {
            if (label != null)
            {
                AddTextNode(label + ": ");
            }
            if (newLine)
                AddNewLine();
        }

        public void AddLabelAndValue(string label, string value)
        {
            AddLabelAndValue(label, value, newLine:true);
        }
        /// <summary>
        /// The value goes into a bold child, so when value is the empty string the b element is
        /// skipped at render time and only the label appears.
        /// </summary>
        public void AddLabelAndValue(string label, string value, bool newLine)
        {
            if (label != null)
            {
                AddTextNode(label + ": ");
            }
            if (value != null)
            {
                AddNode("b", value);
            }
            if (newLine)
                AddNewLine();
        }

        public void AddLabelAndValue(string label, int value)
        {
            AddLabelAndValue(label, value, newLine: true);
        }
        public void AddLabelAndValue(string label, int value, bool newLine)
        {
            if (label != null)
            {
                AddTextNode(label + ": ");
            }
            AddNode("b", value.ToString(System.Globalization.CultureInfo.CurrentCulture));
            if (newLine)
                AddNewLine();
        }

        public void AddLabelAndValue(string label, Uri value)
        {
            AddLabelAndValue(label, value, newLine: true);
        }
        /// <summary>
        /// A null Uri goes through the string overload with an empty value, which leaves the label
        /// with nothing after it.
        /// </summary>
        public void AddLabelAndValue(string label, Uri value, bool newLine)
        {
            if (value == null)
            {
                AddLabelAndValue(label, string.Empty, newLine);
            }
            else
            {
                AddLabelAndValue(label, value.ToString(), newLine);
            }
        }

        public void AddLabelAndValue_EnabledDisabled(string label, bool value)
        {
            AddLabelAndValue_EnabledDisabled(label, value, true);
        }
        /// <summary>
        /// Shows the localized enabled or disabled text in bold after the label.
        /// </summary>
        public void AddLabelAndValue_EnabledDisabled(string label, bool value, bool newLine)
        {
            string str = value ? ReportResources.HTML_ENABLED : ReportResources.HTML_DISABLED;
            AddLabelAndValue(label, str, newLine);
        }

        public void AddLabelAndValue_YesNo(string label, bool value)
        {
            AddLabelAndValue_YesNo(label, value, true);
        }
        public void AddLabelAndValue_YesNo(string label, bool value, bool newLine)
        {
            string str = GetValue_YesNo(value);
            AddLabelAndValue(label, str, newLine);
        }
        public static string GetValue_YesNo(bool value)
        {
            return value ? ReportResources.Yes : ReportResources.No;
        }

        public void AddValue(string value)
        {
            AddValue(value, true);
        }
        /// <summary>
        /// A null or empty value makes an empty b, which is dropped when rendered, so only the
        /// optional line break shows.
        /// </summary>
        public void AddValue(string value, bool newLine)
        {
            AddNode("b", value);
            if (newLine)
                AddNewLine();
        }

        public void AddValueWithHref(string value, string hrefValue)
        {
            AddValueWithHref(value, true, hrefValue);
        }
        /// <summary>
        /// Wraps the bold value in a link to an in-page anchor named hrefValue, then adds the link
        /// to this node.
        /// </summary>
        public void AddValueWithHref(string value, bool newLine, string hrefValue)
        {
            HtmlNode link = new HtmlNode("a", Generator);
            link.AddAttribute("href", '#' + hrefValue);
            link.AddNode("b", value);
            AddNode(link);
            if (newLine)
                AddNewLine();
        }

        /// <summary>
        /// Adds the style block that AddBar and AddBarChart output depends on: the styleGraph and
        /// styleGraphInner table classes and the chart div class; it is usually added once near the
        /// top of the page.
        /// </summary>
        public void AddBarChartStyle()
        {
            HtmlNode node = new HtmlNode("");
            node.m_HtmlCode = true;
            node.m_Value = "<style type=\"text/css\">\n";
            node.m_Value += "// styles for tables with class \"styleGraph\"\n";
            node.m_Value += "table.styleGraph table\n";
            node.m_Value += "{\n";
            node.m_Value += "  border: 0px solid #000000;\n";
            node.m_Value += "  background-color: white;\n";
            node.m_Value += "  cellpadding: 0px;\n";
            node.m_Value += "  cellspacing: 0px;\n";
            node.m_Value += "}\n";
            node.m_Value += "table.styleGraph td\n";
            node.m_Value += "{\n";
            node.m_Value += "  font: 10px sans-serif;\n";
            node.m_Value += "  border: 0px solid #000000;\n";
            node.m_Value += "  background-color: white;\n";
            node.m_Value += "  vertical-align:bottom;\n";
            node.m_Value += "  cellpadding: 0px;\n";
            node.m_Value += "  cellspacing: 0px;\n";
            node.m_Value += "}\n";
            node.m_Value += "// styles for tables with class \"styleGraphInner\"\n";
            node.m_Value += "table.styleGraphInner table\n";
            node.m_Value += "{\n";
            node.m_Value += "  border: 0px solid #000000;\n";
            node.m_Value += "  background-color: white;\n";
            node.m_Value += "  cellpadding: 0px;\n";
            node.m_Value += "  cellspacing: 0px;\n";
            node.m_Value += "}\n";
            node.m_Value += "table.styleGraphInner td\n";
            node.m_Value += "{\n";
            node.m_Value += "  font: 10px sans-serif;\n";
            node.m_Value += "  border: 0px solid #000000;\n";
            node.m_Value += "  background-color: #80a0ff;\n";
            node.m_Value += "  vertical-align:bottom;\n";
            node.m_Value += "  cellpadding: 0px;\n";
            node.m_Value += "  cellspacing: 0px;\n";
            node.m_Value += "}\n\n";
            node.m_Value += ".chart div {\n";
            node.m_Value += "  color: #000080;\n";
            node.m_Value += "  text-align: top;\n";
            node.m_Value += "  vertical-align:middle;\n";
            node.m_Value += "  padding-right: 3px;\n";
            node.m_Value += "  margin-right: 1px;\n";
            node.m_Value += "  padding-left: 3px;\n";
            node.m_Value += "  margin-left: 1px;\n";
            node.m_Value += "}\n";
            node.m_Value += "</style>  \n";
            AddNode(node);
        }

        /// <summary>
        /// Draws one horizontal bar whose width is 90 percent times score divided by maximum,
        /// labelled with the score. For example, score 45, maximum 50 and no threshold give
        /// threshold 50; 45 is at least 40, so the warning colour is chosen, and the width is 81%.
        /// </summary>
        public void AddBar(double score, double maximum, double? threshold = null)
        {
            HtmlNode node = new HtmlNode("");
            node.m_HtmlCode = true;
            double score1 = score;
            // The score is capped only for the width, so a score of 60 with maximum 50 draws a 90%
            // bar but still prints 60.00.
            if (score1 >= maximum)
            {
                score1 = maximum;
            }

            string color = "#FFCC99"; //default: below 80% of threshold
            // With no threshold given, the maximum serves as the pass mark, so the pass colour is
            // reached only when the score reaches the maximum.
            if (!threshold.HasValue)
            {
                threshold = maximum; //display only error limit
            }
            if (score >= threshold * 0.8 && threshold != null)
            {
                color = "#FFF2A9"; //warning: => 80% of threshold
            }
            if (score >= threshold && threshold != null)
            {
                color = "#CCFF66"; //pass: => threshold
            }

            node.m_Value = "  <div class=\"chart\">\n";
            // The width uses the current culture with no decimals, while the label always has two
            // decimals with a dot.
            node.m_Value += "    <div style=\"background-color:" + color + ";width:" + (90 * score1 / maximum).ToString("F0") + "%;\">" + score.ToString("F2", System.Globalization.CultureInfo.InvariantCulture) + "</div>\n";
            node.m_Value += "  </div>\n";
            AddNode(node);
        }

        /// <summary>
        /// Draws a vertical bar chart with one column per y value; the inner table's height is
        /// scaled from min to max over 20 pixels. The chart has a max label at the top, a min label
        /// at the bottom and 1-based column numbers below. Nothing is added when the lists are
        /// empty, their lengths differ or every y value is null.
        /// </summary>
        public void AddBarChart(List<string> xValues, List<double?> yValues)
        {
            HtmlNode node = new HtmlNode("");
            node.m_HtmlCode = true;
            if ((xValues.Count == 0) || (xValues.Count != yValues.Count))
            {
                return;
            }
            double min = 0;
            double max = 0;
            bool hasValue = false;
            // Seeds min and max from the first non-null value, so the result does not depend on a
            // starting guess such as zero.
            foreach (var value in yValues)
            {
                if (value != null)
                {
                    min = (double)value;
                    max = (double)value;
                    hasValue = true;
                    break;
                }
            }
            if (!hasValue)
            {
                return;
            }
            // Null entries stay out of the range, so [2, null, 6] gives min 2 and max 6.
            foreach (var value in yValues)
            {
                if (value != null)
                {
                    if ((value > max) && (value != null))
                    {
                        max = (double)value;
                    }
                    if ((value < min) && (value != null))
                    {
                        min = (double)value;
                    }
                }
            }
            // When all values are equal, max is raised slightly so the height division below never
            // divides by zero; each bar then gets height 0 and is raised to the minimum.
            if (min == max)
            {
                max += 0.01;
            }
            node.m_Value = "<table class=\"styleGraph\" style=\"align:center;\" border=\"0\" bordercolor=\"#FFFFFF\" cellpadding=\"0\" cellspacing=\"0\">\n";
            node.m_Value += "  <tr><td></td></tr>\n";
            node.m_Value += "  <tr>\n";
            node.m_Value += "    <td height=\"5\" width=\"60\" valign=\"bottom\"><div align=\"right\">" + max.ToString("F2", System.Globalization.CultureInfo.InvariantCulture) + "</div></td>\n";
            node.m_Value += "    <td width=\"5\"></td>\n";
            // The column width grows with the number of digits in the count: 3 values give 8 + 1*4
            // = 12 and 12 values give 8 + 2*4 = 16.
            string width = (8 + yValues.Count.ToString("F0").Length * 4).ToString("F0");
            for (int row = 0; row < yValues.Count; row++)
            {
                node.m_Value += "    <td width=\"" + width + "\" rowspan=\"2\" valign=\"bottom\">\n";
                if (yValues[row] != null)
                {
                    // The tooltip shows the x label and the value to two decimals; it is added
                    // only for non-null values.
                    node.m_Value += "    <div align=\"center\" title=\"" + EncodeAttributeText(xValues[row]) + " : " + ((double)yValues[row]).ToString("F2", System.Globalization.CultureInfo.InvariantCulture) + "\">\n";
                }
                node.m_Value += "        <table class=\"styleGraph\" width=\"" + width + "\" height=\"22\" border=\"0\" bordercolor=\"#FFFFFF\" cellpadding=\"0\" cellspacing=\"0\">\n";
                node.m_Value += "          <tr>\n";
                node.m_Value += "            <td width=\"80%\" valign=\"bottom\" >\n";
                if (xValues[row] != null)
                {
                    if (yValues[row] != null)
                    {
                        // Scales into 0 to 20 pixels: with min 2 and max 6, value 6 gives 20 and
                        // value 4 gives 10.
                        double height = 20 * ((double)yValues[row] - min) / (max - min);
                        // The lowest value computes to 0, so it is raised to m_MinimumHeight to
                        // stay visible.
                        if (height <= m_MinimumHeight)
                            height = m_MinimumHeight;
                        node.m_Value += "          <table class=\"styleGraphInner\" width=\"90%\" height=\"" + height.ToString("F2", System.Globalization.CultureInfo.InvariantCulture) + "\" border=\"0\" align=\"center\" bordercolor=\"#3366CC\" bgcolor=\"#3366CC\">\n";
                        node.m_Value += "                <tr>\n";
                        node.m_Value += "                  <td></td>\n";
                        node.m_Value += "                </tr>\n";
                        node.m_Value += "              </table>\n";
                    }
                }
                node.m_Value += "           </td>\n";
                node.m_Value += "          </tr>\n";
                node.m_Value += "        </table>\n";
                node.m_Value += "      </div>\n";
                node.m_Value += "    </td>\n";
            }
            node.m_Value += "  </tr>\n";
            node.m_Value += "  <tr>\n";
            node.m_Value += "    <td height=\"5\" width=\"60\" valign=\"bottom\"><div align=\"right\">" + min.ToString("F2", System.Globalization.CultureInfo.InvariantCulture) + "</div></td>\n";
            node.m_Value += "  <tr>\n";
            node.m_Value += "  <tr>\n";
            node.m_Value += "    <td width=\"60\"></td>\n";
            node.m_Value += "    <td width=\"5\"></td>\n";
            // The label row numbers each column from 1; a null value shows "-" with the tooltip
            // "not tested" and no bar.
            for (int row = 0; row < yValues.Count; row++)
            {
                if (yValues[row] != null)
                {
                    node.m_Value += "    <td><div width=\"8\" align=\"center\" title=\"" + EncodeAttributeText(xValues[row]) + " : " + ((double)yValues[row]).ToString("F2", System.Globalization.CultureInfo.InvariantCulture) + "\">" + (row + 1) + "</div></td>\n";
                }
                else
                {
                    node.m_Value += "    <td><div width=\"8\" align=\"center\" title=\"not tested\">-</div></td>\n";
                }
            }
            node.m_Value += "  </tr>\n";
            node.m_Value += "  <tr><td></td></tr>\n";
            node.m_Value += "</table>\n";
            AddNode(node);
        }

        /// <summary>
        /// Renders this node and its subtree into html, checking the cases in order: raw markup,
        /// escaped text, skipped empty element, self-closed tag, or full tag with value then
        /// children. For example, b with value "x&lt;y" gives &lt;b&gt;x&amp;lt;y&lt;/b&gt;.
        /// </summary>
        public virtual void AddHtmlTo(StringBuilder html)
        {
            if (html == null)
            {
                throw new ArgumentNullException("html");
            }
            // Raw nodes are written before any use of Generator, which is why nodes built with the
            // one-argument constructor render without one.
            if (IsHtmlNode)
            {
                html.Append(m_Value);
                return;
            }
            // A text node with a null or empty value writes nothing, because ConvertHtmlText
            // returns the empty string.
            if (IsOnlyTextNode)
            {
                html.Append(Generator.ConvertHtmlText(m_Value));
                return;
            }
            // Only tags listed in SkipThisNodeIfEmpty are dropped, and only when they have no
            // value, no attribute dictionary and no child list; a b with attributes is still
            // written.
            if(string.IsNullOrEmpty(m_Value) && m_Attributes == null && m_SubNodes == null && SkipThisNodeIfEmpty())
                return;
            
            AddNewlineBeforeTag(html);
            html.Append("<" + m_Name);
            if (m_Attributes != null)
            {
                foreach (var attribute in m_Attributes)
                    html.Append(" " + attribute.Key + "=\"" + EncodeAttributeText(attribute.Value) + "\"");
            }
            // Elements with no children and no value close with a self-closing slash, so an empty
            // table renders as <table/>.
            if (SubNodeCount < 1 && string.IsNullOrEmpty(m_Value))
            {
                html.Append("/>");
                AddNewlineAfterTag(html);
                return;
            }
            html.Append(">");
            // The node's own text comes before its children, so a node with both a value and
            // children renders its value first.
            if (!string.IsNullOrEmpty(m_Value))
            {
                html.Append(Generator.ConvertHtmlText(m_Value));
            }
            if (m_SubNodes != null)
            {
                foreach (HtmlNode node in m_SubNodes)
                {
                    node.AddHtmlTo(html);
                }
            }
            html.Append("</" + m_Name + ">");
            AddNewlineAfterTag(html);
        }
    }

    /// <summary>
    /// Root of the tree, rendered as the html element with a doctype and charset prefix; it holds
    /// the single escaping document shared by all nodes.
    /// </summary>
    public class HtmlGenerator : HtmlNode
    {
        XmlDocument m_HtmlConverterDocument;
        XmlNode m_HtmlConverterNode;

        public HtmlGenerator()
            : base("html")
        {
        }

        /// <summary>
        /// Returns itself, so nodes created directly on the root get it as their generator and pass
        /// it to their own children.
        /// </summary>
        public override HtmlGenerator Generator
        {
            get
            {
                return this;
            }
        }

        /// <summary>
        /// Escapes text by setting it as the InnerText of a scratch XML node and reading it back
        /// through InnerXml, so characters that markup reserves come back as entities. Null or
        /// empty input gives the empty string.
        /// </summary>
        internal string ConvertHtmlText(string s)
        {
            if (string.IsNullOrEmpty(s))
                return string.Empty;
            // The scratch document is built on first use and reused for every later call on this
            // generator.
            if (m_HtmlConverterNode == null)
            {
                m_HtmlConverterDocument = new XmlDocument();
                m_HtmlConverterNode = ReportHelper.AddNode(m_HtmlConverterDocument, "X");
            }
            m_HtmlConverterNode.InnerText = s;
            return m_HtmlConverterNode.InnerXml;
        }

        /// <summary>
        /// Adds the doctype and the UTF-8 meta tag ahead of the html element the base renderer
        /// writes; html must not be null, because Append is called on it before the base null
        /// check.
        /// </summary>
        public override void AddHtmlTo(StringBuilder html)
        {
            html.Append("<!DOCTYPE html>\n");
            html.Append("<meta charset=\"utf-8\">");
            base.AddHtmlTo(html);
        }

        /// <summary>
        /// Builds the whole document in memory and writes it in one call; File.WriteAllText without
        /// an encoding writes UTF-8 by default, which matches the declared charset, and it replaces
        /// any existing file.
        /// </summary>
        public void Save(string fileName)
        {
            StringBuilder html = new StringBuilder();
            AddHtmlTo(html);
            File.WriteAllText(fileName, html.ToString());
        }
    }
}
