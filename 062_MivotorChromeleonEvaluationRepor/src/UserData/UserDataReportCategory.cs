/*
 * Declares the three string variables a user object exposes in reports: user name, full name and
 * group. Each is keyed by a shared Constants identifier with its own display name, header and help
 * topic. NeutralInstance builds the category once on first access and reuses it.
 * UserDataReportObject uses it for identifier lookup, and the history category uses it as the
 * value type of its operator variable.
 */
using Mivotor.Chromeleon.Common.UserManagement.Data;
using Mivotor.Chromeleon.Evaluation.ReportCategories.Utilities;
using Mivotor.Chromeleon.Help;
using Mivotor.Common.ReportFormula;
using Mivotor.Common.ReportFormula.Categories;
using Mivotor.Common.ReportFormula.Collections;

namespace Mivotor.Chromeleon.Evaluation.ReportCategories.UserData
{
  #region UserDataReportCategory
  /// <summary>
  /// The report category for current user data.
  /// </summary>
  public class UserDataReportCategory : ReportCategory
  {
    private static UserDataReportCategory s_NeutralInstance;

    #region Constructors
    /// <summary>
    /// Private, so NeutralInstance is the only source of instances. The base receives the category
    /// name and help topic.
    /// </summary>
    private UserDataReportCategory() :
      base(UserDataVariableResources.NAME_USER_DETAILS_CATEGORY, HelpTopicId.SIOR_UserData)
    {
      AddStringVariableDescription(Constants.NameId,
        UserDataVariableResources.Name_DisplayName,
        UserDataVariableResources.Name_Header,
        NoParameters,
        HelpTopicId.SIOR_UserData_Name);

      AddStringVariableDescription(Constants.FullNameId,
        UserDataVariableResources.FullName_DisplayName,
        UserDataVariableResources.FullName_Header,
        NoParameters,
        HelpTopicId.SIOR_UserData_FullName);

      AddStringVariableDescription(Constants.GroupId,
        UserDataVariableResources.Group_DisplayName,
        UserDataVariableResources.Group_Header,
        NoParameters,
        HelpTopicId.SIOR_UserData_GroupName);
        }
        #endregion

        /// <summary>
        /// Gets the instance database handle representing the category.
        /// </summary>
        public static IReportObjectDescription NeutralInstance
    {
      get
      {
        // Created lazily on the first read, and later reads return the same object, so every user
        // report object shares these descriptions.
        if (s_NeutralInstance == null)
        {
          s_NeutralInstance = new UserDataReportCategory();
        }

        return s_NeutralInstance;
      }
    }
  }
  #endregion
}
