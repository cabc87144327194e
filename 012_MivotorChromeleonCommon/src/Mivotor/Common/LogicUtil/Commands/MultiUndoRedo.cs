/*
 * Keeps undo history as two stacks of entries, each entry a list of command and target pairs, and
 * replays them through the targets' Execute. Undo pops an entry, runs the inverses newest first
 * and pushes it onto the redo stack; redo runs the originals oldest first and moves the entry
 * back. Commands added between BeginCommandScope and the matching EndCommandScope collect into one
 * entry, so a single undo reverts them all. MultiUndoRedo holds several such lists under string
 * ids, forwards every call to the active one and re-raises CommandListChanged only for that list.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Mivotor.Common.LogicUtil.Commands
{
    /// <summary>
    /// One undo list: each entry is a group of commands with their targets (one command, or all those of a
    /// command scope); undo runs the inverses of a group's commands in reverse order, redo runs them again.
    /// </summary>
    public class UndoRedo : IUndoRedo
    {
        private sealed class Entry
        {
            public string Name;
            public string InverseName;
            public readonly List<KeyValuePair<IChangeCommand, IChangeCommandTarget>> Commands = new List<KeyValuePair<IChangeCommand, IChangeCommandTarget>>();
        }

        private readonly Stack<Entry> m_Undo = new Stack<Entry>();
        private readonly Stack<Entry> m_Redo = new Stack<Entry>();
        /// <summary>
        /// Maps target ids to targets; undo and redo never read it, since Run uses the target
        /// stored with each command, so it only serves FindCommandTargetId.
        /// </summary>
        private readonly Dictionary<Guid, IChangeCommandTarget> m_Targets = new Dictionary<Guid, IChangeCommandTarget>();
        /// <summary>
        /// The entry being filled by an open scope, or null; it is set only while m_ScopeDepth is
        /// above zero.
        /// </summary>
        private Entry m_Scope;
        private int m_ScopeDepth;

        public bool UndoRedoInProgress { get; private set; }

        public string NextUndoCommandName
        {
            get { return m_Undo.Count > 0 ? m_Undo.Peek().Name : string.Empty; }
        }

        public string NextUndoCommandNameInverse
        {
            get { return m_Undo.Count > 0 ? m_Undo.Peek().InverseName : string.Empty; }
        }

        public string NextRedoCommandName
        {
            get { return m_Redo.Count > 0 ? m_Redo.Peek().Name : string.Empty; }
        }

        public event EventHandler CommandListChanged;

        public void AddCommand(IChangeCommand command, IChangeCommandTarget target)
        {
            if (command == null)
                throw new ArgumentNullException("command");
            // Run sets UndoRedoInProgress while it executes commands, so anything a target adds
            // during undo or redo is dropped instead of becoming a new entry.
            if (UndoRedoInProgress)
                return;
            var pair = new KeyValuePair<IChangeCommand, IChangeCommandTarget>(command, target);
            if (m_Scope != null)
            {
                // Inside a scope the command joins the pending entry; the stacks and listeners are
                // left alone until EndCommandScope.
                m_Scope.Commands.Add(pair);
                return;
            }
            var entry = new Entry { Name = command.Description, InverseName = command.UndoDescription };
            entry.Commands.Add(pair);
            m_Undo.Push(entry);
            // A new change discards the redo history, because those entries no longer follow the
            // current state.
            m_Redo.Clear();
            OnCommandListChanged();
        }

        public void BeginCommandScope(string name, string inverseName)
        {
            // Only the outermost Begin opens an entry and names it; nested scopes only count up,
            // and their names are ignored.
            if (m_ScopeDepth++ == 0)
                m_Scope = new Entry { Name = name, InverseName = inverseName };
        }

        public void EndCommandScope()
        {
            // An End without a Begin is ignored, and inner Ends only count down, so nothing
            // reaches the stack until the outermost End.
            if (m_ScopeDepth == 0 || --m_ScopeDepth > 0)
                return;
            Entry scope = m_Scope;
            m_Scope = null;
            // A scope that recorded nothing leaves the stacks, the redo history and the listeners
            // untouched.
            if (scope.Commands.Count == 0)
                return;
            m_Undo.Push(scope);
            m_Redo.Clear();
            OnCommandListChanged();
        }

        public void Undo()
        {
            if (m_Undo.Count == 0)
                return;
            Entry entry = m_Undo.Pop();
            // Inverses run newest first: for commands A then B the order is inverse(B), then
            // inverse(A).
            Run(entry.Commands.AsEnumerable().Reverse(), true);
            m_Redo.Push(entry);
            OnCommandListChanged();
        }

        public void Redo()
        {
            if (m_Redo.Count == 0)
                return;
            Entry entry = m_Redo.Pop();
            Run(entry.Commands, false);
            m_Undo.Push(entry);
            OnCommandListChanged();
        }

        public void Clear()
        {
            m_Undo.Clear();
            m_Redo.Clear();
            OnCommandListChanged();
        }

        /// <summary>Removes the entries (undo and redo) that hold a command of <paramref name="target"/>.</summary>
        public void Clear(IChangeCommandTarget target)
        {
            RemoveEntriesOf(m_Undo, target);
            RemoveEntriesOf(m_Redo, target);
            OnCommandListChanged();
        }

        private static void RemoveEntriesOf(Stack<Entry> stack, IChangeCommandTarget target)
        {
            // Enumerating a stack goes from top to bottom, so kept lists the surviving entries top
            // first, and pushing them from the end of the list back to its start rebuilds the same
            // order. For E3 (top), E2 and E1 with E2 removed, kept is [E3, E1]; E1 is pushed first
            // and E3 ends on top again.
            List<Entry> kept = stack.Where(entry => !entry.Commands.Any(pair => ReferenceEquals(pair.Value, target))).ToList();
            stack.Clear();
            for (int index = kept.Count - 1; index >= 0; index--)
            {
                stack.Push(kept[index]);
            }
        }

        public void RegisterCommandTarget(IChangeCommandTarget target, Guid id)
        {
            m_Targets[id] = target;
        }

        public void UnregisterCommandTarget(Guid id)
        {
            m_Targets.Remove(id);
        }

        public Guid FindCommandTargetId(IChangeCommandTarget target)
        {
            // Targets are compared by reference, and when none matches, FirstOrDefault yields
            // Guid.Empty.
            return m_Targets.Where(pair => ReferenceEquals(pair.Value, target)).Select(pair => pair.Key).FirstOrDefault();
        }

        private void Run(IEnumerable<KeyValuePair<IChangeCommand, IChangeCommandTarget>> commands, bool inverse)
        {
            // The finally block resets the flag even when a command cannot be inverted or a target
            // throws, so later AddCommand calls are recorded again.
            UndoRedoInProgress = true;
            try
            {
                foreach (var pair in commands.ToList())
                {
                    IChangeCommand command = pair.Key;
                    if (inverse)
                    {
                        var invertible = command as IInverseChangeCommand;
                        if (invertible == null)
                            throw new InvalidOperationException(string.Format("The command '{0}' cannot be undone.", command.CommandId));
                        command = invertible.CreateInverse();
                    }
                    // Commands recorded with a null target are skipped when replayed.
                    if (pair.Value != null)
                        pair.Value.Execute(command);
                }
            }
            finally
            {
                UndoRedoInProgress = false;
            }
        }

        private void OnCommandListChanged()
        {
            var handler = CommandListChanged;
            if (handler != null)
                handler(this, EventArgs.Empty);
        }
    }

    /// <summary>Several undo lists under ids; the members of <see cref="IUndoRedo"/> act on the active one (nothing while none is active).</summary>
    public class MultiUndoRedo : IMultiUndoRedo
    {
        /// <summary>
        /// Lists by id; InstallStack subscribes OnStackListChanged to each list, and the
        /// subscription lasts until the list is replaced or this object is disposed.
        /// </summary>
        private readonly Dictionary<string, IUndoRedo> m_Stacks = new Dictionary<string, IUndoRedo>();
        private IUndoRedo m_Active;

        public string ActiveStackId { get; private set; }

        public event EventHandler CommandListChanged;

        public void ActivateStack(string stackId)
        {
            if (ActiveStackId == stackId)
                return;
            ActiveStackId = stackId;
            // A null id leaves no list active, so the forwarding members below do nothing and
            // return empty names; an unknown id gets a new UndoRedo.
            m_Active = stackId == null ? null : FindOrCreate(stackId);
            OnCommandListChanged(this, EventArgs.Empty);
        }

        public void InstallStack(string stackId, IUndoRedo stack)
        {
            IUndoRedo old;
            // Unsubscribing from a replaced list keeps its later changes from reaching listeners.
            if (m_Stacks.TryGetValue(stackId, out old))
                old.CommandListChanged -= OnStackListChanged;
            m_Stacks[stackId] = stack;
            stack.CommandListChanged += OnStackListChanged;
            // Installing under the active id swaps in the new list at once and notifies listeners,
            // since the next undo and redo names may differ.
            if (ActiveStackId == stackId)
            {
                m_Active = stack;
                OnCommandListChanged(this, EventArgs.Empty);
            }
        }

        public IUndoRedo FindStack(string stackId)
        {
            IUndoRedo stack;
            return stackId != null && m_Stacks.TryGetValue(stackId, out stack) ? stack : null;
        }

        public bool UndoRedoInProgress
        {
            get { return m_Active != null && m_Active.UndoRedoInProgress; }
        }

        public string NextUndoCommandName
        {
            get { return m_Active != null ? m_Active.NextUndoCommandName : string.Empty; }
        }

        public string NextUndoCommandNameInverse
        {
            get { return m_Active != null ? m_Active.NextUndoCommandNameInverse : string.Empty; }
        }

        public string NextRedoCommandName
        {
            get { return m_Active != null ? m_Active.NextRedoCommandName : string.Empty; }
        }

        public void AddCommand(IChangeCommand command, IChangeCommandTarget target)
        {
            if (m_Active != null)
                m_Active.AddCommand(command, target);
        }

        public void Undo()
        {
            if (m_Active != null)
                m_Active.Undo();
        }

        public void Redo()
        {
            if (m_Active != null)
                m_Active.Redo();
        }

        /// <summary>Clears every list.</summary>
        public void Clear()
        {
            // The values are copied first, so handlers of the events raised by each Clear may
            // change the dictionary without breaking the loop.
            foreach (var stack in m_Stacks.Values.ToList())
                stack.Clear();
        }

        public void BeginCommandScope(string name, string inverseName)
        {
            if (m_Active != null)
                m_Active.BeginCommandScope(name, inverseName);
        }

        public void EndCommandScope()
        {
            if (m_Active != null)
                m_Active.EndCommandScope();
        }

        public void RegisterCommandTarget(IChangeCommandTarget target, Guid id)
        {
            // Targets are registered on the active list only; after switching lists, lookups no
            // longer find them.
            if (m_Active != null)
                m_Active.RegisterCommandTarget(target, id);
        }

        public void UnregisterCommandTarget(Guid id)
        {
            if (m_Active != null)
                m_Active.UnregisterCommandTarget(id);
        }

        public Guid FindCommandTargetId(IChangeCommandTarget target)
        {
            return m_Active != null ? m_Active.FindCommandTargetId(target) : Guid.Empty;
        }

        public void Dispose()
        {
            // The lists are only unsubscribed and forgotten, not cleared, so a caller still
            // holding one can go on using it.
            foreach (var stack in m_Stacks.Values)
                stack.CommandListChanged -= OnStackListChanged;
            m_Stacks.Clear();
            m_Active = null;
            ActiveStackId = null;
        }

        private IUndoRedo FindOrCreate(string stackId)
        {
            IUndoRedo stack = FindStack(stackId);
            if (stack == null)
            {
                stack = new UndoRedo();
                InstallStack(stackId, stack);
            }
            return stack;
        }

        private void OnStackListChanged(object sender, EventArgs e)
        {
            // Events from inactive lists are swallowed; the forwarded event carries this object as
            // its sender.
            if (sender == m_Active)
                OnCommandListChanged(sender, e);
        }

        private void OnCommandListChanged(object sender, EventArgs e)
        {
            var handler = CommandListChanged;
            if (handler != null)
                handler(this, e);
        }
    }
}
