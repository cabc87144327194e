using System;
using System.Globalization;
using System.IO;
using System.Reflection;
using Microsoft.Tools.WindowsInstallerXml.Bootstrapper;

namespace Brimerel.Distribution.Helper
{
    /// <summary>
    /// Expands the placeholders and environment variables used in the XML launch settings, and logs
    /// each step.
    /// </summary>
    internal static class ArgumentFormatter
    {
        #region Properties

        /// <summary>
        ///     Gets the temporary folder of the current bootstrapper.
        /// </summary>
        internal static string TempFolder
        {
            get
            {
                var tempFolder = Path.GetTempPath();
                // Adds a trailing backslash only when one is missing, so a placeholder such as
                // "{2}file" always forms a path.
                return tempFolder + (tempFolder.EndsWith("\\") ? "" : "\\");
            }
        }

        /// <summary>
        ///     Gets the formatted timestamp of the current bootstrapper.
        /// </summary>
        internal static string Timestamp
        {
            // Has millisecond precision, so two calls in the same millisecond give the same value.
            get { return DateTime.Now.ToString("yyyyMMddHHmmssfff"); }
        }

        /// <summary>
        ///     Gets the working directory of the current bootstrapper.
        /// </summary>
        internal static string WorkingDirectory
        {
            get
            {
                // ReSharper disable AssignNullToNotNullAttribute
                //发现潜在的null值，对location.GetDirectoryName()的访问权限。
                var workingDirectory = Path.GetDirectoryName(Path.GetFullPath(Assembly.GetExecutingAssembly().Location));
                // Ends with a backslash for the same reason as TempFolder.
                return workingDirectory + (workingDirectory.EndsWith("\\") ? "" : "\\");
                // ReSharper restore AssignNullToNotNullAttribute
            }
        }

        #endregion

        #region Static members

        /// <summary>
        /// Replaces ampersands first, so the entities added for quotes are not escaped again.
        /// Less-than and greater-than signs are never changed, so the XML markup survives.
        /// </summary>
        internal static string EscapeSpecialPathChars(string argument)
        {
            // 不支持下面函数的功能
            // http://msdn.microsoft.com/en-us/library/system.security.securityelement.escape.aspx
            return argument.Replace("&", "&amp;").Replace("\"", "&quot;").Replace("'", "&apos;");
        }

        /// <summary>
        ///     Formats the arguments.
        /// </summary>
        /// <param name="argument">The argument.</param>
        /// <returns>The formatted argument.</returns>
        internal static string Format(string argument)
        {
            // Logs the raw input before any checks, so null and blank inputs are logged too.
            Logger.WriteLine(string.Format(CultureInfo.InvariantCulture, "[INFO] Formatting: {0}", argument));

            if (string.IsNullOrWhiteSpace(argument))
            {
                // Null, empty and whitespace input is returned unchanged and is never passed to
                // string.Format.
                return argument;
            }

            // Placeholders are {0} = a double quote, {1} = the assembly folder, {2} = the temp
            // folder and {3} = a timestamp. For example "{0}{1}a.exe{0}" gives a quoted path under
            // the assembly folder. Literal braces must be written doubled, or string.Format
            // throws.
            var formatted = string.Format(CultureInfo.InvariantCulture, argument, "\"", WorkingDirectory, TempFolder,
                                          Timestamp);

            // Variables are expanded after the placeholders, so a value like %TEMP% is never read
            // as a format item.
            if (formatted.Contains("%"))
            {
                Logger.WriteLine("[INFO] Expanding environment variables");
                formatted = Environment.ExpandEnvironmentVariables(formatted);
            }

            Logger.WriteLine(string.Format(CultureInfo.InvariantCulture, "[INFO] Formatted: {0}", formatted));

            return formatted;
        }

        #endregion
    }
}
