/*
 * Turns CommandId values into change commands and runs them by finding, through reflection, the
 * public method on SequenceEditorCommandBuilder or SequenceEditorCommandExecutor that carries a
 * CommandTargetAttribute with that id. Each found method is wrapped in a DynamicMethodDelegate and
 * cached per id, in one static dictionary for builders and one for executors. The BuildCommand
 * overloads pass zero, one or two values to the builder and cast its result to IChangeCommand.
 * ExecuteCommand maps the command's own id back to a CommandId and hands the target and command to
 * the executor. A missing method yields null or returns silently.
 */
using System.Linq;

namespace Mivotor.Chromeleon.SequenceEditorControl {
  internal class SequenceEditorCommands {
    /// <summary>
    /// Only successful lookups are stored, so an id with no matching method is searched for again
    /// on every call.
    /// </summary>
    private static readonly System.Collections.Generic.Dictionary<Mivotor.Chromeleon.SequenceEditorControl.SequenceEditorCommands.CommandId, Mivotor.Common.Utilities.DynamicMethodDelegate> m_BuildCommandCache = new System.Collections.Generic.Dictionary<Mivotor.Chromeleon.SequenceEditorControl.SequenceEditorCommands.CommandId, Mivotor.Common.Utilities.DynamicMethodDelegate>();
    private static readonly System.Collections.Generic.Dictionary<Mivotor.Chromeleon.SequenceEditorControl.SequenceEditorCommands.CommandId, Mivotor.Common.Utilities.DynamicMethodDelegate> m_ExecuteCommandCache = new System.Collections.Generic.Dictionary<Mivotor.Chromeleon.SequenceEditorControl.SequenceEditorCommands.CommandId, Mivotor.Common.Utilities.DynamicMethodDelegate>();
    public static Mivotor.Common.LogicUtil.Commands.IChangeCommand BuildCommand(Mivotor.Chromeleon.SequenceEditorControl.SequenceEditorCommands.CommandId commandId) {
      Mivotor.Common.Utilities.DynamicMethodDelegate buildCommandDelegate = SequenceEditorCommands.GetBuildCommandDelegate(commandId);
      if (buildCommandDelegate == null) {
        return null;
      }
      // The builder is invoked with null as its first argument and no values; a result that is not
      // an IChangeCommand comes back as null.
      return buildCommandDelegate(null, new object[0]) as Mivotor.Common.LogicUtil.Commands.IChangeCommand;
    }

    public static Mivotor.Common.LogicUtil.Commands.IChangeCommand BuildCommand<T>(Mivotor.Chromeleon.SequenceEditorControl.SequenceEditorCommands.CommandId commandId, T newValue) {
      Mivotor.Common.Utilities.DynamicMethodDelegate buildCommandDelegate = SequenceEditorCommands.GetBuildCommandDelegate(commandId);
      if (buildCommandDelegate == null) {
        return null;
      }
      // The single value is boxed into the argument array, so the builder must accept it in that
      // position.
      return buildCommandDelegate(null, new object[1] {
                (object)newValue
            }) as Mivotor.Common.LogicUtil.Commands.IChangeCommand;
    }

    public static Mivotor.Common.LogicUtil.Commands.IChangeCommand BuildCommand<T>(Mivotor.Chromeleon.SequenceEditorControl.SequenceEditorCommands.CommandId commandId, T newValue, T oldValue) {
      Mivotor.Common.Utilities.DynamicMethodDelegate buildCommandDelegate = SequenceEditorCommands.GetBuildCommandDelegate(commandId);
      if (buildCommandDelegate == null) {
        return null;
      }
      // The order is newValue then oldValue, for example (5, 3) is passed as [5, 3], so the
      // builder's parameters must follow that order.
      return buildCommandDelegate(null, new object[2] {
                (object)newValue,
                (object)oldValue
            }) as Mivotor.Common.LogicUtil.Commands.IChangeCommand;
    }

    public static void ExecuteCommand(Mivotor.Common.LogicUtil.Commands.IChangeCommandTarget commandTarget, Mivotor.Common.LogicUtil.Commands.IChangeCommand command) {
      if (commandTarget == null) {
        throw new System.ArgumentNullException("commandTarget");
      }
      if (command == null) {
        throw new System.ArgumentNullException("command");
      }
      Mivotor.Chromeleon.SequenceEditorControl.SequenceEditorCommands.CommandId commandId;
      // An id that does not parse into this enum ends the call without executing anything or
      // raising an error.
      if (!Mivotor.Common.Utilities.EnumHelper.TryParse<Mivotor.Chromeleon.SequenceEditorControl.SequenceEditorCommands.CommandId>(command.CommandId, out commandId)) {
        return;
      }
      Mivotor.Common.Utilities.DynamicMethodDelegate executeCommandDelegate = SequenceEditorCommands.GetExecuteCommandDelegate(commandId);
      if (executeCommandDelegate == null) {
        return;
      }
      // The executor receives the target first and the command second.
      executeCommandDelegate(null, new object[2] {
                (object)commandTarget,
                (object)command
            });
    }

    private static Mivotor.Common.Utilities.DynamicMethodDelegate GetBuildCommandDelegate(Mivotor.Chromeleon.SequenceEditorControl.SequenceEditorCommands.CommandId commandId) {
      Mivotor.Common.Utilities.DynamicMethodDelegate dynamicMethodDelegate = (Mivotor.Common.Utilities.DynamicMethodDelegate)null;
      if (SequenceEditorCommands.m_BuildCommandCache.ContainsKey(commandId)) {
        dynamicMethodDelegate = SequenceEditorCommands.m_BuildCommandCache[commandId];
      }
      else {
        System.Reflection.MethodInfo methodInfo;
        // An entry is cached only when both the attribute lookup and the delegate creation
        // succeed.
        if (SequenceEditorCommands.TryFindCommandMethod(typeof(Mivotor.Chromeleon.SequenceEditorControl.SequenceEditorCommandBuilder), commandId, out methodInfo) && Mivotor.Common.Utilities.DynamicMethodDelegateFactory.TryCreate(methodInfo, out dynamicMethodDelegate))
          SequenceEditorCommands.m_BuildCommandCache.Add(commandId, dynamicMethodDelegate);
      }
      return dynamicMethodDelegate;
    }

    private static Mivotor.Common.Utilities.DynamicMethodDelegate GetExecuteCommandDelegate(Mivotor.Chromeleon.SequenceEditorControl.SequenceEditorCommands.CommandId commandId) {
      Mivotor.Common.Utilities.DynamicMethodDelegate dynamicMethodDelegate = (Mivotor.Common.Utilities.DynamicMethodDelegate)null;
      if (SequenceEditorCommands.m_ExecuteCommandCache.ContainsKey(commandId)) {
        dynamicMethodDelegate = SequenceEditorCommands.m_ExecuteCommandCache[commandId];
      }
      else {
        System.Reflection.MethodInfo methodInfo;
        if (SequenceEditorCommands.TryFindCommandMethod(typeof(Mivotor.Chromeleon.SequenceEditorControl.SequenceEditorCommandExecutor), commandId, out methodInfo) && Mivotor.Common.Utilities.DynamicMethodDelegateFactory.TryCreate(methodInfo, out dynamicMethodDelegate))
          SequenceEditorCommands.m_ExecuteCommandCache.Add(commandId, dynamicMethodDelegate);
      }
      return dynamicMethodDelegate;
    }

    private static bool TryFindCommandMethod(System.Type commandType, Mivotor.Chromeleon.SequenceEditorControl.SequenceEditorCommands.CommandId commandId, out System.Reflection.MethodInfo methodInfo) {
      methodInfo = (System.Reflection.MethodInfo)null;
      // GetMethods returns only public methods, and inherited attributes are not considered. If
      // several methods carry the same id, the first one returned wins.
      methodInfo = System.Linq.Enumerable.FirstOrDefault<System.Reflection.MethodInfo>((System.Collections.Generic.IEnumerable<System.Reflection.MethodInfo>)((System.Collections.Generic.IEnumerable<System.Reflection.MethodInfo>)commandType.GetMethods()).Where<System.Reflection.MethodInfo>((System.Func<System.Reflection.MethodInfo, bool>)(method => ((System.Collections.Generic.IEnumerable<object>)method.GetCustomAttributes(typeof(CommandTargetAttribute), false)).Any<object>((System.Func<object, bool>)(attribute => ((CommandTargetAttribute)attribute).CommandId == commandId)))));
      return methodInfo != (System.Reflection.MethodInfo)null;
    }

    /// <summary>
    /// These names are matched against CommandTargetAttribute ids and against the parsed command
    /// id, so renaming a value breaks that matching.
    /// </summary>
    public enum CommandId {
      ClipboardPaste,
      ClipboardCopy,
      ClipboardDelete,
      Filtering,
      ClearFilters,
      TableColumns,
      ShowGroupArea,
      OptimizeWidths,
      OptimizeHeights,
      InsertRows,
      DeleteRows,
      FillColumn,
      ShowStatistics,
      ChangeCellValue,
      AppendRow,
      AddConcentrationLevel,
      RemoveConcentrationLevel,
      RenameConcentrationLevel,
      SetConcentrationLevel,
    }

    public enum StatusId {
      None,
      InjectionListCategory,
      SequenceEditorPresentationObject,
      SequenceEditorViewControl,
      SequenceEditorGrid,
      DataEnvironment,
      ContextHelper,
    }
  }
}
