using System.ComponentModel;

namespace Mivotor.BackupRestore.Engine
{
	/// <summary>
	/// The event being fired when there is a warning in the container version when user attempts to restore.
	/// </summary>
	public class ContainerVersionWarningEventArgs : CancelEventArgs
	{
		/// <summary>
		/// Derives from CancelEventArgs, so a handler sets Cancel to stop the restore after it sees
		/// the warning.
		/// </summary>
		public ContainerVersionWarningEventArgs(string warningMessage)
		{
			Warning = warningMessage;
		}

		public string Warning { get; private set; }
	}
}
