// Stands in for the instrument host: properties, commands and parameters as the host keeps them.
using System;
using System.Collections.Generic;
using System.Globalization;
using Mivotor.Chromeleon.Symbols;

namespace Mivotor.Chromeleon.InstrumentHost
{
  internal abstract class HostSymbol : ISymbol, Mivotor.Chromeleon.Symbols.Extensions.IAttributeDefinition
  {
    protected readonly InstrumentHost m_Host;

    protected HostSymbol(InstrumentHost host, ISymbol owner, string name, string helpText)
    {
      m_Host = host;
      Owner = owner;
      Name = name;
      HelpText = helpText;
    }

    public string Name { get; }
    public string HelpText { get; set; }
    public AuditLevel AuditLevel { get; set; }
    public ISymbol Owner { get; internal set; }
    public bool ExcludeFromSymbolTable { get; set; }

    public void StoreAdditionalInformation(string information)
    {
      m_Host.Log(string.Format("{0}: additional information {1}", Path, information));
    }

    /// <summary>Extra attributes a driver hangs on a symbol (id = value); the host only keeps them.</summary>
    internal Dictionary<short, object> Attributes { get; } = new Dictionary<short, object>();

    public void AddVoid(short id) { Attributes[id] = null; }
    public void AddSmall(short id, char value) { Attributes[id] = value; }
    public void AddFloat(short id, float value) { Attributes[id] = value; }
    public void AddString(short id, string value) { Attributes[id] = value; }

    /// <summary>Device.Name, as the command line names it.</summary>
    public string Path
    {
      get { return Owner is HostSymbol ? ((HostSymbol)Owner).Path + "." + Name : Name; }
    }
  }

  /// <summary>
  /// A property: the value is the driver's (it calls Update); a set from outside goes to the
  /// driver's OnSetProperty handlers, or straight to the value when the driver has none.
  /// </summary>
  internal abstract class HostProperty : HostSymbol, IProperty
  {
    private SetPropertyEventHandler m_OnSetProperty;

    protected HostProperty(InstrumentHost host, ISymbol owner, string name, string helpText, HostType type)
      : base(host, owner, name, helpText)
    {
      DataType = type;
      Writeable = true;
    }

    public bool Writeable { get; set; }
    public IType DataType { get; private set; }
    public IType ValueType { get { return DataType; } }
    public bool ImmediateNotReady { get; set; }

    /// <summary>The device the property belongs to (through a struct, when it is in one).</summary>
    public IDevice Device
    {
      get
      {
        ISymbol owner = Owner;
        while (owner != null && !(owner is IDevice))
          owner = owner.Owner;
        return (IDevice)owner;
      }
    }

    public event SetPropertyEventHandler OnSetProperty
    {
      add { m_OnSetProperty += value; }
      remove { m_OnSetProperty -= value; }
    }

    public event SetPropertyEventHandler OnPreflightSetProperty;

    /// <summary>The value as text; "(none)" when it has none yet.</summary>
    internal abstract string Text { get; }

    protected abstract SetPropertyEventArgs CreateArgs(object value, IRunContext runContext, RetentionTime time);
    protected abstract void UpdateFromObject(object value);

    public void LogValue()
    {
      m_Host.Audit(this, AuditLevel.Message, string.Format("{0} = {1}", Path, Text));
    }

    /// <summary>Sets the property as a user or a program does.</summary>
    internal void Set(string text, IRunContext runContext, RetentionTime time)
    {
      if (!Writeable)
        throw new InvalidOperationException(Path + " is read-only");
      object value = ((HostType)DataType).Parse(text);
      SetPropertyEventHandler handlers = runContext.IsExecution ? m_OnSetProperty : OnPreflightSetProperty;
      if (handlers != null)
        handlers(CreateArgs(value, runContext, time));
      else if (runContext.IsExecution)
        UpdateFromObject(value);
    }

    protected void Changed(bool changed)
    {
      if (changed)
        m_Host.PropertyChanged(this);
    }
  }

  internal class HostIntProperty : HostProperty, IIntProperty
  {
    private int? m_Value;

    public HostIntProperty(InstrumentHost host, ISymbol owner, string name, string helpText, TypeInt type)
      : base(host, owner, name, helpText, type)
    {
    }

    public int? Value { get { return m_Value; } }
    ITypeInt IIntProperty.DataType { get { return (ITypeInt)DataType; } }

    public void Update(int value)
    {
      Update((int?)value);
    }

    public void Update(int? value)
    {
      bool changed = m_Value != value;
      m_Value = value;
      Changed(changed);
    }

    internal override string Text
    {
      get { return m_Value.HasValue ? ((TypeInt)DataType).Format(m_Value.Value) : "(none)"; }
    }

    protected override SetPropertyEventArgs CreateArgs(object value, IRunContext runContext, RetentionTime time)
    {
      return new SetIntPropertyEventArgs(this, (int)value, runContext, time);
    }

    protected override void UpdateFromObject(object value)
    {
      Update((int)value);
    }
  }

  internal class HostDoubleProperty : HostProperty, IDoubleProperty
  {
    private double? m_Value;

    public HostDoubleProperty(InstrumentHost host, ISymbol owner, string name, string helpText, TypeDouble type)
      : base(host, owner, name, helpText, type)
    {
    }

    public double? Value { get { return m_Value; } }
    ITypeDouble IDoubleProperty.DataType { get { return (ITypeDouble)DataType; } }
    public bool RampSyntax { get; set; }

    public void Update(double value)
    {
      Update((double?)value);
    }

    public void Update(double? value)
    {
      bool changed = m_Value != value;
      m_Value = value;
      Changed(changed);
    }

    internal override string Text
    {
      get { return m_Value.HasValue ? m_Value.Value.ToString(CultureInfo.InvariantCulture) : "(none)"; }
    }

    protected override SetPropertyEventArgs CreateArgs(object value, IRunContext runContext, RetentionTime time)
    {
      return new SetDoublePropertyEventArgs(this, (double)value, runContext, time);
    }

    protected override void UpdateFromObject(object value)
    {
      Update((double)value);
    }
  }

  internal class HostStringProperty : HostProperty, IStringProperty
  {
    private string m_Value;

    public HostStringProperty(InstrumentHost host, ISymbol owner, string name, string helpText, TypeString type)
      : base(host, owner, name, helpText, type)
    {
    }

    public string Value { get { return m_Value; } }
    ITypeString IStringProperty.DataType { get { return (ITypeString)DataType; } }

    public void Update(string value)
    {
      bool changed = m_Value != value;
      m_Value = value;
      Changed(changed);
    }

    internal override string Text
    {
      get { return m_Value ?? "(none)"; }
    }

    protected override SetPropertyEventArgs CreateArgs(object value, IRunContext runContext, RetentionTime time)
    {
      return new SetStringPropertyEventArgs(this, (string)value, runContext, time);
    }

    protected override void UpdateFromObject(object value)
    {
      Update((string)value);
    }
  }

  internal class HostParameter : HostSymbol, IIntParameter
  {
    public HostParameter(InstrumentHost host, ISymbol owner, string name, string helpText, IType type)
      : base(host, owner, name, helpText)
    {
      Type = type;
    }

    public IType Type { get; }
    public bool Required { get; set; }
  }

  /// <summary>The values a command call gives, one class a type so a driver's "as" test fits.</summary>
  internal static class ParameterValue
  {
    internal static IParameterValue Create(IParameter parameter, object value)
    {
      if (value is int) return new IntValue { Parameter = parameter, Value = (int)value };
      if (value is double) return new DoubleValue { Parameter = parameter, Value = (double)value };
      return new StringValue { Parameter = parameter, Value = (string)value };
    }

    private class IntValue : IIntParameterValue
    {
      public IParameter Parameter { get; set; }
      public int? Value { get; set; }
    }

    private class DoubleValue : IDoubleParameterValue
    {
      public IParameter Parameter { get; set; }
      public double? Value { get; set; }
    }

    private class StringValue : IStringParameterValue
    {
      public IParameter Parameter { get; set; }
      public string Value { get; set; }
    }
  }

  internal class HostCommand : HostSymbol, ICommand
  {
    private readonly List<HostParameter> m_Parameters = new List<HostParameter>();

    public HostCommand(InstrumentHost host, HostDevice device, string name, string helpText)
      : base(host, device, name, helpText)
    {
    }

    public IDevice Device { get { return (IDevice)Owner; } }
    public bool ImmediateNotReady { get; set; }
    public event CommandEventHandler OnCommand;
    public event CommandEventHandler OnPreflightCommand;

    public IParameter AddParameter(string name, string helpText, IType type)
    {
      var parameter = new HostParameter(m_Host, this, name, helpText, type);
      m_Parameters.Add(parameter);
      return parameter;
    }

    public IIntParameter AddParameter(string name, string helpText, ITypeInt type)
    {
      return (IIntParameter)AddParameter(name, helpText, (IType)type);
    }

    internal IEnumerable<HostParameter> Parameters { get { return m_Parameters; } }

    public IParameter FindParameter(string name)
    {
      return m_Parameters.Find(p => string.Equals(p.Name, name, StringComparison.OrdinalIgnoreCase));
    }

    /// <summary>Parses "Name=value" parameters; checks that required ones are there.</summary>
    internal IList<IParameterValue> ParseParameters(IEnumerable<string> parameters)
    {
      var values = new List<IParameterValue>();
      foreach (string text in parameters)
      {
        int split = text.IndexOf('=');
        if (split <= 0)
          throw new FormatException("a parameter is Name=value: " + text);
        var parameter = (HostParameter)FindParameter(text.Substring(0, split));
        if (parameter == null)
          throw new ArgumentException(string.Format("{0} has no parameter {1}", Path, text.Substring(0, split)));
        object value = ((HostType)parameter.Type).Parse(text.Substring(split + 1));
        values.Add(ParameterValue.Create(parameter, value));
      }
      foreach (HostParameter parameter in m_Parameters)
      {
        if (parameter.Required && values.TrueForAll(v => v.Parameter != parameter))
          throw new ArgumentException(string.Format("{0} needs parameter {1}", Path, parameter.Name));
      }
      return values;
    }

    internal void Invoke(IList<IParameterValue> values, IRunContext runContext, RetentionTime time)
    {
      CommandEventHandler handlers = runContext.IsExecution ? OnCommand : OnPreflightCommand;
      if (handlers != null)
        handlers(new CommandEventArgs(this, values, runContext, time));
    }
  }
}
