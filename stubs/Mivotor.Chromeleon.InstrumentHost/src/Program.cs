// Stands in for the instrument host: the command line that loads one driver and runs steps on it.
using System;
using System.Collections.Generic;
using System.IO;

namespace Mivotor.Chromeleon.InstrumentHost
{
  public static class Program
  {
    private const string Usage =
      "usage: Mivotor.Chromeleon.InstrumentHost.exe <driver.dll> [--config file.xml] [steps]\n" +
      "steps, run in order:\n" +
      "  --set Device.Property=value      set a property (manual control)\n" +
      "  --run \"Device.Command [P=v ...]\" run a command (a port name for ports: AcquisitionOn/Off, Open/Close)\n" +
      "  --broadcast Name                 send a broadcast (e.g. Inject) to every device\n" +
      "  --send text                      send a request to the driver and print the answer\n" +
      "  --get Device.Property            print a value\n" +
      "  --wait seconds                   let the driver work\n" +
      "  --program file                   run a program: preflight, then its steps ([minutes] set/run/broadcast ...)\n" +
      "  --sequence file                  run a sequence: lines \"sample Name Position Volume program\" and \"blob Key base64\"\n" +
      "  --script file                    run the steps of a file, one a line (set/run/broadcast/send/get/wait ...)\n" +
      "driver \"pump\": the host's simulated pump (device Pump, channel Pump_Pressure; --config: ModelNo=..;ModelVariant=..)\n" +
      "  --smartx plugin.dll[@Device]     load a smart start-up plug-in for a device (Pump when not given)\n" +
      "  --speed factor                   run procedures (and the pump's purge) this much faster than real time\n" +
      "  --setting \"procedure:node=value\" set a node: on/off, a number, or a gradient \"min:flow;...\"\n" +
      "  --settings procedure             print the settings tree (startup, shutdown, standby)\n" +
      "  --steps procedure                print the steps the procedure makes\n" +
      "  --procedure procedure            make the steps and run them on the devices\n" +
      "or: --method-editor plugin.dll symbols.txt Device [--method file] [--edit Path=value] [--select on|off]\n" +
      "    [--save file] [--show seconds]: open a V2 method editor plug-in's pages on a method";

    public static int Main(string[] args)
    {
      if (args.Length == 0 || args[0] == "--help")
      {
        Console.Error.WriteLine(Usage);
        return 2;
      }
      if (args[0] == "--method-editor")
        return MethodEditorProgram.Main(args, Usage);
      string configuration = null;
      var steps = new List<string>();
      for (int i = 1; i < args.Length; i++)
      {
        string option = args[i];
        if (i + 1 >= args.Length)
        {
          Console.Error.WriteLine(option + " needs a value\n" + Usage);
          return 2;
        }
        string value = args[++i];
        switch (option)
        {
          case "--config": configuration = File.ReadAllText(value); break;
          case "--script": steps.AddRange(File.ReadAllLines(value)); break;
          case "--set":
          case "--run":
          case "--broadcast":
          case "--send":
          case "--get":
          case "--program":
          case "--sequence":
          case "--wait":
          case "--smartx":
          case "--speed":
          case "--setting":
          case "--settings":
          case "--steps":
          case "--procedure": steps.Add(option.Substring(2) + " " + value); break;
          default:
            Console.Error.WriteLine("unknown option " + option + "\n" + Usage);
            return 2;
        }
      }

      var host = new InstrumentHost(Console.Out) { CheckActions = true };
      try
      {
        host.Start(args[0] == "pump" ? new SimulatedPump() : InstrumentHost.LoadDriver(args[0]), configuration);
        foreach (string step in steps)
        {
          if (!host.ExecuteV2(step))
            host.Execute(step);
        }
        return 0;
      }
      catch (Exception e)
      {
        Exception shown = e is System.Reflection.TargetInvocationException && e.InnerException != null ? e.InnerException : e;
        Console.Error.WriteLine(shown is ArgumentException || shown is FormatException || shown is InvalidOperationException
          ? "error: " + shown.Message : "error: " + shown);
        return 1;
      }
      finally
      {
        host.Stop();
      }
    }
  }
}
