using Mivotor.Chromeleon.Data;
using Mivotor.Chromeleon.RawData;

namespace Mivotor.Chromeleon.Evaluation.Chromatogram.Implementation
{
    internal class DefaultContextSearchStrategy : IContextSearchStrategy
    {
        public IInjection FindInjection(IChromatogram chromatogram)
        {
            var context = GetChromatogramContext(chromatogram);
            if (context == null)
                return null;
            return context.Injection;
        }

        public ISignalReader FindRawSignalReader(IChromatogram chromatogram)
        {
            var context = GetChromatogramContext(chromatogram);
            if (context == null)
                return null;

            return context.SignalReader;
        }

        public ISignal FindSignal(IChromatogram chromatogram)
        {
            // Maybe we need additional search strategies in the future to find a signal wherein the chromatogram is located, but at least
            // it is not allowed to return a signal, which is not the owner of the chromatogram
            return GetChromatogramContextAsSignal(chromatogram);
        }

        public static ISignal GetChromatogramContextAsSignal(IChromatogram chromatogram)
        {
            var context = GetChromatogramContext(chromatogram);
            // Null when the context is not a signal, so a chromatogram is never matched to a
            // signal that does not own it.
            return context as ISignal;
        }

        /// <summary>
        /// Tries the chromatogram's own Context first and falls back to its Parent. Returns null
        /// when both are missing or chromatogram is null.
        /// </summary>
        public static IChromatogramContext GetChromatogramContext(IChromatogram chromatogram)
        {
            IChromatogramContext foundContext = null;

            var chromatogramInternal = chromatogram as IChromatogramInternal;
            if (chromatogramInternal != null)
                foundContext = chromatogramInternal.Context; // this is very volatile, we must not do this in case of Processed Data in view mode and similar extracted chromatograms.

            // The chromatogram must have been created before it is added to the signal. Therefore setting the non volatile SignalParent is not possible in the chromatogram constructor.
            if (foundContext == null && chromatogram != null)
            {
                IParentItem parent = chromatogram.Parent;
                foundContext = parent as IChromatogramContext; // only non null for "real" signals
            }

            return foundContext;
        }
    }
}
