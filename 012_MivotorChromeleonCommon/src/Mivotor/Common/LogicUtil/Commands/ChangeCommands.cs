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
    public class ChangeCommand<T> : IChangeCommand
    {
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
    }

    /// <summary>
    /// Whether a target may execute a command, and how the command is offered when it may not.
    /// </summary>
    public enum MayExecuteResult
    {
        OK,
        ShowDisabled,
        Hide,
    }

    /// <summary>
    /// Something that executes change commands, answers status queries and reports status changes.
    /// </summary>
    public interface IChangeCommandTarget
    {
        void Execute(IChangeCommand command);

        MayExecuteResult MayExecute(IChangeCommand command);

        object QueryStatus(string statusId, object parameter);

        event EventHandler<StatusChangedEventArgs> StatusChanged;
    }
}
