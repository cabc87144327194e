using System;
using System.Collections.Generic;
using System.Linq;
using Mivotor.Chromeleon.Data;
using Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.Frame;
using Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.Frame.ContextData;
using Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.Frame.GroupingReportObjects;
using Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.ReportView.Tables.SharedClasses;
using Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.ReportView.Tables.Summary;

namespace Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.ReportView
{
    /// <summary>
    /// Selects the injections a table shows: those of the current sample list (the sequence or query
    /// the Studio shows) whose type the filter includes and that meet its custom conditions, in the
    /// list's order, each with the table's default channel; and the chromatograms overlaid in the
    /// chromatogram the table is linked to.
    /// </summary>
    public class InjectionSelector
    {
        private readonly IDataPresentationEnvironment m_Environment;
        private readonly IInjectionFilterProperties m_Filter;
        private readonly ILinkTarget m_LinkTarget;

        public InjectionSelector(IDataPresentationEnvironment environment, IInjectionFilterProperties filter, ILinkTarget linkTarget)
        {
            if (environment == null)
                throw new ArgumentNullException(nameof(environment));
            if (filter == null)
                throw new ArgumentNullException(nameof(filter));
            m_Environment = environment;
            m_Filter = filter;
            m_LinkTarget = linkTarget;
        }

        private DataPresentationContextHelper ContextHelper
        {
            get { return new DataPresentationContextHelper(m_Environment.Context); }
        }

        /// <summary>The injections of the current sample list that pass the filter, each with a null channel (the table's default one).</summary>
        public IEnumerable<InjectionChannels> GetSummaryInjections()
        {
            DataPresentationContextHelper helper = ContextHelper;
            IList<IInjection> samples = helper.CurrentSampleList;
            if (samples == null || samples.Count == 0)
                return Enumerable.Empty<InjectionChannels>();

            List<IInjection> injections = samples.Where(injection => injection != null && m_Filter.GetIncludeInjectionType(GetSampleType(injection))).ToList();
            if (m_Filter.CustomConditions != null && injections.Count > 0)
            {
                var selected = new HashSet<IInjection>(new InjectionQuery().Execute(injections, m_Filter.CustomConditions, null));
                injections = injections.Where(selected.Contains).ToList();
            }
            return injections.Select(injection => new InjectionChannels(injection, samples.IndexOf(injection))).ToList();
        }

        /// <summary>The type of the injection (Unknown when none is set).</summary>
        private static SampleType GetSampleType(IInjection injection)
        {
            double? type = injection.Type == null ? null : injection.Type.Value;
            return type.HasValue ? (SampleType)(int)type.Value : SampleType.Unknown;
        }

        /// <summary>
        /// The chromatograms overlaid in the chromatogram the table is linked to (none without link
        /// target or overlays); an overlay item without injection stands for the current sample, the
        /// current chromatogram item for the current channel.
        /// </summary>
        public IEnumerable<ChromatogramReference> GetOverlayedChromatograms()
        {
            if (m_LinkTarget == null)
                return Enumerable.Empty<ChromatogramReference>();
            DataPresentationContextHelper helper = ContextHelper;
            ChromatogramOverlayData overlays = helper.GetCurrentChromatogramOverlays(m_LinkTarget);
            if (overlays == null || overlays.Items == null)
                return Enumerable.Empty<ChromatogramReference>();

            var references = new List<ChromatogramReference>();
            foreach (var itemHint in overlays.Items)
            {
                if (itemHint == null || itemHint.OverlayItem == null)
                    continue;
                ChromatogramOverlayItem item = itemHint.OverlayItem;
                IInjection injection = item.Injection ?? helper.CurrentSample;
                string channelName = item.OverlayType == ChromatogramOverlayItemType.CurrentChromatogram ? helper.CurrentChannelName : item.ChannelName;
                if (injection != null)
                    references.Add(new ChromatogramReference(injection, channelName));
            }
            return references;
        }
    }
}
