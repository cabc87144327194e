/*
 * Builds the header strings for printed pages from resource templates. The three parameterless
 * getters return their resource text unchanged. The object-based methods fill a template with the
 * object's name and the user of its last update, and return an empty string for a null object. All
 * three share one private helper for the operator lookup.
 */
using Mivotor.Chromeleon.Data;

namespace Mivotor.Chromeleon.CommonControls.Printing.Utilities
{
    public class PrintHeaderHelper
    {
        // name of the page layout sheet
        public static readonly string CurrentPrintSheetName = Properties.Resources.PrintHeader_SheetName;

        /// <summary>
        /// Returns the resource text as it is, with no sequence or injection data inserted.
        /// </summary>
        public static string GetCurrentSequenceAndInjectionName()
        {
            return Properties.Resources.PrintHeader_SequenceWithInjection;
        }

        public static string GetCurrentInstrumentMethodNameWithOperator()
        {
            return Properties.Resources.PrintHeader_InstrumentMethodWithOperator;
        }

        public static string GetCurrentProcessingMethodNameWithOperator()
        {
            return Properties.Resources.PrintHeader_ProcessingMethodWithOperator;
        }

        public static string GetSequenceNameWithOperator(ISequence seq)
        {
            if (seq == null)
            {
                return string.Empty;
            }
            // The name is the first format argument and the operator the second.
            return string.Format(Properties.Resources.PrintHeader_SequenceWithOperator, seq.Name,
                GetLastUpdateOperator(seq.LastUpdateLogEntry));
        }

        public static string GetInjectionQueryNameWithOperator(IInjectionQueryDataItem injQuery)
        {
            if (injQuery == null)
            {
                return string.Empty;
            }
            return string.Format(Properties.Resources.PrintHeader_InjectionQueryWithOperator, injQuery.Name,
                GetLastUpdateOperator(injQuery.LastUpdateLogEntry));
        }

        public static string GetSpectraLibraryNameWithOperator(ISpectraLibrary specLib)
        {
            if (specLib == null)
            {
                return string.Empty;
            }
            return string.Format(Properties.Resources.PrintHeader_SpectraLibraryWithOperator, specLib.Name,
                GetLastUpdateOperator(specLib.LastUpdateLogEntry));
        }

        private static string GetLastUpdateOperator(ITransactionLogEntry lastUpdate)
        {
            if (lastUpdate == null)
            {
                // With no recorded update the header still shows a placeholder operator instead of
                // failing.
                return "n.a.";
            }
            return lastUpdate.User.Name;
        }
    }
}
