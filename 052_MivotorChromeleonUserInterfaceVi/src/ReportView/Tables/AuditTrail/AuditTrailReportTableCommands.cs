/*
 * Holds the command, query and status ids shared with the audit trail table, and builds undoable
 * change commands for its six options. Each builder returns null when the old and new values
 * match. Otherwise it returns a ChangeCommand whose generic type (AuditLevel, bool or string) must
 * match the cast in the table's Execute.
 */
using System;
using System.Globalization;
using Mivotor.Chromeleon.Common.Symbols.Interfaces;
using Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.ReportView.Properties;
using Mivotor.Common.LogicUtil.Commands;

namespace Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.ReportView.Tables.AuditTrail
{
  internal class AuditTrailReportTableCommands
  {
    #region Commands

    public const string CommandId_AuditLevel = "AuditLevel";
    public const string CommandId_ShowPreconditions = "ShowPreconditions";
    public const string CommandId_ShowRun = "ShowRun";
    public const string CommandId_ShowDayTime = "ShowDayTime";
    public const string CommandId_DayTimeFormat = "DayTimeFormat";
    public const string CommandId_ShowDevice = "ShowDevice";

    #endregion


    #region Queries

    public const string QueryId_Table = "Table";
    public const string QueryId_AuditTrailTableProperties = "AuditTrailTableProperties";

    #endregion


    #region Status Changed Ids

    /// <summary>
    /// Same string as the properties query id, but raised as a status change notification.
    /// </summary>
    public const string StatusChanged_AuditTrailTableProperties = "AuditTrailTableProperties";

    #endregion


    #region Change Command Helper

    /// <summary>
    /// Passes one display name as both the new-value and old-value name, chosen by newValue; for
    /// example, turning ShowRun on uses the show-run text for both.
    /// </summary>
    static IChangeCommand BoolValueCommand(
      string commandId,
      bool newValue,
      bool oldValue,
      string commandNameToTrue,
      string commandNameToFalse )
    {
      if ( oldValue == newValue )
      {
        return null;
      }

      string commandName = newValue ? commandNameToTrue : commandNameToFalse;
      var command = new ChangeCommand<bool>( commandId, commandId, commandName, commandName, newValue, oldValue );
      return command;
    }
    #endregion

    #region Auditing ChangeCommand Builder

    /// <summary>
    /// The new-value and old-value names are formatted separately from the localized level texts
    /// that AuditLevelItem provides.
    /// </summary>
    public static IChangeCommand BuildAuditLevelCommand( AuditLevel newValue, AuditLevel oldValue )
    {
      if ( oldValue == newValue )
      {
        return null;
      }

      var commandNameNewValue = string.Format(
          CultureInfo.CurrentCulture,
          Resources.COMMAND_NAME_AUDIT_LEVEL,
          AuditLevelItem.ToLocalizedString( newValue ) );

      var commandNameOldValue = string.Format(
          CultureInfo.CurrentCulture,
          Resources.COMMAND_NAME_AUDIT_LEVEL,
          AuditLevelItem.ToLocalizedString( oldValue ) );

      var command = new ChangeCommand<AuditLevel>(
      CommandId_AuditLevel,
      CommandId_AuditLevel,
      commandNameNewValue,
      commandNameOldValue,
      newValue,
      oldValue );

      return command;
    }


    /// <summary>
    /// This check repeats the one in BoolValueCommand, so an unchanged value returns null either
    /// way.
    /// </summary>
    public static IChangeCommand BuildShowPreconditionsCommand( bool newValue, bool oldValue )
    {
      if ( oldValue == newValue )
      {
        return null;
      }

      return BoolValueCommand( CommandId_ShowPreconditions, newValue, oldValue, Resources.COMMAND_NAME_SHOW_PRECONDITIONS, Resources.COMMAND_NAME_HIDE_PRECONDITIONS );
    }

    public static IChangeCommand BuildShowRunCommand( bool newValue, bool oldValue )
    {
      if ( oldValue == newValue )
      {
        return null;
      }

      return BoolValueCommand( CommandId_ShowRun, newValue, oldValue, Resources.COMMAND_NAME_SHOW_RUN, Resources.COMMAND_NAME_HIDE_RUN );
    }

    public static IChangeCommand BuildShowDayTimeCommand( bool newValue, bool oldValue )
    {
      if ( oldValue == newValue )
      {
        return null;
      }

      return BoolValueCommand( CommandId_ShowDayTime, newValue, oldValue, Resources.COMMAND_NAME_SHOW_DAY_TIME, Resources.COMMAND_NAME_HIDE_DAY_TIME );
    }

    /// <summary>
    /// Compares using current-culture rules; newValue must not be null, since Equals is called on
    /// it. Both names embed the raw format strings.
    /// </summary>
    public static IChangeCommand BuildDayTimeFormatCommand( string newValue, string oldValue )
    {
      if ( newValue.Equals( oldValue, StringComparison.CurrentCulture ) )
      {
        return null;
      }

      string commandNameNewValue = string.Format(
          CultureInfo.CurrentCulture,
          Resources.COMMAND_NAME_DAY_TIME_FORMAT,
          newValue );
      string commandNameOldValue = string.Format(
          CultureInfo.CurrentCulture,
          Resources.COMMAND_NAME_DAY_TIME_FORMAT,
          oldValue );
      var command = new ChangeCommand<string>( CommandId_DayTimeFormat, CommandId_DayTimeFormat, commandNameNewValue, commandNameOldValue, newValue, oldValue );
      return command;

    }

    public static IChangeCommand BuildShowDeviceCommand( bool newValue, bool oldValue )
    {
      if ( oldValue == newValue )
      {
        return null;
      }

      return BoolValueCommand( CommandId_ShowDevice, newValue, oldValue, Resources.COMMAND_NAME_SHOW_DEVICE, Resources.COMMAND_NAME_HIDE_DEVICE );
    }

    #endregion
  }
}
