using System;
using System.Globalization;
using System.IO;
using Mivotor.Chromeleon.Functionality.DataItemUtilities.Scheduler.TaskInterpreter;

namespace Mivotor.Chromeleon.Functionality.DataItemUtilities.Scheduler
{
	/// <summary>
	/// Class representing the free disk space state of the <see cref="CacheAlgorithm"/> state machine.
	/// </summary>
	internal class FreeDiskSpace : CacheAlgorithmStateBase
	{
		/// <summary>
		/// Initialize the <see cref="FreeDiskSpace"/> state.
		/// </summary>
		/// <param name="instance">The cache algorithm instance to deal with.</param>
		public FreeDiskSpace(CacheAlgorithm instance) : base(instance)
		{
			Message = string.Format(CultureInfo.CurrentCulture, "{0}", "Free disk space on XVault computed.");
		}

		public override CacheAlgorithmState Name
		{
			get { return CacheAlgorithmState.FreeDiskSpace; }
		}

		/// <summary>
		/// Informs the state about the progress and transforms to the next state.
		/// </summary>
		public override void Transform()
		{
			try
			{
				var path = Context.ItemCacheAdapter.GetRawServerDataVaultPath(Context.CacheUri);
				// This can be -1 when no drive matches or the drive is not ready. The percent
				// limit then comes out negative.
				Context.AvailableFreeXVaultSpace = DataVaultDriveFreeSpace(path);
				var avalaibleFreeDiskSpace = CacheAlgorithm.ToFuzzyByteString(Context.AvailableFreeXVaultSpace);
				Message = string.Format(CultureInfo.CurrentCulture, "{0} {1}", Message, avalaibleFreeDiskSpace);
			}
			catch (Exception exception)
			{
				Message = string.Format(CultureInfo.CurrentCulture, "{0} {1}", "Error computing free disk space of ", Context.CacheUri);
				Exception = exception;
				Context.Cancel();
			}
			base.Transform();
		}

		/// <summary>
		/// Returns -1 when no drive name is a prefix of the path or the drive is not ready. I/O and
		/// access errors are logged, not rethrown, and also give -1.
		/// </summary>
		private static long DataVaultDriveFreeSpace(string path)
		{
			long freeSpace = -1;
			try
			{
				var drives = DriveInfo.GetDrives();
				// Matches the first drive whose root name, for example "C:\", begins the path,
				// ignoring case.
				var drive = Array.Find(drives, (driveInfo) => path.StartsWith(driveInfo.Name, StringComparison.CurrentCultureIgnoreCase));
				if (drive != null && drive.IsReady)
				{
					freeSpace = drive.AvailableFreeSpace;
				}
			}
			catch (IOException exception)
			{
				TaskInterpreterLogHelper.LogError(exception);
			}
			catch (UnauthorizedAccessException exception)
			{
				TaskInterpreterLogHelper.LogError(exception);
			}
			return freeSpace;
		}
	}
}
