using System;
using System.Collections.Generic;
using System.Windows.Forms;
using Brimerel.Chromeleon.SystemStatusReport.Properties;

namespace Brimerel.Chromeleon.SystemStatusReport
{
  /// <summary>
  /// Utility that generates system status reports, either through an interactive wizard or from the command line.
  /// </summary>
  static class SystemStatusReportApp
  {
    /// <summary>
    /// The main entry point for the application.
    /// </summary>
    [STAThread]
    static void Main(string[] args)
    {
      // Any argument at all selects console mode; only a bare launch shows the wizard UI.
      if (args.Length == 0)
      {
        RunWizard();
      }
      else
      {
        RunCommandLine(args);
      }
    }

    /// <summary>
    /// Launches the interactive wizard where the user makes report selections interactively.
    /// </summary>
    private static void RunWizard()
    {
      // Visual styles and text rendering must be configured before the first form is created by
      // Application.Run, or they will not apply.
      Application.EnableVisualStyles();
      Application.SetCompatibleTextRenderingDefault(false);
      Application.Run(new SystemStatusReportWizard(true));
    }

    /// <summary>
    /// Launches the report utility with command-line arguments. This is processed in the console application window.
    /// </summary>
    /// <param name="args">Command Line Arguments.</param>
    private static void RunCommandLine(IEnumerable<string> args)
    {
      // Argument parsing happens before any output, so a usage-help request exits without printing
      // the log title.
      var cmdline = new CmdLineInfo(args);

      if (!cmdline.CheckForUsageHelp())
      {
        string path = cmdline.GetPathArgument();

        // A null or empty path produces no reports and no output beyond what the argument parser
        // printed.
        if (!string.IsNullOrEmpty(path))
        {
          Console.WriteLine(Resources.ReportsLog_Title);

          // Passing false builds the wizard non-interactively, so its report logic can run without
          // showing a form.
          SystemStatusReportWizard reportWizard = new SystemStatusReportWizard(false);

          // Output the destination folder location for the reports to be generated.
          string folderText = string.Format("{0} {1}", Resources.ReportsLog_Folder, reportWizard.ReportsFolder);
          Console.WriteLine(folderText);

          // The report list must be loaded from the file before generation starts, since
          // generation reads the selected reports.
          reportWizard.SetRequiredReportFiles(path);
          reportWizard.GetSystemStatusReports();

          // Output a newline to separate the console output.
          Console.WriteLine();
          Console.WriteLine(Resources.Summary_ReportGenerationFinished);
        }

      }
    }
  }
}
