/*
 * Holds the settings for launching an external install program, plus a table that turns the
 * program's exit codes into ExitCodeResponse values, and moves those settings in and out of XML.
 * Every persistence route goes through XmlSerializer on DriverConfiguration: to a file, to a
 * string, to a plain byte array, or to a byte array protected with Windows DPAPI. The encrypted
 * form is built from the XML string, so it must be read back with CreateFromEncryptedByteArray or
 * CreateFromEncryptedBinaryFile rather than with the plain readers. An optional static log
 * receives an entry when loading from an encrypted file.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.IO;
using System.Xml.Serialization;

namespace Mivotor.Chromeleon.InstallExeDriver
{
    /// <summary>
    /// Public read/write properties and the implicit parameterless constructor are what
    /// XmlSerializer writes and reads, so a property added here becomes part of the saved format,
    /// and an older file without it leaves the property at its default.
    /// </summary>
    [Serializable]
    public class DriverConfiguration
    {
        public string ProgramFileName { get; set; }
        public string ProgramArguments { get; set; }
        public string ProgramWorkingFolder { get; set; }
        public string MappedDrive { get; set; }
        public string UpdateRootFolder { get; set; }
        public bool ChromeleonServiceManagementIsRequired { get; set; }
        /// <summary>
        /// Null and empty both mean that no exit code is mapped, and GetExitCodeResponse then
        /// reports Failure.
        /// </summary>
        public List<ExitCodeResponseMapping> ExitCodeResponseList { get; set; }

        /// <summary>
        /// Static, so one log is shared by every instance and by the static factory methods;
        /// leaving it null turns logging off without errors.
        /// </summary>
        public static IDriverConfigurationLog Log
        {
            get { return s_Log; }
            set { s_Log = value; }
        }

        #region Utilities

        #region Queries

        /// <summary>
        /// Scans the list in order and takes the first entry whose ExitCode equals exitCode, so a
        /// duplicate code later in the list is ignored. The return value says whether a mapping was
        /// found, and when none is found the out value is still set to Failure. Example: with
        /// mappings {0: Success, 5: Blocked}, exit code 5 gives Blocked and true, and exit code 7
        /// gives Failure and false.
        /// </summary>
        public bool GetExitCodeResponse(int exitCode, out ExitCodeResponse exitCodeResponse)
        {
            var isMapped = false;
            exitCodeResponse = ExitCodeResponse.Failure;

            if (this.ExitCodeResponseList != null)
            {
                foreach (var mapping in this.ExitCodeResponseList)
                {
                    if (mapping.ExitCode == exitCode)
                    {
                        exitCodeResponse = mapping.Response;
                        isMapped = true;
                        break;
                    }
                }
            }

            return isMapped;
        }

        #endregion // Queries

        #region XML file I/O

        public void SaveToXmlFile(string fileName)
        {
            // StreamWriter on a path creates the file or overwrites an existing one, and disposing
            // it closes the file even if serialization throws.
            using (var writer = new StreamWriter(fileName))
            {
                var serializer = new XmlSerializer(this.GetType());
                serializer.Serialize(writer, this);
                writer.Flush();
            }
        }

        /// <summary>
        /// The serializer type is fixed to DriverConfiguration; malformed XML makes Deserialize
        /// throw InvalidOperationException.
        /// </summary>
        public static DriverConfiguration CreateFromXmlFile(string fileName)
        {
            using (var reader = File.OpenRead(fileName))
            {
                var serializer = new XmlSerializer(typeof(DriverConfiguration));
                return serializer.Deserialize(reader) as DriverConfiguration;
            }
        }

        #endregion // XML file I/O

        #region XML string I/O

        /// <summary>
        /// Because the target is a StringWriter, the XML declaration names UTF-16. The encrypted
        /// path stores this text as UTF-8, but its reader decodes the bytes as UTF-8 itself and
        /// parses from a string, so the declared encoding is never consulted.
        /// </summary>
        public string ToXmlString()
        {
            using (var writer = new StringWriter())
            {
                var serializer = new XmlSerializer(this.GetType());
                serializer.Serialize(writer, this);

                return writer.ToString();
            }
        }

        public static DriverConfiguration CreateFromXmlString(string xmlString)
        {
            using (var reader = new StringReader(xmlString))
            {
                var serializer = new XmlSerializer(typeof(DriverConfiguration));
                return serializer.Deserialize(reader) as DriverConfiguration;
            }
        }

        #endregion // XML string I/O

        #region Byte array I/O

        /// <summary>
        /// Writes XML bytes directly to a MemoryStream with no string step; CreateFromByteArray
        /// reads them back the same way. ToArray copies the contents out before the stream is
        /// disposed.
        /// </summary>
        public byte[] ToByteArray()
        {
            byte[] byteArray = null;

            using (var memoryStream = new MemoryStream())
            {
                var serializer = new XmlSerializer(typeof(DriverConfiguration));
                serializer.Serialize(memoryStream, this);

                byteArray = memoryStream.ToArray();
            }

            return byteArray;
        }

        public static DriverConfiguration CreateFromByteArray(byte[] byteArray)
        {
            DriverConfiguration retVal = null;

            using (var memoryStream = new MemoryStream(byteArray))
            {
                var serializer = new XmlSerializer(typeof(DriverConfiguration));
                retVal = (DriverConfiguration)serializer.Deserialize(memoryStream);
            }

            return retVal;
        }

        #endregion // Byte array I/O

        #region Encrypted byte array I/O

        /// <summary>
        /// Protects the UTF-8 bytes of the XML text with DPAPI. With CurrentUser scope, only the
        /// same Windows user account can unprotect the result, and the same entropy bytes must be
        /// supplied, which both methods take from the static fields below.
        /// </summary>
        public byte[] ToEncryptedByteArray()
        {
            string xmlString = ToXmlString();
            return ProtectedData.Protect(
                        Encoding.UTF8.GetBytes(xmlString),
                        s_EntropyByteArray,
                        s_ProtectionScope);
        }

        /// <summary>
        /// Reverses ToEncryptedByteArray: it unprotects, decodes as UTF-8, then parses the string.
        /// Another user account, altered data or different entropy makes Unprotect throw
        /// CryptographicException.
        /// </summary>
        public static DriverConfiguration CreateFromEncryptedByteArray(byte[] encryptedByteArray)
        {
            var byteArray = ProtectedData.Unprotect(
                                encryptedByteArray,
                                s_EntropyByteArray,
                                s_ProtectionScope);

            return CreateFromXmlString(Encoding.UTF8.GetString(byteArray));
        }

        #endregion // Encrypted byte array I/O

        #region Encrypted byte array file I/O

        /// <summary>
        /// Overwrites any existing file with the protected bytes, which only
        /// CreateFromEncryptedBinaryFile under the same user account can turn back into a
        /// configuration.
        /// </summary>
        public void SaveToEncryptedBinaryFile(string fileName)
        {
            var byteArray = ToEncryptedByteArray();
            File.WriteAllBytes(fileName, byteArray);
        }

        /// <summary>
        /// The log entry is written before reading, so it appears even when the file is missing or
        /// cannot be decrypted.
        /// </summary>
        public static DriverConfiguration CreateFromEncryptedBinaryFile(string fileName)
        {
            LogInfo("Creating driver configuration from file {0}", fileName);
            return CreateFromEncryptedByteArray(File.ReadAllBytes(fileName));
        }

        #endregion // Encrypted byte array file I/O

        private static void LogError(string messageFormat, params object[] args)
        {
            if (s_Log != null)
            {
                s_Log.ErrorFormat(messageFormat, args);
            }
        }

        /// <summary>
        /// Formats and forwards only when a log is set; with no log the call does nothing.
        /// </summary>
        private static void LogInfo(string messageFormat, params object[] args)
        {
            if (s_Log != null)
            {
                s_Log.InfoFormat(messageFormat, args);
            }
        }

        #endregion // Utilities

        #region Attributes

        /// <summary>
        /// Extra entropy mixed into DPAPI protection; changing it makes every previously saved
        /// encrypted configuration unreadable.
        /// </summary>
        private static readonly byte[] s_EntropyByteArray = Encoding.UTF8.GetBytes("PWY");
        private static readonly DataProtectionScope s_ProtectionScope = DataProtectionScope.CurrentUser;
        private static IDriverConfigurationLog s_Log = null;

        #endregion // Attributes
    }

    /// <summary>
    /// XmlSerializer writes these by member name, so renaming a member breaks existing
    /// configuration files, while the numbers matter only where the enum is cast to int.
    /// </summary>
    public enum ExitCodeResponse : int
    {
        Success = 0,                    // Indicates success
        Failure,                        // Indicates failure
        RestartRequired,                // Indicates success, Chromeleon stopped and needs to be restarted
        Blocked,                        // Indicates Chromeleon currently running and prevents installation/removal
        RestartSuccess,                 // Indicates Success (after an extended job, do not show completion message and restart Chromeleon again)
        RebootSuccess                   // Indicates Success; reboot required.
    }

    /// <summary>
    /// One row of the exit code table. As a struct it is copied by value, so changing an item read
    /// from the list does not change the list.
    /// </summary>
    [Serializable]
    public struct ExitCodeResponseMapping
    {
        public int ExitCode;
        public ExitCodeResponse Response;
    }

    /// <summary>
    /// Anything that has these two formatting methods can be plugged into DriverConfiguration.Log.
    /// </summary>
    public interface IDriverConfigurationLog
    {
        void InfoFormat(string messageFormat, params object[] args);
        void ErrorFormat(string messageFormat, params object[] args);
    }
}
