/*
 * Internal chromatogram contract for setting the name, creating data, swapping the context,
 * choosing a retry version after hash verification fails, and signal invalidation.
 */
using System;

namespace Mivotor.Chromeleon.Data
{
    internal interface IChromatogramInternal
    {
        void SetName(string name);

        void CreateChromatogramData();

        IChromatogramContext Context { get; set; }

        Version GetRetryVersionOnFailedHashVerification(Version submitVersion);

        void OnSignalInvalidated();
    }
}
