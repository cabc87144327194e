using Mivotor.Chromeleon.Data;
using System;
using Mivotor.Chromeleon.Common.Scheduler;

namespace Mivotor.Chromeleon.Functionality.DataItemUtilities.Scheduler
{
	/// <summary>
	/// Cache algorithm to get the optimize the size of network sequences folder in chromeleon server.
	/// </summary>
	internal sealed class CacheAlgorithm
	{
		#region MemberVariables
		/// <summary>
		/// Holds a user given <see cref="NetworkDataAcquisitionSettings"/> which contains the global settings.
		/// </summary>
		private NetworkDataAcquisitionSettings m_DefaultSettings = null;
		#endregion


		#region Constructors
		/// <summary>
		/// Creates the cache algorithm.
		/// </summary>
		/// <param name="itemCacheAdapter">Adapter for cached item access and modification.</param>
		public CacheAlgorithm(IItemCacheAdapter itemCacheAdapter)
		{
			// -1 marks free space that has not yet been measured.
			AvailableFreeXVaultSpace = -1L;
			ItemCacheAdapter = itemCacheAdapter;
			CurrentState = new Initialized(this);
			SkipLoadingFromLocalConfig = false;
			IsCanceled = false;
			LocalConfig = null;
		}

		/// <summary>
		/// Creates the cache algorithm.
		/// </summary>
		/// <param name="itemCacheAdapter">Adapter for cached item access and modification.</param>
		/// <param name="networkDataAcquisition">Settings in which <see cref="NetworkDataAcquisitionSettings"/> are given.</param>
		public CacheAlgorithm(IItemCacheAdapter itemCacheAdapter, NetworkDataAcquisition networkDataAcquisition) : this(itemCacheAdapter)
		{
			// These settings are used instead of reading the local configuration file.
			SkipLoadingFromLocalConfig = true;
			LocalConfig = networkDataAcquisition;
		}
		#endregion

		#region Private Properties
		private ICacheAlgorithmState CurrentState
		{
			get;
			set;
		}
		#endregion

		#region Public events
		/// <summary>
		/// Occures on changing a message to process.
		/// </summary>
		public event EventHandler<CacheAlgorithmEventArgs> StatusMessageChanged;
		#endregion

		#region Public Properties
		/// <summary>
		/// Changes the state and calls the transform method of the new state.
		/// </summary>
		/// <param name="newState">State to transform.</param>
		public void ChangeState(ICacheAlgorithmState newState)
		{
			CurrentState = newState;
			CurrentState.Transform();
		}

		/// <summary>
		/// Indicates whether the cache algorithm run is canceled.
		/// </summary>
		public bool IsCanceled
		{
			get;
			private set;
		}

		/// <summary>
		/// Exposes if loading configuration from local xml configuration should be skipped. Is used for test.
		/// </summary>
		public bool SkipLoadingFromLocalConfig
		{
			get;
			private set;
		}

		/// <summary>
		/// Contains the settings from local configuration file.
		/// </summary>
		public NetworkDataAcquisition LocalConfig
		{
			private get;
			set;
		}

		/// <summary>
		/// Adapter for cached item access and modification.
		/// </summary>
		public IItemCacheAdapter ItemCacheAdapter
		{
			get; private set;
		}

		/// <summary>
		/// Evidence of a cache size.
		/// </summary>
		public IRawDataStatistic Statistic
		{
			get;
			set;
		}

		/// <summary>
		/// Determines if the cache algorithm should be turned on.
		/// </summary>
		public bool CacheModeOn
		{
			get
			{
				// ContainsDefaultSettings must come first: it loads m_DefaultSettings lazily, and
				// the remaining checks dereference it.
				return ContainsDefaultSettings &&
					   m_DefaultSettings.KeepRawData &&
					   m_DefaultSettings.RetentionTimeInDays > 0 &&
					   m_DefaultSettings.MaxCacheSizeInPercent > 0 &&
					   m_DefaultSettings.MaxFixedCacheSizeInBytes > 0;
			}
		}

		/// <summary>
		/// Free disk space in bytes, where the Xvault of Chromeleon Server resides.
		/// </summary>
		public long AvailableFreeXVaultSpace
		{
			get;
			set;
		}

		/// <summary>
		/// Cache folder url for current run.
		/// </summary>
		public Uri CacheUri
		{
			get
			{
				if (!ContainsDefaultSettings)
				{
					return null;
				}
				return m_DefaultSettings.BackupFolderUri;
			}
		}

		/// <summary>
		/// Size of cache in bytes.
		/// </summary>
		public long CacheSize
		{
			get
			{
				if (null == Statistic)
				{
					return -1L;
				}
				return Statistic.TotalBytes;
			}
		}

		/// <summary>
		/// The date and time of the oldest cache item.
		/// </summary>
		public DateTime LastUpdateOfOldestCacheItem
		{
			get; set;
		}

		/// <summary>
		/// Evidence of a cache size.
		/// </summary>
		public IRawDataStatistic ResultStatistic
		{
			private get;
			set;
		}

		/// <summary>
		/// Size of cache in bytes.
		/// </summary>
		public long ResultCacheSize
		{
			get
			{
				if (null == ResultStatistic)
				{
					return -1L;
				}
				return ResultStatistic.TotalBytes;
			}
		}

		/// <summary>
		/// Retention time. Until a cache item should be observed.
		/// </summary>
		public TimeSpan ConfiguredRetentionTime
		{
			get
			{
				if (!CacheModeOn)
				{
					return TimeSpan.Zero;
				}
				return new TimeSpan(m_DefaultSettings.RetentionTimeInDays, 0, 0, 0);
			}
		}

		/// <summary>
		/// Cache size in percent. How much space of free disk space should be allowed to use for cache observation.
		/// </summary>
		public long ConfiguredCacheSizeInPercent
		{
			get
			{
				if (!CacheModeOn)
				{
					return 0;
				}
				return m_DefaultSettings.MaxCacheSizeInPercent;
			}
		}

		/// <summary>
		/// Fixed cache size. How much space of free disk space should be allowed to use for cache observation.
		/// </summary>
		public long ConfiguredFixedCacheSize
		{
			get
			{
				if (!CacheModeOn)
				{
					return 0;
				}
				return m_DefaultSettings.MaxFixedCacheSizeInBytes;
			}
		}

		private bool ContainsDefaultSettings
		{
			get
			{
				if (null == m_DefaultSettings)
				{
					// Only the first settings entry is used. Once found, it is cached and later
					// LocalConfig changes are ignored. While no settings are found, the lookup is
					// retried on each access.
					bool containsDefaultSettings = null != LocalConfig && null != LocalConfig.Settings && LocalConfig.Settings.Count > 0;

					m_DefaultSettings = containsDefaultSettings ? LocalConfig.Settings[0] : null;
				}
				return null != m_DefaultSettings;
			}
		}

		/// <summary>
		/// Determine if where the Chromeleon Server raw data XVault resides still exist.
		/// </summary>
		public bool XVaultExist
		{
			get; set;
		}
		#endregion

		#region Public Methods
		/// <summary>
		/// Starts the cache algorithm.
		/// </summary>
		public void Start()
		{
			// Runs the whole state chain synchronously on the caller's thread.
			CurrentState.Transform();
		}

		/// <summary>
		/// Cancels the cache algorithm run.
		/// </summary>
		public void Cancel()
		{
			IsCanceled = true;
		}

		/// <summary>
		/// Craetes the <see cref="CacheAlgorithmEventArgs"/> and call the <see cref="CacheAlgorithm.OnStatusMessageChanged"/> method to send it.
		/// </summary>
		/// <param name="message">The status message which should be send to the client.</param>
		public void SendStatusMessage(Exception exception, string message)
		{
			OnStatusMessageChanged(new CacheAlgorithmEventArgs(exception, message));
		}
		#endregion

		#region Internal Methods
		internal static string ToFuzzyByteString(long bytes)
		{
			double doubleBytes = bytes;
			String[] size = { "{0} bytes", "{0} KB", "{0} MB", "{0} GB", "{0} TB", "{0} PB", "{0} EB" };
			int index = 0;

			// Divides by 1024 until the value is below 1024 or the last unit is reached. Each step
			// truncates to two decimals. Example: 1,572,864 bytes becomes 1536 KB, then "1.5 MB".
			// Negative input stays "-1 bytes".
			for (; index < size.Length && doubleBytes >= 1024; index++)
			{
				doubleBytes = (long)((100 * doubleBytes) / 1024) / 100d;
			}
			return String.Format(size[index], doubleBytes);
		}
			#endregion

			#region Private Methods
		/// <summary>
		/// Callback for transformation status messages.
		/// </summary>
		/// <param name="e">Contains the status message to transform.</param>
		private void OnStatusMessageChanged(CacheAlgorithmEventArgs e)
		{
			// The handler is copied first, so a subscriber removed between the null check and the
			// call cannot cause a null invocation.
			var handler = StatusMessageChanged;
			if (null != handler)
			{
				handler(this, e);
			}
		}
		#endregion
	}
}
