// Stands in for the instrument host: the data types (ranges, named values) the host makes for a driver.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Mivotor.Chromeleon.Symbols;

namespace Mivotor.Chromeleon.InstrumentHost
{
  /// <summary>
  /// Turns text a user gives into values of host value types and keeps named values for them.
  /// NamedList holds name and value entries in the order they were added; adding a name that is
  /// already present, compared without case, drops the older entry and appends the new one. TypeInt
  /// and TypeDouble try a named value first, then an invariant-culture number checked against
  /// Minimum, Maximum and the legal values, and otherwise throw FormatException or
  /// ArgumentException. TypeString only limits text length, and TypeInt.Format gives back a value's
  /// name when one matches.
  /// </summary>
  internal abstract class HostType : IType
  {
    public string Unit { get; set; }

    /// <summary>Parses the text a user gives for a value of this type; throws when it is not one.</summary>
    internal abstract object Parse(string text);
  }

  /// <summary>Named values in the order they were added; names are found without regard to case.</summary>
  internal class NamedList<T> : INamedIntList, INamedDoubleList where T : struct
  {
    private readonly List<Entry> m_Entries = new List<Entry>();

    internal class Entry : INamedInt, INamedDouble
    {
      public string Name { get; set; }
      public T Raw { get; set; }
      int INamedInt.Value { get { return Convert.ToInt32(Raw); } }
      double INamedDouble.Value { get { return Convert.ToDouble(Raw); } }
    }

    public int Count { get { return m_Entries.Count; } }

    internal void Add(string name, T value)
    {
      m_Entries.RemoveAll(e => string.Equals(e.Name, name, StringComparison.OrdinalIgnoreCase));
      m_Entries.Add(new Entry { Name = name, Raw = value });
    }

    internal Entry ByName(string name)
    {
      return m_Entries.Find(e => string.Equals(e.Name, name, StringComparison.OrdinalIgnoreCase));
    }

    internal Entry ByValue(T value)
    {
      return m_Entries.Find(e => e.Raw.Equals(value));
    }

    INamedInt INamedIntList.this[int index] { get { return m_Entries[index]; } }
    INamedDouble INamedDoubleList.this[int index] { get { return m_Entries[index]; } }

    public INamedInt this[string name]
    {
      get
      {
        Entry entry = ByName(name);
        if (entry == null)
          throw new KeyNotFoundException(string.Format("no named value '{0}'", name));
        return entry;
      }
    }

    public INamedInt Find(string name) { return ByName(name); }
    public INamedInt Find(int value) { return m_Entries.Find(e => Convert.ToInt32(e.Raw) == value); }
    IEnumerator<INamedInt> IEnumerable<INamedInt>.GetEnumerator() { return m_Entries.Cast<INamedInt>().GetEnumerator(); }
    IEnumerator<INamedDouble> IEnumerable<INamedDouble>.GetEnumerator() { return m_Entries.Cast<INamedDouble>().GetEnumerator(); }
    System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator() { return m_Entries.GetEnumerator(); }
  }

  internal class TypeInt : HostType, ITypeInt
  {
    private readonly NamedList<int> m_NamedValues = new NamedList<int>();

    public TypeInt(int minimum, int maximum)
    {
      Minimum = minimum;
      Maximum = maximum;
    }

    public int? Minimum { get; set; }
    public int? Maximum { get; set; }
    public INamedIntList NamedValues { get { return m_NamedValues; } }
    public bool NamedValuesOnly { get; set; }
    public int[] LegalValues { get; set; }

    public void AddNamedValue(string name, int value)
    {
      m_NamedValues.Add(name, value);
    }

    public void AddNamedValue(string name, long value)
    {
      m_NamedValues.Add(name, checked((int)value));
    }

    /// <summary>A named value or a number within the range (and among the legal values, when given).</summary>
    internal override object Parse(string text)
    {
      int value;
      var named = m_NamedValues.ByName(text);
      if (named != null)
        return named.Raw;
      if (NamedValuesOnly || !int.TryParse(text, NumberStyles.Integer, CultureInfo.InvariantCulture, out value))
        throw new FormatException(string.Format("'{0}' is not a value of this type", text));
      if (value < Minimum || value > Maximum)
        throw new ArgumentException(string.Format(CultureInfo.InvariantCulture, "{0} is outside {1}..{2}", value, Minimum, Maximum));
      if (LegalValues != null && Array.IndexOf(LegalValues, value) < 0)
        throw new ArgumentException(string.Format("{0} is not a legal value", value));
      return value;
    }

    internal string Format(int value)
    {
      var named = m_NamedValues.ByValue(value);
      return named != null ? named.Name : value.ToString(CultureInfo.InvariantCulture);
    }
  }

  internal class TypeDouble : HostType, ITypeDouble
  {
    private readonly NamedList<double> m_NamedValues = new NamedList<double>();

    public TypeDouble(double minimum, double maximum, int digits)
    {
      Minimum = minimum;
      Maximum = maximum;
      Digits = digits;
    }

    public double? Minimum { get; set; }
    public double? Maximum { get; set; }
    public int Digits { get; set; }
    public INamedDoubleList NamedValues { get { return m_NamedValues; } }
    public double[] LegalValues { get; set; }
    public bool EnforceLegalValues { get; set; }

    public void AddNamedValue(string name, double value)
    {
      m_NamedValues.Add(name, value);
    }

    internal override object Parse(string text)
    {
      double value;
      var named = m_NamedValues.ByName(text);
      if (named != null)
        return named.Raw;
      if (!double.TryParse(text, NumberStyles.Float, CultureInfo.InvariantCulture, out value))
        throw new FormatException(string.Format("'{0}' is not a number", text));
      if (value < Minimum || value > Maximum)
        throw new ArgumentException(string.Format(CultureInfo.InvariantCulture, "{0} is outside {1}..{2}", value, Minimum, Maximum));
      if (EnforceLegalValues && LegalValues != null && Array.IndexOf(LegalValues, value) < 0)
        throw new ArgumentException(string.Format("{0} is not a legal value", value));
      return value;
    }
  }

  internal class TypeString : HostType, ITypeString
  {
    public TypeString(int length)
    {
      Length = length;
    }

    public int Length { get; }

    internal override object Parse(string text)
    {
      if (text.Length > Length)
        throw new ArgumentException(string.Format("longer than {0} characters", Length));
      return text;
    }
  }
}
