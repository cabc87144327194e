/*
 * Launches a process whose description arrives serialized in the first argument, after extending
 * its argument string with the remaining command-line arguments. Main runs this under
 * SingletonExecutor's machine-wide lock, so the returned value becomes the process exit code.
 */
using System;
using System.Globalization;
using System.Text;
using Brimerel.Distribution.Helper;
namespace Brimerel.SystemConfiguration.Launcher
{
  public static class SystemConfigurationLauncher
  {
    private static Int32 Execute(String[] args)
    {
      if (args.Length == 0)
      {
        Logger.WriteLine(String.Format(CultureInfo.InvariantCulture, "[ERROR] Invalid number of arguments: expected at least one, got {0}", args.Length));
        return unchecked((Int32) Error.InvalidCommandLine);
      }
      var mainProcess = ProcessParameter.Deserialize(args[0]);
      Logger.WriteLine("[INFO] Extending arguments");
      // Extra arguments are appended as is with one separating space, so a base of "/q" plus "a"
      // and "b" gives "/q a b"; an empty base gets no leading space.
      var arguments = new StringBuilder(mainProcess.ProcessStartInfo.Arguments);
      for (var argumentIndex = 1; argumentIndex < args.Length; argumentIndex++)
      {
        Logger.WriteLine(String.Format(CultureInfo.InvariantCulture, "[INFO] Adding argument: {0}", args[argumentIndex]));
        if (arguments.Length > 0)
        {
          arguments.Append(' ');
        }
        arguments.Append(args[argumentIndex]);
      }
      mainProcess.ProcessStartInfo.Arguments = arguments.ToString();
      return ProcessRunner.Execute(mainProcess);
    }
    [STAThread()]
    public static Int32 Main(String[] args)
    {
      return SingletonExecutor.Execute(args, Execute);
    }
  }
}
