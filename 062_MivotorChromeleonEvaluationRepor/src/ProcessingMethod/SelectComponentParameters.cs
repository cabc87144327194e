namespace Mivotor.Chromeleon.Evaluation.ReportCategories.ProcessingMethod
{
  using System.Collections.Generic;
  using System.ComponentModel;
  using System.Linq;
  using Mivotor.Common.ReportFormula.Categories;
  using Mivotor.Common.ReportFormula;

  /// <summary>
  /// Parameters for select component
  /// </summary>
  internal class SelectComponentParameters : IParameterContainer
  {
    /// <summary>
    /// The parameter values for <see cref="SelectComponentParameters.ModeEnum"/>.
    /// </summary>
    [TypeConverter(typeof(ChoiceConverter))]
    public enum ModeEnum
    {
      /// <summary>
      /// Indicates that the definition of the component to select is done via the component name.
      /// </summary>
      [Choice(ModeByName, "CHOICE_SELECT_COMPONENT_MODE_BY_NAME", typeof(ProcessingMethodVariableResources))]
      ByName,

      /// <summary>
      /// Indicates that the definition of the component to select is done via the component number.
      /// </summary>
      [Choice(ModeByNumber, "CHOICE_SELECT_COMPONENT_MODE_BY_NUMBER", typeof(ProcessingMethodVariableResources))]
      ByNumber,

      /// <summary>
      /// Indicates that the definition of the component to select is done via the group of the component.
      /// </summary>
      [Choice(ModeByGroup, "CHOICE_SELECT_COMPONENT_MODE_BY_GROUP", typeof(ProcessingMethodVariableResources))]
      ByGroup,

      /// <summary>
      /// Indicates that the component to select is the nth internal standard.
      /// </summary>
      [Choice(ModeISTD, "CHOICE_SELECT_COMPONENT_MODE_BY_ISTD", typeof(ProcessingMethodVariableResources))]
      ISTD,

      /// <summary>
      /// Indicates that the component to select is the nth reference component.
      /// </summary>
      [Choice(ModeReferenceComponent, "CHOICE_SELECT_COMPONENT_MODE_REFERENCE", typeof(ProcessingMethodVariableResources))]
      ReferenceComponent
    }

    /// <summary>
    /// Select the definition of the component to select.
    /// </summary>
    public ModeEnum Mode { get; set; }
        
    /// <summary>
    /// These strings are the formula keywords for the modes and must stay stable, because saved
    /// formulas are parsed against them.
    /// </summary>
    public const string ModeByName = "by name";
    public const string ModeByNumber = "by number";
    public const string ModeByGroup = "by group";
    public const string ModeISTD = "istd";
    public const string ModeReferenceComponent = "ref";

    /// <summary>
    /// Indicates the internal standard number [1..n] if <see cref="Mode"/> is equal to <see cref="ModeEnum.ISTD"/>.
    /// </summary>
    public int ISTDNumber { get; set; }

    /// <summary>
    /// Indicates the component number [1..n] if <see cref="Mode"/> is equal to <see cref="ModeEnum.ByNumber"/>.
    /// </summary>
    public int ComponentNumber { get; set; }

    /// <summary>
    /// Indicates the reference component number [1..n] if <see cref="Mode"/> is equal to <see cref="ModeEnum.ReferenceComponent"/>.
    /// </summary>
    public int ReferenceNumber { get; set; }

    /// <summary>
    /// Indicates the component group name if <see cref="Mode"/> is equal to <see cref="ModeEnum.ByGroup"/>.
    /// </summary>
    public string GroupName { get; set; }

    /// <summary>
    /// Indicates the component name if <see cref="Mode"/> is equal to <see cref="ModeEnum.ByName"/>.
    /// </summary>
    public string ComponentName { get; set; }

    /// <summary>
    /// Initializes a new instance of the <see cref="SelectComponentParameters" /> class.
    /// </summary>
    public SelectComponentParameters()
    {
      Mode = ModeEnum.ByNumber;
      ISTDNumber = 1;
      ComponentNumber = 1;
      ReferenceNumber = 1;
      GroupName = string.Empty;
      ComponentName = string.Empty;
    }

    /// <summary>
    /// Gets the number in the argument string
    /// </summary>
    /// <param name="result">The parse result</param>
    /// <param name="mode">The selected mode</param>
    /// <param name="argument">The argument list</param>
    /// <param name="index">The index of the argument in the list</param>
    /// <returns>The value of the argument</returns>
    private double GetNumber(ParameterParseResult result, string mode, string[] argument, int index)
    {
      // Once an earlier error is recorded, later reads leave it alone and return 0, so the first
      // error is the one reported.
      if (result.IsSuccess)
      {
        if (index >= argument.Length)
        {
          result.Error = "missing value";
          result.NextExpectedParameters.Add(mode);
        }
        else
        {
          double number = 0.0;
          // Parsing uses the current culture rather than the localization passed to Parse, and the
          // caller truncates the result to int, so "2.7" becomes 2.
          if (double.TryParse(argument[index], out number))
          {
            return number;
          }
          else
          {
            result.Error = "unexpected value";
            result.NextExpectedParameters.Add(mode);
          }
        }
      }
      return 0.0;
    }

    /// <summary>
    /// Gets the string in the argument string
    /// </summary>
    /// <param name="result">The parse result</param>
    /// <param name="mode">The selected mode</param>
    /// <param name="argument">The argument list</param>
    /// <param name="index">The index of the argument in the list</param>
    /// <returns>The value of the argument</returns>
    private string GetString(ParameterParseResult result, string mode, string[] argument, int index)
    {
      // As with GetNumber, an existing error is kept and an empty string is returned.
      if (result.IsSuccess)
      {
        if (index >= argument.Length)
        {
          result.Error = "missing value";
          result.NextExpectedParameters.Add(mode);
        }
        else
        {
          return StringHelper.Unquote(argument[index]);
        }
      }
      return string.Empty;
    }

    /// <summary>
    /// Parses the given arguments and updates the parameters.
    /// </summary>
    /// <param name="arguments">The arguments.</param>
    /// <param name="localization">The parser localization to use for inline mode.</param>
    /// <returns>null or an error message if the string could not be parsed</returns>
    public ParameterParseResult Parse(string[] arguments, IParserLocalization localization)
    {
      ParameterParseResult result = new ParameterParseResult(this, arguments);
      // With no arguments the object keeps its current values, which after construction means by
      // number, component 1.
      if (arguments.Length > 0)
      {
        ModeEnum mode;
        if (ChoiceHelper.TryParse(StringHelper.Unquote(arguments[0]), out mode))
        {
          // The mode is applied before its value is read, so a failed value read still leaves the
          // new mode set and the value field at 0 or empty.
          Mode = mode;
          switch (Mode)
          {
            case ModeEnum.ByName:
              ComponentName = GetString(result, "ComponentName", arguments, 1);
              break;
            case ModeEnum.ByGroup:
              GroupName = GetString(result, "GroupName", arguments, 1);
              break;
            case ModeEnum.ISTD:
              // The number may be omitted for ISTD and reference modes and then means 1;
              // ToArgumentStrings leaves out 1 for those modes to match.
              ISTDNumber = arguments.Length > 1 ? (int)GetNumber(result, "ISTDNumber", arguments, 1) : 1;
              break;
            case ModeEnum.ReferenceComponent:
              ReferenceNumber = arguments.Length > 1 ? (int)GetNumber(result, "ReferenceNumber", arguments, 1) : 1;
              break;
            case ModeEnum.ByNumber:
              // By number has no such default: a missing number is an error and sets
              // ComponentNumber to 0.
              ComponentNumber = (int)GetNumber(result, "ComponentNumber", arguments, 1);
              break;
          }
        }
        else
        {
          // The raw, still quoted first argument appears in the message.
          result.Error = "invalid value " + arguments[0];
        }
      }
      return result;
    }

    /// <summary>
    /// Makes a formula source code string for the function variable call with the given arguments.
    /// </summary>
    /// <param name="localization">The localization used.</param>
    /// <returns>A formula source code string for the function variable call that can be parsed by the default formula parser.</returns>
    public string[] ToArgumentStrings(IParserLocalization localization)
    {
      IList<string> result = new List<string>();
      // The first argument is always the quoted mode keyword, which is what Parse expects at index
      // 0.
      result.Add(StringHelper.Quote(ChoiceHelper.ToFormulaString(Mode)));
      switch (Mode)
      {
        case ModeEnum.ByName:
          result.Add(StringHelper.Quote(ComponentName));
          break;
        case ModeEnum.ByGroup:
          result.Add(StringHelper.Quote(GroupName));
          break;
        case ModeEnum.ISTD:
          // Omitting 1 keeps the text short; parsing it back gives 1 again, so the round trip
          // holds.
          if (ISTDNumber != 1)
          {
            result.Add(ISTDNumber.ToString(localization.NumberFormat));
          }
          break;
        case ModeEnum.ReferenceComponent:
          if (ReferenceNumber != 1)
          {
            result.Add(ReferenceNumber.ToString(localization.NumberFormat));
          }
          break;
        case ModeEnum.ByNumber:
          result.Add(ComponentNumber.ToString(localization.NumberFormat));
          break;
      }
      return result.ToArray();
    }

    /// <summary>
    /// Makes the default header formula.
    /// </summary>
    /// <param name="call">The variable call.</param>
    /// <returns>A header formula source code string in unlocalized English.</returns>
    public string GetHeaderFormula(VariableCall call)
    {
      return call.DefaultHeader;
    }

    /// <summary>
    /// Makes a formula source code string for the display unit that may override the function's default unit, if any.
    /// </summary>
    /// <param name="call">The variable call.</param>
    /// <returns>An display unit formula source code string in unlocalized English.</returns>
    public string GetUnitFormula(VariableCall call)
    {
      return call.DefaultUnit;
    }
  }
}
