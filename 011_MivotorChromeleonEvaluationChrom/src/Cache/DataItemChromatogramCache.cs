/*
 * Keeps serialized chromatogram data so chromatograms need not be recomputed, and writes it in one
 * batch. Callers register chromatograms with RegisterCacheWrite, and WriteChromatogramsToCache
 * later filters, groups and writes them inside one transaction. Chromatograms whose channel has a
 * component copied id, and TIC chromatograms, are stored together in a per-injection
 * BlobDictionary keyed by LocalId. Any other chromatogram that is not on a GhostSignal keeps its
 * bytes in its own CacheData. Dictionaries are loaded lazily through MemoryCache.Default with a
 * 30-second sliding expiration. GetCachedData reads through the same location rules, and every
 * write path ends by unregistering the chromatogram.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.IO;
using System.Linq;
using System.Runtime.Caching;
using System.Transactions;
using Mivotor.Chromeleon.Data;
using Mivotor.Chromeleon.Data.Common;
using Mivotor.Chromeleon.Functionality.DataItemUtilities;
using Mivotor.Chromeleon.RawData;
using log4net;

namespace Mivotor.Chromeleon.Evaluation.Chromatogram.Cache
{
	internal class DataItemChromatogramCache : IChromatogramCache, IDisposable
	{
		/// <summary>
		/// Data type id used in every BlobDictionaryKey built here and when pruning outdated keys,
		/// so only chromatogram entries of a dictionary are pruned.
		/// </summary>
		public const uint ChromatogramDataTypeId = 0x10000000u;

		/// <summary>
		/// Pending chromatograms for the next batch write; entries leave it by UnregisterCacheWrite
		/// or by the full clear during a write.
		/// </summary>
		private readonly CacheRegistrationCollection m_ChromatogramsRegisteredForCacheWrite = new CacheRegistrationCollection();

		/// <summary>
		/// Set for the duration of WriteChromatogramsToCache; it both rejects a nested write and
		/// makes RegisterCacheWrite ignore new registrations meanwhile.
		/// </summary>
		private bool m_IsWritingCacheData;

		private readonly ChromatogramCacheStatistics m_Statistics = new ChromatogramCacheStatistics();

		public ChromatogramCacheStatistics Statistics => m_Statistics;

		public int NumberOfCacheWriteRegistrations => m_ChromatogramsRegisteredForCacheWrite.Count;

		public ChromatogramCacheMode Mode => ChromatogramCacheMode.ReadWrite;

		private static readonly ILog s_Log = LogManager.GetLogger(typeof(DataItemChromatogramCache));

		/// <summary>
		/// Memory cache entries for blob dictionaries are evicted once they have gone unread for 30
		/// seconds.
		/// </summary>
		private readonly CacheItemPolicy m_Policy = new CacheItemPolicy { SlidingExpiration = TimeSpan.FromSeconds(30) };

		/// <summary>
		/// The progress callback gets (chromatograms done, total) before each location group, and
		/// returning false stops the write. Failures are logged here and not rethrown, and the flag
		/// is reset in finally.
		/// </summary>
		public void WriteChromatogramsToCache(Func<int, int, bool> progress = null)
		{
			if (s_Log.IsInfoEnabled)
			{
				s_Log.Info("requested to write chromatograms to cache");
				s_Log.Info(Statistics.ToString());
			}
			if (m_IsWritingCacheData)
			{
				s_Log.Fatal("there is already a cache write operation in progress");
				throw new InvalidOperationException(Resources.ErrorCacheWriteOperationInProgress);
			}

			try
			{
				m_IsWritingCacheData = true;

				// One key cache per write, so valid keys for each processing method are computed
				// once and shared by filtering and pruning.
				var validBlobDictionaryKeysCache = new BlobDictionaryKeysCache();
				var chromatograms = GetAllChromatogramsForCacheWrite(validBlobDictionaryKeysCache);
				// Grouping enumerates the lazy GetAllChromatogramsForCacheWrite iterator, which
				// reads the registration collection, so it must run before the registrations are
				// cleared on the next line.
				var chromatogramsPerDataLocation = GroupByCacheDataLocation(chromatograms);
				ClearCacheWriteRegistrations();

				if (chromatogramsPerDataLocation.Count > 0)
				{
					int totalNumberOfChromatograms = chromatogramsPerDataLocation.Values.Sum(l => l.Count);
					int currentNumberOfChromatograms = 0;
					s_Log.InfoFormat("writing {0} chromatograms to the cache", totalNumberOfChromatograms);

					// All groups are written in one TransactionScope, and Complete is reached only
					// after the last group. Leaving the block any other way disposes the scope
					// uncompleted, so the transaction rolls back.
					using (var transaction = new TransactionScope())
					using (new RawFileOperationScope())
					{
						foreach (var chromatogramPerDataLocation in chromatogramsPerDataLocation.Keys)
						{
							// Example: groups of 4 and 6 chromatograms give calls (0, 10) and then
							// (4, 10); there is no final (10, 10) call.
							if (progress != null && !progress(currentNumberOfChromatograms, totalNumberOfChromatograms))
							{
								// Returning skips transaction.Complete, so the changes already
								// made in this scope are rolled back.
								return;
							}

							var cacheableChromatograms = chromatogramsPerDataLocation[chromatogramPerDataLocation];
							switch (chromatogramPerDataLocation.Type)
							{
								case CacheDataLocationType.Chromatogram:
									UpdateCacheDataOfChromatograms(cacheableChromatograms);
									break;
								case CacheDataLocationType.Injection:
									UpdateCacheDataContainerOfInjection(chromatogramPerDataLocation.Injection, cacheableChromatograms, validBlobDictionaryKeysCache);
									break;
							}
							currentNumberOfChromatograms += cacheableChromatograms.Count;
						}

						transaction.Complete();
					}

					s_Log.Info("chromatograms successfully written to the cache");
				}
				else
				{
					s_Log.Info("no chromatograms written");
				}
			}
			catch (Exception ex)
			{
				s_Log.Error("failed to writing chromatograms to cache", ex);
			}
			finally
			{
				m_IsWritingCacheData = false;
			}
		}

		private void UpdateCacheDataOfChromatograms(IEnumerable<ICacheableChromatogram> cacheableChromatograms)
		{
			foreach (var cacheableChromatogram in cacheableChromatograms)
			{
				UpdateCacheDataOfChromatogram(cacheableChromatogram);
			}
		}

		/// <summary>
		/// A null buffer from GetBytes leaves the existing CacheData untouched, but the
		/// chromatogram is still unregistered.
		/// </summary>
		private void UpdateCacheDataOfChromatogram(ICacheableChromatogram cacheableChromatogram)
		{
			var cacheDataBuffer = ChromatogramCacheData.GetBytes(cacheableChromatogram);
			if (cacheDataBuffer != null)
			{
				cacheableChromatogram.CacheData = cacheDataBuffer;
			}

			UnregisterCacheWrite(cacheableChromatogram);
		}

		/// <summary>
		/// Loads or creates the injection's dictionary and removes chromatogram-type keys that are
		/// no longer valid. It then stores each chromatogram's bytes under its LocalId and persists
		/// the whole dictionary. Storage depends on the schema version: a custom raw item for newer
		/// data sources, otherwise the injection's CacheData.
		/// </summary>
		private void UpdateCacheDataContainerOfInjection(Injection injection, IEnumerable<ICacheableChromatogram> cacheableChromatograms, BlobDictionaryKeysCache validBlobDictionaryKeysCache)
		{
			// With createIfMissing true, FindBlobDictionary always returns a dictionary, which the
			// null-forgiving operator relies on.
			var blobDictionary = FindBlobDictionary(injection, true)!;
			var validKeys = GetValidKeys(injection, validBlobDictionaryKeysCache);
			var outdatedKeys = blobDictionary.GetOutdatedKeys(ChromatogramDataTypeId, validKeys);
			blobDictionary.RemoveMany(outdatedKeys);

			foreach (var cacheableChromatogram in cacheableChromatograms)
			{
				var localId = cacheableChromatogram.LocalId;
				var cacheData = ChromatogramCacheData.GetBytes(cacheableChromatogram);
				if (cacheData != null)
				{
					blobDictionary.AddOrReplace(localId, cacheData);
				}

				UnregisterCacheWrite(cacheableChromatogram);
			}

			// Drops the in-memory copy, so the next FindBlobDictionary reloads the dictionary from
			// the data just saved.
			MemoryCache.Default.Remove(GetMemoryCacheKey(injection));

			if (UseCustomRawItemBasedCache(injection))
			{
				// When the custom raw item is used, any blob dictionary still held in CacheData is
				// cleared, so the data is not kept in two places.
				if (BlobDictionary.IsBlobDictionary(injection.CacheData))
				{
					injection.CacheData = null; // remove old cache data since it is no longer used
				}

				SaveCacheDataToCustomRawItem(injection, blobDictionary);
			}
			else
			{
				injection.CacheData = blobDictionary.ToArray();
			}
		}

		/// <summary>
		/// Without an existing item, a new CustomRawItem is built from the serialized bytes. An
		/// existing item is marked changed and then reads the new bytes through a BinaryReader. An
		/// existing item that is not a CustomRawItem gets no update here.
		/// </summary>
		private static void SaveCacheDataToCustomRawItem(Injection injection, BlobDictionary blobDictionary)
		{
			using var ms = new MemoryStream(blobDictionary.ToArray());
			if (!injection.CustomRawItems.TryGetValue("ChromatogramCacheData", out var customRawItem))
			{
				customRawItem = new CustomRawItem(ms, "ChromatogramCacheData", injection);
			}
			else if (customRawItem is CustomRawItem existingCustomRawItem)
			{
				using (var reader = new BinaryReader(ms))
				{
					existingCustomRawItem.SetChanged();

					// ReSharper disable once SuspiciousTypeConversion.Global
					customRawItem.ReadBinaryDataFrom(reader);
				}
			}
		}

		private static bool UseCustomRawItemBasedCache(IDataItem item)
		{
			var dataSource = item.DataSource;
			// A null data source counts as an old schema, so the dictionary goes to CacheData.
			return dataSource != null && dataSource.PresentSchemaVersion >= VersionWithCustomRawItemCache;
		}

		// ReSharper disable once ParameterThisTypeCanBeEnhanced
		private static HashSet<BlobDictionaryKey> GetValidKeys(IInjection injection, BlobDictionaryKeysCache validBlobDictionaryKeysCache)
		{
			if (injection.IsFixedCalibrationInjection())
			{
				return GetValidKeysForFixedCalibrationInjection(injection); 
			}

			var processingMethod = injection.TryGetProcessingMethod();
			return validBlobDictionaryKeysCache.GetOrCreate(processingMethod);
		}

		private static HashSet<BlobDictionaryKey> GetValidKeysForFixedCalibrationInjection(IInjection injection)
		{
			var keys = new HashSet<BlobDictionaryKey>();
			foreach (var signal in injection.Signals)
			{
				// ReSharper disable once SuspiciousTypeConversion.Global
				if (signal.Chromatogram is ICacheableChromatogram cacheableChromatogram)
				{
					keys.Add(cacheableChromatogram.LocalId);
				}
			}
			return keys;
		}

		/// <summary>
		/// Memoizes valid key sets per processing method for one write, with a separate slot for a
		/// null method.
		/// </summary>
		private class BlobDictionaryKeysCache
		{
			private HashSet<BlobDictionaryKey>? m_DefaultKeys;
			private readonly Dictionary<IProcessingMethod, HashSet<BlobDictionaryKey>> m_Cache = new Dictionary<IProcessingMethod, HashSet<BlobDictionaryKey>>();

			// ReSharper disable once ParameterThisTypeCanBeEnhanced
			public HashSet<BlobDictionaryKey> GetOrCreate(IProcessingMethod? processingMethod)
			{
				HashSet<BlobDictionaryKey> keys;
				if (processingMethod == null)
				{
					m_DefaultKeys ??= GetValidBlobDictionaryKeys(null);
					keys = m_DefaultKeys;
				}
				else if (!m_Cache.TryGetValue(processingMethod, out keys))
				{
					keys = GetValidBlobDictionaryKeys(processingMethod);
					m_Cache.Add(processingMethod, keys);
				}
				return keys;
			}

			/// <summary>
			/// Builds one key per component and mass trace setting from the component's CopiedId
			/// and the setting id, and always adds the TIC channel key. With a null method the set
			/// holds only the TIC key.
			/// </summary>
			private static HashSet<BlobDictionaryKey> GetValidBlobDictionaryKeys(IProcessingMethod? processingMethod)
			{
				var keys = new HashSet<BlobDictionaryKey>();
				if (processingMethod != null)
				{
					foreach (var component in processingMethod.Components)
					{
						foreach (var massTraceSetting in component.MassTraceExtractionSettings.MassTraceSettingsList)
						{
							var blobDictionaryKey = new BlobDictionaryKey(ChromatogramDataTypeId, component.CopiedId, massTraceSetting.Id);
							keys.Add(blobDictionaryKey);
						}
					}
				}
				keys.Add(BlobDictionaryKey.CreateForChannel(ChromatogramDataTypeId, Channel.MS_TIC_Channel));
				return keys;
			}
		}

		private BlobDictionary? FindBlobDictionary(Injection injection, bool createIfMissing)
		{
			// NOTE: not storing blob dictionary as attached member to not get a leak when we forget to dispose the attached cache
			return FindBlobDictionary(injection, createIfMissing, m_Policy);
		}

		/// <summary>
		/// Looks up the memory cache first. On a miss it reads the custom raw item if it has a
		/// file, and otherwise the injection's cache data. A read exception is logged and treated
		/// as no data. With createIfMissing an empty dictionary is returned instead of null, and a
		/// dictionary not taken from the memory cache is stored there under the given policy.
		/// </summary>
		private static BlobDictionary? FindBlobDictionary(Injection injection, bool createIfMissing, CacheItemPolicy? cacheItemPolicy)
		{
			var memoryCache = MemoryCache.Default;
			var memoryCacheKey = GetMemoryCacheKey(injection);

			var blobDictionary = memoryCache.Get(memoryCacheKey) as BlobDictionary;
			var isFromMemoryCache = false;

			if (blobDictionary == null)
			{
				try
				{
					if (injection.CustomRawItems.TryGetValue("ChromatogramCacheData", out var customRawItem) && customRawItem.HasFile)
					{
						// WriteBinaryDataTo copies the item's bytes into the stream, and disposing
						// the writer first makes sure they are flushed before ToArray.
						using var ms = new MemoryStream();
						using (var writer = new BinaryWriter(ms))
						{
							// ReSharper disable once SuspiciousTypeConversion.Global
							customRawItem.WriteBinaryDataTo(writer);
						}

						blobDictionary = new BlobDictionary(ms.ToArray());
					}
					else
					{
						var cacheData = injection.GetOrLoadCacheData();
						if (cacheData != null)
						{
							blobDictionary = new BlobDictionary(cacheData);
						}
					}
				}
				catch (Exception ex)
				{
					s_Log.Error("can't read cache blob from injection", ex);
				}
			}
			else
			{
				isFromMemoryCache = true;
			}

			if (blobDictionary == null && createIfMissing)
			{
				blobDictionary = new BlobDictionary();
			}

			if (blobDictionary != null && !isFromMemoryCache)
			{
				memoryCache.Set(memoryCacheKey, blobDictionary, cacheItemPolicy);
			}

			return blobDictionary;
		}

		/// <summary>
		/// Example: CacheKey Id 42, TransactionNumber 7 and CacheId 3 give "42_7_3_ChmCache". A new
		/// transaction number yields a new key, so an older entry is no longer found and expires by
		/// itself.
		/// </summary>
		private static string GetMemoryCacheKey(Injection injection) =>
			$"{injection.CacheKey.Id}_{injection.CacheKey.TransactionNumber}_{injection.Cache.CacheId}_ChmCache";

		/// <summary>
		/// Chromatograms whose location is None are dropped. The rest are grouped by location value
		/// as dictionary key, and the order within each group follows the input.
		/// </summary>
		private static Dictionary<CacheDataLocation, List<ICacheableChromatogram>> GroupByCacheDataLocation(IEnumerable<ICacheableChromatogram> chromatograms)
		{
			var chromatogramsPerDataLocation = new Dictionary<CacheDataLocation, List<ICacheableChromatogram>>();
			foreach (var chromatogram in chromatograms)
			{
				var cacheDataLocation = GetCacheDataLocation(chromatogram);
				if (cacheDataLocation.Type != CacheDataLocationType.None)
				{
					if (!chromatogramsPerDataLocation.TryGetValue(cacheDataLocation, out var chromatogramsPerKey))
					{
						chromatogramsPerKey = new List<ICacheableChromatogram>();
						chromatogramsPerDataLocation.Add(cacheDataLocation, chromatogramsPerKey);
					}
					chromatogramsPerKey.Add(chromatogram);
				}
			}
			return chromatogramsPerDataLocation;
		}

		/// <summary>
		/// Returns null for uncached locations, missing data and any read failure. An unsupported
		/// serialization version also disables caching on the chromatogram, so IsCacheDataWritable
		/// rejects it from then on.
		/// </summary>
		public IChromatogramCacheData? GetCachedData(ICacheableChromatogram cacheableChromatogram)
		{
			var dataLocation = GetCacheDataLocation(cacheableChromatogram);

			try
			{
				if (dataLocation.Type == CacheDataLocationType.Chromatogram)
				{
					return GetChromatogramCacheDataFromChromatogram(cacheableChromatogram);
				}

				if (dataLocation.Type == CacheDataLocationType.Injection)
				{
					return GetChromatogramCacheDataFromComponentTraceCacheContainer(cacheableChromatogram, dataLocation.Injection!);
				}
			}
			catch (ChromatogramSerializationException ex)
			{
				if (ex.IsNotSupportedVersionError)
				{
					cacheableChromatogram.IsCachingDisabled = true;
				}

				LogFailedCacheDataAccess(cacheableChromatogram, ex);
			}
			catch (Exception ex)
			{
				LogFailedCacheDataAccess(cacheableChromatogram, ex);
			}

			return null;
		}

		private static void LogFailedCacheDataAccess(ICacheableChromatogram cacheableChromatogram, Exception exception)
		{
			string message = $"can't get cached chromatogram data for {cacheableChromatogram}";
			s_Log.Error(message, exception);
		}

		private static IChromatogramCacheData? GetChromatogramCacheDataFromChromatogram(ICacheableChromatogram cacheableChromatogram)
		{
			// The cast holds because GetCacheDataLocation gives the Chromatogram location only to
			// Chromatogram instances.
			var chromatogram = (Chromatogram)cacheableChromatogram;
			var cacheDataBuffer = chromatogram.CacheData;
			return cacheDataBuffer == null ? null : new ChromatogramCacheData(cacheDataBuffer);
		}

		private IChromatogramCacheData? GetChromatogramCacheDataFromComponentTraceCacheContainer(ICacheableChromatogram cacheableChromatogram, Injection injection)
		{
			// Reading never creates an empty dictionary; a missing dictionary or key means no
			// cached data.
			var blobDictionary = FindBlobDictionary(injection, false);
			if (blobDictionary != null)
			{
				var cacheDataContainerItem = blobDictionary.TryGetData(cacheableChromatogram.LocalId);
				if (cacheDataContainerItem != null)
				{
					return new ChromatogramCacheData(cacheDataContainerItem);
				}
			}

			return null;
		}

		/// <summary>
		/// Component traces and TIC chromatograms go to their injection's dictionary, but only when
		/// the injection is an Injection; otherwise they are not cached. Other chromatograms use
		/// their own CacheData unless they belong to a GhostSignal.
		/// </summary>
		private static CacheDataLocation GetCacheDataLocation(ICacheableChromatogram cacheableChromatogram)
		{
			if (cacheableChromatogram is Chromatogram c)
			{
				var channel = c.Channel;
				if (channel.ComponentCopiedId.HasValue || IsTic(channel))
				{
					var injection = c.Injection as Injection;
					if (injection != null)
					{
						return CacheDataLocation.CreateInjectionCacheDataLocation(injection);
					}
				}
				else
				{
					var ghostSignal = c.Signal as GhostSignal;
					if (ghostSignal == null)
					{
						return CacheDataLocation.Chromatogram;
					}
				}
			}

			return CacheDataLocation.NotCached;
		}

		/// <summary>
		/// All three conditions must hold: channel name "TIC" in any case, extraction parameters
		/// present, and trace type TotalIonCurrent.
		/// </summary>
		private static bool IsTic(IChannel channel)
		{
			return String.Equals(channel.ChannelName, "TIC", StringComparison.InvariantCultureIgnoreCase) &&
					channel.MSSignalExtractionParameters != null &&
					channel.MSSignalExtractionParameters.TraceType == MSTraceType.TotalIonCurrent;
		}

		/// <summary>
		/// Lazy filter over the registrations. It skips invalid or MS_Quantitation models,
		/// chromatograms whose processing method is tied to a pending sequence change, and
		/// chromatograms that are no longer writable. It also skips component traces whose LocalId
		/// is not among the method's valid keys.
		/// </summary>
		private IEnumerable<ICacheableChromatogram> GetAllChromatogramsForCacheWrite(BlobDictionaryKeysCache validBlobDictionaryKeysCache)
		{
			bool isDebugEnabled = s_Log.IsDebugEnabled;
			var pendingTransactionCache = (Dictionary<IDataItem, bool>?) null;

			foreach (var cacheableChromatogram in m_ChromatogramsRegisteredForCacheWrite.Chromatograms)
			{
				var model = cacheableChromatogram.Model;
				var channel = model.Channel;
				if (IsWritableModel(model, channel))
				{
					// The pending transaction snapshot is built only once the first writable model
					// is found, and is then shared for the rest of the enumeration.
					pendingTransactionCache ??= CreatePendingTransactionCache();

					var processingMethod = model.ProcessingMethod;
					if (IsSequenceAffectedByCacheCriticalTransaction(processingMethod, pendingTransactionCache))
					{
						if (isDebugEnabled)
						{
							s_Log.DebugFormat("omitting cache update for {0}, because the sequence of {1} contains a change",
								model.Chromatogram, model.ProcessingMethod);
						}
						continue;
					}
					if (!IsCacheDataWritable(cacheableChromatogram))
					{
						if (isDebugEnabled)
						{
							s_Log.DebugFormat("omitting cache update for {0}, because cache data property is no longer writable",
								model.Chromatogram);
						}
						continue;
					}
					if (channel.ComponentCopiedId != null)
					{
						var validKeys = validBlobDictionaryKeysCache.GetOrCreate(processingMethod);
						if (validKeys.Contains(cacheableChromatogram.LocalId))
						{
							yield return cacheableChromatogram;
						}
						else
						{
							if (isDebugEnabled)
							{
								s_Log.DebugFormat("omitting cache update for no longer used component trace {0}", model.Chromatogram);
							}
						}
					}
					else
					{
						yield return cacheableChromatogram;
					}
				}
				else if (isDebugEnabled)
				{
					s_Log.DebugFormat("omitting cache update for {0}, because the chromatogram model is not writable", model.Chromatogram);
				}
			}
		}

		private static bool IsWritableModel(ChromatogramModel model, IChannel channel)
		{
			return model.IsValid &&
				!string.Equals(channel.ChannelName, "MS_Quantitation", StringComparison.InvariantCultureIgnoreCase);
		}

		/// <summary>
		/// Marks every processing method in a pending transaction, plus the current and old
		/// sequences of pending methods, injections and chromatograms' associated injections.
		/// Sequences are stored as true and never false.
		/// </summary>
		[SuppressMessage("ReSharper", "SuspiciousTypeConversion.Global", Justification = "Transaction operand checked by the compiler")]
		private static Dictionary<IDataItem, bool> CreatePendingTransactionCache()
		{
			var pendingTransactionCache = new Dictionary<IDataItem, bool>();
			foreach (var pendingTransaction in TransactionHelper.PendingTransactions)
			{
				foreach (var item in pendingTransaction.PendingItems())
				{
					if (item is IProcessingMethod)
					{
						pendingTransactionCache[item] = true;
						// ReSharper disable once AssignNullToNotNullAttribute
						AddSequencesAffectedByTransactionToCache(item, pendingTransactionCache);
					}
					else if (item is IInjection)
					{
						AddSequencesAffectedByTransactionToCache(item, pendingTransactionCache);
					}
					else if (item is ICacheableChromatogram chromatogram)
					{
						// ReSharper disable once AssignNullToNotNullAttribute
						AddSequencesAffectedByTransactionToCache(chromatogram.AssociatedInjection, pendingTransactionCache);
					}
				}
			}
			return pendingTransactionCache;
		}

		private static void AddSequencesAffectedByTransactionToCache(IDataItem? item, IDictionary<IDataItem, bool> pendingTransactionCache)
		{
			if (item != null)
			{
				var sequence = item.Sequence;
				if (sequence != null)
				{
					pendingTransactionCache[sequence] = true;
				}
				var oldSequence = ((DataItem)item).OldSequence;
				if (oldSequence != null)
				{
					pendingTransactionCache[oldSequence] = true;
				}
			}
		}

		// ReSharper disable once ParameterThisTypeCanBeEnhanced
		// ReSharper disable once SuggestBaseTypeForParameter
		private static bool IsSequenceAffectedByCacheCriticalTransaction(IProcessingMethod? method, IDictionary<IDataItem, bool> pendingTransactionCache)
		{
			// Cached per method. An entry for the method itself wins, and otherwise only a method
			// that depends on other injections inherits its sequence's flag. Example: a method
			// with SubtractRecentInjection whose sequence is marked yields true and is stored,
			// while a method with no such dependency in the same sequence stores false.
			if (method == null)
			{
				return false;
			}

			if (pendingTransactionCache.TryGetValue(method, out bool value))
			{
				return value;
			}

			if (AreChromatogramsDependingOnOtherInjections(method))
			{
				var sequence = method.Sequence;
				if (sequence != null)
				{
					// The sequence entry keeps its value after it is read, so later methods in the
					// same sequence are blocked by it as well.
					pendingTransactionCache.TryGetValue(sequence, out value);
				}
			}

			return pendingTransactionCache[method] = value;
		}

		/// <summary>
		/// Matrix blank subtraction or subtracting the recent injection always counts as dependent.
		/// Otherwise the method depends only if some component has previous retention enabled with
		/// a known retention interpretation.
		/// </summary>
		private static bool AreChromatogramsDependingOnOtherInjections(IProcessingMethod method)
		{
			if (!method.MatrixBlankSubtractionEnabled && method.BlankRunSubtraction.SubtractionMode != BlankRunSubtractionMode.SubtractRecentInjection)
			{
				return method.Components.Any(c =>
					c.PreviousRetention.Enabled &&
					c.Retention.Interpretation != RetentionInterpretation.UnknownEnumValue);
			}

			return true;
		}

		// ReSharper disable once ParameterTypeCanBeEnumerable.Local
		private static bool IsCacheDataWritable(ICacheableChromatogram? chromatogram)
		{
			if (chromatogram == null)
			{
				return false;
			}

			if (chromatogram.IsCachingDisabled)
			{
				return false;
			}

			var model = chromatogram.Model;

			if (model.Error != null)
			{
				return false;
			}

			var injection = chromatogram.AssociatedInjection;
			if (!ChromatogramHelper.IsCurrentChannel(model.ProcessingMethod, injection, model.Channel))
			{
				return false;
			}

			return IsCacheDataWritable(injection);
		}

		/// <summary>
		/// Requires a data source with a schema that has cache data, the current version of the
		/// item, and no signature. A status of Finished or Interrupted is also required; a missing
		/// status value maps to 0.
		/// </summary>
		private static bool IsCacheDataWritable(IInjection? item)
		{
			if (item == null)
			{
				return false;
			}

			var dataSource = item.DataSource;
			if (dataSource == null || dataSource.PresentSchemaVersion < SchemaVersions.VersionWithCacheData)
			{
				return false;
			}

			if (!item.IsCurrentVersion)
			{
				return false;
			}

			if (item.IsSigned())
			{
				return false;
			}

			var status = (InjectionStatus)(int)(item.Status.Value ?? 0);
			if (status != InjectionStatus.Finished && status != InjectionStatus.Interrupted)
			{
				return false;
			}

			return true;
		}

		/// <summary>
		/// Only chromatograms writable at registration time are kept. Registrations made while a
		/// write runs are dropped rather than queued for the next batch.
		/// </summary>
		public void RegisterCacheWrite(ICacheableChromatogram cacheableChromatogram)
		{
			_ = cacheableChromatogram ?? throw new ArgumentNullException(nameof(cacheableChromatogram));

			if (IsCacheDataWritable(cacheableChromatogram))
			{
				if (m_IsWritingCacheData)
				{
					s_Log.InfoFormat("chromatogram {0} is ignored for cache write as there is already a cache write operation in progress", cacheableChromatogram);
					return;
				}

				if (!m_ChromatogramsRegisteredForCacheWrite.Add(cacheableChromatogram))
				{
					s_Log.DebugFormat("registering {0} for cache write", cacheableChromatogram);
				}
			}
		}

		// ReSharper disable once UnusedMember.Global
		public bool IsRegisteredForCacheWrite(ICacheableChromatogram cacheableChromatogram)
		{
			_ = cacheableChromatogram ?? throw new ArgumentNullException(nameof(cacheableChromatogram));

			return m_ChromatogramsRegisteredForCacheWrite.Contains(cacheableChromatogram);
		}

		/// <summary>
		/// Also called by both write paths after each chromatogram is written, so a successful
		/// write leaves nothing pending.
		/// </summary>
		public void UnregisterCacheWrite(ICacheableChromatogram cacheableChromatogram)
		{
			_ = cacheableChromatogram ?? throw new ArgumentNullException(nameof(cacheableChromatogram));

			if (m_ChromatogramsRegisteredForCacheWrite.Remove(cacheableChromatogram))
			{
				s_Log.DebugFormat("unregistered {0} for cache write", cacheableChromatogram);
			}
		}

		private void ClearCacheWriteRegistrations()
		{
			s_Log.DebugFormat("clearing all cache write registrations");
			m_ChromatogramsRegisteredForCacheWrite.Clear();
		}

		/// <summary>
		/// Brings models up to date ahead of a cache write, first for the chromatograms of
		/// evaluated signals. For writable injections with MS data it then does the same for each
		/// component's mass trace channels and for the TIC.
		/// </summary>
		public void PrecomputeCacheableChromatograms(IInjection injection)
		{
			_ = injection ?? throw new ArgumentNullException(nameof(injection));

			s_Log.InfoFormat("try precompute chromatograms in {0}", injection);

			foreach (var signal in injection.Signals)
			{
				if (signal.Metadata.IsEvaluated)
				{
					PrecomputeCacheableChromatogram(signal.Chromatogram);
				}
			}

			if (injection.HasMsData() && IsCacheDataWritable(injection))
			{
				s_Log.InfoFormat("try precompute component trace chromatograms in {0}", injection);

				var processingMethod = injection.TryGetProcessingMethod();
				if (processingMethod != null)
				{
					foreach (var component in processingMethod.Components)
					{
						var componentTraces = ComponentTraces.CreateComponentMassTraces(component);
						if (componentTraces != null)
						{
							foreach (var channel in componentTraces.Channels)
							{
								PrecomputeCacheableChromatogram(injection.TryGetChromatogram(channel));
							}
						}
					}
				}

				PrecomputeCacheableChromatogram(injection.TryGetChromatogram(Channel.MS_TIC_Channel));
			}
		}

		// ReSharper disable once ParameterTypeCanBeEnumerable.Local
		// ReSharper disable once SuggestBaseTypeForParameter
		private static void PrecomputeCacheableChromatogram(IChromatogram? chromatogram)
		{
			if (chromatogram is ICacheableChromatogram cacheableChromatogram && IsCacheDataWritable(cacheableChromatogram))
			{
				if (s_Log.IsDebugEnabled)
				{
					s_Log.DebugFormat("precomputing chromatogram {0}", chromatogram);
				}

				cacheableChromatogram.UpdateModelIfRequired();
			}
		}

		/// <summary>
		/// Nothing is released here; disposal only logs the statistics.
		/// </summary>
		public void Dispose()
		{
			s_Log.InfoFormat("disposing cache, {0}", m_Statistics);
		}

		internal static readonly Version VersionWithCustomRawItemCache = SchemaVersions.VersionWithRawFileHashing;

		/// <summary>
		/// Reports 0 unless the injection is an Injection with a file-backed custom raw item whose
		/// dictionary can be loaded. This static path passes no cache policy because it has no
		/// instance policy.
		/// </summary>
		internal static int GetCustomRawItemCacheSize(IInjection? injection)
		{
			if (injection is Injection sampleDataInjection)
			{
				if (sampleDataInjection.CustomRawItems.TryGetValue("ChromatogramCacheData", out var customRawItem) && customRawItem.HasFile)
				{
					var blobDictionary = FindBlobDictionary(sampleDataInjection, false, null);
					if (blobDictionary != null)
					{
						return blobDictionary.ComputeTotalSize();
					}
				}
			}

			return 0;
		}
	}
}
