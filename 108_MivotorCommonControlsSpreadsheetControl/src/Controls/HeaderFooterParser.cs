using System;
using System.Globalization;
using System.Text;
using System.Windows.Forms;

namespace Mivotor.Common.Controls
{
    /// <summary>
    /// Headers and footers of printed sheets are one text of three sections, "&amp;L" left, "&amp;C" center, "&amp;R" right;
    /// codes in a section: &amp;P page, &amp;N pages, &amp;A sheet, &amp;F workbook, &amp;D date, &amp;T time, &amp;&amp; an ampersand.
    /// </summary>
    public static class HeaderFooterParser
    {
        public static string MergeToHeaderFooter(string left, string center, string right)
        {
            var text = new StringBuilder();
            if (!string.IsNullOrEmpty(left))
                text.Append("&L").Append(left);
            if (!string.IsNullOrEmpty(center))
                text.Append("&C").Append(center);
            if (!string.IsNullOrEmpty(right))
                text.Append("&R").Append(right);
            return text.ToString();
        }

        /// <summary>The left, center and right sections; text before any section code is the center.</summary>
        public static string[] Split(string text)
        {
            var parts = new[] { new StringBuilder(), new StringBuilder(), new StringBuilder() };
            int current = 1;
            text = text ?? string.Empty;
            for (int i = 0; i < text.Length; i++)
            {
                if (text[i] == '&' && i + 1 < text.Length)
                {
                    char code = char.ToUpperInvariant(text[i + 1]);
                    int section = code == 'L' ? 0 : code == 'C' ? 1 : code == 'R' ? 2 : -1;
                    if (section >= 0)
                    {
                        current = section;
                        i++;
                        continue;
                    }
                    parts[current].Append(text[i]).Append(text[i + 1]);
                    i++;
                    continue;
                }
                parts[current].Append(text[i]);
            }
            return new[] { parts[0].ToString(), parts[1].ToString(), parts[2].ToString() };
        }

        /// <summary>The section as printed on the page.</summary>
        public static string Expand(string section, string sheetName, string workbookName, int page, int pages)
        {
            var text = new StringBuilder();
            section = section ?? string.Empty;
            for (int i = 0; i < section.Length; i++)
            {
                if (section[i] != '&' || i + 1 >= section.Length)
                {
                    text.Append(section[i]);
                    continue;
                }
                char code = char.ToUpperInvariant(section[++i]);
                switch (code)
                {
                    case 'P': text.Append(page.ToString(CultureInfo.CurrentCulture)); break;
                    case 'N': text.Append(pages.ToString(CultureInfo.CurrentCulture)); break;
                    case 'A': text.Append(sheetName); break;
                    case 'F': text.Append(workbookName); break;
                    case 'D': text.Append(DateTime.Now.ToShortDateString()); break;
                    case 'T': text.Append(DateTime.Now.ToShortTimeString()); break;
                    case '&': text.Append('&'); break;
                    default: break; // font codes (&B, &I, &U, ...) change no text
                }
            }
            return text.ToString();
        }

        /// <summary>Shows a section in the box for editing (codes as they are written).</summary>
        public static void FormatToRichTextBox(RichTextBox box, string section)
        {
            box.Text = section ?? string.Empty;
        }

        public static string FormatFromRichTextBox(RichTextBox box)
        {
            return box.Text.Replace("\n", string.Empty);
        }
    }
}
