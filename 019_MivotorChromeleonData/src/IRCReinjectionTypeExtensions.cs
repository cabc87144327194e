using Mivotor.Chromeleon.Data.Interfaces.Resources;

namespace Mivotor.Chromeleon.Data
{
    /// <summary>
    /// Extension methods for <see cref="IRCReinjectionType"/>.
    /// </summary>
    public static class IRCReinjectionTypeExtensions
    {
        /// <summary>
        /// Converts an <see cref="IRCReinjectionType"/> to a localized string.
        /// </summary>
        /// <param name="value">An <see cref="IRCReinjectionType"/> value.</param>
        /// <returns>A localized string.</returns>
        public static string ToLocalizedString( this IRCReinjectionType value )
        {
            // Any reinjection type without an entry here shows its raw enum name.
            switch ( value )
            {
                case IRCReinjectionType.RepeatCurrentInjection:
                    return Enums.RepeatCurrentInjection;
                case IRCReinjectionType.RepeatCompletedInjections:
                    return Enums.RepeatCompletedInjections;
                case IRCReinjectionType.RepeatFromMostRecentBlock:
                    return Enums.RepeatFromMostRecentBlock;
                case IRCReinjectionType.RepeatFromMostRecentInjection:
                    return Enums.RepeatFromMostRecentInjection;
                default:
                    return value.ToString();
            }
        }
    }
}
