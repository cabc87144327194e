/*
 * Builds and issues the undoable change commands for UvRawReportTable properties. Each Set helper
 * first asks the target for the live properties object through the "Properties" query and captures
 * the current value as the old value. It then creates a typed ChangeCommand and passes it to
 * TryExecuteCommand, and UvRawReportTable.MayExecute and Execute recognise it by id. The command
 * ids and the query id must match the literals that UvRawReportTable compares against, including
 * the spelling "SetFixedWavelenghValue". Each command's value type must match the cast in Execute:
 * bool, double, AbsorbanceNormalization or double.
 */
using Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.ReportView.Properties;
using Mivotor.Common.LogicUtil.Commands;

namespace Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.ReportView.Tables.UvRaw
{
	internal static class UvRawReportTableCommands
	{
		public const string CommandId_SetUseThreshold = "SetUseThreshold";

		public const string CommandId_SetThresholdValue = "SetThresholdValue";

		public const string CommandId_SetNormalization = "SetNormalization";

		public const string CommandId_SetFixedWavelenghValue = "SetFixedWavelenghValue";

		public const string QueryId_Properties = "Properties";

		/// <summary>
		/// This is the status id that UvRawReportTable raises in OnProperties_Changed.
		/// </summary>
		public const string StatusChanged_Properties = "PropertiesChanged";

		public static IChangeCommand CreateSetUseThresholdCommand(bool newValue, bool oldValue)
		{
			// Both display texts are chosen by the new value: true gives the enable text and false
			// gives the disable text.
			return new ChangeCommand<bool>("SetUseThreshold", "SetUseThreshold", newValue ? Resources.COMMAND_NAME_ENABLE_THRESHOLD : Resources.COMMAND_NAME_DISABLE_THRESHOLD, newValue ? Resources.COMMAND_NAME_ENABLE_THRESHOLD : Resources.COMMAND_NAME_DISABLE_THRESHOLD, newValue, oldValue);
		}

		public static IChangeCommand CreateSetThresholdValueCommand(double newValue, double oldValue)
		{
			return new ChangeCommand<double>("SetThresholdValue", "SetThresholdValue", Resources.COMMAND_NAME_SET_THRESHOLD, Resources.COMMAND_NAME_SET_THRESHOLD, newValue, oldValue);
		}

		public static IChangeCommand CreateSetFixedWavelengthValueCommand(double newValue, double oldValue)
		{
			return new ChangeCommand<double>("SetFixedWavelenghValue", "SetFixedWavelenghValue", Resources.COMMAND_NAME_SET_ABSORBANCEWAVELENGH, Resources.COMMAND_NAME_SET_ABSORBANCEWAVELENGH, newValue, oldValue);
		}

		public static IChangeCommand CreateSetNormalizationCommand(AbsorbanceNormalization newValue, AbsorbanceNormalization oldValue)
		{
			return new ChangeCommand<AbsorbanceNormalization>("SetNormalization", "SetNormalization", Resources.COMMAND_NAME_SET_NORMALIZATION, Resources.COMMAND_NAME_SET_NORMALIZATION, newValue, oldValue);
		}

		public static UvRawReportTableProperties GetProperties(IChangeCommandTarget target)
		{
			// This depends on the target answering the "Properties" query with a
			// UvRawReportTableProperties object.
			return target.QueryStatusObject<UvRawReportTableProperties>("Properties");
		}

		public static void SetUseThreshold(IChangeCommandTarget target, bool newValue)
		{
			UvRawReportTableProperties properties = UvRawReportTableCommands.GetProperties(target);
			// The current value is read before the command runs, so the command carries the value
			// it replaces.
			bool useThreshold = properties.UseThreshold;
			IChangeCommand command = UvRawReportTableCommands.CreateSetUseThresholdCommand(newValue, useThreshold);
			target.TryExecuteCommand(command);
		}

		public static void SetThresholdValue(IChangeCommandTarget target, double newValue)
		{
			UvRawReportTableProperties properties = UvRawReportTableCommands.GetProperties(target);
			double thresholdValue = properties.ThresholdValue;
			IChangeCommand command = UvRawReportTableCommands.CreateSetThresholdValueCommand(newValue, thresholdValue);
			target.TryExecuteCommand(command);
		}

		public static void SetNormalization(IChangeCommandTarget target, AbsorbanceNormalization newValue)
		{
			UvRawReportTableProperties properties = UvRawReportTableCommands.GetProperties(target);
			AbsorbanceNormalization normalization = properties.Normalization;
			IChangeCommand command = UvRawReportTableCommands.CreateSetNormalizationCommand(newValue, normalization);
			target.TryExecuteCommand(command);
		}

		public static void SetFixedWavelengthValue(IChangeCommandTarget target, double newValue)
		{
			UvRawReportTableProperties properties = UvRawReportTableCommands.GetProperties(target);
			double fixedWavelengthValue = properties.FixedWavelengthValue;
			IChangeCommand command = UvRawReportTableCommands.CreateSetFixedWavelengthValueCommand(newValue, fixedWavelengthValue);
			target.TryExecuteCommand(command);
		}
	}
}
