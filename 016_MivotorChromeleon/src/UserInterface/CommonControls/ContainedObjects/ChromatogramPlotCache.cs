using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Threading;
using Mivotor.Chromeleon.Common.DataTypes;
using Mivotor.Chromeleon.Common.Symbols.Interfaces;
using Mivotor.Chromeleon.Common.Symbols.Xml;
using Mivotor.Chromeleon.Data;
using Mivotor.Chromeleon.Instruments.Client;
using ISignal = Mivotor.Chromeleon.Data.ISignal;
using Mivotor.Chromeleon.RawData;
using Mivotor.Chromeleon.UserInterface.CommonControls.ContainedObjects.Properties;
using Mivotor.Common.Plotting;

namespace Mivotor.Chromeleon.UserInterface.CommonControls.ContainedObjects
{
    /// <summary>
    /// Helper class responsible for caching chromatogram plot images.
    /// </summary>
    public static class ChromatogramPlotCache
    {
        #region Static fields

        private static readonly int s_CacheExpireDuration = 60; // In minues
        private static DateTime s_LastCleanupTime = DateTime.Now;
        private static readonly int s_MaxCacheSize = 1000; // Max total plots cached
        private static readonly int s_MaximumCleanupInterval = 10; //10 minutes
        private static readonly int s_MinimumCleanupInterval = 1; //1 minute
        private static readonly Dictionary<PlotCacheKey, PlotCacheItem> s_PlotCache = new Dictionary<PlotCacheKey, PlotCacheItem>();
        private static readonly PlotImageCache s_PlotImageCache = new PlotImageCache();
        private static readonly string s_ValueAttributeName = "value";
        private static bool s_CleanupRunning;

        #endregion StaticFields

        #region Public static methods

        /// <summary>
        /// Create the plot image by default styles
        /// </summary>
        /// <param name="injection"></param>
        /// <param name="channelName"></param>
        /// <param name="styles"></param>
        public static void CreatePlotImage(IInjection injection, string channelName, IDictionary<string, object> styles)
        {
            CreatePlotImage(injection, channelName, null, styles);
        }

        /// <summary>
        /// Create the plot image
        /// </summary>
        /// <param name="injection"></param>
        /// <param name="channelName"></param>
        /// <param name="signal"></param>
        /// <param name="styles"></param>
        public static void CreatePlotImage(IInjection injection, string channelName, ISignal signal, IDictionary<string, object> styles)
        {
            if (injection == null)
            {
                throw new ArgumentNullException("injection");
            }
            if (string.IsNullOrEmpty(channelName))
            {
                throw new ArgumentNullException("channelName");
            }

            var key = new PlotCacheKey(injection, channelName);
            PlotImageCacheItem cacheItem = null;
            var dataLastUpdated = GetDataLastUpdated(injection, channelName);

            Range timeRange, signalRange;
            if (styles != null && styles.Count > 0)
            {
                timeRange = PlotViewSettingsHelper.GetTimeRange(styles);
                signalRange = PlotViewSettingsHelper.GetSignalRange(styles);
            }
            else
            {
                // If there's no style specified it's very possible that we don't have a signal time axis. In that
                // situation specify empty time and signal ranges so it's not adding any work. We need to be able to
                // pass null styles through to the method that creates the thumbnail, to make no change to the plot view
                timeRange = Range.Empty;
                signalRange = Range.Empty;
            }

            // Only Success and Failed count as finished. Images of runs still in progress are
            // never stored in s_PlotImageCache, because their data keeps growing.
            var isFinished = (int)injection.Status == (int)InjectionStatus.Finished ||
                             (int)injection.Status == (int)InjectionStatus.Interrupted;

            if (isFinished)
            {
                cacheItem = s_PlotImageCache.Get(key);
                // A stored image is reused only if its ranges and data timestamp still match.
                // Otherwise it is removed here, so the code below renders a new one.
                if (cacheItem != null && !cacheItem.IsValid(timeRange, signalRange, dataLastUpdated))
                {
                    s_PlotImageCache.Remove(key);
                    cacheItem = null;
                }
            }

            var errorMessage = string.Empty;

            if (cacheItem == null)
            {
                // With no signal, the thumbnail is built from the injection and channel and may
                // report an error. With a signal, errorMessage stays empty.
                var thumbnail = signal == null ? ContainedObjectsHelper.CreateChromatogramThumbnail(injection, channelName, styles, out errorMessage) :
                    ContainedObjectsHelper.CreateChromatogramThumbnail(signal, styles);
                if (thumbnail != null)
                {
                    // The thumbnail is disposed at the end of this block, so PlotImageCacheItem
                    // must take what it needs from it in its constructor.
                    using (thumbnail)
                    {
                        if (string.IsNullOrEmpty(errorMessage))
                        {
                            cacheItem = new PlotImageCacheItem(thumbnail, timeRange, signalRange, dataLastUpdated);
                            // An item for a running injection is still built and placed in
                            // s_PlotCache below, but it is not kept in s_PlotImageCache.
                            if (isFinished)
                            {
                                s_PlotImageCache.Set(key, cacheItem);
                            }
                        }
                    }
                }
            }

            lock (s_PlotCache)
            {
                // An error always takes the place of any image for this key. If no thumbnail was
                // produced and there is no error, cacheItem stays null and the entry is still
                // written.
                s_PlotCache[key] = !string.IsNullOrEmpty(errorMessage) ?
                    new PlotCacheItem(errorMessage) : new PlotCacheItem(cacheItem);
            }
        }

        /// <summary>
        /// Adds the error message for a chromatogram plot to the cache
        /// </summary>
        /// <param name="injection">The injection that the chromatogram is for</param>
        /// <param name="channelName">Channel name of the plot</param>
        /// <param name="errorMessage">the error message that the chromatogram plot failed with</param>
        public static void CacheError(IInjection injection, string channelName, string errorMessage)
        {
            var key = new PlotCacheKey(injection, channelName);

            lock (s_PlotCache)
            {
                s_PlotCache[key] = new PlotCacheItem(errorMessage);
            }
        }

        /// <summary>
        /// Removes all cached plot data for the specified injections. These values
        /// will be recalculated when the images are next requested by a client.
        /// </summary>
        /// <param name="sequence">
        /// An <see cref="ISequence"/> containing injections to remove.
        /// </param>
        public static void RemovePlotImages(ISequence sequence)
        {
            if (sequence != null)
            {
                RemovePlotImages(sequence.Injections);
            }
        }

        /// <summary>
        /// Removes all cached plot data for the specified injections. These values
        /// will be recalculated when the images are next requested by a client.
        /// </summary>
        /// <param name="injections">
        /// An <see cref="IEnumerable{IInjection}"/> of injections to remove.
        /// </param>
        public static void RemovePlotImages(IEnumerable<IInjection> injections)
        {
            if (injections == null)
            {
                throw new ArgumentNullException("injections");
            }

            List<PlotCacheKey> cacheKeys;
            lock (s_PlotCache)
            {
                // The keys are copied under the lock so the loop below can filter them without
                // holding the lock while it enumerates the injections.
                cacheKeys = s_PlotCache.Keys.ToList();
            }

            var cacheIds = new List<PlotCacheKey>();
            foreach (var injection in injections)
            {
                //Remove key from new cache
                var injectionId = PlotCacheKey.ToInjectionId(injection);
                var ids = cacheKeys.Where(key => key.EqualsInjectionId(injectionId)).ToList();

                RemoveItems(ids);
                cacheIds.AddRange(ids);
            }

            // Removes every collected key from s_PlotImageCache in one call, after the s_PlotCache
            // entries are gone.
            s_PlotImageCache.Remove(cacheIds);
        }

        /// <summary>
        /// Removes all cached plot data for the specified injections. These values
        /// will be recalculated when the images are next requested by a client.
        /// </summary>
        /// <param name="injections">An <see cref="IEnumerable{IInjection}"/> of injections to remove.</param>
        /// <param name="channel">The channel to remove.</param>
        public static void RemovePlotImages(IEnumerable<IInjection> injections, string channel)
        {
            if (injections == null)
            {
                throw new ArgumentNullException("injections");
            }

            if (string.IsNullOrEmpty(channel))
            {
                throw new ArgumentNullException("channel");
            }

            var cachedIds = new List<PlotCacheKey>();

            foreach (var injection in injections)
            {
                // Remove key from new cache
                var cacheId = new PlotCacheKey(injection, channel);
                RemoveItem(cacheId);
                cachedIds.Add(cacheId);
            }

            // Remove elements from old cache
            s_PlotImageCache.Remove(cachedIds);
        }

        /// <summary>
        /// Removes all cached plot data for the specified injections. These values
        /// will be recalculated when the images are next requested by a client.
        /// </summary>
        /// <param name="injection">
        /// The injection
        /// </param>
        public static void RemovePlotImages(IInjection injection)
        {
            if (injection == null)
            {
                throw new ArgumentNullException("injection");
            }
            List<PlotCacheKey> injectionCacheIds;

            var injectionId = PlotCacheKey.ToInjectionId(injection);
            lock (s_PlotCache)
            {
                injectionCacheIds = s_PlotCache.Keys.Where(key => key.EqualsInjectionId(injectionId)).ToList();
            }

            RemoveItems(injectionCacheIds);

            // Remove elements from old cache
            s_PlotImageCache.Remove(injectionCacheIds);
        }

        /// <summary>
        /// Removes the plot data for the injection with the specified channelName from both the cache.
        /// </summary>
        /// <param name="injection"> The injection </param>
        /// <param name="channelName">The channel name.</param>
        public static void RemovePlotImages(IInjection injection, string channelName)
        {
            if (injection == null)
            {
                throw new ArgumentNullException("injection");
            }
            if (string.IsNullOrEmpty(channelName))
            {
                throw new ArgumentNullException("channelName");
            }

            var cacheId = new PlotCacheKey(injection, channelName);
            RemoveItem(cacheId);
            s_PlotImageCache.Remove(cacheId); // Remove elements from old cache
        }

        /// <summary>
        /// Tries the get cached image data.
        /// </summary>
        /// <param name="injection">The injection.</param>
        /// <param name="channelName">Name of the channel.</param>
        /// <param name="imageData">The image data.</param>
        /// <param name="errorMessage">The error message.</param>
        /// <returns></returns>
        public static bool TryGetCachedImageData(IInjection injection, string channelName, out byte[] imageData, out string errorMessage)
        {
            if (injection == null)
            {
                throw new ArgumentNullException("injection");
            }
            if (string.IsNullOrEmpty(channelName))
            {
                throw new ArgumentNullException("channelName");
            }

            imageData = null;
            errorMessage = string.Empty;
            var found = false;
            try
            {
                lock (s_PlotCache)
                {
                    var key = new PlotCacheKey(injection, channelName);
                    PlotCacheItem cacheItem;
                    if (s_PlotCache.TryGetValue(key, out cacheItem))
                    {
                        // A stored error is returned as found even for a finished injection, so
                        // callers show the error instead of asking for a new render.
                        if (!string.IsNullOrEmpty(cacheItem.ErrorMessage))
                        {
                            errorMessage = cacheItem.ErrorMessage;
                            found = true;
                        }
                        else if ((int)injection.Status == (int)InjectionStatus.Finished ||
                            (int)injection.Status == (int)InjectionStatus.Interrupted)
                        {
                            // Valid when: item data image last updated time is greater than or equal to max(creation time, version creation time, last update time)
                            var lastUpdateTime = GetDataLastUpdated(injection, channelName);
                            // For a finished injection, the image is served only if it is at least
                            // as new as the signal's latest log entry. A stale image counts as not
                            // found, and the entry stays in place.
                            if (cacheItem.DataLastUpdated >= lastUpdateTime)
                            {
                                imageData = cacheItem.ImageData;
                                found = true;
                            }
                        }
                        else
                        {
                            // For a running injection, any cached image is returned without a
                            // freshness check.
                            imageData = cacheItem.ImageData;
                            found = true;
                        }
                    }
                    // Runs while the lock is held, so CheckCleanup sees a consistent count and
                    // cleanup flag.
                    CheckCleanup();
                }
            }
            catch
            {
                found = false;
            }
            return found;
        }

        /// <summary>
        /// Tries to get cached time and signal ranges for finished injection.
        /// </summary>
        /// <param name="injection">The injection.</param>
        /// <param name="channelName">Name of the channel.</param>
        /// <param name="timeRange">The time range.</param>
        /// <param name="signalRange">The signal range.</param>
        /// <returns><value>True</value> if cached time and signal range was successfully retrieved.</returns>
        public static bool TryGetCachedPlotView(IInjection injection, string channelName, out Range timeRange, out Range signalRange)
        {
            if (injection == null)
            {
                throw new ArgumentNullException("injection");
            }
            if (string.IsNullOrEmpty(channelName))
            {
                throw new ArgumentNullException("channelName");
            }
            timeRange = Range.Empty;
            signalRange = Range.Empty;
            var found = false;

            lock (s_PlotCache)
            {
                var key = new PlotCacheKey(injection, channelName);
                PlotCacheItem cachedItem;
                if (s_PlotCache.TryGetValue(key, out cachedItem))
                {
                    // Ranges are returned for any entry, including error entries, which carry no
                    // images.
                    timeRange = cachedItem.ViewTimeRange;
                    signalRange = cachedItem.ViewSignalRange;
                    found = true;
                }
            }
            return found;
        }

        /// <summary>
        /// Whether the Plot Cache contains a plot image for the injection
        /// </summary>
        /// <param name="injection"> The injection </param>
        public static bool HasDataPlotImages(IInjection injection)
        {
            if (injection == null)
            {
                throw new ArgumentNullException("injection");
            }
            lock (s_PlotCache)
            {
                var injectionId = PlotCacheKey.ToInjectionId(injection);
                foreach (var key in s_PlotCache.Keys.Where(key => key.EqualsInjectionId(injectionId)))
                {
                    // Error entries have no image data, so only entries holding an actual image
                    // count.
                    if (s_PlotCache[key].ImageData != null)
                    {
                        return true;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Extracts InstrumentSetup data.
        /// </summary>
        /// <param name="styleXml"> The style XML document. </param>
        public static IDictionary<string, object> ExtractPlotStyles(System.Xml.XmlDocument styleXml)
        {
            if (styleXml == null)
            {
                throw new ArgumentNullException("styleXml");
            }

            var plotStyles = new Dictionary<string, object>();

            // Returns an empty dictionary when the XML has no PlotStyle integration node or no
            // ScaleDefinition.
            var rootNode = styleXml.SelectSingleNode("//integration[@type='PlotStyle']");

            if (rootNode != null)
            {
                var chromatogramScaleDefinition = rootNode.SelectSingleNode("ScaleDefinition[@type='ScaleDefinition']");
                if (chromatogramScaleDefinition != null)
                {
                    ExtractTimeScaleSeconds(plotStyles, chromatogramScaleDefinition);

                    var stripeScaleDefinition =
                        chromatogramScaleDefinition.SelectSingleNode("StripeScaleDefinition");
                    if (stripeScaleDefinition != null)
                    {
                        ExtractScaleDefinitions(plotStyles, stripeScaleDefinition);
                    }
                }
            }
            return plotStyles;
        }

        /// <summary>
        /// Gets the display plot styles for running injection.
        /// </summary>
        /// <param name="plotStyles">The plot styles.</param>
        /// <param name="instrument">The instrument.</param>
        /// <param name="injection">The injection.</param>
        /// <param name="channelName">Name of the channel.</param>
        /// <returns>Plot styles.</returns>
        public static IDictionary<string, object> GetDisplayPlotStylesForRunningInjection(IDictionary<string, object> plotStyles, IInstrument instrument, IInjection injection, string channelName)
        {
            return GetPlotStyles(plotStyles, instrument, injection, channelName);
        }

        /// <summary>
        /// Gets the display plot styles.
        /// </summary>
        /// <param name="plotStyles">The plot styles.</param>
        /// <param name="injection">The injection.</param>
        /// <param name="channelName">Name of the channel.</param>
        /// <returns>Plot styles.</returns>
        public static IDictionary<string, object> GetDisplayPlotStyles(IDictionary<string, object> plotStyles, IInjection injection, string channelName)
        {
            return GetPlotStyles(plotStyles, null, injection, channelName);
        }

        /// <summary>
        /// Checks whether an error message resulted from 3D being the last displayed plot type
        /// </summary>
        /// <param name="errorMessage">The error returned from the server</param>
        /// <returns>A boolean representing whether it was a 3D error</returns>
        public static bool Is3DOnlyError(string errorMessage)
        {
            // Compares against the localized resource text with the current culture, so it matches
            // only errors produced with the same language resources.
            return string.Equals(errorMessage, Properties.Resources.ChromatogramPlot3DErrorText, StringComparison.CurrentCulture);
        }

        /// <summary>
        /// Releases all resources used by cache.
        /// </summary>
        public static void Dispose()
        {
            s_PlotImageCache.Dispose();
        }

        /// <summary>
        /// Gets the image data.
        /// </summary>
        /// <param name="data">The data.</param>
        /// <returns>Image</returns>
        public static Image GetImageFromData(byte[] data)
        {
            try
            {
                if (data != null && data.Length > 0)
                {
                    // The stream is not disposed here, because GDI+ may still need it for the
                    // image's lifetime. Any exception gives a null result.
                    var stream = new MemoryStream(data);
                    return Image.FromStream(stream);
                }
            }
            catch
            {
                // Top-level try-catch to prevent crash in acquisition
            }
            return null;
        }

        /// <summary>
        /// Gets the image's metafile data.
        /// </summary>
        /// <param name="image">The image.</param>
        /// <returns>Metafile data</returns>
        public static byte[] ExtractMetafileData(Image image)
        {
            if (image != null)
            {
                Metafile metafile = null;
                var metahandle = IntPtr.Zero;
                try
                {
                    // Works on a clone so the caller's image stays usable, and so the handle can
                    // be taken and deleted here. Any image that is not a Metafile returns null.
                    metafile = image.Clone() as Metafile;

                    if (metafile != null)
                    {
                        // After GetHenhmetafile the Metafile no longer owns the handle. The
                        // finally block therefore deletes the handle itself, then disposes the
                        // clone.
                        metahandle = metafile.GetHenhmetafile();

                        if (metahandle != IntPtr.Zero)
                        {
                            // The first call, with a null buffer, only returns the size needed.
                            // The second call fills a buffer of that size.
                            var length = GetEnhMetaFileBits(metahandle, 0, null);

                            if (length > 0)
                            {
                                var buffer = new byte[length];

                                if (GetEnhMetaFileBits(metahandle, length, buffer) > 0)
                                {
                                    return buffer;
                                }
                            }
                        }
                    }
                }
                catch
                {
                    // Top-level try-catch to prevent crash in acquisition
                }
                finally
                {
                    if (metahandle != IntPtr.Zero)
                    {
                        DeleteEnhMetaFile(metahandle);
                    }
                    if (metafile != null)
                    {
                        metafile.Dispose();
                    }
                }
            }
            return null;
        }

        #endregion Public static methods

        #region Private methods

        [DllImport("gdi32")]
        [return: MarshalAs(UnmanagedType.Bool)]
        private static extern bool DeleteEnhMetaFile(IntPtr hemf);

        [DllImport("gdi32")]
        static extern int GetEnhMetaFileBits(
            IntPtr hemf, int cbBuffer, byte[] lpbBuffer);

        private static void CheckCleanup()
        {
            if (!s_CleanupRunning)
            {
                var timeSinceLastCleanUp = DateTime.Now.Subtract(s_LastCleanupTime).TotalMinutes;
                // Cleanup runs when more than 10 minutes have passed, or when the cache holds over
                // 1000 entries and more than 1 minute has passed. The 1-minute floor stops an
                // oversized cache from queueing a pass on every lookup.
                if (timeSinceLastCleanUp > s_MaximumCleanupInterval ||
                    (s_PlotCache.Count > s_MaxCacheSize && timeSinceLastCleanUp > s_MinimumCleanupInterval))
                {
                    // Set before queueing and read by callers that hold the s_PlotCache lock, so
                    // at most one cleanup is queued per interval.
                    s_CleanupRunning = true;
                    ThreadPool.QueueUserWorkItem(CleanupCache);
                    // The timestamp is taken when the work is queued, not when it finishes, so the
                    // next interval counts from the request.
                    s_LastCleanupTime = DateTime.Now;
                }
            }
        }

        private static void CleanupCache(object state)
        {
            // Remove from cache if it hasn't been accessed in 60 minutes
            List<PlotCacheKey> expiredTimeItemKeys;
            lock (s_PlotCache)
            {
                // An entry expires once more than s_CacheExpireDuration (60) minutes have passed
                // since LastAccessed. Everything runs under the same lock the readers take, so no
                // lookup sees a half-pruned dictionary.
                expiredTimeItemKeys =
                    s_PlotCache.Keys.Where(key => DateTime.Now.Subtract(s_PlotCache[key].LastAccessed).TotalMinutes > s_CacheExpireDuration).ToList();
                if (expiredTimeItemKeys.Count > 0)
                {
                    RemoveItems(expiredTimeItemKeys);
                }
                // If cache is too large, remove the oldest accessed items
                if (s_PlotCache.Count > s_MaxCacheSize)
                {
                    var excessCacheItemKeys =
                        s_PlotCache.OrderByDescending((item) => item.Value.LastAccessed).Select((item) => item.Key).Skip(s_MaxCacheSize - 1).
                            ToList();
                    if (excessCacheItemKeys.Count > 0)
                    {
                        RemoveItems(excessCacheItemKeys.ToList());
                    }
                }
            }
            // Cleared only after the pruning, so CheckCleanup cannot queue a second pass while
            // this one runs. It sits outside the lock, so the flag is reset after the lock is
            // released.
            s_CleanupRunning = false;
        }

        private static void RemoveItems(IEnumerable<PlotCacheKey> keys)
        {
            foreach (var key in keys)
            {
                RemoveItem(key);
            }
        }

        private static void RemoveItem(PlotCacheKey key)
        {
            lock (s_PlotCache)
            {
                // TryGetValue before Remove keeps a missing key a no-op. The lock is re-entrant,
                // so this is also safe to call from inside CleanupCache's lock.
                PlotCacheItem item;
                if (s_PlotCache.TryGetValue(key, out item))
                {
                    s_PlotCache.Remove(key);
                }
            }
        }

        private static void ExtractSignalRange(IDictionary<string, object> styles, System.Xml.XmlNode plotScaleDefinition)
        {
            var formulaScaling = false;
            var autoScaleSignalMinimum = true;
            var autoScaleSignalMaximum = true;
            System.Xml.XmlNode minimumNode = null;
            System.Xml.XmlNode maximumNode = null;

            if (plotScaleDefinition != null)
            {
                foreach (System.Xml.XmlNode node in plotScaleDefinition.ChildNodes)
                {
                    if (string.Equals(node.Name, "SignalScaleMode", StringComparison.OrdinalIgnoreCase))
                    {
                        var value = ExtractAttributeValue(node, s_ValueAttributeName);
                        if (string.Equals(value, "Formula", StringComparison.OrdinalIgnoreCase))
                        {
                            formulaScaling = true;
                        }
                    }
                    else if (string.Equals(node.Name, "AutoscaleSignalMinimum", StringComparison.OrdinalIgnoreCase))
                    {
                        var value = ExtractAttributeValue(node, s_ValueAttributeName);
                        if (string.Equals(value, "N", StringComparison.OrdinalIgnoreCase))
                        {
                            autoScaleSignalMinimum = false;
                        }
                    }
                    else if (string.Equals(node.Name, "AutoscaleSignalMaximum", StringComparison.OrdinalIgnoreCase))
                    {
                        var value = ExtractAttributeValue(node, s_ValueAttributeName);
                        if (string.Equals(value, "N", StringComparison.OrdinalIgnoreCase))
                        {
                            autoScaleSignalMaximum = false;
                        }
                    }
                    else if (string.Equals(node.Name, "SignalMinimum", StringComparison.OrdinalIgnoreCase))
                    {
                        minimumNode = node;
                    }
                    else if (string.Equals(node.Name, "SignalMaximum", StringComparison.OrdinalIgnoreCase))
                    {
                        maximumNode = node;
                    }
                }
            }

            // When set to formula scaling, the Chromatogram view ignores whatever autoscale and min/max values are set
            if (formulaScaling)
            {
                autoScaleSignalMinimum = false;
                autoScaleSignalMaximum = false;
            }

            ExtractRange(styles, StyleKey.SignalRange, minimumNode, autoScaleSignalMinimum, maximumNode, autoScaleSignalMaximum);
        }

        private static void ExtractRange(IDictionary<string, object> styles, string styleKey, System.Xml.XmlNode minimumNode, bool autoscaleMinimum, System.Xml.XmlNode maximumNode, bool autoscaleMaximum)
        {
            var minimum = GetAttributeValueAsDouble(minimumNode, autoscaleMinimum, double.NegativeInfinity);
            var maximum = GetAttributeValueAsDouble(maximumNode, autoscaleMaximum, double.PositiveInfinity);

            // If both are infinite, there's no point returning a range to the plot view setting
            if (double.IsInfinity(minimum) && double.IsInfinity(maximum))
            {
                styles.Remove(styleKey);
            }
            else
            {
                // Add throws if the key already exists, so each range key must be extracted only
                // once per dictionary.
                styles.Add(styleKey, new Range(minimum, maximum));
            }
        }

        private static double GetAttributeValueAsDouble(System.Xml.XmlNode node, bool autoScale, double defaultValue)
        {
            var value = defaultValue;

            // An autoscaled end, or one with no node, keeps the infinite default. Values parse
            // with the invariant culture, so "1.5" is read the same on every locale.
            if (node != null && !autoScale)
            {
                var valueAsText = ExtractAttributeValue(node, s_ValueAttributeName);
                double valueAsDouble;
                if (!string.IsNullOrEmpty(valueAsText) && double.TryParse(valueAsText, NumberStyles.Float, CultureInfo.InvariantCulture, out valueAsDouble))
                {
                    value = valueAsDouble;
                }
            }

            return value;
        }

        private static void ExtractScaleDefinitions(IDictionary<string, object> styles, System.Xml.XmlNode stripeScaleDefinition)
        {
            // Surprise! The XML node is 'Item' and the attribute type is 'StripeScaleDefinition'.
            var item = stripeScaleDefinition.SelectSingleNode("Item[@type='StripeScaleDefinition']");

            if (item != null)
            {
                var formulaScaling = false;
                var autoScaleXMinimum = true;
                var autoScaleXMaximum = true;
                System.Xml.XmlNode minimumNode = null;
                System.Xml.XmlNode maximumNode = null;
                System.Xml.XmlNode plotScaleDefinition = null;
                
                foreach (System.Xml.XmlNode node in item.ChildNodes)
                {
                    if (string.Equals(node.Name, "LeftPlotScaleDefinition", StringComparison.OrdinalIgnoreCase))
                    {
                        var type = ExtractAttributeValue(node, "type");
                        if (string.Equals(type, "PlotScaleDefinition", StringComparison.OrdinalIgnoreCase))
                        {
                            plotScaleDefinition = node;
                        }
                    }
                    else if (string.Equals(node.Name, "TimeScaleMode", StringComparison.OrdinalIgnoreCase))
                    {
                        var value = ExtractAttributeValue(node, s_ValueAttributeName);
                        // Both Formula and Peak time modes disable autoscale of the time range,
                        // the same way formula signal scaling does.
                        if (string.Equals(value, "Formula", StringComparison.OrdinalIgnoreCase) ||
                            string.Equals(value, "Peak", StringComparison.OrdinalIgnoreCase))
                        {
                            formulaScaling = true;
                        }
                    }
                    else if (string.Equals(node.Name, "AutoscaleTimeMinimum", StringComparison.OrdinalIgnoreCase))
                    {
                        var value = ExtractAttributeValue(node, s_ValueAttributeName);
                        if (string.Equals(value, "N", StringComparison.OrdinalIgnoreCase))
                        {
                            autoScaleXMinimum = false;
                        }
                    }
                    else if (string.Equals(node.Name, "AutoscaleTimeMaximum", StringComparison.OrdinalIgnoreCase))
                    {
                        var value = ExtractAttributeValue(node, s_ValueAttributeName);
                        if (string.Equals(value, "N", StringComparison.OrdinalIgnoreCase))
                        {
                            autoScaleXMaximum = false;
                        }
                    }
                    else if (string.Equals(node.Name, "TimeMinimum", StringComparison.OrdinalIgnoreCase))
                    {
                        minimumNode = node;
                    }
                    else if (string.Equals(node.Name, "TimeMaximum", StringComparison.OrdinalIgnoreCase))
                    {
                        maximumNode = node;
                    }
                }

                if (formulaScaling)
                {
                    autoScaleXMinimum = false;
                    autoScaleXMaximum = false;
                }

                ExtractRange(styles, StyleKey.TimeRange, minimumNode, autoScaleXMinimum, maximumNode, autoScaleXMaximum);

                // Signal range is extracted even without a LeftPlotScaleDefinition node. In that
                // case both ends autoscale and no SignalRange key is added.
                ExtractSignalRange(styles, plotScaleDefinition);
            }
        }

        private static void ExtractTimeScaleSeconds(IDictionary<string, object> styles, System.Xml.XmlNode scaleDefinition)
        {
            var xScaleInSeconds = scaleDefinition.SelectSingleNode(StyleKey.TimeScaleSeconds);

            if (xScaleInSeconds != null)
            {
                var scaleValue = ExtractAttributeValue(xScaleInSeconds, s_ValueAttributeName);

                // Stored as a bool that is true only for a "Y" value, case-insensitive. Any other
                // value, or an empty one, gives false.
                styles.Add(StyleKey.TimeScaleSeconds, string.Equals(scaleValue, "Y", StringComparison.OrdinalIgnoreCase));
            }
        }

        private static string ExtractAttributeValue(System.Xml.XmlNode node, string name)
        {
            var attribute = node.Attributes[name];

            // A missing attribute is returned as an empty string, so callers compare strings
            // instead of checking for null.
            if (attribute == null)
                return string.Empty;
            else
                return attribute.Value;
        }

        private static IDictionary<string, object> GetPlotStyles(IDictionary<string, object> plotStyles, IInstrument instrument, IInjection injection, string channelName)
        {
            IDictionary<string, object> styles = null;

            // Check if autoscale is turned on (i.e. auto time range is defined)
            var timeRange = GetStylesRange(plotStyles, StyleKey.TimeRange);
            // Only an unset time range is filled in. A time range from the styles always takes
            // precedence over the instrument and finished-run bounds.
            if (timeRange == Range.Empty)
            {
                if (instrument != null)
                {
                    // Check if instrument method is running and set upper time range
                    var symbolTable = instrument.SymbolTable;
                    IValue value;
                    // While the instrument reports a method end time, that time is the upper time
                    // bound, and the lower end stays unbounded.
                    if (symbolTable != null && symbolTable.TryGetOnlineSymbolValue("System.InstrumentMethodEnd", ResolvePathOptions.ApplyOptions, out value))
                    {
                        var numericValue = value as INumericValue;
                        if (numericValue != null && numericValue.Value != null)
                        {
                            double timeTo = numericValue.Value.Value;

                            styles = GetPlotStyleTimeAndSignalRanges(plotStyles, double.NegativeInfinity, timeTo);
                        }
                    }
                }

                // If we haven't got the time range from a running injection, we need to check if we can get it from the finished injections
                if (styles == null && injection != null)
                {
                    // Unless the injection has finished successfully, set upper limit to time axis from signal metadata of finished injections
                    if ((int)injection.Status != (int)InjectionStatus.Finished)
                    {
                        var axis = GetSignalTimeAxisFromFinishedInjection(injection, channelName);
                        if (axis != null)
                        {
                            var timeTo = axis.Max;
                            styles = GetPlotStyleTimeAndSignalRanges(plotStyles, double.NegativeInfinity, timeTo);
                        }
                    }
                }
            }

            if (styles == null)
            {
                styles = plotStyles;
            }

            // Only return a non-null dictionary if anything is either set or we need it for Method End being on
            if (styles != null && styles.Count == 0)
            {
                styles = null;
            }

            return styles;
        }

        /// <summary>
        /// Get time axis from signal metadata of the finished injections in the injection's list
        /// </summary>
        /// <param name="injection">Injection to get axis for</param>
        /// <param name="channelName">Name of the channel</param>
        /// <returns>Returns time axis for injection</returns>
        private static IAxis GetSignalTimeAxisFromFinishedInjection(IInjection injection, string channelName)
        {
            // If there are finished injections with the same instrument method name use those to determine the upper time axis bound,
            // otherwise use all other finished injections of the same list
            var injectionList = (IInjectionList)injection.ContainingList;
            var finishedInjections = injectionList.Cast<IInjection>().Where(item => (int)item.Status == (int)InjectionStatus.Finished);

            IAxis axis = null;

            var instrumentMethodName = injection.InstrumentMethodName;
            if (!string.IsNullOrEmpty(instrumentMethodName))
            {
                var finishedInjectionsSameMethodName =
                    finishedInjections.Where(item => string.Equals(instrumentMethodName, item.InstrumentMethodName, StringComparison.InvariantCultureIgnoreCase));
                axis = GetSignalTimeAxisFromFinishedInjections(finishedInjectionsSameMethodName, channelName);
            }

            if (axis == null)
            {
                axis = GetSignalTimeAxisFromFinishedInjections(finishedInjections, channelName);
            }

            return axis;
        }

        /// <summary>
        /// Gets the signal time axis from a collection of finished injections.
        /// </summary>
        /// <param name="finishedInjections">Finished injections</param>
        /// <param name="channelName">Name of the channel</param>
        /// <returns></returns>
        private static IAxis GetSignalTimeAxisFromFinishedInjections(IEnumerable<IInjection> finishedInjections, string channelName)
        {
            IAxis axis = null;
            foreach (var finishedInjection in finishedInjections)
            {
                ISignal signal;
                if (finishedInjection.Signals.TryGetValue(channelName, out signal) && signal.Metadata != null)
                {
                    var metadataAxis = signal.Metadata.TimeAxis;
                    if (metadataAxis != null)
                    {
                        if (axis == null)
                        {
                            axis = metadataAxis;
                        }
                        else if (!double.IsNaN(metadataAxis.Max) && !double.IsInfinity(metadataAxis.Max) && axis.Max < metadataAxis.Max)
                        {
                            axis = metadataAxis;
                        }
                    }
                }
            }

            return axis;
        }

        private static IDictionary<string, object> GetPlotStyleTimeAndSignalRanges(IDictionary<string, object> plotStyles, double timeFrom, double timeTo)
        {
            IDictionary<string, object> styles = null;

            // At least one end must be finite, and timeFrom < timeTo. If not, this returns null,
            // so the caller falls back to the original styles.
            if (!double.IsInfinity(timeFrom) || !double.IsInfinity(timeTo))
            {
                // Ensure time range is real and from earlier to later
                if (timeFrom < timeTo)
                {
                    styles = new Dictionary<string, object>();
                    styles.Add(StyleKey.TimeRange, new Range(timeFrom, timeTo));

                    // Carries over any explicit signal range, so that filling in the time bound
                    // does not drop the user's signal scaling.
                    var signalRange = GetStylesRange(plotStyles, StyleKey.SignalRange);
                    if (signalRange != Range.Empty)
                    {
                        styles.Add(StyleKey.SignalRange, signalRange);
                    }
                }
            }

            return styles;
        }

        private static Range GetStylesRange(IDictionary<string, object> plotStyles, string key)
        {
            var range = Range.Empty;
            object rangeAsObject;
            if ((plotStyles != null) && plotStyles.TryGetValue(key, out rangeAsObject) && rangeAsObject is Range)
            {
                range = (Range)rangeAsObject;
            }
            return range;
        }

        private static DateTime GetDataLastUpdated(IInjection injection, string channelName)
        {
            ISignal signal;
            try
            {
                if ((int)injection.Status == (int)InjectionStatus.Finished ||
                    (int)injection.Status == (int)InjectionStatus.Interrupted)
                {
                    if (injection.Signals.TryGetValue(channelName, out signal) && (signal != null))
                    {
                        // Valid when: item data image last updated time is greater than or equal to max(creation time, version creation time, last update time)
                        if (signal.LastUpdateLogEntry != null)
                        {
                            return signal.LastUpdateLogEntry.StartTime.LocalDateTime;
                        }
                        if (signal.VersionCreationLogEntry != null)
                        {
                            return signal.VersionCreationLogEntry.StartTime.LocalDateTime;
                        }
                        if (signal.CreationLogEntry != null)
                        {
                            return signal.CreationLogEntry.StartTime.LocalDateTime;
                        }
                    }
                }
            }
            catch
            {
                // Top-level try-catch to prevent crash in acquisition
            }
            // Running injections, missing signals or entries, and errors all give
            // DateTime.MinValue.
            return DateTime.MinValue;
        }

        #endregion Private methods

        #region StyleKey class

        /// <summary>
        /// Contains definitions of all supported plot styles (for chromatogram or UV plot).
        /// </summary>
        public static class StyleKey
        {
            /// <summary>
            /// The Chromatogram signal range style
            /// </summary>
            public static readonly string SignalRange = "SignalRange";

            /// <summary>
            /// The Chromatogram/UV plot time range style
            /// </summary>
            public static readonly string TimeRange = "TimeRange";

            /// <summary>
            /// The Chromatogram/UV plot time scale in seconds style
            /// </summary>
            public static readonly string TimeScaleSeconds = "TimeScaleSeconds";
        }
        #endregion
    }
}
