/*
 * Holds what every export format's parameters have in common: the owning export settings and a
 * file name formula that is turned into a file name for an injection, peak, channel and optional
 * sheet. Every InterpretFileName overload ends in the protected one, which evaluates the formula
 * in a report context and replaces characters a file name cannot hold. SameFileNameUsed and
 * ExportedFilesUseSameFileName use these names to tell whether exported files would share a name.
 * Changing the formula through its property marks the parameters modified and raises
 * PropertyChanged, while ReadXml sets the field directly and does neither.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Xml;

using Mivotor.Chromeleon.Data;
using Mivotor.Chromeleon.UserInterface.VisualComponents.ReportDefinition.Properties;
using Mivotor.Chromeleon.UserInterface.VisualComponents.ReportDefinition.ReportContext;
using Mivotor.Chromeleon.UserInterface.VisualComponents.ReportDefinition.Utilities;
using Mivotor.Common.ReportFormula;
using Mivotor.Common.Serialization;

namespace Mivotor.Chromeleon.UserInterface.VisualComponents.ReportDefinition.BatchReportSettings
{
    /// <summary>
    /// What the parameters of each export format share: the export settings they belong to and the formula of
    /// the exported file's name, interpreted for an injection, peak, channel and sheet.
    /// </summary>
    [CmDataContract]
    internal abstract class ExportParameters : IExportParameters, ICmFormattedSerializable
    {
        public const string PropertyFileNameFormula = "FileNameFormula";

        private readonly IExportSettings m_ExportSettings;
        /// <summary>
        /// Serialized under the name "FileNameFormula"; it starts as an empty string rather than
        /// null.
        /// </summary>
        [CmDataMember(MemberName = PropertyFileNameFormula)]
        private string m_FileNameFormula = string.Empty;
        private bool m_IsModified;

        protected ExportParameters(IExportSettings exportSettings)
        {
            m_ExportSettings = exportSettings;
        }

        public IExportSettings ExportSettings
        {
            get { return m_ExportSettings; }
        }

        public string FileNameFormula
        {
            get { return m_FileNameFormula; }
            set
            {
                // Assigning the same value leaves IsModified and listeners untouched.
                if (m_FileNameFormula != value)
                {
                    m_FileNameFormula = value;
                    IsModified = true;
                    NotifyPropertyChanged(PropertyFileNameFormula);
                }
            }
        }

        public virtual bool IsModified
        {
            get { return m_IsModified; }
            // Unlike the formula, setting this flag raises no PropertyChanged.
            set { m_IsModified = value; }
        }

        public abstract string FileExtension { get; }

        /// <summary>True when the name formula holds no report formula, so every exported file gets the same name.</summary>
        public bool ExportedFilesUseSameFileName
        {
            // Only a formula holding a '{' is taken to vary per file; for example "Export" yields
            // one name for every injection.
            get { return string.IsNullOrEmpty(m_FileNameFormula) || m_FileNameFormula.IndexOf('{') < 0; }
        }

        public bool SameFileNameUsed(IEnumerable<IInjection> injectionList, string channel)
        {
            return SameFileNameUsed(injectionList, channel, null);
        }

        /// <summary>True when two of the injections get the same file name.</summary>
        public bool SameFileNameUsed(IEnumerable<IInjection> injectionList, string channel, string sheetName)
        {
            // The comparison ignores case, so "Run1" and "run1" count as the same name. The first
            // repeat returns true, and an empty list gives false.
            var names = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
            foreach (IInjection injection in injectionList)
            {
                // The peak is passed as null, so only the injection, the channel and the sheet can
                // make the names differ.
                if (!names.Add(InterpretFileName(injection, null, channel, sheetName)))
                {
                    return true;
                }
            }
            return false;
        }

        public virtual void Update(IExportParameters exportParameters)
        {
            // Goes through the property, so a differing formula marks these parameters modified
            // and notifies listeners.
            FileNameFormula = exportParameters.FileNameFormula;
        }

        public string InterpretFileName(IInjection injection, IPeak peak, string channel)
        {
            return InterpretFileName(injection, peak, channel, null);
        }

        public string InterpretFileName(IInjection injection, IPeak peak, string channel, string sheetName)
        {
            var reportContext = new ReportDefinitionReportContext(m_ExportSettings.ReportDefinition, injection, peak, channel);
            string name = InterpretFileName(reportContext);
            // For example, the name "Run1" with the sheet "Summary" gives "Run1_Summary". The
            // sheet part is appended after invalid characters were replaced.
            return string.IsNullOrEmpty(sheetName) ? name : name + "_" + sheetName;
        }

        /// <summary>The file name for the current injection and peak of the report, on <paramref name="channel"/>.</summary>
        public string InterpretFileName(string channel)
        {
            // Takes the injection and the peak that the report environment currently points to.
            var context = m_ExportSettings.ReportDefinition.Environment.Context;
            return InterpretFileName(context.SampleContextData.Sample, context.PeakContextData.Peak, channel);
        }

        /// <summary>The name formula interpreted in <paramref name="reportContext"/>, with characters a file name cannot hold replaced.</summary>
        protected string InterpretFileName(IReportObject reportContext)
        {
            // A null formula is treated as empty, and surrounding whitespace is trimmed before
            // characters are replaced.
            string name = CombinedFormulaInterpreter.InterpretFormula(m_FileNameFormula ?? string.Empty, reportContext).Trim();
            foreach (char invalid in Path.GetInvalidFileNameChars())
            {
                // For example, "a/b" becomes "a_b".
                name = name.Replace(invalid, '_');
            }
            return name;
        }

        public abstract object Clone();

        /// <summary>Reads the name formula of a version 6 export (attribute FileName); the formats read theirs.</summary>
        public virtual void ReadXml(XmlNode node)
        {
            XmlAttribute fileName = node.Attributes == null ? null : node.Attributes["FileName"];
            if (fileName != null)
            {
                // Written to the field, so reading marks nothing modified and raises no
                // PropertyChanged; without the attribute the formula keeps its current value.
                m_FileNameFormula = fileName.Value;
            }
        }

        public virtual void WriteTo(ICmFormattedSerializationTarget target)
        {
            target.WriteProperty(Resources.ExportParameters_FileNameFormula_DisplayName, FileNameFormula);
        }

        public event PropertyChangedEventHandler PropertyChanged;

        protected void NotifyPropertyChanged(string propertyName)
        {
            // Copying the handler first means a listener that unsubscribes between the check and
            // the call cannot turn it into a call on null.
            var handler = PropertyChanged;
            if (handler != null)
            {
                handler(this, new PropertyChangedEventArgs(propertyName));
            }
        }
    }
}
