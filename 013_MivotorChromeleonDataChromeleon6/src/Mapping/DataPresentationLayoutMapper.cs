using System;
using System.Xml;
using Mivotor.Chromeleon.RawData;

namespace Mivotor.Chromeleon.Data.Chromeleon6DataAccess.Mapping
{
    /// <summary>
    /// Maps CM6 report definitions to DataPresentationLayout objects.
    /// </summary>
	internal class DataPresentationLayoutMapper : BaseChromeleon6Mapper
	{
	    /// <summary>
	    /// Cache instance owned by this mapper; it is not shared with other mappers.
	    /// </summary>
	    private readonly ReportDefinitionBlobDataCache m_BlobDataCache = new ReportDefinitionBlobDataCache();

        public DataPresentationLayoutMapper(Chromeleon6ConnectionAdapter connectionAdapter)
            : base(connectionAdapter, typeof(IDataPresentationLayout))
		{
		}

        /// <summary>
        /// The layout is the view part of a report definition: of the report itself, or of the one
        /// a sequence used last when the layout belongs to the sequence.
        /// </summary>
        public override void LoadData(IDataItem item)
        {
            var data = ((DataPresentationLayout)item).Data;
            CM6SDKLib.CmObjLocation location = GetObjLocation(item);
            CM6SDKLib.CmObjLocation rdfLocation = location;
            try
            {
                if (location.Type == CM6SDKLib.CmDirType.cmDirType_SEQ)
                {
                    CM6SDKLib.CmSequence sequence = location.Sequence();
                    rdfLocation = sequence.RecentRdf;
                    SafeReleaseComObject(sequence);
                }

                var blobData = m_BlobDataCache.TryGetData(rdfLocation.Moniker);
                if (blobData == null)
                {
                    CM6SDKLib.CmRdfFile rdfFile = rdfLocation.RdfFile();
                    try
                    {
                        var xml = GetXmlWithoutPrinterLayout(rdfFile.Definition);
                        if (!string.IsNullOrEmpty(rdfFile.ReportViewF1Image))
                        {
                            AppendReportViewF1Image(xml, rdfFile.ReportViewF1Image);
                        }
                        blobData = new ReportDefinitionBlobData(System.Text.Encoding.UTF8.GetBytes(xml.OuterXml), rdfFile.CreationDate, rdfFile.UpdateDate);
                    }
                    finally
                    {
                        SafeReleaseComObject(rdfFile);
                    }
                    m_BlobDataCache.AddCache(rdfLocation.Moniker, blobData);
                }

                data.BlobData = blobData.Bytes;
                data.CreationLogEntry = CreateLogEntry(blobData.CreationTime, string.Empty);
                data.LastUpdateLogEntry = CreateLogEntry(blobData.LastUpdateTime, string.Empty);
            }
            finally
            {
                if (rdfLocation != location)
                {
                    SafeReleaseComObject(rdfLocation);
                }
                SafeReleaseComObject(location);
            }
        }

        /// <summary>
        /// Removes the printer layout from CM7 report definitions because it is not suppported.
        /// </summary>
	    private static XmlDocument GetXmlWithoutPrinterLayout(string rdfString)
	    {
	        var rdfStringXmlDoc = new XmlDocument();
	        // LoadXml throws on malformed report definition text; nothing here catches it.
	        rdfStringXmlDoc.LoadXml(rdfString);

            // Only the first PrinterLayout directly under /RDF/MetData is removed; any others stay
            // in the document.
            var printerLayoutNode = rdfStringXmlDoc.SelectSingleNode("/RDF/MetData/PrinterLayout");
	        if (printerLayoutNode != null)
	        {
                printerLayoutNode.ParentNode.RemoveChild(printerLayoutNode);
	        }
	        return rdfStringXmlDoc;
	    }


        // In Chromeleon 7 there is a "Single Report View" tab page in the GUI which is equivalent
	    // to Chromeleon 6 reports (with data shift) but with lots of differences (limited, but no sidebar, no crutchmenu, ...)
        // But as Chromeleon 7 is replacing "Single Report View" with normal Page/ SinglePageView (unterlined) we have no reason 
	    // to expose this feature in the GUI any more in Chromeleon 7!
        // We just need to import the ReportViewF1Image section of the Chromeleon 6 report into the 
        // Chromeleon 7 data.
	    private void AppendReportViewF1Image(XmlDocument xmlDoc, string f1ImageString)
	    {
            // When the definition has no ReportViewData node, the F1 image is silently not
            // imported.
            var reportViewDataNode = xmlDoc.SelectSingleNode("/RDF/MetData/ReportViewData");

            if (reportViewDataNode != null)
            {
                var f1ImageDoc = xmlDoc.CreateDocumentFragment();
                // Setting InnerXml parses the fragment in the target document's context, so
                // malformed image XML throws here.
                f1ImageDoc.InnerXml = f1ImageString;
                reportViewDataNode.AppendChild(f1ImageDoc);
            }
        }
	}
}
