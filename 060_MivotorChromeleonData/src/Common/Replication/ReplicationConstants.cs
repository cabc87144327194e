/*
 * Holds shared replication values: file wait retry counts and delays, folder polling intervals,
 * the TXP trigger pipe address, store file names and extensions, and the root folder of the
 * transaction package store.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.IO;

namespace Mivotor.Chromeleon.Data.Common.Replication
{
	/// <summary>
	/// Defines replication re-occurring constants
	/// </summary>
	public class ReplicationConstants
	{
		public const int DefaultWaitForFileRetries = 10;
		public const int DefaultWaitForFileRetryTimeoutMilliseconds = 50;
		private static string s_ConfigurationPath = string.Empty;
		public const string TxpTriggerServerAddress = "net.pipe://localhost/TxpTrigger";
		public const int MaxRawFileServerCallRetries = 2; //Note: Currently no delay between retries
		private static readonly object s_Sync = new object();
		/// <summary>
		/// Gets the transaction package store folder path.
		/// </summary>
		[SuppressMessage("Microsoft.Design", "CA1024:UsePropertiesWhereAppropriate", Justification = "Mirror folder, void of side effects")]
		public static string TxpRootStorePath
		{
			get
			{
				// The path is built once under the lock and then reused. It sits under the
				// machine-wide CommonApplicationData folder, so every user on the machine gets the
				// same store root.
				lock (s_Sync)
				{
					if (string.IsNullOrEmpty(s_ConfigurationPath))
					{
						s_ConfigurationPath = Path.Combine(
														   Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData),
														   @"MIVOTOR\Chromeleon\Replication\TxpStore");
					}

					return s_ConfigurationPath;
				}
			}
		}

		//
		// Gets the network access file timeout (file presence)
		//
		public const int TransactionPackageFileTimeoutSeconds = 1;
		public const int WatchRootTxpFolderIntervalSeconds = 10;
		public const int WatchSequenceTxpFolderIntervalSeconds = 10;

		public const string MetaFileName = @"Sequence.info";
		public const string TxpResultId = @"C8349945-B05F-4961-977C-4B141694AAE2";
		public const int WaitForTxpExecutionSeconds = 20;
		public const string TxpExtension = @".txp";
		public const string MetaInfoExtension = @".info";
	}
}
