// Stands in for the GC's driver helper library: the named positions of the sampler's sample-prep
// commands, the status names the driver shows, and reading command parameters as GC text.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Mivotor.Chromeleon.Symbols;

namespace GC7890Helper
{
  public enum ThermalZoneStatus { Off, NotReady, Ready, Fault, Unknown }
  public enum DetectorSignalStatus { Off, On, NotReady, Ready, Fault }
  public enum PneumaticStatus { Off, NotReady, Ready, Fault, Shutdown, Unknown, NotInstalled }

  /// <summary>Audit levels of the sample-prep commands.</summary>
  public static class AuditLevelConst
  {
    public const AuditLevel SequenceCheckExcludingAllocateAndOffline = AuditLevel.Normal;
  }

  /// <summary>A named position: the name the user picks, its value, and the GC's word for it.</summary>
  public struct PositionSt
  {
    public PositionSt(string name, int value, string gcParameter)
    {
      CmNamedString = name;
      CmNamedValue = value;
      GCParameter = gcParameter;
    }

    public string CmNamedString;
    public int CmNamedValue;
    public string GCParameter;
  }

  internal static class Positions
  {
    internal static string Find(PositionSt[] entries, int value)
    {
      foreach (PositionSt entry in entries)
        if (entry.CmNamedValue == value)
          return entry.GCParameter;
      return value.ToString(CultureInfo.InvariantCulture);
    }
  }

  public static class CmdTurretPositions
  {
    public static readonly PositionSt[] CmdTurretPositionEntries =
    {
      new PositionSt("WashA", -1, "WA"), new PositionSt("WashB", -2, "WB"), new PositionSt("WasteA", -3, "XA"), new PositionSt("WasteB", -4, "XB"),
    };

    public static string GetGCParameter(int value) { return Positions.Find(CmdTurretPositionEntries, value); }
  }

  public static class CmdSyringePositions
  {
    public static readonly PositionSt[] CmdTurretPositionEntries = { new PositionSt("Home", 0, "H"), new PositionSt("Top", 1, "T") };
  }

  public static class CmdWashPositions
  {
    public static readonly PositionSt[] CmdTurretPositionEntries = { new PositionSt("WashA", -1, "WA"), new PositionSt("WashB", -2, "WB") };

    public static string GetGCParameter(int value) { return Positions.Find(CmdTurretPositionEntries, value); }
  }

  public static class CmdMovePositions
  {
    public static readonly PositionSt[] CmdMovePositionEntries = { new PositionSt("Tray", 0, "TR"), new PositionSt("Heater", -1, "HT"), new PositionSt("Mixer", -2, "MX") };

    public static string GetGCParameter(int value) { return Positions.Find(CmdMovePositionEntries, value); }
  }

  public static class CommandParameterHelper
  {
    /// <summary>The values of the named int parameters of a command run, as text; empty for a parameter not given.</summary>
    public static string[] GetIntParameterAsStrings(CommandEventArgs args, ICommand command, string[] names)
    {
      return names.Select(name =>
      {
        IParameter parameter = command.FindParameter(name);
        var value = parameter == null ? null : args.ParameterValue(parameter) as IIntParameterValue;
        return value != null && value.Value.HasValue ? value.Value.Value.ToString(CultureInfo.InvariantCulture) : string.Empty;
      }).ToArray();
    }
  }
}
