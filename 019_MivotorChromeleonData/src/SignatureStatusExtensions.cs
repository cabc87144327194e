using System.ComponentModel;
using Mivotor.Chromeleon.Data.Interfaces.Resources;

namespace Mivotor.Chromeleon.Data
{
  /// <summary>
  /// Extension methods of the enum <see cref="SignatureStatus"/>.
  /// </summary>
  public static class SignatureStatusExtensions
  {
    /// <summary>
    /// Converts changes that have to be indicated as submitted into a specific designated string.
    /// </summary>
    /// <param name="status">Status that will be converted into the status displayed in the audit trail after applying the next electronic signature.</param>
    /// <returns>String representing the status in the audit trail after applying the next electronic signature.</returns>
    public static string ToLocalizedDesignatedString(this SignatureStatus status)
    {
      // Only the five submit states map to the designated audit-trail texts; any other value falls
      // back to the ordinary localized name.
      switch (status)
      {
        case SignatureStatus.None:
          return Enums.None;
        case SignatureStatus.Submitted:
          return Enums.Submit;
        case SignatureStatus.SubmittedReviewed:
          return Enums.SubmitReview;
        case SignatureStatus.SubmittedApproved:
          return Enums.SubmitApprove;
        case SignatureStatus.SubmittedReviewedApproved:
          return Enums.SubmitReviewApprove;
        default:
          return status.ToLocalizedString();
      }
    }

    /// <summary>
    /// Converts a <see cref="SignatureStatus"/> into localized string.
    /// </summary>
    /// <param name="status">Signature status to convert.</param>
    /// <returns>User representation of the signature status.</returns>
    public static string ToLocalizedString(this SignatureStatus status)
    {
      // The converter comes from the enum's TypeConverter attribute, so the text depends on the
      // descriptions declared on SignatureStatus.
      return TypeDescriptor.GetConverter(typeof(SignatureStatus)).ConvertToString(status);
    }
  }
}
