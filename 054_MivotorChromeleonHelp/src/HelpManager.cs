/*
 * Opens the compiled HTML help file for the current language through the native HtmlHelp entry
 * point to show a topic, the table of contents or the index. The static constructor runs once. It
 * collects the folders to search, namely the running process's folder and a bin folder under the
 * install directory read from the machine registry, and it reads a per-user debug switch; every
 * instance shares both. Each public Display method logs and then calls ExecuteCommand. That method
 * finds the help file through GetHelpFile and MakeHelpFilePath and, in debug mode, asks the user
 * before calling the native help control.
 */
using System;
using System.IO;
using System.Collections.Generic;
using System.Globalization;
using System.Diagnostics;
using System.Windows.Forms;
using System.Runtime.InteropServices;
using Microsoft.Win32;
using log4net;



namespace Mivotor.Chromeleon.Help
{

    #region HelpManager
    public class HelpManager
    {
        #region Public Constants

        public const string ChromeleonHelpFilePrefix = "CM7Help_";
        public const string DefaultCulture = "EN";
        public const string ChromeleonHelpFileExtension = ".chm";
        public const string DebugRegistrySubKey = "SOFTWARE\\Mivotor\\Chromeleon Install\\Debug";
        public const string DebugRegistryKeyName = "Show Help IDs";

        #endregion

        #region Private Read-Only Fields

        // Chromeleon
        private const string ChromeleonSubKey   = "SOFTWARE\\Mivotor\\Chromeleon\\7";
        private const string InstDirKey         = "InstDir";
        private const string BinFolder          = "bin";

        /// <summary>
        /// Field initializers run before the static constructor body, so GetBinPath and
        /// GetDebugMode can already log from inside it.
        /// </summary>
        private static readonly ILog s_Logger = LogManager.GetLogger(typeof(HelpManager));
        /// <summary>
        /// A set, so when the process folder and the registry bin folder are the identical string,
        /// that folder is searched only once.
        /// </summary>
        private static readonly HashSet<string> s_ChromelBinPaths;

        #endregion

        #region Native Methods

        /// <summary>
        /// The command code and data arrive unchanged from ExecuteCommand, and the return value,
        /// marshalled as bool, is what every Display method returns.
        /// </summary>
        [DllImport("hhctrl.ocx", EntryPoint = "HtmlHelp")]
        private static extern bool HtmlHelp(IntPtr handle, string file, int command, int data);

        #endregion

        #region Static Constructor
        // Static Initializer

        static HelpManager()
        {

            s_ChromelBinPaths = new HashSet<string>();

            // Get directory of current process
            string executingPath = Path.GetDirectoryName(Process.GetCurrentProcess().MainModule.FileName);
            // A null or empty directory is not added, so later Path.Combine calls always start
            // from a real base folder.
            if (!string.IsNullOrEmpty(executingPath)) {
                s_ChromelBinPaths.Add(executingPath);
            }

            string chromeleonDirectory = GetBinPath();
            if (!string.IsNullOrEmpty(chromeleonDirectory))
            {
                s_ChromelBinPaths.Add(chromeleonDirectory);
            }

            // Read only here, so a change to the registry value takes effect only after the
            // process restarts.
            s_DebugMode = GetDebugMode();
        }
        #endregion // end of static "constructor"

        #region Private and Protected Fields
        /// <summary>
        /// True only when GetDebugMode found the per-user DWORD set to 1; while it is true,
        /// ExecuteCommand asks for confirmation before each help call.
        /// </summary>
        private static bool s_DebugMode;

        #endregion

        #region Public Attributes and Functions

        public bool DisplayTopicId(Control ctrl, HelpTopicId actID)
        {
            string strInfo = String.Format("Display the topic id: {0} with the corresponding topic number: {1}", actID, (int) actID);
            s_Logger.Info(strInfo);
            // The topic's numeric enum value is passed as the help context id.
            return ExecuteCommand(ctrl, HtmlHelpCommand.HH_HELP_CONTEXT, (int)actID);
        }

        public bool DisplayToc(Control ctrl)
        {
            s_Logger.Info("Display the table of contents for the Chromeleon online help");
            return ExecuteCommand(ctrl, HtmlHelpCommand.HH_DISPLAY_TOC, 0);
        }

        public bool DisplayTocId(Control ctrl, HelpTopicId actId)
        {
            s_Logger.Info("Display the table of contents for the Chromeleon online help");
            bool shown = ExecuteCommand(ctrl, HtmlHelpCommand.HH_DISPLAY_TOC, 0);
            // The topic opens only after the contents call succeeded; for None the second call is
            // skipped and the result stays that of the contents call.
            if (shown && actId != HelpTopicId.None)
            {
                shown = ExecuteCommand(ctrl, HtmlHelpCommand.HH_HELP_CONTEXT, (int)actId);
            }
            return shown;
        }

        public bool DisplayIndex(Control ctrl)
        {
            s_Logger.Info("Display the index for the Chromeleon online help");
            return ExecuteCommand(ctrl, HtmlHelpCommand.HH_DISPLAY_INDEX, 0);
        }

        #endregion

        #region Private (static) Members

        /// <summary>
        /// Returns true only when the per-user key exists, the value name is present, its kind is
        /// DWORD and it equals 1. A value of 0 or 2 gives false, and a value of another kind is
        /// logged as an error and also gives false.
        /// </summary>
        private static bool GetDebugMode()
        {
            string strInfo = string.Empty;
            RegistryKey key = Registry.CurrentUser.OpenSubKey(DebugRegistrySubKey);
            if (key != null)
            {
                object showHelpIdValue = key.GetValue(DebugRegistryKeyName);
                if (showHelpIdValue != null)
                {
                    // Checked before the int cast below, because that cast would throw for a
                    // string or binary value.
                    if (key.GetValueKind(DebugRegistryKeyName) != RegistryValueKind.DWord)
                    {
                        s_Logger.Error("Help system debug registry value \"Show Help IDs\" is not a DWORD!");
                        return false;
                    }

                    if ((int)showHelpIdValue == 1)
                    {
                        return true;
                    }
                }
                else
                {
                    strInfo = String.Format("Help system debug registry key name: \"{0}\" is not available for the following subkey: \"{1}\" - no debug info available", DebugRegistryKeyName, DebugRegistrySubKey);
                    s_Logger.Info(strInfo);
                }
            }
            else
            {
                strInfo = String.Format("Help system debug registry key: \"{0}\" for the Chromeleon help system is not defined - no debug info available", DebugRegistrySubKey);
                s_Logger.Info(strInfo);
            }
            return false;
        }

        // checks Registry if Chromeleon is installed
        // Gets called by class constructor
        private static string GetBinPath()
        {
            // Appends the bin folder to the install directory, so an InstDir of D:\CM yields
            // D:\CM\bin. A missing key or an empty value leads to the warning and an empty result.
            RegistryKey cmKey = Registry.LocalMachine.OpenSubKey(ChromeleonSubKey);
            if (cmKey != null)
            {
                // The as-cast yields null for a value stored with a non-string type, and that null
                // is then treated like a missing value.
                string cmInstDir = (cmKey.GetValue(InstDirKey) as string);
                if (!string.IsNullOrEmpty(cmInstDir))
                {
                    return Path.Combine(cmInstDir, BinFolder);
                }
            }

            s_Logger.Warn("Failed to retrieve the Chromeleon bin path via registry");
            return string.Empty;
        }


        // Calling into hhctrl.ocx
        private static bool ExecuteCommand(Control ctrl, HtmlHelpCommand command, int data)
        {
            string helpFile = string.Empty;
            helpFile = GetHelpFile();

            // An empty path means no candidate file exists in any searched folder, so the native
            // call is skipped and false is returned.
            if (helpFile.Length != 0)
            {
                if (s_DebugMode)
                {
                    string strInfo = string.Empty;
                    // For context requests the data is shown together with its topic name, which
                    // is obtained by casting the number back to the enum.
                    if (command == HtmlHelpCommand.HH_HELP_CONTEXT || (command == HtmlHelpCommand.HH_DISPLAY_TOC && data > 0))
                    {
                        strInfo = String.Format("Command No.: {0}\nTopic-ID: {1}\nTopic-Name: {2}\n\nCall Help?", command, data, (HelpTopicId) data);
                    }
                    else
                        strInfo = String.Format("Command No. : {0}\nData: {1}\n\nCall Help?", command, data);
                    // call help
                    // ask first
                    DialogResult res = MessageBox.Show(strInfo, "Help System Debug", MessageBoxButtons.YesNo);
                    // Answering No cancels the native call and reports false, the same result as a
                    // failed call.
                    if (res == DialogResult.No)
                        return false;
                }

                // ctrl must not be null, because its window handle is what owns the help viewer.
                return HtmlHelp(ctrl.Handle, helpFile, (int)command, data);
            }
            else
            {
                s_Logger.Error("No help file present");
                return false;
            }
        }


        // Chooses help file according to the current culture
        private static string GetHelpFile()
        {
            string     chmHelpFile = String.Empty;
            CultureInfo currentCulture;

            // Clears cached culture data so the lookup below uses the current system settings
            // rather than values cached earlier in the process.
            CultureInfo.CurrentCulture.ClearCachedData();
            currentCulture = CultureInfo.CurrentCulture;

            // Search order is the current culture, then the installed UI culture, then the default
            // EN file, and each step scans all bin folders before moving on.
            if (!MakeHelpFilePath(currentCulture, out chmHelpFile))
            {
                currentCulture = CultureInfo.InstalledUICulture;
                if (!MakeHelpFilePath(currentCulture, out chmHelpFile))
                {
                    foreach (string chromelBinPath in s_ChromelBinPaths) {
                        chmHelpFile = System.IO.Path.Combine(chromelBinPath, ChromeleonHelpFilePrefix + DefaultCulture + ChromeleonHelpFileExtension);
                        if (File.Exists(chmHelpFile)) {
                            break;
                        }

                        // Reset so that when no folder holds the default file, the method returns
                        // an empty string rather than the last path it tried.
                        chmHelpFile = string.Empty;
                    }
                }
            }
            return chmHelpFile;
        }


        // Creates helpfile path depending on parameter
        // * actCulture = culture object (the culture we will test)
        // * helpFilePath = reference to string which will store the resulting path
        // Returns bool if file exists
        private static bool MakeHelpFilePath(CultureInfo actCulture, out string helpFilePath)
        {
            string fileName = string.Empty;
            helpFilePath = String.Empty;

            // A culture such as de-DE gives CM7Help_DE.chm; only the two-letter language is used,
            // so all regional variants share one file.
            fileName = ChromeleonHelpFilePrefix + actCulture.TwoLetterISOLanguageName.ToUpper() +  ChromeleonHelpFileExtension;

            foreach (string chromelBinPath in s_ChromelBinPaths)
            {
                // When nothing is found, helpFilePath keeps the last path tried, which GetHelpFile
                // then overwrites or discards.
                helpFilePath = System.IO.Path.Combine(chromelBinPath, fileName);
                if (File.Exists(helpFilePath))
                {
                    return true;
                }
            }

            // No file found
            return false;
        }
        #endregion
    }
    #endregion

    #region HelpManagerInfo
    /// <summary>
    /// Record kept per control by SimpleHelpManagerProvider, holding the assigned topic and whether
    /// its HelpRequested handler is currently attached.
    /// </summary>
    class HelpManagerInfo
    {
        #region Constructor
        public HelpManagerInfo(HelpTopicId topicId, bool helpRequestHook)
        {
            m_TopicId = topicId;
            m_HelpRequestHook = helpRequestHook;
        }

        #endregion

        #region Private and Protected Fields
        private HelpTopicId m_TopicId;
        private bool m_HelpRequestHook;

        #endregion
        #region Public Members
        public HelpTopicId TopicId
        {
            get { return m_TopicId; }
            set { m_TopicId = value; }
        }

        public bool HelpRequestHook
        {
            get { return m_HelpRequestHook; }
            set { m_HelpRequestHook = value; }
        }
        #endregion
    }
    #endregion
}
