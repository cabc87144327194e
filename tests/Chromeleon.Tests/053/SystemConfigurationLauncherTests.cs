using System;
using System.Diagnostics;
using System.IO;
using Brimerel.SystemConfiguration.Launcher;
using Xunit;

namespace Brimerel.Distribution.Helper.Tests
{
    public class SystemConfigurationLauncherTests
    {
        // A script that records its working folder and arguments, one a line, and exits with 7.
        private static string MakeScript(out string folder)
        {
            folder = Path.Combine(Path.GetTempPath(), "launcher-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            string script = Path.Combine(folder, "record.sh");
            File.WriteAllText(script, "#!/bin/sh\npwd > out.txt\nprintf '%s\\n' \"$@\" >> out.txt\nexit 7\n");
            Process.Start("chmod", "+x " + script).WaitForExit();
            return script;
        }

        [Fact]
        public void LaunchRunsTheProgramWithItsArgumentsAndReturnsItsExitCode()
        {
            string folder;
            string script = MakeScript(out folder);
            string xml = "<ProcessParameter><Executable>" + script + "</Executable>" +
                         "<Arguments>{0}a b{0} \"c d\"</Arguments><WaitTime>1</WaitTime></ProcessParameter>";

            int result = SystemConfigurationLauncher.Main(new[] { xml, "e" });

            Assert.Equal(7, result);
            // Working folder defaults to the program's folder; quoted arguments keep their spaces.
            Assert.Equal(new[] { folder, "a b", "c d", "e" }, File.ReadAllLines(Path.Combine(folder, "out.txt")));
        }

        [Theory]
        [InlineData("true")]
        [InlineData("false")]
        public void AProgramThatFillsItsErrorPipeDoesNotHangTheLaunch(string logConsoleOutput)
        {
            string folder;
            MakeScript(out folder);
            string script = Path.Combine(folder, "noisy.sh");
            // More on stderr than a pipe holds, while stdout is still open; the writer gives up
            // after a minute, so that a launch that hangs ends all the same.
            File.WriteAllText(script, "#!/bin/sh\nhead -c 200000 /dev/zero | tr '\\0' e | timeout 60 cat >&2\necho done\nexit 3\n");
            Process.Start("chmod", "+x " + script).WaitForExit();
            string xml = "<ProcessParameter><Executable>" + script + "</Executable><WaitTime>1</WaitTime>" +
                         "<LogConsoleOutput>" + logConsoleOutput + "</LogConsoleOutput></ProcessParameter>";

            var launch = System.Threading.Tasks.Task.Run(() => SystemConfigurationLauncher.Main(new[] { xml }));

            Assert.True(launch.Wait(TimeSpan.FromSeconds(20)), "the launch hangs");
            Assert.Equal(3, launch.Result);
        }

        [Fact]
        public void BlockedBundleActionSucceedsWithoutRunningTheProgram()
        {
            string folder;
            string script = MakeScript(out folder);
            string xml = "<ProcessParameter><BundleAction>Uninstall</BundleAction><BlockingBundleActions>" +
                         "<BundleAction>Uninstall</BundleAction></BlockingBundleActions>" +
                         "<Executable>" + script + "</Executable></ProcessParameter>";

            Assert.Equal(0, SystemConfigurationLauncher.Main(new[] { xml }));
            Assert.False(File.Exists(Path.Combine(folder, "out.txt")));
        }

        [Fact]
        public void MissingOrUnusableProgramGivesInstallerErrorCodes()
        {
            // No arguments, and a description without a program: invalid command line.
            Assert.Equal(1639, SystemConfigurationLauncher.Main(new string[0]));
            Assert.Equal(1639, SystemConfigurationLauncher.Main(new[] { "<ProcessParameter><Arguments>x</Arguments></ProcessParameter>" }));
            // A program that cannot be started, and a description that is not XML: install failure.
            Assert.Equal(1603, SystemConfigurationLauncher.Main(new[] { "<ProcessParameter><Executable>/nonexistent/prog</Executable></ProcessParameter>" }));
            Assert.Equal(1603, SystemConfigurationLauncher.Main(new[] { "not xml" }));
        }
    }
}
