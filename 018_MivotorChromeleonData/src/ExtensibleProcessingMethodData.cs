/*
 * Extension data for a processing method holding one optional schema Version; IsDefault is true
 * when that Version is null.
 */
using System;

using Mivotor.Common.Serialization;
using JetBrains.Annotations;

namespace Mivotor.Chromeleon.Data
{
  [CmDataContract]
  internal class ExtensibleProcessingMethodData : ExtensibleItemData
  {
    public ExtensibleProcessingMethodData()
    {
    }

    public ExtensibleProcessingMethodData([NotNull] ExtensibleProcessingMethodData other)
    {
      if (other == null)
      {
        throw new ArgumentNullException(nameof(other));
      }

      // Clones the Version, so the copy does not share the instance with other.
      if (other.OriginalDataVaultSchemaVersion != null)
        this.OriginalDataVaultSchemaVersion = (Version) other.OriginalDataVaultSchemaVersion.Clone();
    }

    /// <summary>
    /// Creates a copy of this instance.
    /// </summary>
    public override object Clone()
    {
      return new ExtensibleProcessingMethodData(this);
    }

    /// <summary>
    /// Version.
    /// </summary>
    public Version OriginalDataVaultSchemaVersion { get; set; }

    public override bool IsDefault
    {
      get { return OriginalDataVaultSchemaVersion == null; }
    }

    [CmDataMember(MemberName = nameof(OriginalDataVaultSchemaVersion))]
    private string SerializableDataVaultSchemaVersion
    {
      get { return OriginalDataVaultSchemaVersion == null ? null : OriginalDataVaultSchemaVersion.ToString(4); }
      set { OriginalDataVaultSchemaVersion = value == null ? null : new Version(value); }
    }
  }
}
