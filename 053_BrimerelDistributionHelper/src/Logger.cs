/*
 * Appends timestamped lines to one log file in the temp folder, created on first use and reused
 * for the rest of the process; every failure is swallowed so logging never stops the caller.
 */
using System;
using System.IO;
using System.Reflection;

namespace Brimerel.Distribution.Helper
{
    internal static class Logger
    {
        private static StreamWriter writer;

        /// <summary>
        /// Opens the file lazily in append mode as "&lt;executable
        /// name&gt;_&lt;yyyyMMddHHmmssfff&gt;.log"; if opening fails, the field stays null and the
        /// next call tries again.
        /// </summary>
        private static StreamWriter Writer
        {
            get
            {
                try
                {
                    if (writer == null)
                    {
                        // ReSharper disable AssignNullToNotNullAttribute
                        // 发现潜在的null值，对param的可能的访问权限。
                        // ReSharper disable PossibleNullReferenceException
                        // 发现潜在的null值，对param的可能的访问权限。
                        writer = new StreamWriter(Path.Combine(Path.GetTempPath(), string.Format(
                            "{0}_{1}.{2}",
                            Path.GetFileNameWithoutExtension(Path.GetFullPath(Assembly.GetExecutingAssembly().Location)),
                            DateTime.Now.ToString(
                                "yyyyMMddHHmmssfff"), "log")), true);
                        // ReSharper restore PossibleNullReferenceException
                        // ReSharper restore AssignNullToNotNullAttribute
                    }
                }
                catch
                {
                }

                return writer;
            }
        }

        internal static void WriteLine(string text)
        {
            try
            {
                // A null writer or empty text makes the call a no-op.
                if (Writer != null && !string.IsNullOrEmpty(text))
                {
                    Writer.Write(DateTimeOffset.Now.ToString("[yyyy-MM-dd HH:mm:ss.fff zzz] "));
                    Writer.WriteLine(text);
                    // Flushing after each line keeps the file complete even if the process ends
                    // without closing the writer.
                    Writer.Flush();
                }
            }
            catch
            {
            }
        }
    }
}
