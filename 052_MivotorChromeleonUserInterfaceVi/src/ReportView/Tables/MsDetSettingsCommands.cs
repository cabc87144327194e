/*
 * Builds string change commands for the MS detection settings' shown source and shown trace and
 * runs them against a command target. SetShownSource and SetShownTrace first query the target for
 * its MsDetSettingsProperties under the Properties key. They then read the current value and wrap
 * it with the new one in a command. Finally they hand the command to the target. The target owns
 * the properties object, so both paths read state that the target holds. The same text
 * "Properties" serves as a query key and a status-changed key.
 */
#region using -----------------------------------------------------------------
using Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.Frame;
using Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.ReportView.Properties;
using Mivotor.Common.LogicUtil.Commands;
#endregion

namespace Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.ReportView.Tables
      .MsDetectionSettings
{
   internal class MsDetSettingsCommands
   {
      public const string CommandId_SetShownSource = "SetShownSource";
      public const string CommandId_SetShownTrace = "SetShownTrace";

      public const string QueryId_Properties = "Properties";
      public const string QueryId_Environment = "Environment";

      public const string StatusChanged_Properties = "Properties";

      /// <summary>
      /// Each ChangeCommand gets its id twice and its resource name twice, with the new value ahead
      /// of the old one.
      /// </summary>
      public static IChangeCommand CreateSetShownSourceCommand(string newValue, string oldValue)
      {
         return new ChangeCommand<string>(CommandId_SetShownSource, CommandId_SetShownSource,
            Resources.COMMAND_NAME_MS_DETECTION_SET_SHOWN_SOURCE,
            Resources.COMMAND_NAME_MS_DETECTION_SET_SHOWN_SOURCE, newValue, oldValue);
      }

      public static IChangeCommand CreateSetShownTraceCommand(string newValue, string oldValue)
      {
         return new ChangeCommand<string>(CommandId_SetShownTrace, CommandId_SetShownTrace,
            Resources.COMMAND_NAME_MS_DETECTION_SET_SHOWN_TRACE,
            Resources.COMMAND_NAME_MS_DETECTION_SET_SHOWN_TRACE, newValue, oldValue);
      }

      public static MsDetSettingsProperties GetProperties(IChangeCommandTarget target)
      {
         return target.QueryStatusObject<MsDetSettingsProperties>(QueryId_Properties);
      }

      public static IDataPresentationEnvironment GetEnvironment(IChangeCommandTarget target)
      {
         return target.QueryStatusObject<IDataPresentationEnvironment>(QueryId_Environment);
      }

      /// <summary>
      /// The target must answer the Properties query with a non-null object, because its
      /// ShownSource is read before the command is built.
      /// </summary>
      public static void SetShownSource(IChangeCommandTarget target, string newValue)
      {
         MsDetSettingsProperties properties = GetProperties(target);
         string oldValue = properties.ShownSource;

         IChangeCommand command = CreateSetShownSourceCommand(newValue, oldValue);
         // The target decides whether the command runs, and the result of TryExecuteCommand is
         // discarded.
         target.TryExecuteCommand(command);
      }

      public static void SetShownTrace(IChangeCommandTarget target, string newValue)
      {
         MsDetSettingsProperties properties = GetProperties(target);
         string oldValue = properties.ShownTrace;

         IChangeCommand command = CreateSetShownTraceCommand(newValue, oldValue);
         target.TryExecuteCommand(command);
      }
   }
}
