using System.ComponentModel;

namespace Mivotor.Common.Utilities
{
    /// <summary>
    /// A binding list whose changes may come from any thread: every change is made under one lock.
    /// </summary>
    public class SafeBindingList<T> : BindingList<T>
    {
        private readonly object m_Sync = new object();

        /// <summary>
        /// Whether a handler that subscribes to ListChanged is told of a reset at once, so it
        /// starts from the current content.
        /// </summary>
        public bool RaiseListChangedForNewSubscribers { get; set; }

        public new event ListChangedEventHandler ListChanged
        {
            add
            {
                base.ListChanged += value;
                if (RaiseListChangedForNewSubscribers && value != null)
                    value(this, new ListChangedEventArgs(ListChangedType.Reset, -1));
            }
            remove { base.ListChanged -= value; }
        }

        protected override void InsertItem(int index, T item)
        {
            lock (m_Sync)
                base.InsertItem(index, item);
        }

        protected override void SetItem(int index, T item)
        {
            lock (m_Sync)
                base.SetItem(index, item);
        }

        protected override void RemoveItem(int index)
        {
            lock (m_Sync)
                base.RemoveItem(index);
        }

        protected override void ClearItems()
        {
            lock (m_Sync)
                base.ClearItems();
        }
    }
}
