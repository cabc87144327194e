/*
 * Drives the system status report from its command line and opens its wizard. RunMain invokes the
 * app's non-public static Main through reflection and returns everything it printed. The tests
 * then read that console text, and for a successful run also the reports folder it names. They
 * cover a list file with blank, comment and unknown lines, a missing list file, an unknown switch,
 * and the first page of the wizard.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Brimerel.Chromeleon.SystemStatusReport;
using Syncfusion.Windows.Forms.Tools;
using Xunit;

namespace Chromeleon.Tests.SystemStatusReport
{
    public class SystemStatusReportTests
    {
        private static string RunMain(params string[] args)
        {
            // Main is not public, so reflection is the only way in. It takes the argument array as
            // a single object, hence the new object[] { args } below.
            var main = typeof(SystemStatusReportWizard).Assembly.GetType("Brimerel.Chromeleon.SystemStatusReport.SystemStatusReportApp")
                .GetMethod("Main", BindingFlags.Static | BindingFlags.NonPublic);
            var output = new StringWriter();
            TextWriter console = Console.Out;
            // Console output is redirected into a StringWriter and restored in finally, so even a
            // throwing Main leaves the real console in place for other tests.
            Console.SetOut(output);
            try
            {
                main.Invoke(null, new object[] { args });
            }
            finally
            {
                Console.SetOut(console);
            }
            return output.ToString();
        }

        [Fact]
        public void CommandLine_WritesTheListedReportsAndTheSummary()
        {
            string list = Path.GetTempFileName();
            string setupLog = Path.Combine(Path.GetTempPath(), "SsrTest" + Guid.NewGuid().ToString("N") + "Setup.log");
            File.WriteAllText(setupLog, "setup finished");
            File.WriteAllLines(list, new[] { "Setup Logs", "", "# not a report", "Scheduler Files", "No Such Report" });
            string reportsFolder = null;
            try
            {
                string output = RunMain("/file", list);

                // The run prints its output folder after "Reports folder:". The test reads it from
                // there, both to check the copied files and so that finally can delete it.
                reportsFolder = output.Split('\n').Single(line => line.StartsWith("Reports folder:")).Substring("Reports folder:".Length).Trim();
                Assert.Contains("Line 5 of the file " + list + " names no report: No Such Report", output);
                Assert.Contains("Setup Logs: Success", output);
                // "Cache Files" is absent from the list, so its status is expected as "Not
                // requested" rather than as a failure.
                Assert.Contains("Cache Files: Not requested", output);
                Assert.Contains("Report generation finished.", output);
                Assert.True(File.Exists(Path.Combine(reportsFolder, "SetupLogs", Path.GetFileName(setupLog))));
                string summary = File.ReadAllText(Path.Combine(reportsFolder, "SystemStatusReportSummary.txt"));
                Assert.Contains("Copied " + setupLog, summary);
                // Carriage returns are stripped so the check holds for either line ending. Each
                // report heading is expected to be underlined by as many "=" as it has characters:
                // 15 for "Scheduler Files".
                Assert.Contains("Scheduler Files\n===============\n", summary.Replace("\r", ""));
            }
            finally
            {
                File.Delete(list);
                File.Delete(setupLog);
                // The folder is known only if the output was parsed, so an early assertion failure
                // leaves it null and nothing is deleted.
                if (reportsFolder != null && Directory.Exists(reportsFolder))
                    Directory.Delete(reportsFolder, true);
            }
        }

        [Fact]
        public void CommandLine_ReportsAMissingListFile_AndWritesNothing()
        {
            string missing = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N") + ".txt");

            // A lone argument without /file is still taken as the list file. A missing file must
            // stop the run before any reports folder is created.
            string output = RunMain(missing);

            Assert.Contains("The file " + missing + " does not exist.", output);
            Assert.DoesNotContain("Reports folder:", output);
        }

        [Fact]
        public void CommandLine_UnknownSwitch_PrintsUsage()
        {
            string output = RunMain("/zip", "list.txt");

            Assert.Contains("Unknown argument: /zip", output);
            Assert.Contains("Usage:", output);
        }

        [Fact]
        public void Wizard_OpensOnTheReportsPage()
        {
            using (var wizard = new SystemStatusReportWizard(true))
            {
                wizard.Show();
                // DoEvents processes the messages queued by Show, so the wizard control is created
                // and its first page selected before the assertions read them.
                Application.DoEvents();

                var control = wizard.Controls.OfType<WizardControl>().Single();
                Assert.Equal(2, control.WizardPages.Length);
                Assert.Same(control.WizardPages[0], control.SelectedWizardPage);
                Assert.Equal("Reports", control.SelectedWizardPage.Title);
                Assert.IsType<ReportsPage>(control.SelectedWizardPage.Controls[0]);
                Assert.True(control.NextButton.Enabled);
                Assert.False(control.FinishButton.Enabled);
                wizard.Close();
            }
        }
    }
}
