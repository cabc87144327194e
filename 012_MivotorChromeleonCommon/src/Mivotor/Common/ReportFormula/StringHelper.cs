using System;
using System.IO;
using System.Text;

namespace Mivotor.Common.ReportFormula
{
    /// <summary>Texts as formulas write them: in double quotes, a quote inside doubled.</summary>
    public static class StringHelper
    {
        /// <summary>The text in quotes: abc"d gives "abc""d".</summary>
        public static string Quote(this string text)
        {
            return "\"" + (text ?? string.Empty).Replace("\"", "\"\"") + "\"";
        }

        /// <summary>The text inside the quotes of a quoted text (surrounding blanks ignored); null when it is not one.</summary>
        public static string Unquote(this string text)
        {
            string result;
            return TryUnquote(text, out result) ? result : null;
        }

        public static bool TryUnquote(string text, out string result)
        {
            result = null;
            if (text == null)
                return false;
            string trimmed = text.Trim();
            if (trimmed.Length < 2 || trimmed[0] != '"')
                return false;
            int end;
            string value;
            if (!ReportFormula.ReadString(trimmed, 0, out end, out value) || end != trimmed.Length)
                return false;
            result = value;
            return true;
        }

        /// <summary>The text with <paramref name="length"/> characters from <paramref name="position"/> replaced.</summary>
        public static string ReplaceSubstring(string text, int position, int length, string replacement)
        {
            if (text == null)
                throw new ArgumentNullException(nameof(text));
            return text.Substring(0, position) + replacement + text.Substring(position + length);
        }

        /// <summary>The path with each character that a path may not hold replaced by an underscore.</summary>
        public static string ReplaceInvalidPathCharsWithUnderscore(string path)
        {
            return Replace(path, Path.GetInvalidPathChars());
        }

        /// <summary>The file name with each character that a file name may not hold replaced by an underscore.</summary>
        public static string ReplaceInvalidFileNameCharsWithUnderscore(string fileName)
        {
            return Replace(fileName, Path.GetInvalidFileNameChars());
        }

        private static string Replace(string text, char[] invalid)
        {
            if (text == null)
                return null;
            var builder = new StringBuilder(text);
            for (int i = 0; i < builder.Length; i++)
            {
                if (Array.IndexOf(invalid, builder[i]) >= 0)
                    builder[i] = '_';
            }
            return builder.ToString();
        }
    }
}
