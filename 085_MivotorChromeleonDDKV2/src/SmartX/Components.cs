using System;
using System.Collections.Generic;
using System.Linq;
using Mivotor.Chromeleon.DDK.V2.InstrumentMethodEditor.SmartX.StartupComponents;
using Mivotor.Chromeleon.DDK.V2.Symbols;
using Mivotor.Chromeleon.DDK.V2.Symbols.Client;

namespace Mivotor.Chromeleon.DDK.V2.InstrumentMethodEditor.SmartX.Components
{
  /// <summary>The solvent composition of a pump (percent by solvent property) as taken by Init.</summary>
  public class PumpSolventState
  {
    private readonly Dictionary<string, double> m_Percentages = new Dictionary<string, double>();

    public PumpSolventState(IEnumerable<IStruct> solvents)
    {
      Solvents = solvents.ToList();
    }

    public IList<IStruct> Solvents { get; private set; }

    public IDictionary<string, double> Percentages { get { return m_Percentages; } }

    public void Init()
    {
      m_Percentages.Clear();
      foreach (var property in Solvents.Select(s => s.DefaultSetProperty).OfType<INumericProperty>())
        m_Percentages[property.Path] = property.OnlineValue ?? property.Value ?? 0;
    }
  }

  /// <summary>The solvent composition the application starts with: one node a solvent (%B, %C ...), preset to the current one.</summary>
  public class ApplicationSolventSettings
  {
    private readonly ISmartXCategoryNode m_Category;
    private readonly List<ISmartXPropertyNode> m_Nodes = new List<ISmartXPropertyNode>();

    public ApplicationSolventSettings(ISmartX smartX, ISymbol device)
    {
      m_Category = smartX.Settings.CreateCategoryNode(new SettingsID(device, "ApplicationSolvent"), "Application solvent composition");
      foreach (IStruct solvent in DeviceHelper.GenericPump.GetSolventSymbols(device, false))
      {
        ISmartXPropertyNode node = smartX.Settings.CreatePropertyNode(solvent.DefaultSetProperty, solvent.Name);
        m_Nodes.Add(node);
        m_Category.Children.Add(node);
      }
    }

    public IList<ISmartXPropertyNode> Nodes { get { return m_Nodes; } }

    public void AddSettingsNodesToParent(ISmartXSettingsNode parent)
    {
      parent.Children.Add(m_Category);
    }

    internal void CreateSteps(ISmartXProgram program, string stage, MethodTime offset)
    {
      foreach (ISmartXPropertyNode node in m_Nodes.Where(n => n.CanCreateSteps && n.Value.HasValue))
        program.AddStep(stage, offset, node.Symbol, StartupComponentBase.Format(node.Value.Value));
    }
  }

  /// <summary>The flow a pump reaches at the end of the start-up.</summary>
  public class PumpFlowSettings
  {
    public PumpFlowSettings(ISymbol device, INumericProperty flow, ISmartX smartX, double defaultFlow)
    {
      FinalFlowNode = smartX.Settings.CreatePropertyNode(flow, "Final flow", defaultFlow);
    }

    public ISmartXPropertyNode FinalFlowNode { get; private set; }
  }

  /// <summary>The flush of the solvent lines: the flow, and the time each line is flushed.</summary>
  public class FlushSystemSettings
  {
    public FlushSystemSettings(ISmartX smartX, ISymbol device)
    {
      INumericProperty flow = DeviceHelper.GenericPump.GetFlowSymbol(device);
      FlushFlowNode = smartX.Settings.CreatePropertyNode(flow, "Flush flow", flow.DataType == null ? 1.0 : Symbols.TypeHelper.TypeHelper.ConvertUnitOfConstant(flow.DataType, "ml/min", 1.0, true));
      FlushTime = MethodTime.FromMinutes(2);
    }

    public ISmartXPropertyNode FlushFlowNode { get; private set; }
    public MethodTime FlushTime { get; set; }

    public void AddSettingsNodesToParent(ISmartXSettingsNode parent)
    {
      parent.Children.Add(FlushFlowNode);
    }
  }

  /// <summary>Checks the value of one node against another whenever either changes; a fault is set on the first node.</summary>
  public class ValueConstraintChecker
  {
    private readonly ISmartXPropertyNode m_Value1;
    private readonly ISmartXPropertyNode m_Value2;
    private Func<double, double, bool> m_Constraint;
    private string m_Message;

    public ValueConstraintChecker(ISmartXPropertyNode value1, ISmartXPropertyNode value2)
    {
      m_Value1 = value1;
      m_Value2 = value2;
      m_Value1.ValueChanged += (sender, e) => Check();
      m_Value2.ValueChanged += (sender, e) => Check();
    }

    /// <summary>value1 must be at least minDifference above value2.</summary>
    public static Func<double, double, bool> Val1GreaterEqualVal2(double minDifference)
    {
      return (value1, value2) => value1 >= value2 + minDifference;
    }

    public void SetConstraint(Func<double, double, bool> constraint, string message)
    {
      m_Constraint = constraint;
      m_Message = message;
      Check();
    }

    /// <summary>Sets or clears the fault; nodes without values are not checked.</summary>
    public bool Check()
    {
      bool ok = m_Constraint == null || !m_Value1.Value.HasValue || !m_Value2.Value.HasValue || m_Constraint(m_Value1.Value.Value, m_Value2.Value.Value);
      m_Value1.Error = ok ? null : m_Message;
      return ok;
    }
  }
}
