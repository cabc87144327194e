using System;
using System.Xml;
using Mivotor.Chromeleon.RawData;
using Mivotor.Data.MassSpec;
using Mivotor.DataAccess.Server;
using Mivotor.DataInterfaces;
using Mivotor.DataInterfaces.ChangeTracking;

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
