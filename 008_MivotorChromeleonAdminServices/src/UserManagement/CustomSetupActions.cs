/*
 * Setup upgrade steps for user-management data files, each returning a text log for the installer.
 * UpdateFile is the shared routine. It skips the conversion when the target already exists or the
 * source is missing. Otherwise it loads the old file into the given module object, optionally runs
 * a named parameterless method on it through reflection, and writes it to the new file. Exceptions
 * are caught and appended to the log rather than thrown. Update72to72SR1 and Update72SR2to72SR3
 * delegate to updater classes and return the text of their log files.
 */
namespace Mivotor.Chromeleon.AdminServices.UserManagement
{
    using System;
    using System.Globalization;
    using System.Text;
    using System.Reflection;

    using Mivotor.Chromeleon.Common.UserManagement.Core;
    using Mivotor.Chromeleon.Common.UserManagement.FileAccess;

    using Mivotor.Chromeleon.AdminServices.UserManagement.Proxy;
    using Mivotor.Chromeleon.AdminServices.UserManagement.XmlModule;

    public static class CustomSetupActions
    {
        /// <summary>
        /// Every outcome is reported as log text. An existing newFile counts as done, so running
        /// the step again leaves that file untouched.
        /// </summary>
        static void UpdateFile(StringBuilder log, string startMessage,
            object module, string nodeName, string oldFile, string newFile,
            string updateMethod, string updateMessage)
        {
            try
            {
                log.Append(startMessage + " ");

                if (CmUserFileAccess.FileAccessLayer.FileExists(newFile))
                {
                    log.Append(UserManagementResources.SETUP_UPDATE_MSG_ENCRYPTED_ALREADY_EXISTS + " " + newFile + "\n");
                    return;
                }

                if (!CmUserFileAccess.FileAccessLayer.FileExists(oldFile))
                {
                    log.Append(UserManagementResources.SETUP_UPDATE_MSG_MISSING_UNENCRYPTED + " " + oldFile + "\n");
                    return;
                }

                log.Append(UserManagementResources.SETUP_UPDATE_MSG_UPDATE_REQUIRED + "\n");

                // Load file
                log.Append(UserManagementResources.SETUP_UPDATE_MSG_LOADING +
                    " " + oldFile + "\n");
				// The false here and the true in WriteObjectToFile pair with the log messages
				// about an unencrypted source and an encrypted target.
				CmUserFileAccess.ReadObjectFromFile(module, nodeName, oldFile, false);

                // Update file (if method specified)
                if (!string.IsNullOrEmpty(updateMethod))
                {
                    log.Append(updateMessage + " ");
                    Type type = module.GetType();
                    // The method is looked up among public and non-public instance methods. It is
                    // invoked with no arguments, and its result is cast to bool. A missing method
                    // or a non-bool result raises an exception that the catch below writes to the
                    // log.
                    MethodInfo methodInfo = type.GetMethod(updateMethod, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public);
                    bool ok = (bool)methodInfo.Invoke(module, null);
                    // The returned flag changes only the log text. The file is saved either way.
                    if (ok)
                        log.Append(UserManagementResources.SETUP_UPDATE_MSG_OK + "\n");
                    else
                        log.Append(UserManagementResources.SETUP_UPDATE_MSG_NOT_REQUIRED + "\n");
                }

                // Save file encrypted
                log.Append(UserManagementResources.SETUP_UPDATE_MSG_SAVING +
                    " " + newFile + "\n");
                CmUserFileAccess.WriteObjectToFile(module, nodeName, newFile, true);

                log.Append(UserManagementResources.SETUP_UPDATE_MSG_UPDATE_SUCCESSFUL + "\n");
            }
            catch (Exception exc)
            {
                // The formatted message carries both the exception message and its stack trace.
                log.Append(string.Format(CultureInfo.CurrentCulture,
                    UserManagementResources.SETUP_UPDATE_MSG_ERROR_2, 
                    exc.Message, exc.StackTrace) + "\n");
            }
        }

        static void UpdateFile(StringBuilder log, string startMessage,
            object module, string nodeName, string oldFile, string newFile)
        {
            // Variant without a reflective update step: load and re-save only.
            UpdateFile(log, startMessage, module, nodeName, oldFile, newFile, null, null);
        }

        public static string Update70to71()
        {
            var log = new StringBuilder();
            // The reflective step calls XmlCmUserModuleDataOld's own Update70to71 method after the
            // old UserDb is loaded.
            UpdateFile(log, UserManagementResources.SETUP_UPDATE_MSG_ENCRYPT_USERDB,
                new XmlCmUserModuleDataOld(), "UserDb",
                UserManagementFiles.UserDbOld,
                UserManagementFiles.UserDb,
                "Update70to71",
                UserManagementResources.SETUP_UPDATE_MSG_UPDATING_70_TO_71);
            return log.ToString();
        }

        public static string Update71to72()
        {
            var log = new StringBuilder();
            // Three independent conversions with no update method. UpdateFile catches each error,
            // so one failure does not stop the next.
            UpdateFile(log, UserManagementResources.SETUP_UPDATE_MSG_ENCRYPT_USERDB_NFP,
                new ProxyCacheData(), "NfpCache",
                UserManagementFiles.UserDbNfpOld,
                UserManagementFiles.UserDbNfp);
            UpdateFile(log, UserManagementResources.SETUP_UPDATE_MSG_ENCRYPT_GLOBAL_POLICIES,
                new GlobalPoliciesData(), "GlobalPolicies",
                UserManagementFiles.GlobalPoliciesOld,
                UserManagementFiles.GlobalPolicies);
            UpdateFile(log, UserManagementResources.SETUP_UPDATE_MSG_ENCRYPT_GLOBAL_POLICIES_NFP,
                new ProxyCacheGlobalPoliciesData(), "GlobalPoliciesNfp",
                UserManagementFiles.GlobalPoliciesNfpOld,
                UserManagementFiles.GlobalPoliciesNfp);
            return log.ToString();
        }

        public static string Update72to72SR1()
        {
            var updater = new UserManagementFileStructureUpdater();
            bool updateDone = updater.Update();
            // When the updater reports nothing done, a fixed message is returned instead of the
            // log file's text.
            if (!updateDone) return UserManagementResources.UPGRADE_NOT_REQUIRED;

            return CmUserFileAccess.FileAccessLayer.ReadTextFile(updater.LogFilePathName);
        }

        public static string Update72SR2to72SR3()
        {
            var updater = new UserManagementFileStructureUpdater2();
            bool updateDone = updater.Update();
            if (!updateDone) return UserManagementResources.UPGRADE_NOT_REQUIRED;

            return CmUserFileAccess.FileAccessLayer.ReadTextFile(updater.LogFilePathName);
        }
    }
}
