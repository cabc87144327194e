using System;
using System.Collections.Generic;
using System.Linq;

namespace Mivotor.Common.LogicUtil.Commands
{
    /// <summary>
    /// A change command that can make the command undoing it (an undo list runs that one on the
    /// command's target).
    /// </summary>
    public interface IInverseChangeCommand : IChangeCommand
    {
        IChangeCommand CreateInverse();
    }

    /// <summary>
    /// A change command whose value and inverse value may differ in type; its inverse swaps ids, names
    /// and values.
    /// </summary>
    public class ChangeCommand<TValue, TInverseValue> : IInverseChangeCommand
    {
        public ChangeCommand(ChangeCommandType commandType, string commandId, string inverseCommandId, string name, string inverseName, TValue value, TInverseValue inverseValue)
            : this(commandId, inverseCommandId, name, inverseName, value, inverseValue)
        {
            CommandType = commandType;
        }

        /// <summary>A command made as the inverse of <paramref name="inverseCommand"/>: its own inverse is that command.</summary>
        protected internal ChangeCommand(string commandId, string inverseCommandId, string name, string inverseName, TValue value, TInverseValue inverseValue, ChangeCommand<TInverseValue, TValue> inverseCommand)
            : this(commandId, inverseCommandId, name, inverseName, value, inverseValue)
        {
            m_InverseCommand = inverseCommand;
            if (inverseCommand != null)
                CommandType = inverseCommand.CommandType;
        }

        public ChangeCommand(string commandId, string inverseCommandId, string name, string inverseName, TValue value, TInverseValue inverseValue)
        {
            CommandId = commandId;
            InverseCommandId = inverseCommandId;
            Name = name;
            InverseName = inverseName;
            Value = value;
            InverseValue = inverseValue;
        }

        public string CommandId { get; private set; }

        public string InverseCommandId { get; private set; }

        public string Name { get; private set; }

        public string InverseName { get; private set; }

        public TValue Value { get; set; }

        public TInverseValue InverseValue { get; set; }

        public ChangeCommandType CommandType { get; private set; }

        private ChangeCommand<TInverseValue, TValue> m_InverseCommand;

        /// <summary>The command that undoes this one (made once; its own inverse is this command).</summary>
        public ChangeCommand<TInverseValue, TValue> InverseCommand
        {
            get { return m_InverseCommand ?? (m_InverseCommand = CreateInverseCommand()); }
        }

        string IChangeCommand.UndoCommandId
        {
            get { return InverseCommandId; }
        }

        string IChangeCommand.Description
        {
            get { return Name; }
        }

        string IChangeCommand.UndoDescription
        {
            get { return InverseName; }
        }

        /// <summary>The command that undoes this one: ids, names and values swapped (the command this one was made as the inverse of, if any).</summary>
        protected virtual ChangeCommand<TInverseValue, TValue> CreateInverseCommand()
        {
            if (m_InverseCommand != null)
                return m_InverseCommand;
            return new ChangeCommand<TInverseValue, TValue>(InverseCommandId, CommandId, InverseName, Name, InverseValue, Value, this);
        }

        public IChangeCommand CreateInverse()
        {
            return InverseCommand;
        }

        public override string ToString()
        {
            return Name;
        }
    }

    /// <summary>An object that has a change command target (a page or control whose edits run as commands).</summary>
    public interface IObjectWithChangeCommandTarget
    {
        IChangeCommandTarget ChangeCommandTarget { get; set; }
    }

    /// <summary>
    /// The undo list of an editor: commands already executed on their targets, undone by running their
    /// inverse on the same target. Commands between BeginCommandScope and EndCommandScope undo as one.
    /// </summary>
    public interface IUndoRedo
    {
        void AddCommand(IChangeCommand command, IChangeCommandTarget target);

        void Undo();

        void Redo();

        void Clear();

        void BeginCommandScope(string name, string inverseName);

        void EndCommandScope();

        /// <summary>Registers a target under an id, so that commands can be undone on it after it was replaced by an equal one.</summary>
        void RegisterCommandTarget(IChangeCommandTarget target, Guid id);

        void UnregisterCommandTarget(Guid id);

        /// <summary>The id <paramref name="target"/> is registered under; Guid.Empty when it is not registered.</summary>
        Guid FindCommandTargetId(IChangeCommandTarget target);

        bool UndoRedoInProgress { get; }

        string NextUndoCommandName { get; }

        string NextUndoCommandNameInverse { get; }

        string NextRedoCommandName { get; }

        event EventHandler CommandListChanged;
    }

    /// <summary>Several undo lists, one of them active, each under an id (for example one a category).</summary>
    public interface IMultiUndoRedo : IUndoRedo, IDisposable
    {
        string ActiveStackId { get; }

        void ActivateStack(string stackId);

        void InstallStack(string stackId, IUndoRedo stack);

        IUndoRedo FindStack(string stackId);
    }

    /// <summary>
    /// Collects the commands added to an undo list while it is alive into one entry (undone as one):
    /// begins a command scope when made, ends it when disposed.
    /// </summary>
    public sealed class UndoRedoCommandScope : IDisposable
    {
        private IUndoRedo m_UndoRedo;

        public UndoRedoCommandScope(IUndoRedo undoRedo, string name, string inverseName)
        {
            m_UndoRedo = undoRedo;
            if (m_UndoRedo != null)
                m_UndoRedo.BeginCommandScope(name, inverseName);
        }

        public void Dispose()
        {
            if (m_UndoRedo != null)
            {
                m_UndoRedo.EndCommandScope();
                m_UndoRedo = null;
            }
        }
    }
}
