/*
 * Adds a device wake-up task to SmartStartup for all startup scopes, but only if the task type
 * accepts the symbol. The task is given a callback rather than a fixed value, so whether any flow
 * device node can create steps is decided each time the task asks.
 */
using System.Linq;
using System.Collections.Generic;
using Mivotor.Chromeleon.DDK.V2.Symbols.Client;
using Mivotor.Chromeleon.DDK.V2.InstrumentMethodEditor.SmartX;

using StartupComponents = Mivotor.Chromeleon.DDK.V2.InstrumentMethodEditor.SmartX.StartupComponents;

namespace Mivotor.DDK.V2.VPump.SmartXPlugIn
{
  internal class SmartStartupModule
  {
    private const DeviceCategory Category = DeviceCategory.Hardware;

    private readonly ISmartStartup m_SmartX;
    private readonly IStartupTaskCollection m_Tasks;
    private readonly ISymbol m_Symbol;
    private readonly IEnumerable<SmartStartupFlowDevice> m_FlowDevices;

    public SmartStartupModule(ISmartXPlugIn plugIn, ISymbol symbol, IEnumerable<SmartStartupFlowDevice> flowDevices)
    {
      m_SmartX = plugIn.SmartStartup;
      m_Tasks = m_SmartX.Tasks;
      m_Symbol = symbol;
      m_FlowDevices = flowDevices;

      CreateGeneralComponents();
    }

    private void CreateGeneralComponents()
    {
      if (StartupComponents.DeviceWakeUpTask.CanUseTask(m_Symbol))
      {
        m_Tasks.Add(new StartupComponents.DeviceWakeUpTask(m_Symbol, IsAnyFlowDeviceActive), Category, StartupScope.All);
      }
    }

    /// <summary>
    /// Returns false when there are no flow devices; the collection is enumerated again on every
    /// call.
    /// </summary>
    private bool IsAnyFlowDeviceActive()
    {
      return m_FlowDevices
        .Select(startup => startup.DeviceNode)
        .Any(deviceNode => deviceNode.CanCreateSteps);
    }
  }
}
