// Stands in for the host's instrument method editor (until the program's own editor joins the build): a method in
// memory (stages with property and command steps, plug-in data), the device models and pages a V2 editor plug-in
// creates, the page events in the order the editor raises them, and a window showing the pages.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Windows.Forms;
using Mivotor.Chromeleon.DDK.V2.InstrumentMethodEditor;
using Mivotor.Chromeleon.DDK.V2.InstrumentMethodEditor.Components;
using Mivotor.Chromeleon.DDK.V2.InstrumentMethodEditor.Extensions;
using Mivotor.Chromeleon.DDK.V2.Symbols;
using Mivotor.Chromeleon.Help;
using V2 = Mivotor.Chromeleon.DDK.V2.Symbols.Client;

namespace Mivotor.Chromeleon.InstrumentHost
{
  /// <summary>An instrument method: per stage one time step of symbol steps, plus the plug-ins' data.</summary>
  public class EditMethod : IEditMethod, IStages, IMethodData
  {
    private readonly SortedDictionary<SeparationMethodStage, TimeStep> m_TimeSteps = new SortedDictionary<SeparationMethodStage, TimeStep>();
    private readonly Dictionary<string, byte[]> m_Blobs = new Dictionary<string, byte[]>();
    private readonly List<IFormattedMethodData> m_Formatted = new List<IFormattedMethodData>();

    internal EditMethod(ClientSymbol root, EditMode mode)
    {
      Root = root;
      Mode = mode;
    }

    internal ClientSymbol Root { get; }
    public V2.ISymbol SymbolTable { get { return Root; } }
    public EditMode Mode { get; }
    public bool IsDeviceViewSessionOpen { get; set; }
    public bool Modified { get; private set; }
    public IStages Stages { get { return this; } }
    public IMethodData MethodData { get { return this; } }
    public IList<IFormattedMethodData> FormattedData { get { return m_Formatted; } }

    public IEnumerable<ISymbolStep> GetAllSymbolSteps()
    {
      return m_TimeSteps.Values.SelectMany(t => t.SymbolSteps);
    }

    public ISymbolStep CreateStep(V2.ISymbol symbol, IEditorComponent component)
    {
      if (symbol is V2.IProperty)
        return new PropertyStep((V2.IProperty)symbol);
      if (symbol is V2.ICommand)
        return new CommandStep(symbol);
      throw new ArgumentException(symbol.Path + " is neither a property nor a command");
    }

    public void SetModified()
    {
      Modified = true;
    }

    public ITimeStep GetFirstTimeStepOfStage(SeparationMethodStage stage, bool create)
    {
      TimeStep step;
      if (!m_TimeSteps.TryGetValue(stage, out step) && create)
        m_TimeSteps[stage] = step = new TimeStep(stage);
      return step;
    }

    /// <summary>Adds "Device.Property=value" to the instrument set-up.</summary>
    public void Assign(string assignment)
    {
      Assign(SeparationMethodStage.InstrumentSetup, assignment);
    }

    private void Assign(SeparationMethodStage stage, string assignment)
    {
      int equals = assignment.IndexOf('=');
      string path = (equals < 0 ? assignment : assignment.Substring(0, equals)).Trim();
      V2.ISymbol symbol = Root.Child(path) ?? throw new ArgumentException("no symbol " + path);
      ISymbolStep step = CreateStep(symbol, null);
      if (step is PropertyStep)
        ((PropertyStep)step).SymbolValue.BindingValue = assignment.Substring(equals + 1).Trim();
      GetFirstTimeStepOfStage(stage, true).SymbolSteps.Add(step);
    }

    /// <summary>The value a step of the method gives a symbol, or null.</summary>
    public string ValueOf(string path)
    {
      PropertyStep step = GetAllSymbolSteps().OfType<PropertyStep>().LastOrDefault(s => s.Symbol.Path == path);
      return step == null ? null : Convert.ToString(step.SymbolValue.BindingValue, CultureInfo.InvariantCulture);
    }

    public IBlobDataId CreateBlobDataId(string id) { return new DataId(id); }
    public byte[] GetBlobData(IBlobDataId id) { byte[] data; return m_Blobs.TryGetValue(id.Id, out data) ? data : null; }
    public void AddBlobData(IBlobDataId id, byte[] data) { m_Blobs[id.Id] = data; Modified = true; }
    public IFormattedMethodDataId CreateFormattedDataId(string id, string subId) { return new DataId(subId == null ? id : id + "/" + subId); }

    public IFormattedMethodData CreateFormattedMethodData(IFormattedMethodDataId id, string name, string title, string text)
    {
      return new Formatted { Id = id, Name = name, Title = title, Text = text };
    }

    public void AddFormattedMethodData(IFormattedMethodData data)
    {
      m_Formatted.RemoveAll(f => f.Id.Id == data.Id.Id);
      m_Formatted.Add(data);
    }

    /// <summary>The method as text: "Stage: Path=value" or "Stage: Path" a step, then "blob id base64" a blob.</summary>
    public string Text
    {
      get
      {
        var text = new StringBuilder();
        foreach (TimeStep time in m_TimeSteps.Values)
        {
          foreach (ISymbolStep step in time.SymbolSteps)
            text.AppendLine(time.Stage + ": " + step);
        }
        foreach (var blob in m_Blobs)
          text.AppendLine("blob " + blob.Key + " " + Convert.ToBase64String(blob.Value));
        return text.ToString();
      }
    }

    internal static EditMethod Read(ClientSymbol root, string file)
    {
      var method = new EditMethod(root, file == null ? EditMode.CreateMethod : EditMode.EditMethod);
      foreach (string line in file == null ? new string[0] : File.ReadAllLines(file))
      {
        string[] words = line.Trim().Split(new[] { ' ' }, 3, StringSplitOptions.RemoveEmptyEntries);
        if (words.Length == 0 || words[0].StartsWith("#"))
          continue;
        if (words[0] == "blob")
          method.m_Blobs[words[1]] = Convert.FromBase64String(words[2]);
        else
          method.Assign((SeparationMethodStage)Enum.Parse(typeof(SeparationMethodStage), words[0].TrimEnd(':')), line.Substring(line.IndexOf(':') + 1));
      }
      return method;
    }

    private class TimeStep : ITimeStep
    {
      public TimeStep(SeparationMethodStage stage) { Stage = stage; }
      public SeparationMethodStage Stage { get; }
      public IList<ISymbolStep> SymbolSteps { get; } = new List<ISymbolStep>();
    }

    private class DataId : IBlobDataId, IFormattedMethodDataId
    {
      public DataId(string id) { Id = id; }
      public string Id { get; }
    }

    private class Formatted : IFormattedMethodData
    {
      public IFormattedMethodDataId Id { get; set; }
      public string Name { get; set; }
      public string Title { get; set; }
      public string Text { get; set; }
    }
  }

  internal class CommandStep : ISymbolStep
  {
    public CommandStep(V2.ISymbol symbol) { Symbol = symbol; }
    public V2.ISymbol Symbol { get; }
    public override string ToString() { return Symbol.Path; }
  }

  /// <summary>A property step; its value is what the user entered, read as a constant against the property's type.</summary>
  internal class PropertyStep : IPropertyStep, ISymbolValue, IValueExpression
  {
    public PropertyStep(V2.IProperty symbol) { Symbol = symbol; }

    public V2.ISymbol Symbol { get; }
    public ISymbolValue SymbolValue { get { return this; } }
    public IValueExpression ValueExpression { get { return this; } }
    public object BindingValue { get; set; }
    public ConstraintError ConstraintError { get; } = new ConstraintError();
    public bool IsValid { get { return ValueAsConstantDouble.HasValue || Symbol is V2.IStringProperty && BindingValue != null; } }

    /// <summary>A number in the type's range or a value name of the type; else null.</summary>
    public double? ValueAsConstantDouble
    {
      get
      {
        var type = (Symbol as V2.INumericProperty)?.DataType;
        string text = Convert.ToString(BindingValue, CultureInfo.InvariantCulture);
        double value;
        if (type == null || text == null)
          return null;
        if (type.NamedValues.TryGetValue(text, out value))
          return value;
        if (!double.TryParse(text, NumberStyles.Float, CultureInfo.InvariantCulture, out value))
          return null;
        return value < type.Minimum || value > type.Maximum ? null : value;
      }
    }

    public override string ToString() { return Symbol.Path + "=" + Convert.ToString(BindingValue, CultureInfo.InvariantCulture); }
  }

  /// <summary>
  /// The editor at work on one method for one V2 editor plug-in (or a page control of one): device models, pages
  /// (placed, initialized and bound to the method) and the page events.
  /// </summary>
  public class MethodEditorSession : IEditorPlugIn, IDeviceModelCollection
  {
    private readonly List<DeviceModel> m_Models = new List<DeviceModel>();

    internal MethodEditorSession(ClientSymbol root, string deviceName, EditMethod method)
    {
      Symbol = root.Child(deviceName) ?? throw new ArgumentException("no device " + deviceName);
      Method = method;
    }

    /// <summary>Opens an editor plug-in (or page controls) of an assembly on a device of a symbol file and a method file (null: a new method).</summary>
    public static MethodEditorSession Open(string assemblyPath, string symbolFile, string deviceName, string methodFile)
    {
      ClientSymbol root = ClientSymbols.Read(symbolFile);
      var session = new MethodEditorSession(root, deviceName, EditMethod.Read(root, methodFile));
      session.Load(LoadPlugIn(assemblyPath));
      return session;
    }

    /// <summary>Loads a plug-in assembly; assemblies it needs are found in its folder too, whatever version they ask for.</summary>
    internal static Assembly LoadPlugIn(string assemblyPath)
    {
      string folder = Path.GetDirectoryName(Path.GetFullPath(assemblyPath));
      AppDomain.CurrentDomain.AssemblyResolve += (sender, args) =>
      {
        string file = Path.Combine(folder, new AssemblyName(args.Name).Name + ".dll");
        return File.Exists(file) ? Assembly.LoadFrom(file) : null;
      };
      return Assembly.LoadFrom(Path.GetFullPath(assemblyPath));
    }

    public V2.ISymbol Symbol { get; }
    public IBaseMethod BaseMethod { get { return Method; } }
    public EditMethod Method { get; }
    public IDeviceModelCollection DeviceModels { get { return this; } }
    public IList<IPage> Pages { get { return m_Models.SelectMany(m => m.PagesInOrder).Distinct().ToList(); } }
    public IList<SelectableDevice> Devices { get { return m_Models.SelectMany(m => m.Devices).ToList(); } }

    public IDeviceModel Add(V2.ISymbol symbol, DeviceIcon icon)
    {
      var model = new DeviceModel(this, symbol);
      m_Models.Add(model);
      return model;
    }

    /// <summary>Creates the plug-in (IInitEditorPlugIn) or, without one, the page controls (IInitPage) of an assembly.</summary>
    private void Load(Assembly assembly)
    {
      Type plugIn = assembly.GetTypes().FirstOrDefault(t => typeof(IInitEditorPlugIn).IsAssignableFrom(t) && !t.IsAbstract);
      if (plugIn != null)
        ((IInitEditorPlugIn)Activator.CreateInstance(plugIn)).Initialize(this);
      else
      {
        IDeviceModel model = Add(Symbol, DeviceIcon.Generic);
        foreach (Type page in assembly.GetTypes().Where(t => typeof(IInitPage).IsAssignableFrom(t) && typeof(Control).IsAssignableFrom(t) && !t.IsAbstract))
        {
          ConstructorInfo constructor = page.GetConstructors().First();
          object[] arguments = constructor.GetParameters().Select(p => p.ParameterType.GetConstructor(Type.EmptyTypes) != null ? Activator.CreateInstance(p.ParameterType) : null).ToArray();
          model.WizardPages.Add(model.CreatePage((Control)constructor.Invoke(arguments), page.Name, Symbol), WizardPageOrder.Settings);
        }
      }
      foreach (MethodPage page in Pages)
      {
        var init = page.Control as IInitPage;
        if (init != null)
          init.Initialize(page, Method);
        PropertyStepController.BindControls(page.Control, page.Component);
      }
    }

    /// <summary>Opens the device view session (the pages read the method) and enters a page.</summary>
    public void Enter(IPage page)
    {
      if (!Method.IsDeviceViewSessionOpen)
      {
        Method.IsDeviceViewSessionOpen = true;
        foreach (DeviceModel model in m_Models)
          model.Editor.Raise(c => c.SessionEnter);
      }
      ((EditorComponent)page.Component).Raise(c => c.PageEnter);
    }

    /// <summary>Validates and leaves a page; returns the fault that keeps the user on it, or null.</summary>
    public string Leave(IPage page)
    {
      var args = new PageValidationArgs();
      ((EditorComponent)page.Component).Validate(args);
      if (args.Failed)
        return args.Message;
      ((EditorComponent)page.Component).Raise(c => c.PageLeave);
      return null;
    }

    /// <summary>Finishes the wizard and closes the device view session (the pages write the method).</summary>
    public void Finish()
    {
      foreach (DeviceModel model in m_Models)
        model.Editor.Raise(c => c.WizardFinish);
      foreach (DeviceModel model in m_Models)
        model.Editor.Raise(c => c.SessionLeave);
      Method.IsDeviceViewSessionOpen = false;
    }

    /// <summary>A window with one tab a page.</summary>
    public Form CreateWindow()
    {
      var form = new Form { Text = "Instrument method - " + Symbol.Name, Width = 800, Height = 640 };
      var tabs = new TabControl { Dock = DockStyle.Fill };
      foreach (IPage page in Pages)
      {
        var tab = new TabPage(page.Title) { Enabled = page.Enabled };
        page.Control.Dock = DockStyle.Fill;
        tab.Controls.Add(page.Control);
        tabs.TabPages.Add(tab);
      }
      form.Controls.Add(tabs);
      return form;
    }

    private class DeviceModel : IDeviceModel, IWizardPageCollection, IEditorDeviceViewCollection
    {
      private readonly MethodEditorSession m_Session;
      private readonly List<IPage> m_WizardPages = new List<IPage>();
      private readonly List<EditorView> m_Views = new List<EditorView>();

      public DeviceModel(MethodEditorSession session, V2.ISymbol symbol)
      {
        m_Session = session;
        Symbol = symbol;
        Editor = new EditorComponent(symbol, session.Method);
      }

      public V2.ISymbol Symbol { get; }
      public EditorComponent Editor { get; }
      public IEditorComponent Component { get { return Editor; } }
      public IWizardPageCollection WizardPages { get { return this; } }
      public IEditorDeviceViewCollection EditorDeviceViews { get { return this; } }
      public IList<SelectableDevice> Devices { get; } = new List<SelectableDevice>();
      public IEnumerable<IPage> PagesInOrder { get { return m_WizardPages.Concat(m_Views.SelectMany(v => v.Pages)); } }

      public IPage CreatePage(Control control, string title, V2.ISymbol symbol)
      {
        return new MethodPage(control, title, new EditorComponent(symbol, m_Session.Method, Editor));
      }

      public void Add(IPage page, WizardPageOrder order) { m_WizardPages.Add(page); }

      public IEditorDeviceView Add(EditorViewOrder order)
      {
        var view = new EditorView();
        m_Views.Add(view);
        return view;
      }
    }

    private class EditorView : IEditorDeviceView
    {
      public IList<IPage> Pages { get; } = new List<IPage>();
    }
  }

  internal class MethodPage : IPage, IPageHelpSupport
  {
    private bool m_Enabled = true;

    public MethodPage(Control control, string title, EditorComponent component)
    {
      Control = control;
      Title = title;
      Component = component;
    }

    public string Title { get; }
    public Control Control { get; }
    public IEditorComponent Component { get; }
    public HelpTopicId TopicId { get; set; }

    public bool Enabled
    {
      get { return m_Enabled; }
      set { m_Enabled = value; Control.Enabled = value; }
    }
  }

  /// <summary>A component of the method (a device model's or a page's); a page's component also hears its model's session events.</summary>
  internal class EditorComponent : IEditorComponent
  {
    private readonly List<EditorComponent> m_Pages = new List<EditorComponent>();

    public EditorComponent(V2.ISymbol symbol, EditMethod method, EditorComponent model = null)
    {
      Symbol = symbol;
      EditMethod = method;
      Enabled = true;
      if (model != null)
        model.m_Pages.Add(this);
    }

    public V2.ISymbol Symbol { get; }
    public IEditMethod EditMethod { get; }
    public bool Enabled { get; set; }

    public event EventHandler<PageEnterArgs> PageEnterEvent;
    public event EventHandler<PageLeaveArgs> PageLeaveEvent;
    public event EventHandler<PageValidationArgs> PageValidationEvent;
    public event EventHandler WizardFinishEvent;
    public event EventHandler<SessionEventArgs> DeviceViewSessionEnterEvent;
    public event EventHandler<SessionEventArgs> DeviceViewSessionLeaveEvent;

    public Action PageEnter { get { return () => PageEnterEvent?.Invoke(this, new PageEnterArgs()); } }
    public Action PageLeave { get { return () => PageLeaveEvent?.Invoke(this, new PageLeaveArgs()); } }
    public Action WizardFinish { get { return () => WizardFinishEvent?.Invoke(this, EventArgs.Empty); } }
    public Action SessionEnter { get { return () => DeviceViewSessionEnterEvent?.Invoke(this, new SessionEventArgs()); } }
    public Action SessionLeave { get { return () => DeviceViewSessionLeaveEvent?.Invoke(this, new SessionEventArgs()); } }

    public void Validate(PageValidationArgs args)
    {
      PageValidationEvent?.Invoke(this, args);
    }

    /// <summary>Raises an event on this component and on its pages' components.</summary>
    public void Raise(Func<EditorComponent, Action> which)
    {
      which(this)();
      foreach (EditorComponent page in m_Pages)
        which(page)();
    }
  }
}
