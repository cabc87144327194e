using System;
using System.Collections.Generic;
using Mivotor.Chromeleon.DDK.V2.InstrumentMethodEditor;
using Mivotor.Chromeleon.DDK.V2.Symbols;
using Mivotor.Chromeleon.DDK.V2.Symbols.Client;

namespace Mivotor.Chromeleon.DDK.V2.InstrumentMethodEditor.SmartX
{
  /// <summary>A smart start-up/shut-down plug-in: the host creates it and calls Initialize once.</summary>
  public interface IInitSmartXPlugIn
  {
    void Initialize(ISmartXPlugIn plugIn);
  }

  /// <summary>What the host gives a smart start-up/shut-down plug-in: the three procedures it adds to.</summary>
  public interface ISmartXPlugIn : IPlugInBase
  {
    ISmartStartup SmartStartup { get; }
    ISmartShutdown SmartShutdown { get; }
    ISmartShutdown SmartStandby { get; }

    /// <summary>Raised when the method the procedures start from changes.</summary>
    event EventHandler<SmartXMethodChangedArgs> BaseMethodChanged;
  }

  /// <summary>One procedure: its settings tree (what the user picks) and its tasks (which make the steps).</summary>
  public interface ISmartX
  {
    IPlugInBase PlugIn { get; }
    ISmartXSettings Settings { get; }
    IStartupTaskCollection Tasks { get; }
  }

  public interface ISmartStartup : ISmartX
  {
  }

  public interface ISmartShutdown : ISmartX
  {
  }

  public interface IStartupTaskCollection
  {
    void Add(SmartXTask task, DeviceCategory category);
    void Add(SmartXTask task, DeviceCategory category, StartupScope scope);
  }

  /// <summary>Creates the nodes of a procedure's settings tree.</summary>
  public interface ISmartXSettings
  {
    ISmartXDeviceNode RegisterDevice(DeviceCategory category, ISymbol device);
    ISmartXCategoryNode CreateCategoryNode(SettingsID id, string name);
    ISmartXCategoryNode CreateCategoryNode(ISymbol symbol, string id, string name, string helpText);
    ISmartXPropertyNode CreatePropertyNode(IProperty symbol, string name);

    /// <summary>A node for a property's value; without a default the property's current value is used.</summary>
    ISmartXPropertyNode CreatePropertyNode(IProperty symbol, string name, double? defaultValue);

    ISmartXCustomGradientNode CreateCustomGradientNode(SettingsID id, ISymbol device, string name);
  }

  public interface ISmartXSettingsNode
  {
    string Name { get; }
    string HelpText { get; set; }
    bool IsAdvancedSetting { get; set; }
    IList<ISmartXSettingsNode> Children { get; }
    bool Selected { get; set; }

    /// <summary>True while this node and every node above it are selected (a node that cannot be selected counts as selected).</summary>
    bool CanCreateSteps { get; }

    /// <summary>A settings fault shown at the node (the procedure is not run while one is set).</summary>
    string Error { get; set; }

    void SetSelectable(bool selectable);
  }

  public interface ISmartXDeviceNode : ISmartXSettingsNode
  {
    /// <summary>Asked when the host refreshes the node's default selection; a handler sets it with UpdateDefaultSelected.</summary>
    event EventHandler<SmartXUpdateValueArgs> OnUpdateSelected;

    void UpdateDefaultSelected(bool selected);
  }

  public interface ISmartXCategoryNode : ISmartXSettingsNode
  {
  }

  public interface ISmartXPropertyNode : ISmartXSettingsNode
  {
    IProperty Symbol { get; }
    double? Value { get; set; }
    event EventHandler ValueChanged;
  }

  /// <summary>A flow gradient the user defines (time, flow), e.g. to bring a pump down on shut-down.</summary>
  public interface ISmartXCustomGradientNode : ISmartXSettingsNode
  {
    ISymbol Device { get; }
    IList<GradientPoint> Points { get; }
  }

  public class GradientPoint
  {
    public GradientPoint(MethodTime time, double flow)
    {
      Time = time;
      Flow = flow;
    }

    public MethodTime Time { get; private set; }
    public double Flow { get; private set; }
  }

  /// <summary>Names a settings node: the symbol it belongs to and a name.</summary>
  public class SettingsID
  {
    public SettingsID(ISymbol symbol, string name)
    {
      Id = symbol.Path + "." + name;
    }

    public string Id { get; private set; }

    public override string ToString()
    {
      return Id;
    }
  }

  public enum DeviceCategory
  {
    Hardware,
    Pump,
    Sampler,
    Detector
  }

  /// <summary>When a task applies: always, for analysis runs, or only when editing a sequence.</summary>
  public enum StartupScope
  {
    All,
    Analysis,
    EditSequenceOnly
  }

  /// <summary>The stages of a start-up, in the order they run.</summary>
  public enum SmartStartupStage
  {
    BeginSetup,
    Purge,
    Idle,
    FlowRamp,
    Equilibration,
    BeforeSampleIntro,
    AfterSampleIntro
  }

  /// <summary>The stages of a shut-down or standby, in the order they run.</summary>
  public enum SmartShutdownStage
  {
    Prepare,
    RampDown,
    Final
  }

  public class SmartXUpdateValueArgs : EventArgs
  {
    public bool Handled { get; set; }
  }

  public class SmartXMethodChangedArgs : EventArgs
  {
    public SmartXMethodChangedArgs(IBaseMethod method)
    {
      Method = method;
    }

    public IBaseMethod Method { get; private set; }
  }

  /// <summary>The program a procedure's tasks write: steps at an offset into a stage.</summary>
  public interface ISmartXProgram
  {
    /// <summary>A step: a property assignment (value) or a command (value = its parameter text).</summary>
    void AddStep(string stage, MethodTime offset, ISymbol symbol, string value);

    /// <summary>Keeps a stage running at least this long after its start.</summary>
    void DelayStage(string stage, MethodTime delay);
  }

  /// <summary>A task of a procedure: writes its steps when the procedure is made.</summary>
  public abstract class SmartXTask
  {
    /// <summary>The offset of the task's steps into their stage.</summary>
    public MethodTime TimeOffset { get; set; }

    public abstract void CreateSteps(ISmartXProgram program);
  }
}
