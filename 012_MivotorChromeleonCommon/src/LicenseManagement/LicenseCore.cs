/*
 * Keeps a cached license state current by polling a WIBU dongle and the license file on disk from
 * a background thread. The constructor starts that thread. Each pass calls CollectLicenseData,
 * which runs PollDongle, reads the disk file with retries, validates it in CheckLicense and builds
 * a DongleLicenseInfo. If a newly seen dongle holds license text, PollDongle first moves that text
 * to disk. The loop swaps the cached value under m_CoreSync and raises LicenseChanged only after
 * the first result, which sets m_InitializedEvent for the blocking DongleLicenseInfo getter.
 * UpdateLicense validates a supplied license text and writes it to disk, where the next poll pass
 * picks it up.
 */
using System;
using System.Threading;
using System.Xml;
using log4net;
using WibuApiWrapper;
using WibuKey;
using System.Linq;


namespace Mivotor.Chromeleon.Common.LicenseManagement
{
	/// <summary>
	/// Single server instance
	/// </summary>
	class LicenseCore : ILicenseCore, IDisposable
	{
		private static readonly ILog s_Logger = LogManager.GetLogger(typeof (LicenseCore));
		/// <summary>
		/// Guards m_DongleLicenseInfo, which the polling thread replaces and the DongleLicenseInfo
		/// getter reads.
		/// </summary>
		private readonly object m_CoreSync = new object();
		private readonly WibuBox m_WibuBox = new WibuBox();
		private DongleLicenseInfo m_DongleLicenseInfo = new DongleLicenseInfo();
		private readonly AutoResetEvent m_PollLicenseExitEvent;
		/// <summary>
		/// Until this is set, the DongleLicenseInfo getter blocks. Dispose also sets it, so waiting
		/// readers are released and may then get the initial empty info from the field above.
		/// </summary>
		private readonly ManualResetEvent m_InitializedEvent;
		private readonly Thread m_PollLicenseThread;
		public const string PollingThreadName = "LicenseManager";

		/// <summary>
		/// Thread that that detects every 10 seconds if:
		/// 1) a dongle is connected or unplugged and
		/// 2) a different local license file is deployed eventually in the meantime
		/// 
		/// In both cases the <see cref="DongleLicenseInfo"/> will be updated.
		/// </summary>
		/// Note that "IsBackground" has to be set to true, 
		/// otherwise inside a surrounding .NET-AddIn there seem to be threading troubles
		/// after the surrounding .NET-AddIn has been unloaded in the middle 
		/// of this polling procedure and before the polling procedure has 
		/// been finished.
		public LicenseCore()
		{
			m_InitializedEvent = new ManualResetEvent( false );
			m_PollLicenseExitEvent = new AutoResetEvent( false );
			// Polling begins as soon as the object is constructed, not on first access.
			m_PollLicenseThread = new Thread( CheckForLocalLicense )
				{
					Name = PollingThreadName,
					IsBackground = true,
					Priority = ThreadPriority.BelowNormal,
				};
				
			m_PollLicenseThread.Start();

		}

		/// <summary>
		/// A disk read that returns IOError is tried up to 3 times, sleeping ReadRetrySleep (1000
		/// ms) after each failure, so a pass can take about 3 seconds longer.
		/// </summary>
		public const int MaxReadRetries = 3;
		public const int ReadRetrySleep = 1000;

		/// <summary>
		/// Holds state carried from one poll pass to the next on the polling thread: the last seen
		/// box serial, used to detect a newly plugged dongle, and whether the WIBU library can be
		/// used.
		/// </summary>
		private class CollectContext
		{
			public CollectContext()
			{
				BoxSerial = string.Empty;
				// PollDongle sets this to false after a DllNotFoundException. From then on
				// CollectLicenseData skips dongle polling for the rest of the thread's life.
				IsWibuInstalled = true;
			}

			public string BoxSerial { get; set; }
			public bool IsWibuInstalled { get; set; }
		} ;

		private void CheckForLocalLicense()
		{
			var context = new CollectContext();
			bool wasInitialized = false;
			do
			{
				bool changed = false;
				DongleLicenseInfo newInfo = null;
				try
				{
					newInfo = CollectLicenseData(context);
				}
				catch (ThreadAbortException)
				{
					s_Logger.Warn("Poll dongle thread aborted");
				}
				finally
				{
					// newInfo stays null when collection threw, so nothing is published for that
					// pass. After Dispose, results are dropped.
					if (!m_Disposed && newInfo != null)
					{
						lock (m_CoreSync)
						{
							// Comparing with Equals means unchanged polls publish nothing and
							// raise no event.
							if (!newInfo.Equals(m_DongleLicenseInfo))
							{
								m_DongleLicenseInfo = newInfo;
								changed = true;
							}
						}

						if (changed)
						{
							// The first published value only initializes the cache; only later
							// changes raise LicenseChanged.
							if (wasInitialized)
							{
								RaiseLicenseChanged(EventArgs.Empty);
							}
						}

						if (!wasInitialized)
						{
							wasInitialized = true;
							m_InitializedEvent.Set();
						}
					}
				}
			}
			while (!m_PollLicenseExitEvent.WaitOne(TimeSpan.FromSeconds(10), false));
		}

		private class DongleInfo
		{
			public DongleInfo()
			{
				IsDongleConnected = false;
				CmSerialNumber = 0L;
			}

			public DongleInfo(bool dongleConnected, long cmSerialNumber, string boxSerial)
			{
				IsDongleConnected = dongleConnected;
				CmSerialNumber = cmSerialNumber;
			}


			public bool IsDongleConnected { get; private set; }

			public long CmSerialNumber { get; private set; }
		}

		/// <summary>
		/// Reads both serials. A box serial that differs from the last pass counts as a newly seen
		/// dongle. For such a dongle with a CM serial above 100000, any license text stored on it
		/// is moved to disk. WibuKeyException and DllNotFoundException yield a disconnected
		/// DongleInfo; any other exception is rethrown.
		/// </summary>
		private DongleInfo PollDongle(CollectContext context)
		{
			DongleInfo result = null;
			try
			{
				s_Logger.Info("Poll for dongle");
				uint cmSerialNumber = m_WibuBox.GetCmSerialNumber();
				string boxSerial = m_WibuBox.GetBoxSerialNumber();
				// For example, a dongle that stays plugged in returns the same box serial on the
				// next pass, so its text is not read again.
				if (cmSerialNumber > 100000
					&& !string.Equals( boxSerial, context.BoxSerial ))
				{
					s_Logger.Info("Dongle changed");

					string licenseInfo = null;
					try
					{
						licenseInfo = m_WibuBox.GetLicenseInfo();
					}
					catch (WibuKeyException)
					{
						// Hardware bug for dongle XD_1.1
						// cannot setnor read text field from dongle because of an hardware error
						s_Logger.Error("Cannot read license info from the dongle, this might happen if an" +
						               " dongle with an old hardware revision has been used");
					}

					// Text that is empty or starts with a NUL character is treated as nothing
					// stored on the dongle.
					if (!string.IsNullOrEmpty(licenseInfo) && !licenseInfo.StartsWith("\x0"))
					{
						try
						{
							var helper = new LicenseFileHelper(licenseInfo);
							if (helper.LicenseMatchesCurrentProgramVersion)
							{
								if (helper.WriteToHd(cmSerialNumber))
								{
									s_Logger.Info("Dongle content written to the harddisk");

									// The dongle is cleared only after the disk write succeeded,
									// so a failed write leaves the text on the dongle.
									m_WibuBox.SetLicenseInfo(string.Empty);
									s_Logger.Info("Dongle content cleared");
								}
								else
								{
									s_Logger.Error("Cannot write the dongle info to the harddisk");
								}
							}
							else
							{
								s_Logger.Error("Cannot write the dongle to the harddisk, it"+
									" seems the current CM7 program version doesn't match");
							}
						}
						catch (LicenseFileException e)
						{
							s_Logger.Error("Invalid license file - perhaps invalid schema?", e);
						}
					}
				}
				// The box serial is recorded even when the transfer was skipped or failed, so the
				// same dongle is not processed again until it changes.
				context.BoxSerial = boxSerial;
				result = new DongleInfo(true, cmSerialNumber, boxSerial);
			}
			catch (Exception e)
			{
				// Clearing the remembered serial makes a reappearing dongle count as new, so its
				// stored text is checked again.
				context.BoxSerial = string.Empty;
				if (e is WibuKeyException
				    || e is DllNotFoundException)
				{
					
					// The default DongleInfo reports no dongle and CM serial 0, which also turns
					// off the serial match in CheckLicense.
					result = new DongleInfo();
					if (e is DllNotFoundException)
					{
						s_Logger.Warn("It seems the WIBU stuff is missing or corrupted. " +
							"Dongle checks will be skipped.", e);
						context.IsWibuInstalled = false;
					}
				}
				else
				{
					s_Logger.Error(e.Message);
					throw;
				}
			}

			return result;
		}

		/// <summary>
		/// Combines dongle state and the disk file into one DongleLicenseInfo. Features, expiry and
		/// XML are taken from the file only when CheckLicense returns None. With no dongle, the
		/// file must also be able to expire. Otherwise an empty FeatureSet and empty XML are used.
		/// </summary>
		private DongleLicenseInfo CollectLicenseData(CollectContext context)
		{
			DongleLicenseInfo result = null;

			IFeatureSet features = null;

			LicenseError licenseError = LicenseError.NoLicenseAvailable;
			LicenseFileHelper helper = null;
			DateTimeOffset? expirationDate = null;
			XmlDocument licenseDocument = null;
			var dongleInfo = context.IsWibuInstalled ? PollDongle(context) : new DongleInfo();
			long cmSerialNumber = dongleInfo.CmSerialNumber;
			for (int i = 1; i <= MaxReadRetries; i++)
			{
				// Only IOError triggers a retry. If no attempt produces a helper, licenseError
				// stays NoLicenseAvailable.
				if (LicenseFileHelper.ReadFromHd( cmSerialNumber, out helper ) != ReadResult.IOError)
				{
					break;
				}
				s_Logger.ErrorFormat( "Failed to read license file from harddisk - Retry: {0}", i );
				Thread.Sleep(ReadRetrySleep);
			}

			if (helper != null)
			{
				licenseError = CheckLicense(cmSerialNumber, helper);
				if (licenseError == LicenseError.None)
				{
					if (dongleInfo.IsDongleConnected)
					{
						licenseDocument = helper.LicenseDocument;
						expirationDate = helper.ExpirationDate;
						features = helper.GetFeatureSet();
					}
					else
					{
						// Without a dongle, only expiring licenses are accepted, and the reported
						// serial comes from the file. A non-expiring file keeps licenseError None
						// but grants no features.
						if (helper.CanExpire)
						{
							licenseDocument = helper.LicenseDocument;
							expirationDate = helper.ExpirationDate;
							cmSerialNumber = helper.SerialNumber;
							features = helper.GetFeatureSet();
						}
						else
						{
							s_Logger.Warn( "License file on harddisk but with no expiration date"+
							               " (only files with expiration date are allowed" + 
							               " if there is no dongle connected" );
						}
					}
				}
			}

			// Any accepted license with an expiration date puts the system in demo mode. No
			// license, or a non-expiring one, gives standard mode.
			LicenseMode mode = expirationDate != null ? LicenseMode.Demo : LicenseMode.Standard; 

			if (features == null)
			{
				features = new FeatureSet();
			}
			string licenseXml = licenseDocument != null ? licenseDocument.InnerXml : string.Empty;
			result = new DongleLicenseInfo(
				dongleInfo.IsDongleConnected, cmSerialNumber, expirationDate, licenseError, mode, features, licenseXml);

			return result;
		}

		protected virtual void RaiseLicenseChanged(EventArgs args)
		{
			// Copying the delegate first means a handler removed between the null check and the
			// call cannot cause a null invocation.
			var copy = LicenseChanged;
			if (copy != null)
			{
				copy( this, args );
			}
		}

		/// <summary>
		/// The order of checks decides which error is reported; for example, a corrupted and
		/// expired file yields LicenseCorrupted. A dongle serial of 0 skips the serial match, and
		/// expiry is compared against the current UTC time.
		/// </summary>
		private static LicenseError CheckLicense(long dongleCmSerialNumber, LicenseFileHelper helper)
		{
			LicenseError result;
			if (!helper.CheckSignature())
			{
				result = LicenseError.LicenseCorrupted;
			}
			else if (dongleCmSerialNumber > 0L && helper.SerialNumber != dongleCmSerialNumber)
			{
				result = LicenseError.InvalidSerialNumber;
			}
			else if ( helper.CanExpire && helper.ExpirationDate != null
				&& helper.ExpirationDate.Value < DateTime.UtcNow )
			{
				result = LicenseError.Expired;
			}
			else if (!helper.LicenseMatchesCurrentProgramVersion)
			{
				result = LicenseError.InvalidProgramVersion;
			}
			else
			{
				result = LicenseError.None;
			}
			return result;
		}

		#region ILicenseManager Members

		public event EventHandler LicenseChanged;

		/// <summary>
		/// Validates in order: non-empty text, signature, program version, then dongle serial. The
		/// serial must match a connected dongle; with no dongle, the file must carry an expiration
		/// date. The file is then written under serial 0. A WibuKeyException is treated as no
		/// dongle: an already parsed expiring file is still written under serial 0, otherwise
		/// DongleNotAvailable is returned. Early returns leave both the lock and the try block
		/// directly.
		/// </summary>
		public UpdateResult UpdateLicense( string licenseInfo )
		{
			UpdateResult result;
			lock( m_WibuBox )
			{
				long serialNumber = 0;
				LicenseFileHelper licenseFile = null;
				UpdateResult updateResult = UpdateResult.Successful;
				try
				{
					if (string.IsNullOrEmpty(licenseInfo))
					{
						return UpdateResult.EmptyLicense;
					}

					licenseFile = new LicenseFileHelper(licenseInfo);
					if (!licenseFile.CheckSignature())
					{
						return UpdateResult.LicenseTampered;
					}

					if ( !licenseFile.LicenseMatchesCurrentProgramVersion )
					{
						return UpdateResult.InvalidProgramVersion;
					}

					serialNumber = m_WibuBox.GetCmSerialNumber();
					if ( serialNumber > 0 )
					{
						if ( licenseFile.SerialNumber != serialNumber )
						{
							return UpdateResult.InvalidSerialNumber;
						}
					}
					else
					{
						serialNumber = 0;
						// no dongle is connected, then the license file must have an expiration date!
						if (licenseFile.ExpirationDate == null )
						{
							return UpdateResult.DongleNotAvailable;
						}
					}


					// The file is only stored here; the cached info changes on the next poll pass.
					if( !licenseFile.WriteToHd( serialNumber ) )
					{
						updateResult = UpdateResult.WriteError;
					}
				}
				catch (WibuKeyException)
				{
					updateResult = UpdateResult.DongleNotAvailable;
					if (licenseFile != null)
					{
						if (licenseFile.ExpirationDate != null )
						{
							serialNumber = 0;
							updateResult = !licenseFile.WriteToHd( serialNumber )
								               ? UpdateResult.WriteError
								               : UpdateResult.Successful;
						}
					}
				}
				catch ( LicenseFileException)
				{
					updateResult = UpdateResult.InvalidLicenseData;
				}
				catch ( Exception ex )
				{
					s_Logger.Error("Unknown update error", ex);
					updateResult = UpdateResult.UnknownError;
				}

				result = updateResult;
			}
			return result;
		}
		
		public DongleLicenseInfo DongleLicenseInfo
		{
			get
			{
				// Blocks until the first poll pass has published a result or Dispose has run.
				m_InitializedEvent.WaitOne();
				lock (m_CoreSync)
				{
					return m_DongleLicenseInfo;
				}
			}
		}

		#endregion

		#region Dispose

		public void Dispose()
		{
			Dispose( true );
			GC.SuppressFinalize( this );
		}

		bool m_Disposed;

		/// <summary>
		/// Setting the exit event makes the loop's WaitOne return true, so polling ends after the
		/// current pass. The thread is not joined. m_Disposed is read by the polling thread to drop
		/// late results.
		/// </summary>
		private void Dispose( bool disposing )
		{
			if( !m_Disposed )
			{
				if( disposing )
				{
					m_PollLicenseExitEvent.Set();
					m_InitializedEvent.Set();
				}
				m_Disposed = true;
			}
		}

		#endregion
	}
}
