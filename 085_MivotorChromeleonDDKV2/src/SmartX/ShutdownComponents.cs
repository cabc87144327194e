/*
 * Builds the shut-down settings of a pump and the tasks that turn them into program steps. Each
 * component creates property nodes, adds them under a parent node and registers a task under the
 * pump category. The task keeps the node and reads its value only when CreateSteps runs, so edits
 * made after construction still reach the program. Steps are filed under names of
 * SmartShutdownStage values: pressure limits in Prepare, the flow ramp or gradient in RampDown,
 * and a final flow after a gradient in Final.
 */
using System;
using Mivotor.Chromeleon.DDK.V2.InstrumentMethodEditor.SmartX.StartupComponents;
using Mivotor.Chromeleon.DDK.V2.Symbols;
using Mivotor.Chromeleon.DDK.V2.Symbols.Client;

namespace Mivotor.Chromeleon.DDK.V2.InstrumentMethodEditor.SmartX.ShutdownComponents
{
  /// <summary>The shut-down and standby part of one device; CreateComponents builds its settings and tasks.</summary>
  public abstract class ShutdownStandbyDeviceBase
  {
    protected ShutdownStandbyDeviceBase(ISmartXPlugIn plugIn, ISymbol deviceSymbol, ISmartXSettingsNode shutdownParentNode, ISmartXSettingsNode standbyParentNode)
    {
      // Only the plug-in and the device symbol are checked; either parent node may be null.
      if (plugIn == null)
        throw new ArgumentNullException("plugIn");
      if (deviceSymbol == null)
        throw new ArgumentNullException("deviceSymbol");
      PlugIn = plugIn;
      DeviceSymbol = deviceSymbol;
      ShutdownParentNode = shutdownParentNode;
      StandbyParentNode = standbyParentNode;
    }

    protected ISmartXPlugIn PlugIn { get; private set; }
    protected ISymbol DeviceSymbol { get; private set; }
    protected ISmartXSettingsNode ShutdownParentNode { get; private set; }
    protected ISmartXSettingsNode StandbyParentNode { get; private set; }
    /// <summary>
    /// These two are read through the plug-in on every access and are not cached.
    /// </summary>
    protected ISmartXSettings ShutdownSettings { get { return PlugIn.SmartShutdown.Settings; } }
    protected IStartupTaskCollection ShutdownTasks { get { return PlugIn.SmartShutdown.Tasks; } }

    public abstract void CreateComponents();
  }

  /// <summary>
  /// Brings the flow down to a final flow: over one minute from the current flow, or, with a custom gradient,
  /// once the gradient has run (in the final stage).
  /// </summary>
  public class PumpRampDownFlowComponent
  {
    private const int RampSteps = 4;

    public PumpRampDownFlowComponent(ISmartX smartX, ISymbol device, ISmartXSettingsNode parent, ISmartXCustomGradientNode gradient)
    {
      INumericProperty flow = DeviceHelper.GenericPump.GetFlowSymbol(device);
      FinalFlowSettings = smartX.Settings.CreatePropertyNode(flow, "Final flow", 0);
      FinalFlowSettings.IsAdvancedSetting = false;
      parent.Children.Add(FinalFlowSettings);
      smartX.Tasks.Add(new RampDownTask(this, flow, gradient), DeviceCategory.Pump);
    }

    public ISmartXPropertyNode FinalFlowSettings { get; private set; }

    private class RampDownTask : SmartXTask
    {
      private readonly PumpRampDownFlowComponent m_Component;
      private readonly INumericProperty m_Flow;
      private readonly ISmartXCustomGradientNode m_Gradient;

      public RampDownTask(PumpRampDownFlowComponent component, INumericProperty flow, ISmartXCustomGradientNode gradient)
      {
        m_Component = component;
        m_Flow = flow;
        m_Gradient = gradient;
      }

      public override void CreateSteps(ISmartXProgram program)
      {
        ISmartXPropertyNode final = m_Component.FinalFlowSettings;
        // A final-flow node that cannot create steps or has no value adds no step at all.
        if (!final.CanCreateSteps || !final.Value.HasValue)
          return;
        string stage = SmartShutdownStage.RampDown.ToString();
        // An enabled gradient that has points replaces the ramp: the final flow is set once, in
        // the Final stage at TimeOffset.
        if (m_Gradient != null && m_Gradient.CanCreateSteps && m_Gradient.Points.Count > 0)
        {
          program.AddStep(SmartShutdownStage.Final.ToString(), TimeOffset, m_Flow, StartupComponentBase.Format(final.Value.Value));
          return;
        }
        // Starts from the online flow, else the method value, else the final flow itself, in which
        // case every step equals the final flow.
        double start = m_Flow.OnlineValue ?? m_Flow.Value ?? final.Value.Value;
        // Adds RampSteps + 1 steps at 0, 0.25, 0.5, 0.75 and 1 min; going from 1.0 to 0.2 they
        // read 1, 0.8, 0.6, 0.4, 0.2, rounded to six decimals.
        for (int i = 0; i <= RampSteps; i++)
          program.AddStep(stage, MethodTime.FromMinutes((double)i / RampSteps),
            m_Flow, StartupComponentBase.Format(Math.Round(start + (final.Value.Value - start) * i / RampSteps, 6)));
      }
    }
  }

  /// <summary>The pressure limits a pump keeps while it is brought down (set before the ramp).</summary>
  public class PumpPressureComponent
  {
    public PumpPressureComponent(ISmartX smartX, ISymbol device, ISmartXSettingsNode parent, ISmartXPropertyNode flowSettings)
    {
      ISmartXCategoryNode category = smartX.Settings.CreateCategoryNode(new SettingsID(device, "PressureLimits"), "Pressure limits");
      // A child that is not an IProperty is passed on as null.
      LowerLimitSettings = smartX.Settings.CreatePropertyNode(device.Child("Pressure.LowerLimit") as IProperty, "Lower limit");
      UpperLimitSettings = smartX.Settings.CreatePropertyNode(device.Child("Pressure.UpperLimit") as IProperty, "Upper limit");
      category.Children.Add(LowerLimitSettings);
      category.Children.Add(UpperLimitSettings);
      parent.Children.Add(category);
      // Both limits are set in the Prepare stage.
      smartX.Tasks.Add(new SimplePropertyTask(LowerLimitSettings, SmartShutdownStage.Prepare.ToString()), DeviceCategory.Pump);
      smartX.Tasks.Add(new SimplePropertyTask(UpperLimitSettings, SmartShutdownStage.Prepare.ToString()), DeviceCategory.Pump);
    }

    public ISmartXPropertyNode LowerLimitSettings { get; private set; }
    public ISmartXPropertyNode UpperLimitSettings { get; private set; }
  }

  /// <summary>Runs the user's custom flow gradient: the flow of each point at its time.</summary>
  public class CustomGradientTask : SmartXTask
  {
    private readonly ISmartXCustomGradientNode m_Gradient;

    public CustomGradientTask(ISmartXCustomGradientNode gradient)
    {
      m_Gradient = gradient;
    }

    public override void CreateSteps(ISmartXProgram program)
    {
      // The flow symbol comes from the gradient's own device; a disabled gradient or a device
      // without a flow symbol adds nothing.
      ISymbol flow = DeviceHelper.GenericPump.GetFlowSymbol(m_Gradient.Device);
      if (!m_Gradient.CanCreateSteps || flow == null)
        return;
      // Adds one step per point, at the point's own time and in list order, all in the RampDown
      // stage.
      foreach (GradientPoint point in m_Gradient.Points)
        program.AddStep(SmartShutdownStage.RampDown.ToString(), point.Time, flow, StartupComponentBase.Format(point.Flow));
    }
  }
}
