/*
 * Holds one injection's spreadsheet report definition: the spreadsheet blob kept in compressed
 * form, its uncompressed length, the injection's relative id, and per-sheet info. It is built
 * either from a raw blob plus sheet infos, or from a stored electronic injection report whose XML
 * is read back through the ICmSerializable members. CreateAndAssignInjectionReportDataItem
 * serializes the definition to XML and wraps it, with the compressed blob, in a new report item.
 * Later blob reads and sheet-info building use that item. For reports flagged importedFromCm6,
 * sheet infos are built lazily from the report XML and cached.
 */
using Mivotor.Chromeleon.Data;
using Mivotor.Chromeleon.UserInterface.VisualComponents.ReportDefinition.SheetObjects;
using Mivotor.Common.Controls;
using Mivotor.Common.Serialization;
using Mivotor.Common.Serialization.Cm6Legacy;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;

namespace Mivotor.Chromeleon.UserInterface.VisualComponents.ElectronicReportDefinition
{
    /// <summary>
    /// The attribute flags turn off data-member and inherited serialization, leaving ReadFrom and
    /// WriteTo to choose which fields go into the XML.
    /// </summary>
    [CmDataContract(SerializeDataMember = false, SerializeInherit = false)]
    internal class ElectronicInjectionReportDefinition : IElectronicInjectionReportDefinition, ICmSerializable
    {
        // Constructors
        //
        public ElectronicInjectionReportDefinition(
            IInjection injection,
            byte[] uncompressedSpreadsheetBlob,
            IEnumerable<SheetInfo> sheetInfoCollection)
        {
            m_RelativeInjectionId = injection.RelativeId;
            // The uncompressed length is recorded before compressing because uncompressing needs
            // it later; only the compressed bytes are kept.
            m_SizeOfUncompressedBlob = uncompressedSpreadsheetBlob.Length;
            SetUncompressedBlob(uncompressedSpreadsheetBlob);
            m_SheetInfoCollection = sheetInfoCollection;
        }

        /// <summary>
        /// Keeps the report so its compressed blob can be fetched on demand; the blob itself is not
        /// read here.
        /// </summary>
        public ElectronicInjectionReportDefinition(IElectronicInjectionReport injectionReport)
        {
            m_ElectronicInjectionReport = injectionReport;
            m_RelativeInjectionId = injectionReport.RelativeInjectionId;

            var xmlDoc = new XmlDocument();
            xmlDoc.LoadXml(injectionReport.XmlData);

            // Only the exact value "true" selects the import path, where just the length attribute
            // is read and the sheet info collection stays null until
            // CreateSheetInfoCollectionByCM6Sor fills it; otherwise ReadFrom fills this instance
            // from the XML.
            var importedFromCm6Attr = xmlDoc.FirstChild.Attributes["importedFromCm6"];
            if (importedFromCm6Attr != null && importedFromCm6Attr.Value == "true")
            {
                var lengthAttr = xmlDoc.FirstChild.Attributes["length"];
                if (lengthAttr != null)
                {
                    // Without a length attribute the size stays at zero.
                    m_SizeOfUncompressedBlob = Convert.ToInt32(lengthAttr.Value);
                }
            }
            else
            {
                var reader = new CmDataReader(xmlDoc, new[] { typeof(ElectronicInjectionReportDefinition) });
                reader.Source.ReadObject<ElectronicInjectionReportDefinition>("ElectronicInjectionReportDefinition", this, true);
            }
        }

        // IElectronicReportDefinition members
        //
        public int RelativeInjectionId
        {
            get { return m_RelativeInjectionId; }
        }

        public IEnumerable<SheetInfo> SheetInfoCollection
        {
            get { return m_SheetInfoCollection; }
        }

        /// <summary>
        /// Fetches the compressed bytes from the report on first use and caches them; returns null
        /// when there is neither a blob nor a report.
        /// </summary>
        public byte[] GetUncompressedSpreadsheetBlob()
        {
            if (m_CompressedSpreadsheetBlob == null && m_ElectronicInjectionReport != null)
            {
                m_CompressedSpreadsheetBlob = m_ElectronicInjectionReport.CompressedSpreadsheet;
            }

            if (m_CompressedSpreadsheetBlob != null)
            {
                return ElectronicInjectionReport.UncompressBlob(m_CompressedSpreadsheetBlob, m_SizeOfUncompressedBlob);
            }

            return null;
        }

        /// <summary>
        /// Matches with == on strings, so the comparison is ordinal and case-sensitive; returns the
        /// first match, or null when nothing matches or no collection is set.
        /// </summary>
        public SheetInfo GetSheetInfo(string sheetName)
        {
            if (m_SheetInfoCollection == null)
            {
                return null;
            }
            return m_SheetInfoCollection.FirstOrDefault(s => s.SheetName == sheetName);
        }

        // IElectronicInjectionReportDefinition members
        //
        public IElectronicInjectionReport CreateAndAssignInjectionReportDataItem(IElectronicReport parent)
        {
            var xmlWriter = new CmDataWriter();
            // The XML holds only what WriteTo writes, the uncompressed size and sheet infos; the
            // blob and id are passed to the new item separately.
            xmlWriter.Target.WriteObject("ElectronicInjectionReportDefinition", this);
            string xmlData = xmlWriter.XmlDocument.InnerXml;
            IElectronicInjectionReport injReport = new ElectronicInjectionReport(
                xmlData,
                m_CompressedSpreadsheetBlob,
                m_RelativeInjectionId,
                parent);
            // Storing the new item lets later blob reads and sheet-info building draw on it.
            m_ElectronicInjectionReport = injReport;
            return m_ElectronicInjectionReport;
        }

        // Implementation
        //
        private void SetUncompressedBlob(byte[] uncompressedBlob)
        {
            m_CompressedSpreadsheetBlob = ElectronicInjectionReport.CompressBlob(uncompressedBlob);
        }

        /// <summary>
        /// Builds one SheetInfo per workbook sheet from the SignFormulaSheetRefs section of the
        /// report XML and caches the result; a collection already present is returned unchanged.
        /// m_ElectronicInjectionReport must be set.
        /// </summary>
        internal IEnumerable<SheetInfo> CreateSheetInfoCollectionByCM6Sor(IWorkbook renderer, SignatureVariableReportContext reportContext, Dictionary<int, string> cm6SignatureFormulaDictionary)
        {
            if (m_SheetInfoCollection != null)
            {
                return m_SheetInfoCollection;
            }

            var currentSheetIndex = renderer.CurrentSheetIndex;
            IList<SheetInfo> sheetInfoCollection = new List<SheetInfo>();

            foreach (var sheet in renderer.Sheets)
            {
                // Switches the workbook's current sheet to the one being processed.
                renderer.CurrentSheetIndex = sheet.SheetIndex;

                IList<SignatureReportFormulaInfo> sheetFormulaInfoCollection = new List<SignatureReportFormulaInfo>();

                var xmlDoc = new XmlDocument();
                xmlDoc.LoadXml(m_ElectronicInjectionReport.XmlData);

                CellRange printArea = null;
                CellRange printTitles = null;

                XmlNodeList xmlSheetRefList = xmlDoc.FirstChild.SelectNodes("SignFormulaSheetRefs/SheetRef");
                foreach (XmlNode xmlSheetRef in xmlSheetRefList)
                {
                    var sheetName = ReadXmlUtilities.GetString(xmlSheetRef, "SheetName");
                    // Only refs naming this sheet contribute; if several match, all add formulas,
                    // and a later ref's print area or titles replace an earlier one's.
                    if (sheetName == sheet.Name)
                    {
                        XmlNodeList xmlCellRefList = xmlSheetRef.SelectNodes("SignFormulaCellRefs/CellRef");
                        foreach (XmlNode xmlCellRef in xmlCellRefList)
                        {
                            var row = ReadXmlUtilities.GetInt(xmlCellRef, "Row");
                            var column = ReadXmlUtilities.GetInt(xmlCellRef, "Column");
                            var formulaIdx = ReadXmlUtilities.GetInt(xmlCellRef, "FormulaIdx");

                            // Cell refs whose FormulaIdx is not in the dictionary are skipped.
                            if (cm6SignatureFormulaDictionary.ContainsKey(formulaIdx))
                            {
                                // Row and Column are each reduced by one, so Row 3, Column 2
                                // yields CellRange(1, 2).
                                sheetFormulaInfoCollection.Add(
                                    new SignatureReportFormulaInfo(
                                        sheetName,
                                        new CellRange(column - 1, row - 1),
                                        cm6SignatureFormulaDictionary[formulaIdx]));
                            }
                        }

                        var printAreaStr = ReadXmlUtilities.GetString(xmlSheetRef, "PrintArea");
                        if (!string.IsNullOrEmpty(printAreaStr))
                        {
                            printArea = new CellRange(printAreaStr);
                        }

                        var printTitlesStr = ReadXmlUtilities.GetString(xmlSheetRef, "PrintTitles");
                        if (!string.IsNullOrEmpty(printTitlesStr))
                        {
                            printTitles = new CellRange(printTitlesStr);
                        }
                    }
                }

                // Every sheet gets an entry even with no matching ref, then with no signature
                // formulas, null print area and titles; the plain formula list is always empty and
                // the last argument is 0.
                sheetInfoCollection.Add(new SheetInfo(
                    sheet.Name,
                    sheetFormulaInfoCollection,
                    new List<ReportFormulaInfo>(),
                    printArea,
                    printTitles,
                    0));
            }

            this.m_SheetInfoCollection = sheetInfoCollection;

            return sheetInfoCollection;
        }

        // ICmSerializable members
        //
        void ICmSerializable.ReadFrom(ICmSerializationSource source)
        {
            // Reads the same names WriteTo writes; the three types are registered before the list
            // so its elements can be recreated.
            source.ReadInteger("SizeOfUncompressedBlob", ref m_SizeOfUncompressedBlob);

            source.RegisterKnownObject(typeof(ReportFormulaInfo));
            source.RegisterKnownObject(typeof(SignatureReportFormulaInfo));
            source.RegisterKnownObject(typeof(SheetInfo));
            m_SheetInfoCollection = source.ReadKnownObject<List<SheetInfo>>("SheetInfoCollection", false);
        }

        void ICmSerializable.WriteTo(ICmSerializationTarget target)
        {
            target.WriteInteger("SizeOfUncompressedBlob", m_SizeOfUncompressedBlob);

            // The collection is copied into a List<SheetInfo>, the type ReadFrom reads back.
            target.WriteObject("SheetInfoCollection", new List<SheetInfo>(m_SheetInfoCollection));
        }

        // Private member variables
        //
        private int m_RelativeInjectionId; // injection id
        /// <summary>
        /// Null until the first constructor compresses a blob or the report supplies one.
        /// </summary>
        private byte[] m_CompressedSpreadsheetBlob;
        private int m_SizeOfUncompressedBlob;

        private IEnumerable<SheetInfo> m_SheetInfoCollection;

        /// <summary>
        /// Set by the second constructor or by CreateAndAssignInjectionReportDataItem, null
        /// otherwise.
        /// </summary>
        private IElectronicInjectionReport m_ElectronicInjectionReport;
    }
}
