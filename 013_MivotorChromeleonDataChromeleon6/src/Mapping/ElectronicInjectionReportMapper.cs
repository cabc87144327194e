/*
 * Fills one injection's part of an electronic report. LoadData looks up the object location
 * registered for the item id, copies its relative injection id, stores an empty spreadsheet, and
 * builds XmlData. XmlData is a wrapper element holding the SignFormulaSheetRefs of the matching
 * DirInfo in the parent report's XML. The parent's XmlData must already be loaded. The index comes
 * from the location that ElectronicReportMapper.LoadChildren registers.
 */
using System.Globalization;
using System.Xml;
using CM6SDKLib;
using Mivotor.Chromeleon.Data.Common;

namespace Mivotor.Chromeleon.Data.Chromeleon6DataAccess.Mapping
{
    class ElectronicInjectionReportMapper : BaseChromeleon6Mapper
    {
        public ElectronicInjectionReportMapper(Chromeleon6ConnectionAdapter connectionAdapter)
            : base(connectionAdapter, typeof(IElectronicInjectionReport))
        {
        }

        #region Load Data

        public override void LoadData(IDataItem item)
        {
            var data = ((ElectronicInjectionReport)item).Data;
            // The cast requires the id to have been registered with an
            // ElectronicInjectionReportObjLocation; any other location type throws
            // InvalidCastException.
            var location = (ElectronicInjectionReportObjLocation)ConnectionAdapter.ObjLocationGuidMapping.GetObjLocation(item.Id);
            data.RelativeInjectionId = location.InjectionRelativeId;
            // The version 6 report keeps no spreadsheet of its own for an injection.
            data.CompressedSpreadsheet = new byte[0];
            // The blob length passed here is always 0.
            data.XmlData = CreateXmlData(item, location.Index, data.CompressedSpreadsheet.Length);
        }

        private static string CreateXmlData(IDataItem item, int index, int blobLength)
        {
            var parent = (IElectronicReport)item.Parent;
            var document = CreateXmlDocument(parent);
            string signFormulaSheetRefs = GetSignFormulaSheetRefs(document, index);

            // For blob length 0 and no matching node, the result is <ElectronicReport length='0'
            // importedFromCm6='true'><SignFormulaSheetRefs /></ElectronicReport>.
            return string.Format(CultureInfo.InvariantCulture, "<ElectronicReport length='{0}' importedFromCm6='true'>{1}</ElectronicReport>", blobLength, signFormulaSheetRefs);
        }

        private static string GetSignFormulaSheetRefs(XmlDocument document, int index)
        {
            // XPath positions start at 1, so index 0 selects DirInfo[1].
            string xpath = string.Format(CultureInfo.InvariantCulture, "/SOR/Directory/SorSampleDirInfo_Vec/DirInfo[{0}]/SignFormulaSheetRefs", index + 1);

            var node = document.SelectSingleNode(xpath);
            // A missing node gives an empty SignFormulaSheetRefs element, so the wrapper always
            // has that child.
            return node != null ? node.OuterXml : "<SignFormulaSheetRefs />";
        }

        #endregion

        private static XmlDocument CreateXmlDocument(IElectronicReport parent)
        {
            var xmlDocument = new XmlDocument();
            // LoadXml throws if the parent's XmlData is null or not well-formed.
            xmlDocument.LoadXml(parent.XmlData);

            return xmlDocument;
        }
    }
}
