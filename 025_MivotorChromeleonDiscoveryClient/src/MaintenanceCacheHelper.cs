/*
 * Keeps an encrypted file copy and an in-memory copy of the local workstation's ServiceData
 * element. SaveMaintenanceCacheFile picks that element out of a discovery document, writes it
 * through the DES encryptor and caches it. LoadMaintenanceCacheFile returns the cached element, or
 * decrypts and parses the file once. Both methods run under one lock and retry IO failures. A file
 * change clears the initialized flag and reloads.
 */
using Mivotor.Common.Utilities;
using System;
using System.IO;
using System.Security.Cryptography;
using System.Threading;
using System.Xml;
using System.Xml.Linq;
using System.Xml.XPath;

namespace Mivotor.Chromeleon.Discovery.Client
{
    internal static class MaintenanceCacheHelper
    {
        static readonly string s_MaintenanceCacheFileName = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), @"Mivotor\Chromeleon\Cache\LocalMaintenanceWindowSettings.dat");
        /// <summary>
        /// Matches ServiceData below the Server whose Name equals the upper-cased local host name;
        /// for example, host lab-pc gives Name = 'LAB-PC'.
        /// </summary>
        static readonly string s_LocalWorkstationExpression = String.Format("//DiscoveryInfo//Workstations//Server[@Name = '{0}']//ServiceData", UriHelper.NetworkAppropriateLocalHostName.ToUpper());

        /// <summary>
        /// With s_Retries this allows up to 20 attempts, with a 200 ms sleep after each failed one,
        /// so about 4 seconds before giving up.
        /// </summary>
        static readonly int s_RetryDelay = 200;
        static readonly int s_Retries = 20;
        static FileWatcher s_Watcher;
        static DESCryptoServiceProvider s_DES;

        [UnsynchronizedHandler]
        static void OnMaintenanceFileChanged(object sender, FileSystemEventArgs e)
        {
            // Clearing the flag first makes the following load re-read the file instead of
            // returning the cached element.
            s_MaintenanceCacheInitialized = false;
            LoadMaintenanceCacheFile();
        }

        static XElement s_LocalMainenanceCache;
        static bool s_MaintenanceCacheInitialized;
        static readonly Object m_SaveLock = new Object(); //multi threaded save access needs to be protected

        internal static XElement LoadMaintenanceCacheFile()
        {
            lock (m_SaveLock)
            {
            if (s_MaintenanceCacheInitialized)
                return s_LocalMainenanceCache;

            s_LocalMainenanceCache = null;
            // The flag is set before reading, so a missing, empty or unreadable file is remembered
            // as null until a save or a file change resets it.
            s_MaintenanceCacheInitialized = true;

            if (!File.Exists(s_MaintenanceCacheFileName))
                return null;
            var retries = s_Retries;
            var success = false;
            while (!success && retries > 0)
            {
                try
                {

                    using (var inStream = File.Open(s_MaintenanceCacheFileName, FileMode.Open, FileAccess.Read, FileShare.Read))
                    {
                        if (inStream == null || inStream.Length == 0) return null;
                        using (CryptoStream cryptoStream = new CryptoStream(inStream, s_DES.CreateDecryptor(), CryptoStreamMode.Read))
                        using (XmlReader reader = XmlReader.Create(cryptoStream))
                        {
                            try
                            {
                                return s_LocalMainenanceCache = XElement.Load(reader);
                            }
                            catch (XmlException)
                            {
                            }
                        }
                    }
                    // Reached only after an XmlException, which ends the loop without retrying and
                    // falls through to return null.
                    success = true;
                }
                catch (IOException) //try load file again
                {
                }
                catch (Exception)
                {
                    // Any non-IO error stops at once; break skips the sleep.
                    break;
                }
                finally
                {
                    retries--;
                }
                if (!success)
                    Thread.Sleep(s_RetryDelay);
            }
            return null;
            }
        }

        internal static void SaveMaintenanceCacheFile(XDocument doc)
        {
            lock (m_SaveLock)
            {
                XElement workstation = doc.XPathSelectElement(s_LocalWorkstationExpression);
                var retries = s_Retries;
                var success = false;
                while (!success && retries > 0)
                {
                    try
                    {
                        // FileMode.Create truncates the file before the workstation check, so with
                        // no matching element the file is left empty, and LoadMaintenanceCacheFile
                        // reads an empty file as null.
                        using (var stream = File.Open(s_MaintenanceCacheFileName, FileMode.Create, FileAccess.Write, FileShare.None))
                        {
                            if (workstation == null)
                                return;

                            using (CryptoStream cryptoStream = new CryptoStream(stream, s_DES.CreateEncryptor(), CryptoStreamMode.Write))
                            using (XmlWriter writer = XmlWriter.Create(cryptoStream))
                            {
                                workstation.Save(writer);
                                // The saved element becomes the in-memory cache, so a later load
                                // returns it without reading the file.
                                s_LocalMainenanceCache = workstation;
                                s_MaintenanceCacheInitialized = true;
                            }
                        }
                        success = true;
                    }
                    catch (IOException)
                    {
                    }
                    catch (Exception)
                    {
                        break;
                    }
                    finally
                    {
                        retries--;
                    }
                    if (!success)
                        Thread.Sleep(s_RetryDelay);
                }
            }
        }
    }
}
