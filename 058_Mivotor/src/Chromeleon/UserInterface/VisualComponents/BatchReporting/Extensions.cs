using System.Collections.Generic;
using Mivotor.Chromeleon.Data;
using System.Linq;
using Mivotor.Common.ReportFormula;
using Mivotor.Common.ReportFormula.Categories;
using System;

using Mivotor;
namespace Mivotor.Chromeleon.UserInterface.VisualComponents.BatchReporting
{
    /// <summary>
    /// ReportFormula extension class.
    /// </summary>
    public static class Extensions
    {
        /// <summary>
        /// Gets all the injections with unique test method.
        /// </summary>
        /// <param name="collection">The current collection to use.</param>
        /// <returns>The unique injections of the collection, including all injections sharing a parent with them.</returns>
        public static IEnumerable<IInjection> GetAlgorithmVersionInjections(this BatchReportInjectionCollection collection)
        {
            // Unique results based on the ID.
            Dictionary<Guid, IInjection> resultsByTestMethodVersionID = new Dictionary<Guid, IInjection>();
            // Tracks parents already expanded, so the children of each parent are added only once.
            HashSet<Guid> existingParentIds = new HashSet<Guid>();
            // When an injection has a parent, all injection children of that parent are taken, not
            // just the ones in the collection.
            foreach (IInjection inj in collection)
            {
                // Include all injections of the parent, each parent is processed only once.
                if (inj.Parent != null && !existingParentIds.Contains(inj.Parent.Id))
                {
                    existingParentIds.Add(inj.Parent.Id);
                    // Get all the parent's children that are injections
                    IEnumerable<IInjection> injections = inj.Parent.Children.Where(item => item is IInjection).Cast<IInjection>();
                    foreach (IInjection item in injections)
                    {
                        // Keyed by Id, so the same injection reached through two paths appears
                        // once.
                        if (!resultsByTestMethodVersionID.ContainsKey(item.Id))
                            resultsByTestMethodVersionID.Add(item.Id, item);
                    }
                }
                else
                {
                    // Only injections without a parent reach here, except repeats of an already
                    // handled parent; those are added by their own Id, which is usually already
                    // present.
                    if (!resultsByTestMethodVersionID.ContainsKey(inj.Id))
                        resultsByTestMethodVersionID.Add(inj.Id, inj);
                }
            }

            // Dictionary value order is not guaranteed, so callers must not rely on the result
            // order.
            return resultsByTestMethodVersionID.Values;
        }

        /// <summary>
        /// Gets all the injections for the sequence collection that needs data exporting.
        /// </summary>
        /// <param name="collection">The current collection to use.</param>
        /// <returns>The unique injections of all sequences that have data to export.</returns>
        public static IEnumerable<IInjection> GetAlgorithmVersionInjections<T>(this BatchReportSequenceCollection<T> collection)
            where T : BatchReportInjectionCollection
        {
            Dictionary<Guid, IInjection> resultsByTestMethodVersionID = new Dictionary<Guid, IInjection>();
            foreach (T batchReportCollection in collection)
            {
                // Print collections, and export collections without settings, are always included.
                bool canExportData = true;
                BatchReportExportInjectionCollection exportCollection = batchReportCollection as BatchReportExportInjectionCollection;
                if ((exportCollection != null) && (exportCollection.ReportExportSettings != null))
                {
                    // Excludes an export collection only when every format is off; raw data to
                    // text is not in this check.
                    if (!exportCollection.ReportExportSettings.ExportResultsToText && !exportCollection.ReportExportSettings.ExportResultsToPDF
                        && !exportCollection.ReportExportSettings.ExportResultsToGAML && !exportCollection.ReportExportSettings.ExportResultsToExcel
                        && !exportCollection.ReportExportSettings.ExportResultsToAnDI && !exportCollection.ReportExportSettings.CallExternalProgram
                        && !exportCollection.ReportExportSettings.ExportDataToRaw && !exportCollection.ReportExportSettings.ExportResultsToCmbx)
                    {
                        canExportData = false;
                    }
                }

                if (canExportData)
                {
                    IEnumerable<IInjection> injections = batchReportCollection.GetAlgorithmVersionInjections();
                    foreach (IInjection item in injections)
                    {
                        // Removes duplicates across sequences as well, by injection Id.
                        if (!resultsByTestMethodVersionID.ContainsKey(item.Id))
                            resultsByTestMethodVersionID.Add(item.Id, item);
                    }
                }

            }
            return resultsByTestMethodVersionID.Values;
        }
    }

    /// <summary>
    /// Report context that answers every variable with the same fixed text; the other members
    /// throw.
    /// </summary>
    internal class SignatureVariablePrintContext : IReportObject
    {
        #region IReportObject Members

        public IReportObjectDescription Description
        {
            get { throw new NotImplementedException(); }
        }

        public ReportValue GetDefaultValue()
        {
            throw new NotImplementedException();
        }

        public ReportValue GetValue(string identifier, IReportVariableArguments arguments)
        {
            // Ignores the identifier and arguments.
            return new ReportValue("n.a.");
        }

        #endregion
    }
}
