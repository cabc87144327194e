// Written from its callers in 005 (ShellApplication, ShellForm, InstanceController): hands a command line to the
// console windows of the program's other running instances.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text;
using Mivotor.Common;

namespace Mivotor.Chromeleon.Shell
{
    /// <summary>
    /// Each console window registers its handle (a file named by process id and handle in a folder all sessions
    /// share); a start that finds the program running sends its arguments to a registered window of another process
    /// as WM_COPYDATA, whose parameter marks it as a redirected command line.
    /// </summary>
    internal static class CommandLineRedirector
    {
        private const int RedirectedMessageId = 0x43524544;

        private static readonly string s_RegistrationFolder = Path.Combine(
            Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), "Mivotor", "Chromeleon", "Consoles");

        /// <summary>True when the WM_COPYDATA parameter marks a redirected command line.</summary>
        public static bool IsRedirectedMessage(int wParam)
        {
            return wParam == RedirectedMessageId;
        }

        public static void RegisterConsole(IntPtr handle)
        {
            Directory.CreateDirectory(s_RegistrationFolder);
            File.WriteAllText(RegistrationFile(Process.GetCurrentProcess().Id, handle), string.Empty);
        }

        public static void UnregisterConsole(IntPtr handle)
        {
            string file = RegistrationFile(Process.GetCurrentProcess().Id, handle);
            if (File.Exists(file))
            {
                File.Delete(file);
            }
        }

        /// <summary>
        /// Sends the arguments to a console window of another running instance, or to one of each other instance when
        /// toAllInstances is set.
        /// </summary>
        public static void SendCommandLine(string[] args, bool toAllInstances)
        {
            string commandLine = PackCommandLine(args);
            int currentProcess = Process.GetCurrentProcess().Id;
            var targets = RegisteredConsoles().Where(console => console.Key != currentProcess)
                .GroupBy(console => console.Key).Select(group => group.First()).ToList();
            if (!toAllInstances)
            {
                targets = targets.Take(1).ToList();
            }

            foreach (var target in targets)
            {
                IntPtr text = Marshal.StringToHGlobalUni(commandLine);
                try
                {
                    var data = new NativeMethods.COPYDATASTRUCT
                    {
                        dwData = IntPtr.Zero,
                        cbData = (commandLine.Length + 1) * 2,
                        lpData = text
                    };
                    NativeMethods.SendMessage(target.Value, NativeMethods.WM_COPYDATA, new IntPtr(RedirectedMessageId), ref data);
                }
                finally
                {
                    Marshal.FreeHGlobal(text);
                }
            }
        }

        /// <summary>Splits a command line packed by SendCommandLine back into its arguments.</summary>
        public static string[] UnpackCommandLine(string commandLine)
        {
            var args = new List<string>();
            if (string.IsNullOrEmpty(commandLine))
            {
                return args.ToArray();
            }

            var current = new StringBuilder();
            bool inArgument = false;
            for (int i = 0; i < commandLine.Length; i++)
            {
                char c = commandLine[i];
                if (!inArgument)
                {
                    if (c == '"')
                    {
                        inArgument = true;
                        current.Clear();
                    }
                }
                else if (c == '\\' && i + 1 < commandLine.Length)
                {
                    current.Append(commandLine[++i]);
                }
                else if (c == '"')
                {
                    args.Add(current.ToString());
                    inArgument = false;
                }
                else
                {
                    current.Append(c);
                }
            }
            return args.ToArray();
        }

        internal static string PackCommandLine(IEnumerable<string> args)
        {
            return string.Join(" ", args.Select(arg => "\"" + (arg ?? string.Empty).Replace("\\", "\\\\").Replace("\"", "\\\"") + "\""));
        }

        private static string RegistrationFile(int processId, IntPtr handle)
        {
            return Path.Combine(s_RegistrationFolder, string.Format(CultureInfo.InvariantCulture, "{0}_{1}", processId, handle.ToInt64()));
        }

        /// <summary>The registered windows of running processes (registrations of ended processes are removed).</summary>
        private static IEnumerable<KeyValuePair<int, IntPtr>> RegisteredConsoles()
        {
            if (!Directory.Exists(s_RegistrationFolder))
            {
                yield break;
            }

            foreach (string file in Directory.GetFiles(s_RegistrationFolder))
            {
                string[] parts = Path.GetFileName(file).Split('_');
                int processId;
                long handle;
                if (parts.Length != 2 || !int.TryParse(parts[0], out processId) || !long.TryParse(parts[1], out handle))
                {
                    continue;
                }
                if (!IsRunning(processId))
                {
                    File.Delete(file);
                    continue;
                }
                yield return new KeyValuePair<int, IntPtr>(processId, new IntPtr(handle));
            }
        }

        private static bool IsRunning(int processId)
        {
            try
            {
                using (Process process = Process.GetProcessById(processId))
                {
                    return !process.HasExited;
                }
            }
            catch (ArgumentException)
            {
                return false;
            }
        }
    }
}
