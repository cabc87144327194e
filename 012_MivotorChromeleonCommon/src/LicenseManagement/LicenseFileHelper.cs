/*
 * Parses a license XML document whose license data sits inside a Signature root, exposing its
 * serial number, optional expiration date and per-version feature counts, and maps serial numbers
 * to license files under the common application data folder for reading and writing. The
 * constructor loads the text with external resolution off, registers the sig and cm prefixes, then
 * ParseFile reads expiration, serial number and picks one version node for the running product's
 * major and minor version. GetFeatureSet reads counts from that node, and WriteToHd saves the
 * document only when CheckSignature verifies it with the embedded RSA public key.
 */
using System;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Security.Cryptography;
using System.Security.Cryptography.Xml;
using System.Xml;
using System.Xml.XPath;
using log4net;
using Brimerel.Chromeleon;

namespace Mivotor.Chromeleon.Common.LicenseManagement
{
    internal class LicenseFileHelper
    {
        #region Nodes and node names

        /// <summary>
        /// Names of the elements and attributes read from the license XML.
        /// </summary>
        private const string SerialNumberNode = "SerialNumber";

        private const string ChromeleonVersionNode = "ChromeleonVersion";
        private const string MajorAttribute = "Major";
        private const string MinorAttribute = "Minor";

        private const string LicenseFeatureNode = "LicenseFeature";
        private const string LicenseFeatureNameAttribute = "Name";
        private const string LicenseFeatureCountAttribute = "Count";

        private const string ExpirationDateNode = "ExpirationDate";

        /// <summary>
        /// Base file name; GetLicensePath adds an underscore and the serial number for
        /// serial-specific files and always sets the cmlic extension.
        /// </summary>
        private const string LicenseFileName = "Chromeleon7";

        #endregion Nodes and node names

        private static readonly ILog m_Logger = LogManager.GetLogger(typeof (LicenseFileHelper));
        private static string s_LicensePath;

        /// <summary>
        /// Holds the whole parsed document so WriteToHd can save it as loaded and CheckSignature
        /// can verify it.
        /// </summary>
        private readonly XmlDocument m_LicenseDocument = new XmlDocument();
        private readonly XmlNamespaceManager m_NameSpaceManager = new XmlNamespaceManager(new NameTable());

        private long m_SerialNumber;
        private bool m_CanExpire;
        private bool m_LicenseMatchesCurrentProgramVersion;
        private DateTimeOffset? m_ExpirationDate = null;
        private Version m_ProductVersion;

        /// <summary>
        /// Version-specific license element chosen by ParseFile; it stays null when no element fits
        /// the running version, and GetFeatureSet then returns an empty-constructed feature set.
        /// </summary>
        private XPathNavigator m_LicenseDataNode;

        /// <summary>
        /// Only XmlException from malformed text is turned into LicenseFileException here;
        /// ParseFile throws LicenseFileException itself for missing nodes, while FormatException or
        /// OverflowException from parsing the serial number or expiration date reaches the caller
        /// unchanged.
        /// </summary>
        public LicenseFileHelper(string xmlData)
        {
            try
            {
                m_ProductVersion = ProductInfo.Version;

                // With no resolver, LoadXml does not fetch external DTDs or entities referenced by
                // the license text.
                m_LicenseDocument.XmlResolver = null;
                m_LicenseDocument.LoadXml(xmlData);

                //add the document namespaces to a namespace manager
                m_NameSpaceManager.AddNamespace("sig", "http://www.w3.org/2000/09/xmldsig#");
                // The license elements carry no namespace; mapping cm to the empty namespace lets
                // the XPath expressions below name them with a prefix the manager can resolve.
                m_NameSpaceManager.AddNamespace("cm", string.Empty);

                // Must run after both prefixes are registered, since the XPath lookups in
                // ParseFile and its helpers resolve sig or cm through m_NameSpaceManager.
                ParseFile();
            }
            catch (XmlException e)
            {
                // Invalid XML...
                m_Logger.Error("License file error - possible invalid schema?", e);
                throw new LicenseFileException(e.Message, e);
            }
        }

        /// <summary>
        /// Built once and cached: CommonApplicationData\Mivotor\Chromeleon.
        /// </summary>
        public static string LicenseRootPath
        {
            get
            {
                if (s_LicensePath == null)
                {
                    s_LicensePath = Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData);
                    s_LicensePath = Path.Combine(s_LicensePath, "Mivotor");
                    s_LicensePath = Path.Combine(s_LicensePath, "Chromeleon");
                }
                return s_LicensePath;
            }
        }

        public long SerialNumber
        {
            get { return m_SerialNumber; }
        }

        public XmlDocument LicenseDocument
        {
            get { return m_LicenseDocument; }
        }

        public bool CanExpire
        {
            get { return m_CanExpire; }
        }

        public bool LicenseMatchesCurrentProgramVersion
        {
            get
            { return m_LicenseMatchesCurrentProgramVersion; }
        }

        public DateTimeOffset? ExpirationDate
        {
            get { return m_ExpirationDate; }
        }

        /// <summary>
        /// Fills the parsed fields in a fixed order: expiration date, serial number, then the
        /// version node; each step calls LicenseInfo, so a missing license element fails on the
        /// first step with LicenseFileException.
        /// </summary>
        private void ParseFile()
        {
            XPathExpression expr = null;
            XPathNavigator foundNode = null;

            m_CanExpire = GetGracePeriod(out m_ExpirationDate);

            m_SerialNumber = GetSerialNumber();

            // 1) Try to find a <ChromeleonVersion> node that matches the version of the
            //    application + license management.
            m_LicenseMatchesCurrentProgramVersion = false;

            XmlNode info = LicenseInfo();

            if (info == null)
            {
                m_Logger.Error("No license node - invalid xml?");
                throw new LicenseFileException(Properties.Resources.InvalidXml);
            }

            XPathNavigator licenseInfoNavigator = info.CreateNavigator();

            // Exact match first: for a running version 7.2 the predicates become number(@Major) =
            // 7 and number(@Minor) = 2, and number() lets an attribute written as 02 match as
            // well.
            string xPath = string.Format(
              "cm:{0}[number(@{1}) = {2}][number(@{3}) = {4}]",
              ChromeleonVersionNode,
              MajorAttribute,
              m_ProductVersion.Major,
              MinorAttribute,
              m_ProductVersion.Minor);

            expr = licenseInfoNavigator.Compile(xPath);
            // Binds the compiled expression to the manager so the cm prefix resolves; without this
            // context, selecting with a prefixed expression raises XPathException.
            expr.SetContext(m_NameSpaceManager);

            foundNode = licenseInfoNavigator.SelectSingleNode(expr);

            if (foundNode != null)
            {
                m_Logger.Info("Found matching license node for the current Chromeleon version");
                m_LicenseMatchesCurrentProgramVersion = true;
                m_LicenseDataNode = foundNode;
                return;
            }

            // If there is no version that "fits" the actual Chromeleon version try to
            // find the one with the highest minor version but same major version...
            string xpath_minorAttrib = string.Format("number(@{0})", MinorAttribute);

            // The fallback keeps the major version and accepts only minors at or above the running
            // one; with a running 7.2 and nodes for 7.1, 7.3 and 7.5, the sort below picks 7.5,
            // while a file with only 7.1 finds nothing.
            xPath = string.Format(
              "cm:{0}[number(@{1}) = {2}][number(@{3}) >= {4}]",
              ChromeleonVersionNode,
              MajorAttribute,
              m_ProductVersion.Major,
              MinorAttribute,
              m_ProductVersion.Minor);

            expr = licenseInfoNavigator.Compile(xPath);
            expr.SetContext(m_NameSpaceManager);
            // Sorts numerically on the minor attribute, highest first, so the first node after
            // MoveNext is the largest accepted minor.
            expr.AddSort(xpath_minorAttrib, XmlSortOrder.Descending, XmlCaseOrder.None, string.Empty, XmlDataType.Number);

            XPathNodeIterator nodes = licenseInfoNavigator.Select(expr);

            if (nodes.Count > 0 && nodes.MoveNext())
            {
                m_LicenseMatchesCurrentProgramVersion = true;
                m_LicenseDataNode = nodes.Current;
                m_Logger.InfoFormat("Using license node for CM {0}.{1}",
                  m_LicenseDataNode.GetAttribute(MajorAttribute, string.Empty),
                  m_LicenseDataNode.GetAttribute(MinorAttribute, string.Empty));
                return;
            }

            // No node fits: construction still succeeds with only a warning, m_LicenseDataNode
            // stays null and the license reports that it does not match the program version.
            m_LicenseMatchesCurrentProgramVersion = false;
            m_Logger.Warn("Can't find a matching license node for the current Chromeleon version");
        }

        /// <summary>
        ///   Returns the path for a certain 7 license with a certain serial number on the harddisk.
        ///   a SerialNumber less or equal to zero will yield the license path for a license that is
        ///   not targetet for a specific serialnumber
        /// </summary>
        private static string GetLicensePath(long serialNumber)
        {
            // For serial 12345 this yields LicenseRootPath combined with LicenseFileName plus
            // _12345 and the cmlic extension; any serial of zero or below gives the
            // serial-independent name with the same extension.
            string fileName;
            string path = LicenseRootPath;
            if (serialNumber > 0)
            {
                fileName = string.Format("{0}_{1}", LicenseFileName, serialNumber);
            }
            else
            {
                fileName = LicenseFileName;
            }
            path = Path.Combine(path, fileName);
            path = Path.ChangeExtension(path, "cmlic");
            return path;
        }

        /// <summary>
        ///   Returns true if there is a license file that is targeted at all serialnumbers
        /// </summary>
        public static bool LicenseOnHd()
        {
            string fileName = GetLicensePath(-1);

            return File.Exists(fileName);
        }

        /// <summary>
        ///   Returns true if there is a license file that is targeted at the given serialnumber
        /// </summary>
        public static bool LicenseOnHd(long serialNumber)
        {
            // Zero is rejected as well, since GetLicensePath would map it to the
            // serial-independent file that the parameterless overload checks.
            if (serialNumber <= 0)
            {
                throw new ArgumentException("serialNumber");
            }

            string fileName = GetLicensePath(serialNumber);

            return File.Exists(fileName);
        }

        /// <summary>
        ///   Writes the license information to the harddisk
        /// </summary>
        public bool WriteToHd(long serialNumber)
        {
            // Serial zero is allowed here and writes the serial-independent file.
            bool ret = false;
            if (serialNumber < 0)
            {
                throw new ArgumentException("serialNumber");
            }

            // IOException, including DirectoryNotFoundException when the license folder does not
            // exist, is logged and turns into false; other exceptions, such as
            // UnauthorizedAccessException or one raised by CheckSignature, reach the caller.
            try
            {
                if (CheckSignature())
                {
                    string fileName = GetLicensePath(serialNumber);
                    m_LicenseDocument.Save(fileName);
                    ret = true;
                }
                else
                {
                    m_Logger.Error("The license seems to be tampered. Failed to write the license information to the harddisk");
                }
            }
            catch (IOException e)
            {
                m_Logger.Error("Exception during write operation: license file to harddisk", e);
            }

            return ret;
        }

        /// <summary>
        ///   Reads the license information from the harddisk.
        ///   Null will be returned if the license information could not be read from the harddisk.
        /// </summary>
        public static ReadResult ReadFromHd(long serialNumber, out LicenseFileHelper helper)
        {
            // helper is cleared first so it is null on every return other than Successful; IOError
            // covers any IOException, including a file removed between the existence check and the
            // open, while other exceptions, such as FormatException from the serial number,
            // propagate.
            helper = null;
            try
            {
                string content = string.Empty;
                string fileName = GetLicensePath(serialNumber);

                if (!File.Exists(fileName))
                {
                    return ReadResult.FileNotFound;
                }

                // Sharing read, write and delete lets the read succeed while another process holds
                // the file open for writing or deleting.
                using (
              var fs = new FileStream(fileName, FileMode.Open, FileAccess.Read,
                                      FileShare.ReadWrite | FileShare.Delete))
                using (var reader = new StreamReader(fs))
                {
                    content = reader.ReadToEnd();
                }
                helper = new LicenseFileHelper(content);
                return ReadResult.Successful;
            }
            catch (LicenseFileException e)
            {
                m_Logger.Error("Failed to read license information from the harddisk", e);
                return ReadResult.LicenseFileError;
            }
            catch (IOException e)
            {
                m_Logger.Error("Failed to read license information from the harddisk", e);
                return ReadResult.IOError;
            }
        }

        /// <summary>
        /// Reads the key XML from the manifest resource, builds an RSA key from it, loads the first
        /// element whose tag name is Signature into SignedXml and returns its verification against
        /// that key; errors reading the resource are logged and rethrown.
        /// </summary>
        public bool CheckSignature()
        {
            // The signature is verified with the public key embedded as a resource.

            string keyData;

            try
            {
                Stream stream = Assembly.GetExecutingAssembly().GetManifestResourceStream("Mivotor.Chromeleon.Common.Mivotor_LIC_Public_Key.xml");
                using (StreamReader sr = new StreamReader(stream))
                {
                    keyData = sr.ReadToEnd();
                }
            }
            catch (Exception e)
            {
                m_Logger.Error("Error occurred in the license signature validation process", e);
                throw;
            }

            var key = new RSACryptoServiceProvider();
            key.FromXmlString(keyData);

            var sig = new SignedXml();

            var nodeList = m_LicenseDocument.GetElementsByTagName("Signature");
            sig.LoadXml((XmlElement)nodeList[0]);
            return sig.CheckSignature(key);
        }

        /// <summary>
        /// Reflects over the public fields of LicenseFeatures that carry FeatureAttribute and, for
        /// each, looks for any child element of the chosen version node whose Name attribute equals
        /// the field name; a field Foo with a child carrying Name Foo and Count 3 yields flags[Foo]
        /// = 3.
        /// </summary>
        public IFeatureSet GetFeatureSet()
        {
            IFeatureSet result = null;

            var flags = new LicenseFlagAssignments();
            if (m_LicenseDataNode != null)
            {
                var type = typeof(LicenseFeatures);
                foreach (var fieldInfo in type.GetFields())
                {
                    var attribute = Attribute.GetCustomAttribute(fieldInfo, typeof(FeatureAttribute)) as FeatureAttribute;
                    if (attribute != null)
                    {
                        var xExpr = string.Format("./*[@{0}=\"{1}\"]", LicenseFeatureNameAttribute, fieldInfo.Name);

                        var child = m_LicenseDataNode.SelectSingleNode(xExpr);
                        if (child != null)
                        {
                            string countText = child.GetAttribute(LicenseFeatureCountAttribute, string.Empty);
                            // A Count of 0 leaves no entry because the LicenseFlagAssignments
                            // indexer drops zeros; a missing Count attribute yields an empty
                            // string and int.Parse throws FormatException.
                            flags[fieldInfo.Name] = int.Parse(countText, CultureInfo.InvariantCulture);
                        }
                        else
                        {
                            m_Logger.InfoFormat("No license for \"{0}\" found", fieldInfo.Name);
                        }
                    }
                }

                result = new FeatureSet(flags);
            }
            else
            {
                result = new FeatureSet();
                m_Logger.ErrorFormat("Node not found - invalid license file?");
            }

            return result;
        }

        /// <summary>
        ///   Returns the serial number
        /// </summary>
        /// <returns>the serial number found in the license file.</returns>
        private long GetSerialNumber()
        {
            XmlNode info = LicenseInfo();

            // SerialNumberNode names an attribute of the license element, not a child element.
            XmlNode serialNode = info.Attributes[SerialNumberNode];

            if (serialNode == null)
            {
                m_Logger.Error("No serial number node - invalid xml?");
                throw new LicenseFileException(Properties.Resources.InvalidXml);
            }

            // Parsed with invariant culture; a non-numeric or out-of-range value throws
            // FormatException or OverflowException, which is not wrapped.
            return long.Parse(serialNode.InnerText, CultureInfo.InvariantCulture);
        }

        /// <summary>
        ///   Returns the expiration date.
        /// </summary>
        /// <param name = "expirationDate">
        ///   The license expiration date. Null if the license does not expire.
        /// </param>
        /// <returns>true if the license may expire; false otherwise.</returns>
        private bool GetGracePeriod(out DateTimeOffset? expirationDate)
        {
            expirationDate = null;

            string xPath = string.Format("cm:{0}", ExpirationDateNode);

            XmlNode info = LicenseInfo();

            XmlNode searchNode = info.SelectSingleNode(xPath, m_NameSpaceManager);

            if (searchNode != null)
            {
                // The text must follow the universal sortable pattern u, a four-digit year through
                // seconds with a trailing Z, or ParseExact throws FormatException; a missing
                // element means the license cannot expire.
                expirationDate = DateTimeOffset.ParseExact(searchNode.InnerText, "u", CultureInfo.InvariantCulture);

                return true;
            }

            return false;
        }

        /// <summary>
        /// Selects the license element under the Object with Id LicenseInfo inside the root
        /// Signature, using both registered prefixes; it is looked up again on each call and throws
        /// LicenseFileException when absent, so callers never receive null.
        /// </summary>
        private XmlNode LicenseInfo()
        {
            XmlNode info = m_LicenseDocument.SelectSingleNode("/sig:Signature/sig:Object[@Id=\"LicenseInfo\"]/cm:ChromeleonLicense", m_NameSpaceManager);

            if (info == null)
            {
                m_Logger.Error("No license node - invalid xml?");
                throw new LicenseFileException(Properties.Resources.InvalidXml);
            }

            return info;
        }
    }
}
