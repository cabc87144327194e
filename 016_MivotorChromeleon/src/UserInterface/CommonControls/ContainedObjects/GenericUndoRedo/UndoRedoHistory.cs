/*
 * Keeps bounded undo and redo histories of mementos for one subject. Do records a memento on the
 * undo stack and empties redo; Undo pops it, restores the subject and pushes the inverse memento
 * that Restore returns onto redo, and Redo does the mirror image. Between BeginCompoundDo and
 * EndCompoundDo, recorded mementos are gathered into one compound entry that is undone in a single
 * step. Each stack holds at most the given capacity, 100 by default, and pushing onto a full stack
 * drops its oldest entry.
 */
using System;

namespace Mivotor.Chromeleon.UserInterface.CommonControls.ContainedObjects.GenericUndoRedo
{
    #region IUndoRedo
    [Serializable]
    public class UndoRedoHistory<T>
    {
        private const int DEFAULT_CAPACITY = 100;
        
        /// <summary>
        /// Whether to support Redo.
        /// </summary>
        private bool m_SupportRedo = true;

        /// <summary>
        /// Not serialized, so a compound group still open at serialization is not carried over and
        /// a deserialized history starts with none.
        /// </summary>
        [NonSerialized]
        private CompoundMemento<T> m_TempMemento;
        protected T Subject;
        protected RoundStack<IMemento<T>> UndoStack;
        protected RoundStack<IMemento<T>> RedoStack;

        public UndoRedoHistory(T subject) :
            this(subject, DEFAULT_CAPACITY)
        { }

        public UndoRedoHistory(T subject, int capacity)
        {
            InUndoRedo = false;
            Subject = subject;
            UndoStack = new RoundStack<IMemento<T>>(capacity);
            RedoStack = new RoundStack<IMemento<T>>(capacity);
        }

        public bool InUndoRedo { get; private set; }

        public int UndoCount
        {
            get { return UndoStack.Count; }
        }

        public int RedoCount
        {
            get { return RedoStack.Count; }
        }

        public bool SupportRedo
        {
            get { return m_SupportRedo; }
            set { m_SupportRedo = value; }
        }

        public void BeginCompoundDo()
        {
            // Groups do not nest: a second BeginCompoundDo before EndCompoundDo throws.
            if (m_TempMemento != null)
            { throw new InvalidOperationException("Previous complex memento wasn't commited.");}
            m_TempMemento = new CompoundMemento<T>();
        }

        public void EndCompoundDo()
        {
            if (m_TempMemento == null)
            { throw new InvalidOperationException("Ending a non-existing complex memento"); }

            // The whole group becomes one undo entry and clears redo, even when no memento was
            // added.
            InternalDo(m_TempMemento);

            m_TempMemento = null;
        }

        public void Do(IMemento<T> m)
        {
            if (InUndoRedo)
            { throw new InvalidOperationException("Involking do within an undo/redo action."); }

            if (m_TempMemento == null)
            {
                InternalDo(m);
            }
            else
            {
                // Inside a group, mementos are collected and touch neither stack until
                // EndCompoundDo.
                m_TempMemento.Add(m);
            }
        }

        private void InternalDo(IMemento<T> m)
        {
            //Do clears the Redo stack.
            RedoStack.Clear(); //redo doesn't make sense anymore
            
            //Push the new state to the stack
            UndoStack.Push(m);
        }


        public void Undo()
        {
            if (m_TempMemento != null)
            { throw new InvalidOperationException("The complex memento wasn't commited."); }

            // The flag is raised while Restore runs so that a Do triggered by the restore itself
            // is refused rather than recorded.
            InUndoRedo = true;
            // Pop throws InvalidOperationException on an empty stack; CanUndo tells beforehand
            // whether this will happen.
            var original = UndoStack.Pop();
            RedoStack.Push(original.Restore(Subject));
            InUndoRedo = false;
        }

        public void Redo()
        {
            if (m_TempMemento != null)
            { throw new InvalidOperationException("The complex memento wasn't commited."); }

            InUndoRedo = true;
            var original = RedoStack.Pop();
            UndoStack.Push(original.Restore(Subject));
            InUndoRedo = false;
        }

        public bool CanUndo { get { return UndoStack.Count != 0; } }

        public bool CanRedo { get { return RedoStack.Count != 0; }  }

        public void Clear()
        {
            UndoStack.Clear();
            RedoStack.Clear();
        }

        public IMemento<T> PeekUndo()
        {
            // Returns null for an empty stack instead of reading the stack's top slot, which then
            // holds no memento.
            if (UndoStack.Count <= 0)
            {
                return null;
            }

            return UndoStack.Peek();
        }

        public IMemento<T> PeekRedo()
        {
            if (RedoStack.Count <= 0)
            {
                return null;
            }

            return RedoStack.Peek();
        }
    }
    #endregion

}
