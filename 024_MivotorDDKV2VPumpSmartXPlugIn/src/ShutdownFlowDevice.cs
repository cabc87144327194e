/*
 * Registers a pump flow device as a hardware device in both the SmartShutdown and SmartStandby
 * settings, then builds one flow component that serves both resulting nodes. For a dual gradient
 * pump, it caches whether the base method uses the device each time the base method changes. Both
 * nodes answer selection-update requests from that cached value. The cache starts false, so an
 * update that arrives before any base method change reports the device as not selected by default.
 */
using Mivotor.Chromeleon.DDK.V2.Symbols.Client;
using Mivotor.Chromeleon.DDK.V2.Symbols;
using Mivotor.Chromeleon.DDK.V2.InstrumentMethodEditor;
using Mivotor.Chromeleon.DDK.V2.InstrumentMethodEditor.SmartX;

namespace Mivotor.DDK.V2.VPump.SmartXPlugIn
{
  class ShutdownFlowDevice
  {
    private bool m_IsDeviceEnabledByDefault = false;

    private ISmartXSettings ShutdownSettings { get; set; }
    private ISmartXSettings StandbySettings { get; set; }
    private ISymbol DeviceSymbol { get; set; }
    private ISmartXDeviceNode ShutdownDeviceNode { get; set; }
    private ISmartXDeviceNode StandbyDeviceNode { get; set; }

    public ShutdownFlowDevice(ISmartXPlugIn plugIn, ISymbol symbol)
    {
      this.DeviceSymbol = symbol;

      this.ShutdownSettings = (plugIn.SmartShutdown as ISmartX).Settings;
      this.StandbySettings = (plugIn.SmartStandby as ISmartX).Settings;

      this.ShutdownDeviceNode = this.ShutdownSettings.RegisterDevice(DeviceCategory.Hardware, symbol);
      this.StandbyDeviceNode = this.StandbySettings.RegisterDevice(DeviceCategory.Hardware, symbol);

      var flowComponent = new ShutdownStandbyPumpFlowDeviceComponent(plugIn, symbol, this.ShutdownDeviceNode, this.StandbyDeviceNode);
      flowComponent.CreateComponents();

      if (PlugInCommon.IsDualGradientPump(plugIn.Symbol))
      {
        plugIn.BaseMethodChanged += PlugIn_BaseMethodChanged;
        this.ShutdownDeviceNode.OnUpdateSelected += this.DeviceNode_OnUpdateSelected;
        this.StandbyDeviceNode.OnUpdateSelected += DeviceNode_OnUpdateSelected;
      }
    }

    /// <summary>
    /// Both nodes share this handler, so the sender decides which node is updated, and each node
    /// gets the same cached value.
    /// </summary>
    private void DeviceNode_OnUpdateSelected(object sender, SmartXUpdateValueArgs e)
    {
      var deviceNode = sender as ISmartXDeviceNode;
      deviceNode.UpdateDefaultSelected(m_IsDeviceEnabledByDefault);
      e.Handled = true;
    }

    private void PlugIn_BaseMethodChanged(object sender, SmartXMethodChangedArgs e)
    {
      // Only stores the result; nodes see it on their next selection update, not at once.
      m_IsDeviceEnabledByDefault = PlugInCommon.IsFlowDeviceUsed(this.DeviceSymbol, e.Method);
    }
  }
}
