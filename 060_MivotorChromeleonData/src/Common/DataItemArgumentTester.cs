using System;
using System.Globalization;
using System.Linq;

namespace Mivotor.Chromeleon.Data.Common
{
    /// <summary>
    /// Checks the names given to data items. An item name is a segment of the item's URL and of
    /// the file name it is exported under, so it must not be empty, must not start or end with
    /// white space, must not be "." or "..", must not end with a period and must hold no control
    /// character and none of the characters that file names and paths reserve.
    /// </summary>
    public static partial class DataItemArgumentTester
    {
        /// <summary>
        /// The longest name an item may have.
        /// </summary>
        public const int MaxItemNameLength = 255;

        private static readonly char[] s_ReservedCharacters = { '\\', '/', ':', '*', '?', '"', '<', '>', '|' };

        public static bool IsValidItemName(string name)
        {
            if (string.IsNullOrEmpty(name) || name.Length > MaxItemNameLength)
            {
                return false;
            }
            if (char.IsWhiteSpace(name[0]) || char.IsWhiteSpace(name[name.Length - 1]) || name[name.Length - 1] == '.')
            {
                return false;
            }
            return !name.Any(c => char.IsControl(c) || s_ReservedCharacters.Contains(c));
        }

        /// <summary>
        /// Checks an item name and says why it is refused: empty (unless allowed), too long, white
        /// space at its start or end, a period at its end, or a control or reserved character.
        /// </summary>
        public static ValidationResult ValidateItemName(string name, bool allowEmptyName)
        {
            if (string.IsNullOrEmpty(name))
            {
                return allowEmptyName ? ValidationResult.Success : ValidationResult.Failed("The name must have at least one character.");
            }
            if (name.Length > MaxItemNameLength)
            {
                return ValidationResult.Failed(string.Format(CultureInfo.CurrentCulture, ErrorMessages.DataItemNameTooLong, MaxItemNameLength + 1));
            }
            if (!IsValidItemName(name))
            {
                return ValidationResult.Failed(string.Format(CultureInfo.CurrentCulture,
                    "The name '{0}' is invalid: it must not start or end with white space, must not end with a period and must not contain control characters or any of {1}.",
                    name, new string(s_ReservedCharacters)));
            }
            return ValidationResult.Success;
        }

        /// <summary>
        /// Checks the name of an item of the given type; the naming rules are the same for all
        /// item types.
        /// </summary>
        public static bool IsValidItemName(string name, ItemTypeId itemType)
        {
            return IsValidItemName(name);
        }

        /// <summary>
        /// Checks the name of an item of the given type and says which rule it breaks; the naming
        /// rules are the same for all item types.
        /// </summary>
        public static ValidationResult ValidateItemName(string name, ItemTypeId itemType)
        {
            return ValidateItemName(name, false);
        }

        /// <summary>
        /// Checks the name of an item of the given class or interface.
        /// </summary>
        public static bool IsValidItemName(string name, Type itemType)
        {
            if (itemType == null)
            {
                throw new ArgumentNullException("itemType");
            }
            return IsValidItemName(name);
        }
    }
}
