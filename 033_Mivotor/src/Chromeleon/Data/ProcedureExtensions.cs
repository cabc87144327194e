/*
 * Extension method that reports whether a procedure's sequence definition marks any associated
 * data presentation layout, instrument method, processing method, report definition, spectral
 * library or file as a shortcut.
 */
using System.Collections.Generic;
using System.Linq;

namespace Mivotor.Chromeleon.Data
{
    /// <summary> Contains the extension methods for procedure objects. </summary>
    public static class ProcedureExtensions
    {
        /// <summary> Check whether a Sequence has linked method items. </summary>
        public static bool HasLinkedItems(this IProcedure procedure)
        {
            // A null procedure yields false instead of throwing.
            if (procedure != null)
            {
                // Checking stops at the first list that contains a shortcut, so later lists are
                // not enumerated.
                if (HasLinkedItems(procedure.SequenceDefinition.AssociatedDataPresentationLayouts)) return true;
                if (HasLinkedItems(procedure.SequenceDefinition.AssociatedInstrumentMethods)) return true;
                if (HasLinkedItems(procedure.SequenceDefinition.AssociatedProcessingMethods)) return true;
                if (HasLinkedItems(procedure.SequenceDefinition.AssociatedReportDefinitions)) return true;
                if (HasLinkedItems(procedure.SequenceDefinition.AssociatedSpectralLibraries)) return true;
                if (HasLinkedFiles(procedure.SequenceDefinition.AssociatedFiles)) return true;
            }
            return false;
        }

        /// <summary>
        /// Any returns false for an empty list and stops at the first entry whose Shortcut is set.
        /// </summary>
        static bool HasLinkedItems<T>(IEnumerable<IAssociatedMethod<T>> associationList) where T : IDataItem
        {
            return associationList.Any(associatedMethod => associatedMethod.Shortcut);
        }

        /// <summary>
        /// Files are IAssociatedFile rather than IAssociatedMethod&lt;T&gt;, so they need this
        /// separate helper.
        /// </summary>
        static bool HasLinkedFiles(IEnumerable<IAssociatedFile> associationList)
        {
            return associationList.Any(associatedMethod => associatedMethod.Shortcut);
        }
    }
}
