// Written from its callers in 005 (MainConsole.ProcessArguments) and from 015's ParsedCommandLineArguments, which holds
// what it finds: the command line a main window is started or handed with.
using System;
using Mivotor.Chromeleon.ConsoleFramework;

namespace Mivotor.Chromeleon.Shell
{
    /// <summary>
    /// Reads the items to show (absolute URIs), "/studio" (open the item in the Studio) and "/channel:name" (the
    /// channel the Studio shows); anything else is kept as unknown, with the usage text.
    /// </summary>
    internal static class CommandLineArgumentsParser
    {
        internal const string UsageText = "Chromeleon.exe [<item URI> ...] [/studio] [/channel:<name>]";

        public static ParsedCommandLineArguments Parse(string[] arguments)
        {
            var parsed = new ParsedCommandLineArguments { Usage = UsageText };
            foreach (string argument in arguments ?? new string[0])
            {
                if (string.IsNullOrWhiteSpace(argument))
                {
                    continue;
                }

                if (argument.Length > 1 && (argument[0] == '/' || argument[0] == '-') && !argument.StartsWith("//", StringComparison.Ordinal))
                {
                    string option = argument.Substring(1);
                    if (string.Equals(option, "studio", StringComparison.OrdinalIgnoreCase))
                    {
                        parsed.OpenStudio = true;
                        continue;
                    }
                    if (option.StartsWith("channel:", StringComparison.OrdinalIgnoreCase) && option.Length > "channel:".Length)
                    {
                        parsed.ChannelName = option.Substring("channel:".Length);
                        continue;
                    }
                }

                Uri uri;
                if (Uri.TryCreate(argument, UriKind.Absolute, out uri) && !uri.IsFile)
                {
                    parsed.UriList.Add(uri);
                }
                else
                {
                    parsed.UnknownArgumentsList.Add(argument);
                }
            }
            return parsed;
        }
    }
}
