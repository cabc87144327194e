using System;
using System.Globalization;

namespace Mivotor.Chromeleon.Functionality.DataItemUtilities.Scheduler
{
	/// <summary>
	/// Base class of the <see cref="CacheAlgorithm"/> state machine.
	/// </summary>
	internal abstract class CacheAlgorithmStateBase : ICacheAlgorithmState
	{
		/// <summary>
		/// Initialize the <see cref="CacheAlgorithm"/> base state.
		/// </summary>
		/// <param name="instance">The cache algorithm instance to deal with.</param>
		protected CacheAlgorithmStateBase(CacheAlgorithm instance)
		{
			Context = instance;
			Exception = null;
		}

		public CacheAlgorithm Context
		{
			get; private set;
		}

		public string Message
		{
			get; protected set;
		}

		public Exception Exception
		{
			get; protected set;
		}

		public abstract CacheAlgorithmState Name
		{
			get;
		}


		/// <summary>
		/// Informs the state about the progress and transforms to the next state.
		/// </summary>
		public virtual void Transform()
		{
			// Reports before moving on, so every state's message is sent even when the state has
			// cancelled the run.
			Context.SendStatusMessage(Exception, Message);
			CacheAlgorithmWorkFlow.Transform(this);
		}

		/// <summary>
		/// Sets either the first-pass statistic or the post-cleanup one; the size text always reads
		/// the property just written. On failure the run is cancelled, so the next transition goes
		/// to Canceled.
		/// </summary>
		protected void ComputeCacheSize(Uri backupFolderUri, Data.IDataItem backupFolder, bool isResultCacheSize)
		{

			try
			{
				Data.IRawDataStatistic statistic = backupFolder.GetRawDataStatistic();

				if (isResultCacheSize)
				{
					Context.ResultStatistic = statistic;
				}
				else
				{
					Context.Statistic = statistic;
				}

				// The size is read back through the context, so it is -1 if the statistic is null.
				string cacheSize = CacheAlgorithm.ToFuzzyByteString(isResultCacheSize ? Context.ResultCacheSize : Context.CacheSize);
				Message = string.Format(CultureInfo.CurrentCulture, "{0} {1}", Message, cacheSize);
			}
			catch (Exception exception)
			{
				Message = string.Format(CultureInfo.CurrentCulture, "{0} {1}", "Error computing cache size of ", backupFolderUri);
				Exception = exception;
				Context.Cancel();
			}
		}
	}
}
