namespace Mivotor.Chromeleon.Evaluation.ReportCategories.ProcessingMethod
{
  using System.Collections.Generic;
  using System.ComponentModel;
  using System.Linq;
  using Mivotor.Common.ReportFormula.Categories;
  using Mivotor.Common.ReportFormula;

  /// <summary>
  /// Parameters for select UI peak group
  /// </summary>
  internal class SelectUIPeakGroupParameters : IParameterContainer
  {
    /// <summary>
    /// The parameter values for <see cref="SelectUIPeakGroupParameters.ModeEnum"/>.
    /// </summary>
    [TypeConverter(typeof(ChoiceConverter))]
    public enum ModeEnum
    {
      /// <summary>
      /// Indicates that the definition of the UI peak group to select is done via the UI peak group name.
      /// </summary>
      [Choice(ModeByName, "CHOICE_SELECT_UI_PEAK_GROUP_MODE_BY_NAME", typeof(ProcessingMethodVariableResources))]
      ByName,

      /// <summary>
      /// Indicates that the definition of the UI peak group to select is done via the UI peak group number.
      /// </summary>
      [Choice(ModeByNumber, "CHOICE_SELECT_UI_PEAK_GROUP_MODE_BY_NUMBER", typeof(ProcessingMethodVariableResources))]
      ByNumber,

      /// <summary>
      /// Indicates that the definition of the UI peak group to select is done via the UI peak group group.
      /// </summary>
      [Choice(ModeByGroup, "CHOICE_SELECT_UI_PEAK_GROUP_MODE_BY_GROUP", typeof(ProcessingMethodVariableResources))]
      ByGroup
    }

    /// <summary>
    /// Select the definition of the UI peak group to select.
    /// </summary>
    public ModeEnum Mode { get; set; }

    /// <summary>
    /// Formula keywords for the modes; saved formulas are parsed against these strings, so they
    /// must not change.
    /// </summary>
    public const string ModeByName = "by name";
    public const string ModeByNumber = "by number";
    public const string ModeByGroup = "by group";

    /// <summary>
    /// Indicates the UI peak group number [1..n] if <see cref="Mode"/> is equal to <see cref="ModeEnum.ByNumber"/>.
    /// </summary>
    public int Number { get; set; }

    /// <summary>
    /// Indicates the UI peak group group name if <see cref="Mode"/> is equal to <see cref="ModeEnum.ByGroup"/>.
    /// </summary>
    public string GroupName { get; set; }

    /// <summary>
    /// Indicates the UI peak group name if <see cref="Mode"/> is equal to <see cref="ModeEnum.ByName"/>.
    /// </summary>
    public string Name { get; set; }

    /// <summary>
    /// Initializes a new instance of the <see cref="SelectUIPeakGroupParameters" /> class.
    /// </summary>
    public SelectUIPeakGroupParameters()
    {
      Mode = ModeEnum.ByNumber;
      Number = 1;
      GroupName = string.Empty;
      Name = string.Empty;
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
      // After an earlier error this leaves the result untouched and returns 0, keeping the first
      // error.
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
          // The number is read with the current culture, not the localization given to Parse, and
          // is truncated to int by the caller.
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
      // After an earlier error this returns an empty string and adds no further error.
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
      // An empty argument list keeps the current values, by default by number with group 1.
      if (arguments.Length > 0)
      {
        ModeEnum mode;
        if (ChoiceHelper.TryParse(StringHelper.Unquote(arguments[0]), out mode))
        {
          // The mode is stored before its value is read, so a missing or bad value still switches
          // the mode and sets the field to 0 or empty.
          Mode = mode;
          switch (Mode)
          {
            case ModeEnum.ByName:
              Name = GetString(result, "Name", arguments, 1);
              break;
            case ModeEnum.ByGroup:
              GroupName = GetString(result, "GroupName", arguments, 1);
              break;
            case ModeEnum.ByNumber:
              // Unlike the component parameters, no mode here has an implicit default: a missing
              // number is an error and sets Number to 0.
              Number = (int)GetNumber(result, "Number", arguments, 1);
              break;
          }
        }
        else
        {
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
      // The quoted mode keyword always comes first; every mode also writes its value, so Parse
      // never takes the missing-value path on this output.
      result.Add(StringHelper.Quote(ChoiceHelper.ToFormulaString(Mode)));
      switch (Mode)
      {
        case ModeEnum.ByName:
          result.Add(StringHelper.Quote(Name));
          break;
        case ModeEnum.ByGroup:
          result.Add(StringHelper.Quote(GroupName));
          break;
        case ModeEnum.ByNumber:
          result.Add(Number.ToString(localization.NumberFormat));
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
