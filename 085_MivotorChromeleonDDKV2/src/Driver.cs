using System;

namespace Mivotor.Chromeleon.DDK.V2.Driver
{
  /// <summary>
  /// Binds a plug-in class to the driver it belongs to; the host loads the plug-ins whose ID matches the driver's.
  /// </summary>
  [AttributeUsage(AttributeTargets.Class)]
  public sealed class DriverIDAttribute : Attribute
  {
    public DriverIDAttribute(string driverID)
    {
      DriverID = driverID;
    }

    public string DriverID { get; private set; }
  }
}
