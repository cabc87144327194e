using System;

namespace Mivotor.BackupRestore.Engine
{
	/// <summary>
	/// Restore started event arguments.
	/// </summary>
	public class RestoreStartedEventArgs : EventArgs
	{
	    /// <summary>
	    /// Carries no data; only signals that the restore has begun.
	    /// </summary>
	    public RestoreStartedEventArgs()
		{
		}
	}
}
