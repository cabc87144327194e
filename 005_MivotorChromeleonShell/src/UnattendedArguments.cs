/*
 * Defines the command-line options for an unattended start, filled by the CommandLine library from
 * these attributes: a required unattended switch, an optional unnamed file path, and an optional
 * user and password.
 */
using CommandLine;

namespace Mivotor.Chromeleon.Shell
{
    class UnattendedArguments
    {
        [Argument(ArgumentTypes.Required, ShortName = "ua", HelpText = "Start the application in unattended mode.")]
        public bool unattended = false;

        /// <summary>
        /// Taken from the unnamed argument, so the path is given without an option name.
        /// </summary>
        [DefaultArgument(ArgumentTypes.AtMostOnce, HelpText = "File path to import.")]
        public string filePath = string.Empty;

        [Argument(ArgumentTypes.AtMostOnce, HelpText = "The logon user.")]
        public string user = string.Empty;

        [Argument(ArgumentTypes.AtMostOnce, ShortName = "pw", HelpText = "The logon user password.")]
        public string password = string.Empty;        
    }
}
