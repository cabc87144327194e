namespace Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.ReportView.Tables.Integration
{
    using System;
    using System.Collections.Generic;

    using Mivotor.Chromeleon.Data;
    using Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.ReportView.Tables.SharedClasses;

    /// <summary>
    /// Compares chromatogram references taking into account injection order and channel names.
    /// </summary>
    internal class ChromatogramReferenceComparer : IComparer<ChromatogramReference>
    {
        /// <summary>
        /// The map may be null. Then every injection compares equal and only channel names decide
        /// the order.
        /// </summary>
        public ChromatogramReferenceComparer(IDictionary<IInjection, int> injectionToIndex)
        {
            InjectionToIndex = injectionToIndex;
        }

        /// <summary>
        /// Gets or sets mapping for all in the chromatographic data as from the integration report referenced injections and unique indices.
        /// </summary>
        /// <value>The injections.</value>
        private IDictionary<IInjection, int> InjectionToIndex { get; set; }

        /// <summary>
        /// Compares the specified chromatogram references.
        /// </summary>
        /// <param name="x">The first chromatogram reference.</param>
        /// <param name="y">The second chromatogram reference.</param>
        public int Compare(ChromatogramReference x, ChromatogramReference y)
        {
            // Injection order comes first. The channel name only breaks ties between references of
            // the same injection.
            var result = CompareInjections(x, y);
            if (result == 0)
            {
                result = CompareChannels(x, y);
            }
            return result;
        }

        /// <summary>
        /// Compares the containing injections, if available.
        /// </summary>
        /// <returns>A comparison result value suitable for a generic comparer.</returns>
        internal int CompareInjections(ChromatogramReference x, ChromatogramReference y)
        {
            // Without a map, all injections tie.
            if (InjectionToIndex == null) return 0;

            int? xIndex = GetInjectionIndex(x);
            int? yIndex = GetInjectionIndex(y);

            if (xIndex == null && yIndex == null) return 0;
            // References whose injection is null or unmapped sort after mapped ones. Two such
            // references tie here.
            if (xIndex == null) return 1;
            if (yIndex == null) return -1;

            // For example, indices 2 and 5 give -3, so x sorts first.
            return xIndex.Value - yIndex.Value;
        }

        private int? GetInjectionIndex(ChromatogramReference chmRef)
        {
            int index;
            // A null injection counts as unmapped and is never used as a lookup key.
            if (chmRef.Injection != null && InjectionToIndex.TryGetValue(chmRef.Injection, out index))
            {
                return index;
            }
            return null;
        }

        /// <summary>
        /// Compares channels referenced by chromatogram references <paramref name="x"/> and <paramref name="y"/>.
        /// </summary>
        /// <returns>A comparison result value suitable for a generic comparer.</returns>
        internal static int CompareChannels(ChromatogramReference x, ChromatogramReference y)
        {
            // Case-insensitive under the current culture, so "UV_VIS_1" and "uv_vis_1" tie. The
            // order of other names can vary with the culture.
            return string.Compare(x.ChannelName, y.ChannelName, StringComparison.CurrentCultureIgnoreCase);
        }
    }
}
