/*
 * Registers a pump as a hardware device in SmartStartup and builds its startup flow component with
 * defaults chosen by pump type. A micro pump gets final flow 0.25 and purge flow 1.0; any other
 * pump gets 1.0 and 5.0. Zero flow is 0.0 in both cases. For a dual gradient pump, each selection
 * update of the node checks the plug-in's current base method to decide whether the device is
 * used, with nothing cached.
 */
using Mivotor.Chromeleon.DDK.V2.Symbols.Client;
using Mivotor.Chromeleon.DDK.V2.Symbols;
using Mivotor.Chromeleon.DDK.V2.InstrumentMethodEditor;
using Mivotor.Chromeleon.DDK.V2.InstrumentMethodEditor.SmartX;

namespace Mivotor.DDK.V2.VPump.SmartXPlugIn
{
  class SmartStartupFlowDevice
  {
    private const double DefaultFinalFlowAnalyticalPump = 1.0;
    private const double DefaultFinalFlowMicroPump = 0.25;
    private const double DefaultPurgeFlowMicroPump = 1.0;
    private const double DefaultPurgeFlowAnalyticalPump = 5.0;
    private const double DefaultPurgeZeroFlow = 0.0;

    /// <summary>
    /// Must be set before the component initializer runs, because the default-flow getters read it;
    /// setting it later would give analytical-pump defaults to a micro pump.
    /// </summary>
    private readonly bool m_IsMicroPump;
    /// <summary>
    /// Exposed so the startup module can ask whether this node can create steps.
    /// </summary>
    internal ISmartXDeviceNode DeviceNode { get; private set; }
    private ISmartStartup SmartX { get; set; }
    private ISymbol DeviceSymbol { get; set; }

    public SmartStartupFlowDevice(ISmartXPlugIn plugIn, ISymbol symbol)
    {
      this.DeviceSymbol = symbol;
      this.SmartX = plugIn.SmartStartup;
      m_IsMicroPump = PlugInCommon.IsMicropump(plugIn, symbol);
      this.DeviceNode = this.SmartX.Settings.RegisterDevice(DeviceCategory.Hardware, symbol);

      var flowComponent = new StartupPumpFlowDeviceComponent(plugIn.SmartStartup, symbol, this.DeviceNode)
      {
        DefaultFinalFlow = GetDefaultFinalFlow(),
        DefaultPurgeFlow = GetPurgeFlow(),
        DefaultZeroFlow = GetZeroFlow()
      };

      flowComponent.CreateComponents();

      if (PlugInCommon.IsDualGradientPump(plugIn.Symbol))
        this.DeviceNode.OnUpdateSelected += this.DeviceNode_OnUpdateSelected;
    }

    private void DeviceNode_OnUpdateSelected(object sender, SmartXUpdateValueArgs e)
    {
      // Read at update time, so the result always follows the base method as it is now.
      var isDefaultSelected = PlugInCommon.IsFlowDeviceUsed(this.DeviceSymbol, this.SmartX.PlugIn.BaseMethod);
      this.DeviceNode.UpdateDefaultSelected(isDefaultSelected);
      e.Handled = true;
    }

    private double GetPurgeFlow()
    {
      return m_IsMicroPump ? DefaultPurgeFlowMicroPump : DefaultPurgeFlowAnalyticalPump;
    }

    private double GetZeroFlow()
    {
      return DefaultPurgeZeroFlow;
    }

    private double GetDefaultFinalFlow()
    {
      return m_IsMicroPump ? DefaultFinalFlowMicroPump : DefaultFinalFlowAnalyticalPump;
    }
  }
}
