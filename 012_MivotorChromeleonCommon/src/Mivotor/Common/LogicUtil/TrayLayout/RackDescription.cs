using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;

namespace Mivotor.Common.LogicUtil.TrayLayout
{
    /// <summary>
    /// The trays and tubes of a tray description as the sampler and fraction collector drivers write it:
    /// <c>tray{"Name";PosPrefix{"R"};pos{..};form{..};tubes{form{..};rect{cols;rows;..;enum{..};name{..}}};..}</c>,
    /// with tube groups <c>rect{[flag;]columns;rows;..}</c>, <c>line{count;..}</c> or <c>arc{count;..}</c>.
    /// <c>enum{[order;]["template";]start}</c> gives the physical names (or <c>enum{"a:b:c"}</c> lists them),
    /// <c>name{order;"template";start}</c> the shown names. Orders: SawH (row by row), SawV (column by column),
    /// MeandH, MeandV (every other row or column backwards). Templates: %p% the running number, %x% and %y%
    /// the column and row (from 1), %Cx% and %Cy% them as letters (A, B, ..). Shapes and places are not read.
    /// </summary>
    public class RackDescription : IEnumerable<RackPosition>
    {
        private readonly List<TubeDescription> m_Tubes = new List<TubeDescription>();

        public RackDescription(string trayDescription)
        {
            if (string.IsNullOrEmpty(trayDescription))
                return;

            // A brace closing more than was opened ends a list early; the trays after it are read on.
            var elements = new List<Element>();
            int index = 0;
            while (index < trayDescription.Length)
            {
                elements.AddRange(ReadList(trayDescription, ref index));
            }

            foreach (Element tray in elements.Where(item => item.Is("tray")))
            {
                Element prefixElement = tray.Children.FirstOrDefault(item => item.Is("PosPrefix"));
                string prefix = prefixElement != null && prefixElement.Children.Count > 0 ? prefixElement.Children[0].Text : string.Empty;
                foreach (Element tubes in tray.Children.Where(item => item.Is("tubes")))
                {
                    foreach (Element group in tubes.Children)
                    {
                        AddTubes(prefix, group);
                    }
                }
            }
        }

        /// <summary>The positions of the tubes of all trays in the order of the description.</summary>
        public IEnumerator<RackPosition> GetEnumerator()
        {
            return m_Tubes.Select(tube => new RackPosition(tube.PositionPrefix, tube.Name)).GetEnumerator();
        }

        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }

        /// <summary>The tubes of all trays in the order of the description.</summary>
        public IList<TubeDescription> Tubes
        {
            get { return m_Tubes.AsReadOnly(); }
        }

        /// <summary>
        /// The tube at the position given by the position prefix of its tray and its physical name; null when
        /// there is none. With <paramref name="exact"/> both are compared as written; otherwise case is ignored,
        /// an empty prefix stands for any tray and the shown name of the tube counts as well.
        /// </summary>
        public TubeDescription FindTube(string positionPrefix, string physicalName, bool exact)
        {
            positionPrefix = positionPrefix ?? string.Empty;
            if (exact)
            {
                return m_Tubes.FirstOrDefault(tube => string.Equals(tube.PositionPrefix, positionPrefix, StringComparison.Ordinal)
                                                      && string.Equals(tube.PhysicalName, physicalName, StringComparison.Ordinal));
            }

            return m_Tubes.FirstOrDefault(tube => (positionPrefix.Length == 0 || string.Equals(tube.PositionPrefix, positionPrefix, StringComparison.OrdinalIgnoreCase))
                                                  && (string.Equals(tube.PhysicalName, physicalName, StringComparison.OrdinalIgnoreCase)
                                                      || string.Equals(tube.Name, physicalName, StringComparison.OrdinalIgnoreCase)));
        }

        private void AddTubes(string prefix, Element group)
        {
            int[] numbers = group.Children.Where(item => item.Children.Count == 0 && !item.Quoted)
                                 .Select(item => ParseInt(item.Text)).Where(value => value.HasValue).Select(value => value.Value).ToArray();
            int columns, rows;
            if (group.Is("rect") && numbers.Length >= 2)
            {
                columns = numbers[0];
                rows = numbers[1];
            }
            else if ((group.Is("line") || group.Is("arc")) && numbers.Length >= 1)
            {
                columns = numbers[0];
                rows = 1;
            }
            else
            {
                return;
            }

            Naming physical = new Naming(group.Children.FirstOrDefault(item => item.Is("enum")));
            Naming shown = new Naming(group.Children.FirstOrDefault(item => item.Is("name")));
            for (int position = 0; position < columns * rows; position++)
            {
                string physicalName = physical.NameOf(position, columns, rows);
                if (physicalName == null)
                    break;
                m_Tubes.Add(new TubeDescription(prefix, physicalName, shown.IsGiven ? shown.NameOf(position, columns, rows) ?? physicalName : physicalName));
            }
        }

        private static int? ParseInt(string text)
        {
            int value;
            return int.TryParse(text, NumberStyles.Integer, CultureInfo.InvariantCulture, out value) ? value : null;
        }

        /// <summary>The names of the tubes of a group as an enum{..} or name{..} element gives them.</summary>
        private class Naming
        {
            private readonly string m_Order = "SawH";
            private readonly string m_Template = "%p%";
            private readonly int m_Start = 1;
            private readonly string[] m_List;

            public Naming(Element element)
            {
                if (element == null)
                    return;

                IsGiven = true;
                foreach (Element argument in element.Children)
                {
                    if (argument.Quoted)
                    {
                        if (argument.Text.Contains("%"))
                            m_Template = argument.Text;
                        else
                            m_List = argument.Text.Split(PositionExtensions.PrefixSeparator);
                    }
                    else if (ParseInt(argument.Text).HasValue)
                    {
                        m_Start = ParseInt(argument.Text).Value;
                    }
                    else if (argument.Text.Length > 0)
                    {
                        m_Order = argument.Text;
                    }
                }
            }

            public bool IsGiven { get; private set; }

            /// <summary>The name of the tube that comes at <paramref name="position"/> (from 0) in this order; null past the end of a list.</summary>
            public string NameOf(int position, int columns, int rows)
            {
                if (m_List != null)
                    return position < m_List.Length ? m_List[position].Trim() : null;

                int column, row;
                bool horizontal = m_Order.EndsWith("H", StringComparison.OrdinalIgnoreCase);
                bool meander = m_Order.StartsWith("Meand", StringComparison.OrdinalIgnoreCase);
                if (horizontal)
                {
                    row = position / columns;
                    column = position % columns;
                    if (meander && row % 2 == 1)
                        column = columns - 1 - column;
                }
                else
                {
                    column = position / rows;
                    row = position % rows;
                    if (meander && column % 2 == 1)
                        row = rows - 1 - row;
                }

                return m_Template.Replace("%p%", (m_Start + position).ToString(CultureInfo.InvariantCulture))
                                 .Replace("%Cx%", Letters(column)).Replace("%Cy%", Letters(row))
                                 .Replace("%x%", (column + 1).ToString(CultureInfo.InvariantCulture))
                                 .Replace("%y%", (row + 1).ToString(CultureInfo.InvariantCulture));
            }

            private static string Letters(int index)
            {
                string letters = string.Empty;
                for (int rest = index + 1; rest > 0; rest = (rest - 1) / 26)
                {
                    letters = (char)('A' + (rest - 1) % 26) + letters;
                }
                return letters;
            }
        }

        /// <summary>An element of the description: a word or quoted text, or a word with its elements in braces.</summary>
        private class Element
        {
            public string Text = string.Empty;
            public bool Quoted;
            public List<Element> Children = new List<Element>();

            public bool Is(string name)
            {
                return !Quoted && string.Equals(Text, name, StringComparison.OrdinalIgnoreCase);
            }
        }

        /// <summary>The elements separated by ';' up to the closing brace of the enclosing element (or the end).</summary>
        private static List<Element> ReadList(string text, ref int index)
        {
            var elements = new List<Element>();
            while (index < text.Length)
            {
                char c = text[index];
                if (c == '}')
                {
                    index++;
                    break;
                }
                if (c == ';' || char.IsWhiteSpace(c))
                {
                    index++;
                    continue;
                }

                var element = new Element();
                if (c == '"')
                {
                    int end = text.IndexOf('"', index + 1);
                    if (end < 0)
                        end = text.Length;
                    element.Text = text.Substring(index + 1, end - index - 1);
                    element.Quoted = true;
                    index = Math.Min(end + 1, text.Length);
                }
                else
                {
                    var word = new StringBuilder();
                    while (index < text.Length && text[index] != ';' && text[index] != '{' && text[index] != '}')
                    {
                        word.Append(text[index++]);
                    }
                    element.Text = word.ToString().Trim();
                    if (index < text.Length && text[index] == '{')
                    {
                        index++;
                        element.Children = ReadList(text, ref index);
                    }
                }
                elements.Add(element);
            }
            return elements;
        }
    }
}
