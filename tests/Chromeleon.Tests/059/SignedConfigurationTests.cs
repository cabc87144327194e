/*
 * Writes an installer configuration to a signed XML file and checks that reading it back needs the
 * signing key and an intact, still-signed file. MakeConfiguration builds a configuration with
 * fixed options and exit-code mappings, plus one secured-file entry per path given. SaveSigned
 * saves the configuration to a temp file and then signs that same file in place, so saving must
 * come first. Both tests use the one static key to sign and verify, and the refusal test generates
 * a second key to stand in as the wrong one.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Security.Cryptography;
using Mivotor.Chromeleon.InstallExeDriver;
using Mivotor.UpdaterInterfaces;
using Xunit;

namespace Mivotor.Chromeleon.UpdaterInstaller.Tests
{
    public class SignedConfigurationTests
    {
        /// <summary>
        /// Shared by both tests as the key that signs and verifies.
        /// </summary>
        private static readonly RSA s_Key = new RSACryptoServiceProvider(1024);

        internal static FlexInstallerConfiguration MakeConfiguration(params string[] securedFiles)
        {
            return new FlexInstallerConfiguration
            {
                ProductName = "Update for %CmProductName%",
                RequiredComputerType = FlexInstallerConfiguration.ComputerType.TwoFourSeven,
                ChromeleonResponseFileIsRequired = true,
                ProgramName = @".\setup.exe",
                ProgramArguments = "/r \"%CmResponseFile%\" /d %CmUpdateMappedDrive%",
                InstallationOptionsList = new List<UpdaterInstallationOption>
                {
                    new UpdaterInstallationOption { Identifier = "Client", Code = 1 },
                    new UpdaterInstallationOption { Identifier = "Server", Code = 2 },
                    new UpdaterInstallationOption { Identifier = "Docs", Code = 4 },
                },
                ExitCodeResponseList = new List<ExitCodeResponseMapping>
                {
                    new ExitCodeResponseMapping { ExitCode = 0, Response = ExitCodeResponse.Success },
                    new ExitCodeResponseMapping { ExitCode = 3010, Response = ExitCodeResponse.RebootSuccess },
                },
                SecuredFilesList = securedFiles.Select(p => new FlexInstallerConfiguration.SecuredFile { Path = p }).ToList(),
            };
        }

        internal static string SaveSigned(FlexInstallerConfiguration configuration, RSA key)
        {
            // GetTempFileName creates an empty file with a unique name, which the save below
            // overwrites.
            string path = Path.GetTempFileName();
            configuration.SaveToXmlFile(path);
            // This must follow the save, because it signs whatever the file at this path holds at
            // that moment.
            FlexInstallerConfiguration.SignXmlFile(path, key);
            return path;
        }

        [Fact]
        public void SignedConfigurationReadsBackWithItsKey()
        {
            // Many entries make the indented file longer than its signed, compact rewrite.
            var files = Enumerable.Range(0, 60).Select(i => @".\file" + i + ".dll").ToArray();
            string path = SaveSigned(MakeConfiguration(files), s_Key);

            var read = FlexInstallerConfiguration.CreateFromSignedXmlFile(path, s_Key);

            // The computer type is checked on the raw file text, where it is written as 247IC,
            // rather than on the parsed object.
            Assert.Contains(">247IC<", File.ReadAllText(path));
            Assert.Equal(FlexInstallerConfiguration.ComputerType.TwoFourSeven, read.RequiredComputerType);
            Assert.Equal(new[] { "Client", "Server", "Docs" }, read.InstallationOptionsList.Select(o => o.Identifier));
            Assert.Equal(4, read.InstallationOptionsList[2].Code);
            Assert.Equal(ExitCodeResponse.RebootSuccess, read.ExitCodeResponseList[1].Response);
            // Index 59 is the last of the 60 generated entries, so this shows that no entry was
            // lost when signing rewrote the file.
            Assert.Equal(@".\file59.dll", read.SecuredFilesList[59].Path);
        }

        [Fact]
        public void UnsignedTamperedOrForeignConfigurationIsRefused()
        {
            string path = SaveSigned(MakeConfiguration(@".\a.dll"), s_Key);
            var foreignKey = new RSACryptoServiceProvider(1024);

            // A key that did not sign the file fails verification, and the message identifies a
            // bad signature.
            var ex = Assert.Throws<ArgumentException>(() => FlexInstallerConfiguration.CreateFromSignedXmlFile(path, foreignKey));
            Assert.Equal("Configuration file signature is not valid", ex.Message);

            // Changing one path after signing makes the content differ from what was signed. Only
            // the exception type is checked here.
            File.WriteAllText(path, File.ReadAllText(path).Replace(@".\a.dll", @".\b.dll"));
            Assert.Throws<ArgumentException>(() => FlexInstallerConfiguration.CreateFromSignedXmlFile(path, s_Key));

            // With the signature stripped, the reader throws a different message, so unsigned
            // files and badly signed files can be told apart.
            FlexInstallerConfiguration.UnsignXmlFile(path);
            ex = Assert.Throws<ArgumentException>(() => FlexInstallerConfiguration.CreateFromSignedXmlFile(path, s_Key));
            Assert.Equal("Configuration file is not signed", ex.Message);
        }
    }
}
