/*
 * Queues e-mail notification commands in memory and persists them with protobuf to a fixed file.
 * Callers add commands, read the first one, remove it once it has been sent, and call
 * DoSaveDirtyData to write the list when it changed. Load replaces the list with the file's
 * content. The dirty flag ties the two sides together, and every list access is done under the
 * lock on this instance.
 */
using System;
using System.Collections.Generic;
using Mivotor.Chromeleon.Common.UserManagement.Commands;
using Mivotor.Chromeleon.Common.UserManagement.FileAccess;
using log4net;
using ProtoBuf;

namespace Mivotor.Chromeleon.AdminServices.UserManagement.Proxy
{
	/// <summary>
	/// Cache of the e-mail notifications queued while the proxy runs without its server; the
	/// notification upload task sends them, oldest first, once the connection is back.
	/// </summary>
	[ProtoContract(UseProtoMembersOnly = true, SkipConstructor = true)]
	class NotificationUploadCache
	{
		public ILog Log { get; set; }

		private string DataFileLocation
		{
			get { return CmUserFileAccess.NotificationUploadNfpDataFilePathName; }
		}

		/// <summary>
		/// This is the only member written to the file, and OverwriteList makes reading replace the
		/// list instead of appending to it.
		/// </summary>
		[ProtoMember(1, OverwriteList = true)]
		private List<EmailNotificationCommand> m_NotificationsToTransfer;

		/// <summary>
		/// Set by every change to the list and cleared only after a successful write.
		/// </summary>
		private bool m_IsDirty = false;

		public void AddNotification(EmailNotificationCommand command)
		{
			if (command == null)
			{
				throw new ArgumentNullException("command");
			}

			lock (this)
			{
				if (m_NotificationsToTransfer == null)
				{
					m_NotificationsToTransfer = new List<EmailNotificationCommand>();
				}
				// Commands are appended at the end, so index 0 is always the oldest.
				m_NotificationsToTransfer.Add(command);
				m_IsDirty = true;
			}
		}

		/// <summary>
		/// Gets the oldest queued notification, or null when none is queued.
		/// </summary>
		public EmailNotificationCommand GetNextUploadCommand()
		{
			lock (this)
			{
				return m_NotificationsToTransfer != null && m_NotificationsToTransfer.Count > 0 ? m_NotificationsToTransfer[0] : null;
			}
		}

		public void RemoveProcessedEntries(EmailNotificationCommand command)
		{
			lock (this)
			{
				// Removes the first entry equal to the command, and the flag changes only if an
				// entry was removed.
				if (m_NotificationsToTransfer != null && m_NotificationsToTransfer.Remove(command))
				{
					m_IsDirty = true;
				}
			}
		}

		private void Clear()
		{
			m_NotificationsToTransfer = new List<EmailNotificationCommand>();
			m_IsDirty = true;
		}

		public void Load()
		{
			string fileLocation;
			NotificationUploadCache loadedCache;

			lock (this)
			{
				fileLocation = DataFileLocation;
				try
				{
					loadedCache = CmUserFileAccess.ReadObjectFromBinaryFile<NotificationUploadCache>(fileLocation);
					if (loadedCache == null)
					{
						Clear();
					}
					else
					{
						// Only the list is taken from the file's copy, and the dirty flag stays as
						// it was.
						m_NotificationsToTransfer = loadedCache.m_NotificationsToTransfer;
					}
				}
				catch (Exception ex)
				{
					if (Log != null)
					{
						Log.Error("Error reading cache file " + fileLocation + ". Cleaning notification upload cache.", ex);
						Clear();
					}
				}
			}
		}

		/// <summary>
		/// Writes the queue when it changed; 1 when a file was written, else 0.
		/// </summary>
		public int DoSaveDirtyData()
		{
			if (!m_IsDirty)
			{
				return 0;
			}

			// A fresh instance holds a copy of the list for the write; when there is no list, the
			// file gets an empty cache.
			var dataCopy = new NotificationUploadCache();
			string dataFile = DataFileLocation;
			lock (this)
			{
				try
				{
					if (m_NotificationsToTransfer != null)
					{
						dataCopy.m_NotificationsToTransfer = new List<EmailNotificationCommand>(m_NotificationsToTransfer);
					}
					CmUserFileAccess.WriteObjectToBinaryFile(dataCopy, dataFile);
					m_IsDirty = false;
					return 1;
				}
				catch (Exception ex)
				{
					Log.Error("Error writing notification upload cache: " + dataFile, ex);
				}
				return 0;
			}
		}
	}
}
