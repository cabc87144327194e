using Mivotor.Common.LogicUtil.Commands;

namespace Mivotor.Chromeleon.SequenceEditorControl
{
    /// <summary>How a <see cref="ModifyListCommand{T}"/> changes the list. Written from the callers in 038.</summary>
    public enum ModifyListOperation
    {
        Insert,
        Remove
    }

    /// <summary>
    /// An undoable insertion into or removal from a list, with the items (and their places) it
    /// concerns; its inverse does the opposite operation on the same items. Written from the callers in 038.
    /// </summary>
    public class ModifyListCommand<T> : ChangeCommand<T>
    {
        public ModifyListCommand(string commandId, string inverseCommandId, string name, string inverseName, T listItem, ModifyListOperation operation)
            : base(commandId, inverseCommandId, name, inverseName, listItem, listItem)
        {
            Operation = operation;
        }

        public T ListItem
        {
            get { return Value; }
        }

        public ModifyListOperation Operation { get; private set; }

        protected override ChangeCommand<T, T> CreateInverseCommand()
        {
            return new ModifyListCommand<T>(UndoCommandId, CommandId, UndoDescription, Description, ListItem,
                Operation == ModifyListOperation.Insert ? ModifyListOperation.Remove : ModifyListOperation.Insert);
        }
    }
}
