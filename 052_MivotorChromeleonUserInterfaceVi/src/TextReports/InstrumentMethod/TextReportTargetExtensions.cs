/*
 * Adds formatting helpers to TextReportTarget for times, expressions and node names used by the
 * instrument method reports. Each helper reads the target's Settings, so Localize switches the
 * output between localized and neutral forms. Times are formatted with the settings' NumberFormat.
 * Expressions and parameter lists receive the Localize format option.
 */
using Mivotor.Chromeleon.Common.DataTypes;
using Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.ReportView.Properties;
using Mivotor.Chromeleon.Common.Symbols.Expressions;
using Mivotor.Chromeleon.InstrumentMethod.Interfaces;
using Mivotor.Chromeleon.InstrumentMethod.Implementation;

namespace Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.TextReports.InstrumentMethod
{
  public static class TextReportTargetExtensions
  {
    /// <summary>
    /// The initial time always yields the initial-time text, whatever addUnit is. Otherwise minutes
    /// are printed with three decimals, so 1.5 becomes "1.500" in the invariant format. With
    /// addUnit, the number and the minute unit are placed into the duration format resource.
    /// </summary>
    public static string FormatTimeDuration(this TextReportTarget target, MethodTime time, bool addUnit)
    {
      if (time.IsInitial)
        return Resources.INSTRUMENT_METHOD_INITIAL_TIME;

      const string format = "F3";
      string formattedValue = time.Minutes.ToString(format, target.Settings.NumberFormat);
      return addUnit 
        ? string.Format(Resources.INSTRUMENT_METHOD_DURATION_FORMATTER, formattedValue, Resources.UNIT_MIN) 
        : formattedValue;
    }

    public static string FormatTime(this TextReportTarget target, MethodTime time, bool addUnit)
    {
      // Works like FormatTimeDuration, but the minute unit text is appended in square brackets
      // after the number instead of going through the duration resource.
      if (time.IsInitial)
        return Resources.INSTRUMENT_METHOD_INITIAL_TIME;

      const string format = "F3";
      string formattedValue = time.Minutes.ToString(format, target.Settings.NumberFormat);
      return addUnit 
        ? string.Format("{0} [{1}]", formattedValue, Resources.UNIT_MIN) 
        : formattedValue;
    }

    public static void WriteValueExpression(this TextReportTarget target, IValueExpression expression)
    {
      ExpressionFormatOptions options 
        = target.Settings.Localize ? ExpressionFormatOptions.Localize : ExpressionFormatOptions.None;
      target.Write(expression.Format(options));
    }

    public static void WriteParameterListExpressionLine(this TextReportTarget target, IParameterListExpression expression)
    {
      ParameterListFormatOptions options 
        = target.Settings.Localize ? ParameterListFormatOptions.Localize : ParameterListFormatOptions.None;
      // Strings are adorned and the list is laid out over several lines. WriteEndLine then aligns
      // the continuation lines under the column where the list began.
      options |= ParameterListFormatOptions.AdornString | ParameterListFormatOptions.MultilineList;
      target.WriteEndLine(expression.Format(options));
    }

    public static void WriteNodeDisplayName(this TextReportTarget target, ISyntaxNode node)
    {
      // The name comes from the node's type, so every node of the same type shows the same text.
      target.Write(SyntaxNodeName.GetDisplayName(node.NodeType));
    }
  }
}
