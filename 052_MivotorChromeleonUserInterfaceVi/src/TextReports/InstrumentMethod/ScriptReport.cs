/*
 * Renders an instrument method's syntax tree as indented script text. WriteReport passes the
 * method's direct children to ReportChildNodes, which picks a Report method by the child's node
 * type. Methods for nodes that hold children call ReportChildNodes again with a factory that sets
 * how the nested lines are indented: one more level, the same level, or shifted by the time column
 * width. Each node's own comment, if any, goes on the line after the node's line through
 * WriteNodeComment. A node type that matches none of the tests stops the report with
 * NotImplementedException.
 */
using System;
using System.Globalization;
using Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.ReportView.Properties;
using Mivotor.Chromeleon.Common.DataTypes;
using Mivotor.Chromeleon.InstrumentMethod.Interfaces;
using Mivotor.Chromeleon.InstrumentMethod.Implementation;
using Mivotor.Chromeleon.Common.Symbols.Expressions;

namespace Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.TextReports.InstrumentMethod
{
  internal class ScriptReport : ITextReport
  {
    #region Constructor
    public ScriptReport(IMethod method, InstrumentMethodTextReportSettings settings)
    {
      Method = method;
      Settings = settings;
    }
    #endregion Constructor

    #region ITextReport Members
    public void WriteReport(TextReportTarget target)
    {
      // The factory returns the caller's own target for every child, so top-level nodes get no
      // indentation beyond what that target already has.
      ReportChildNodes(Method, () => target);
    }
    #endregion ITextReport Members

    #region Properties
    public IMethod Method { get; private set; }

    public InstrumentMethodTextReportSettings Settings { get; private set; } 
    #endregion Properties

    #region Private Methods
    /// <summary>
    /// getSubtargetFunc is called once per child, so each nested child gets a fresh subtarget. A
    /// fresh subtarget starts at Position 0 with a line break still pending, so its first write
    /// opens a new line. The tests form an if/else chain, so a node that implements several of the
    /// interfaces goes to the first one that matches.
    /// </summary>
    private void ReportChildNodes(ISyntaxNode parent, Func<TextReportTarget> getSubtargetFunc)
    {
      foreach (ISyntaxNode child in parent.Children)
      {
        if (child is ICommandStepNode)
          ReportCommandStep(getSubtargetFunc(), child as ICommandStepNode);
        else if (child is ICommentNode)
          WriteNodeComment(getSubtargetFunc(), child as ICommentNode);
        else if (child is IStageNode)
          ReportStage(getSubtargetFunc(), child as IStageNode);
        else if (child is IPropertyStepNode)
          ReportPropertyStep(getSubtargetFunc(), child as IPropertyStepNode);
        else if (child is ITimeStepNode)
          ReportTimeStep(getSubtargetFunc(), child as ITimeStepNode);
        else if (child is IUnresolvedStepNode)
          ReportSymbolStep(getSubtargetFunc(), child as ISymbolStepNode);
        else if (child is IWhileNode)
          ReportCondition(getSubtargetFunc(), child as IConditionNode);
        else if (child is IIfBlockNode)
          ReportIfBlock(getSubtargetFunc(), child as IIfBlockNode);
        else if (child is IIfNode)
          ReportCondition(getSubtargetFunc(), child as IConditionNode);
        else if (child is IElseIfNode)
          ReportCondition(getSubtargetFunc(), child as IConditionNode);
        else if (child is IElseNode)
          ReportElseCondition(getSubtargetFunc(), child as IElseNode);
        else if (child is ITriggerNode)
          ReportTrigger(getSubtargetFunc(), child as ITriggerNode);
        else
        {
          string msg = string.Format(CultureInfo.CurrentCulture, "Internal Error: Unimplemented node type: {0}", child.GetType());
          throw new NotImplementedException(msg);
        }
      }
    }

    /// <summary>
    /// Writes the trigger keyword and its parameter list on one line, then the comment, then the
    /// children one indent level deeper. It closes with the end-trigger text on a new line at the
    /// trigger's own indentation.
    /// </summary>
    private void ReportTrigger(TextReportTarget target, ITriggerNode node)
    {
      target.BeginLine();
      target.WriteNodeDisplayName(node);
      target.Write(" ");
      // The parameter list is formatted over several lines, and WriteEndLine lines up each
      // continuation line under the column where the list starts.
      target.WriteParameterListExpressionLine(node.StepParameters.Expression);
      WriteNodeComment(target, node);

      ReportChildNodes(node, () => target.CreateSubtarget());

      target.BeginLine();
      target.Write(Resources.INSTRUMENT_METHOD_END_TRIGGER);
    }

    /// <summary>
    /// An if block writes no line of its own. Its children are written at the block's own
    /// indentation. The end-if text goes through a separate no-indent subtarget, which opens a
    /// fresh line on its first write, so it follows everything written before it.
    /// </summary>
    private void ReportIfBlock(TextReportTarget target, IIfBlockNode node)
    {
      ReportChildNodes(node, () => target.CreateSubtargetNoIndent());
      WriteNodeComment(target, node);
      TextReportTarget endTarget = target.CreateSubtargetNoIndent();
      target.BeginLine();
      endTarget.Write(Resources.INSTRUMENT_METHOD_END_IF);
    }

    private void ReportCondition(TextReportTarget target, IConditionNode node)
    {
      target.BeginLine();
      target.WriteNodeDisplayName(node);
      target.Write(" ");
      target.WriteValueExpression(node.ConditionExpression);
      WriteNodeComment(target, node);

      ReportChildNodes(node, () => target.CreateSubtarget());
    }

    /// <summary>
    /// Else has no condition, so only the keyword comes before the comment and the indented
    /// children.
    /// </summary>
    private void ReportElseCondition(TextReportTarget target, IElseNode node)
    {
      target.BeginLine();
      target.WriteNodeDisplayName(node);
      WriteNodeComment(target, node);

      ReportChildNodes(node, () => target.CreateSubtarget());
    }

    private void ReportStage(TextReportTarget target, IStageNode node)
    {
      target.BeginLine();
      target.Write(target.FormatTime(node.Time, true));
      // Position counts the characters written after the indentation. The stage name is padded out
      // to TimeColumnWidth so that names line up. If the time text already reaches the column, one
      // space is written instead. Example: width 10 and an 11-character time give Position 11 ≥
      // 10, so one space is written.
      if (target.Position >= Settings.TimeColumnWidth)
        target.Write(" ");
      else
        target.MoveTo(Settings.TimeColumnWidth);

      target.Write(GetStageDisplayName(target, node));
      WriteNodeComment(target, node);

      // Stage children use no-indent subtargets, so they are not indented beyond the stage itself.
      ReportChildNodes(node, () => target.CreateSubtargetNoIndent());
    }

    private void ReportPropertyStep(TextReportTarget target, IPropertyStepNode node)
    {
      target.BeginLine();
      target.Write(node.SymbolPath);
      target.WriteNameValueSeparator();
      target.WriteValueExpression(node.ValueExpression);

      WriteNodeComment(target, node);
    }

    private void ReportCommandStep(TextReportTarget target, ICommandStepNode node)
    {
      target.BeginLine();
      target.Write(node.SymbolPath);
      target.Write(" ");
      target.WriteParameterListExpressionLine(node.ParameterListExpression);

      WriteNodeComment(target, node);
    }

    private void ReportSymbolStep(TextReportTarget target, ISymbolStepNode node)
    {
      target.BeginLine();
      target.Write(node.SymbolPath);
      target.WriteNameValueSeparator();
      target.WriteEndLine(node.BindingValue);
      WriteNodeComment(target, node);
    }

    /// <summary>
    /// When Previous is null, no time line and no comment are written, but the children still are.
    /// Children are shifted right by TimeColumnWidth so they sit to the right of the time column.
    /// </summary>
    private void ReportTimeStep(TextReportTarget target, ITimeStepNode node)
    {
      if (node.Previous != null)
      {
        target.BeginLine();
        target.Write(target.FormatTime(node.Time, true));

        WriteNodeComment(target, node);
      }

      ReportChildNodes(node, () => target.CreateSubtargetWithIndent(Settings.TimeColumnWidth));
    }

    /// <summary>
    /// Null or empty comments produce nothing. Otherwise the comment goes on its own line at the
    /// target's indentation after the prefix. WriteEndLine aligns any further lines of a multi-line
    /// comment with the text just after the prefix.
    /// </summary>
    private void WriteNodeComment(TextReportTarget target, ISyntaxNode node)
    {
      if (!string.IsNullOrEmpty(node.Comment))
      {
        target.BeginLine();
        target.Write(Settings.ScriptCommentPrefix);
        target.WriteEndLine(node.Comment);
      }
    }

    private static string GetStageDisplayName(TextReportTarget target, IStageNode node)
    {
      // When localizing, the definition's DisplayName is used; otherwise its Name is used.
      return target.Settings.Localize ? node.Definition.DisplayName : node.Definition.Name;
    } 
    #endregion Private Methods
  }
}
