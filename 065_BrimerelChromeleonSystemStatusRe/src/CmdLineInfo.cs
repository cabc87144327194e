using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Brimerel.Chromeleon.SystemStatusReport.Properties;

namespace Brimerel.Chromeleon.SystemStatusReport
{
    /// <summary>
    /// The command line of the report utility: "/?" asks for the usage, "/file &lt;path&gt;" (or the path
    /// alone) names the file that lists the reports to generate, one report name a line.
    /// </summary>
    internal class CmdLineInfo
    {
        private readonly List<string> m_Args;

        public CmdLineInfo(IEnumerable<string> args)
        {
            m_Args = args.ToList();
        }

        /// <summary>
        /// Prints the usage and returns true when it was asked for or the arguments cannot be read.
        /// </summary>
        public bool CheckForUsageHelp()
        {
            bool help = m_Args.Count == 0 || m_Args.Any(arg => string.Equals(arg, Resources.CLI_Arg, StringComparison.OrdinalIgnoreCase));
            if (!help)
            {
                var unknown = m_Args.FirstOrDefault(arg => IsSwitch(arg) && !IsParam(arg));
                bool tooMany = m_Args.Count > (IsParam(m_Args[0]) ? 2 : 1);
                if (unknown != null || tooMany)
                {
                    Console.WriteLine(Resources.CLI_ArgError, unknown ?? m_Args.Last());
                    help = true;
                }
            }
            if (help)
            {
                Console.WriteLine(Resources.CLI_UsageHelp);
            }
            return help;
        }

        /// <summary>
        /// Gets the full path of the report list file; null (after saying so) when none is given or it
        /// does not exist.
        /// </summary>
        public string GetPathArgument()
        {
            string path = IsParam(m_Args[0]) ? m_Args.ElementAtOrDefault(1) : m_Args[0];
            if (string.IsNullOrEmpty(path))
            {
                Console.WriteLine(Resources.CLI_UsageHelp);
                return null;
            }

            path = Path.GetFullPath(path);
            if (!File.Exists(path))
            {
                Console.WriteLine(Resources.File_NotExist, path);
                return null;
            }
            return path;
        }

        /// <summary>
        /// A switch is a slash and a word ("/file"); an absolute path has a further separator or a dot.
        /// </summary>
        private static bool IsSwitch(string arg)
        {
            return arg.StartsWith("/") && arg.IndexOf('/', 1) < 0 && arg.IndexOf('.') < 0;
        }

        private static bool IsParam(string arg)
        {
            return string.Equals(arg, Resources.CLI_Param, StringComparison.OrdinalIgnoreCase);
        }
    }
}
