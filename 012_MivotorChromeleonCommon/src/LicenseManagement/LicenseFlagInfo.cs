/*
 * Describes a license flag by id, display name and whether it is counted, serialized under the
 * member names Id, Name and IsCountLicense.
 */
using Mivotor.Common.Serialization;

namespace Mivotor.Chromeleon.Common.LicenseManagement
{
  /// <summary>
  ///   Used to transport additional license flag information.
  /// </summary>
  [CmDataContract]
  public class LicenseFlagInfo
  {
    #region Constructor

    public LicenseFlagInfo()
    {
    }

    /// <summary>
    /// IsCountLicense keeps its default of false with this constructor.
    /// </summary>
    public LicenseFlagInfo(string id, string name)
    {
      this.LicenseId = id;
      this.LicenseName = name;
    }

    public LicenseFlagInfo(string id, string name, bool isCountLicense)
    {
      this.LicenseId = id;
      this.LicenseName = name;
      this.IsCountLicense = isCountLicense;
    }

    #endregion Constructor

    [CmDataMember(MemberName = "IsCountLicense")]
    public bool IsCountLicense { get; set; }

    [CmDataMember(MemberName = "Id")]
    public string LicenseId { get; set; }

    [CmDataMember(MemberName = "Name")]
    public string LicenseName { get; set; }

    public override string ToString()
    {
      return string.Format("Id: {0}, Name: {1}, IsCount: {2}", this.LicenseId, this.LicenseName, this.IsCountLicense);
    }
  }
}
