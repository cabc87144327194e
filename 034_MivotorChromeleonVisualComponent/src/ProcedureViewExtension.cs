/*
 * Provides helpers for the procedure view: a display name for each shortcut kind, taken from the
 * known item type names, and a collection of every custom formula source attached to a procedure's
 * sequence definition. Sources are gathered from data presentation layouts, processing methods and
 * report definitions, in that order. They are placed in a SortedList keyed by
 * CustomFormulaSourceHelper.GetSourceKey, so the result is ordered by key and not by kind.
 */
namespace Mivotor.Chromeleon.VisualComponents.Procedures
{
    using System.Collections.Generic;
    using Mivotor.Chromeleon.Data;
    using Mivotor.Chromeleon.Data.Common;
    using Mivotor.Chromeleon.Data.Utilities;

    public static class ProcedureViewExtension
    {
        /// <summary>
        /// Each known kind uses the name of its matching item type, so the UI text stays in line
        /// with item type naming. A file shortcut is named by the associated file type.
        /// </summary>
        public static string ToDisplayString(this ShortcutType type)
        {
            switch (type)
            {
                case ShortcutType.File:
                    return ItemTypeCollection.KnownTypes[ItemTypeId.AssociatedFile].Name;
                case ShortcutType.InstrumentMethod:
                    return ItemTypeCollection.KnownTypes[ItemTypeId.InstrumentMethod].Name;
                case ShortcutType.DataPresentationLayout:
                    return ItemTypeCollection.KnownTypes[ItemTypeId.DataPresentationLayout].Name;
                case ShortcutType.ProcessingMethod:
                    return ItemTypeCollection.KnownTypes[ItemTypeId.ProcessingMethod].Name;
                case ShortcutType.ReportDefinition:
                    return ItemTypeCollection.KnownTypes[ItemTypeId.ReportDefinition].Name;
                case ShortcutType.SpectralLibrary:
                    return ItemTypeCollection.KnownTypes[ItemTypeId.SpectraLibrary].Name;
                // Any other kind falls back to its enum member name, the same text ToString()
                // gives.
                default:
                    return type.ToString();
            }
        }

        /// <summary>
        /// A null procedure yields an empty collection rather than null.
        /// </summary>
        internal static IEnumerable<ICustomFormulaSource> GetAllCustomFormulaSources(this IProcedure procedure)
        {
            // SortedList.Add throws ArgumentException on a duplicate key, so two sources with the
            // same key, even of different kinds, make the whole call fail.
            var customFormulaSources = new SortedList<string, ICustomFormulaSource>();

            // Only if we have a procedure, there is anything to return
            if (procedure == null)
            {
                return customFormulaSources.Values;
            }

            ICustomFormulaSource dataPresentationLayout;
            // The method of each associated item is tested with as; a null method or one that does
            // not implement ICustomFormulaSource is skipped.
            foreach (var layoutMethod in procedure.SequenceDefinition.AssociatedDataPresentationLayouts)
            {
                dataPresentationLayout = layoutMethod.Method as ICustomFormulaSource;
                if (dataPresentationLayout != null)
                {
                    customFormulaSources.Add(CustomFormulaSourceHelper.GetSourceKey(dataPresentationLayout), dataPresentationLayout);
                }
            }

            ICustomFormulaSource processingMethod;
            foreach (var processingMethodItem in procedure.SequenceDefinition.AssociatedProcessingMethods)
            {
                processingMethod = processingMethodItem.Method as ICustomFormulaSource;
                if (processingMethod != null)
                {
                    customFormulaSources.Add(CustomFormulaSourceHelper.GetSourceKey(processingMethod), processingMethod);
                }
            }

            ICustomFormulaSource reportDefinition;
            foreach (var reportMethod in procedure.SequenceDefinition.AssociatedReportDefinitions)
            {
                reportDefinition = reportMethod.Method as ICustomFormulaSource;
                if (reportDefinition != null)
                {
                    customFormulaSources.Add(CustomFormulaSourceHelper.GetSourceKey(reportDefinition), reportDefinition);
                }
            }

            // The values follow key order, for example keys "b" then "a" come back as "a" then
            // "b", whichever loop added them.
            return customFormulaSources.Values;
        }
    }
}
