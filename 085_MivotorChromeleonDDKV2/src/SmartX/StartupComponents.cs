using System;
using System.Globalization;
using System.Linq;
using Mivotor.Chromeleon.DDK.V2.InstrumentMethodEditor.SmartX.Components;
using Mivotor.Chromeleon.DDK.V2.Symbols;
using Mivotor.Chromeleon.DDK.V2.Symbols.Client;

namespace Mivotor.Chromeleon.DDK.V2.InstrumentMethodEditor.SmartX.StartupComponents
{
  /// <summary>A part of a start-up: reaches the procedure's settings and tasks.</summary>
  public abstract class StartupComponentBase
  {
    protected StartupComponentBase(ISmartStartup startup)
    {
      if (startup == null)
        throw new ArgumentNullException("startup");
      SmartX = startup;
    }

    protected ISmartStartup SmartX { get; private set; }
    protected ISmartXSettings Settings { get { return SmartX.Settings; } }
    protected IStartupTaskCollection Tasks { get { return SmartX.Tasks; } }

    internal static string Format(double value)
    {
      return value.ToString("G", CultureInfo.InvariantCulture);
    }
  }

  /// <summary>The start-up part of one device; CreateComponents builds its settings and tasks.</summary>
  public abstract class StartupDeviceBase : StartupComponentBase
  {
    protected StartupDeviceBase(ISmartStartup startup)
      : base(startup)
    {
    }

    public abstract void CreateComponents();
  }

  /// <summary>Wakes a device from standby at the start, while any of its channels is used.</summary>
  public class DeviceWakeUpTask : SmartXTask
  {
    private readonly ISymbol m_Device;
    private readonly Func<bool> m_IsActive;

    public DeviceWakeUpTask(ISymbol device, Func<bool> isActive)
    {
      m_Device = device;
      m_IsActive = isActive;
    }

    /// <summary>Only devices with a WakeUp command can be woken.</summary>
    public static bool CanUseTask(ISymbol device)
    {
      return device.Child("WakeUp") is ICommand;
    }

    public override void CreateSteps(ISmartXProgram program)
    {
      if (m_IsActive())
        program.AddStep(SmartStartupStage.BeginSetup.ToString(), TimeOffset, m_Device.Child("WakeUp"), string.Empty);
    }
  }

  /// <summary>Takes the pump's solvent composition when the start-up is made.</summary>
  public class InitSolventStateTask : SmartXTask
  {
    private readonly PumpSolventState m_State;
    private readonly Func<bool> m_Enabler;

    public InitSolventStateTask(PumpSolventState state, Func<bool> enabler)
    {
      m_State = state;
      m_Enabler = enabler;
    }

    public override void CreateSteps(ISmartXProgram program)
    {
      if (m_Enabler())
        m_State.Init();
    }
  }

  /// <summary>Writes the solvent names ("%B.Name") the pump holds into the start-up, so the run records them.</summary>
  public class SolventNamesTask : SmartXTask
  {
    private readonly ISymbol m_Device;
    private readonly Func<bool> m_Enabler;

    public SolventNamesTask(ISmartStartup startup, ISymbol device, Func<bool> enabler)
    {
      m_Device = device;
      m_Enabler = enabler;
    }

    public override void CreateSteps(ISmartXProgram program)
    {
      if (!m_Enabler())
        return;
      foreach (IStruct solvent in DeviceHelper.GenericPump.GetSolventSymbols(m_Device, true))
      {
        var name = solvent.Child("Name") as IStringProperty;
        string value = name == null ? null : name.OnlineValue ?? name.Value;
        if (!string.IsNullOrEmpty(value))
          program.AddStep(SmartStartupStage.BeginSetup.ToString(), TimeOffset, name, value);
      }
    }
  }

  /// <summary>Sets a property to the value of its settings node, while the node is selected.</summary>
  public class SimplePropertyTask : SmartXTask
  {
    private readonly ISmartXPropertyNode m_Node;
    private readonly string m_Stage;

    public SimplePropertyTask(ISmartXPropertyNode node, string stage)
    {
      m_Node = node;
      m_Stage = stage;
    }

    public override void CreateSteps(ISmartXProgram program)
    {
      if (m_Node.CanCreateSteps && m_Node.Value.HasValue)
        program.AddStep(m_Stage, TimeOffset, m_Node.Symbol, StartupComponentBase.Format(m_Node.Value.Value));
    }
  }

  /// <summary>Sets a property to a fixed value while the enabler allows.</summary>
  public class ConstantValueTask : SmartXTask
  {
    private readonly Func<bool> m_Enabler;
    private readonly ISymbol m_Property;
    private readonly double m_Value;
    private readonly string m_Stage;

    public ConstantValueTask(Func<bool> enabler, ISymbol property, double value, string stage)
    {
      m_Enabler = enabler;
      m_Property = property;
      m_Value = value;
      m_Stage = stage;
    }

    public override void CreateSteps(ISmartXProgram program)
    {
      if (m_Enabler())
        program.AddStep(m_Stage, TimeOffset, m_Property, StartupComponentBase.Format(m_Value));
    }
  }

  /// <summary>Sets a property to a value given by name (e.g. Purge = On) while the enabler allows.</summary>
  public class AssignPropertyTask : SmartXTask
  {
    private readonly Func<bool> m_Enabler;
    private readonly ISymbol m_Property;
    private readonly string m_Value;
    private readonly string m_Stage;

    public AssignPropertyTask(Func<bool> enabler, ISymbol property, string value, string stage)
    {
      m_Enabler = enabler;
      m_Property = property;
      m_Value = value;
      m_Stage = stage;
    }

    public override void CreateSteps(ISmartXProgram program)
    {
      if (m_Enabler())
        program.AddStep(m_Stage, TimeOffset, m_Property, m_Value);
    }
  }

  /// <summary>Runs a command with a parameter text (e.g. Message "text", Wait "condition") while the enabler allows.</summary>
  public class SimpleCommandTask : SmartXTask
  {
    private readonly Func<bool> m_Enabler;
    private readonly string m_Stage;
    private readonly ICommand m_Command;
    private readonly string m_Parameter;

    public SimpleCommandTask(Func<bool> enabler, string stage, ICommand command, string parameter)
    {
      m_Enabler = enabler;
      m_Stage = stage;
      m_Command = command;
      m_Parameter = parameter;
    }

    public override void CreateSteps(ISmartXProgram program)
    {
      if (m_Enabler() && m_Command != null)
        program.AddStep(m_Stage, TimeOffset, m_Command, m_Parameter);
    }
  }

  /// <summary>Keeps a stage running for a delay before the next stage (nextStage) starts.</summary>
  public class StageDelayTask : SmartXTask
  {
    private readonly Func<bool> m_Enabler;
    private readonly SmartStartupStage m_Stage;
    private readonly MethodTime m_Delay;

    public StageDelayTask(Func<bool> enabler, SmartStartupStage stage, SmartStartupStage nextStage, MethodTime delay)
    {
      m_Enabler = enabler;
      m_Stage = stage;
      m_Delay = delay;
    }

    public override void CreateSteps(ISmartXProgram program)
    {
      if (m_Enabler())
        program.DelayStage(m_Stage.ToString(), m_Delay);
    }
  }

  /// <summary>
  /// Brings the flow from StartFlow to the final flow in even steps over MinimumDuration, after setting the
  /// application solvent composition and the pressure limits.
  /// </summary>
  public class FlowRampTask : SmartXTask
  {
    private const int RampSteps = 4;
    private readonly INumericProperty m_Flow;
    private readonly PumpFlowSettings m_FlowSettings;
    private readonly ApplicationSolventSettings m_SolventSettings;
    private readonly ISmartXPropertyNode m_LowerLimit;
    private readonly ISmartXPropertyNode m_UpperLimit;

    public FlowRampTask(ISymbol device, INumericProperty flow, PumpFlowSettings flowSettings, ApplicationSolventSettings solventSettings,
      PumpSolventState solventState, ISmartXPropertyNode lowerLimit, ISmartXPropertyNode upperLimit)
    {
      m_Flow = flow;
      m_FlowSettings = flowSettings;
      m_SolventSettings = solventSettings;
      m_LowerLimit = lowerLimit;
      m_UpperLimit = upperLimit;
    }

    public double StartFlow { get; set; }
    public MethodTime MinimumDuration { get; set; }

    public override void CreateSteps(ISmartXProgram program)
    {
      ISmartXPropertyNode finalFlow = m_FlowSettings.FinalFlowNode;
      if (!finalFlow.CanCreateSteps || !finalFlow.Value.HasValue)
        return;
      string stage = SmartStartupStage.FlowRamp.ToString();
      if (m_SolventSettings != null)
        m_SolventSettings.CreateSteps(program, stage, TimeOffset);
      foreach (ISmartXPropertyNode limit in new[] { m_LowerLimit, m_UpperLimit })
      {
        if (limit != null && limit.CanCreateSteps && limit.Value.HasValue)
          program.AddStep(stage, TimeOffset, limit.Symbol, StartupComponentBase.Format(limit.Value.Value));
      }
      for (int i = 0; i <= RampSteps; i++)
      {
        double flow = StartFlow + (finalFlow.Value.Value - StartFlow) * i / RampSteps;
        var offset = MethodTime.FromMinutes(TimeOffset.Minutes + MinimumDuration.Minutes * i / RampSteps);
        program.AddStep(stage, offset, m_Flow, StartupComponentBase.Format(Math.Round(flow, 6)));
      }
    }
  }

  /// <summary>Records the pressure channel from the equilibration on, while the device is used.</summary>
  public class AcquisitionTask : SmartXTask
  {
    private readonly ISmartXSettingsNode m_DeviceNode;
    private readonly ISymbol m_Channel;

    public AcquisitionTask(ISmartXSettingsNode deviceNode, ISymbol channel)
    {
      m_DeviceNode = deviceNode;
      m_Channel = channel;
    }

    public override void CreateSteps(ISmartXProgram program)
    {
      ISymbol acquisitionOn = m_Channel.Child("AcquisitionOn");
      if (m_DeviceNode.CanCreateSteps && acquisitionOn != null)
        program.AddStep(SmartStartupStage.Equilibration.ToString(), TimeOffset, acquisitionOn, string.Empty);
    }
  }

  /// <summary>Waits in the equilibration until the pressure ripple is at or below its upper limit.</summary>
  public class EquilibrationTask : SmartXTask
  {
    private readonly ISmartStartup m_Startup;
    private readonly ISmartXSettingsNode m_Node;
    private readonly ISymbol m_Channel;

    public EquilibrationTask(ISmartStartup startup, ISmartXSettingsNode node, ISymbol channel)
    {
      m_Startup = startup;
      m_Node = node;
      m_Channel = channel;
    }

    /// <summary>A channel that reports its ripple and has an upper limit for it.</summary>
    public static bool CanUseTask(ISymbol channel)
    {
      return channel.Child("Ripple.Value") is INumericProperty && channel.Child("Ripple.UpperLimit") is INumericProperty;
    }

    public override void CreateSteps(ISmartXProgram program)
    {
      var wait = m_Startup.PlugIn.BaseMethod.SymbolTable.Child("Wait") as ICommand;
      if (m_Node.CanCreateSteps && wait != null)
        program.AddStep(SmartStartupStage.Equilibration.ToString(), TimeOffset, wait,
          string.Format("{0} <= {1}", m_Channel.Child("Ripple.Value").Path, m_Channel.Child("Ripple.UpperLimit").Path));
    }
  }

  /// <summary>Flushes each solvent line in turn at the flush flow (solvent at 100 % for the flush time).</summary>
  public class FlushSystemTask : SmartXTask
  {
    private readonly ApplicationSolventSettings m_SolventSettings;
    private readonly FlushSystemSettings m_FlushSettings;
    private readonly PumpSolventState m_State;

    public FlushSystemTask(ApplicationSolventSettings solventSettings, FlushSystemSettings flushSettings, PumpSolventState state)
    {
      m_SolventSettings = solventSettings;
      m_FlushSettings = flushSettings;
      m_State = state;
    }

    public override void CreateSteps(ISmartXProgram program)
    {
      ISmartXPropertyNode flow = m_FlushSettings.FlushFlowNode;
      if (!flow.CanCreateSteps || !flow.Value.HasValue)
        return;
      string stage = SmartStartupStage.Idle.ToString();
      program.AddStep(stage, TimeOffset, flow.Symbol, StartupComponentBase.Format(flow.Value.Value));
      var solvents = m_State.Solvents.Select(solvent => solvent.DefaultSetProperty).Where(p => p != null).ToList();
      for (int i = 0; i < solvents.Count; i++)
      {
        var offset = MethodTime.FromMinutes(TimeOffset.Minutes + i * m_FlushSettings.FlushTime.Minutes);
        foreach (IProperty solvent in solvents)
          program.AddStep(stage, offset, solvent, solvent == solvents[i] ? "100" : "0");
      }
      program.DelayStage(stage, MethodTime.FromMinutes(TimeOffset.Minutes + solvents.Count * m_FlushSettings.FlushTime.Minutes));
    }
  }
}
