using System;
using System.Collections.Generic;
using System.Linq;
using Mivotor.Chromeleon.Data.Common.RawFileService;
using Mivotor.Chromeleon.RawData;

namespace Mivotor.Chromeleon.Data
{
    /// <summary>
    /// Hands out the signals of an MS raw item: a stored signal of the injection when one matches,
    /// else a ghost signal extracted from the raw file on demand. The cache keeps one accessor;
    /// ghosts are kept per raw item until they go unused.
    /// </summary>
    internal partial class MSAccessor
    {
        /// <summary>Ghosts not accessed for this long are forgotten by the clean-up.</summary>
        private static readonly TimeSpan s_ObsoleteTimeout = TimeSpan.FromSeconds(60);

        private readonly object m_Lock = new object();
        private readonly Dictionary<MSRawItem, List<GhostSignal>> m_Ghosts = new Dictionary<MSRawItem, List<GhostSignal>>();
        private DateTime m_LastCleanUp = DateTime.UtcNow;

        /// <summary>Made by the item cache, which keeps one accessor.</summary>
        public MSAccessor(ItemCache cache)
        {
        }

        #region Look-up
        public ISignal TryGetSignal(MSRawItem rawItem, string channelName)
        {
            return Find(rawItem, MatchMode.NameOrId, channelName, null, null, null, null);
        }

        public ISignal TryGetSignal(MSRawItem rawItem, IMSSignalExtractionParameters parameters)
        {
            return Find(rawItem, MatchMode.MSParametersOnly, null, null, null, parameters, null);
        }

        public ISignal TryGetSignal(MSRawItem rawItem, IMSSignalExtractionParameters parameters, ISmoothingParameters smoothing)
        {
            return Find(rawItem, MatchMode.IdsAndMsParametersAndSmoothing, null, null, null, parameters, smoothing);
        }

        public ISignal GetOrCreateSignal(MSRawItem rawItem, string channelName, IMSSignalExtractionParameters parameters, ISmoothingParameters smoothing)
        {
            return GetOrCreateSignal(rawItem, channelName, parameters, smoothing, MatchMode.NameAndMsParametersAndSmoothing);
        }

        public ISignal GetOrCreateSignal(MSRawItem rawItem, string channelName, IMSSignalExtractionParameters parameters, ISmoothingParameters smoothing, MatchMode matchMode)
        {
            return Find(rawItem, matchMode, channelName, null, null, parameters, smoothing)
                ?? AddGhost(rawItem, new GhostSignal(this, channelName, null, null, parameters, smoothing, rawItem));
        }

        /// <summary>A new ghost is named after its extraction parameters' cache string.</summary>
        public ISignal GetOrCreateSignal(MSRawItem rawItem, IMSSignalExtractionParameters parameters, ISmoothingParameters smoothing)
        {
            return Find(rawItem, MatchMode.IdsAndMsParametersAndSmoothing, null, null, null, parameters, smoothing)
                ?? AddGhost(rawItem, new GhostSignal(this, parameters.ToCacheString(), null, null, parameters, smoothing, rawItem));
        }

        public ISignal GetOrCreateSignal(MSRawItem rawItem, Guid componentCopiedId, Guid traceId, IMSSignalExtractionParameters parameters, ISmoothingParameters smoothing)
        {
            return Find(rawItem, MatchMode.IdsAndMsParametersAndSmoothingWhenPresent, null, componentCopiedId, traceId, parameters, smoothing)
                ?? AddGhost(rawItem, new GhostSignal(this, parameters.ToCacheString(), componentCopiedId, traceId, parameters, smoothing, rawItem));
        }

        /// <summary>
        /// Stored signals of the raw item's injection come first, then the ghosts already handed
        /// out for the raw item.
        /// </summary>
        private ISignal Find(MSRawItem rawItem, MatchMode matchMode, string channelName, Guid? componentCopiedId, Guid? traceId,
            IMSSignalExtractionParameters parameters, ISmoothingParameters smoothing)
        {
            var injection = rawItem.Parent as IInjection;
            IEnumerable<ISignal> stored = injection != null ? injection.Signals : Enumerable.Empty<ISignal>();
            return stored.Concat(GetLoadedSignalsOf(rawItem)).FirstOrDefault(signal =>
                MSSignalParametersMatcher.Matches(signal, matchMode, channelName, componentCopiedId, traceId, parameters, smoothing));
        }

        private GhostSignal AddGhost(MSRawItem rawItem, GhostSignal ghost)
        {
            lock (m_Lock)
            {
                List<GhostSignal> ghosts;
                if (!m_Ghosts.TryGetValue(rawItem, out ghosts))
                {
                    m_Ghosts[rawItem] = ghosts = new List<GhostSignal>();
                }
                ghosts.Add(ghost);
            }
            return ghost;
        }

        public IEnumerable<GhostSignal> GetLoadedSignalsOf(MSRawItem rawItem)
        {
            lock (m_Lock)
            {
                List<GhostSignal> ghosts;
                return m_Ghosts.TryGetValue(rawItem, out ghosts) ? ghosts.ToList() : new List<GhostSignal>();
            }
        }
        #endregion

        #region Preload, make persistent
        /// <summary>
        /// Extracts, in one pass over the raw file, the XIC signals of the channels that have MS
        /// extraction parameters and no matching signal yet. With loadOnlyIfChromatogramRequiresSignal
        /// only channels whose chromatogram already exists below the injection are preloaded.
        /// </summary>
        public void PreloadXicSignals(MSRawItem rawItem, IEnumerable<IChannel> channels, bool loadOnlyIfChromatogramRequiresSignal)
        {
            var missing = channels
                .Where(channel => channel.MSSignalExtractionParameters != null)
                .Where(channel => Find(rawItem, MatchMode.IdsAndMsParametersAndSmoothingWhenPresent, channel.ChannelName,
                    channel.ComponentCopiedId, channel.TraceId, channel.MSSignalExtractionParameters, channel.SmoothingParameters) == null)
                .Where(channel => !loadOnlyIfChromatogramRequiresSignal || HasChromatogram(rawItem, channel.ChannelName))
                .ToList();
            if (missing.Count == 0)
            {
                return;
            }

            var adapter = rawItem.ConnectionAdapter as IDataSourceAdapter;
            List<MSSignal> signals = adapter.ExtractMSSignals(rawItem, missing.Select(channel => channel.MSSignalExtractionParameters)).ToList();
            for (int i = 0; i < missing.Count && i < signals.Count; i++)
            {
                IChannel channel = missing[i];
                AddGhost(rawItem, new GhostSignal(this, channel.ChannelName, signals[i], channel.ComponentCopiedId, channel.TraceId,
                    channel.MSSignalExtractionParameters, channel.SmoothingParameters, rawItem));
            }
        }

        private static bool HasChromatogram(MSRawItem rawItem, string channelName)
        {
            var injection = rawItem.Parent as IInjection;
            IEnumerable<ISignal> signals = injection != null ? injection.Signals : Enumerable.Empty<ISignal>();
            return signals.Any(signal => signal.Name == channelName);
        }

        /// <summary>
        /// Stores the ghost's data as a signal of its injection; the ghost is forgotten.
        /// </summary>
        public ISignal MakeSignalPersistent(GhostSignal ghost)
        {
            var signal = new Signal(ghost.Injection, ghost);
            Forget(ghost);
            return signal;
        }
        #endregion

        #region Clean-up
        internal void Forget(GhostItem ghost)
        {
            lock (m_Lock)
            {
                foreach (var pair in m_Ghosts.ToList())
                {
                    pair.Value.Remove(ghost as GhostSignal);
                    if (pair.Value.Count == 0)
                    {
                        m_Ghosts.Remove(pair.Key);
                    }
                }
            }
        }

        /// <summary>
        /// Releases the signal data the ghosts hold; they read it again from the raw file when
        /// next used.
        /// </summary>
        public void FlushItems()
        {
            foreach (GhostSignal ghost in AllGhosts())
            {
                ghost.ReloadImplementation(ItemReloadOptions.IncludeDependents);
            }
        }

        /// <summary>
        /// At most once per timeout: forgets the ghosts not accessed since the previous clean-up
        /// and starts a new access period for the others.
        /// </summary>
        public void CleanUpObsoleteItems()
        {
            if (DateTime.UtcNow - m_LastCleanUp < s_ObsoleteTimeout)
            {
                return;
            }
            m_LastCleanUp = DateTime.UtcNow;
            foreach (GhostSignal ghost in AllGhosts())
            {
                if (ghost.RecentlyAccessed)
                {
                    ghost.RecentlyAccessed = false;
                }
                else
                {
                    Forget(ghost);
                }
            }
        }

        private List<GhostSignal> AllGhosts()
        {
            lock (m_Lock)
            {
                return m_Ghosts.Values.SelectMany(ghosts => ghosts).ToList();
            }
        }
        #endregion
    }
}
