/*
 * Turns an IRCErrorActionType value into display text by picking the matching string from
 * Resources.Enums in a switch, so every listed action reads its own resource entry.
 */
using Mivotor.Chromeleon.Data.Interfaces;
using Resources = Mivotor.Chromeleon.Data.Interfaces.Resources;

namespace Mivotor.Chromeleon.Data
{
    public static class IRCErrorActionTypeExtensions
    {
        public static string ToLocalizedString(this IRCErrorActionType value)
        {
            switch (value)
            {
                case IRCErrorActionType.ContinueToNextAction:
                    return Resources.Enums.ContinueToNextAction;
                case IRCErrorActionType.ContinueToNextTestCase:
                    return Resources.Enums.ContinueToNextTestCase;
                case IRCErrorActionType.ContinueToNextInjection:
                    return Resources.Enums.ContinueToNextInjection;
                case IRCErrorActionType.AbortQueue:
                    return Resources.Enums.AbortQueue;
                case IRCErrorActionType.PauseQueue:
                    return Resources.Enums.PauseQueue;
                // A member added to IRCErrorActionType without a case here still gets text: its
                // declared name, or its number if the value is undefined.
                default:
                    return value.ToString();
            }
        }
    }
}
