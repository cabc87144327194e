#region Using directives

using System;
using System.Collections.Generic;
using System.ComponentModel;
using Mivotor.Chromeleon.Evaluation.ReportCategories.AutoDialog;
using Mivotor.Common.Globalization;
using Mivotor.Common.ReportFormula;
using Mivotor.Common.ReportFormula.Categories;
using Mivotor.Chromeleon.Help;
using Mivotor.Chromeleon.Evaluation.ReportCategories.UserData;
using Mivotor.Chromeleon.Evaluation.ReportCategories.Time;
using Mivotor.Chromeleon.Evaluation.ReportCategories.VersionInfo;

#endregion

namespace Mivotor.Chromeleon.Evaluation.ReportCategories.Utilities
{
  /// <summary>
  /// Class representing a special category <see cref="Mivotor.Chromeleon.Evaluation.ReportCategories.Utilities"/>
  /// </summary>
  public abstract class ReportCategory : ReportObjectDescription
  {
    /// <summary>
    /// Both caches are static, so they are shared by every category and never cleared; the first
    /// name resolved for a help topic and property is kept for the life of the process.
    /// </summary>
    private static Dictionary<(HelpTopicId, string), string> s_HelpTopicToDisplayName = 
      new Dictionary<(HelpTopicId, string), string>();
    /// <summary>
    /// There are two caches because one help topic and property map to both a short name and a
    /// display name, and one dictionary could hold only one of them.
    /// </summary>
    private static Dictionary<(HelpTopicId, string), string> s_HelpTopicToShortName = 
      new Dictionary<(HelpTopicId, string), string>();

    /// <summary>
    /// Creates a report category.
    /// </summary>
    protected ReportCategory()
    {
    }

    /// <summary>
    /// Creates a report category with a given name and help topic.
    /// </summary>
    /// <param name="objectName">Variable name.</param>
    /// <param name="helpTopic">The help topic associated with the variable.</param>
    protected ReportCategory(string objectName, HelpTopicId helpTopic) : base(objectName, (int)helpTopic)
    {
    }

    /// <summary>
    /// Empty IReportVariableParameterDescription with no parameters
    /// </summary>
    protected static IReportVariableParameterDescription NoParameters { get { return ReportVariableParameterDescription.NoParameters; } }

    /// <summary>
    /// Adds a variable to the description. Collects all added variables.
    /// </summary>
    /// <param name="id">Must be unique, should be the variables name used for evaluation</param>
    /// <param name="name">Should be the same as it displayed in the chromatography studio</param>
    /// <param name="header">If the result of the variables should be displayed in a column add here the header text.</param>
    /// <param name="returnValueType">Type of the returned value, used for type control</param>
    /// <param name="unit">The returned unit</param>
    /// <param name="defaultFormat">Default export format</param>
    /// <param name="parameters">Variable parameters. The description tells how the user can enter the parameters.</param>
    /// <param name="helptTopic">Variable help topic</param>
    protected void AddVariableDescription(string id, string name, string header,
      ReportValue.ValueType returnValueType,
      string unit, string defaultFormat, IReportVariableParameterDescription parameters, HelpTopicId helptTopic)
    {
      // The help topic enum is stored as its integer value, so renumbering HelpTopicId changes the
      // help link of already registered variables.
      IReportVariableDescription variableType = new ReportVariableDescription(id, name, header,
        returnValueType,
        unit, defaultFormat, parameters, (int)helptTopic);
      AddVariableDescription(variableType);
    }

    /// <summary>
    /// Adds a string variable description. See <see cref="AddVariableDescription(string, string, string, ReportValue.ValueType, string, string, IReportVariableParameterDescription, HelpTopicId)"/>
    /// </summary>
    /// <param name="id">Must be unique, should be the variables name used for evaluation</param>
    /// <param name="name">Should be the same as it displayed in the chromatography studio</param>
    /// <param name="header">If the result of the variables should be displayed in a column add here the header text.</param>
    /// <param name="helpTopic">Variable help topic</param>
    protected void AddStringVariableDescription(string id, string name, string header,
      HelpTopicId helpTopic)
    {
      // The unit is a literal pair of quotes, not an empty string, so the variable shows a quoted
      // empty unit.
      AddVariableDescription(id, name, header,
        ReportValue.ValueType.String,
        "\"\"", Constants.GeneralFormat, NoParameters, helpTopic);
    }

    /// <summary>
    /// Adds a variable to the description. Collects all added variables.
    /// </summary>
    /// <param name="id">Must be unique, should be the variables name used for evaluation</param>
    /// <param name="name">Should be the same as it displayed in the chromatography studio</param>
    /// <param name="header">If the result of the variables should be displayed in a column add here the header text.</param>
    /// <param name="returnValueType">Type of the returned value, used for type control</param>
    /// <param name="unit">The returned unit</param>
    /// <param name="defaultFormat">Default export format</param>
    /// <param name="parameters">Variable parameters. The description tells how the user can enter the parameters.</param>
    /// <param name="helpTopic">Variable help topic</param>
    protected void AddVariableDescription(string id, string name, string header,
      IReportObjectDescription returnValueType,
      string unit, string defaultFormat, IReportVariableParameterDescription parameters, HelpTopicId helpTopic)
    {
      // Same as the ValueType overload, but the return type is a category description, which lets
      // the result be browsed further as an object.
      IReportVariableDescription variableType = new ReportVariableDescription(id, name, header,
        returnValueType,
        unit, defaultFormat, parameters, (int)helpTopic);
      AddVariableDescription(variableType);
    }
    /// <summary>
    /// Adds a user data variable description with header.
    /// </summary>
    /// <param name="id">Must be unique, should be the variables name used for evaluation</param>
    /// <param name="name">Should be the same as it displayed in the chromatography studio</param>
    /// <param name="header">If the result of the variables should be displayed in a column add here the header text.</param>
    /// <param name="helpTopic">Variable help topic</param>
    protected void AddUserDataVariableDescription(string id, string name, string header,
      HelpTopicId helpTopic)
    {
      // The user-data category is fetched per help topic, so variables with different topics may
      // refer to different category instances.
      AddVariableDescription(id, name, header,
        UserDataReportCategory.GetInstance(helpTopic),
        "\"\"", Constants.GeneralFormat, NoParameters, helpTopic);
    }

    /// <summary>
    /// Adds a DateTime variable description. See <see cref="AddVariableDescription(string, string, string, ReportValue.ValueType, string, string, IReportVariableParameterDescription, HelpTopicId)"/>
    /// </summary>
    /// <param name="id">Must be unique, should be the variables name used for evaluation</param>
    /// <param name="name">Should be the same as it displayed in the chromatography studio</param>
    /// <param name="header">If the result of the variables should be displayed in a column add here the header text.</param>
    /// <param name="helpTopic">Variable help topic</param>
    protected void AddDateTimeVariableDescription(string id, string name, string header,
      HelpTopicId helpTopic)
    {
      // Uses the neutral time category, so the value can be explored into date and time parts, and
      // it is formatted with the date-time default format.
      AddVariableDescription(id, name, header, TimeReportCategory.NeutralInstance,
        "\"\"", Constants.DateTimeFormat, NoParameters, helpTopic);
    }

    /// <summary>
    /// Adds a DateTime variable description with a given property and attribute info.
    /// </summary>
    /// <param name="ai">Global property attribute</param>
    /// <param name="propertyName">Name of the property</param>
    /// <param name="id">Must be unique, should be the variables name used for evaluation</param>
    /// <param name="helpTopic">Variable help topic</param>
    protected void AddDateTimeVariableDescription(GlobalizedPropertyAttributeInfo ai, string propertyName, string id,
      HelpTopicId helpTopic)
    {
      // Goes through the globalized overload, so the display name and header come from the
      // property's attribute, not from the caller.
      AddVariableDescription(ai, propertyName, id, TimeReportCategory.NeutralInstance,
        "\"\"",
        Constants.DateTimeFormat, NoParameters, helpTopic);
    }

    /// <summary>
    /// Creates an variable parameter description for var parameters (e.g. CalculateMass) given the parameter count and the type of the parameter container.
    /// </summary>
    /// <param name="minParameterCount">Minimum parameter count</param>
    /// <param name="maxParameterCount">Maximum parameter count</param>
    /// <param name="parameterContainerType">Type of the parameter container</param>
    /// <returns>A <see cref="ReportVariableParameterDescription"/>.</returns>
    protected static IReportVariableParameterDescription CreateAutoParameterDescription(
      int minParameterCount, int maxParameterCount, Type parameterContainerType)
    {
      // The auto editor builds its input fields from the container type's Parameter attributes, so
      // min and max should fit the number of parameters on that type.
      return new ReportVariableParameterDescription(minParameterCount,
        maxParameterCount) { ParameterContainerType = parameterContainerType, EditorControlType = typeof(AutoParameterEditorControl) };
    }

    /// <summary>
    /// Returns a globalized name
    /// </summary>
    /// <param name="cache">Cache</param>
    /// <param name="helpTopic">Help topic</param>
    /// <param name="ai">Globalized property attribute info</param>
    /// <param name="propertyName">Property name</param>
    /// <param name="type">Globalized property attribute type</param>
    /// <returns>Globalized name</returns>
    private static string GetGlobalizedName(Dictionary<(HelpTopicId, string), string> cache,
      HelpTopicId helpTopic, GlobalizedPropertyAttributeInfo ai, string propertyName,
          GlobalizedPropertyAttributeType type)
    {
      string result;
      // The key is the help topic and the property name, so two properties that share a topic
      // each get their own name.
      if (!cache.TryGetValue((helpTopic, propertyName), out result))
      {
        result = ai.GetPropertyAttributeValue(propertyName, type);
        // A null result from the attribute lookup is cached too, and is returned later without
        // another lookup.
        cache[(helpTopic, propertyName)] = result;
      }
      return result;
    }

    private static string GetShortName(HelpTopicId helpTopic, GlobalizedPropertyAttributeInfo ai,
          string propertyName)
    {
      return GetGlobalizedName(s_HelpTopicToShortName, helpTopic, ai, propertyName,
           GlobalizedPropertyAttributeType.ShortName);
    }

    private static string GetDisplayName(HelpTopicId helpTopic, GlobalizedPropertyAttributeInfo ai,
          string propertyName)
    {
      return GetGlobalizedName(s_HelpTopicToDisplayName, helpTopic, ai, propertyName,
           GlobalizedPropertyAttributeType.DisplayName);
    }

    /// <summary>
    /// Adds a variable with a given property and attribute info.
    /// See AddVariableDescription(string, string, string, ReportValue.ValueType, string, string, CategoryVariableParameterDescription).
    /// </summary>
    /// <param name="ai">Globalized property attribute</param>
    /// <param name="propertyName">Property name</param>
    /// <param name="id">Must be unique, should be the variables name used for evaluation</param>
    /// <param name="valueType">Type of the returned value (bool, DateTime, string, double, int, or VarTable)</param>
    /// <param name="unit">The returned unit</param>
    /// <param name="format">Default export format</param>
    /// <param name="parameters">Variable parameters. The description tells how the user can enter the parameters.</param>
    /// <param name="helpTopic">Variable help topic</param>
    protected void AddVariableDescription(GlobalizedPropertyAttributeInfo ai,
      string propertyName, string id, ReportValue.ValueType valueType,
      string unit, string format, IReportVariableParameterDescription parameters,
          HelpTopicId helpTopic)
    {
      // The short name and the display name are read through separate caches, and both are keyed
      // by help topic.
      string globalizedShortName = GetShortName(helpTopic, ai, propertyName);
      string globalizedName = GetDisplayName(helpTopic, ai, propertyName);

      // Only the short name is quoted, because it becomes the column header; the display name is
      // passed through unquoted.
      string globalizedQuotedShortName = ReportUtilities.QuoteHeader(globalizedShortName);

      IReportVariableDescription variableType = new ReportVariableDescription(id,
        globalizedName,
        globalizedQuotedShortName,
        valueType,
        unit, format, parameters, (int)helpTopic);
      AddVariableDescription(variableType);
    }

    /// <summary>
    /// Adds a string variable with a given property and attribute info.
    /// See AddStringVariableDescription(string, string, string, HelpTopicId).
    /// </summary>
    /// <param name="ai">Globalized property attribute</param>
    /// <param name="propertyName">Property name</param>
    /// <param name="id">Must be unique, should be the variables name used for evaluation</param>
    /// <param name="helpTopic">Variable help topic</param>
    protected void AddStringVariableDescription(GlobalizedPropertyAttributeInfo ai,
      string propertyName, string id, HelpTopicId helpTopic)
    {
      AddVariableDescription(ai, propertyName, id, ReportValue.ValueType.String, "\"\"", Constants.GeneralFormat, NoParameters, helpTopic);
    }

    /// <summary>
    /// Adds a string variable. See "AddStringVariableDescription(string, string, string, HelpTopicId)".
    /// </summary>
    /// <param name="id">Must be unique, should be the variables name used for evaluation</param>
    /// <param name="name">Should be the same as it displayed in the chromatography studio</param>
    /// <param name="header">If the result of the variables should be displayed in a column add here the header text.</param>
    /// <param name="parameters">Variable parameters. The description tells how the user can enter the parameters.</param>
    /// <param name="helpTopic">Variable help topic</param>
    protected void AddStringVariableDescription(string id, string name, string header,
      IReportVariableParameterDescription parameters, HelpTopicId helpTopic)
    {
      AddVariableDescription(id, name, header, ReportValue.ValueType.String, "\"\"", Constants.GeneralFormat, parameters, helpTopic);
    }

    /// <summary>
    /// Same as AddVariableDescription(GlobalizedPropertyAttributeInfo, string, string, ReportValue.ValueType, string, string, ReportVariableParameterDescription),
    /// but with IReportObjectDescription as return value.
    /// </summary>
    /// <param name="ai">Globalized property attribute</param>
    /// <param name="propertyName">Property name</param>
    /// <param name="id">Must be unique, should be the variables name used for evaluation</param>
    /// <param name="valueType">Type of the returned value (bool, DateTime, string, double, int, or VarTable)</param>
    /// <param name="unit">The returned unit</param>
    /// <param name="format">Default export format</param>
    /// <param name="parameters">Variable parameters. The description tells how the user can enter the parameters.</param>
    /// <param name="helpTopic">Variable help topic</param>
    protected void AddVariableDescription(GlobalizedPropertyAttributeInfo ai,
      string propertyName, string id, IReportObjectDescription valueType,
      string unit, string format, IReportVariableParameterDescription parameters,
          HelpTopicId helpTopic)
    {
      // Same steps as the ValueType overload, but the result type here is a category description,
      // not a plain value type.
      string globalizedShortName = GetShortName(helpTopic, ai, propertyName);
      string globalizedName = GetDisplayName(helpTopic, ai, propertyName);

      string globalizedQuotedShortName = ReportUtilities.QuoteHeader(globalizedShortName);

      IReportVariableDescription variableType = new ReportVariableDescription(id,
        globalizedName,
        globalizedQuotedShortName,
        valueType,
        unit, format, parameters, (int)helpTopic);
      AddVariableDescription(variableType);
    }

    /// <summary>
    /// Adds CustomVar report variable
    /// </summary>
    /// <typeparam name="T">Type</typeparam>
    /// <param name="id">Must be unique, should be the variables name used for evaluation</param>
    /// <param name="helpTopic">Variable help topic</param>
    protected void AddCustomVarVariable<T>(string id, HelpTopicId helpTopic)
    {
      // The custom variable takes exactly one parameter, which is edited with the custom-variable
      // editor.
      ReportVariableParameterDescription reportParameters = new ReportVariableParameterDescription(1, 1);
      // The generic argument picks the provider whose custom variables can be chosen.
      reportParameters.ParameterContainerType = typeof(CustomVariableParameters<T>);
      reportParameters.EditorControlType = typeof(CustomVariableParameterEditorControl);

      // The header is a quoted empty string, so the column has no header text; the result type is
      // Variable because the type depends on the variable that is chosen.
      AddVariableDescription(id, ReportUtilityResources.CUSTOM_VAR, "\"\"",
                 ReportValue.ValueType.Variable, "\"\"", Constants.GeneralFormat, reportParameters, helpTopic);
    }

    /// <summary>
    /// Adds Evaluate report variable
    /// </summary>
    /// <param name="id">Must be unique, should be the variables name used for evaluation</param>
    /// <param name="helpTopic">Variable help topic</param>
    protected void AddEvaluateVariable(string id, HelpTopicId helpTopic)
    {
      // The variable takes exactly one parameter, the expression to evaluate, so its result type
      // is decided only at evaluation time.
      ReportVariableParameterDescription evaluateParamDesc = new ReportVariableParameterDescription(1, 1);
      evaluateParamDesc.ParameterContainerType = typeof(EvaluateParameters);
      evaluateParamDesc.EditorControlType = typeof(EvaluateParameterEditorControl);
      AddVariableDescription(id, ReportUtilityResources.EVALUATE, "\"\"",
                 ReportValue.ValueType.Variable, "\"\"", Constants.GeneralFormat, evaluateParamDesc, helpTopic);
    }

    /// <summary>
    /// Adds a version report variable
    /// </summary>
    /// <param name="id">Must be unique, should be the variables name used for evaluation</param>
    /// <param name="helpTopic">Variable help topic</param>
    protected void AddVersionVariable(string id, HelpTopicId helpTopic)
    {
      // The name "Version" is a fixed literal and is not localized, unlike the other names, which
      // come from resources or attributes.
      AddVariableDescription(id, "Version", "\"\"",
        VersionInfoReportCategory.NeutralInstance, "\"\"",
        Constants.GeneralFormat,
        NoParameters, helpTopic);
    }
  }
}
