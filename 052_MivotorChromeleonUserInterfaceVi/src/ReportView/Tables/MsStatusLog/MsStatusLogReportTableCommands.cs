/*
 * Builds undoable change commands for the MS status log table's four editable properties and sends
 * them to a command target. Each setter helper reads the current properties through a status
 * query, captures the old value, wraps the new and old values in a ChangeCommand under a fixed ID,
 * and passes it to TryExecuteCommand. The table's Execute selects a case by that ID and casts the
 * command to a generic type, so each factory's value type must match that cast.
 */
using System;
using Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.Frame;
using Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.ReportView.Properties;
using Mivotor.Common.LogicUtil.Commands;

namespace Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.ReportView.Tables.MsStatusLog
{
  /// <summary>
  /// Command IDs and helpers for the table's undoable property changes. The IDs must match the
  /// cases in MsStatusLogReportTable.Execute.
  /// </summary>
  internal class MsStatusLogReportTableCommands
  {
    /// <summary>
    /// Each factory below passes its ID twice to ChangeCommand, and the table's Execute and
    /// MayExecute switch on it; if an ID changes here but not there, the command falls through to
    /// the base class.
    /// </summary>
    public const string CommandId_SetSelectionType = "SetSelectionType";
    /// <summary>
    /// The table maps this ID to StatusLogNumber.
    /// </summary>
    public const string CommandId_SetScanNumber = "SetScanNumber";
    public const string CommandId_SetRetentionTime = "SetRetentionTime";
    public const string CommandId_SetPeakName = "SetPeakName";

    /// <summary>
    /// Has the same value as the table's PropertiesId, which QueryStatus answers.
    /// </summary>
    public const string QueryId_Properties = "Properties";
    /// <summary>
    /// The table's QueryStatus answers this ID with its Environment.
    /// </summary>
    public const string QueryId_Environment = "Environment";

    /// <summary>
    /// Has the same value as the ID the table puts in its StatusChangedEventArgs when its
    /// properties change.
    /// </summary>
    public const string StatusChanged_Properties = "Properties";

    public static IChangeCommand CreateSetSelectionTypeCommand(MsStatusLogReportTableProperties.StatusLogSelectionType newValue,
                                                               MsStatusLogReportTableProperties.StatusLogSelectionType oldValue)
    {
      // The generic argument must be StatusLogSelectionType, because Execute casts the command to
      // ChangeCommand of that type; any other type would fail that cast.
      return new ChangeCommand<MsStatusLogReportTableProperties.StatusLogSelectionType>(CommandId_SetSelectionType, CommandId_SetSelectionType,
                                                                                        Resources.COMMAND_NAME_SET_SELECTION_TYPE, Resources.COMMAND_NAME_SET_SELECTION_TYPE,
                                                                                        newValue, oldValue);
    }

    public static IChangeCommand CreateSetScanNumberCommand(int newValue, int oldValue)
    {
      // Execute casts this command to ChangeCommand of int.
      return new ChangeCommand<int>(CommandId_SetScanNumber, CommandId_SetScanNumber,
                                    Resources.COMMAND_NAME_SET_SCAN_NUMBER, Resources.COMMAND_NAME_SET_SCAN_NUMBER,
                                    newValue, oldValue);
    }

    public static IChangeCommand CreateSetRetentionTimeCommand(double newValue, double oldValue)
    {
      // Execute casts this command to ChangeCommand of double, so the time must be passed as a
      // double.
      return new ChangeCommand<double>(CommandId_SetRetentionTime, CommandId_SetRetentionTime,
                                       Resources.COMMAND_NAME_SET_RETENTION_TIME, Resources.COMMAND_NAME_SET_RETENTION_TIME,
                                       newValue, oldValue);
    }

    public static IChangeCommand CreateSetPeakNameCommand(string newValue, string oldValue)
    {
      // Passing the table's CurrentComponentId as the value makes the table follow the component
      // selected in the context rather than a fixed name.
      return new ChangeCommand<string>(CommandId_SetPeakName, CommandId_SetPeakName,
                                       Resources.COMMAND_NAME_SET_PEAK_NAME, Resources.COMMAND_NAME_SET_PEAK_NAME,
                                       newValue, oldValue);
    }

    /// <summary>
    /// The table answers this query with its properties object.
    /// </summary>
    public static MsStatusLogReportTableProperties GetProperties(IChangeCommandTarget target)
    {
      return target.QueryStatusObject<MsStatusLogReportTableProperties>(QueryId_Properties);
    }

    public static IDataPresentationEnvironment GetEnvironment(IChangeCommandTarget target)
    {
      return target.QueryStatusObject<IDataPresentationEnvironment>(QueryId_Environment);
    }

    public static void SetSelectionType(IChangeCommandTarget target, MsStatusLogReportTableProperties.StatusLogSelectionType newValue)
    {
      MsStatusLogReportTableProperties properties = GetProperties(target);
      // The current value is captured before the command is built, so that undo can restore it.
      MsStatusLogReportTableProperties.StatusLogSelectionType oldValue = properties.SelectionType;
      IChangeCommand command = CreateSetSelectionTypeCommand(newValue, oldValue);
      // Goes through the target, so MayExecute is consulted and the table records the command for
      // undo.
      target.TryExecuteCommand(command);
    }

    /// <summary>
    /// Any int is accepted. For example, with 10 log entries a value of 0 or 11 renders a single
    /// not-found row rather than failing.
    /// </summary>
    public static void SetScanNumer(IChangeCommandTarget target, int newValue)
    {
      MsStatusLogReportTableProperties properties = GetProperties(target);
      int oldValue = properties.StatusLogNumber;
      IChangeCommand command = CreateSetScanNumberCommand(newValue, oldValue);
      target.TryExecuteCommand(command);
    }

    public static void SetRetentionTime(IChangeCommandTarget target, double newValue)
    {
      MsStatusLogReportTableProperties properties = GetProperties(target);
      double oldValue = properties.RetentionTime;
      IChangeCommand command = CreateSetRetentionTimeCommand(newValue, oldValue);
      target.TryExecuteCommand(command);
    }

    /// <summary>
    /// Goes through the SetPeakName command, which the table applies to its Component property.
    /// </summary>
    public static void SetComponent(IChangeCommandTarget target, string newValue)
    {
      MsStatusLogReportTableProperties properties = GetProperties(target);
      string oldValue = properties.Component;
      IChangeCommand command = CreateSetPeakNameCommand(newValue, oldValue);
      target.TryExecuteCommand(command);
    }

  }
}
