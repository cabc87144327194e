using Mivotor.Common.ReportFormula;
using Mivotor.Common.Serialization;
using Mivotor.Chromeleon.Common.Scheduler.Contracts.Data.SerializationAdapter;

namespace Mivotor.Chromeleon.Common.Scheduler.Contracts.Data.Actions
{
  /// <summary>
  /// <see cref="TaskAction"/> implementation for external programs
  /// </summary>
  [CmDataContract]
  public class ExternalProgram : TaskAction
  {
    /// <summary>
    /// <see cref="TaskAction.Clone"/>
    /// </summary>
    public override object Clone()
    {
      // Cloning goes through the private copy constructor, so the copy gets its own formula option
      // adapter instead of sharing this one.
      return new ExternalProgram(this);
    }

    /// <summary>
    /// Returns the task's parameter description
    /// </summary>
    public override string GetParameterDescription()
    {
      // Example: Path "run.exe", Arguments "-a" and WorkingDirectory "work" give "run.exe [-a]  |
      // work", with two spaces because the separator starts with a space. Without a working
      // directory the result is "run.exe [-a] ".
      return Path + " [" + Arguments + "] " +
             (string.IsNullOrEmpty(WorkingDirectory) ? string.Empty : " | " + WorkingDirectory);
    }

    /// <summary>
    /// Returns whether the task action can be run without source items
    /// </summary>
    public override bool CanStartWithoutSourceItems()
    {
      // Runs without source items. Query items are accepted, while redirected and copied items are
      // not.
      return true;
    }

    /// <summary>
    /// Returns whether the task action supports redirected items.
    /// </summary>
    public override bool SupportsRedirectItems()
    {
      return false;
    }

    /// <summary>
    /// Returns whether the task action supports duplicated items.
    /// </summary>
    public override bool SupportsCopyItems()
    {
      return false;
    }

    /// <summary>
    /// Returns whether the task action supports query items.
    /// </summary>
    public override bool SupportsQueryItems()
    {
      return true;
    }



    ///<summary>
    /// The working directory
    ///</summary>
    [CmDataMember(MemberName = "WorkingDirectory")]
    public string WorkingDirectory { get; set; }

    /// <summary>
    /// The action argument
    /// </summary>
    [CmDataMember(MemberName = "Arguments", IsRequired = true)]
    public string Arguments { get; set; }

    /// <summary>
    /// The action name
    /// </summary>
    [CmDataMember(MemberName = "Path", IsRequired = true)]
    public string Path { get; set; }

    /// <summary>
    /// The member name string is part of the serialized form. Changing it changes what is written
    /// and read.
    /// </summary>
    [CmDataMember(MemberName = "TerminatProgramOption")]
    public TerminateProgramOption TerminatProgramOption { get; set; }

    /// <summary>
    /// Not serialized itself. The value lives in the adapter field below, which is serialized as
    /// "FormulaFormatOption".
    /// </summary>
    public FormatFormulaOptions FormatFormulaOption
    {
      get { return m_EnumSerializationAdapterFormatFormulaOptions.Value; }
      set { m_EnumSerializationAdapterFormatFormulaOptions.Value = value; }
    }

    /// <summary>
    /// Readonly and created in both constructors, so the property never sees a null adapter.
    /// </summary>
    [CmDataMember(MemberName = "FormulaFormatOption")]
    private readonly FormatFormulaOption m_EnumSerializationAdapterFormatFormulaOptions;

    #region construction / destruction

    /// <summary>
    /// Constructs a new <see cref="ExternalProgram"/> instance
    /// </summary>
    public ExternalProgram()
    {
      m_EnumSerializationAdapterFormatFormulaOptions = new FormatFormulaOption();
    }

    private ExternalProgram(ExternalProgram other)
      : base(other)
    {
      // The adapter must exist before FormatFormulaOption is assigned below, because the property
      // setter writes into it.
      m_EnumSerializationAdapterFormatFormulaOptions = new FormatFormulaOption();
      WorkingDirectory = other.WorkingDirectory;
      Arguments = other.Arguments;
      Path = other.Path;
      TerminatProgramOption = other.TerminatProgramOption;
      FormatFormulaOption = other.FormatFormulaOption;
    }

    /// <summary>
    /// <see cref="TaskAction.ActionType"/>
    /// </summary>
    public override ActionType ActionType { get { return ActionType.ExternalProgram; } }

    #endregion /* construction / destruction */

  }
}
