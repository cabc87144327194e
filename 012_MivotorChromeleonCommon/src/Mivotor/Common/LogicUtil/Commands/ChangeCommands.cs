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
    public class ChangeCommand<T> : ChangeCommand<T, T>, IInverseChangeCommand
    {
        public ChangeCommand(ChangeCommandType commandType, string commandId, string undoCommandId, string description, string undoDescription, T value, T undoValue)
            : base(commandType, commandId, undoCommandId, description, undoDescription, value, undoValue)
        {
        }

        public ChangeCommand(string commandId, string undoCommandId, string description, string undoDescription, T value, T undoValue)
            : base(commandId, undoCommandId, description, undoDescription, value, undoValue)
        {
        }

        public string UndoCommandId
        {
            get { return InverseCommandId; }
        }

        public string Description
        {
            get { return Name; }
        }

        public string UndoDescription
        {
            get { return InverseName; }
        }

        public T UndoValue
        {
            get { return InverseValue; }
        }

        /// <summary>The command that undoes this one: ids, descriptions and values swapped.</summary>
        protected override ChangeCommand<T, T> CreateInverseCommand()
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

        // The names the callers of other versions (parts not yet built) give these three results.
        Yes = OK,
        Ok = OK,
        Allowed = OK,
        Executable = OK,
        No = ShowDisabled,
        TargetCannotExecute = ShowDisabled,
        Unknown = Hide,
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
