// Stands in for the GC's driver helper library: the data a method download works on, the
// interfaces the driver's devices implement, and small helpers for configuration checks and the network.
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Sockets;
using Agilent.Analytical.WS7890.Client;
using GC7890ConfigHelper;
using Mivotor.Chromeleon.Symbols;

namespace GC7890Helper
{
  /// <summary>A program about to run and the GC method, status and configuration it is applied to.</summary>
  public class PreflightData
  {
    public PreflightData(PreflightEventArgs args, Status status, GC_Configuration config, Method method)
    {
      PreflightEventArguments = args;
      GC_Status = status;
      GC_Config = config;
      GC_Method = method;
    }

    public PreflightEventArgs PreflightEventArguments { get; private set; }
    public Status GC_Status { get; private set; }
    public GC_Configuration GC_Config { get; private set; }
    public Method GC_Method { get; private set; }
  }

  /// <summary>A device of the driver as the helper libraries see it.</summary>
  public interface ICmDevice
  {
    IDevice DdkDevicePointer { get; }
    bool CompareConfig(ConfigManager configManager);
    void PreflightEndSemanticCheck(PreflightEventArgs args);
    void PreflightEndReadyCheck(PreflightEventArgs args);
    void PreflightEndPreExecCheck(PreflightEventArgs args);
  }

  /// <summary>The driver's device list and its unit settings.</summary>
  public interface IDeviceManager
  {
    string SymbolUnitPressure { get; }
    string SymbolUnitTemperature { get; }
    string SymbolUnitFlow { get; }
    string SymbolUnitVolume { get; }
    string SymbolUnitDistance { get; }
    string SymbolUnitTime { get; }
    string DriverUnitPressure { get; }
    string DriverUnitTemperature { get; }
    string DriverUnitFlow { get; }
    string DriverUnitVolume { get; }
    string DriverUnitDistance { get; }
    string DriverUnitTime { get; }
    List<ICmDevice> DeviceList { get; }
    bool HandleConnectionEstablished();
    /// <summary>The driver starts GC runs itself (no start signal from outside).</summary>
    bool UseSoftStart();
    void AuditMessage(AuditLevel level, string message);
  }

  public static class ConfigCompareHelper
  {
    /// <summary>True when the configured and the found model match; a mismatch is audited on the device.</summary>
    public static bool CheckModelName(IDevice device, string configured, string found, string what)
    {
      if (string.Equals(configured ?? string.Empty, found ?? string.Empty, StringComparison.OrdinalIgnoreCase))
        return true;
      device.AuditMessage(AuditLevel.Error, string.Format("{0}: configured '{1}', found '{2}'.", what, configured, found));
      return false;
    }
  }

  public class NetworkHelper
  {
    /// <summary>The address of this computer's interface through which the given address is reached.</summary>
    public string GetInterfaceIP(IPAddress target)
    {
      if (IPAddress.IsLoopback(target))
        return IPAddress.Loopback.ToString();
      using (var socket = new Socket(AddressFamily.InterNetwork, SocketType.Dgram, ProtocolType.Udp))
      {
        socket.Connect(target, 9);
        return ((IPEndPoint)socket.LocalEndPoint).Address.ToString();
      }
    }
  }
}
