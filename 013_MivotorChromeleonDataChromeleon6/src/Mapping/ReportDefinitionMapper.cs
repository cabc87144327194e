/*
 * Loads a report definition's blob and timestamps from CM6, reusing cached results kept per mapper
 * and keyed by the object's moniker. On a miss, the RDF file's definition is cut down to its
 * PrinterLayout element. The printer layout F1 image is appended inside that element when present.
 * The result is stored as UTF-8 bytes together with the file's creation and update dates.
 */
using System;
using System.IO;
using System.Xml;
using Mivotor.Chromeleon.Data.Chromeleon6DataAccess.Logging;
using Mivotor.Chromeleon.Data.Common;
using Mivotor.Chromeleon.Data.Interfaces;
using Mivotor.Chromeleon.Data.Utilities;

namespace Mivotor.Chromeleon.Data.Chromeleon6DataAccess.Mapping
{
    internal class ReportDefinitionMapper : BaseChromeleon6Mapper
    {
        /// <summary>
        /// One cache per mapper instance, so entries are not shared with other mappers.
        /// </summary>
        private readonly ReportDefinitionBlobDataCache m_BlobDataCache = new ReportDefinitionBlobDataCache();

        public ReportDefinitionMapper(Chromeleon6ConnectionAdapter connectionAdapter)
            : base(connectionAdapter, typeof(IReportDefinition))
        {
        }

        public override void LoadData(IDataItem item)
        {
            var data = ((ReportDefinition)item).Data;
            CM6SDKLib.CmObjLocation location = GetObjLocation(item);
            try
            {
                var blobData = m_BlobDataCache.TryGetData(location.Moniker);
                if (blobData == null)
                {
                    // Reached on a miss or when the cached bytes were collected; both COM objects
                    // are released in finally blocks even if parsing throws.
                    CM6SDKLib.CmRdfFile rdfFile = location.RdfFile();
                    try
                    {
                        var xml = GetXmlOfPrinterLayoutNode(rdfFile.Definition);
                        // The image is only appended under an existing root. If no PrinterLayout
                        // was found, the document is empty, OuterXml is an empty string and the
                        // blob is zero bytes.
                        if (xml.DocumentElement != null && !string.IsNullOrEmpty(rdfFile.PrinterLayoutF1Image))
                        {
                            AppendPrinterLayoutF1Image(xml, rdfFile.PrinterLayoutF1Image);
                        }
                        blobData = new ReportDefinitionBlobData(System.Text.Encoding.UTF8.GetBytes(xml.OuterXml), rdfFile.CreationDate, rdfFile.UpdateDate);
                    }
                    finally
                    {
                        SafeReleaseComObject(rdfFile);
                    }
                    m_BlobDataCache.AddCache(location.Moniker, blobData);
                }

                data.BlobData = blobData.Bytes;
                data.CreationLogEntry = CreateLogEntry(blobData.CreationTime, string.Empty);
                data.LastUpdateLogEntry = CreateLogEntry(blobData.LastUpdateTime, string.Empty);
            }
            finally
            {
                SafeReleaseComObject(location);
            }
        }

        /// <summary>
        /// The element root of XML r4d file is DIChromeleon_V4_ReportDefinition.
        /// But the element, which describes the source of the file, is PrinterLayout.
        /// So we only read the node corresponding to PrinterLayout from XML r4d file.
        /// </summary>
        /// <param name="rdfString"></param>
        /// <returns></returns>
        private static XmlDocument GetXmlOfPrinterLayoutNode(string rdfString)
        {
            var xd = new XmlDocument();

            if (!string.IsNullOrEmpty(rdfString))
            {
                using (var xtr = new XmlTextReader(new StringReader(rdfString)))
                {
                    // No resolver is set, so external DTDs or entities referenced by the
                    // definition are not fetched.
                    xtr.XmlResolver = null;
                    while (xtr.Read())
                    {
                        // Only the first PrinterLayout element is taken; ReadNode consumes its
                        // whole subtree and the loop then stops.
                        if (xtr.NodeType == XmlNodeType.Element && xtr.Name.Equals("PrinterLayout"))
                        {
                            System.Xml.XmlNode xmlNode = xd.ReadNode(xtr);
                            if (xmlNode == null)
                            {
                                break;
                            }

                            xd.AppendChild(xmlNode);
                            break;
                        }
                    }
                }
            }

            return xd;
        }

        private void AppendPrinterLayoutF1Image(XmlDocument xmlDoc, string f1ImageString)
        {
            XmlDocumentFragment xmlDocFragment = xmlDoc.CreateDocumentFragment();
            // The image string is parsed as XML markup, so a malformed string throws XmlException
            // out of LoadData.
            xmlDocFragment.InnerXml = f1ImageString;
            xmlDoc.DocumentElement.AppendChild(xmlDocFragment);
        }
    }
}
