/*
 * Adds a diagnostics-level string property named and valued nameBase plus suffix, for example
 * "Relay" and 3 give "Relay3", sized to that name.
 */
using System;
using Mivotor.Chromeleon.DDK;
using Mivotor.Chromeleon.Symbols;

namespace Brimerel.A2D
{
  static class Utils
  {
    internal static void CreateUniqueProperty(IDDK ddk, IDevice device, string nameBase, UInt32 suffix)
    {
      string name = String.Format("{0}{1}", nameBase, suffix);
      ITypeString type = ddk.CreateString(name.Length);
      IStringProperty symbol = device.CreateProperty(name, "", type);
      symbol.AuditLevel = AuditLevel.Diagnostics;
      symbol.Update(name);
    }
  }
}
