using System;
using System.IO;

namespace Mivotor.Chromeleon.Discovery.Client
{
	/// <summary>
	/// Watches one file and reports when it is created, changed, renamed or deleted. The folder
	/// of the file is created when missing.
	/// </summary>
	internal sealed class FileWatcher : IDisposable
	{
		private readonly FileSystemWatcher m_Watcher;

		public FileWatcher(string filePath)
		{
			filePath = filePath.Replace('\\', Path.DirectorySeparatorChar);
			var folder = Path.GetDirectoryName(Path.GetFullPath(filePath));
			Directory.CreateDirectory(folder);
			m_Watcher = new FileSystemWatcher(folder, Path.GetFileName(filePath))
			{
				NotifyFilter = NotifyFilters.LastWrite | NotifyFilters.FileName | NotifyFilters.Size
			};
			m_Watcher.Changed += OnChanged;
			m_Watcher.Created += OnChanged;
			m_Watcher.Deleted += OnChanged;
			m_Watcher.Renamed += (sender, e) => OnChanged(sender, e);
			m_Watcher.EnableRaisingEvents = true;
		}

		public event FileSystemEventHandler FileChanged;

		private void OnChanged(object sender, FileSystemEventArgs e)
		{
			var handler = FileChanged;
			if (handler != null)
				handler(this, e);
		}

		public void Dispose()
		{
			m_Watcher.EnableRaisingEvents = false;
			m_Watcher.Dispose();
		}
	}

	/// <summary>
	/// Marks an event handler that is called on the thread raising the event, not marshalled to
	/// the subscriber's synchronization context.
	/// </summary>
	[AttributeUsage(AttributeTargets.Method)]
	internal sealed class UnsynchronizedHandlerAttribute : Attribute
	{
	}
}
