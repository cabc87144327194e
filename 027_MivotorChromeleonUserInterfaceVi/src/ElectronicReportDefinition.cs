/*
 * Holds the electronic-report state for one report template: one spreadsheet definition and one
 * InjectionInfo per injection, plus channel, printer settings, sheet setups and page count. It is
 * built from a live template, filled per injection with AddElectronicInjectionReport, and
 * persisted by CreateOrUpdateAndAssignElectronicReportDataItem, which serializes it into an
 * IElectronicReport item through WriteTo. It can also be rebuilt from a stored IElectronicReport,
 * whose XmlData is read either as a legacy SOR document through ICM6Deserializable.ReadXml or
 * through CmDataReader into ReadFrom. Render loads one injection's blob into a workbook, then
 * recomputes report formulas and interprets headers and footers for each sheet.
 */
using System;
using System.Linq;
using Mivotor.Chromeleon.Data;
using Mivotor.Chromeleon.UserInterface.VisualComponents.ReportDefinition.Utilities;
using Mivotor.Common.Controls.SpreadsheetControl;
using Mivotor.Common.ReportFormula;
using Mivotor.Common.Serialization;
using Mivotor.Common.Serialization.Cm6Legacy;
using System.Collections.Generic;
using System.Drawing.Printing;
using Mivotor.Chromeleon.Data.Chromeleon6DataAccess;
using Mivotor.Chromeleon.Data.Chromeleon6DataAccess.Mapping;
using Mivotor.Chromeleon.Data.Common;
using Mivotor.Chromeleon.Evaluation.ReportCategories.ReportContext;
using Mivotor.Chromeleon.UserInterface.
    VisualComponents.ElectronicReportDefinition.Properties;
using Mivotor.Chromeleon.UserInterface.VisualComponents.ReportDefinition.
    BatchReportSettings;
using Mivotor.Chromeleon.UserInterface.VisualComponents.ReportDefinition.
    ReportContext;
using Mivotor.Chromeleon.UserInterface.VisualComponents.ReportDefinition.
    SheetObjects;
using static Mivotor.Chromeleon.UserInterface.VisualComponents.ReportDefinition.
    Utilities.CombinedFormulaInterpreter;
using Mivotor.Common.Controls;
using Mivotor.Common.Utilities;

namespace Mivotor.Chromeleon.UserInterface.VisualComponents.
    ElectronicReportDefinition
{
    /// <summary>
    ///  Contains the properties of a report template to create an electronic report.
    /// </summary>
    [CmDataContract(SerializeDataMember = false, SerializeInherit = false)]
    internal class ElectronicReportDefinition : IElectronicReportDefinition,
        ICmSerializable, ICM6Deserializable
    {
        /// <summary>
        /// Spreadsheet definitions, one per AddElectronicInjectionReport call, or rebuilt from the
        /// stored report's injection reports; Render and GetInjectionReport search it by relative
        /// injection id.
        /// </summary>
        private IList<IElectronicInjectionReportDefinition>
            m_InjectionReportList = new
                List<IElectronicInjectionReportDefinition>();

        /// <summary>
        /// Keyed by relative injection id; Dictionary.Add throws on a duplicate id, so each
        /// injection can be added once. The previous/next lookups walk its values in enumeration
        /// order.
        /// </summary>
        private Dictionary<int, InjectionInfo> m_InjectionInfoDictionary =
            new Dictionary<int, InjectionInfo>();

        private int m_UsedReportTemplateRelativeId;
        private Guid m_UsedReportTemplateCopiedId;
        /// <summary>
        /// Set only when the template does not belong to the sequence; it is not written by WriteTo
        /// and reaches storage only through the ElectronicReport property set in
        /// CreateOrUpdateAndAssignElectronicReportDataItem.
        /// </summary>
        private string m_UsedExternalReportTemplateUrl;
        private string m_UsedChannel;
        private PrinterSettings m_PrinterSettings;
        private IEnumerable<ISetup> m_SetupCollection;
        private IElectronicReport m_ElectronicReport;
        private bool m_IsCM6ElectronicReport;
        /// <summary>
        /// Filled only by ReadXml for legacy SOR data and handed to
        /// CreateSheetInfoCollectionByCM6Sor during Render; it stays null on the other paths.
        /// </summary>
        private Dictionary<int, string> m_Cm6SignatureFormulaDictionary;
        /// <summary>
        /// Defaults to true, and ReadFrom keeps this default when the stored data has no value for
        /// it.
        /// </summary>
        private bool m_RequireHeaderPageInterpretation = true;
        private int m_NumberOfPages;
        private PrinterSettings m_PreviewPrinterSettings;
        /// <summary>
        /// Assigned only by the template constructor; after loading from a stored report it stays
        /// null, and Render passes that on to the signature context.
        /// </summary>
        private ICustomFormulaSource m_CustomFormulaSource;

        public ElectronicReportDefinition(
            IReportDefinition reportTemplate, string channel,
            IPrintSettings printSettings,
            int numberOfPages, bool requireHeaderPageInterpretation,
            ISequence sequence)
        {
            // The "as" cast leaves the source null when the template does not provide custom
            // formulas.
            m_CustomFormulaSource =
                reportTemplate as ICustomFormulaSource;

            // The relative id comes from the template's data item; ReadFrom can later derive the
            // copied id from this value when no copied id was stored.
            DataItem item = reportTemplate as DataItem;
            m_UsedReportTemplateRelativeId = item.ObsoleteRelativeId;
            m_UsedReportTemplateCopiedId = reportTemplate.CopiedId;
            // A template parented by a different item than the sequence counts as external, so its
            // URL is recorded for GetUsedReportTemplate.
            if (reportTemplate.Parent != sequence)
            {
                m_UsedExternalReportTemplateUrl = reportTemplate.Url.ToString();
            }
            m_UsedChannel = channel;
            // Color is forced on the stored settings; ReadFrom does the same after decoding, so
            // both construction paths agree.
            m_PrinterSettings = PrinterSettingsCloner.
                ClonePrinterSettings(printSettings.ReadPrinterSettings());
            m_PrinterSettings.DefaultPageSettings.Color = true;
            // Each incoming sheet setup is wrapped in a SheetSetup so that WriteTo can serialize
            // the collection as SheetSetup objects.
            IList<ISetup> setupCollection = new List<ISetup>();
            foreach (ISheetSetup sheetSetup in
                printSettings.SheetSetupCollection)
            {
                setupCollection.Add(new SheetSetup(sheetSetup));
            }
            m_SetupCollection = setupCollection;
            m_NumberOfPages = numberOfPages;
            m_RequireHeaderPageInterpretation =
                requireHeaderPageInterpretation;
        }

        /// <summary>
        /// The stored item must be assigned before ReadXml runs, because ReadXml reads its parent
        /// and injection reports.
        /// </summary>
        public ElectronicReportDefinition(IElectronicReport electronicReport)
        {
            m_ElectronicReport = electronicReport;
            m_InjectionReportList = new List<IElectronicInjectionReportDefinition>();
            m_InjectionInfoDictionary = new Dictionary<int, InjectionInfo>();
            // The spreadsheet definitions come from the stored item's injection reports, while the
            // InjectionInfo entries come from the XML read below.
            foreach (var injectionReport in electronicReport.InjectionReports)
            {
                m_InjectionReportList.Add(
                    new ElectronicInjectionReportDefinition(injectionReport));
            }

            var xmlDocument = new System.Xml.XmlDocument();
            xmlDocument.LoadXml(electronicReport.XmlData);
            // Legacy data is recognised only by the literal "<SOR" prefix of the raw string. Any
            // other text, including text with leading whitespace, goes through the CmDataReader
            // path.
            if (electronicReport.XmlData.StartsWith("<SOR"))
            {
                m_IsCM6ElectronicReport = true;
                ((ICM6Deserializable)this).
                    ReadXml(xmlDocument.SelectSingleNode("SOR/Directory"));
            }
            else
            {
                // The reader is given this type as a known type, and this instance is passed as
                // the target object for the "ElectronicReportDefinition" element, which is the
                // name WriteTo output is stored under.
                var reader = new CmDataReader(
                    xmlDocument,
                    new[] { typeof(ElectronicReportDefinition) });
                reader.Source.ReadObject<ElectronicReportDefinition>
                    ("ElectronicReportDefinition", this, true);
            }
        }

        /// <summary>
        /// Each call adds a spreadsheet definition and an InjectionInfo for the injection. Adding
        /// the same injection twice throws in the dictionary after the list has already grown.
        /// </summary>
        public void AddElectronicInjectionReport(
            IInjection injection,
            IEnumerable<SheetInfo> sheetInfoCollection,
            byte[] uncompressedSpreadsheetBlob)
        {
            var injectionReportDefinition =
                new ElectronicInjectionReportDefinition(injection,
                    uncompressedSpreadsheetBlob, sheetInfoCollection);
            m_InjectionReportList.Add(injectionReportDefinition);
            m_InjectionInfoDictionary.Add(injection.RelativeId,
                new InjectionInfo(injection, sheetInfoCollection));
        }

        /// <summary>
        /// Returns true after preparing the first injection report whose id matches, and false when
        /// none matches. Failures while loading or preparing are rethrown as
        /// ReadSpreadsheetDataException, while a missing printer throws a plain Exception before
        /// any work is done.
        /// </summary>
        public bool Render(IWorkbook workbook, int relativeInjectionId)
        {
            if (m_ElectronicReport != null)
            {
                workbook.Title = m_ElectronicReport.Name;
            }
            else
            {
                workbook.Title = string.Empty;
            }

            string message;
            // The check runs before anything is loaded, so a machine without printers fails even
            // when no injection matches.
            if (!PrintEngineUtilities.IsAnyPrinterInstalled(out message))
            {
                throw new Exception(message);
            }

            // Without a stored item, the signature context gets a null sequence.
            ISequence sequence = null;
            if (DataItem != null)
            {
                sequence = DataItem.Parent as ISequence;
            }
            var reportContext = new SignatureVariableReportContext(sequence,
                m_CustomFormulaSource);
            var generalReportContext = new GeneralReportContext();

            using (var generalReportScope = new GeneralReportInfoScope())
            {
                // Only the first report with a matching id is rendered; the method returns inside
                // the loop.
                foreach (var injectionReport in m_InjectionReportList)
                {
                    if (injectionReport.RelativeInjectionId == relativeInjectionId)
                    {
                        try
                        {
                            workbook.Initialize(
                                injectionReport.GetUncompressedSpreadsheetBlob());
                            // Legacy reports carry no sheet infos of their own, so they are built
                            // from the loaded workbook before PrepareSheets asks for them by sheet
                            // name.
                            if (m_IsCM6ElectronicReport)
                            {
                                CreateSheetInfoListOfCM6SOR(workbook,
                                    reportContext, injectionReport);
                            }

                            PrepareSheets(workbook, injectionReport,
                                reportContext, generalReportContext);
                        }
                        catch (Exception e)
                        {
                            // The original exception is kept as the inner exception, with a
                            // localized message from the resources.
                            throw new ReadSpreadsheetDataException(
                                Resources.ERR_ReadInjectionReport, e);
                        }

                        return true;
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// Returns null for an unknown id instead of throwing.
        /// </summary>
        public InjectionInfo GetInjectionInfo(int relativeInjectionId)
        {
            if (m_InjectionInfoDictionary.ContainsKey(relativeInjectionId))
            {
                return m_InjectionInfoDictionary[relativeInjectionId];
            }

            return null;
        }

        /// <summary>
        /// Returns the value enumerated just before the match. Returns null when the id is the
        /// first entry or is not present. For entries 3, 5, 8, asking for 5 gives 3 and asking for
        /// 3 gives null.
        /// </summary>
        public InjectionInfo GetPreviousInjectionInfo(int relativeInjectionId)
        {
            InjectionInfo previousInjectionInfo = null;
            foreach (var injectionInfo in m_InjectionInfoDictionary.Values)
            {
                if (injectionInfo.RelativeInjectionId == relativeInjectionId)
                {
                    return previousInjectionInfo;
                }

                previousInjectionInfo = injectionInfo;
            }

            return null;
        }

        /// <summary>
        /// Returns the value enumerated right after the match, or null when the match is the last
        /// entry or the id is not present. For entries 3, 5, 8, asking for 5 gives 8 and asking for
        /// 8 gives null.
        /// </summary>
        public InjectionInfo GetNextInjectionInfo(int relativeInjectionId)
        {
            InjectionInfo nextInjectionInfo = null;
            var enumerator = m_InjectionInfoDictionary.Values.GetEnumerator();
            while (enumerator.MoveNext())
            {
                var injectionInfo = enumerator.Current as InjectionInfo;
                if (injectionInfo.RelativeInjectionId == relativeInjectionId)
                {
                    // The same enumerator is advanced once more, so the entry that follows the
                    // match is read without a second loop.
                    if (enumerator.MoveNext())
                    {
                        nextInjectionInfo = enumerator.Current as InjectionInfo;
                    }

                    break;
                }
            }

            return nextInjectionInfo;
        }

        public IEnumerable<InjectionInfo> InjectionInfos
        {
            get { return m_InjectionInfoDictionary.Values; }
        }

        public IEnumerable<IElectronicInjectionReportDefinition> InjectionReports
        {
            get { return m_InjectionReportList; }
        }

        public IElectronicInjectionReportDefinition GetInjectionReport(
            int relativeInjectionId)
        {
            // Returns null when no definition has the id; with duplicates, the first one in list
            // order wins.
            return m_InjectionReportList.FirstOrDefault(r =>
                r.RelativeInjectionId == relativeInjectionId);
        }

        public Guid UsedReportTemplateCopiedId
        {
            get { return m_UsedReportTemplateCopiedId; }
        }

        public string UsedChannel
        {
            get { return m_UsedChannel; }
        }

        public PrinterSettings PrinterSettings
        {
            get { return m_PrinterSettings; }
        }

        public int NumberOfPages
        {
            get { return m_NumberOfPages; }
            set { m_NumberOfPages = value; }
        }

        public IEnumerable<ISetup> SetupCollection
        {
            get { return m_SetupCollection; }
        }

        public IElectronicReport DataItem
        {
            get { return m_ElectronicReport; }
        }

        /// <summary>
        /// Returns null and changes nothing when dest is set but is neither the source sequence nor
        /// a folder. Otherwise it writes this object to XML, stores it in an existing or new report
        /// named after the source sequence, rebuilds that report's injection children, and keeps
        /// the report as DataItem.
        /// </summary>
        public IElectronicReport CreateOrUpdateAndAssignElectronicReportDataItem(
            ISequence source, IParentItem dest)
        {
            if ((dest != null) && (dest != source) && !(dest is IFolder))
            {
                return null;
            }

            // The XML is produced before the injection items are rebuilt. It holds settings and
            // InjectionInfo only; spreadsheet blobs go through the per-injection data items.
            var writer = new CmDataWriter();
            writer.Target.WriteObject("ElectronicReportDefinition", this);
            var xml = writer.XmlDocument.InnerXml;

            IElectronicReport electronicReport;
            // A report under dest that has the sequence's name is updated in place: only its
            // XmlData is replaced, and its children are rebuilt below.
            if ((dest != null) &&
                dest.Children.ElectronicReports.ContainsKey(source.Name))
            {
                electronicReport = dest.Children.ElectronicReports[source.Name];
                electronicReport.XmlData = xml;
            }
            else if (dest != null)
            {
                electronicReport = new ElectronicReport(source.Name, xml, dest);
            }
            else
            {
                // With no destination, the report is created without a parent.
                electronicReport = new ElectronicReport(source.Name, xml);
            }

            // Old injection children are cleared first so the report holds exactly the current
            // definitions.
            electronicReport.InjectionReports.Clear();
            foreach (ElectronicInjectionReportDefinition injectionReport in 
                m_InjectionReportList)
            {
                injectionReport.
                    CreateAndAssignInjectionReportDataItem(electronicReport);
            }

            // Spectral library references and the external template URL are recorded only when the
            // destination is a sequence and the item is the concrete ElectronicReport.
            var seq = dest as ISequence;
            var reportImpl = electronicReport as ElectronicReport;
            if ((seq != null) && (reportImpl != null))
            {
                UpdateExternalSpectralLibraryReferences(seq, reportImpl);
                reportImpl.UsedExternalReportTemplateUrl =
                    m_UsedExternalReportTemplateUrl;
            }

            // From here on, DataItem, the Render title and GetUsedReportTemplate use this report.
            m_ElectronicReport = electronicReport;
            return electronicReport;
        }

        /// <summary>
        /// Returns the unescaped absolute external template URL when one is recorded and converts
        /// to an absolute URI. Otherwise it returns the name of the parent sequence's template
        /// whose CopiedId matches, or an empty string.
        /// </summary>
        public string GetUsedReportTemplate()
        {
            var reportImpl = DataItem as ElectronicReport;
            if (reportImpl != null &&
                !string.IsNullOrEmpty(reportImpl.UsedExternalReportTemplateUrl))
            {
                var uri = UriHelper.ConvertToUri(
                    reportImpl.UsedExternalReportTemplateUrl, UriKind.Absolute);
                if (uri != null)
                {
                    return Uri.UnescapeDataString(uri.AbsoluteUri);
                }
            }

            // This fallback also covers an external URL that UriHelper could not turn into an
            // absolute URI.
            IReportDefinition usedReportDefinition = null;
            var sequence = DataItem.Parent as ISequence;
            if (sequence != null)
            {
                usedReportDefinition = sequence.ReportDefinitions.
                    FirstOrDefault(r => r.CopiedId == UsedReportTemplateCopiedId);
                if (usedReportDefinition != null)
                {
                    return usedReportDefinition.Name;
                }
            }

            return string.Empty;
        }

        public bool IsCM6Report
        {
            get { return m_IsCM6ElectronicReport; }
        }

        public bool RequireHeaderPageInterpretation
        {
            get { return m_RequireHeaderPageInterpretation; }
        }

        /// <summary>
        /// Created on first access as a clone of PrinterSettings, or as a new PrinterSettings when
        /// none is set, and then cached in the field.
        /// </summary>
        private PrinterSettings PreviewPrinterSettings
        {
            get
            {
                if (m_PreviewPrinterSettings == null)
                {
                    if (PrinterSettings != null)
                    {
                        m_PreviewPrinterSettings =
                            PrinterSettings.Clone() as PrinterSettings;
                    }
                    else
                    {
                        m_PreviewPrinterSettings = new PrinterSettings();
                    }
                }

                return m_PreviewPrinterSettings;
            }
        }

        /// <summary>
        /// Rebuilds the report's map from library URL to last modification time. Each injection's
        /// processing method is visited, and each library reference that is absolute, active and
        /// found in ItemCache is added.
        /// </summary>
        private void UpdateExternalSpectralLibraryReferences(
            ISequence seq, ElectronicReport reportImpl)
        {
            if (seq == null)
            {
                throw new ArgumentNullException("seq");
            }
            if (reportImpl == null)
            {
                throw new ArgumentNullException("reportImpl");
            }

            // Clearing first means libraries no longer used by any method disappear from the map.
            reportImpl.UsedExternalSpectralLibraries.Clear();
            var methodIds = new HashSet<Guid>();
            foreach (var inj in seq.Injections)
            {
                if ((inj.ProcessingMethod != null) &&
                    !methodIds.Contains(inj.ProcessingMethod.Id))
                {
                    foreach (
                        var libRef in
                            inj.ProcessingMethod.SpectraLibraryScreening.
                                LibraryReferences)
                    {
                        // Keys are URL strings, so a library used by several methods is recorded
                        // once, with the data from the first reference seen.
                        if (
                            !reportImpl.UsedExternalSpectralLibraries.ContainsKey
                                (libRef.Url.ToString()))
                        {
                            if (libRef.Url.IsAbsoluteUri && libRef.IsActive)
                            {
                                IDataItem item;
                                if (ItemCache.TryGetItem(libRef.Url, out item))
                                {
                                    // The date stays null when the cached item has no last-update
                                    // log entry, and the URL is still recorded.
                                    DateTimeOffset? modificationDate=null;
                                    if (item.LastUpdateLogEntry != null)
                                    {
                                        modificationDate =
                                            item.LastUpdateLogEntry.StartTime;
                                    }
                                    reportImpl.UsedExternalSpectralLibraries.
                                        Add(libRef.Url.ToString(),
                                            modificationDate);
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// For each sheet, sets the print area and titles from the injection's SheetInfo for that
        /// sheet name, writes computed report formula values into cells, and interprets all six
        /// header and footer strings in two passes. The workbook's current sheet index is saved and
        /// restored around the loop.
        /// </summary>
        private void PrepareSheets(IWorkbook renderer, IElectronicInjectionReportDefinition injectionReport, SignatureVariableReportContext signatureReportContext, GeneralReportContext generalReportContext)
        {
            int currentIndex = renderer.CurrentSheetIndex;
            foreach (var sheet in renderer.Sheets)
            {
                var sheetInfo = injectionReport.GetSheetInfo(sheet.Name);
                var sheetPageSetup = sheet.PageSetup;
                // RecomputeFormulas writes through renderer.CurrentSheet, so the sheet must be
                // made current before its formulas are computed.
                renderer.CurrentSheetIndex = sheet.SheetIndex;
                sheetPageSetup.PrintArea = sheetInfo.PrintArea;
                sheetPageSetup.PrintTitles = sheetInfo.PrintTitles;
                // Signature formulas use the sequence-based signature context, and report-time
                // operator formulas use the general context.
                RecomputeFormulas(renderer, sheetInfo.SignatureReportFormulaCollection, signatureReportContext);
                RecomputeFormulas(renderer, sheetInfo.ReportTimeOperatorFormulaCollection, generalReportContext);

                // First pass: each header and footer is interpreted against the signature context.
                // Its output becomes the input of the second pass below.
                var options = new InterpretationOptions(false, true);
                sheetPageSetup.LeftHeader = CombinedFormulaInterpreter.
                    InterpretFormula(sheetPageSetup.LeftHeader,
                                            signatureReportContext, options);
                sheetPageSetup.CenterHeader = CombinedFormulaInterpreter.
                    InterpretFormula(sheetPageSetup.CenterHeader,
                                            signatureReportContext, options);
                sheetPageSetup.RightHeader = CombinedFormulaInterpreter.
                    InterpretFormula(sheetPageSetup.RightHeader,
                                            signatureReportContext, options);

                sheetPageSetup.LeftFooter = CombinedFormulaInterpreter.
                    InterpretFormula(sheetPageSetup.LeftFooter,
                                            signatureReportContext, options);
                sheetPageSetup.CenterFooter = CombinedFormulaInterpreter.
                    InterpretFormula(sheetPageSetup.CenterFooter,
                                            signatureReportContext, options);
                sheetPageSetup.RightFooter = CombinedFormulaInterpreter.
                    InterpretFormula(sheetPageSetup.RightFooter,
                                            signatureReportContext, options);

                // Second pass with the general context and the options reversed, run over the
                // strings that the first pass already produced.
                options = new InterpretationOptions(true, false);
                sheetPageSetup.LeftHeader = CombinedFormulaInterpreter.
                    InterpretFormula(sheetPageSetup.LeftHeader,
                                            generalReportContext, options);
                sheetPageSetup.CenterHeader = CombinedFormulaInterpreter.
                    InterpretFormula(sheetPageSetup.CenterHeader,
                                            generalReportContext, options);
                sheetPageSetup.RightHeader = CombinedFormulaInterpreter.
                    InterpretFormula(sheetPageSetup.RightHeader,
                                            generalReportContext, options);

                sheetPageSetup.LeftFooter = CombinedFormulaInterpreter.
                    InterpretFormula(sheetPageSetup.LeftFooter,
                                            generalReportContext, options);
                sheetPageSetup.CenterFooter = CombinedFormulaInterpreter.
                    InterpretFormula(sheetPageSetup.CenterFooter,
                                            generalReportContext, options);
                sheetPageSetup.RightFooter = CombinedFormulaInterpreter.
                    InterpretFormula(sheetPageSetup.RightFooter,
                                            generalReportContext, options);
            }

            // Restoring the saved index leaves the workbook on the sheet that was current before
            // preparation.
            renderer.CurrentSheetIndex = currentIndex;
        }

        /// <summary>
        /// A null formula collection leaves the sheet unchanged. Each formula is computed against
        /// the given context and written to the top-left cell of its range. For a range whose Top
        /// is 4 and Left is 2, the value goes to row 4, column 2.
        /// </summary>
        private void RecomputeFormulas(IWorkbook renderer,
            IEnumerable<ReportFormulaInfo> reportFormulaInfoCollection,
            IReportObject reportContext)
        {
            if (reportFormulaInfoCollection == null)
            {
                return;
            }

            foreach (var reportFormulaInfo in reportFormulaInfoCollection)
            {
                var reportFormula = new ReportFormula(reportFormulaInfo.Formula);
                var reportValue = reportFormula.ComputeResult(reportContext);

                int row = reportFormulaInfo.CellRange.Top;
                int col = reportFormulaInfo.CellRange.Left;

                if (!reportValue.IsError)
                {
                    renderer.CurrentSheet.CellRenderer.SetValue(row, col,
                        reportValue.Value);
                }
                else
                {
                    // Any error result is shown as the literal text "n.a." in place of the value.
                    renderer.CurrentSheet.CellRenderer.SetValue(row, col,
                        "n.a.");
                }
            }
        }

        /// <summary>
        /// Builds sheet infos for a legacy report from the workbook, the signature context and the
        /// SOR signature formulas, then stores their sheet names, in order, on the injection's
        /// InjectionInfo.
        /// </summary>
        private void CreateSheetInfoListOfCM6SOR(IWorkbook workbook,
            SignatureVariableReportContext reportContext,
            IElectronicInjectionReportDefinition injectionReport)
        {
            var report = injectionReport as ElectronicInjectionReportDefinition;
            var sheetInfoCollection =
                report.CreateSheetInfoCollectionByCM6Sor(workbook,
                    reportContext, m_Cm6SignatureFormulaDictionary);

            // The indexer throws if the id has no entry. ReadXml adds one for each injection
            // report of the stored item, and those are the same reports the definition list was
            // built from.
            var injectionInfo = m_InjectionInfoDictionary[injectionReport.RelativeInjectionId];
            IList<string> sheetList = new List<string>();
            foreach (var info in sheetInfoCollection)
            {
                sheetList.Add(info.SheetName);
            }
            injectionInfo.UpdateSheetList(sheetList);
        }

        #region ICmSerializable Members

        /// <summary>
        /// Reads the fields in the layout that WriteTo produces. Values missing from older data
        /// fall back to derived values or keep their current values.
        /// </summary>
        void ICmSerializable.ReadFrom(ICmSerializationSource source)
        {
            source.ReadInteger("UsedReportTemplateRelativeId",
                ref m_UsedReportTemplateRelativeId);
            // When no copied id was stored, it is derived from the relative id read just before,
            // so the order of these two reads matters.
            if (!source.ReadGuid("UsedReportTemplateCopiedId",
                ref m_UsedReportTemplateCopiedId))
            {
                m_UsedReportTemplateCopiedId = CopiedIdConversions.
                    RelativeId2CopiedId(m_UsedReportTemplateRelativeId);
            }

            source.ReadString("UsedChannel", out m_UsedChannel);
            string printerSettings;
            source.ReadString("PrinterSettings", out printerSettings);
            // Printer settings are decoded only when present and non-empty, and color is forced on
            // as in the template constructor.
            if (!string.IsNullOrEmpty(printerSettings))
            {
                m_PrinterSettings =
                    PrinterSettingsSerializer.
                        ConvertFromBase64(printerSettings);
                m_PrinterSettings.DefaultPageSettings.Color = true;
            }

            // The list is created only when the first SheetSetup element is found.
            IList<ISetup> setupCollection = null;
            var subSourceCollection = source.SubSources;
            foreach (ICmSerializationSource subSource in subSourceCollection)
            {
                if (subSource.Name.Equals("InjectionInfoCollection"))
                {
                    foreach (var item in subSource.SubSources)
                    {
                        if (item.Name.Equals("InjectionInfo"))
                        {
                            var injectionInfo = item.
                                ReadKnownObject<InjectionInfo>("InjectionInfo");
                            m_InjectionInfoDictionary.Add(injectionInfo.
                                RelativeInjectionId, injectionInfo);
                        }
                    }
                    // The collection names are distinct, so an injection-info block skips the
                    // sheet-setup test.
                    continue;
                }

                if (subSource.Name.Equals("SheetSetupCollection"))
                {
                    foreach (var item in subSource.SubSources)
                    {
                        if (item.Name.Equals("SheetSetup"))
                        {
                            var sheetSetup = item.
                                ReadKnownObject<SheetSetup>("SheetSetup");
                            if (setupCollection == null)
                            {
                                setupCollection = new List<ISetup>();
                            }
                            setupCollection.Add(sheetSetup);
                        }
                    }
                }
            }
            // Can be null at this point; WriteTo then writes an empty collection.
            m_SetupCollection = setupCollection;
            // NumberOfPages uses a ref read, so the current value is presumably kept when the
            // entry is missing.
            source.ReadInteger("NumberOfPages", ref m_NumberOfPages);
            source.ReadBoolean("IsCM6ElectronicReport", out m_IsCM6ElectronicReport);

            bool requireHeaderPageInterpreation;
            // The default of true is replaced only when the stored data contains the flag.
            if (source.ReadBoolean("RequireHeaderPageInterpretation",
                out requireHeaderPageInterpreation))
            {
                m_RequireHeaderPageInterpretation =
                    requireHeaderPageInterpreation;
            }
        }

        /// <summary>
        /// Writes the layout that ReadFrom expects, with InjectionInfo and SheetSetup items under
        /// their own sub-targets. The external template URL and the SOR signature formulas are not
        /// written.
        /// </summary>
        void ICmSerializable.WriteTo(ICmSerializationTarget target)
        {
            target.WriteInteger("UsedReportTemplateRelativeId",
                m_UsedReportTemplateRelativeId);
            target.WriteGuid("UsedReportTemplateCopiedId",
                m_UsedReportTemplateCopiedId);
            target.WriteString("UsedChannel", m_UsedChannel);
            // Null printer settings are left out, and ReadFrom then skips decoding.
            if (m_PrinterSettings != null)
            {
                target.WriteString("PrinterSettings",
                    PrinterSettingsSerializer.
                        ConvertToBase64(m_PrinterSettings));
            }

            var infoCollectionTarget =
                target.AddSubTarget("InjectionInfoCollection");
            foreach (var item in m_InjectionInfoDictionary)
            {
                var injectionInfoTarget =
                    infoCollectionTarget.AddSubTarget("InjectionInfo");
                injectionInfoTarget.WriteObject("InjectionInfo", item.Value);
            }

            var sheetSetupsTarget = target.AddSubTarget("SheetSetupCollection");
            // A null setup collection, which ReadFrom can produce, is written as an empty
            // collection.
            foreach (var item in m_SetupCollection ?? Enumerable.Empty<ISetup>())
            {
                var sheetSetupTarget =
                    sheetSetupsTarget.AddSubTarget("SheetSetup");
                sheetSetupTarget.WriteObject("SheetSetup", item);
            }
            target.WriteInteger("NumberOfPages", m_NumberOfPages);
            target.WriteBoolean("IsCM6ElectronicReport", m_IsCM6ElectronicReport);
            target.WriteBoolean("RequireHeaderPageInterpretation",
                m_RequireHeaderPageInterpretation);
        }

        #endregion

        #region ICM6Deserializable Members

        /// <summary>
        /// Rebuilds state from a legacy SOR Directory node. It creates one InjectionInfo with an
        /// empty sheet list for each distinct injection id of the stored item, then reads the
        /// channel, the template, the sheet setups and the signature formulas. Sheet lists are
        /// filled in later by Render.
        /// </summary>
        void ICM6Deserializable.ReadXml(System.Xml.XmlNode node)
        {
            // The dictionary is emptied first, so calling this again on the same instance does not
            // hit duplicate keys.
            m_InjectionInfoDictionary.Clear();
            m_Cm6SignatureFormulaDictionary = new Dictionary<int, string>();
            var sequence = m_ElectronicReport.Parent as ISequence;
            // Sample directory entries are indexed by SmpNo. A repeated SmpNo throws, because Add
            // refuses duplicate keys.
            var dirInfoDictionary = new Dictionary<int, System.Xml.XmlNode>();
            var sodirInfoNodeList =
                node.SelectNodes("SorSampleDirInfo_Vec/DirInfo");
            foreach (System.Xml.XmlNode sodirInfoNode in sodirInfoNodeList)
            {
                var smpNo = ReadXmlUtilities.GetInt(sodirInfoNode, "SmpNo");
                dirInfoDictionary.Add(smpNo, sodirInfoNode);
            }
            var sampleTypeMapper = new SampleTypeMapper();
            // Ids already handled are kept here so that repeated injection reports for one
            // injection yield a single InjectionInfo.
            var removeInjection = new List<int>();
            foreach (var injectionReport in m_ElectronicReport.InjectionReports)
            {
                var id = injectionReport.RelativeInjectionId;
                if (!removeInjection.Contains(id))
                {
                    // Defaults used when nothing better is found: for id 7, the name is "#7" and
                    // the type is Unknown.
                    var sampleName = string.Format("#{0}", id);
                    var sampleType = (SampleType) (int) SampleType.Unknown;
                    // With a parent sequence, the name and type come only from the matching live
                    // injection, and the SOR directory entries are not consulted.
                    if (sequence != null)
                    {
                        var injection = sequence.Injections.FirstOrDefault(i =>
                            i.RelativeId == injectionReport.RelativeInjectionId);
                        if (injection != null)
                        {
                            sampleName = injection.Name;
                            if (injection.Type.Value != null)
                            {
                                var value = (SampleType) (int) injection.Type.
                                    Value;
                                // An injection type with no matching SampleType member keeps the
                                // Unknown default.
                                if (Enum.IsDefined(typeof (SampleType), value))
                                {
                                    sampleType = value;
                                }
                            }
                        }
                    }
                    else
                    {
                        // Without a sequence, the SmpName and SmpType attributes of the matching
                        // directory entry are used. A missing attribute, or a type that does not
                        // parse as an integer, keeps the default.
                        if (dirInfoDictionary.ContainsKey(id))
                        {
                            var dirInfoNode = dirInfoDictionary[id];
                            var smpNameAttribute =
                                dirInfoNode.SelectSingleNode("@SmpName") as
                                    System.Xml.XmlAttribute;
                            if (smpNameAttribute != null)
                            {
                                sampleName = smpNameAttribute.Value;
                            }

                            var smpTypeAttribute =
                                dirInfoNode.SelectSingleNode("@SmpType") as
                                    System.Xml.XmlAttribute;
                            int smpType;
                            if ((smpTypeAttribute != null) &&
                                int.TryParse(smpTypeAttribute.Value, out smpType))
                            {
                                sampleType =
                                    sampleTypeMapper.GetChromeleon7SampleType(
                                        smpType);
                            }
                        }
                    }

                    // Sheet lists start empty and are filled by CreateSheetInfoListOfCM6SOR when
                    // the injection is rendered.
                    m_InjectionInfoDictionary.Add(id,
                        new InjectionInfo(id, sampleName, sampleType,
                            new List<SheetInfo>()));
                    removeInjection.Add(id);
                }
            }
            m_UsedChannel = ReadXmlUtilities.GetString(node, "Channel");
            // The template is matched by the last item name of the RdfDir URI. Without a sequence
            // or a name match, the copied id keeps its current value.
            var rdfUri = new Uri(ReadXmlUtilities.GetString(node, "RdfDir"));
            var rdfName = rdfUri.ItemName();
            if (sequence != null)
            {
                var item = sequence.ReportDefinitions.FirstOrDefault(r =>
                    r.Name == rdfName);
                if (item != null)
                {
                    m_UsedReportTemplateCopiedId = item.CopiedId;
                }
            }
            // Each Setup node becomes a SheetSetup through its XML factory, in document order.
            IList<ISetup> setupCollection = new List<ISetup>();
            var sheetSetupNodeList = node.SelectNodes("PrintSheetSetups/Setup");
            foreach (System.Xml.XmlNode sheetSetupNode in sheetSetupNodeList)
            {
                var sheetSetup = SheetSetup.CreateSheetSetup(sheetSetupNode);
                setupCollection.Add(sheetSetup);
            }

            // Signature formulas are keyed by their integer Key; a duplicate key throws on Add.
            var signatureFormulaNodeList = node.
                SelectNodes("SorSampleDirInfo_Vec/SignFormulas/SignFormula");
            foreach (System.Xml.XmlNode signatureFormulaNode in
                signatureFormulaNodeList)
            {
                var key = ReadXmlUtilities.GetInt(signatureFormulaNode, "Key");
                var value =
                    ReadXmlUtilities.GetString(signatureFormulaNode, "Value");
                m_Cm6SignatureFormulaDictionary.Add(key, value);
            }
            // The setup collection is assigned last and is never null on this path, even when
            // there are no Setup nodes.
            m_SetupCollection = setupCollection;
        }

        #endregion
    }
}
