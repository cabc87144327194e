using System.Linq;
using System.Text;

namespace Mivotor.Chromeleon.Data.Common
{
    /// <summary>
    /// Makes valid item names of names taken from elsewhere (an imported item keeps its name as far
    /// as the naming rules allow).
    /// </summary>
    public static partial class DataItemArgumentTester
    {
        /// <summary>
        /// Removes what no stored name may hold, whatever the item's type: control characters,
        /// white space at the ends; the name is cut to the longest allowed.
        /// </summary>
        public static string SanitiseOrderedItemName(string name)
        {
            if (name == null)
            {
                return null;
            }
            string result = new string(name.Where(c => !char.IsControl(c)).ToArray()).Trim();
            if (result.Length > MaxItemNameLength)
            {
                result = result.Substring(0, MaxItemNameLength).TrimEnd();
            }
            return result;
        }

        /// <summary>
        /// Makes a valid name of an item of the given type from the text: control and reserved
        /// characters are replaced by the replacement (or dropped where it is empty), white space at
        /// the ends and closing periods are removed and the name is cut to the longest allowed.
        /// </summary>
        public static string SanitiseItemName(string name, ItemTypeId itemType, string replacement)
        {
            if (name == null)
            {
                return null;
            }
            var builder = new StringBuilder(name.Length);
            foreach (char c in name)
            {
                builder.Append(char.IsControl(c) || s_ReservedCharacters.Contains(c) ? replacement : c.ToString());
            }
            string result = builder.ToString().Trim();
            if (result.Length > MaxItemNameLength)
            {
                result = result.Substring(0, MaxItemNameLength);
            }
            return result.Trim().TrimEnd('.');
        }
    }
}
