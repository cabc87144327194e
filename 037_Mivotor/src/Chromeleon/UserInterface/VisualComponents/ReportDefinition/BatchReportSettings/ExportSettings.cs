/*
 * Holds the export choices of a report definition, namely a target location and directory formula,
 * one on/off flag per format, the export mode and nine parameter objects, and keeps the overall
 * modified state and change notifications in step with them. Every parameter object is created
 * with this instance as its owner and has its PropertyChanged forwarded, so listeners here see
 * changes from any format. Sheet additions, insertions, removals and the export mode fan out to
 * the six sheet-based result exports. The settings persist through the current serializer, a
 * version 6 XML reader and a display listing. Clone round-trips the object through the serializer
 * with a CloneCondition define, so the export mode, which is written only under that define,
 * reaches the copy.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Xml;

using Mivotor.Chromeleon.UserInterface.VisualComponents.ReportDefinition.Properties;
using Mivotor.Common.Serialization;
using Mivotor.Common.Serialization.Cm6Legacy;

namespace Mivotor.Chromeleon.UserInterface.VisualComponents.ReportDefinition.BatchReportSettings
{
    /// <summary>
    /// The export settings of a report definition: where a batch report exports to, which formats it writes
    /// (text, Excel, PDF, raw data, GAML, AnDI, raw format, cmbx) with the parameters of each, and the external
    /// program it starts afterwards.
    /// </summary>
    internal class ExportSettings : IExportSettings, ICmSerializable, ICmFormattedSerializable
    {
        private readonly IReportDefinition m_ReportDefinition;
        /// <summary>
        /// True only for instances made by Clone, which then return themselves from Clone instead
        /// of making a further copy.
        /// </summary>
        private readonly bool m_IsClone;
        /// <summary>
        /// Starts as CurrentSequence and is serialized only under CloneCondition, so a definition
        /// read without that define keeps the mode the instance already had.
        /// </summary>
        private readonly EnumSerializationAdapter<ExecutionMode> m_ExportMode = new EnumSerializationAdapter<ExecutionMode>(ExecutionMode.CurrentSequence);

        /// <summary>
        /// Both strings start empty, and the setters, ReadFrom and ReadXml all replace null, so
        /// Location and DirectoryFormula never return null.
        /// </summary>
        private string m_Location = string.Empty;
        private string m_DirectoryFormula = string.Empty;
        private bool m_ExportResultsToText;
        private bool m_ExportRawDataToText;
        private bool m_ExportResultsToExcel;
        private bool m_ExportResultsToPDF;
        private bool m_CallExternalProgram;
        private bool m_ExportResultsToGAML;
        private bool m_ExportResultsToAnDI;
        private bool m_ExportDataToRaw;
        private bool m_ExportResultsToCmbx;
        /// <summary>
        /// Covers only this object's own fields; the IsModified getter also asks every parameter
        /// object.
        /// </summary>
        private bool m_IsModified;

        private readonly TextResultExportParameters m_TextResultParameters;
        private readonly TextRawDataExportParameters m_TextRawDataParameters;
        private readonly ExcelResultExportParameters m_ExcelResultParameters;
        private readonly PDFResultExportParameters m_PDFResultParameters;
        private readonly ExternalProgramParameters m_ExternalProgramParameters;
        private readonly GAMLExportParameters m_GAMLExportParameters;
        private readonly AnDIExportParameters m_AnDIExportParameters;
        private readonly RawFormatExportParameters m_RawFormatExportParameters;
        private readonly CmbxExportParameters m_CmbxExportParameters;

        public ExportSettings(IReportDefinition reportDefinition)
            : this(reportDefinition, false)
        {
        }

        /// <summary>
        /// The parameter objects are created first and subscribed afterwards, so each is in place
        /// before any forwarded notification can reach listeners.
        /// </summary>
        private ExportSettings(IReportDefinition reportDefinition, bool isClone)
        {
            m_ReportDefinition = reportDefinition;
            m_IsClone = isClone;
            m_TextResultParameters = new TextResultExportParameters(this);
            m_TextRawDataParameters = new TextRawDataExportParameters(this);
            m_ExcelResultParameters = new ExcelResultExportParameters(this);
            m_PDFResultParameters = new PDFResultExportParameters(this);
            m_ExternalProgramParameters = new ExternalProgramParameters(this);
            m_GAMLExportParameters = new GAMLExportParameters(this);
            m_AnDIExportParameters = new AnDIExportParameters(this);
            m_RawFormatExportParameters = new RawFormatExportParameters(this);
            m_CmbxExportParameters = new CmbxExportParameters(this);
            foreach (INotifyPropertyChanged parameters in AllParameters())
            {
                // Forwarded events keep the parameter's property name but carry this object as
                // sender, so listeners cannot tell which format changed.
                parameters.PropertyChanged += OnParametersPropertyChanged;
            }
        }

        /// <summary>
        /// Lists all nine parameter objects; a new export kind must be added here, or its edits
        /// neither forward notifications nor count toward IsModified.
        /// </summary>
        private IEnumerable<INotifyPropertyChanged> AllParameters()
        {
            yield return m_TextResultParameters;
            yield return m_TextRawDataParameters;
            yield return m_ExcelResultParameters;
            yield return m_PDFResultParameters;
            yield return m_ExternalProgramParameters;
            yield return m_GAMLExportParameters;
            yield return m_AnDIExportParameters;
            yield return m_RawFormatExportParameters;
            yield return m_CmbxExportParameters;
        }

        /// <summary>The result exports that export sheets (each holds a setup a sheet).</summary>
        private IEnumerable<ResultExportParameters> SheetExports()
        {
            yield return m_TextResultParameters;
            yield return m_ExcelResultParameters;
            yield return m_PDFResultParameters;
            yield return m_GAMLExportParameters;
            yield return m_AnDIExportParameters;
            yield return m_CmbxExportParameters;
        }

        #region Sheets

        /// <summary>
        /// Hands the same sheet to each of the six exports in turn, so their per-sheet setups stay
        /// aligned sheet for sheet.
        /// </summary>
        internal void AddExportSheetSetup(ISheetDescription sheetDescription)
        {
            foreach (ResultExportParameters parameters in SheetExports())
            {
                parameters.AddExportSheetSetup(sheetDescription);
            }
        }

        /// <summary>
        /// The same index is applied to every export, which stays correct only while their sheet
        /// setup lists stay aligned.
        /// </summary>
        internal void InsertExportSheetSetup(int index, ISheetDescription sheetDescription)
        {
            foreach (ResultExportParameters parameters in SheetExports())
            {
                parameters.InsertExportSheetSetup(index, sheetDescription);
            }
        }

        internal void RemoveExportSheetSetup(ISheetDescription sheetDescription)
        {
            foreach (ResultExportParameters parameters in SheetExports())
            {
                parameters.RemoveExportSheetSetup(sheetDescription);
            }
        }

        #endregion

        #region IExportSettings Members

        public string Location
        {
            get { return m_Location; }
            // Null is stored as empty before the comparison, so setting null on an empty location
            // changes nothing and raises no event.
            set { SetField(ref m_Location, value ?? string.Empty, "Location"); }
        }

        public string DirectoryFormula
        {
            get { return m_DirectoryFormula; }
            set { SetField(ref m_DirectoryFormula, value ?? string.Empty, "DirectoryFormula"); }
        }

        public bool ExportResultsToText
        {
            get { return m_ExportResultsToText; }
            set { SetField(ref m_ExportResultsToText, value, "ExportResultsToText"); }
        }

        public bool ExportRawDataToText
        {
            get { return m_ExportRawDataToText; }
            set { SetField(ref m_ExportRawDataToText, value, "ExportRawDataToText"); }
        }

        public bool ExportResultsToExcel
        {
            get { return m_ExportResultsToExcel; }
            set { SetField(ref m_ExportResultsToExcel, value, "ExportResultsToExcel"); }
        }

        public bool ExportResultsToPDF
        {
            get { return m_ExportResultsToPDF; }
            set { SetField(ref m_ExportResultsToPDF, value, "ExportResultsToPDF"); }
        }

        public bool CallExternalProgram
        {
            get { return m_CallExternalProgram; }
            set { SetField(ref m_CallExternalProgram, value, "CallExternalProgram"); }
        }

        public bool ExportResultsToGAML
        {
            get { return m_ExportResultsToGAML; }
            set { SetField(ref m_ExportResultsToGAML, value, "ExportResultsToGAML"); }
        }

        public bool ExportResultsToAnDI
        {
            get { return m_ExportResultsToAnDI; }
            set { SetField(ref m_ExportResultsToAnDI, value, "ExportResultsToAnDI"); }
        }

        public bool ExportDataToRaw
        {
            get { return m_ExportDataToRaw; }
            set { SetField(ref m_ExportDataToRaw, value, "ExportDataToRaw"); }
        }

        public bool ExportResultsToCmbx
        {
            get { return m_ExportResultsToCmbx; }
            set { SetField(ref m_ExportResultsToCmbx, value, "ExportResultsToCmbx"); }
        }

        public IResultExportParameters TextResultParameters
        {
            get { return m_TextResultParameters; }
        }

        public ITextRawDataExportParameters TextRawDataParameters
        {
            get { return m_TextRawDataParameters; }
        }

        public IResultExportParameters ExcelResultParameters
        {
            get { return m_ExcelResultParameters; }
        }

        public IPDFResultExportParameters PDFResultParameters
        {
            get { return m_PDFResultParameters; }
        }

        public IExternalProgramParameters ExternalProgramParameters
        {
            get { return m_ExternalProgramParameters; }
        }

        public IGAMLExportParameters GAMLExportParameters
        {
            get { return m_GAMLExportParameters; }
        }

        public IGAMLExportParameters AnDIExportParameters
        {
            get { return m_AnDIExportParameters; }
        }

        public IRawFormatExportParameters RawFormatExportParameters
        {
            get { return m_RawFormatExportParameters; }
        }

        public ICmbxExportParameters CmbxExportParameters
        {
            get { return m_CmbxExportParameters; }
        }

        public IReportDefinition ReportDefinition
        {
            get { return m_ReportDefinition; }
        }

        public bool IsModified
        {
            get
            {
                // The own flag is checked first, so the parameter objects are asked only when this
                // object itself is unmodified.
                if (m_IsModified)
                {
                    return true;
                }
                foreach (INotifyPropertyChanged parameters in AllParameters())
                {
                    var exportParameters = parameters as IExportParameters;
                    // Every object from AllParameters must implement IExportParameters or
                    // IExternalProgramParameters, or the cast throws InvalidCastException.
                    if (exportParameters != null ? exportParameters.IsModified : ((IExternalProgramParameters)parameters).IsModified)
                    {
                        return true;
                    }
                }
                return false;
            }
            set
            {
                // Pushes the value into all nine parameter objects, so assigning false clears
                // every flag at once; no PropertyChanged is raised.
                m_IsModified = value;
                foreach (INotifyPropertyChanged parameters in AllParameters())
                {
                    var exportParameters = parameters as IExportParameters;
                    if (exportParameters != null)
                    {
                        exportParameters.IsModified = value;
                    }
                    else
                    {
                        ((IExternalProgramParameters)parameters).IsModified = value;
                    }
                }
            }
        }

        public ExecutionMode ExportMode
        {
            get { return m_ExportMode.Value; }
            set
            {
                if (m_ExportMode.Value != value)
                {
                    m_ExportMode.Value = value;
                    // The sheet exports get the new mode before the flag is set and listeners are
                    // notified, so handlers already see the parameters updated.
                    foreach (ResultExportParameters parameters in SheetExports())
                    {
                        parameters.SetExportMode(value);
                    }
                    m_IsModified = true;
                    NotifyPropertyChanged("ExportMode");
                }
            }
        }

        /// <summary>Takes over the settings of <paramref name="exportSettings"/> (an edited clone).</summary>
        public void Update(IExportSettings exportSettings)
        {
            // Goes through the setters, so only real differences mark the settings modified and
            // notify. The export mode comes first, so its push into the sheet exports happens
            // before their own Update calls take over the edited values.
            ExportMode = exportSettings.ExportMode;
            Location = exportSettings.Location;
            DirectoryFormula = exportSettings.DirectoryFormula;
            ExportResultsToText = exportSettings.ExportResultsToText;
            ExportRawDataToText = exportSettings.ExportRawDataToText;
            ExportResultsToExcel = exportSettings.ExportResultsToExcel;
            ExportResultsToPDF = exportSettings.ExportResultsToPDF;
            CallExternalProgram = exportSettings.CallExternalProgram;
            ExportResultsToGAML = exportSettings.ExportResultsToGAML;
            ExportResultsToAnDI = exportSettings.ExportResultsToAnDI;
            ExportDataToRaw = exportSettings.ExportDataToRaw;
            ExportResultsToCmbx = exportSettings.ExportResultsToCmbx;
            m_TextResultParameters.Update(exportSettings.TextResultParameters);
            m_TextRawDataParameters.Update(exportSettings.TextRawDataParameters);
            m_ExcelResultParameters.Update(exportSettings.ExcelResultParameters);
            m_PDFResultParameters.Update(exportSettings.PDFResultParameters);
            m_ExternalProgramParameters.Update(exportSettings.ExternalProgramParameters);
            m_GAMLExportParameters.Update(exportSettings.GAMLExportParameters);
            m_AnDIExportParameters.Update(exportSettings.AnDIExportParameters);
            m_RawFormatExportParameters.Update(exportSettings.RawFormatExportParameters);
            m_CmbxExportParameters.Update(exportSettings.CmbxExportParameters);
        }

        /// <summary>The names of the formats the settings export to, separated by commas.</summary>
        public string GetSelectedExportFormats()
        {
            // The order is fixed here, not by the order the flags were set, and the external
            // program is always listed last; e.g. text and PDF selected give their two resource
            // names joined by ", ", and nothing selected gives an empty string.
            var formats = new List<string>();
            if (ExportResultsToText) formats.Add(Resources.ExportSettings_Format_Text);
            if (ExportRawDataToText) formats.Add(Resources.ExportSettings_Format_RawDataText);
            if (ExportResultsToExcel) formats.Add(Resources.ExportSettings_Format_Excel);
            if (ExportResultsToPDF) formats.Add(Resources.ExportSettings_Format_PDF);
            if (ExportResultsToGAML) formats.Add(Resources.ExportSettings_Format_GAML);
            if (ExportResultsToAnDI) formats.Add(Resources.ExportSettings_Format_AnDI);
            if (ExportDataToRaw) formats.Add(Resources.ExportSettings_Format_Raw);
            if (ExportResultsToCmbx) formats.Add(Resources.ExportSettings_Format_Cmbx);
            if (CallExternalProgram) formats.Add(Resources.ExportSettings_Format_ExternalProgram);
            return string.Join(", ", formats);
        }

        #endregion

        #region ICM6Deserializable Members

        /// <summary>Reads a version 6 report's export settings (the BatchSetup node: its attributes and the formats' nodes).</summary>
        public void ReadXml(XmlNode node)
        {
            // A null node leaves every setting as it is.
            if (node == null)
            {
                return;
            }
            // A missing ExportPath attribute keeps the current location, but the five flags below
            // are always overwritten, with false for a missing attribute.
            m_Location = Attribute(node, "ExportPath") ?? m_Location;
            // Fields are set directly, so reading raises no notifications and does not mark the
            // settings modified; the GAML, AnDI, raw, cmbx flags and the directory formula are
            // left untouched.
            m_ExportResultsToText = Flag(node, "ExportText");
            m_ExportResultsToExcel = Flag(node, "ExportExcel");
            m_ExportResultsToPDF = Flag(node, "ExportPDF");
            // The ExportRawData attribute controls the raw data text export, whose parameters come
            // from the RawDataExport node below.
            m_ExportRawDataToText = Flag(node, "ExportRawData");
            m_CallExternalProgram = Flag(node, "ExecuteProgram");
            ReadFormat(node, "TextExport", m_TextResultParameters);
            ReadFormat(node, "ExcelExport", m_ExcelResultParameters);
            ReadFormat(node, "PDFExport", m_PDFResultParameters);
            ReadFormat(node, "RawDataExport", m_TextRawDataParameters);
            XmlNode programNode = node.SelectSingleNode("ExternalProgram");
            if (programNode != null)
            {
                m_ExternalProgramParameters.ReadXml(programNode);
            }
        }

        /// <summary>
        /// A missing child node leaves that format's parameters as they were.
        /// </summary>
        private static void ReadFormat(XmlNode node, string name, ICM6Deserializable parameters)
        {
            XmlNode formatNode = node.SelectSingleNode(name);
            if (formatNode != null)
            {
                parameters.ReadXml(formatNode);
            }
        }

        private static string Attribute(XmlNode node, string name)
        {
            // Non-element nodes have a null Attributes collection, which is treated like a missing
            // attribute.
            XmlAttribute attribute = node.Attributes == null ? null : node.Attributes[name];
            return attribute == null ? null : attribute.Value;
        }

        private static bool Flag(XmlNode node, string name)
        {
            string value = Attribute(node, name);
            int flag;
            // Only an integer other than 0 counts as set; e.g. "1" and "-1" give true, while "0",
            // "true" or a missing attribute give false.
            return value != null && int.TryParse(value, out flag) && flag != 0;
        }

        #endregion

        #region ICmSerializable Members

        public void ReadFrom(ICmSerializationSource source)
        {
            // A missing member may leave null in the field, which the next two lines replace with
            // an empty string.
            source.ReadString("Location", out m_Location, false);
            source.ReadString("DirectoryFormula", out m_DirectoryFormula, false);
            m_Location = m_Location ?? string.Empty;
            m_DirectoryFormula = m_DirectoryFormula ?? string.Empty;
            source.ReadBoolean("ExportResultsToText", out m_ExportResultsToText, false);
            source.ReadBoolean("ExportRawDataToText", out m_ExportRawDataToText, false);
            source.ReadBoolean("ExportResultsToExcel", out m_ExportResultsToExcel, false);
            source.ReadBoolean("ExportResultsToPDF", out m_ExportResultsToPDF, false);
            source.ReadBoolean("CallExternalProgram", out m_CallExternalProgram, false);
            source.ReadBoolean("ExportResultsToGAML", out m_ExportResultsToGAML, false);
            source.ReadBoolean("ExportResultsToAnDI", out m_ExportResultsToAnDI, false);
            source.ReadBoolean("ExportDataToRaw", out m_ExportDataToRaw, false);
            source.ReadBoolean("ExportResultsToCmbx", out m_ExportResultsToCmbx, false);
            // The mode is read only when the CloneCondition define is present, matching WriteTo,
            // which writes it only under the same define.
            if (source.Conditions.GetDefinedValue("CloneCondition") != null)
            {
                ExecutionMode mode = source.ReadKnownObject<EnumSerializationAdapter<ExecutionMode>>("ExportMode", true).Value;
                m_ExportMode.Value = mode;
            }
            // Each parameter object is read into the existing instance rather than replaced, so
            // the readonly fields and the subscriptions from the constructor stay in place.
            source.ReadObject("TextResultParameters", m_TextResultParameters, false);
            source.ReadObject("TextRawDataParameters", m_TextRawDataParameters, false);
            source.ReadObject("ExcelResultParameters", m_ExcelResultParameters, false);
            source.ReadObject("PDFResultParameters", m_PDFResultParameters, false);
            source.ReadObject("ExternalProgramParameters", m_ExternalProgramParameters, false);
            source.ReadObject("GAMLExportParameters", m_GAMLExportParameters, false);
            source.ReadObject("AnDIExportParameters", m_AnDIExportParameters, false);
            source.ReadObject("RawFormatExportParameters", m_RawFormatExportParameters, false);
            source.ReadObject("CmbxExportParameters", m_CmbxExportParameters, false);
        }

        /// <summary>
        /// Member names must match those in ReadFrom exactly; a renamed member would read back as
        /// missing and fall to the defaults.
        /// </summary>
        public void WriteTo(ICmSerializationTarget target)
        {
            target.WriteString("Location", m_Location);
            target.WriteString("DirectoryFormula", m_DirectoryFormula);
            target.WriteBoolean("ExportResultsToText", m_ExportResultsToText);
            target.WriteBoolean("ExportRawDataToText", m_ExportRawDataToText);
            target.WriteBoolean("ExportResultsToExcel", m_ExportResultsToExcel);
            target.WriteBoolean("ExportResultsToPDF", m_ExportResultsToPDF);
            target.WriteBoolean("CallExternalProgram", m_CallExternalProgram);
            target.WriteBoolean("ExportResultsToGAML", m_ExportResultsToGAML);
            target.WriteBoolean("ExportResultsToAnDI", m_ExportResultsToAnDI);
            target.WriteBoolean("ExportDataToRaw", m_ExportDataToRaw);
            target.WriteBoolean("ExportResultsToCmbx", m_ExportResultsToCmbx);
            // Only clones carry the export mode, so saving a definition normally leaves it out.
            if (target.Conditions.GetDefinedValue("CloneCondition") != null)
            {
                target.WriteObject("ExportMode", m_ExportMode);
            }
            target.WriteObject("TextResultParameters", m_TextResultParameters);
            target.WriteObject("TextRawDataParameters", m_TextRawDataParameters);
            target.WriteObject("ExcelResultParameters", m_ExcelResultParameters);
            target.WriteObject("PDFResultParameters", m_PDFResultParameters);
            target.WriteObject("ExternalProgramParameters", m_ExternalProgramParameters);
            target.WriteObject("GAMLExportParameters", m_GAMLExportParameters);
            target.WriteObject("AnDIExportParameters", m_AnDIExportParameters);
            target.WriteObject("RawFormatExportParameters", m_RawFormatExportParameters);
            target.WriteObject("CmbxExportParameters", m_CmbxExportParameters);
        }

        #endregion

        #region ICloneable Members

        public object Clone()
        {
            // A clone returns itself, so edits to the result of cloning a clone also change the
            // first clone.
            if (m_IsClone)
            {
                return this;
            }
            var writer = new CmDataWriter();
            // The define must be set on both writer and reader, so that the export mode is both
            // written and read back.
            writer.Conditions.AddDefine("CloneCondition", "CloneCondition");
            writer.Target.WriteObject("ExportSettings", this);
            var reader = new CmDataReader(writer.XmlDocument, new[] { typeof(ExportSettings) });
            reader.Conditions.AddDefine("CloneCondition", "CloneCondition");
            // The copy is created with isClone true and shares the same report definition; its
            // constructor builds and subscribes fresh parameter objects before the data is read
            // into them.
            var clone = new ExportSettings(m_ReportDefinition, true);
            reader.Source.ReadObject("ExportSettings", clone, true);
            // Reading into the copy may leave modified flags set, so they are cleared here in this
            // object and in all nine parameter objects.
            clone.IsModified = false;
            return clone;
        }

        #endregion

        #region ICmFormattedSerializable Members

        public void WriteTo(ICmFormattedSerializationTarget target)
        {
            target.WriteProperty(Resources.ExportSettings_Location_DisplayName, Location);
            // Lists only the location and the selected formats, not the directory formula, mode or
            // per-format parameters.
            target.WriteProperty(Resources.ExportSettings_Formats_DisplayName, GetSelectedExportFormats());
        }

        #endregion

        #region INotifyPropertyChanged Members

        public event PropertyChangedEventHandler PropertyChanged;

        private void NotifyPropertyChanged(string propertyName)
        {
            // Copying the delegate first keeps a handler removed between the null check and the
            // call from causing a NullReferenceException.
            var handler = PropertyChanged;
            if (handler != null)
            {
                handler(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        private void OnParametersPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            NotifyPropertyChanged(e.PropertyName);
        }

        private void SetField<T>(ref T field, T value, string propertyName)
        {
            // Uses the default equality of T, so strings compare by exact ordinal value and a
            // change only in letter case still counts as a change.
            if (!EqualityComparer<T>.Default.Equals(field, value))
            {
                field = value;
                m_IsModified = true;
                NotifyPropertyChanged(propertyName);
            }
        }

        #endregion
    }
}
