/*
 * Exercises the installer over configurations built in memory, reaching private fields and methods
 * through reflection. NewInstaller skips the constructor and sets only the configuration and the
 * logger, so a test must set any other field its method reads, as the driver configuration test
 * does for the response file name and mapped drive. The cases cover signature refusal at
 * construction, refusal of installs whose files are not secured, response file content, the
 * encrypted driver configuration and host prerequisites.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.Serialization;
using System.Security.Cryptography;
using System.Xml.Serialization;
using Mivotor.Chromeleon.InstallExeDriver;
using Xunit;

namespace Mivotor.Chromeleon.UpdaterInstaller.Tests
{
    public class FlexInstallerTests
    {
        /// <summary>
        /// Instance with NonPublic matches the private fields and methods used below, as well as
        /// the non-public constructor.
        /// </summary>
        private const BindingFlags Members = BindingFlags.Instance | BindingFlags.NonPublic;
        private const string Driver = @".\Mivotor.Chromeleon.InstallExeDriver.exe";

        // The constructor accepts only a configuration signed with the updater's own key, which
        // tests do not hold; an installer over a test configuration is therefore set up directly.
        private static FlexInstaller NewInstaller(FlexInstallerConfiguration configuration)
        {
            // GetUninitializedObject runs no constructor, so every field starts at its default
            // value until set below.
            var installer = (FlexInstaller)FormatterServices.GetUninitializedObject(typeof(FlexInstaller));
            typeof(FlexInstaller).GetField("m_Configuration", Members).SetValue(installer, configuration);
            typeof(FlexInstaller).GetField("m_Logger", Members).SetValue(installer, new SimpleLogger("UpdaterInstallerTests"));
            return installer;
        }

        private static object Call(FlexInstaller installer, string method, params object[] args)
        {
            // Exceptions thrown inside the method arrive wrapped in TargetInvocationException, and
            // the arguments must match the parameter types exactly.
            return typeof(FlexInstaller).GetMethod(method, Members).Invoke(installer, args);
        }

        [Fact]
        public void ConfigurationNotSignedWithUpdaterKeyIsRefused()
        {
            // Signed with a fresh 1024-bit key rather than the updater's own key.
            string path = SignedConfigurationTests.SaveSigned(SignedConfigurationTests.MakeConfiguration(Driver), new RSACryptoServiceProvider(1024));

            // Because reflection invokes the constructor, its exception arrives as the inner
            // exception.
            var ex = Assert.Throws<TargetInvocationException>(() => Activator.CreateInstance(typeof(FlexInstaller), Members, null, new object[] { path }, null));
            Assert.Equal("Configuration file signature is not valid", ex.InnerException.Message);
        }

        [Fact]
        public void InstallIsRefusedUnlessDriverAndProgramAreSecured()
        {
            // A unique temporary folder per run; the failure file sits in the parent of setup.
            string setupRoot = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"), "setup");
            Directory.CreateDirectory(setupRoot);
            string failureFile = Path.Combine(Path.GetDirectoryName(setupRoot), "install.failure");
            var installer = NewInstaller(SignedConfigurationTests.MakeConfiguration(Driver, @".\setup.exe"));

            // Installation returns false instead of throwing, and the reason is written to
            // install.failure beside the setup folder.
            Assert.False(installer.InstallPackage("Z:", setupRoot, installer.GetInstallationOptions()));
            Assert.Equal("Package installation failed: Secured file \"" + Driver + "\" not found in security catalog", File.ReadAllText(failureFile));
            // After the failed install, reading ProductName throws.
            Assert.Throws<InvalidOperationException>(() => installer.ProductName);

            // A file under %windir%\system32 needs no catalogue, but the driver must still be listed.
            var configuration = SignedConfigurationTests.MakeConfiguration(@"%windir%\system32\msiexec.exe");
            // The driver and the program both lie under system32, so no catalogue is needed, yet
            // the check still demands that the installer's driver be declared as a secured file.
            configuration.ProgramName = @"%windir%\system32\msiexec.exe";
            Assert.False(NewInstaller(configuration).InstallPackage("Z:", setupRoot, 0));
            Assert.Contains("Mivotor.Chromeleon.InstallExeDriver.exe must be defined as a secured file", File.ReadAllText(failureFile));
        }

        [Fact]
        public void ResponseFileStatesEveryOptionAndTheDomainTasks()
        {
            var installer = NewInstaller(SignedConfigurationTests.MakeConfiguration(Driver));

            string path = (string)Call(installer, "CreateResponseFile", 5L, "lab.local", null, null, false, true);
            ResponseFile.ResponseFile read;
            using (var reader = new StreamReader(path))
            {
                read = (ResponseFile.ResponseFile)new XmlSerializer(typeof(ResponseFile.ResponseFile)).Deserialize(reader);
            }

            // The option mask 5 is binary 101: bits 0 and 2 are set, matching Client and Docs
            // present and Server absent.
            Assert.Equal(new[] { "Client=Present", "Server=Absent", "Docs=Present" }, read.Components.Select(c => c.Name + "=" + c.RequestState));
            Assert.Equal(new[] { "Domain=lab.local", "DiscoveryUpdatePollingInterval=20", "RequireEnhancedConnectionSecurity=False",
                                 "SetInstrumentServiceStartType=Automatic", "StartInstrumentService=True" },
                         read.ConfigurationTasks.Select(t => t.Name + "=" + t.Value));

            // Without a domain the domain settings are dropped.
            string content = (string)Call(installer, "CreateResponseContent", 0L, null, "OU", 5, true, false);
            // With mask 0 and no domain, no Task element is written, and Client, bit 0, comes out
            // Absent.
            Assert.DoesNotContain("<Task ", content);
            Assert.Contains("<Component Name=\"Client\" RequestState=\"Absent\" />", content);
        }

        [Fact]
        public void DriverConfigurationFileCarriesExpandedProgramSettings()
        {
            var installer = NewInstaller(SignedConfigurationTests.MakeConfiguration(Driver));
            // CreateDriverConfigurationFile reads these fields, which NewInstaller leaves unset.
            typeof(FlexInstaller).GetField("m_ResponseFileName", Members).SetValue(installer, "/tmp/response.xml");
            typeof(FlexInstaller).GetField("m_MappedDrive", Members).SetValue(installer, "Z:");

            string path = (string)Call(installer, "CreateDriverConfigurationFile", "/tmp/updates/setup");
            var read = DriverConfiguration.CreateFromEncryptedBinaryFile(path);

            // The program arguments name the response file in quotes, followed by the mapped
            // drive.
            Assert.Equal("/r \"/tmp/response.xml\" /d Z:", read.ProgramArguments);
            Assert.Equal("/tmp/updates/setup", read.UpdateRootFolder);
            ExitCodeResponse response;
            // Exit code 3010 maps to a success that needs a reboot and returns true; 1603 returns
            // false with Failure.
            Assert.True(read.GetExitCodeResponse(3010, out response));
            Assert.Equal(ExitCodeResponse.RebootSuccess, response);
            Assert.False(read.GetExitCodeResponse(1603, out response));
            Assert.Equal(ExitCodeResponse.Failure, response);

            // The file is encrypted: neither plain XML reading nor a changed byte gets through.
            Assert.DoesNotContain("ProgramArguments", File.ReadAllText(path));
            byte[] bytes = File.ReadAllBytes(path);
            // Flipping the lowest bit of a middle byte makes reading the file fail with a
            // CryptographicException.
            bytes[bytes.Length / 2] ^= 0x01;
            File.WriteAllBytes(path, bytes);
            Assert.ThrowsAny<CryptographicException>(() => DriverConfiguration.CreateFromEncryptedBinaryFile(path));
        }

        [Fact]
        public void PrerequisitesFollowHostVersionArchitectureAndType()
        {
            var configuration = new FlexInstallerConfiguration();
            Version os = Environment.OSVersion.Version;

            configuration.MinimumOsVersionMajor = os.Major;
            configuration.MinimumOsVersionMinor = os.Minor;
            // The check is strictly greater: a minimum equal to the host's own version gives
            // false, and one major version lower gives true.
            Assert.False(configuration.OsVersionExceedsMinimum);
            configuration.MinimumOsVersionMajor = os.Major - 1;
            Assert.True(configuration.OsVersionExceedsMinimum);

            // The architecture opposite to the host's is chosen, so the match fails on both 32-bit
            // and 64-bit hosts.
            configuration.RequiredArchitecture = Environment.Is64BitOperatingSystem ? FlexInstallerConfiguration.Architecture.x86 : FlexInstallerConfiguration.Architecture.x64;
            Assert.False(configuration.OsMatchesRequiredArchitecture);
            configuration.RequiredArchitecture = FlexInstallerConfiguration.Architecture.Any;
            Assert.True(configuration.OsMatchesRequiredArchitecture);

            // A new configuration accepts the test machine's computer type, while TwoFourSeven
            // does not match it.
            Assert.True(configuration.ComputerMatchesRequiredType);
            configuration.RequiredComputerType = FlexInstallerConfiguration.ComputerType.TwoFourSeven;
            Assert.False(configuration.ComputerMatchesRequiredType);
        }
    }
}
