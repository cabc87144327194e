/*
 * Answers report formula requests for the variables of one change history record, which pairs a
 * history entry with an optional change detail and a data item. GetValue resolves the identifier
 * through the shared Cm6HistoryReportCategory instance and dispatches to one Calculate method per
 * variable. Entry-level variables read m_HistoryEntry and detail variables read m_HistoryDetail.
 * When the needed part is null, the method returns a ReportValue carrying an
 * InvalidOperationException instead of throwing. The moniker parsed from the entry's object string
 * is cached for the name and path calculations, and assigning a new entry clears that cache.
 */
namespace Mivotor.Chromeleon.Evaluation.ReportCategories.Cm6History
{
  #region Using Directives

  using System.Globalization;
  using Mivotor.Chromeleon.Common.UserManagement.Data;
  using Mivotor.Chromeleon.Common.UserManagement.Logon;
  using Mivotor.Chromeleon.Data;
  using Mivotor.Chromeleon.Data.Chromeleon6DataAccess;
  using Mivotor.Chromeleon.Data.Chromeleon6DataAccess.Mapping;
  using Mivotor.Chromeleon.Evaluation.ReportCategories.UserData;
  using Mivotor.Chromeleon.Evaluation.ReportCategories.Utilities;
  using Mivotor.Common.ReportFormula;
  using Mivotor.Common.ReportFormula.Categories;

  #endregion

  #region Cm6HistoryReportObject

  /// <summary>
  /// The report category object for change history items.
  /// </summary>
  public class Cm6HistoryReportObject : ReportObjectBase
  {
    #region Private Member

    private IDataItem m_DataItem;
    /// <summary>
    /// Null means no entry is attached, and every entry-level variable then yields the no-entry
    /// error.
    /// </summary>
    private ICm6HistoryEntry m_HistoryEntry;
    /// <summary>
    /// May be null; only the detail_ variables depend on it.
    /// </summary>
    private ICm6HistoryDetail m_HistoryDetail;
    /// <summary>
    /// Filled lazily by ObjectNameMoniker from m_HistoryEntry.Object and reset whenever
    /// HistoryEntry is assigned, so it never describes a previous entry.
    /// </summary>
    private Chromeleon6Moniker m_ObjectNameMoniker;

    #endregion

    #region Constructors
    /// <summary>
    /// Initializes a new instance of Cm6HistoryReportObject.
    /// </summary>
    public Cm6HistoryReportObject()
    {
    }

    /// <summary>
    /// Initializes a new instance of Cm6HistoryReportObject.
    /// </summary>
    public Cm6HistoryReportObject(IDataItem item, ICm6HistoryEntry historyEntry, ICm6HistoryDetail historyDetail)
    {
      m_DataItem = item;
      m_HistoryEntry = historyEntry;
      m_HistoryDetail = historyDetail;
    }
    #endregion

    #region Public Properties
    /// <summary>
    /// Gets or sets the data item.
    /// </summary>
    public IDataItem DataItem
    {
      get { return m_DataItem; }
      set { m_DataItem = value; }
    }

    /// <summary>
    /// Gets or sets the history entry.
    /// </summary>
    public ICm6HistoryEntry HistoryEntry
    {
      get { return m_HistoryEntry; }
      set
      {
        m_HistoryEntry = value;
        // Clearing the cache makes ObjectNameMoniker reparse the new entry's object string.
        // Without it, name and path would keep reporting the old object.
        m_ObjectNameMoniker = null;
      }
    }

    /// <summary>
    /// Gets or sets the history detail.
    /// </summary>
    public ICm6HistoryDetail HistoryDetail
    {
      get { return m_HistoryDetail; }
      set { m_HistoryDetail = value; }
    }

    /// <summary>
    /// Gets the object name moniker.
    /// </summary>
    private Chromeleon6Moniker ObjectNameMoniker
    {
      get
      {
        // Built once per entry. With no entry an empty moniker is cached, but the calculate
        // methods return the no-entry error before reading it.
        if (m_ObjectNameMoniker == null)
        {
          if (m_HistoryEntry != null)
          {
            m_ObjectNameMoniker = new Chromeleon6Moniker(m_HistoryEntry.Object);
          }
          else
          {
            m_ObjectNameMoniker = new Chromeleon6Moniker();
          }
        }

        return m_ObjectNameMoniker;
      }
    }
    #endregion

    #region Overrides
    /// <summary>
    /// Gets the type description of this instance.
    /// </summary>
    public override IReportObjectDescription Description
    {
      get
      {
        return Cm6HistoryReportCategory.NeutralInstance;
      }
    }

    /// <summary>
    /// Gets the ReportValue for the specified variable.
    /// </summary>
    public override ReportValue GetValue(string identifier, IReportVariableArguments arguments)
    {
      Cm6HistoryReportCategory cat = Cm6HistoryReportCategory.NeutralInstance as Cm6HistoryReportCategory;
      // The lookup result is compared with the category's constants. Anything matching none of
      // them ends in the unknown-variable error.
      switch (cat.GetIdCaseInsensitively(identifier))
      {
        case Cm6HistoryReportCategory.NameId:
          return CalculateName(arguments);

        case Cm6HistoryReportCategory.PathId:
          return CalculatePath(arguments);

        case Cm6HistoryReportCategory.VersionId:
          return CalculateVersion(arguments);

        case Cm6HistoryReportCategory.TimeId:
          return CalculateTime(arguments);

        case Cm6HistoryReportCategory.OperatorId:
          return CalculateOperator(arguments);

        case Cm6HistoryReportCategory.OperationId:
          return CalculateOperation(arguments);

        case Cm6HistoryReportCategory.CommentId:
          return CalculateComment(arguments);

        case Cm6HistoryReportCategory.DetailNumberId:
          return CalculateDetailNumber(arguments);

        case Cm6HistoryReportCategory.DetailObjectId:
          return CalculateDetailObject(arguments);

        case Cm6HistoryReportCategory.DetailColumnId:
          return CalculateDetailColumn(arguments);

        case Cm6HistoryReportCategory.DetailOldValueId:
          return CalculateDetailOldValue(arguments);

        case Cm6HistoryReportCategory.DetailNewValueId:
          return CalculateDetailNewValue(arguments);

        case Cm6HistoryReportCategory.DetailCommentId:
          return CalculateDetailComment(arguments);

        default:
          return UnknownVariableError(Cm6HistoryVariableResources.NAME_CM6HISTORY_CATEGORY, identifier);
      }
    }

    /// <summary>
    /// Gets the report value if nothing else is specified. Currently the object name.
    /// </summary>
    /// <returns>the report value.</returns>
    public override ReportValue GetDefaultValue()
    {
      // Delegates to the name variable, so an object without an entry reports the no-entry error
      // by default.
      return this.GetValue(Cm6HistoryReportCategory.NameId, ReportVariableArguments.Empty);
    }
    #endregion

    #region Private Methods
    /// <summary>
    /// Errors are returned as values wrapping an InvalidOperationException with a resource message,
    /// so a missing entry shows up in the report value rather than being thrown.
    /// </summary>
    private static ReportValue CreateNoEntryError()
    {
      string message = Cm6HistoryVariableResources.ERR_NO_HISTORY_ENTRY;
      System.Exception excp = new System.InvalidOperationException(message);

      return new ReportValue(excp);
    }

    private static ReportValue CreateNoDetailError()
    {
      string message = Cm6HistoryVariableResources.ERR_NO_HISTORY_DETAIL;
      System.Exception excp = new System.InvalidOperationException(message);

      return new ReportValue(excp);
    }

    private ReportValue CalculateName(IReportVariableArguments arguments)
    {
      if (m_HistoryEntry == null)
      {
        return CreateNoEntryError();
      }

      Chromeleon6Moniker moniker = ObjectNameMoniker;
      // When the moniker is empty, the raw object string is reported unchanged.
      if (moniker.IsEmpty)
      {
        return new ReportValue(m_HistoryEntry.Object);
      }

      // Example: type name T and name N give T "N". For a chromatogram whose injection is at index
      // 2 of its list and is named Inj, the result becomes T "N" #3 Inj.
      string name = moniker.TypeName + " \"" + moniker.Name + "\"";

      if (moniker.IsChromatogram)
      {
        IInjection injection = m_HistoryEntry.DataItem as IInjection;
        if (injection != null)
        {
          // Index stays -1 when the injection has no containing list or is not found in it. That
          // suppresses the one-based position, but the injection name is still appended.
          int index = -1;
          if (injection.ContainingList != null)
          {
            index = injection.ContainingList.IndexOf(injection);
          }

          if (index >= 0)
          {
            name += " #" + (index + 1).ToString(CultureInfo.CurrentCulture);
          }

          name = name + " " + injection.Name;
        }
      }

      return new ReportValue(name);
    }


    private ReportValue CalculatePath(IReportVariableArguments arguments)
    {
      if (m_HistoryEntry == null)
      {
        return CreateNoEntryError();
      }

      Chromeleon6Moniker moniker = ObjectNameMoniker;
      // An empty moniker gives an empty path, unlike CalculateName, which falls back to the raw
      // object string.
      if (moniker.IsEmpty)
      {
        return new ReportValue(string.Empty);
      }

      // Add the data source
      string path = @"\" + (moniker.Datasource ?? string.Empty);

      // Add the data item's path
      string itemPath = moniker.Path;
      // A null or empty item path leaves just the data source, e.g. \DS. A null data source yields
      // a lone backslash.
      if (!string.IsNullOrEmpty(itemPath))
      {
        if (moniker.IsChromatogram)
        {
          // Moniker contain 'Injection List/Injection' for result sets.
          // Remove the 'Injection' part.
          string[] split = itemPath.Split('/');
          // ubound excludes the last segment. For Seq/Inj the loop adds only \Seq, giving \DS\Seq,
          // and a path without a slash adds nothing.
          for (int i = 0, ubound = split.Length - 1; i < ubound; i++)
          {
            path = path + @"\" + split[i];
          }
        }
        else
        {
          // Other objects keep every segment, with slashes turned into backslashes, so A/B becomes
          // \DS\A\B.
          path = path + @"\" + itemPath.Replace("/", @"\");
        }
      }

      return new ReportValue(path);
    }


    private ReportValue CalculateVersion(IReportVariableArguments arguments)
    {
      if (m_HistoryEntry == null)
      {
        return CreateNoEntryError();
      }

      return new ReportValue(m_HistoryEntry.Version);
    }

    private ReportValue CalculateTime(IReportVariableArguments arguments)
    {
      if (m_HistoryEntry == null)
      {
        return CreateNoEntryError();
      }

      return new ReportValue(m_HistoryEntry.Time);
    }

    private ReportValue CalculateOperator(IReportVariableArguments arguments)
    {
      if (m_HistoryEntry == null)
      {
        return CreateNoEntryError();
      }
      string userName = m_HistoryEntry.Operator;

      if (string.IsNullOrEmpty(userName))
      {
        // An empty operator maps to a user object without data, which UserDataReportObject reports
        // as the guest user and guest group.
        return new ReportValue(new UserDataReportObject(null));
      }

      // The recorded name is looked up among known users first, so full name and group come from
      // the user record.
      UserData userData = LogonData.FindUser(m_HistoryEntry.Operator);
      if (userData != null)
      {
        return new ReportValue(new UserDataReportObject(userData));
      }

      // An operator not found among the users still gets a record holding only the name and an
      // empty GUID, so the name variable shows the recorded operator.
      UserData data = new UserData(userName, System.Guid.Empty);
      return new ReportValue(new UserDataReportObject(data));
    }

    private ReportValue CalculateOperation(IReportVariableArguments arguments)
    {
      if (m_HistoryEntry == null)
      {
        return CreateNoEntryError();
      }

      // The displayed operation text is derived from the whole entry by Cm6HistoryConstants rather
      // than read from a single field.
      return new ReportValue(Cm6HistoryConstants.GetOperationDisplayName(m_HistoryEntry));
    }

    private ReportValue CalculateComment(IReportVariableArguments arguments)
    {
      if (m_HistoryEntry == null)
      {
        return CreateNoEntryError();
      }

      return new ReportValue(m_HistoryEntry.Comment);
    }

    private ReportValue CalculateDetailNumber(IReportVariableArguments arguments)
    {
      // Detail variables check only m_HistoryDetail, so they produce values even when no history
      // entry is set.
      if (m_HistoryDetail == null)
      {
        return CreateNoDetailError();
      }

      return new ReportValue(m_HistoryDetail.Number);
    }

    private ReportValue CalculateDetailObject(IReportVariableArguments arguments)
    {
      if (m_HistoryDetail == null)
      {
        return CreateNoDetailError();
      }

      // RowId is parsed as a history injection id. If it is valid, its string form is reported;
      // otherwise the raw row id passes through unchanged.
      Chromeleon6HistoryInjectionId id = new Chromeleon6HistoryInjectionId(m_HistoryDetail.RowId);
      if (!id.IsValid)
      {
        return new ReportValue(m_HistoryDetail.RowId);
      }

      return new ReportValue(id.ToString());
    }

    private ReportValue CalculateDetailColumn(IReportVariableArguments arguments)
    {
      if (m_HistoryDetail == null)
      {
        return CreateNoDetailError();
      }

      return new ReportValue(m_HistoryDetail.ColumnId);
    }

    private ReportValue CalculateDetailOldValue(IReportVariableArguments arguments)
    {
      if (m_HistoryDetail == null)
      {
        return CreateNoDetailError();
      }

      return new ReportValue(m_HistoryDetail.OldValue);
    }

    private ReportValue CalculateDetailNewValue(IReportVariableArguments arguments)
    {
      if (m_HistoryDetail == null)
      {
        return CreateNoDetailError();
      }

      return new ReportValue(m_HistoryDetail.NewValue);
    }

    private ReportValue CalculateDetailComment(IReportVariableArguments arguments)
    {
      if (m_HistoryDetail == null)
      {
        return CreateNoDetailError();
      }

      return new ReportValue(m_HistoryDetail.Comment);
    }
    #endregion
  }
  #endregion
}
