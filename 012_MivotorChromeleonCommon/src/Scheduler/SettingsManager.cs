/*
 * Keeps the scheduler settings in memory and stores them in a file named s_ConfigurationKey plus
 * ".settings" under the StorageHelper storage root. The constructor loads that file. If loading
 * fails, or the audit trail expiry is missing or zero months, it uses the defaults and writes them
 * back. Reads and writes of m_Settings take the m_Sync lock, and a changed expiry is saved before
 * PropertyChanged is raised.
 */
using System;
using System.ComponentModel;
using System.IO;
using Mivotor.Chromeleon.Common.Scheduler.AuditTrail;
using Mivotor.Chromeleon.Common.Scheduler.Contracts.Data;
using Mivotor.Common.Serialization;
using log4net;

using static Mivotor.Chromeleon.Common.Scheduler.Scheduler;

namespace Mivotor.Chromeleon.Common.Scheduler
{
	/// <summary>
	/// Read and write application specific settings.
	/// </summary>
	public class SettingsManager : INotifyPropertyChanged
	{
		#region Standard Trace Support
		private readonly static ILog s_Log = LogManager.GetLogger(typeof(SettingsManager));
		#endregion

		#region Configuration Files

		/// <summary>
		/// This name is both the file base name and the object name inside the stored XML, so Save
		/// and the loader must use the same value.
		/// </summary>
		private readonly static string s_ConfigurationKey = "SchedulerSettings";

		#endregion

		#region Private Data Members
		private readonly object m_Sync = new object();

		private readonly SchedulerSettings m_Settings;
		#endregion

		#region Public Events
		/// <summary>
		/// Occurs when an expiry policy is changed.
		/// </summary>
		public event PropertyChangedEventHandler PropertyChanged = delegate { };
		#endregion

		#region Constructors

		/// <summary>
		/// Initializes a new instance of the <see cref="SettingsManager"/> class.
		/// </summary>
		public SettingsManager()
		{
			lock (m_Sync)
			{
				try
				{
				    m_Settings = LoadFromSchedulerAppFolder();
					// Throwing here sends a settings file that loads but has an unusable expiry
					// down the same default path as a missing or unreadable file.
					if(m_Settings.AuditTrailExpiry == null || m_Settings.AuditTrailExpiry.Months == 0)
					{
                        throw new ArgumentOutOfRangeException("Invalid audit trail expiry");
					}
				}
				catch (Exception e)
				{
					s_Log.Error("Loading scheduler settings failed, using defaults instead", e);

				    m_Settings = LoadDefaultsFromAppConfig();
					// Overwrites the file with the defaults. A failure here is only logged by
					// Save, so construction still succeeds.
					Save(m_Settings);
				}
			}
		}
		#endregion

		#region Public Properties

        public SchedulerSettings CurrentSettings
        {
            get
            {
				SchedulerSettings schedulerSettings = null;
				lock (m_Sync)
				{
                    // Returns the result of Clone taken under the lock instead of m_Settings
                    // itself; the as cast gives null if Clone returns another type.
                    schedulerSettings = m_Settings.Clone() as SchedulerSettings;
				}
                return schedulerSettings;
            }
        }

		/// <summary>
		/// Get/Set the audit trail expiry.
		/// </summary>
		public AuditTrailExpiry AuditTrailExpiry
		{
			get
			{
				lock (m_Sync)
				{
					return m_Settings.AuditTrailExpiry;
				}
			}
			set
			{
				bool raise = false;
				lock (m_Sync)
				{
					if (m_Settings.AuditTrailExpiry != value)
					{
						// Change in the value
						m_Settings.AuditTrailExpiry = value;
						raise = true;
						Save(m_Settings);
					}
				}
				// The event is raised after the lock is released, so handlers run without holding
				// m_Sync.
				if (raise)
				{
					RaisePropertyChanged("AuditTrailExpiry");
				}
			}
		}

	    #endregion

		#region Private Methods

		private void RaisePropertyChanged(String property)
		{
			PropertyChanged(this, new PropertyChangedEventArgs(property));
		}

		private SchedulerSettings LoadFromSchedulerAppFolder()
		{
            SchedulerSettings settingsFromFile;

            DirectoryInfo directoryInfo = StorageHelper.GetDirectoryInfoRoot(false);
		    string filePath = Path.GetFullPath(directoryInfo.FullName) + Path.DirectorySeparatorChar +
		                      s_ConfigurationKey + ".settings";
            // FileMode.Open and FileShare.None make a missing or locked file throw, and the
            // constructor turns that into defaults.
            using (FileStream stream = new FileStream(filePath, FileMode.Open, FileAccess.Read, FileShare.None))
            using (BinaryReader binReader = new BinaryReader(stream, System.Text.Encoding.Unicode))
		    {
                stream.Seek(0, SeekOrigin.Begin);
                settingsFromFile = new SchedulerSettings();
		        // Save writes one length-prefixed UTF-16 string; only the first one is read. An
		        // empty file returns a new SchedulerSettings with nothing read into it.
		        while (stream.Position < stream.Length)
		        {
                    string serializedSchedulerSettings = binReader.ReadString();
		            var xmlDocument = new System.Xml.XmlDocument();
		            xmlDocument.LoadXml(serializedSchedulerSettings);

                    var reader = new CmDataReader(xmlDocument, null);
		            reader.Source.ReadObject(s_ConfigurationKey, settingsFromFile, true);
		            break;
		        }
		    }

            return settingsFromFile;
		}

		private static void Save(SchedulerSettings settings)
		{
			try
			{
                DirectoryInfo directoryInfo = StorageHelper.GetDirectoryInfoRoot(false);
			    string filePath = Path.GetFullPath(directoryInfo.FullName) + Path.DirectorySeparatorChar +
			                      s_ConfigurationKey + ".settings";
                // FileMode.Create truncates any earlier content, so the file holds the single
                // string that the loader expects.
                using (FileStream stream = new FileStream(filePath, FileMode.Create, FileAccess.Write, FileShare.None))
                using (BinaryWriter binWriter = new BinaryWriter(stream, System.Text.Encoding.Unicode))
                {
                    var writer = new CmDataWriter();
                    writer.Target.WriteObject(s_ConfigurationKey, settings);

                    string serializedSchedulerSettings = writer.XmlDocument.OuterXml;
                    binWriter.Write(serializedSchedulerSettings);
                }
			}
			catch (Exception e)
			{
                // Errors are logged and swallowed, so the setter keeps the new value in memory
                // even when writing to the file fails.
                s_Log.Error("Saving scheduler settings failed", e);
			}
		}

		private SchedulerSettings LoadDefaultsFromAppConfig()
		{
			// Only the expiry is set here; Default comes from the static import of Scheduler.
			SchedulerSettings settings = new SchedulerSettings
			{
				AuditTrailExpiry = new AuditTrailExpiry(Default.AuditTrailExpiryMonthsDefault),
			};

			return settings;
		}

		#endregion
	}
}
