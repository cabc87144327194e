/*
 * Supplies default column layouts for report tables from an XML file that sits next to the
 * assembly. GetData loads the file on first use, keeps it in a static field for the rest of the
 * process and returns the node ReportView/{id}. SetColumnsFromInitializationData reads each Column
 * child of that node. It derives header, unit and format from the formula's variable description,
 * lets non-empty XML attributes override them, and appends the column to the target. If the target
 * still has no columns afterwards, one column built from the default formula is appended, provided
 * a description for it can be found.
 */
namespace Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.ReportView.Tables.SharedClasses
{
    using System;
    using System.Diagnostics.CodeAnalysis;
    using System.IO;
    using System.Reflection;
    using System.Xml;

#pragma warning disable 618
    using Mivotor.Chromeleon.Evaluation.ReportCategories.Utilities;
    using Mivotor.Chromeleon.UserInterface.CommonControls.ReportFormulaEditor.EditLine;
    using Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.ReportView.Properties;
    using Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.ReportView.Tables.Comparison;
    using Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.ReportView.Tables.Integration;
    using Mivotor.Common.ReportFormula;
    using Mivotor.Common.ReportFormula.Categories;
    using Mivotor.Common.Serialization.Cm6Legacy;
#pragma warning restore 618

    /// <summary>
    /// Provides access to initialization data for report tables, if no configuration has been loaded.
    /// Initialization data is stored in the file Mivotor.ReportView.Tables.
    /// This class is for internal use only!
    /// </summary>
    internal static class ReportTableInitializationData
    {
        /// <summary>
        /// File name of the file which contains the initialization data.
        /// </summary>
        private const string ConfigFileName = "Mivotor.ReportView.Tables";

        /// <summary>
        /// The XML document which contains the data.
        /// </summary>
        private static XmlDocument m_TableData = null;

        /// <summary>
        /// Loads the configuration file.
        /// </summary>
        private static void LoadConfigFile()
        {
            // Assembly.Location names the directory the assembly was loaded from; under shadow
            // copying that is the copy cache, which does not hold the configuration file.
            string directory = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
            m_TableData = new XmlDocument();
            try
            {
                m_TableData.Load(Path.Combine(directory, ConfigFileName));
            }
            catch (FileNotFoundException)
            {
                // This may happen when using shadow copies
                directory = Path.GetDirectoryName(new Uri(Assembly.GetExecutingAssembly().CodeBase).LocalPath);
                // CodeBase is the assembly's original location as a URI, and LocalPath turns it
                // into a file path. Only FileNotFoundException leads to this retry, and a failure
                // here propagates to the caller.
                m_TableData.Load(Path.Combine(directory, ConfigFileName));
            }
        }

        /// <summary>
        /// Gets initialization data.
        /// </summary>
        /// <param name="id">Type identifier.</param>
        /// <returns>Initialization data.</returns>
        public static XmlNode GetData(string id)
        {
            // Lazy load: the document is read only on the first call and reused on every later
            // one.
            if (m_TableData == null)
            {
                LoadConfigFile();
                if (m_TableData == null)
                {
                    return null;
                }
            }
           
            // XPath relative to the document, e.g. id "A" selects the first A element under the
            // ReportView root; a missing element yields null.
            return m_TableData.SelectSingleNode(string.Concat("ReportView/", id));
        }

        /// <summary>
        /// Sets the initialization data for all columns.
        /// </summary>
        /// <param name="target">Target.</param>
        /// <param name="id">Type identifier.</param>
        public static void SetColumnsFromInitializationData(this IColumnInitializable target, string id, IReportObject context, string defaultFormula)
        {
            // Only target must be non-null; an id that selects nothing leaves just the
            // default-formula fallback below to add a column.
            if (target == null)
            {
                throw new ArgumentNullException("target");
            }

            XmlNode node = GetData(id);

            if (node != null)
            {
                // Only a ReportTable exposes InitialColumnInjectionSelection; for other targets
                // the cast gives null and the formula-derived injection header is kept.
                ReportTable table = target as ReportTable;

                // Built once, outside the loop, because it does not depend on the column.
                string firstInjectionHeader = DefaultHeaderProviderBase.PrepareAsHeader(
                    Resources.INJECTION_SELECTION_DISPLAY_NAME_FIRST_INJECTION);

                // Child nodes that are not Column elements are skipped.
                foreach (XmlNode columnNode in node)
                {
                    if (columnNode.Name == "Column")
                    {
                        string formula = ReadXmlUtilities.GetString(columnNode, "formula");
                        IReportVariableDescription description = TryGetVariableDescription(formula, context);

                        // Fallbacks when no variable description is found: header and unit are the
                        // two-character quoted literal, format is the general format.
                        string header = "\"\"";
                        string unit = "\"\"";
                        string format = Constants.GeneralFormat;

                        // The three scope headers start as defaults derived from the parsed
                        // formula by a header provider created with a null argument.
                        ReportFormula rf = new ReportFormula(formula);
                        DefaultHeaderProviderBase hp = new DefaultHeaderProviderBase(null);
                        string injectionHeader = hp.GetDefaultInjectionHeader(rf);
                        string channelHeader = hp.GetDefaultChannelHeader(rf);
                        string componentHeader = hp.GetDefaultComponentHeader(rf);
                        if (table != null && table.InitialColumnInjectionSelection ==
                            ColumnInjectionSelection.FirstInjectionWithIdentifiedPeakId)
                        {
                            injectionHeader = firstInjectionHeader;
                        }
                        
                        // A found description replaces the fallback header, unit and format; the
                        // XML attributes below can override either source.
                        if (description != null)
                        {
                            header = description.Header;
                            unit = description.Unit;
                            format = description.DefaultFormat;
                        }

                        // Precedence for each value: a non-empty XML attribute, then the variable
                        // description, then the fallback set above.
                        header = GetStringOrDefault(
                            columnNode,
                            "header",
                            header);
                        unit = GetStringOrDefault(
                            columnNode,
                            "unit",
                            unit);
                        format = GetStringOrDefault(
                            columnNode,
                            "format",
                            format);

                        injectionHeader = GetStringOrDefault(
                            columnNode,
                            "injectionHeader",
                            injectionHeader);
                        channelHeader = GetStringOrDefault(
                            columnNode,
                            "channelHeader",
                            channelHeader);
                        componentHeader = GetStringOrDefault(
                            columnNode,
                            "componentHeader",
                            componentHeader);

                        target.AppendColumn(
                            formula,
                            header,
                            unit,
                            format,
                            injectionHeader,
                            channelHeader,
                            componentHeader);
                    }
                }
            }

            // NumberOfColumns counts everything the target holds, so columns it already had before
            // this call, or columns added from the XML, suppress the fallback.
            if (target.NumberOfColumns == 0 && !string.IsNullOrEmpty(defaultFormula))
            {
                IReportVariableDescription description = TryGetVariableDescription(defaultFormula, context);

                // Unlike the XML path, the fallback column is added only when a description
                // exists, so with a null context nothing is appended.
                if (description != null)
                {
                    string header = description.Header;
                    string unit = description.Unit;
                    string format = description.DefaultFormat;

                    ReportFormula rf = new ReportFormula(defaultFormula);
                    DefaultHeaderProviderBase hp = new DefaultHeaderProviderBase(null);
                    string injectionHeader = hp.GetDefaultInjectionHeader(rf);
                    string channelHeader = hp.GetDefaultChannelHeader(rf);
                    string componentHeader = hp.GetDefaultComponentHeader(rf);

                    target.AppendColumn(
                        defaultFormula,
                        header,
                        unit,
                        format,
                        injectionHeader,
                        channelHeader,
                        componentHeader);
                }
            }
        }

        /// <summary>
        /// Gets a piece of text or returns a default value, if not found.
        /// </summary>
        /// <param name="node">Node.</param>
        /// <param name="id">Attribute ID.</param>
        /// <param name="defaultValue">Default value.</param>
        /// <returns>Attribute value or default.</returns>
        private static string GetStringOrDefault(XmlNode node, string id, string defaultValue)
        {
            string value = ReadXmlUtilities.GetString(node, id);
            // An attribute that is present but empty counts as missing and yields the default.
            if (string.IsNullOrEmpty(value))
            {
                value = defaultValue;
            }

            return value;
        }

        /// <summary>
        /// Gets the variable description for the given formula, if possible.
        /// </summary>
        /// <param name="formulaText">Formula text.</param>
        /// <param name="context">Report context to search for the description.</param>
        /// <returns>Variable description or null.</returns>
        private static IReportVariableDescription TryGetVariableDescription(
            string formulaText,
            IReportObject context)
        {
            // Stays null without a context, so callers fall back to their own defaults.
            IReportVariableDescription description = null;

            if (context != null)
            {
                string[] members = formulaText.Split('.');
                // A null result from GetVariableDescriptionsOnPath becomes an empty list, whose
                // count of zero can never satisfy the check below.
                System.Collections.Generic.IList<IReportVariableDescription> descriptions =
                    FormulaHelper.GetVariableDescriptionsOnPath(new ReportFormula(formulaText).FormulaRootNode, context.Description)
                    ?? new System.Collections.Generic.List<IReportVariableDescription>();

                // Example: "A.B.C" splits into three members; if three descriptions were resolved,
                // the third, describing C, is returned; if only two were resolved, the counts
                // differ and null is returned.
                if (members.Length == descriptions.Count && members.Length > 0)
                {
                    description = descriptions[members.Length - 1];
                }
            }

            return description;
        }
    }
}
