/*
 * Describes the report variables available for one change history record. The private constructor
 * registers each identifier constant with its display name, column header, help topic and value
 * type. NeutralInstance builds one instance lazily and shares it. Cm6HistoryReportObject uses that
 * instance as its Description and to resolve identifiers before switching on the same constants,
 * so a new variable needs both a registration here and a matching case there.
 */
namespace Mivotor.Chromeleon.Evaluation.ReportCategories.Cm6History
{
  using Mivotor.Chromeleon.Evaluation.ReportCategories.UserData;
  using Mivotor.Chromeleon.Evaluation.ReportCategories.Utilities;
  using Mivotor.Chromeleon.Help;
  using Mivotor.Common.ReportFormula;
  using Mivotor.Common.ReportFormula.Categories;

  #region Cm6HistoryReportCategory

  /// <summary>
  /// The report category for change history entries.
  /// </summary>
  public class Cm6HistoryReportCategory : ReportCategory
  {
    /// <summary>
    /// These identifier strings are what GetValue in Cm6HistoryReportObject switches on, so each
    /// must match exactly one registration below. Changing a value changes the name under which the
    /// variable is resolved.
    /// </summary>
    public const string NameId = "name";
    public const string PathId = "path";
    public const string VersionId = "version";
    public const string TimeId = "time";
    public const string OperatorId = "operator";
    public const string OperationId = "operation";
    public const string CommentId = "comment";
    /// <summary>
    /// Identifiers with the detail_ prefix are read from the per-change detail record, while the
    /// ones above need only the history entry.
    /// </summary>
    public const string DetailNumberId = "detail_number";
    public const string DetailObjectId = "detail_object";
    public const string DetailColumnId = "detail_column";
    public const string DetailOldValueId = "detail_old_value";
    public const string DetailNewValueId = "detail_new_value";
    public const string DetailCommentId = "detail_comment";

    /// <summary>
    /// Stays null until NeutralInstance is first read, then holds the shared category.
    /// </summary>
    private static Cm6HistoryReportCategory s_NeutralInstance = null;

    #region Constructors

    /// <summary>
    /// Private, so instances come only from NeutralInstance. The base receives the category name
    /// and help topic, and each call below adds one variable description.
    /// </summary>
    private Cm6HistoryReportCategory()
      : base(Cm6HistoryVariableResources.NAME_CM6HISTORY_CATEGORY, HelpTopicId.RepVar_Cm6History)
    {
      this.AddStringVariableDescription(
        NameId,
        Cm6HistoryVariableResources.Name_DisplayName,
        Cm6HistoryVariableResources.Name_Header,
        NoParameters,
        HelpTopicId.RepVar_Cm6History_name);

      this.AddStringVariableDescription(
        PathId,
        Cm6HistoryVariableResources.Path_DisplayName,
        Cm6HistoryVariableResources.Path_Header,
        NoParameters,
        HelpTopicId.RepVar_Cm6History_path);

      this.AddStringVariableDescription(
        VersionId,
        Cm6HistoryVariableResources.Version_DisplayName,
        Cm6HistoryVariableResources.Version_Header,
        NoParameters,
        HelpTopicId.RepVar_Cm6History_version);

      // Time uses the general registration with an explicit Date value type and the date-time
      // format instead of the string helper, so the value is typed and formatted as a date.
      this.AddVariableDescription(
        TimeId,
        Cm6HistoryVariableResources.Time_DisplayName,
        Cm6HistoryVariableResources.Time_Header,
        ReportValue.ValueType.Date,
        "\"\"",
        Constants.DateTimeFormat,
        NoParameters,
        HelpTopicId.RepVar_Cm6History_time);

      // Operator takes the user-data category description as its value type. This matches the
      // UserDataReportObject values that Cm6HistoryReportObject returns for it, so its value is
      // described by that category's variables.
      this.AddVariableDescription(
        OperatorId,
        Cm6HistoryVariableResources.Operator_DisplayName,
        Cm6HistoryVariableResources.Operator_Header,
        UserDataReportCategory.NeutralInstance,
        "\"\"",
        Constants.GeneralFormat,
        NoParameters,
        HelpTopicId.RepVar_Cm6History_operator);

      this.AddStringVariableDescription(
        OperationId,
        Cm6HistoryVariableResources.Operation_DisplayName,
        Cm6HistoryVariableResources.Operation_Header,
        NoParameters,
        HelpTopicId.RepVar_Cm6History_operation);

      this.AddStringVariableDescription(
        CommentId,
        Cm6HistoryVariableResources.Comment_DisplayName,
        Cm6HistoryVariableResources.Comment_Header,
        NoParameters,
        HelpTopicId.RepVar_Cm6History_comment);

      this.AddStringVariableDescription(
        DetailNumberId,
        Cm6HistoryVariableResources.DetailNumber_DisplayName,
        Cm6HistoryVariableResources.DetailNumber_Header,
        NoParameters,
        HelpTopicId.RepVar_Cm6History_detail_number);

      this.AddStringVariableDescription(
        DetailObjectId,
        Cm6HistoryVariableResources.DetailObject_DisplayName,
        Cm6HistoryVariableResources.DetailObject_Header,
        NoParameters,
        HelpTopicId.RepVar_Cm6History_detail_object);

      this.AddStringVariableDescription(
        DetailColumnId,
        Cm6HistoryVariableResources.DetailColumn_DisplayName,
        Cm6HistoryVariableResources.DetailColumn_Header,
        NoParameters,
        HelpTopicId.RepVar_Cm6History_detail_column);

      this.AddStringVariableDescription(
        DetailOldValueId,
        Cm6HistoryVariableResources.DetailOldValue_DisplayName,
        Cm6HistoryVariableResources.DetailOldValue_Header,
        NoParameters,
        HelpTopicId.RepVar_Cm6History_detail_old_value);

      this.AddStringVariableDescription(
        DetailNewValueId,
        Cm6HistoryVariableResources.DetailNewValue_DisplayName,
        Cm6HistoryVariableResources.DetailNewValue_Header,
        NoParameters,
        HelpTopicId.RepVar_Cm6History_detail_new_value);

      this.AddStringVariableDescription(
        DetailCommentId,
        Cm6HistoryVariableResources.DetailComment_DisplayName,
        Cm6HistoryVariableResources.DetailComment_Header,
        NoParameters,
        HelpTopicId.RepVar_Cm6History_detail_comment);
    }
    #endregion

    /// <summary>
    /// Gets the instance database handle representing the category.
    /// </summary>
    public static IReportObjectDescription NeutralInstance
    {
      get
      {
        // Creates the category on the first read and returns the same instance on every later
        // read, so all history report objects share one set of variable descriptions.
        if (s_NeutralInstance == null)
        {
          s_NeutralInstance = new Cm6HistoryReportCategory();
        }

        return s_NeutralInstance;
      }
    }
  }

  #endregion
}
