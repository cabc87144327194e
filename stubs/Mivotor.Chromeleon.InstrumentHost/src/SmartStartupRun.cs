// Stands in for the host's smart start-up, shut-down and standby (until the program's own run joins the build):
// loads a smart start-up plug-in for a device, keeps the settings trees and tasks it adds, makes the program of a
// procedure from the tasks and runs its steps on the host's devices.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Threading;
using Mivotor.Chromeleon.DDK.V2.InstrumentMethodEditor;
using Mivotor.Chromeleon.DDK.V2.InstrumentMethodEditor.SmartX;
using Mivotor.Chromeleon.DDK.V2.Symbols;
using V2 = Mivotor.Chromeleon.DDK.V2.Symbols.Client;

namespace Mivotor.Chromeleon.InstrumentHost
{
  public partial class InstrumentHost
  {
    /// <summary>The host's symbol table for V2 plug-ins: every device, each channel "Device_..." below its device.</summary>
    internal ClientSymbol CreateClientSymbols()
    {
      ClientSymbol root = ClientSymbols.CreateRoot();
      List<HostDevice> devices = Devices.ToList();
      foreach (HostDevice device in devices.Where(d => !(d is HostChannel)))
      {
        ClientDevice client = ClientSymbols.AddHostDevice(root, device);
        foreach (HostChannel channel in devices.OfType<HostChannel>().Where(c => c.Name.StartsWith(device.Name + "_", StringComparison.OrdinalIgnoreCase)))
          ClientSymbols.AddHostDevice(client, channel, SymbolType.PropertySink);
      }
      return root;
    }

    /// <summary>Creates the smart start-up plug-in of an assembly (the class with IInitSmartXPlugIn) for a device.</summary>
    public SmartXRun LoadSmartX(string assemblyPath, string deviceName)
    {
      Assembly assembly = MethodEditorSession.LoadPlugIn(assemblyPath);
      Type type = assembly.GetTypes().FirstOrDefault(t => typeof(IInitSmartXPlugIn).IsAssignableFrom(t) && !t.IsAbstract);
      if (type == null)
        throw new ArgumentException("no smart start-up plug-in (IInitSmartXPlugIn) in " + assemblyPath);
      return new SmartXRun(this, (IInitSmartXPlugIn)Activator.CreateInstance(type), deviceName);
    }

    private SmartXRun m_SmartX;
    private double m_Speed = 1.0;

    /// <summary>
    /// Runs a smart start-up step of the command line: "smartx plugin.dll[@Device]", "speed factor",
    /// "setting procedure:node=value", "settings procedure", "steps procedure", "procedure procedure".
    /// Returns false for other steps.
    /// </summary>
    public bool ExecuteV2(string step)
    {
      int split = step.IndexOf(' ');
      string verb = split < 0 ? step : step.Substring(0, split), rest = split < 0 ? string.Empty : step.Substring(split + 1).Trim();
      switch (verb)
      {
        case "smartx":
          int at = rest.LastIndexOf('@');
          m_SmartX = LoadSmartX(at < 0 ? rest : rest.Substring(0, at), at < 0 ? "Pump" : rest.Substring(at + 1));
          m_SmartX.Speed = m_Speed;
          return true;
        case "speed":
          m_Speed = double.Parse(rest, CultureInfo.InvariantCulture);
          if (m_SmartX != null)
            m_SmartX.Speed = m_Speed;
          if (m_Driver is SimulatedPump)
            ((SimulatedPump)m_Driver).Speed = m_Speed;
          return true;
        case "setting":
          int colon = rest.IndexOf(':'), equals = rest.IndexOf('=');
          SmartX.Set(rest.Substring(0, colon), rest.Substring(colon + 1, equals - colon - 1).Trim(), rest.Substring(equals + 1).Trim());
          return true;
        case "settings":
          Log(SmartX.Settings(rest).TrimEnd());
          return true;
        case "steps":
          foreach (string line in SmartX.Program(rest))
            Log(line);
          return true;
        case "procedure":
          SmartX.Run(rest);
          return true;
        default:
          return false;
      }
    }

    private SmartXRun SmartX
    {
      get { return m_SmartX ?? throw new InvalidOperationException("no smart start-up plug-in loaded (--smartx)"); }
    }

    internal V2.ISymbol FindClientDevice(ClientSymbol root, string name)
    {
      return root.Child(name) ?? throw new ArgumentException("no device " + name);
    }
  }

  /// <summary>A smart start-up plug-in at work for one device: its start-up, shut-down and standby.</summary>
  public class SmartXRun : ISmartXPlugIn
  {
    private readonly InstrumentHost m_Host;
    private readonly Dictionary<string, SmartXProcedure> m_Procedures = new Dictionary<string, SmartXProcedure>(StringComparer.OrdinalIgnoreCase);

    internal SmartXRun(InstrumentHost host, IInitSmartXPlugIn plugIn, string deviceName)
    {
      m_Host = host;
      ClientSymbol root = host.CreateClientSymbols();
      Symbol = host.FindClientDevice(root, deviceName);
      BaseMethod = new EditMethod(root, EditMode.EditMethod);
      // In this stub, standby is built with the same stage order as shutdown and differs from it
      // only in the settings and tasks a plug-in adds to it.
      m_Procedures["startup"] = new SmartXProcedure(this, typeof(SmartStartupStage));
      m_Procedures["shutdown"] = new SmartXProcedure(this, typeof(SmartShutdownStage));
      m_Procedures["standby"] = new SmartXProcedure(this, typeof(SmartShutdownStage));
      plugIn.Initialize(this);
    }

    /// <summary>How much faster than real time steps are run (60: a minute of program in a second).</summary>
    public double Speed { get; set; } = 1.0;

    public V2.ISymbol Symbol { get; }
    public IBaseMethod BaseMethod { get; private set; }
    public ISmartStartup SmartStartup { get { return m_Procedures["startup"]; } }
    public ISmartShutdown SmartShutdown { get { return m_Procedures["shutdown"]; } }
    public ISmartShutdown SmartStandby { get { return m_Procedures["standby"]; } }
    public event EventHandler<SmartXMethodChangedArgs> BaseMethodChanged;

    internal SmartXProcedure Procedure(string name)
    {
      SmartXProcedure procedure;
      if (!m_Procedures.TryGetValue(name, out procedure))
        throw new ArgumentException("no procedure " + name + " (startup, shutdown, standby)");
      return procedure;
    }

    /// <summary>The method the procedures lead to, as "Device.Property=value" set in its instrument set-up.</summary>
    public void UseMethod(params string[] assignments)
    {
      var method = new EditMethod(((EditMethod)BaseMethod).Root, EditMode.EditMethod);
      foreach (string assignment in assignments)
        method.Assign(assignment);
      BaseMethod = method;
      BaseMethodChanged?.Invoke(this, new SmartXMethodChangedArgs(method));
    }

    /// <summary>The settings tree of a procedure, a node a line.</summary>
    public string Settings(string procedure)
    {
      return Procedure(procedure).Describe();
    }

    /// <summary>Sets a node: "on"/"off" selects it, a number is a property node's value, "min:flow;..." a gradient.</summary>
    public void Set(string procedure, string node, string value)
    {
      Procedure(procedure).Set(node, value);
    }

    /// <summary>The steps of a procedure ("minutes set|run Path value"); with sequence, the tasks for sequence editing too.</summary>
    public IList<string> Program(string procedure, bool sequence = false)
    {
      return Procedure(procedure).Build(sequence).Select(step => step.ToString()).ToList();
    }

    /// <summary>Makes the program of a procedure and runs its steps on the host at their times.</summary>
    public void Run(string procedure, bool sequence = false)
    {
      List<SmartXStep> steps = Procedure(procedure).Build(sequence);
      m_Host.Log(string.Format("{0}: {1} steps", procedure, steps.Count));
      DateTime start = DateTime.UtcNow;
      foreach (SmartXStep step in steps)
      {
        // Each step waits until its program time, divided by Speed, has passed since the start of
        // the run. With Speed 60, a step at 2 minutes runs about 2 s in, and a step whose time has
        // already passed runs at once.
        TimeSpan due = TimeSpan.FromMinutes(step.Minutes / Speed) - (DateTime.UtcNow - start);
        if (due > TimeSpan.Zero)
          Thread.Sleep(due);
        m_Host.Log(step.ToString());
        Execute(step);
      }
      m_Host.Log(procedure + ": end");
    }

    private void Execute(SmartXStep step)
    {
      // The paths "Message" and "Wait" are handled here rather than on a device: the first is only
      // logged, and the second polls a condition through WaitFor.
      if (step.Symbol.Path == "Message")
        m_Host.Log("message: " + step.Value);
      else if (step.Symbol.Path == "Wait")
        WaitFor(step.Value);
      else if (step.Symbol is V2.ICommand)
        m_Host.Run(step.Symbol.Path, step.Value.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries));
      else
        m_Host.Set(step.Symbol.Path, step.Value);
    }

    /// <summary>Waits until a condition "A = B", "A &lt;= B" or "A &gt;= B" (each a property path or a value) holds.</summary>
    private void WaitFor(string condition)
    {
      string op = new[] { "<=", ">=", "=" }.First(o => condition.Contains(o));
      string[] sides = condition.Split(new[] { op }, 2, StringSplitOptions.None);
      // The wait gives up after 10 minutes of program time, which is 10 s of real time at Speed
      // 60.
      DateTime end = DateTime.UtcNow + TimeSpan.FromMinutes(10 / Speed);
      while (!Holds(Value(sides[0].Trim()), op, Value(sides[1].Trim())))
      {
        if (DateTime.UtcNow > end)
          throw new TimeoutException("waited in vain for " + condition);
        Thread.Sleep(10);
      }
      m_Host.Log("wait: " + condition + " holds");
    }

    private string Value(string operand)
    {
      try
      {
        return m_Host.GetValue(operand);
      }
      catch (ArgumentException)
      {
        return operand;
      }
    }

    private static bool Holds(string left, string op, string right)
    {
      double l, r;
      bool numbers = double.TryParse(left, NumberStyles.Float, CultureInfo.InvariantCulture, out l)
        & double.TryParse(right, NumberStyles.Float, CultureInfo.InvariantCulture, out r);
      if (op == "=")
        return numbers ? l == r : string.Equals(left, right, StringComparison.OrdinalIgnoreCase);
      return numbers && (op == "<=" ? l <= r : l >= r);
    }
  }

  internal class SmartXStep
  {
    public double Minutes;
    public V2.ISymbol Symbol;
    public string Value;

    public override string ToString()
    {
      return string.Format(CultureInfo.InvariantCulture, "{0:0.000} {1} {2}{3}", Minutes, Symbol is V2.ICommand ? "run" : "set",
        Symbol.Path, Symbol is V2.ICommand ? (Value.Length > 0 ? " " + Value : string.Empty) : "=" + Value);
    }
  }

  /// <summary>One procedure: the settings tree and tasks a plug-in adds, and the program made from them.</summary>
  internal class SmartXProcedure : ISmartStartup, ISmartShutdown, ISmartXSettings, IStartupTaskCollection, ISmartXProgram
  {
    private readonly Type m_Stages;
    private readonly List<SettingsNode> m_Roots = new List<SettingsNode>();
    private readonly List<SettingsNode> m_Nodes = new List<SettingsNode>();
    private readonly List<Tuple<SmartXTask, StartupScope>> m_Tasks = new List<Tuple<SmartXTask, StartupScope>>();
    private List<Tuple<string, MethodTime, V2.ISymbol, string>> m_Steps;
    private Dictionary<string, double> m_Delays;

    public SmartXProcedure(IPlugInBase plugIn, Type stages)
    {
      PlugIn = plugIn;
      m_Stages = stages;
    }

    public IPlugInBase PlugIn { get; }
    public ISmartXSettings Settings { get { return this; } }
    public IStartupTaskCollection Tasks { get { return this; } }

    private T Node<T>(T node) where T : SettingsNode
    {
      m_Nodes.Add(node);
      return node;
    }

    /// <summary>
    /// This stub ignores the category. Each registered device becomes a root of the settings tree
    /// and, like every node, can be found by Set.
    /// </summary>
    public ISmartXDeviceNode RegisterDevice(DeviceCategory category, V2.ISymbol device)
    {
      var node = Node(new DeviceNode(device.Path, device.Name));
      m_Roots.Add(node);
      return node;
    }

    public ISmartXCategoryNode CreateCategoryNode(SettingsID id, string name)
    {
      return Node(new CategoryNode(id.Id, name));
    }

    public ISmartXCategoryNode CreateCategoryNode(V2.ISymbol symbol, string id, string name, string helpText)
    {
      return Node(new CategoryNode(new SettingsID(symbol, id).Id, name) { HelpText = helpText });
    }

    public ISmartXPropertyNode CreatePropertyNode(V2.IProperty symbol, string name)
    {
      return CreatePropertyNode(symbol, name, null);
    }

    public ISmartXPropertyNode CreatePropertyNode(V2.IProperty symbol, string name, double? defaultValue)
    {
      if (symbol == null)
        throw new ArgumentNullException("symbol", "no symbol for the setting " + name);
      var numeric = symbol as V2.INumericProperty;
      return Node(new PropertyNode(symbol, name) { Value = defaultValue ?? (numeric == null ? null : numeric.OnlineValue ?? numeric.Value) });
    }

    public ISmartXCustomGradientNode CreateCustomGradientNode(SettingsID id, V2.ISymbol device, string name)
    {
      return Node(new GradientNode(id.Id, name, device));
    }

    public void Add(SmartXTask task, DeviceCategory category)
    {
      Add(task, category, StartupScope.All);
    }

    /// <summary>
    /// The category is not kept here, only the scope, which Build uses to leave out
    /// EditSequenceOnly tasks unless a sequence is being built.
    /// </summary>
    public void Add(SmartXTask task, DeviceCategory category, StartupScope scope)
    {
      m_Tasks.Add(Tuple.Create(task, scope));
    }

    public void AddStep(string stage, MethodTime offset, V2.ISymbol symbol, string value)
    {
      m_Steps.Add(Tuple.Create(stage, offset, symbol, value));
    }

    public void DelayStage(string stage, MethodTime delay)
    {
      double before;
      m_Delays[stage] = Math.Max(delay.Minutes, m_Delays.TryGetValue(stage, out before) ? before : 0);
    }

    public string Describe()
    {
      var text = new StringBuilder();
      foreach (SettingsNode root in m_Roots)
        root.Describe(text, 0);
      return text.ToString();
    }

    /// <summary>Finds a node by its name, id or property path (the first that fits) and sets it.</summary>
    public void Set(string name, string value)
    {
      SettingsNode node = m_Nodes.FirstOrDefault(n => string.Equals(n.Name, name, StringComparison.OrdinalIgnoreCase))
        ?? m_Nodes.FirstOrDefault(n => string.Equals(n.Id, name, StringComparison.OrdinalIgnoreCase))
        ?? m_Nodes.OfType<PropertyNode>().FirstOrDefault(n => string.Equals(n.Symbol.Path, name, StringComparison.OrdinalIgnoreCase));
      if (node == null)
        throw new ArgumentException("no setting " + name);
      node.Set(value);
    }

    /// <summary>
    /// Refreshes the devices' default selection, refuses settings with faults, lets every task of the scope write
    /// its steps and places the stages one after the other (a stage lasts until its last step or its delay).
    /// </summary>
    public List<SmartXStep> Build(bool sequence)
    {
      foreach (DeviceNode device in m_Roots.OfType<DeviceNode>())
        device.Refresh();
      SettingsNode faulty = m_Nodes.FirstOrDefault(n => n.Error != null && n.CanCreateSteps);
      if (faulty != null)
        throw new InvalidOperationException(faulty.Name + ": " + faulty.Error);
      m_Steps = new List<Tuple<string, MethodTime, V2.ISymbol, string>>();
      m_Delays = new Dictionary<string, double>();
      foreach (var task in m_Tasks.Where(t => t.Item2 != StartupScope.EditSequenceOnly || sequence))
        task.Item1.CreateSteps(this);
      // Stages are ordered by where their names appear in the stage enum, and names not in it go
      // last. Each stage starts where the one before it ends: if a stage's steps reach 3 min and
      // its delay is 5 min, the next stage starts 5 min later.
      var order = Enum.GetNames(m_Stages).ToList();
      var stages = m_Steps.Select(s => s.Item1).Concat(m_Delays.Keys).Distinct()
        .OrderBy(s => order.IndexOf(s) < 0 ? int.MaxValue : order.IndexOf(s)).ToList();
      var steps = new List<SmartXStep>();
      double start = 0;
      foreach (string stage in stages)
      {
        var own = m_Steps.Where(s => s.Item1 == stage).ToList();
        steps.AddRange(own.Select(s => new SmartXStep { Minutes = start + s.Item2.Minutes, Symbol = s.Item3, Value = s.Item4 }));
        double delay;
        start += Math.Max(own.Select(s => s.Item2.Minutes).DefaultIfEmpty(0).Max(), m_Delays.TryGetValue(stage, out delay) ? delay : 0);
      }
      // The sort keeps steps that share a time in the order they were written, because the index
      // breaks ties.
      return steps.Select((s, i) => Tuple.Create(s, i)).OrderBy(t => t.Item1.Minutes).ThenBy(t => t.Item2).Select(t => t.Item1).ToList();
    }
  }

  internal abstract class SettingsNode : ISmartXSettingsNode
  {
    private readonly NodeList m_Children;
    private bool m_Selectable;

    protected SettingsNode(string id, string name)
    {
      Id = id;
      Name = name;
      m_Children = new NodeList(this);
      Selected = true;
      IsAdvancedSetting = true;
    }

    public string Id { get; }
    public string Name { get; }
    public string HelpText { get; set; }
    public bool IsAdvancedSetting { get; set; }
    public IList<ISmartXSettingsNode> Children { get { return m_Children; } }
    public SettingsNode Parent { get; set; }
    public bool Selected { get; set; }
    public string Error { get; set; }
    public bool CanCreateSteps { get { return (!m_Selectable || Selected) && (Parent == null || Parent.CanCreateSteps); } }

    public void SetSelectable(bool selectable)
    {
      m_Selectable = selectable;
    }

    public virtual void Set(string value)
    {
      Selected = !string.Equals(value, "off", StringComparison.OrdinalIgnoreCase);
    }

    protected virtual string Shown { get { return m_Selectable ? (Selected ? "[x] " : "[ ] ") : string.Empty; } }

    internal void Describe(StringBuilder text, int depth)
    {
      text.Append(' ', depth * 2).Append(Shown).Append(Name).Append(Error != null ? "  (!) " + Error : string.Empty).AppendLine();
      foreach (SettingsNode child in m_Children)
        child.Describe(text, depth + 1);
    }

    private class NodeList : System.Collections.ObjectModel.Collection<ISmartXSettingsNode>
    {
      private readonly SettingsNode m_Owner;

      public NodeList(SettingsNode owner)
      {
        m_Owner = owner;
      }

      protected override void InsertItem(int index, ISmartXSettingsNode item)
      {
        ((SettingsNode)item).Parent = m_Owner;
        base.InsertItem(index, item);
      }
    }
  }

  internal class DeviceNode : SettingsNode, ISmartXDeviceNode
  {
    public DeviceNode(string id, string name)
      : base(id, name)
    {
      SetSelectable(true);
    }

    public event EventHandler<SmartXUpdateValueArgs> OnUpdateSelected;

    public void UpdateDefaultSelected(bool selected)
    {
      Selected = selected;
    }

    /// <summary>Asks the plug-in for the default selection (the host's own default, selected, stays when nobody answers).</summary>
    internal void Refresh()
    {
      // The event is raised with empty arguments. If no handler calls UpdateDefaultSelected, the
      // node keeps the selection it had.
      OnUpdateSelected?.Invoke(this, new SmartXUpdateValueArgs());
    }
  }

  internal class CategoryNode : SettingsNode, ISmartXCategoryNode
  {
    public CategoryNode(string id, string name)
      : base(id, name)
    {
    }
  }

  internal class PropertyNode : SettingsNode, ISmartXPropertyNode
  {
    private double? m_Value;

    public PropertyNode(V2.IProperty symbol, string name)
      : base(symbol.Path, name)
    {
      Symbol = symbol;
    }

    public V2.IProperty Symbol { get; }
    public event EventHandler ValueChanged;

    public double? Value
    {
      get { return m_Value; }
      set
      {
        m_Value = value;
        ValueChanged?.Invoke(this, EventArgs.Empty);
      }
    }

    public override void Set(string value)
    {
      Value = double.Parse(value, CultureInfo.InvariantCulture);
    }

    protected override string Shown
    {
      get { return Symbol.Path + " = " + (m_Value.HasValue ? m_Value.Value.ToString(CultureInfo.InvariantCulture) : "(none)") + "  "; }
    }
  }

  internal class GradientNode : SettingsNode, ISmartXCustomGradientNode
  {
    public GradientNode(string id, string name, V2.ISymbol device)
      : base(id, name)
    {
      Device = device;
    }

    public V2.ISymbol Device { get; }
    public IList<GradientPoint> Points { get; } = new List<GradientPoint>();

    /// <summary>"minutes:flow;minutes:flow ..."</summary>
    public override void Set(string value)
    {
      Points.Clear();
      foreach (string point in value.Split(new[] { ';' }, StringSplitOptions.RemoveEmptyEntries))
      {
        string[] parts = point.Split(':');
        Points.Add(new GradientPoint(MethodTime.FromMinutes(double.Parse(parts[0], CultureInfo.InvariantCulture)), double.Parse(parts[1], CultureInfo.InvariantCulture)));
      }
    }
  }
}
