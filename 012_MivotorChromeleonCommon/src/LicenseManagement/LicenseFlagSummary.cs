using Mivotor.Common.Serialization;

namespace Mivotor.Chromeleon.Common.LicenseManagement
{
  /// <summary>
  /// The counts are used to calculate the number of active user seats and the number of available flex licenses
  /// </summary>
  [CmDataContract]
  public class LicenseFlagSummary
  {
    /// <summary>
    /// Nothing here checks the ranges of the counts or how they relate to each other; they are kept
    /// as assigned.
    /// </summary>
    [CmDataMember]
    public string LicenseId { get; set; }
    /// <summary>
    /// How many licenses with this licenseId there are
    /// </summary>
    [CmDataMember]
    public int LicensesTotal { get; set; }
    /// <summary>
    /// How many licenses with this licenseId are floating
    /// </summary>
    [CmDataMember]
    public int LicensesFloating { get; set; }
    /// <summary>
    /// How many licenses with this licenseId are part of losts
    /// </summary>
    [CmDataMember]
    public int LicensesInUse { get; set; }
    /// <summary>
    /// How many licenses with this licenseId are part of licenses which are actually active users
    /// </summary>
    [CmDataMember]
    public int LicensesActiveInUse { get; set; }

    /// <summary>
    /// Lists all five counts, for example "Id: X, Total: 5, Floating: 2, InUse: 3, ActiveInUse: 1".
    /// </summary>
    public override string ToString()
    {
      return string.Format("Id: {0}, Total: {1}, Floating: {2}, InUse: {3}, ActiveInUse: {4}",
                           LicenseId, LicensesTotal, LicensesFloating, LicensesInUse, LicensesActiveInUse);
    }
  }
}
