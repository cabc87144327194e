namespace Mivotor.Chromeleon.UpdaterInstaller
{
	using System;
	using System.Collections.Generic;
	using System.IO;
	using System.Reflection;
	using System.Security;
	using System.Security.Cryptography;
	using System.Security.Cryptography.X509Certificates;
	using System.Xml.Serialization;

	using Mivotor.Chromeleon.InstallExeDriver;
	using Mivotor.Chromeleon.UpdaterInstaller.ResponseFile;
	using Mivotor.UpdaterInterfaces;

	/// <summary>
	/// Provides methods relating to the Chromeleon updater package installer.
	/// Supports:
	/// 1) retrieval of available installation options
	/// 2) accepting user-selected installation options, and
	/// starting the installer
	/// </summary>
	/// <remarks>
	/// <para><b><cref>FlexInstaller.InstallPackage</cref></b> spawns an instance of
	/// <i>Mivotor.Chromeleon.InstallExeDriver</i> as a detached process, and then immediately returns.</para>
	/// </remarks>
	public class FlexInstaller : IUpdaterInstaller
	{
		/// <summary>
		/// Initializes a new instance of <see cref="FlexInstaller"/> using default configuration.
		/// </summary>
		public FlexInstaller()
			: this(DefaultConfigurationFileName)
		{
		}

		/// <summary>Initializes a new instance of <see cref="FlexInstaller"/>.</summary>
		/// <param name="configFileName">Name of the configuration file to be read.</param>
		internal FlexInstaller(string configFileName)
		{
			// The signed configuration is loaded here, so a missing, unsigned or tampered file
			// makes construction fail and no instance exists to install from.
			try
			{
				AsymmetricAlgorithm signaturePublicKey = SignaturePublicKey;
				m_Configuration = FlexInstallerConfiguration.CreateFromSignedXmlFile(configFileName, signaturePublicKey);
			}
			catch (Exception ex)
			{
				m_Logger.ErrorFormat("Could not create update installer:\r\n{0}\r\n", ex);
				// Rethrowing with "throw ex" resets the stack trace; the logged message above
				// keeps the full original trace.
				throw ex;
			}
		}

		/// <summary> Gets the default configuration file name.</summary>
		internal static string DefaultConfigurationFileName
		{
			get
			{
				// CodeBase is a file URI with escaped characters, so the path is unescaped before
				// the extension is swapped, e.g. "C:/My%20Dir/X.dll" becomes "C:/My Dir/X.config".
				UriBuilder uri = new UriBuilder(Assembly.GetExecutingAssembly().CodeBase);
				return Path.ChangeExtension(Uri.UnescapeDataString(uri.Path), ".config");
			}
		}

		/// <summary> Gets the configuration public key.</summary>
		internal static AsymmetricAlgorithm SignaturePublicKey
		{
			get
			{
				// A new key object is built on every read, so each caller gets its own instance
				// holding only the public modulus and exponent.
				RSACryptoServiceProvider key = new RSACryptoServiceProvider();
				key.FromXmlString(s_ConfigurationSignaturePublicKey);
				return key;
			}
		}

		/// <summary>Gets/sets the location of the setup package drive.</summary>
		/// <remarks>For testing only.</remarks>
		internal string MappedDrive
		{
			get
			{
				// Falls back lazily to two folders above the installer folder when no drive was
				// supplied.
				if (m_MappedDrive == null)
				{
					m_MappedDrive = GetDefaultMappedDriveLocation();
				}

				return m_MappedDrive;
			}

			set
			{
				m_MappedDrive = value;
			}
		}

		#region IUpdaterInstaller Members

		/// <summary> Gets the product name.</summary>
		public string ProductName
		{
			get
			{
				// Reading the product name forces the secured-file check first, so an unverified
				// package throws here instead of showing a name.
				VerifyPackage();
				string productName = m_Configuration.ProductName;
				if (productName != null)
				{
					// Substitutes the Chromeleon product name for its token; a null configured
					// name is returned as null.
					productName = productName.Replace(FlexInstallerConfiguration.CmProductNameToken, m_Configuration.ChromeleonProductName);
				}

				return productName;
			}
		}

		/// <summary>
		/// Call <c>GetInstallationOptions</c> to obtain a list of available installation options,
		/// and display.
		/// </summary>
		/// <returns>An array of installation option strings to be displayed to the user.</returns>
		/// <exception cref="System.InvalidOperationException"/>
		/// <exception cref="System.UnauthorizedAccessException"/>
		public UpdaterInstallationOption[] GetInstallationOptions()
		{
			// Unlike ProductName, this does not run package verification.
			return m_Configuration.InstallationOptionsList.ToArray();
		}

		/// <summary>
		/// Installs the updatable package.
		/// </summary>
		/// <param name="mappedDrive">Mapped drive network location.</param>
		/// <param name="fullSetupRootFolder">Full path to setup.</param>
		/// <param name="selectedOptions">Options selected by the user, used to customize the install.</param>
		/// <returns><c>true</c> if install package started, else <c>false</c>.</returns>
		/// <exception cref="System.InvalidOperationException"/>
		/// <exception cref="System.ArgumentException"/>
		/// <exception cref="System.UnauthorizedAccessException"/>
		public bool InstallPackage(
			string mappedDrive,
			string fullSetupRootFolder,
			UpdaterInstallationOption[] selectedOptions)
		{
			// Option codes are combined with bitwise OR, so codes are expected to be distinct
			// bits; e.g. codes 1 and 4 give 5, and an empty selection gives 0.
			long installationOptionsBitfield = 0;
			Array.ForEach(selectedOptions, (UpdaterInstallationOption option) => { installationOptionsBitfield |= option.Code; });

			return InstallPackage(mappedDrive, fullSetupRootFolder, installationOptionsBitfield);
		}

		public bool InstallPackage(
			string mappedDrive,
			string fullSetupRootFolder,
			long selectedOptionsBitfield)
		{
			// Defaults: no domain means no domain tasks are written, and enhanced security is on
			// unless stated otherwise.
			string domain = null;
			string orgUnit = null;
			int? pollInterval = null;
			bool enhancedSecurity = true;
			bool instrumentServiceAuto = false;
			return InstallPackage(mappedDrive, fullSetupRootFolder, selectedOptionsBitfield, domain, orgUnit, pollInterval, enhancedSecurity, instrumentServiceAuto);
		}

		public bool InstallPackage(
			string mappedDrive,
			string fullSetupRootFolder,
			long selectedOptionsBitfield,
			string domain,
			string orgUnit,
			int? pollInterval,
			bool enhancedSecurity,
			bool instrumentServiceAuto)
		{
			m_Logger.InfoFormat("InstallPackage started");

			bool packageInstallerStarted = false;
			try
			{
				// The caller's drive replaces any cached one before the token expansion that reads
				// it.
				m_MappedDrive = mappedDrive;
				// Order matters: files are re-verified, then prerequisites, and only then are the
				// response file and driver configuration written, so a failed check leaves no temp
				// files behind.
				CheckSecuredFiles();
				CheckPrerequisites();
				CheckCreateResponseFile(selectedOptionsBitfield, domain, orgUnit, pollInterval, enhancedSecurity, instrumentServiceAuto);
				// Success here only means the detached process started; its result is not awaited.
				CheckStartInstallerProcess(fullSetupRootFolder);
				packageInstallerStarted = true;
			}
			catch (Exception ex)
			{
				m_Logger.ErrorFormat("Package installation failed:\r\n{0}", ex);
				// Failures are reported to the caller through the return value and an
				// "install.failure" file next to the setup folder, not by an exception.
				SetUpdaterStatusFailure(ex, fullSetupRootFolder);
			}

			if (packageInstallerStarted)
			{
				m_Logger.InfoFormat("Package installer started\r\n");
			}
			else
			{
				m_Logger.ErrorFormat("Package installer not started\r\n");
			}

			return packageInstallerStarted;
		}
		#endregion // IUpdaterInstaller Members

		#region Methods
		/// <summary>
		/// Verify <c>UpdatablePackage</c>.
		/// </summary>
		/// <exception cref="System.InvalidOperationException"/>
		/// <exception cref="System.UnauthorizedAccessException"/>
		private void VerifyPackage()
		{
			// Verification runs at most once per instance once it has succeeded; a failure leaves
			// the flag false so the next call retries.
			if (!m_PackageVerified)
			{
				// if verification fails attempting to continue could result in package corruption
				// thus, verification failures are handled by exiting the application and notifying the user
				try
				{
					m_Logger.InfoFormat("VerifyPackage started");
					CheckSecuredFiles();

					m_PackageVerified = true;
					m_Logger.InfoFormat("VerifyPackage completed successfully\r\n");
				}
				catch (Exception ex)
				{
					m_PackageVerified = false;
					m_Logger.ErrorFormat("VerifyPackage failed:\r\n{0}\r\n", ex);
					// Every verification failure is surfaced as an InvalidOperationException with
					// the cause as inner exception.
					throw new InvalidOperationException("UpdaterInstaller package verification failed", ex);
				}
			}
		}

		private string GetDefaultMappedDriveLocation()
		{
			// GetFullPath resolves relative paths against the process current directory, so it is
			// switched temporarily and restored; this is process-wide state and is not
			// thread-safe.
			string save = Environment.CurrentDirectory;
			Environment.CurrentDirectory = s_UpdaterInstallerFolder;
			string path = Path.GetFullPath("..\\..\\");
			Environment.CurrentDirectory = save;

			return path;
		}
		#region CheckSecuredFiles

		/// <summary>
		/// Checks that all configured paths to secured files are associated with a verified catalog
		/// or reside in a secure folder.  Also checks that the InstallExeDriver and installer program are secured files.
		/// </summary>
		/// <exception cref="System.InvalidOperationException"/>
		private void CheckSecuredFiles()
		{
			// Catalogs are collected first so that the finally block can dispose every one that
			// was opened, even when a later check throws.
			List<CatFile> catFileList = new List<CatFile>();
			try
			{
				PopulateCatFileList(catFileList);

				// the configured InstallExeDriver must also be included in the list of secured files, in the form ".\Mivotor.Chromeleon.InstallExeDriver.exe"
				string expectedDriverPath = @".\" + s_InstallExeDriverFileName;

				// the configured InstallProgramFileName must be a secured file, as a copy of it resides in the write-protected temp folder, and is executed
				//   as part of the install process (it could be replaced with something else by a rogue user)
				bool driverSecured = false;
				// Both flags must end up true; they are only set when the matching path appears in
				// the secured list, checked case-insensitively.
				bool programSecured = false;
				foreach (FlexInstallerConfiguration.SecuredFile securedFile in m_Configuration.SecuredFilesList)
				{
					string securedFilePath = securedFile.Path;
					// Paths under %windir%\system32 skip the catalog lookup entirely.
					if (IsSecureLocation(securedFilePath))
					{
						m_Logger.InfoFormat("Verified secure location for file \"{0}\"", securedFilePath);
					}
					else
					{
						bool fileExistsInCatalog = false;
						// Catalog lookup uses the fully resolved path, while the driver and
						// program comparisons below use the path as configured.
						string resolvedSecuredFilePath = ResolveSecuredFilePath(securedFilePath);
						foreach (CatFile catFile in catFileList)
						{
							string location;
							if (catFile.ContainsFile(resolvedSecuredFilePath, out location))
							{
								fileExistsInCatalog = true;
								break;
							}
						}

						if (fileExistsInCatalog)
						{
							m_Logger.InfoFormat("Verified security catalog entry for file \"{0}\"", resolvedSecuredFilePath);
						}
						else
						{
							string message = string.Format("Secured file \"{0}\" not found in security catalog", securedFilePath);
							m_Logger.ErrorFormat(message);
							throw new InvalidOperationException(message);
						}
					}

					// The driver must be listed exactly as ".\" plus its file name; any other
					// spelling of the same file does not count.
					if (string.Compare(expectedDriverPath, securedFilePath, true) == 0)
					{
						driverSecured = true;
						m_Logger.InfoFormat("Verified that InstallExeDriver is a secured file");
					}
					else if (string.Compare(m_Configuration.ProgramName, securedFilePath, true) == 0)
					{
						programSecured = true;
						m_Logger.InfoFormat("Verified that installer program is a secured file");
					}
				}

				// check the flag after all configured paths are examined
				if (!driverSecured)
				{
					string message = string.Format("{0} must be defined as a secured file", s_InstallExeDriverFileName);
					m_Logger.ErrorFormat(message);
					throw new InvalidOperationException(message);
				}

				if (!programSecured)
				{
					string message = string.Format("Program {0} must be defined as a secured file", m_Configuration.ProgramName);
					m_Logger.ErrorFormat(message);
					throw new InvalidOperationException(message);
				}
			}
			finally
			{
				foreach (CatFile catFile in catFileList)
				{
					catFile.Dispose();
				}
			}
		}

		/// <summary>Populates a list of catalog files found in the installer folder.</summary>
		/// <param name="catFileList">An empty list to be populated with the installer folder catalogs.</param>
		private void PopulateCatFileList(List<CatFile> catFileList)
		{
			// Every *.cat file in the installer folder must verify; one failing catalog aborts the
			// whole check.
			string[] catFilePathList = Directory.GetFiles(s_UpdaterInstallerFolder, "*.cat");
			// verify all catalog files against the issuer certificate
			X509Certificate2 issuer2019 = GetBrimerelTdsIssuerCertificate();
			foreach (string path in catFilePathList)
			{
				// The signature is verified before the catalog is opened, so no entry is read from
				// an unverified catalog.
				CatFile.VerifySignature(path, issuer2019);

				CatFile catFile = new CatFile(path);
				catFileList.Add(catFile);
			}
		}

		/// <summary> Returns the issuer certificate embedded as a resource, used to verify the catalog file signatures.</summary>
		/// <returns>The issuer certificate.</returns>
		private static X509Certificate2 GetBrimerelTdsIssuerCertificate()
		{
			string manifestName = "Mivotor.Chromeleon.UpdaterInstaller.BrimerelTDSProductionPCA2019.cer";

			// The resource name must match the embedded file name including its namespace prefix.
			using (Stream stream = Assembly.GetExecutingAssembly().GetManifestResourceStream(manifestName))
			{
				using (MemoryStream memoryStream = new MemoryStream())
				{
					stream.CopyTo(memoryStream);
					return new X509Certificate2(memoryStream.ToArray());
				}
			}
		}

		/// <summary>Tests whether the file path is considered a secure location.</summary>
		/// <param name="filePath">File path.</param>
		/// <returns>True iff the file path is considered a secured location.</returns>
		private bool IsSecureLocation(string filePath)
		{
			string secureLocation = "%windir%\\system32";
			// This is a plain prefix test on the unexpanded string, so only paths written
			// literally with the %windir% token match.
			return filePath.StartsWith(secureLocation, StringComparison.InvariantCultureIgnoreCase);
		}

		/// <summary>
		/// Resolves a configured secure file path to a fully qualified path and filename.
		/// </summary>
		/// <param name="securedFilePath">Full or partial path to secured file.</param>
		/// <returns>Fully qualified file path.</returns>
		/// <remarks>
		/// Expands program and environment variable tokens and translates relative paths (e.g. "..\Filename.exe")
		/// relative to the updater installer folder.
		/// </remarks>
		private string ResolveSecuredFilePath(string securedFilePath)
		{
			// Tokens are expanded first so that environment variables and the mapped drive become
			// absolute before relative resolution.
			string expandedFilePath = ExpandProgramTokens(securedFilePath);

			string save = Environment.CurrentDirectory;
			Environment.CurrentDirectory = s_UpdaterInstallerFolder;
			string path = Path.GetFullPath(expandedFilePath);
			Environment.CurrentDirectory = save;

			return path;
		}
		#endregion CheckSecuredFiles

		#region CheckPrerequisites
		/// <summary>
		/// Check the prerequisites against which allow the update-installation to continue or not.
		/// </summary>
		/// <exception cref="System.InvalidOperationException"/> if the prerequisite is not matched
		private void CheckPrerequisites()
		{
			if (!m_Configuration.ComputerMatchesRequiredType)
			{
				// A dedicated message is used when the required type is TwoFourSeven; every other
				// mismatch shares a generic one.
				if (m_Configuration.RequiredComputerType == FlexInstallerConfiguration.ComputerType.TwoFourSeven)
				{
					throw new InvalidOperationException("The update is only supported on 247ICs");
				}
				else
				{
					throw new InvalidOperationException("The update is not supported on this computer type");
				}
			}

			if (!m_Configuration.OsMatchesRequiredArchitecture)
			{
				throw new InvalidOperationException("The update is not supported on this processor architecture");
			}

			if (!m_Configuration.OsVersionExceedsMinimum)
			{
				throw new InvalidOperationException("The update is not supported on this version of Windows");
			}
		}
		#endregion CheckPrerequisites

		#region CheckCreateResponseFile

		/// <summary>
		/// Checks to see if the install program requires a response file, and if so, creates one and writes
		/// its filename some membere variables for substituion in other configured string settings.
		/// </summary>
		/// <param name="selectedOptionsBitmap">Options selected by the user.</param>
		/// <exception cref="System.InvalidOperationException"/>
		/// <exception cref="System.ArgumentException"/>
		/// <exception cref="System.UnauthorizedAccessException"/>
		private void CheckCreateResponseFile(long selectedOptionsBitmap, string domain, string orgUnit, int? pollInterval, bool enhancedSecurity, bool instrumentServiceAuto)
		{
			// When no response file is required, m_ResponseFileName stays null and later token
			// expansion uses that value.
			if (m_Configuration.ChromeleonResponseFileIsRequired)
			{
				try
				{
					m_ResponseFileName = CreateResponseFile(selectedOptionsBitmap, domain, orgUnit, pollInterval, enhancedSecurity, instrumentServiceAuto);
				}
				catch (Exception ex)
				{
					// Any failure, including file I/O, is wrapped so the caller sees one exception
					// type.
					throw new InvalidOperationException("Could not create Chromeleon installer response file", ex);
				}
			}
		}

		/// <summary>
		/// Creates the response file prior to installation.
		/// </summary>
		/// <param name="selectedOptionsBitmap">Options selected by the user.</param>
		/// <returns>The fully qualified response file name.</returns>
		private string CreateResponseFile(long selectedOptionsBitmap, string domain = null, string orgUnit = null, int? pollInterval = null, bool enhancedSecurity = true, bool instrumentServiceAuto = false)
		{
			string responseContent = CreateResponseContent(selectedOptionsBitmap, domain, orgUnit, pollInterval, enhancedSecurity, instrumentServiceAuto);

			// Write the response content to a temp file
			string tempFile = Path.GetTempFileName();
			// The file is written as UTF-16, the encoding of System.Text.Encoding.Unicode.
			using (StreamWriter sw = new StreamWriter(tempFile, false, System.Text.Encoding.Unicode))
			{
				sw.Write(responseContent);
			}

			return tempFile;
		}

		/// <summary>
		/// Author an install program response file.
		/// </summary>
		/// <param name="selectedOptionsBitmap">Options selected by the user.</param>
		/// <returns>A string with the response file content.</returns>
		private string CreateResponseContent(long selectedOptionsBitmap, string domain = null, string orgUnit = null, int? pollInterval = null, bool enhancedSecurity = true, bool instrumentServiceAuto = false)
		{
			ResponseFile.ResponseFile responseFile = new ResponseFile.ResponseFile();

			List<Component> componentList = new List<Component>();
			foreach (var option in GetInstallationOptions())
			{
				// Every available option is written, marked "Present" when any of its bits is in
				// the selection and "Absent" otherwise, so the installer gets an explicit state
				// for each component.
				bool componentRequested = (option.Code & selectedOptionsBitmap) != 0;
				componentList.Add(new Component() { Name = option.Identifier, RequestState = componentRequested ? "Present" : "Absent" });
			}

			responseFile.Components = componentList.ToArray();

			List<Task> taskList = new List<Task>();

			// The organizational unit, polling interval and security setting are only written when
			// a domain is given; without a domain they are ignored.
			if (domain != null)
			{
				taskList.Add(new Task() { Name = "Domain", Value = domain });

				if (orgUnit != null)
				{
					taskList.Add(new Task() { Name = "OrgUnit", Value = orgUnit });
				}

				if (pollInterval == null)
				{
					// With a domain but no interval, 20 is written.
					pollInterval = 20;
				}
				taskList.Add(new Task() { Name = "DiscoveryUpdatePollingInterval", Value = pollInterval.ToString() });

				taskList.Add(new Task() { Name = "RequireEnhancedConnectionSecurity", Value = enhancedSecurity.ToString()});
			}

			// optionally configure the instrument service to start automatically and start it
			if (instrumentServiceAuto)
			{
				taskList.Add(new Task() { Name = "SetInstrumentServiceStartType", Value = "Automatic" });
				taskList.Add(new Task() { Name = "StartInstrumentService", Value = "True" });
			}

			responseFile.ConfigurationTasks = taskList.ToArray();

			// serialize the response file to XML
			XmlSerializer serializer = new XmlSerializer(typeof(ResponseFile.ResponseFile));
			using (StringWriter stringWriter = new StringWriter())
			{
				XmlSerializerNamespaces xmlNamespaces = new XmlSerializerNamespaces();
				// An empty prefix mapping stops the serializer from adding the default xsi and xsd
				// namespace declarations.
				xmlNamespaces.Add(string.Empty, string.Empty);
				serializer.Serialize(stringWriter, responseFile, xmlNamespaces);
				return stringWriter.ToString();
			}
		}
		#endregion CheckCreateResponseFile

		#region CheckStartInstallerProcess
		/// <summary>
		/// Spawn an InstallExeDriver process.
		/// </summary>
		/// <param name="fullSetupRootFolder">FullSetupRootFolder.</param>
		/// <exception cref="System.InvalidOperationException"/>
		private void CheckStartInstallerProcess(string fullSetupRootFolder)
		{
			try
			{
				// The driver configuration is written before spawning because its file name is the
				// only thing passed on the command line.
				string driverConfigurationFileName = CreateDriverConfigurationFile(fullSetupRootFolder);
				SpawnInstallExeDriver(driverConfigurationFileName);
			}
			catch (Exception ex)
			{
				throw new InvalidOperationException("Could not start installer process", ex);
			}
		}

		/// <summary>
		/// Spawns the detached package install process.
		/// </summary>
		/// <param name="driverConfigurationFileName">Driver configuration file name.</param>
		private void SpawnInstallExeDriver(string driverConfigurationFileName)
		{
			string installExeDriverFullPath = Path.Combine(s_UpdaterInstallerFolder, s_InstallExeDriverFileName);
			System.Diagnostics.Process spawnedHost = new System.Diagnostics.Process();
			spawnedHost.StartInfo.FileName = installExeDriverFullPath;
			spawnedHost.StartInfo.WorkingDirectory = s_UpdaterInstallerFolder;

			// command-line argument is configuration file name
			spawnedHost.StartInfo.Arguments = string.Format("\"{0}\" 0", driverConfigurationFileName);
			m_Logger.InfoFormat("Spawning installer driver: {0}\n.. with arguments: {1}\n.. in working directory: {2}", spawnedHost.StartInfo.FileName, spawnedHost.StartInfo.Arguments, spawnedHost.StartInfo.WorkingDirectory);

			spawnedHost.Start();
		}

		/// <summary>
		/// Create the driver configuration file communicating install package and installer program settings.
		/// The configuration file will be an encrypted binary temporary file.
		/// </summary>
		/// <param name="fullSetupRootFolder">Full path to setup.</param>
		/// <returns>The driver configuration file name.</returns>
		private string CreateDriverConfigurationFile(string fullSetupRootFolder)
		{
			DriverConfiguration driverConfiguration = new DriverConfiguration();
			driverConfiguration.MappedDrive = MappedDrive;
			driverConfiguration.UpdateRootFolder = fullSetupRootFolder;
			// Program fields are expanded here, after the response file exists, so the response
			// file token resolves to the real temp path.
			driverConfiguration.ProgramFileName = ExpandProgramTokens(m_Configuration.ProgramName);
			driverConfiguration.ProgramArguments = ExpandProgramTokens(m_Configuration.ProgramArguments);
			driverConfiguration.ProgramWorkingFolder = ExpandProgramTokens(m_Configuration.ProgramWorkingFolder);
			driverConfiguration.ChromeleonServiceManagementIsRequired = m_Configuration.ChromeleonServiceManagementIsRequired;

			driverConfiguration.ExitCodeResponseList = m_Configuration.ExitCodeResponseList;

			// GetTempFileName creates an empty file, which is then overwritten with the encrypted
			// content.
			string driverConfigurationFileName = Path.GetTempFileName();
			driverConfiguration.SaveToEncryptedBinaryFile(driverConfigurationFileName);

			return driverConfigurationFileName;
		}

		/// <summary>
		/// Expands tokens in program value strings.
		/// </summary>
		/// <param name="stringToExpand">String with token to expand.</param>
		/// <returns>Expanded stringToExpand.</returns>
		private string ExpandProgramTokens(string stringToExpand)
		{
			string expandedString = null;
			if (stringToExpand != null)
			{
				// replace the Chromeleon response file location token with the temp file location
				expandedString = stringToExpand.Replace(FlexInstallerConfiguration.CmResponseFileToken, m_ResponseFileName);

				// replace the update mapped drive with the actual mapped drive
				expandedString = expandedString.Replace(FlexInstallerConfiguration.CmUpdateMappedDriveToken, MappedDrive);

				// expand any other environment variable tokens
				expandedString = Environment.ExpandEnvironmentVariables(expandedString);
			}

			return expandedString;
		}
		#endregion CheckStartInstallerProcess

		#region Error Handling
		/// <summary>
		/// Sets the updater status failure.
		/// </summary>
		/// <param name="ex">Exception to be handled.</param>
		/// <param name="fullSetupFolderPath">Full setup folder path.</param>
		private void SetUpdaterStatusFailure(Exception ex, string fullSetupFolderPath)
		{
			// The failure file goes into the parent of the setup folder; the setup folder must
			// therefore have a parent.
			string failureFilePath = Path.Combine(System.IO.Directory.GetParent(fullSetupFolderPath).FullName, "install.failure");
			string failureMessage = string.Format("Package installation failed: {0}", ex.Message);
			File.WriteAllText(failureFilePath, failureMessage);
		}
		#endregion
		#endregion  // Methods

		#region Member variables
		/// <summary>
		/// The configuration.
		/// </summary>
		private readonly FlexInstallerConfiguration m_Configuration;

		/// <summary>
		/// Name of the response file, if required.
		/// </summary>
		private string m_ResponseFileName;

		/// <summary>
		/// Mapped (network) drive letter.
		/// </summary>
		private string m_MappedDrive;

		/// <summary>
		/// Whether the files have been verified.
		/// </summary>
		private bool m_PackageVerified;
		#endregion  // Member variables

		#region Static fields
		/// <summary> Public key used to verify configuration file.</summary>
		private static readonly string s_ConfigurationSignaturePublicKey = @"<RSAKeyValue>
    <Modulus>t6IxWSE1lLL5sWW/V3iJqGNh4wcwJKty8CW7Gv1tmcNYx/2zuL+Z4hCsSJiJvJ6p3z6iHrntlTLo3MIb08zUo2FtYysZjSJf0t1GLjG41sQXFvdrYF7NUNcApLVM8JKwNqGNKKOJBonWpR63fly9ElPgTUdYObeHiUoIFNR1C50=</Modulus>
    <Exponent>AQAB</Exponent>
  </RSAKeyValue>";
		/// <summary>Updater installer folder location.</summary>
		private static readonly string s_UpdaterInstallerFolder = Uri.UnescapeDataString(Path.GetDirectoryName(Path.GetFullPath(
				new Uri(Assembly.GetExecutingAssembly().CodeBase).AbsolutePath)) ?? string.Empty);
		/// <summary>InstallExeDriver executable file name.</summary>
		private static readonly String s_InstallExeDriverFileName = "Mivotor.Chromeleon.InstallExeDriver.exe";
		/// <summary> Logger instance used for logging.</summary>
		private readonly SimpleLogger m_Logger = new SimpleLogger("UpdaterInstaller");	
		#endregion  // Static fields
	}
}
