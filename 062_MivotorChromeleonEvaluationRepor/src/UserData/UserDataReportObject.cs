using Mivotor.Chromeleon.Common.UserManagement.Data;
using Mivotor.Chromeleon.Common.UserManagement.Logon;
using Mivotor.Common.ReportFormula;
using Mivotor.Common.ReportFormula.Categories;

namespace Mivotor.Chromeleon.Evaluation.ReportCategories.UserData
{
  #region UserDataReportObject
  /// <summary>
  /// The report category object for user data items.
  /// </summary>
  public class UserDataReportObject : Utilities.ReportObjectBase
  {
    #region Private Member
    /// <summary>
    /// May be null; every Calculate method then returns the guest values from LogonData instead of
    /// failing.
    /// </summary>
    private global::Mivotor.Chromeleon.Common.UserManagement.Data.UserData m_UserData;
    #endregion

    #region Constructors
    /// <summary>
    /// Initializes a new instance of UserDataReportObject.
    /// </summary>
    public UserDataReportObject(global::Mivotor.Chromeleon.Common.UserManagement.Data.UserData data)
    {
      m_UserData = data;
    }
    #endregion

    #region Overrides
    /// <summary>
    /// Gets the type description of this instance.
    /// </summary>
    public override IReportObjectDescription Description
    {
      get { return UserDataReportCategory.NeutralInstance; }
    }


    /// <summary>
    /// Gets the ReportValue for the specified variable.
    /// </summary>
    public override ReportValue GetValue(string identifier, IReportVariableArguments arguments)
    {
      UserDataReportCategory cat = UserDataReportCategory.NeutralInstance as UserDataReportCategory;
      // The identifier is normalised case-insensitively against the category, so "NAME" and "name"
      // select the same variable; anything not registered falls through to an unknown-variable
      // error.
      switch (cat.GetIdCaseInsensitively(identifier))
      {
        case Constants.NameId: return CalculateName(arguments);
        case Constants.FullNameId: return CalculateFullName(arguments);
        case Constants.GroupId: return CalculateGroup(arguments);
        default: return UnknownVariableError(UserDataVariableResources.NAME_USER_DETAILS_CATEGORY, identifier);
      }
    }


    /// <summary>
    /// Gets the report value if nothing else is specified. Currently the user name.
    /// </summary>
    /// <returns>the report value.</returns>
    public override ReportValue GetDefaultValue()
    {
      // The user name is what a bare reference to this object prints in a formula.
      return GetValue(Constants.NameId, ReportVariableArguments.Empty);
    }
    #endregion


    #region Private Methods
    private ReportValue CalculateName(IReportVariableArguments arguments)
    {
      if (m_UserData == null)
      {
        // A null user is reported as the guest user rather than as an error, so history entries
        // without an operator still print a name.
        return new ReportValue(LogonData.GUEST_USER);
      }

      return new ReportValue(m_UserData.Name);
    }

    private ReportValue CalculateFullName(IReportVariableArguments arguments)
    {
      if (m_UserData == null)
      {
        // The full name has no guest counterpart, so the guest user name is used in its place.
        return new ReportValue(LogonData.GUEST_USER);
      }

      return new ReportValue(m_UserData.FullName);
    }

    private ReportValue CalculateGroup(IReportVariableArguments arguments)
    {
      if (m_UserData == null)
      {
        return new ReportValue(LogonData.GUEST_GROUP);
      }

      // Currently this is the only way to retrieve the group name.
      UserGroup group = LogonData.FindGroup(m_UserData.Group.Name);
      if (group != null)
      {
        return new ReportValue(group.Name);
      }

      return new ReportValue(m_UserData.Group.Name);
    }
    #endregion
  }
  #endregion
}
