// Stands in for a pump the host can start up and shut down (no hardware): a driver whose device "Pump" has a flow,
// a pressure that follows the flow (with limits), solvent selection and composition, a purge that ends by itself
// after its time, and a pressure channel "Pump_Pressure" that reports its ripple.
using System;
using System.Threading;
using Mivotor.Chromeleon.DDK;
using Mivotor.Chromeleon.Symbols;

namespace Mivotor.Chromeleon.InstrumentHost
{
  public class SimulatedPump : IDriver
  {
    /// <summary>Pressure in bar per ml/min of flow (the column's back pressure).</summary>
    public const double BarPerFlow = 100.0;

    /// <summary>
    /// This simulated pump opens no link to hardware: each value below lives only in these
    /// properties and changes only through the set handlers and the purge timer.
    /// </summary>
    private IDevice m_Pump;
    private IDoubleProperty m_Flow, m_Pressure, m_UpperLimit, m_PurgeFlow, m_PurgeTime, m_PercentB, m_PercentA;
    private IDoubleProperty m_Ripple;
    private IIntProperty m_Purge, m_Standby;
    private Timer m_PurgeTimer;

    /// <summary>Model number (a model starting with "VH" purges without opening a screw) and variant (3 = high-pressure gradient, 4 = dual gradient).</summary>
    public string ModelNo { get; set; } = "VH-P10";
    public int ModelVariant { get; set; } = 3;

    /// <summary>How much faster than real time the purge runs (a run with speed 60 purges 60 s in 1 s).</summary>
    public double Speed { get; set; } = 1.0;

    public string Configuration { get; set; }

    public void Init(IDDK ddk)
    {
      foreach (string setting in (Configuration ?? string.Empty).Split(new[] { ';', '\n' }, StringSplitOptions.RemoveEmptyEntries))
      {
        string[] pair = setting.Split('=');
        if (pair[0].Trim() == "ModelNo")
          ModelNo = pair[1].Trim();
        else if (pair[0].Trim() == "ModelVariant")
          ModelVariant = int.Parse(pair[1].Trim());
      }
      m_Pump = ddk.CreateDevice("Pump", "simulated binary pump");
      ITypeString text = ddk.CreateString(32);
      m_Pump.CreateProperty("ModelNo", "model number", text).Update(ModelNo);
      m_Pump.CreateProperty("ModelVariant", "model variant", ddk.CreateInt(0, 5)).Update(ModelVariant);
      m_Flow = Setting(m_Pump, "Flow", "flow", Unit(ddk.CreateDouble(0, 10, 3), "ml/min"), 0.0);

      IStruct pressure = m_Pump.CreateStruct("Pressure", "pressure");
      m_Pressure = pressure.CreateProperty("Value", "pressure", Unit(ddk.CreateDouble(0, 1500, 1), "bar"));
      m_Pressure.Update(0.0);
      pressure.DefaultGetProperty = m_Pressure;
      Setting(pressure, "LowerLimit", "lower pressure limit", Unit(ddk.CreateDouble(0, 1500, 1), "bar"), 0.0);
      m_UpperLimit = Setting(pressure, "UpperLimit", "upper pressure limit", Unit(ddk.CreateDouble(0, 1500, 1), "bar"), 1000.0);

      IStruct percentA = m_Pump.CreateStruct("%A", "solvent A");
      m_PercentA = percentA.CreateProperty("Value", "percent A", Unit(ddk.CreateDouble(0, 100, 1), "%"));
      m_PercentA.Update(100.0);
      IStruct percentB = m_Pump.CreateStruct("%B", "solvent B");
      m_PercentB = Setting(percentB, "Value", "percent B", Unit(ddk.CreateDouble(0, 100, 1), "%"), 0.0);
      percentB.DefaultSetProperty = m_PercentB;
      Selector("%A_Selector", "A1", "A2", ddk);
      Selector("%B_Selector", "B1", "B2", ddk);

      m_PurgeFlow = Setting(m_Pump, "PurgeFlow", "purge flow", Unit(ddk.CreateDouble(0, 10, 3), "ml/min"), 5.0);
      m_PurgeTime = Setting(m_Pump, "PurgeTime", "purge time", Unit(ddk.CreateDouble(0, 600, 0), "s"), 30.0);
      m_Purge = OnOff(m_Pump, "Purge", "purge");
      m_Standby = OnOff(m_Pump, "Standby", "standby");
      m_Standby.Update(1);
      m_Pump.CreateCommand("WakeUp", "leaves standby").OnCommand += args => m_Standby.Update(0);

      IChannel channel = ddk.CreateChannel("Pump_Pressure", "pump pressure", Unit(ddk.CreateDouble(0, 1500, 1), "bar"));
      IStruct ripple = channel.CreateStruct("Ripple", "pressure ripple");
      m_Ripple = ripple.CreateProperty("Value", "ripple", Unit(ddk.CreateDouble(0, 100, 2), "%"));
      m_Ripple.Update(0.0);
      Setting(ripple, "UpperLimit", "ripple upper limit", Unit(ddk.CreateDouble(0, 100, 2), "%"), 1.0);
    }

    private static ITypeDouble Unit(ITypeDouble type, string unit)
    {
      type.Unit = unit;
      return type;
    }

    private IDoubleProperty Setting(IDevice owner, string name, string help, ITypeDouble type, double value)
    {
      return Settable(owner.CreateProperty(name, help, type), value);
    }

    private IDoubleProperty Setting(IStruct owner, string name, string help, ITypeDouble type, double value)
    {
      return Settable(owner.CreateProperty(name, help, type), value);
    }

    private IDoubleProperty Settable(IDoubleProperty property, double value)
    {
      property.Update(value);
      property.OnSetProperty += args =>
      {
        property.Update(((SetDoublePropertyEventArgs)args).NewValue);
        Changed(property);
      };
      return property;
    }

    private void Selector(string name, string first, string second, IDDK ddk)
    {
      ITypeInt type = ddk.CreateInt(0, 1);
      type.AddNamedValue(first, 0);
      type.AddNamedValue(second, 1);
      IIntProperty selector = m_Pump.CreateProperty(name, name, type);
      selector.Update(0);
      selector.OnSetProperty += args => selector.Update(((SetIntPropertyEventArgs)args).NewValue);
    }

    private IIntProperty OnOff(IDevice owner, string name, string help)
    {
      IIntProperty property = owner.CreateBooleanProperty(name, help, "Off", "On");
      property.Update(0);
      property.OnSetProperty += args =>
      {
        property.Update(((SetIntPropertyEventArgs)args).NewValue);
        Changed(property);
      };
      return property;
    }

    /// <summary>Follows a change: %A, the purge (and its end), the pressure and its limits, the ripple.</summary>
    private void Changed(IProperty property)
    {
      lock (this)
      {
        if (property == m_PercentB)
          m_PercentA.Update(100.0 - (m_PercentB.Value ?? 0.0));
        if (property == m_Purge && m_Purge.Value == 1)
        {
          m_PurgeTimer = new Timer(_ => { m_Purge.Update(0); Changed(m_Purge); }, null,
            TimeSpan.FromSeconds((m_PurgeTime.Value ?? 0.0) / Speed), Timeout.InfiniteTimeSpan);
        }
        // The pressure is not measured here. It is the flow times BarPerFlow, and zero while
        // purging: a flow of 2 ml/min gives 200 bar, which is under the default upper limit of
        // 1000, while 12 ml/min would give 1200 bar. That is above the limit, so the flow is set
        // to 0.
        double flow = m_Purge.Value == 1 ? m_PurgeFlow.Value ?? 0.0 : m_Flow.Value ?? 0.0;
        double pressure = m_Purge.Value == 1 ? 0.0 : flow * BarPerFlow;
        if (pressure > 0 && pressure > m_UpperLimit.Value)
        {
          m_Pump.AuditMessage(AuditLevel.Error, string.Format(System.Globalization.CultureInfo.InvariantCulture,
            "Upper pressure limit {0} bar exceeded ({1} bar); the flow is stopped.", m_UpperLimit.Value, pressure));
          m_Flow.Update(0.0);
          pressure = 0.0;
        }
        m_Pressure.Update(pressure);
        // The ripple takes one of three fixed values: 5 % while purging, 0.5 % with any flow, and
        // 0 % at rest.
        m_Ripple.Update(m_Purge.Value == 1 ? 5.0 : flow > 0 ? 0.5 : 0.0);
      }
    }

    public void Exit()
    {
      if (m_PurgeTimer != null)
        m_PurgeTimer.Dispose();
    }

    /// <summary>
    /// Connect and Disconnect do nothing in this stub, since there is no instrument to reach.
    /// </summary>
    public void Connect()
    {
    }

    public void Disconnect()
    {
    }
  }
}
