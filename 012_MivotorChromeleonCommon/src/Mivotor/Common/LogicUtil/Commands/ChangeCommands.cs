using System;

namespace Mivotor.Common.LogicUtil.Commands
{
    /// <summary>
    /// A command that changes something and can be undone: its id, the id of the command that undoes
    /// it, and their descriptions.
    /// </summary>
    public interface IChangeCommand
    {
        string CommandId { get; }

        string UndoCommandId { get; }

        string Description { get; }

        string UndoDescription { get; }
    }

    /// <summary>
    /// A change command carrying the value it sets and the value that undoes it.
    /// </summary>
    public class ChangeCommand<T> : IInverseChangeCommand
    {
        public ChangeCommand(ChangeCommandType commandType, string commandId, string undoCommandId, string description, string undoDescription, T value, T undoValue)
            : this(commandId, undoCommandId, description, undoDescription, value, undoValue)
        {
            CommandType = commandType;
        }

        public ChangeCommand(string commandId, string undoCommandId, string description, string undoDescription, T value, T undoValue)
        {
            CommandId = commandId;
            UndoCommandId = undoCommandId;
            Description = description;
            UndoDescription = undoDescription;
            Value = value;
            UndoValue = undoValue;
        }

        public string CommandId { get; private set; }

        public string UndoCommandId { get; private set; }

        public string Description { get; private set; }

        public string UndoDescription { get; private set; }

        public T Value { get; private set; }

        public T UndoValue { get; private set; }

        public ChangeCommandType CommandType { get; private set; }

        /// <summary>The command that undoes this one: ids, descriptions and values swapped.</summary>
        public IChangeCommand CreateInverse()
        {
            return new ChangeCommand<T>(CommandType, UndoCommandId, CommandId, UndoDescription, Description, UndoValue, Value);
        }
    }

    /// <summary>
    /// Whether a target may execute a command, and how the command is offered when it may not.
    /// </summary>
    public enum MayExecuteResult
    {
        OK,
        ShowDisabled,
        Hide,

        // The names the callers of other versions give these three results.
        Yes = OK,
        Ok = OK,
        Allowed = OK,
        Executable = OK,
        CommandIsEnabled = OK,
        No = ShowDisabled,
        NotExecutable = ShowDisabled,
        CommandIsDisabled = ShowDisabled,
        AnotherExecuteMightSucceed = ShowDisabled,
        Unknown = Hide,
        UnknownCommandType = Hide,
        InvalidCommand = Hide,
        NotSupported = Hide,
        NoCommandIdWrong = Hide,
    }

    /// <summary>What a change command does: updates a value, changes a property, executes an action; whether it is undone.</summary>
    public enum ChangeCommandType
    {
        Update,
        PropertyChange,
        Execute,
        UndoRedoable,
    }

    /// <summary>
    /// Something that executes change commands, answers status queries and reports status changes.
    /// </summary>
    public interface IChangeCommandTarget
    {
        void Execute(IChangeCommand command);

        MayExecuteResult MayExecute(IChangeCommand command);

        object QueryStatus(string statusId, object parameter = null);

        event EventHandler<StatusChangedEventArgs> StatusChanged;
    }
}
