// Stands in for the ChemStation data reader library the plug-in names (Brimerel.DataImport.CsDataReader),
// which is not part of the first commit: marks the values read that become custom fields.
using System;

namespace Brimerel.DataImport.CsDataReader
{
  /// <summary>A property whose value the importer keeps as a custom field of that display name.</summary>
  [AttributeUsage(AttributeTargets.Property, AllowMultiple = false)]
  public sealed class CustomFieldAttribute : Attribute
  {
    public CustomFieldAttribute(string displayName)
    {
      DisplayName = displayName;
    }

    public string DisplayName { get; private set; }
  }
}
