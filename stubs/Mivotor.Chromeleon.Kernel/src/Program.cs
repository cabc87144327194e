// Stands in for the real-time kernel program: configures its instruments (each a driver in the stand-in instrument
// host), opens the kernel's pipes and answers the instrument controller until the controller asks it to exit, its
// console input ends or Ctrl+C.
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using Mivotor.Chromeleon.DDK;
using Mivotor.Chromeleon.Instruments.Server.Bridge;
using Host = Mivotor.Chromeleon.InstrumentHost.InstrumentHost;

namespace Mivotor.Chromeleon.Kernel
{
  public static class Program
  {
    private const string Usage =
      "usage: Mivotor.Chromeleon.Kernel.exe [--instrument Name driver.dll|pump [config.xml]] ... [--pipes folder]\n" +
      "  without instruments, the lines \"instrument Name driver.dll|pump [config.xml]\" of Mivotor.Chromeleon.Kernel.txt\n" +
      "  beside the program configure them (the instrument controller starts the kernel so when none answers);\n" +
      "  the pipes go to the folder of CHROMELEON_KERNEL_PIPES (or --pipes).";

    public static int Main(string[] args)
    {
      var instruments = new List<string[]>();
      for (int i = 0; i < args.Length; i++)
      {
        if (args[i] == "--instrument" && i + 2 < args.Length)
        {
          bool config = i + 3 < args.Length && !args[i + 3].StartsWith("--", StringComparison.Ordinal);
          instruments.Add(config ? new[] { args[i + 1], args[i + 2], args[i + 3] } : new[] { args[i + 1], args[i + 2] });
          i += config ? 3 : 2;
        }
        else if (args[i] == "--pipes" && i + 1 < args.Length)
          Environment.SetEnvironmentVariable("CHROMELEON_KERNEL_PIPES", args[++i]);
        else
        {
          Console.Error.WriteLine(Usage);
          return 2;
        }
      }
      if (instruments.Count == 0)
      {
        string file = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Mivotor.Chromeleon.Kernel.txt");
        if (File.Exists(file))
        {
          foreach (string line in File.ReadAllLines(file))
          {
            string[] words = line.Trim().Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
            if (words.Length >= 3 && words[0] == "instrument")
              instruments.Add(words.Length > 3 ? new[] { words[1], words[2], words[3] } : new[] { words[1], words[2] });
          }
        }
      }

      var kernel = new Kernel(Console.Out);
      try
      {
        foreach (string[] instrument in instruments)
        {
          IDriver driver = instrument[1] == "pump" ? new Mivotor.Chromeleon.InstrumentHost.SimulatedPump() : Host.LoadDriver(instrument[1]);
          kernel.AddInstrument(instrument[0], driver, instrument.Length > 2 ? File.ReadAllText(instrument[2]) : null);
        }
        kernel.Start();
        var stop = new ManualResetEvent(false);
        Console.CancelKeyPress += (sender, e) => { e.Cancel = true; stop.Set(); };
        new Thread(() =>
        {
          try
          {
            while (Console.In.ReadLine() != null)
            {
            }
          }
          catch (IOException)
          {
            return;
          }
          // The end of a console's input stops the kernel; a kernel the controller started (its input redirected) keeps running.
          if (!Console.IsInputRedirected)
            stop.Set();
        }) { IsBackground = true }.Start();
        // The controller asks the kernel to exit through the shutdown event (RealTimeKernelStatus.Shutdown).
        using (var shutdown = new EventWaitHandle(false, EventResetMode.AutoReset, InstrumentServer.ShutdownEventName))
          WaitHandle.WaitAny(new WaitHandle[] { stop, shutdown });
        return 0;
      }
      catch (Exception e)
      {
        Console.Error.WriteLine(e.Message);
        return 1;
      }
      finally
      {
        kernel.Stop();
      }
    }
  }
}
