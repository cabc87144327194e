/*
 * Reads text that a third party stored in a run's blob data. Each extractor walks the run
 * context's BlobData list, matches blobs by one of two fixed keys, and decodes the matching blob's
 * bytes as UTF-8.
 */
using System;
using System.Collections;
using System.Text;
using Mivotor.Chromeleon.DDK.Implementation;
using Mivotor.Chromeleon.Symbols;
using Agilent.ICF.Driver.Properties;
using Agilent.InstrumentControl.Interface;

namespace Agilent.ICF.Driver
{
    class Helpers
    {
        /// <summary>
        /// Blob keys are compared with ordinal, case-sensitive string equality, so this text must
        /// exactly match the key stored with the run.
        /// </summary>
        internal const string Str3rdPartyDataKeyMethod = "Mivotor.Agilent.ICF.System.agilent.icf.method";
        internal const string Str3rdPartyDataKeyPretreatment = "Mivotor.Agilent.ICF.System.agilent.icf.pretreatment";

        /// <summary>
        /// The private constructor keeps the class from being instantiated, since every member is
        /// static.
        /// </summary>
        private Helpers() { }

        internal static string ExtractUnresolvedMethod(IRunContext runContext)
        {
            // Get the unnresolved configution from the Blob data
            string unresolvedMethod = String.Empty;
            ArrayList blobData = runContext.BlobData;
            if (blobData != null)
            {
                // No break follows a match, so if several blobs share the key, the last one in the
                // list wins. A null BlobData or no matching key returns the empty string.
                foreach (BlobFE blob in blobData)
                    if (blob.Key() == Helpers.Str3rdPartyDataKeyMethod)
                    {
                        UTF8Encoding encoding = new UTF8Encoding();
                        unresolvedMethod = encoding.GetString(blob.Data());
                    }
            }
            return unresolvedMethod;
        }

        internal static string ExtractUnresolvedPretreatment(IRunContext runContext)
        {
            // Get the unnresolved informationmation from the Blob data
            string unresolvedPretreatment = String.Empty;
            ArrayList blobData = runContext.BlobData;
            if (blobData != null)
            {
                // Same matching as for the method key: the last matching blob wins, and the result
                // is the empty string when nothing matches.
                foreach (BlobFE blob in blobData)
                    if (blob.Key() == Helpers.Str3rdPartyDataKeyPretreatment)
                    {
                        UTF8Encoding encoding = new UTF8Encoding();
                        unresolvedPretreatment = encoding.GetString(blob.Data());
                    }
            }
            return unresolvedPretreatment;
        }
    }
}
