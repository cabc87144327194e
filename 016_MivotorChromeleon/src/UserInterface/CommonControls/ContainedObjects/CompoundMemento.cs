using System;
using System.Collections.Generic;
using Mivotor.Chromeleon.UserInterface.CommonControls.ContainedObjects.GenericUndoRedo;

namespace Mivotor.Chromeleon.UserInterface.CommonControls.ContainedObjects
{
    /*
      This IMemento impl. can be used in other classes to undo/redo composition
     * commands.  ex:  Buttons that use multi differnt controls.
     * Send a list of all controls to CompositeCommand class and it will
     * do undo/redo on each control from that one buttons click event.
     * 
     * */
    [Serializable]
    public class CompoundMemento<T> : IMemento<T>
    {
        /// <summary>
        /// Child mementos are kept in the order they were done.
        /// </summary>
        List<IMemento<T>> mementos = new List<IMemento<T>>();

        public void Add(IMemento<T> m)
        { mementos.Add(m); }

        public int Size
        {
            get { return mementos.Count; }
        }

        /// <summary>
        /// The returned compound holds the inverse mementos in reverse order, so restoring it
        /// replays them in the original order. For example, children A, B, C restore as C, B, A and
        /// yield C', B', A'; restoring that runs A', B', C'.
        /// </summary>
        public CompoundMemento<T> Restore(T target)
        {
            var memento = new CompoundMemento<T>();

            // Restoring has to be done backwards, to make sure the redo stack is populated from the end to the beginning.
            for (int i = mementos.Count - 1; i >= 0; i--)
            {
                memento.Add(mementos[i].Restore(target));
            }

            return memento;
        }

        IMemento<T> IMemento<T>.Restore(T target)
        {
            return Restore(target);
        }
    }
}
