// Stands in for the GC's client helper library: locations, enums and the converters and limit
// tables the GC7890 driver looks values up in.
using System;
using System.Collections.Generic;
using System.Linq;
using Agilent.Analytical.WS7890.Client;

namespace GC7890Client
{
  /// <summary>Which timebase (front track, back track, both, or the main system) a device is on.</summary>
  public enum TimebaseLocation { MainSystem = 0, Front = 1, Back = 2, Both = 3, FRONT = Front, BACK = Back }

  public enum InjectorPositionID { FrontInjector = 0, BackInjector = 1 }
  public enum InletPositionID { Front = 0, Back = 1, Aux = 2 }

  /// <summary>The values an on/off property takes.</summary>
  public enum BoolOnOff { BoolOffValue = 0, BoolOnValue = 1 }

  /// <summary>A two-valued property type (named False/True).</summary>
  public enum Bool { False = 0, True = 1 }

  public static class GC7890Converter
  {
    public static int Get_CmOnOff_FromOnOffState(OnOffState state)
    {
      return state == OnOffState.On ? 1 : 0;
    }

    public static OnOffState Get_OnOffState_FromCmOnOff(int value)
    {
      return value != 0 ? OnOffState.On : OnOffState.Off;
    }

    public static InjectorPositionID Get_InjectorPositionID_FromString(string location)
    {
      return string.Equals(location, "Back", StringComparison.OrdinalIgnoreCase) ? InjectorPositionID.BackInjector : InjectorPositionID.FrontInjector;
    }

    public static InletPositionID Get_InletPositionID_FromString(string location)
    {
      InletPositionID id;
      return Enum.TryParse(location, true, out id) ? id : InletPositionID.Front;
    }

    public static string Get_InletPositionID(InletPositionID id)
    {
      return id.ToString();
    }
  }

  public static class GC7890DeviceTypeIDHelper
  {
    public static string GetFriendlyName(DeviceTypeID id)
    {
      return id.ToString().Replace('_', ' ');
    }
  }

  public static class GC789DetectorInfo
  {
    private static readonly string[] s_Locations = { "Front", "Back", "Aux1", "Aux2" };

    /// <summary>0 front, 1 back, 2 aux 1, 3 aux 2; null for anything else.</summary>
    public static int? IndexFromLocationStr(string location)
    {
      int index = Array.FindIndex(s_Locations, l => string.Equals(l, location, StringComparison.OrdinalIgnoreCase));
      return index < 0 ? null : index;
    }
  }

  public static class GCDevice
  {
    public static string GetDesiredFirmwareVersion()
    {
      return "A.01.10";
    }
  }

  public static class SamplerErrorCode
  {
    public static string GetErrorString(int code)
    {
      return code == 0 ? "no error" : "sampler error " + code;
    }
  }

  public static class GC7890GasIdEnumHelper
  {
    public static int GetMinValue(List<GasID> gases) { return gases.Count == 0 ? 0 : gases.Min(g => (int)g); }
    public static int GetMaxValue(List<GasID> gases) { return gases.Count == 0 ? 0 : gases.Max(g => (int)g); }
    public static string[] GetFriendlyNames(List<GasID> gases) { return gases.Select(g => g.ToString()).ToArray(); }
    public static Array GetValues(List<GasID> gases) { return gases.Select(g => (int)g).ToArray(); }
  }

  public static class GC7890PneumaticConnectionEnumHelper
  {
    public enum ConnectionType { Inlet, Outlet }

    public static string[] GetFriendlyNames(List<PneumaticConnectionEnum> connections, ConnectionType type)
    {
      return connections.Select(c => c == PneumaticConnectionEnum.none ? (type == ConnectionType.Inlet ? "None" : "Unspecified") : c.ToString()).ToArray();
    }

    public static int[] GetValues(List<PneumaticConnectionEnum> connections)
    {
      return connections.Select(c => (int)c).ToArray();
    }

    public static int GetMinValue(List<PneumaticConnectionEnum> connections) { return connections.Min(c => (int)c); }
    public static int GetMaxValue(List<PneumaticConnectionEnum> connections) { return connections.Max(c => (int)c); }
  }

  /// <summary>Syringe sizes, speeds and their limits of the samplers.</summary>
  public static class GC7890LimitsAndValues
  {
    public enum SpeedType { Injector }

    public static double[] GetPresets(string kind, string model)
    {
      if (kind == "Syringe")
        return new[] { 0.5, 1.0, 2.0, 5.0, 10.0, 25.0, 50.0, 100.0, 250.0 };
      return new[] { 6000.0, 3000.0, 1500.0, 750.0, 300.0, 100.0 };
    }

    /// <summary>Lowest and highest speed (ul/min) a syringe of this size allows.</summary>
    public static double[] GetInjectSpeedLimit(double syringeVolume, SpeedType type)
    {
      return new[] { 10.0 * syringeVolume, 600.0 * syringeVolume };
    }
  }
}
