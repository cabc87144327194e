/*
 * Provides the cryptographic and helper routines for license documents. One certificate, embedded
 * as an assembly resource and loaded once, signs XML: SignDocument wraps the whole document in an
 * enveloping signature object with a given Id. TryGetSignedData verifies that signature and
 * returns the object's content only if the Id matches, and the same key pair encrypts and decrypts
 * whole document elements. Both certificate properties share one lock and keep their instances for
 * the life of the process. Further helpers build an OS description, match users against filter
 * lists, compare Major.Minor versions and recognise local host names.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Management;
using System.Net;
using System.Reflection;
using System.Security;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Security.Cryptography.Xml;
using System.Xml;

using log4net;

using Mivotor.Common;

using Microsoft.Win32;

using Brimerel.Chromeleon;

namespace Mivotor.Chromeleon.Common.LicenseManagement
{
    public class LicenseUtilities
    {
        /// <summary>
        /// Serves both as the Id of the signed data object and as the key name recorded at
        /// encryption. The parameterless signing overloads and both encryption methods use this
        /// same value, so the writer and the reader of a document must agree on it.
        /// </summary>
        private const string LicenseInfoId = "LicenseInfo";
        /// <summary>
        /// Resource names are resolved relative to the namespace of LicenseUtilities, because
        /// LoadCertificate passes this type to GetManifestResourceStream.
        /// </summary>
        public const string CompatibilityCertPath = "Resources.BrimerelCompatibility.pfx";
        public const string CertPath = "Resources.Brimerel.pfx";

        /// <summary>
        /// Created on first property access and never reset afterwards; every read and write
        /// happens under s_SyncRoot.
        /// </summary>
        private static X509Certificate2 s_CompatibilityCertificate;
        private static X509Certificate2 s_Certificate;

        private static readonly ILog s_Logger = LogManager.GetLogger(typeof(LicenseUtilities));
        private static readonly object s_SyncRoot = new object();

        /// <summary>
        /// Writes message into application event log
        /// </summary>
        public static void WriteApplicationEventLog(string message, EventLogEntryType type)
        {
            const string eventLogSourceName = "ChromeleonLicenseServer";
            const string eventLogName = "Application";

            // Registering a source needs administrative rights. Once registered it persists across
            // runs, so later calls skip the creation step.
            if (!EventLog.SourceExists(eventLogSourceName)) {
                EventLog.CreateEventSource(eventLogSourceName, eventLogName);
            }

            EventLog.WriteEntry(eventLogSourceName, message, type);
        }
        /// <summary>
        /// Get the OS version in the form
        /// Winxx (SRx) Vers. a.b Buid c
        /// </summary>
        public static string GetOsVersion()
        {
            string osVersion;

            try {
                // If the WMI query fails or returns no operating system, First throws and the
                // catch below turns the whole result into "Unknown".
                WqlObjectQuery query = new WqlObjectQuery("SELECT * FROM Win32_OperatingSystem");               
                ManagementObjectSearcher searcher = new ManagementObjectSearcher(query);
                ManagementObjectCollection moc = searcher.Get();
                object name = moc.OfType<ManagementObject>().Select(x => x.GetPropertyValue("Caption")).First();
                string caption = name?.ToString() ?? "Unknown";
                // Example: caption "Microsoft Windows 10 Pro", no service pack, ReleaseId "2009"
                // and build 19045 give "Microsoft Windows 10 Pro Vers. 2009 Build 19045".
                if (Environment.OSVersion.ServicePack.Trim().Length > 0) {
                    osVersion = string.Format("{0} ({1}) Vers. {2} Build {3}",
                        caption, Environment.OSVersion.ServicePack, GetWindowsVersionPart(), Environment.OSVersion.Version.Build);
                } else {
                    osVersion = string.Format("{0} Vers. {1} Build {2}",
                        caption, GetWindowsVersionPart(), Environment.OSVersion.Version.Build);
                }
            } catch (Exception) {
                osVersion = "Unknown";
            }
            return osVersion;
        }

        private static string GetWindowsVersionPart()
        {
            // Prefers the registry ReleaseId. When it is missing or empty, falls back to
            // Major.Minor from Environment.OSVersion, for example "6.1".
            string versionPart = GetReleaseId();
            if (!string.IsNullOrEmpty(versionPart)) {
                return versionPart;
            }

            return string.Format("{0}.{1}", Environment.OSVersion.Version.Major, Environment.OSVersion.Version.Minor);
        }

        /// <summary>
        /// Get the Windows release id.
        /// </summary>
        /// <returns>The release id, <c>null</c> if it could not be read.</returns>
        private static string GetReleaseId()
        {
            using (RegistryKey baseKey = Registry.LocalMachine) {
                using (var versionKey = baseKey.OpenSubKey(@"SOFTWARE\Microsoft\Windows NT\CurrentVersion")) {
                    if (versionKey != null) {
                        // The as cast yields null when the value is absent or not a string, and
                        // the caller treats that like a missing key.
                        return versionKey.GetValue("ReleaseId") as string;
                    }
                }
            }
            return null;
        }

        private static SecureString CreateSecureString1()
        {
            return "<COMPATIBILITY_CERTIFICATE_PASSWORD>".MakeSecureString();
        }
        private static SecureString CreateSecureString2()
        {
            return "<CERTIFICATE_PASSWORD>".MakeSecureString();
        }

        /// <summary>
        /// Reads the whole embedded PFX into a buffer, then chooses where the private key is stored
        /// according to the active profile.
        /// </summary>
        private static X509Certificate2 LoadCertificate(string resourceName, SecureString password)
        {
            X509Certificate2 certificate = null;
            byte[] certBuffer = null;
            var assembly = Assembly.GetExecutingAssembly();
            using (Stream certificateStream = assembly.GetManifestResourceStream(typeof(LicenseUtilities), resourceName)) {
                if (certificateStream == null) {
                    // A wrong resource name surfaces here as a DataException rather than a null
                    // certificate.
                    throw new DataException("Certificate resource was not loaded.");
                }
                certBuffer = new byte[(int)certificateStream.Length];
                certificateStream.Read(certBuffer, 0, (int)certificateStream.Length);
            }
            NativeMethods.ProfileType profile = NativeMethods.GetProfile();
            // The Validation and Production profiles import the key into the machine key set, so
            // no loaded user context is needed. All other profiles use the default storage of the
            // current user.
            if (profile == NativeMethods.ProfileType.Validation || profile == NativeMethods.ProfileType.Production) {
                s_Logger.DebugFormat("Profile {0} detected, using key storage that does not require user context", profile);
                certificate = new X509Certificate2(certBuffer, password, X509KeyStorageFlags.MachineKeySet);
            } else {
                certificate = new X509Certificate2(certBuffer, password);
            }

            return certificate;
        }

        /// <summary>
        /// Gets certificate used for validating old customer certificates. Static.
        /// </summary>
        public static X509Certificate2 CompatibilityCertificate
        {
            get {
                // The null check sits inside the lock, so concurrent first calls load the
                // certificate only once.
                lock (s_SyncRoot) {
                    if (s_CompatibilityCertificate == null) {
                        s_CompatibilityCertificate = LoadCertificate(CompatibilityCertPath, CreateSecureString1());
                    }
                }

                return s_CompatibilityCertificate;
            }
        }

        /// <summary>
        /// Gets certificate used for creating a real license. Static.
        /// </summary>
        public static X509Certificate2 Certificate
        {
            get {
                lock (s_SyncRoot) {
                    if (s_Certificate == null) {
                        s_Certificate = LoadCertificate(CertPath, CreateSecureString2());
                    }
                }

                return s_Certificate;
            }
        }

        /// <summary>
        /// Signs XmlDocument. The entire content will be signed.
        /// </summary>
        /// <param name="document">XML document to sign</param>
        public static XmlDocument SignDocument(XmlDocument document)
        {
            // Signs under LicenseInfoId, the Id that the single-argument TryGetSignedData expects.
            return SignDocument(document, LicenseInfoId);
        }

        /// <summary>
        /// Extracts the signed license information. Returns false if failed.
        /// </summary>
        /// <param name="signedDocument">The signed document</param>
        public static bool TryGetSignedData(XmlDocument signedDocument, out XmlDocument dataDocument)
        {
            return TryGetSignedData(signedDocument, LicenseInfoId, out dataDocument);
        }

        /// <summary>
        /// Signs XmlDocument
        /// </summary>
        /// <param name="document">XML document to sign</param>
        /// <param name="signPortion">id of the portion to sign</param>
        public static XmlDocument SignDocument(XmlDocument document, string signPortion)
        {
            if (document == null) {
                throw new ArgumentNullException("document");
            }

            if (string.IsNullOrEmpty(signPortion)) {
                throw new ArgumentNullException("signPortion");
            }

            // Builds an enveloping signature. All child nodes of the input go into a DataObject
            // with the given Id, and the reference "#Id" points at that object. The input document
            // itself is left unchanged.
            DataObject dataToSign = new DataObject();
            SignedXml signedXML = new SignedXml();
            XmlDocument signedDocument = null;

            dataToSign.Data = document.ChildNodes;
            dataToSign.Id = signPortion;

            Reference reference;
            reference = new Reference("#" + signPortion);

            // Signing needs the private key, so the embedded PFX must contain one for Certificate.
            signedXML.SigningKey = Certificate.GetRSAPrivateKey();
            signedXML.AddObject(dataToSign);

            signedXML.AddReference(reference);
            signedXML.ComputeSignature();
            XmlElement signature;

            signature = signedXML.GetXml();
            signedDocument = new XmlDocument();
            // The returned document's root is the Signature element: SignedInfo, SignatureValue
            // and an Object holding the original content.
            signedDocument.LoadXml(signature.OuterXml);

            return signedDocument;
        }

        /// <summary>
        /// Try to extract ingformation. Returns false if failed.
        /// </summary>
        /// <param name="signedDocument">The document</param>
        /// <param name="dataDocument">returning clear text data document</param>
        /// <returns>Successed?</returns>
        public static bool TryGetSignedData(XmlDocument signedDocument, string signPortion, out XmlDocument dataDocument)
        {
            if (signedDocument == null) {
                throw new ArgumentNullException("signedDocument");
            }

            if (string.IsNullOrEmpty(signPortion)) {
                throw new ArgumentNullException("signPortion");
            }
            
            bool result = false;
            // Assigned before any check, so a false result still leaves the caller with an empty
            // document rather than null.
            dataDocument = new XmlDocument();

            SignedXml signedXml = new SignedXml();
            // Matches by tag name anywhere in the document; only the first Signature found is
            // used.
            XmlNodeList nodes = signedDocument.GetElementsByTagName("Signature");
            
            if (nodes.Count > 0) {
                // Load the  element.
                signedXml.LoadXml((XmlElement)nodes[0]);

                // Passing false means the certificate itself is validated as well, not just the
                // signature value.
                if (signedXml.CheckSignature(Certificate, false)) {
                    // read the signed object, check if it is the signed clause. Return if the clause is here
                    DataObject pair = signedXml.Signature.ObjectList[0] as DataObject;

                    // A valid signature over an object with a different Id still yields false, so
                    // one kind of signed portion cannot stand in for another.
                    if (pair != null && pair.Id == signPortion) { // if LicenseInfo meets expectation
                        // The Object element's InnerXml is the original content, which is parsed
                        // into the output document.
                        dataDocument.LoadXml(pair.GetXml().InnerXml); // return value
                        result = true;
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// Verifies a signed XmlDocument
        /// </summary>
        /// <param name="document">XML document to verify</param>
        public static bool VerifySignDocument(XmlDocument document)
        {
            // Runs the same verification as TryGetSignedData without checking the object Id or
            // extracting data. It returns false when no Signature element exists.
            SignedXml signedXml = new SignedXml();
            XmlNodeList nodes = document.GetElementsByTagName("Signature");

            if (nodes.Count > 0) {
                // Load the  element.
                signedXml.LoadXml((XmlElement)nodes[0]);

                return signedXml.CheckSignature(Certificate, false);
            }
            return false;
        }

        /// <summary>
        /// Encrypts XmlDocument
        /// </summary>
        /// <param name="document">XML document to encrypt</param>
        public static XmlDocument EncryptDocument(XmlDocument document)
        {
            if (document == null) {
                throw new ArgumentNullException("document");
            }

            // The clone keeps the caller's document intact; only the copy is encrypted.
            XmlDocument encrypedDocument = (XmlDocument)document.Clone();
            EncryptedXml xmlEncrypt = new EncryptedXml();
            RSACryptoServiceProvider certificatePK = (RSACryptoServiceProvider)Certificate.PublicKey.Key;

            // Encrypt with a key name creates a session key and encrypts the element with it. The
            // session key is then encrypted with this RSA key and tagged with LicenseInfoId, which
            // is what DecryptDocument later looks up.
            xmlEncrypt.AddKeyNameMapping(LicenseInfoId, certificatePK);
            EncryptedData data = xmlEncrypt.Encrypt(encrypedDocument.DocumentElement, LicenseInfoId);
            // With content set to false, the whole root element is replaced, so the result's root
            // becomes EncryptedData.
            EncryptedXml.ReplaceElement(encrypedDocument.DocumentElement, data, false);
            return encrypedDocument;
        }

        /// <summary>
        /// Decrypts XmlDocument
        /// </summary>
        /// <param name="document">XML document to decrypt</param>
        public static void DecryptDocument(XmlDocument document)
        {
            // Decrypts the passed document in place. The private key is mapped under the same name
            // used by EncryptDocument, so DecryptDocument can find it.
            EncryptedXml encrypedXML = new EncryptedXml(document);
            RSACryptoServiceProvider certificatePK = (RSACryptoServiceProvider)Certificate.GetRSAPrivateKey();

            encrypedXML.AddKeyNameMapping(LicenseInfoId, certificatePK);
            encrypedXML.DecryptDocument();
        }
        /// <summary>
        /// Returns true at the first filter that accepts. A null or empty list gives false.
        /// </summary>
        public static bool AcceptedByAnyFilter(IEnumerable<LicenseUserFilter> filterList, LicenseUserIdentification user, string computerName, int processId)
        {
            if (filterList == null) {
                return false;
            }

            foreach (LicenseUserFilter filter in filterList) {
                if (filter.Accepts(user, computerName, processId)) {
                    return true;
                }
            }
            return false;
        }

        public static bool AcceptedByAnyFilter(IEnumerable<LicenseUserFilter> filterList, LicenseUserIdentification user)
        {
            if (filterList == null) {
                return false;
            }

            foreach (LicenseUserFilter filter in filterList) {
                if (filter.Accepts(user)) {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// True if there is a filter that may accept a sessionless user
        /// </summary>
        public static bool AcceptedByAnySessionLessFilter(IEnumerable<LicenseUserFilter> filterList, LicenseUserIdentification user)
        {
            if (filterList == null) {
                return false;
            }

            foreach (LicenseUserFilter filter in filterList) {
                // The && short-circuits, so Accepts is called only on filters flagged for
                // sessionless configurations.
                if (filter.MayAccepptSessionLessConfigurations && filter.Accepts(user)) {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Gets the local product version as C# <see cref="Version"/> object.
        /// </summary>
        public static Version CurrentProductVersion
        {
            get { return ProductInfo.Version; }
        }

        /// <summary>
        /// True if the other side has at least the same or a newer version than the current one.
        /// </summary>
        /// <param name="serverVersion"></param>
        public static bool IsLicenseRequestAllowed(Version serverVersion)
        {
            // Compares against the running product's own version as the client side.
            return IsLicenseRequestAllowed(serverVersion, CurrentProductVersion);
        }

        /// <summary>
        /// True if the other side has at least the same or a newer version than the current one.
        /// </summary>
        /// <param name="serverVersion"></param>
        public static bool IsLicenseRequestAllowed(Version serverVersion, Version clientVersion)
        {
            // Major.Minor comparison
            if (serverVersion.Major > clientVersion.Major) {
                // Only Major and Minor count. Server 8.0 against client 7.3 gives true, server 7.2
                // against client 7.3 gives false, and 7.3.1 against 7.3.9 gives true because build
                // and revision are ignored.
                return true;
            }

            if ((serverVersion.Major == clientVersion.Major) && (serverVersion.Minor >= clientVersion.Minor)) {
                return true;
            }

            return false;
        }

        public static bool TryGetVersion(string data, out Version parsedVersion)
        {
            try {
                // The Version constructor throws on null, empty, malformed or negative parts. Any
                // such failure returns false with version 0.0.
                parsedVersion = new Version(data);
                return true;
            } catch (Exception) {
                parsedVersion = new Version();
                return false;
            }
        }

        /// <summary>
        /// Determines whether the passed host name is a local host name
        /// </summary>
        public static bool IsLocalHostName(string hostName)
        {
            if (string.IsNullOrEmpty(hostName)) {
                return false;
            }

            // Case-insensitive checks run in order. The DNS lookup of "localhost" happens only
            // when the literal name and the machine's host name both fail to match.
            return hostName.Equals("localhost", StringComparison.InvariantCultureIgnoreCase) ||
                   hostName.Equals(Dns.GetHostName(), StringComparison.InvariantCultureIgnoreCase) ||
                   hostName.Equals(Dns.GetHostEntry("localhost").HostName, StringComparison.InvariantCultureIgnoreCase);
        }
    }
}
