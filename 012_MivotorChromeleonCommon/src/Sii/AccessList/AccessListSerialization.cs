using System;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Xml;
using Mivotor.Common.Serialization;
using Mivotor.Chromeleon.Common.LicenseManagement;
using log4net;

namespace Mivotor.Chromeleon.Common.Sii.AccessList
{
    internal static class AccessListSerialization
    {
        private static readonly ILog s_Logger = LogManager.GetLogger(typeof (AccessListSerialization));
        private const string SerializationId = "AccessListContainer";
        internal const string FileName = "Brimerel.Chromeleon.Sii.AccessList.xml";

        /// <summary>
        /// Reads an unsigned and unencrypted xml file.
        /// </summary>
        /// <param name="reader">Any reader that allows the caller to read from an XML file e.g. a XmlTextReader</param>
        /// <returns>Retruns a The constellation in the field or null if an exception was thrown.</returns>
        internal static AccessList ReadFrom(XmlReader reader)
        {
            // Any failure, including malformed XML, is logged and gives null, which the checks
            // constructor treats as a missing list.
            AccessList accessList = null;

            try
            {
                var document = new XmlDocument();
                document.Load(reader);

                var cmDataReader = new CmDataReader(document);
                accessList = cmDataReader.Source.ReadObject(SerializationId, new AccessList(), true);
            }
            catch (Exception exception)
            {
                s_Logger.Fatal(exception);
            }

            return accessList;
        }

        /// <summary>
        /// Writes a AccessList to an XML file
        /// </summary>
        /// <param name="writer"></param>
        /// <param name="accessList"></param>
        internal static void WriteTo(XmlWriter writer, AccessList accessList)
        {
            var cmDataWriter = new CmDataWriter();
            cmDataWriter.Target.WriteObject(SerializationId, accessList);
            cmDataWriter.XmlDocument.WriteTo(writer);
        }

        /// <summary>
        /// This method reads a signed and encrypted xml file.
        /// </summary>
        /// <param name="reader">Any reader that allows the caller to read from an XML file e.g. a XmlTextReader</param>
        /// <returns>Retruns a The constellation in the field or null if an exception was thrown, i.e. the signature verification failed.</returns>
        internal static AccessList SecuredReadFrom(XmlReader reader)
        {
            AccessList accessList = null;

            try
            {
                var document = new XmlDocument();
                document.Load(reader);

                XmlDocument encryptDocument;

                // Only data whose signature checks out is decrypted; otherwise null is returned
                // and every check denies.
                if (LicenseUtilities.TryGetSignedData(document, SerializationId, out encryptDocument))
                {
                    // load data and decrypt first
                    var xmlElements = encryptDocument.GetElementsByTagName("EncryptedData");
                    var encryptedXmlDocument = new XmlDocument();
                    // Only the first EncryptedData element is used; if there is none, the indexer
                    // gives null and the import throws, which ends in the catch below.
                    var importNode = encryptedXmlDocument.ImportNode(xmlElements[0], true);
                    encryptedXmlDocument.AppendChild(importNode);
                    LicenseUtilities.DecryptDocument(encryptedXmlDocument);

                    // Read all
                    var cmDataReader = new CmDataReader(encryptedXmlDocument);
                    accessList = cmDataReader.Source.ReadObject(SerializationId, new AccessList(), true);
                }
                else
                {
                    s_Logger.Error("The SII access list has been altered. Signature check failed.");
                }
            }
            catch (Exception exception)
            {
                s_Logger.Fatal("SecuredReadFrom:");
                s_Logger.Fatal(exception);
            }

            return accessList;
        }

        /// <summary>
        /// This method reads a signed and encrypted xml file from the module info file located.
        /// This static method opens the XML file with access permission only if authenticated, so it need full trust.
        /// </summary>
        /// <returns>Retruns a The constellation in the field or null if an exception was thrown, i.e. the signature verification failed.</returns>
        public static AccessList SecuredReadFrom()
        {
            // The file is expected next to this assembly, not in the working directory.
            string signedFilePath = Path.Combine(Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location),
                                                   FileName);

            using (var reader = new XmlTextReader(signedFilePath))
            {
                // DTDs are refused so the file cannot pull in entity expansions or external
                // definitions.
                reader.DtdProcessing = DtdProcessing.Prohibit;
                return SecuredReadFrom(reader);
            }
        }

        /// <summary>
        /// This method writes an access list into a signed and encrypt xml file
        /// </summary>
        /// <param name="writer">Any writer that allows the caller to write to an XML file e.g. a XmlTextWriter</param>
        /// <param name="accessList">The access list that wants to written into signed and encrypted xml file</param>
        internal static void SecuredWriteTo(XmlWriter writer, AccessList accessList)
        {
            var cmDataWriter = new CmDataWriter();
            cmDataWriter.Target.WriteObject(SerializationId, accessList);
            var xmlResultDoc = new XmlDocument();
            var resultRootElement = xmlResultDoc.CreateElement(SerializationId, string.Empty);
            xmlResultDoc.AppendChild(resultRootElement);

            // Write version outside the encryption
            var versionElement = xmlResultDoc.CreateElement("Version");
            // Apply the necessary formating IFormattable.ToString() overloads to write containers
            versionElement.InnerText = accessList.Version.ToString(CultureInfo.InvariantCulture);
            resultRootElement.AppendChild(versionElement);

            // Encrypt the Rest
            var encryptedXmlDoc = LicenseUtilities.EncryptDocument(cmDataWriter.XmlDocument);
            var importedNode = xmlResultDoc.ImportNode(encryptedXmlDoc.FirstChild, true);
            resultRootElement.AppendChild(importedNode);
            // Signing comes last so the signature covers both the plain version and the encrypted
            // body.
            var document = LicenseUtilities.SignDocument(xmlResultDoc, SerializationId);

            // wirte the signed doc to the writer
            document.WriteTo(writer);
        }
    }
}
