using System;
using Mivotor.Chromeleon.Evaluation.ReportCategories.MassSpectrometry;
using Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.Frame;
using Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.ReportView.Properties;
using Mivotor.Common.LogicUtil.Commands;
using Mivotor.Common.ReportFormula;
using Mivotor.Chromeleon.Data;

namespace Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.ReportView.Tables.MsRawSpectra
{
  /// <summary>
  /// Class containing the commands and querys for the MsRawSpectrum report table.
  /// Additionally provides methods for easy use of the commands and querys.
  /// </summary>
  internal class MsRawSpectraReportTableCommands
  {
    #region Command IDs

    /// <summary>ID of the command for setting the spectrum selection</summary>
    public const string CommandId_SetSpectrumSelection        = "SetSpectrumSelection";
    /// <summary>ID of the command for setting the exact filter value</summary>
    public const string CommandId_SetExactFilterValue         = "SetExactFilterValue";
    /// <summary>ID of the command for setting noise reduction</summary>
    public const string CommandId_SetNoiseReduction           = "SetNoiseReduction";
    /// <summary>ID of the command for setting baseline correction</summary>
    public const string CommandId_SetBaselineCorrection           = "SetBaselineCorrection";
    /// <summary>ID of the command for setting use noise reduction from processing method</summary>
    public const string CommandId_SetNoiseReductionFromProcessingMethod         = "SetNoiseReductionFromProcessingMethod";

    #endregion

    #region Query IDs

    /// <summary>ID of the query to retrieve the table properties</summary>
    public const string QueryId_Properties                  = "Properties";
    /// <summary>ID of the query for getting the environment</summary>
    public const string QueryId_Environment                 = "Environment";

    /// <summary>Status changed id: the properties changed</summary>
    public const string StatusChanged_Properties = "Properties";

    /// <summary>ID of the query to retrieve the table context for the FX dialog</summary>
    public const string QueryId_TableReportContext = "TableReportContext";

    #endregion

    #region Querys

    /// <summary>
    /// Gets the report context object that can be used for Fx Functionality
    /// </summary>
    /// <param name="target"></param>
    /// <returns></returns>
    public static IReportObject GetTableReportContextForDialog(IChangeCommandTarget target)
    {
      // Returns whatever the target answers for this query id; the caller gets the formula context
      // the Fx dialog evaluates against.
      return target.QueryStatusObject<IReportObject>(MsRawSpectraReportTableCommands.QueryId_TableReportContext);
    }

    #endregion

    #region Command creation methods

    /// <summary>Creates set property command - sets new SpectrumSelection</summary>
    /// <param name="newValue">New setting</param>
    /// <param name="oldValue">Old setting</param>
    /// <returns></returns>
    public static IChangeCommand CreateSetSpectrumSelectionCommand(MassSpectrumSelectionSettings newValue,
      MassSpectrumSelectionSettings oldValue)
    {
      // The command id is passed twice and the display name twice, presumably once for the do and
      // once for the undo side, so both directions carry the same identity.
      return new ChangeCommand<MassSpectrumSelectionSettings>(
        MsRawSpectraReportTableCommands.CommandId_SetSpectrumSelection,
        MsRawSpectraReportTableCommands.CommandId_SetSpectrumSelection,
        Resources.COMMAND_NAME_SPECTRUM_SELECTION,
        Resources.COMMAND_NAME_SPECTRUM_SELECTION,
        newValue,
        oldValue);
    }

    /// <summary>Creates set property command - sets new ExactFilterValue</summary>
    /// <param name="newValue">New value</param>
    /// <param name="oldValue">Old value</param>
    /// <returns></returns>
    public static IChangeCommand CreateSetExactFilterValueCommand(string newValue, string oldValue)
    {
      return new ChangeCommand<string>(
        MsRawSpectraReportTableCommands.CommandId_SetExactFilterValue,
        MsRawSpectraReportTableCommands.CommandId_SetExactFilterValue,
        Resources.COMMAND_NAME_EXACT_FILTER_VALUE,
        Resources.COMMAND_NAME_EXACT_FILTER_VALUE,
        newValue,
        oldValue);
    }

    /// <summary>Creates set property command - sets new NoiseReduction</summary>
    /// <param name="newValue">New settings</param>
    /// <param name="oldValue">Old settings</param>
    /// <returns></returns>
    public static IChangeCommand CreateSetNoiseReductionCommand(IMsNoiseReduction newValue, IMsNoiseReduction oldValue)
    {
      // The old and new settings objects are held by reference, so undo only restores the earlier
      // state if callers pass a new instance rather than editing the current one.
      return new ChangeCommand<IMsNoiseReduction>(
        MsRawSpectraReportTableCommands.CommandId_SetNoiseReduction,
        MsRawSpectraReportTableCommands.CommandId_SetNoiseReduction,
        Resources.COMMAND_NAME_NOISE_REDUCTION,
        Resources.COMMAND_NAME_NOISE_REDUCTION,
        newValue,
        oldValue);
    }

    /// <summary>Creates set property command - sets new NoiseReductionFromProcessingMethod</summary>
    /// <param name="newValue">New settings</param>
    /// <param name="oldValue">Old settings</param>
    /// <returns></returns>
    public static IChangeCommand CreateSetUseNoiseReductionFromProcessingMethodCommand(bool newValue,
      bool oldValue)
    {
      // The flag and the individual noise settings are separate commands, so switching the flag
      // leaves the stored individual settings untouched for a later switch back.
      return new ChangeCommand<bool>(
        MsRawSpectraReportTableCommands.CommandId_SetNoiseReductionFromProcessingMethod,
        MsRawSpectraReportTableCommands.CommandId_SetNoiseReductionFromProcessingMethod,
        Resources.COMMAND_NAME_NOISE_REDUCTION_FROM_PROC_METH,
        Resources.COMMAND_NAME_NOISE_REDUCTION_FROM_PROC_METH,
        newValue,
        oldValue);
    }

    /// <summary>Creates set property command - sets new BaselineCorrection</summary>
    /// <param name="newValue">New settings</param>
    /// <param name="oldValue">Old settings</param>
    /// <returns></returns>
    public static IChangeCommand CreateSetBaselineCorrectionCommand(bool newValue, bool oldValue)
    {
      // Despite the resource name, this command only toggles the table's own baseline correction
      // flag; the id it carries is the one the table must handle.
      return new ChangeCommand<bool>(
        MsRawSpectraReportTableCommands.CommandId_SetBaselineCorrection,
        MsRawSpectraReportTableCommands.CommandId_SetBaselineCorrection,
        Resources.COMMAND_NAME_USE_BASELINE_CORRECTION_FROM_PROC_METH,
        Resources.COMMAND_NAME_USE_BASELINE_CORRECTION_FROM_PROC_METH,
        newValue,
        oldValue);
    }
    #endregion

    #region Helper methods

    /// <summary>
    /// Typesafe method to retrieve the properties of the given MsRawSpectrumReport table using the commands and query of the table.
    /// </summary>
    /// <param name="target">Target on which to execute the query. Normally the report</param>
    /// <returns>Properties of the given table</returns>
    public static MsRawSpectraReportTableProperties GetProperties(IChangeCommandTarget target)
    {
      // Every setter helper below depends on this query returning the live properties instance of
      // the table.
      return target.QueryStatusObject<MsRawSpectraReportTableProperties>(MsRawSpectraReportTableCommands.QueryId_Properties);
    }

    /// <summary>Retrieves the environment of the given table</summary>
    /// <param name="target">Table object</param>
    /// <returns>Table environment</returns>
    public static IDataPresentationEnvironment GetEnvironment(IChangeCommandTarget target)
    {
      return target.QueryStatusObject<IDataPresentationEnvironment>(QueryId_Environment);
    }

    /// <summary>Sets the exact filter value for the given mass spec table</summary>
    /// <param name="target">Table on which to execute the command</param>
    /// <param name="newValue">The new exact filter value</param>
    public static void SetExactFilterValue(IChangeCommandTarget target, string newValue)
    {
      // The old value is read from the live properties just before the command is built, so undo
      // restores whatever the table held at this moment, not a value cached by the caller.
      MsRawSpectraReportTableProperties properties = MsRawSpectraReportTableCommands.GetProperties(target);
      string oldValue = properties.ExactFilterValue;

      IChangeCommand rawCommand = MsRawSpectraReportTableCommands.CreateSetExactFilterValueCommand(newValue, oldValue);
      // Execution goes through the target so it can reject the command or record it for undo; the
      // properties are never written directly here.
      target.TryExecuteCommand(rawCommand);
    }

    /// <summary>Sets the spectrum selection value for the given mass spec table</summary>
    /// <param name="target">Table on which to execute the command</param>
    /// <param name="newValue">New spectrum selection</param>
    public static void SetSpectrumSelectionValue(IChangeCommandTarget target,
      MassSpectrumSelectionSettings newValue)
    {
      // The current selection object itself becomes the undo value, so it must not be mutated in
      // place before this call.
      MsRawSpectraReportTableProperties properties = MsRawSpectraReportTableCommands.GetProperties(target);
      var oldValue = properties.SpectrumSelectionSettings;

      IChangeCommand rawCommand = MsRawSpectraReportTableCommands.CreateSetSpectrumSelectionCommand(newValue, oldValue);
      target.TryExecuteCommand(rawCommand);
    }

    /// <summary>Sets the new noise reduction settings</summary>
    /// <param name="target">Table on which to execute the command</param>
    /// <param name="newValue">New noise reduction settings</param>
    public static void SetNoiseReduction(IChangeCommandTarget target,
      IMsNoiseReduction newValue)
    {
      MsRawSpectraReportTableProperties properties = MsRawSpectraReportTableCommands.GetProperties(target);
      IMsNoiseReduction oldValue = properties.NoiseReduction;

      IChangeCommand rawCommand = MsRawSpectraReportTableCommands.CreateSetNoiseReductionCommand(newValue, oldValue);
      target.TryExecuteCommand(rawCommand);
    }

    /// <summary>Sets the use noise reduction flag</summary>
    /// <param name="target">Table on which to execute the command</param>
    /// <param name="newValue">New noise reduction flag</param>
    public static void SetUseNoiseReductionFromProcessingMethod(IChangeCommandTarget target,
      bool newValue)
    {
      // Reads the flag before building the command so undo flips back to exactly the prior state.
      MsRawSpectraReportTableProperties properties = MsRawSpectraReportTableCommands.GetProperties(target);
      bool oldValue = properties.NoiseReductionFromProcessingMethod;

      IChangeCommand rawCommand =
        MsRawSpectraReportTableCommands.CreateSetUseNoiseReductionFromProcessingMethodCommand(newValue, oldValue);
      target.TryExecuteCommand(rawCommand);
    }

    /// <summary>Sets the base line correction flag</summary>
    /// <param name="target">Table on which to execute the command</param>
    /// <param name="newValue">New baseline correction setting</param>
    public static void SetBaselineCorrection(IChangeCommandTarget target,
      bool newValue)
    {
      MsRawSpectraReportTableProperties properties = MsRawSpectraReportTableCommands.GetProperties(target);
      bool oldValue = properties.BaselineCorrection;

      IChangeCommand rawCommand =
        MsRawSpectraReportTableCommands.CreateSetBaselineCorrectionCommand(newValue, oldValue);
      target.TryExecuteCommand(rawCommand);
    }

    #endregion
  }
}
