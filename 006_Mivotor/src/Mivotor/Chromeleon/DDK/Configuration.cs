using System;

namespace Mivotor.Chromeleon.DDK
{
  /// <summary>Names the bitmap the configuration program shows for a driver.</summary>
  [AttributeUsage(AttributeTargets.Class, AllowMultiple = false, Inherited = false)]
  public sealed class CustomIconAttribute : Attribute
  {
    private readonly string m_ResourceName;

    public CustomIconAttribute(string resourceName)
    {
      m_ResourceName = resourceName;
    }

    public string ResourceName
    {
      get { return m_ResourceName; }
    }
  }

  /// <summary>
  /// The configuration side of a driver (the class with the same DriverIDAttribute): keeps the
  /// configuration XML the driver later gets.
  /// </summary>
  public interface IConfigurationPlugin
  {
    string Configuration { get; set; }
    /// <summary>The configuration as readable text, for the configuration report.</summary>
    string ConfigurationReport { get; }
  }

  /// <summary>Short descriptions of a configuration for the configuration program's lists.</summary>
  public interface IConfigurationDescriptors
  {
    string ConnectInfo { get; }
    string InstrumentInfo(InstrumentID instID);
  }
}
